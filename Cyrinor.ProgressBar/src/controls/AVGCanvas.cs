using System.Collections.Generic;
using Xamarin.Forms;

namespace Cyrinor.controls
{
    /// <summary>
    /// The two review limits laid over the overview bar: the left and right thumbs mark the span
    /// of the recording to review. A thumb is dragged sideways, kept between OffSetStart and
    /// OffSetEnd and at least PxFor10Seconds (ten seconds of trace) from the other thumb.
    /// </summary>
    public class AVGCanvas : AbsoluteLayout
    {
        public List<Thumb> Thumbs = new List<Thumb>();
        public double PxFor10Seconds;
        public System.Drawing.Point OffSetStart;
        public System.Drawing.Point OffSetEnd;

        private Thumb selected;
        private double selectedStartLeft;

        public AVGCanvas()
        {
            for (int i = 0; i < 2; i++)
            {
                Thumb thumb = new Thumb();
                PanGestureRecognizer pan = new PanGestureRecognizer();
                pan.PanUpdated += (sender, e) => Drag(thumb, e);
                thumb.GestureRecognizers.Add(pan);
                Thumbs.Add(thumb);
                Children.Add(thumb);
            }
        }

        /// <summary>
        /// True while a thumb is being dragged.
        /// </summary>
        public bool IsThumbSelected()
        {
            return selected != null;
        }

        private void Drag(Thumb thumb, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    selected = thumb;
                    selectedStartLeft = thumb.Left;
                    break;
                case GestureStatus.Running:
                    double left = selectedStartLeft + e.TotalX;
                    if (thumb == Thumbs[0])
                        left = System.Math.Min(left, Thumbs[1].Left - PxFor10Seconds);
                    else
                        left = System.Math.Max(left, Thumbs[0].Left + PxFor10Seconds);
                    thumb.Left = System.Math.Max(OffSetStart.X, System.Math.Min(OffSetEnd.X, left));
                    break;
                default:
                    selected = null;
                    break;
            }
        }
    }

    /// <summary>
    /// A review limit: a thin bar placed at Left, Top on its canvas.
    /// </summary>
    public class Thumb : BoxView
    {
        private double left;
        private double top;

        public Thumb()
        {
            WidthRequest = 4;
            Color = Color.Black;
            IsVisible = false;
        }

        /// <summary>
        /// The name the thumb goes by on screen (LEFT, RIGHT).
        /// </summary>
        public string Name { get { return StyleId; } set { StyleId = value; } }

        public double Left
        {
            get { return left; }
            set { left = value; Place(); }
        }

        public double Top
        {
            get { return top; }
            set { top = value; Place(); }
        }

        /// <summary>
        /// The height asked of the layout; NaN leaves it to the layout.
        /// </summary>
        public new double Height
        {
            get { return HeightRequest; }
            set { HeightRequest = double.IsNaN(value) ? -1 : value; Place(); }
        }

        private void Place()
        {
            AbsoluteLayout.SetLayoutBounds(this, new Rectangle(left, top, WidthRequest, HeightRequest < 0 ? AbsoluteLayout.AutoSize : HeightRequest));
        }
    }
}

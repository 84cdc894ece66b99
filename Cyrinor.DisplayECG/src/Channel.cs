using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Cyrinor.uicontrols
{
    /// <summary>
    /// Represents a single channel.
    /// A channel should contains all graphical elements to draw the lead plattin view.
    /// A channel should manage all events relating to drawing lead.
    /// A channel should be reusable in other solutions that must use it
    /// </summary>
    public class Channel : AbsoluteLayout
    {
        public bool saturation = false;

        #region Fields

        /// <summary>
        /// Drawing, print positions and visibility all live in this Lead; the channel forwards to
        /// it.
        /// </summary>
        public Lead lead = new Lead();
        Label label = new Label();
        AbsoluteLayout canvas = new AbsoluteLayout();
        Shape shape;

        #endregion

        #region Properties

        public bool ShowArrow
        {
            // Both IsEnabled and the arrow's visibility follow the value.
            // Reading a value before the constructor would fail, since shape is null until the
            // constructor runs.
            set { shape.IsEnabled = value; shape.IsVisible = value; }
        }

        public int SeparatorWidth
        {
            set
            {
                canvas.WidthRequest = value;
                label.Margin= new Thickness(value, 0, 0, 0);
                // The 20 px top margin places the arrow below the label in the separator.
                shape.Margin = new Thickness(value, 20, 0, 0);
            }
        }

        public System.Drawing.Color SeparatorColor
        {
            set { canvas.Background = new SolidColorBrush(Color.FromRgba(value.R, value.G, value.B, value.A));}
        }

        /// <summary>
        /// Static: each new Channel overwrites this reference, so it always points to the control
        /// passed to the most recent constructor.
        /// </summary>
        public static viwDisplayECGsingle control;

        public System.Drawing.Color SelectColor 
        {
            set { lead.ColorSelect = value; }
        }

        #endregion

        #region Constructors

        public Channel(viwDisplayECGsingle myControl)
        {
            // this is a reference to this object to be available where this object is used
            control = myControl;

            Thickness newMargin = canvas.Margin;
            newMargin.Left = 0;
            newMargin.Top = 0;
            canvas.Margin = newMargin;
            canvas.Background = new SolidColorBrush(
        Color.FromRgba(DisplayECGsingle.separatorColor.R, DisplayECGsingle.separatorColor.G, DisplayECGsingle.separatorColor.B, DisplayECGsingle.separatorColor.A));
            canvas.HorizontalOptions = LayoutOptions.Start;
            canvas.VerticalOptions = LayoutOptions.End;
            // The initial width and colour come from DisplayECGsingle; SeparatorWidth and
            // SeparatorColor can override them later.
            canvas.WidthRequest = DisplayECGsingle.separatorWidth;
            canvas.HeightRequest = 10;

            label.Content = "---";
            label.FontSize = 10;
            label.HorizontalOptions = LayoutOptions.Start;
            label.VerticalOptions = LayoutOptions.End;

            // Vertical arrow 30 px long. DrawLinkArrow rotates the head by theta + 90, so for this
            // downward line the head is turned 180 degrees.
            shape = DrawLinkArrow(new Point(0, 0), new Point(0, 30));

            canvas.Children.Add(label);
            canvas.Children.Add(shape);

            ShowArrow = DisplayECGsingle.showArrow;

            this.Children.Add(canvas);
        }

        /// <param name="p1">Arrow start point relative 'lead'</param>
        /// <param name="p2">Arrow end point "relative ' lead '</param>
        private static Shape DrawLinkArrow(Point p1, Point p2)
        {
            GeometryGroup geometryGroup = new GeometryGroup();
            // Angle of the line in degrees. Together with the +90 offset below, the head is
            // aligned with the connector.
            double theta = Math.Atan2(p2.Y - p1.Y, p2.X - p1.X) * 180 / Math.PI;
            PathGeometry pathGeometry = new PathGeometry();
            PathFigure pathFigure = new PathFigure();
            // The head's tip sits about 74% along the line (1 / 1.35). The connector ends there,
            // so nothing is drawn beyond the tip.
            Point p = new Point(p1.X + (p2.X - p1.X) / 1.35, p1.Y + (p2.Y - p1.Y) / 1.35);
            pathFigure.StartPoint = p;
            Point lpoint = new Point(p.X + 3, p.Y + 7);
            Point rpoint = new Point(p.X - 3, p.Y + 7);
            LineSegment seg1 = new LineSegment();
            seg1.Point = lpoint;
            pathFigure.Segments.Add(seg1);
            LineSegment seg2 = new LineSegment();
            seg2.Point = rpoint;
            pathFigure.Segments.Add(seg2);
            LineSegment seg3 = new LineSegment();
            seg3.Point = p;
            pathFigure.Segments.Add(seg3);
            pathGeometry.Figures.Add(pathFigure);
            RotateTransform transform = new RotateTransform();
            transform.Angle = theta + 90;
            transform.CenterX = p.X;
            transform.CenterY = p.Y;
            // The head's points are turned by the transform itself, the geometry having no
            // transform of its own.
            pathFigure.StartPoint = transform.Value.Transform(pathFigure.StartPoint);
            foreach (LineSegment segment in pathFigure.Segments) segment.Point = transform.Value.Transform(segment.Point);
            geometryGroup.Children.Add(pathGeometry);
            LineGeometry connectorGeometry = new LineGeometry();
            connectorGeometry.StartPoint = p1;
            connectorGeometry.EndPoint = new Point(p.X, p.Y);
            geometryGroup.Children.Add(connectorGeometry);
            Path path = new Path(){Data = geometryGroup,StrokeThickness = 1.0};
            path.Fill = path.Stroke = Brush.Black;
            return path;
        }
        #endregion

        /// <summary>
        /// The size asked of the layout, as a desktop element's Width and Height: NaN asks for
        /// none and lets the layout decide.
        /// </summary>
        public new double Width
        {
            get { return WidthRequest; }
            set { WidthRequest = double.IsNaN(value) ? -1 : value; }
        }

        public new double Height
        {
            get { return HeightRequest; }
            set { HeightRequest = double.IsNaN(value) ? -1 : value; }
        }

        /// <summary>
        /// Flag to set visibility. 
        /// </summary>
        public bool Visible
        {
            set { lead.Visible = value; }
            get { return lead.Visible; }
        }

        /// <summary>
        /// Calibration draws rectangle PRINT VIEW
        /// </summary>
        /// <param name="xGraphics">Channel drawing context</param>
        /// <param name="gain">Channel gain value</param>
        public void setCalibrationMark(System.Drawing.Graphics xGraphics, double gain)
        {
            System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Black, 3.25F);
            pen.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.DashCap.Round);
            pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
            System.Drawing.PointF[] pts = new System.Drawing.PointF[6];

            // Size of one device pixel in mm at the printer resolution. Only the X resolution is
            // used below; the vertical value goes unused.
            double oneMMinCM = Utilities.WidthXmm(1, xGraphics.DpiX);
            double oneMMinCM_V = Utilities.WidthXmm(1, xGraphics.DpiY);


            // Printer pixels per mm, so 1F * moltiplicatore is one millimetre on paper.
            float moltiplicatore = (float)(1 / (oneMMinCM * 1));
            // The pulse starts 5 mm left of the trace start.
            int delta = (int)Math.Round(moltiplicatore * 5F);

            // The calibration pulse is a 1 mm lead-in, a step of gain mm (one mV at that gain), a
            // 3 mm plateau, a step back down and a 1 mm lead-out. That is 5 mm in total, so the
            // pulse ends where the trace starts. Y grows downward, so subtracting raises the line.
            pts[0] = new System.Drawing.PointF(this.lead.PointXStartPrint - delta, this.lead.OffsetPrint);
            pts[1] = new System.Drawing.PointF(pts[0].X + 1F * moltiplicatore, pts[0].Y);
            pts[2] = new System.Drawing.PointF(pts[1].X, pts[1].Y - ((float)(moltiplicatore * gain)));
            pts[3] = new System.Drawing.PointF(pts[2].X + 3F * moltiplicatore, pts[2].Y);
            pts[4] = new System.Drawing.PointF(pts[3].X, pts[3].Y + ((float)(moltiplicatore * gain)));
            pts[5] = new System.Drawing.PointF(pts[4].X + 1F * moltiplicatore, pts[4].Y);

            xGraphics.DrawLines(pen, pts);
            xGraphics.Flush();
        }

        /// <summary>
        /// Write chanel name in print view
        /// </summary>
        /// <param name="xGraphics">Channel drawing context</param>
        public void setChannelName(System.Drawing.Graphics xGraphics)
        {
            System.Drawing.SolidBrush drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
            double wXmm = Utilities.WidthXmm(1, xGraphics.DpiX);
            double wYmm = Utilities.WidthXmm(1, xGraphics.DpiY);
            float moltiplicatore = (float)(1 / (wXmm * 1));
            int delta = (int)Math.Round(moltiplicatore * 5F);
            System.Drawing.Font myFont = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Regular);
            // The name is drawn at the calibration pulse's left edge and baseline, sharing the
            // same 5 mm offset.
            xGraphics.DrawString(this.Name, myFont, drawBrush, (this.lead.PointXStartPrint-delta ), (this.lead.OffsetPrint));
        }
        public int CanvasWidth
        {
            get { return (int)canvas.WidthRequest; }
        }

        public int CanvasHeight
        {
            get { return (int)canvas.HeightRequest; }
            // The setter is empty; canvas height changes only through Initialize.
            set {  }
        }

        /// <summary>
        /// This hides Canvas.Name (FrameworkElement.Name). It also updates the separator label, and
        /// setChannelName prints this value.
        /// </summary>
        public string Name
        {
            get { return lead.Name; }
            set { 
                lead.Name = value;
                label.Content = value;
            }
        }

        public bool Saturation
        {
            get
            {
                return lead.Saturation;
            }
            set
            {
                if(value)
                {
                    lead.Saturation = true;
                }else
                {
                    lead.Saturation = false;
                }
            }
        }

        #region Methods

        /// <summary>
        /// Initialize channel
        /// </summary>
        /// <param name="size">size of the channel</param> 
        /// <param name="PointXstart">point to start ecg painting from</param>
        /// <param name="PointXend">point to end ecg painting </param>
        /// <param name="offSet">channel pixel offSet from top</param>
        /// <param name="rubberPixStart">Start painting Rubber</param>
        /// <param name="rubberPixHeight">Rubber height</param>
        /// <param name="column">number of column in the ecg sequence (printing)</param>
        public void Initialize(System.Drawing.Size size,int PointXstart, int PointXend, int offSet, int rubberPixStart, int rubberPixHeight, int column, Enumeration.OUTPUT_TYPE OutputType)
        {
            // Print coordinates are kept apart from screen ones. The print path does not resize
            // the WPF canvas and does not shift the start by the separator width.
            if (OutputType == Enumeration.OUTPUT_TYPE.print)
            {
                lead.InitializePrint(size, PointXstart, PointXend, offSet, column);
            }
            else
            {
                this.Width = size.Width;
                this.Height = size.Height;
                // The trace starts after the separator so it does not draw underneath it.
                // CanvasWidth is read before canvas.Width is reassigned below.
                lead.Initialize(size, PointXstart + CanvasWidth, PointXend, offSet, column,rubberPixStart,rubberPixHeight);
                canvas.HeightRequest = size.Height;
                canvas.WidthRequest = CanvasWidth;
            }
        }

        /// <summary>
        /// Call Lead to plotting ecg points and pace maker in channel
        /// </summary>
        /// <param name="pPoints">ECG data points </param>
        /// <param name="paceMaker">Pace maker array</param>
        /// <returns>returns updated rectangle/rectangle of the updated area, used for view only</returns>
        public System.Drawing.Rectangle[] Start(BitmapContext context, int[] pPoints,bool[] paceMaker)
        {
            return lead.Start(context, pPoints, paceMaker);
        }

        public bool StartPrint(int[] pPoints)
        {
            return lead.StartPrint(pPoints);
        }

        public void StartOffLine(BitmapContext context, int[] pPoints, Dictionary<ushort,int> bookmark, List<int> paceMaker)
        {
            // Only the first lead receives pacemaker marks; the other leads are passed null for
            // them.
            if (this.lead.FirstLead == true)
                lead.StartOffLine(context, pPoints, bookmark, paceMaker);
            else
                lead.StartOffLine(context, pPoints, bookmark, null);
        }

        /// <summary>
        /// The return value of StartPrint is discarded here, unlike in StartPrint above.
        /// </summary>
        public void StartPrintOffLine(int[] pPoints)
        {
            lead.StartPrint(pPoints);
        }

        #endregion
    }
}

using static Cyrinor.ECG.SCP2000;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Cyrinor.uicontrols
{
    /// <summary>
    /// Caliper overlay canvas. Child 0 is kept across clears; every mark, line and label added
    /// later is removed by Clear.
    /// </summary>
    public class Caliber: AbsoluteLayout
    {
        /// <summary>
        /// Reset array of points and clear all lins and rectangle drawn
        /// </summary>
        public void Clear()
        {
            // Each Caliber instance has its own point list; clearing it resets only this
            // measurement.
            _points = new List<System.Drawing.PointF>();
            // Keeps the first child and removes the rest; with one child or none there is nothing
            // to remove.
            while(this.Children.Count > 1) this.Children.RemoveAt(1);
        }

        /// <summary>
        /// Add points to caliper.max. 2. 
        /// when nr. of points == 0 add pont and call DrawCross passing the current points as arguments
        /// when nr. of points == 1 add Point and call DrawCross and DrawLine passing the current points as arguments
        /// if  nr. of points >1 Clear function parameters
        /// </summary>
        /// <param name="point">point to add</param>
        public void Add(System.Drawing.PointF point) 
        {
            int pointCount = _points.Count();
            // A third click starts a new measurement: the old pair is cleared and this point
            // becomes the first one.
            if (pointCount >= 2)
            {
                Clear();
                pointCount = 0;
            }
            if (pointCount == 0)
            {
                _points.Add(point);
                DrawCross(point);
            }
            // Not an else-if: pointCount was read before the add above, so a first point never
            // falls through into this branch.
            if (pointCount == 1)
            {
                _points.Add(point);
                DrawCross(point);
                // DrawLine and DrawMisure index _points[0] and _points[1], so both must run only
                // after the second point is added.
                DrawLine();
                DrawMisure(point);
            }
        }

        /// <summary>
        /// Add text in canvas 
        /// </summary>
        /// <param name="x">X to start text</param>
        /// <param name="y">Y to start text</param>
        /// <param name="text">Text to add in caliper</param>
        /// <param name="color">Color of the text</param>
        private void Text(double x, double y, string text, Color color)
        {
            Label txt = new Label();
            txt.Text = text;
            txt.TextColor = color;
            AbsoluteLayout.SetLayoutBounds(txt, new Xamarin.Forms.Rectangle(x, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            this.Children.Add(txt);
        }

        /// <summary>
        /// Calculates miliseconds and 
        /// Add a text with values 
        /// </summary>
        /// <param name="point">Point ti put the text description</param>
        private void DrawMisure(System.Drawing.PointF point)
        {
            string s = string.Empty;
            double mmX = Utilities.WidthXmm(_points[1].X - _points[0].X, DisplayECGsingle.Dpi);
            // Horizontal distance in mm converted to ms through the paper speed in Rate. For
            // example, 10 mm at a Rate of 25 gives 1000 / 25 * 10 = 400 ms. Abs makes the order of
            // the two clicks irrelevant.
            int ms = Math.Abs((int)(1000 / DisplayECGsingle.Rate * mmX));
            // Vertical mm divided by Gain in mm per mV, times 1000, gives microvolts. For example,
            // 5 mm at a Gain of 10 gives 500 uV. The cast truncates toward zero before Abs is
            // applied.
            int mv = Math.Abs((int)(Utilities.WidthXmm(_points[1].Y - _points[0].Y, DisplayECGsingle.Dpi) * 1000 / DisplayECGsingle.Gain));
            s = "[ " + ms.ToString() + " ms; " + mv.ToString() + " uV ]";
            // The label is offset by 10 px so it does not cover the cross just drawn at the same
            // point.
            Text(point.X + 10, point.Y + 10, s, Color.Black);
        }

        /// <summary>
        /// Crate a cross point
        /// </summary>
        /// <param name="point">the point to draw the cross</param>
        private void DrawCross(System.Drawing.PointF point)
        {
            int delta = 0;
            int offset = 0;
            // Coordinates are truncated to whole pixels. The 12-vertex outline spans 18 px wide
            // and 18 px tall, from (x-9, y-9) to (x+9, y+9), so the cross is centred on the point.
            delta = (int)point.X;
            offset = (int)point.Y;
            delta = delta - 9;
            offset = offset - 3;
            Polygon polygon = new Polygon();
            Point p1 = new Point(delta, offset);
            polygon.Points.Add(p1);
            p1 = new Point(delta + 6, offset);
            polygon.Points.Add(p1);
            p1 = new Point(delta + 6, offset - 6);
            polygon.Points.Add(p1);
            p1 = new Point(delta + 12, offset - 6);
            polygon.Points.Add(p1);
            p1 = new Point(delta + 12, offset);
            polygon.Points.Add(p1);
            p1 = new Point(delta + 18, offset);
            polygon.Points.Add(p1);
            p1 = new Point(delta + 18, offset + 6);
            polygon.Points.Add(p1);
            p1 = new Point(delta + 12, offset + 6);
            polygon.Points.Add(p1);
            p1 = new Point(delta + 12, offset + 12);
            polygon.Points.Add(p1);
            p1 = new Point(delta + 6, offset + 12);
            polygon.Points.Add(p1);
            p1 = new Point(delta + 6, offset + 6);
            polygon.Points.Add(p1);
            p1 = new Point(delta, offset + 6);
            polygon.Points.Add(p1);
            SolidColorBrush b = new SolidColorBrush(Color.Orange.MultiplyAlpha(0.2));
            polygon.Stroke = Brush.Black;
            polygon.Fill = b;
            polygon.StrokeThickness = 1;
            this.Children.Add(polygon);
        }

        /// <summary>
        /// Draw a line between 2 points
        /// </summary>
        private void DrawLine()
        {
            DoubleCollection doubleCollection = new DoubleCollection();
            doubleCollection.Add(2);
            doubleCollection.Add(2);
            Line line = new Line();
            line.Stroke = Brush.Black;
            line.StrokeDashArray = doubleCollection;
            line.StrokeThickness = 2;
            line.X1 = _points[0].X;
            line.Y1 = _points[0].Y;
            line.X2 = _points[1].X;
            line.Y2 = _points[1].Y;
            this.Children.Add(line);
        }

        public void DrawFiducialPoints(FiductialPoints fp, Channel[] channels, int rate)
        {
            // Converts the P-onset time to a sample index at the given rate. For example, 120 ms
            // at 500 samples/s gives sample 60.
            float t = (int)Math.Round(rate * (float)fp.Ponset.Value / 1000);
            int TPoint = Utilities.MmXpx(t, DisplayECGsingle.Dpi);
            double multiplierMS = 1 / Utilities.WidthXmm(1, DisplayECGsingle.Dpi);
            // multiplierMS is pixels per mm; the sample count is turned into seconds and then
            // into millimetres through the paper speed in Rate.
            int PonsetPoint = (int)((double)t / rate * DisplayECGsingle.Rate * multiplierMS);

            int XStart = channels[0].lead.PointXStart;
            int offset = channels[0].lead.Offset;

            DrawFiducialPoint(PonsetPoint, XStart, offset);
        }

        private void DrawFiducialPoint(int p, int x, int y)
        {
            // Despite the name, this is the pixel length of 10 mm; the marker reaches 10 mm above
            // and 10 mm below y.
            int rate = Utilities.MmXpx(10, DisplayECGsingle.Dpi);
            Line line = new Line();
            line.Stroke = Brush.Blue;
            line.StrokeThickness = 1;
            line.X1 = x + p;
            line.Y1 = y + rate;
            line.X2 = x + p;
            line.Y2 = y - rate;
            this.Children.Add(line);
        }


        /// <summary>
        /// Collection of points to draw the caliper
        /// </summary>
        List<System.Drawing.PointF> _points = new List<System.Drawing.PointF>();
    }
}

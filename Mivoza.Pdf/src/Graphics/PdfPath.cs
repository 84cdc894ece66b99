using System; using System.Linq; 



using Mivoza.Pdf.Core; using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    #region Mivoza.Pdf.Graphics.PdfPath

    /// <summary>
    /// Represents a set of connected <see cref="Mivoza.Pdf.Graphics.PdfPoint"/> objects. You can use this class to create 2 dimensions paths.
    /// </summary>
    public class PdfPath
    {
        #region Fields

        /// <summary>
        /// The bounds start at the MaxValue and MinValue extremes, so the first point always
        /// replaces them. An empty path reports inverted bounds.
        /// </summary>
        private double minX;
        private double minY;

        private double maxX;
        private double maxY;

        private PdfBlockStream pathStream;

        private PdfPoint subpathStart;
        private PdfPoint lastPoint;

        /// <summary>
        /// Holds the mirror of the last control point for smooth curve commands; null means the
        /// previous segment was not a curve.
        /// </summary>
        private PdfPoint reflectedPoint;

        #endregion

        #region PdfPath()

        /// <summary>
        /// Initializes and a new instance of <see cref="Mivoza.Pdf.Graphics.PdfPath"/>.
        /// </summary>
        public PdfPath()
        {
            pathStream = new PdfBlockStream();

            lastPoint = new PdfPoint();
            subpathStart = new PdfPoint();

            reflectedPoint = null;

            minX = minY = double.MaxValue;
            maxX = maxY = double.MinValue;
        }

        #endregion
        #region PathBounds, PathStream, LastPoint

        internal PdfBlockStream PathStream
        {
            get
            {
                return pathStream;
            }
        }

        internal PdfPoint LastPoint
        {
            get
            {
                return lastPoint;
            }
        }

        internal PdfVisualRectangle PathBounds
        {
            get
            {
                // Gives the tracked extent as a rectangle made of origin, width and height.
                return new PdfVisualRectangle(minX, minY, maxX - minX, maxY - minY);
            }
        }

        #endregion
        #region UpdateSizings()

        /// <summary>
        /// Grows the tracked extent to include (x, y). Control points are included too, so bounds
        /// can be looser than the drawn curve.
        /// </summary>
        private void UpdateBounds(double x, double y)
        {
            if (x < this.minX)
            {
                this.minX = x;
            }

            if (y < this.minY)
            {
                this.minY = y;
            }

            if (x > maxX)
            {
                maxX = x;
            }

            if (y > maxY)
            {
                maxY = y;
            }
        }

        #endregion

        #region AddPath()

        /// <summary>
        /// Adds a PDF path to the path. 
        /// </summary>
        /// <param name="path">the path to add.</param>
        public void AddPath(PdfPath path)
        {
            // Copies only the drawing commands; the bounds and current point of this path do not
            // change.
            path.PathStream.WriteTo(pathStream);
        }

        #endregion
        #region StartSubpath()

        /// <summary>
        /// Sets the starting <see cref="Mivoza.Pdf.Graphics.PdfPoint"/> to (x, y).
        /// </summary>
        /// <param name="x">The x-coordinate of the starting point.</param>
        /// <param name="y">The y-coordinate of the starting point.</param>
        public void StartSubpath(double x, double y)
        {
            lastPoint.X = x;
            lastPoint.Y = y;

            subpathStart.X = x;
            subpathStart.Y = y;

            ContentOperatorWriter.MoveTo(pathStream, x, y);

            reflectedPoint = null;

            this.UpdateBounds(x, y);
        }

        /// <summary>
        /// Relative move: the offset is added to the current point, which then also becomes the
        /// start of the subpath.
        /// </summary>
        internal void StartSubpathRelative(double dx, double dy)
        {
            lastPoint.X += dx;
            lastPoint.Y += dy;

            subpathStart.X = lastPoint.X;
            subpathStart.Y = lastPoint.Y;

            ContentOperatorWriter.MoveTo(pathStream, lastPoint.X, lastPoint.Y);

            reflectedPoint = null;

            this.UpdateBounds(lastPoint.X, lastPoint.Y);
        }

        #endregion
        #region AddLineTo()

        /// <summary>
        /// Adds a line to the path. The line begins at the last point of the path and ends at the specified <see cref="Mivoza.Pdf.Graphics.PdfPoint"/>.
        /// </summary>
        /// <param name="x">The x-coordinate of the ending <see cref="Mivoza.Pdf.Graphics.PdfPoint"/>.</param>
        /// <param name="y">The y-coordinate of the ending <see cref="Mivoza.Pdf.Graphics.PdfPoint"/>.</param>
        public void AddLineTo(double x, double y)
        {
            lastPoint.X = x;
            lastPoint.Y = y;

            ContentOperatorWriter.LineTo(pathStream, x, y);

            reflectedPoint = null;

            this.UpdateBounds(lastPoint.X, lastPoint.Y);
        }

        internal void AddLineToRelative(double dx, double dy)
        {
            lastPoint.X += dx;
            lastPoint.Y += dy;

            ContentOperatorWriter.LineTo(pathStream, lastPoint.X, lastPoint.Y);

            reflectedPoint = null;

            this.UpdateBounds(lastPoint.X, lastPoint.Y);
        }

        #endregion
        #region AddPolyLineTo()

        /// <summary>
        /// Adds a sequence of lines to the path. The first line begins at the last point of the path and ends at the first <see cref="Mivoza.Pdf.Graphics.PdfPoint"/> in the specified <see cref="Mivoza.Pdf.Graphics.PdfPoint"/>'s array. Each successive line begins at the ending point of the previous line and ends at the next <see cref="Mivoza.Pdf.Graphics.PdfPoint"/> in the array.
        /// </summary>
        /// <param name="points">The array of <see cref="Mivoza.Pdf.Graphics.PdfPoint"/> that specifies the coordinates of the ending <see cref="Mivoza.Pdf.Graphics.PdfPoint"/> of each line.</param>
        /// <exception cref="System.ArgumentNullException">
        /// points is null.
        /// </exception>
        public void AddPolyLineTo(PdfPoint[] points)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points", "points cannot be null.");
            }

            // An empty array passes the null check but throws at the index below after writing
            // nothing.
            for (int i = 0; i < points.Length; i++)
            {
                ContentOperatorWriter.LineTo(pathStream, points[i].X, points[i].Y);
                this.UpdateBounds(points[i].X, points[i].Y);
            }

            lastPoint.X = points[points.Length - 1].X;
            lastPoint.Y = points[points.Length - 1].Y;

            reflectedPoint = null;
        }

        #endregion
        #region AddPolygon()

        /// <summary>
        /// Adds a polygon to the path.
        /// </summary>
        /// <param name="points">The array of <see cref="Mivoza.Pdf.Graphics.PdfPoint"/> that specifies the coordinates of the vertices of the polygon.</param>
        /// <exception cref="System.ArgumentNullException">
        /// points is null or points is empty.
        /// </exception>
        public void AddPolygon(PdfPoint[] points)
        {
            if (points == null || points.Length == 0)
            {
                throw new ArgumentNullException("points", "points cannot be null or empty.");
            }

            ContentOperatorWriter.MoveTo(pathStream, points[0].X, points[0].Y);
            this.UpdateBounds(points[0].X, points[0].Y);

            for (int i = 1; i < points.Length; i++)
            {
                ContentOperatorWriter.LineTo(pathStream, points[i].X, points[i].Y);
                this.UpdateBounds(points[i].X, points[i].Y);
            }

            // The polygon is closed here, so no line back to the first vertex is needed.
            ContentOperatorWriter.ClosePath(pathStream);

            lastPoint.X = points[points.Length - 1].X;
            lastPoint.Y = points[points.Length - 1].Y;

            reflectedPoint = null;
        }

        #endregion

        #region AddArc()

        /// <summary>
        /// Adds an elliptical arc to the current path. The arc begins at the last point and ends where it intersects the ellipse.
        /// </summary>
        /// <param name="left">The left corner of the rectangle that bound the ellipse.</param>
        /// <param name="top">The upper corner of the rectangle that bound the ellipse.</param>
        /// <param name="width">The width of the ellipse.</param>
        /// <param name="height">The height of the ellipse.</param>
        /// <param name="startAngle">The starting angle of the arc in degrees measured clackwise along the ellipse from the positive X-axis.</param>
        /// <param name="sweepAngle">The angle of the arc in degrees measured clackwise along the ellipse from the start point.</param>
        public void AddArc(double left, double top, double width, double height, double startAngle, double sweepAngle)
        {
            ContentOperatorWriter.Arc(pathStream, left, top, width, height, startAngle, sweepAngle, 0d, 0, false);

            // Bounds use the whole ellipse rectangle, not only the arc, so they can be larger than
            // the drawn shape.
            this.UpdateBounds(left, top);
            this.UpdateBounds(left + width, top + height);
        }

        /// <summary>
        /// Adds an elliptical arc to the current path. The arc begins at the last point and ends where it intersects the ellipse.
        /// </summary>
        /// <param name="left">The left corner of the rectangle that bound the ellipse.</param>
        /// <param name="top">The upper corner of the rectangle that bound the ellipse.</param>
        /// <param name="width">The width of the ellipse.</param>
        /// <param name="height">The height of the ellipse.</param>
        /// <param name="startAngle">The starting angle of the arc in degrees measured clackwise along the ellipse from the positive X-axis.</param>
        /// <param name="sweepAngle">The angle of the arc in degrees measured clackwise along the ellipse from the start point.</param>
        /// <param name="fromCurrentPoint">When true, the arc is added to the path automatically as a line.</param>
        public void AddArcFromCurrentPoint(double left, double top, double width, double height, double startAngle, double sweepAngle, bool fromCurrentPoint)
        {
            ContentOperatorWriter.PathArc(pathStream, left, top, width, height, startAngle, sweepAngle, 0d, fromCurrentPoint);

            this.UpdateBounds(left, top);
            this.UpdateBounds(left + width, top + height);
        }

        #endregion
        #region AddRectangle()

        /// <summary>
        /// Adds a rectangle to the path.
        /// </summary>
        /// <param name="left">The left corner of the rectangle.</param>
        /// <param name="top">The upper corner of the rectangle.</param>
        /// <param name="width">The width of the rectangle.</param>
        /// <param name="height">The height of the rectangle.</param>
        public void AddRectangle(double left, double top, double width, double height)
        {
            ContentOperatorWriter.Rectangle(pathStream, left, top, width, height, 0d);

            this.UpdateBounds(left, top);
            this.UpdateBounds(left + width, top + height);
        }

        #endregion
        #region AddRoundRectangle()

        /// <summary>
        /// Adds a rounded rectangle to the path.
        /// </summary>
        /// <param name="left">The left corner of the rectangle.</param>
        /// <param name="top">The upper corner of the rectangle.</param>
        /// <param name="width">The width of the rectangle.</param>
        /// <param name="height">The height of the rectangle.</param>
        /// <param name="ellipseWidth">The width of the ellipse that defines the rounded corners.</param>
        /// <param name="ellipseHeight">The height of the ellipse that defines the rounded corners.</param>
        public void AddRoundRectangle(double left, double top, double width, double height, double ellipseWidth, double ellipseHeight)
        {
            ContentOperatorWriter.RoundedRectangle(pathStream, left, top, width, height, ellipseWidth, ellipseHeight, 0d);

            this.UpdateBounds(left, top);
            this.UpdateBounds(left + width, top + height);
        }

        #endregion

        #region AddBezierTo()

        /// <summary>
        /// Adds a Bézier spline to the path.
        /// </summary>
        /// <param name="x1">The x-coordinate of the first control point of the Bézier spline.</param>
        /// <param name="y1">The y-coordinate of the first control point of the Bézier spline.</param>
        /// <param name="x2">The x-coordinate of the second control point of the Bézier spline.</param>
        /// <param name="y2">The y-coordinate of the second control point of the Bézier spline.</param>
        /// <param name="x3">The x-coordinate of the ending point of the Bézier spline.</param>
        /// <param name="y3">The y-coordinate of the ending point of the Bézier spline.</param>
        public void AddBezierTo(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            ContentOperatorWriter.CurveTo(pathStream, x1, y1, x2, y2, x3, y3);

            lastPoint.X = x3;
            lastPoint.Y = y3;

            // Mirrors the second control point through the end point. With x2 at 4 and x3 at 6
            // this gives 8, the first control point for a smooth follow-on curve.
            reflectedPoint = new PdfPoint(x3 + (x3 - x2), y3 + (y3 - y2));

            this.UpdateBounds(x1, y1);
            this.UpdateBounds(x2, y2);
            this.UpdateBounds(x3, y3);
        }

        internal void AddBezierToRelative(double dx1, double dy1, double dx2, double dy2, double dx3, double dy3)
        {
            this.AddBezierTo(lastPoint.X + dx1, lastPoint.Y + dy1, lastPoint.X + dx2, lastPoint.Y + dy2, lastPoint.X + dx3, lastPoint.Y + dy3);
        }

        #endregion
        #region AddReflectedBezierTo()

        internal void AddReflectedBezierTo(double x2, double y2, double x3, double y3)
        {
            // With no previous curve, the current point stands in for the first control point.
            if (reflectedPoint != null)
            {
                ContentOperatorWriter.CurveTo(pathStream, reflectedPoint.X, reflectedPoint.Y, x2, y2, x3, y3);
                this.UpdateBounds(reflectedPoint.X, reflectedPoint.Y);
            }
            else
            {
                ContentOperatorWriter.CurveTo(pathStream, lastPoint.X, lastPoint.Y, x2, y2, x3, y3);
                this.UpdateBounds(lastPoint.X, lastPoint.Y);
            }

            this.UpdateBounds(x2, y2);
            this.UpdateBounds(x3, y3);

            lastPoint.X = x3;
            lastPoint.Y = y3;

            reflectedPoint = new PdfPoint(x3 + (x3 - x2), y3 + (y3 - y2));
        }

        internal void AddReflectedBezierToRelative(double dx2, double dy2, double dx3, double dy3)
        {
            this.AddReflectedBezierTo(lastPoint.X + dx2, lastPoint.Y + dy2, lastPoint.X + dx3, lastPoint.Y + dy3);
        }

        #endregion
        #region AddQuadraticBezierTo()

        internal void AddQuadraticBezierTo(double controlX, double controlY, double x, double y)
        {
            // Raises a quadratic curve to a cubic one: each cubic control point lies two thirds of
            // the way from an end point toward the quadratic control point.
            double firstX = (controlX * 2 + lastPoint.X) / 3;
            double firstY = (controlY * 2 + lastPoint.Y) / 3;

            double secondX = (controlX * 2 + x) / 3;
            double secondY = (controlY * 2 + y) / 3;

            ContentOperatorWriter.CurveTo(pathStream, firstX, firstY, secondX, secondY, x, y);

            lastPoint.X = x;
            lastPoint.Y = y;

            this.UpdateBounds(firstX, firstY);
            this.UpdateBounds(secondX, secondY);
            this.UpdateBounds(x, y);

            // The mirror is taken through the quadratic control point, so a following smooth
            // quadratic continues the same tangent.
            reflectedPoint = new PdfPoint(x + (x - controlX), y + (y - controlY));
        }

        internal void AddQuadraticBezierToRelative(double dControlX, double dControlY, double dx, double dy)
        {
            this.AddQuadraticBezierTo(lastPoint.X + dControlX, lastPoint.Y + dControlY, lastPoint.X + dx, lastPoint.Y + dy);
        }

        #endregion
        #region AddQuadraticReflectedBezierTo()

        internal void AddQuadraticReflectedBezierTo(double x, double y)
        {
            if (reflectedPoint != null)
            {
                this.AddQuadraticBezierTo(reflectedPoint.X, reflectedPoint.Y, x, y);
            }
            else
            {
                this.AddQuadraticBezierTo(lastPoint.X, lastPoint.Y, x, y);
            }
        }

        internal void AddQuadraticReflectedBezierToRelative(double dx, double dy)
        {
            this.AddQuadraticReflectedBezierTo(lastPoint.X + dx, lastPoint.Y + dy);
        }

        #endregion
        #region AddPolyBezierTo()

        /// <summary>
        /// Adds a sequence of Bézier splines to the path.
        /// </summary>
        /// <param name="points">The array of PdfPoints that specifies the starting PdfPoint, the two control points, and the endingPdfPoint for the first spline as well as the endingPdfPoint for each successive spline, because each spline begins at the endingPdfPoint of the preceding spline.</param>
        /// <exception cref="System.ArgumentNullException">
        /// points is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// points does not have enough points.
        /// </exception>
        public void AddPolyBezierTo(PdfPoint[] points)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points", "points cannot be null.");
            }

            if (points.Length < 3)
            {
                throw new ArgumentException("points", "points array must have at least 3 elements.");
            }

            // Takes points in groups of three; a length that is not a multiple of three throws on
            // the last group, after the earlier curves have been written.
            for (int i = 0; i < points.Length; i += 3)
            {
                this.AddBezierTo(points[i].X, points[i].Y, points[i + 1].X, points[i + 1].Y, points[i + 2].X, points[i + 2].Y);
            }
        }

        #endregion

        #region AddEllipse()

        /// <summary>
        /// Adds a ellipse to the path.
        /// </summary>
        /// <param name="left">The left corner of the rectangle that bound the ellispse.</param>
        /// <param name="top">The upper corner of the rectangle that bound the ellipse.</param>
        /// <param name="width">The width of the ellipse.</param>
        /// <param name="height">The height of the ellipse.</param>
        public void AddEllipse(double left, double top, double width, double height)
        {
            ContentOperatorWriter.Ellipse(pathStream, left, top, width, height, 0d);

            this.UpdateBounds(left, top);
            this.UpdateBounds(left + width, top + height);
        }

        #endregion

        #region CloseSubpath()

        /// <summary>
        /// Closes the last subpath. Draws a line from the last PdfPoint to the original starting PdfPoint.
        /// </summary>
        public void CloseSubpath()
        {
            // The current point returns to the subpath start, matching where the closing line
            // ends.
            lastPoint.X = subpathStart.X;
            lastPoint.Y = subpathStart.Y;

            ContentOperatorWriter.ClosePath(pathStream);
        }

        #endregion
    }

    #endregion
}

using System;
using System.Globalization;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a visual rectangle.
    /// </summary>
    public class PdfVisualRectangle
    {
        /// <summary>
        /// Creates a new visual rectangle instance.
        /// </summary>
        public PdfVisualRectangle() {}

        /// <summary>
        /// Creates a new visual rectangle instance initialized to a specified left, top coordinates and width, height.
        /// </summary>
        /// <param name="left">The left coordinate of the rectangle.</param>
        /// <param name="top">The top coordinate of the rectangle.</param>
        /// <param name="width">The width of the rectangle.</param>
        /// <param name="height">The height of the rectangle.</param>
        public PdfVisualRectangle(double left, double top, double width, double height)
        {
            // Left and top are stored as given. Width and height go through the setters, so a
            // negative size throws before the object is returned.
            _left = left;
            _top = top;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Creates a new visual rectangle instance initialized to the specified visual rectangle structure.
        /// </summary>
        /// <param name="source">The visual rectangle whose values are used to initialize the new visual rectangle.</param>
        public PdfVisualRectangle(PdfVisualRectangle source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            // The fields are copied directly. The source already passed the setter checks, so
            // nothing is validated again.
            _left = source._left;
            _top = source._top;
            _width = source._width;
            _height = source._height;
        }

        /// <summary>
        /// Gets or sets the left coordinate of the rectangle.
        /// </summary>
        public double Left
        {
            get { return _left; }
            set { _left = value; }
        }
        private double _left;

        /// <summary>
        /// Gets or sets the top coordinate of the rectangle.
        /// </summary>
        public double Top
        {
            get { return _top; }
            set { _top = value; }
        }
        private double _top;

        /// <summary>
        /// Gets or sets the width of the rectangle.
        /// </summary>
        public double Width
        {
            get { return _width; }
            set
            {
                // Zero is accepted and gives a degenerate rectangle that still matches points
                // lying on its edge.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Width cannot be less than zero.");
                }

                _width = value;
            }
        }
        private double _width;

        /// <summary>
        /// Gets or sets the height of the rectangle.
        /// </summary>
        public double Height
        {
            get { return _height; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Height cannot be less than zero.");
                }

                _height = value;
            }
        }
        private double _height;

        /// <summary>
        /// Checks whether self rectangle intersects with the specified rectangle.
        /// </summary>
        /// <param name="visualRectangle">The rectangle to be checked.</param>
        /// <returns>Returns true when the rectangle provided intersects with the self.</returns>
        public bool IntersectsWith(PdfVisualRectangle visualRectangle)
        {
            // A null argument counts as no overlap rather than an error, unlike
            // IsPointInRectangle, which throws.
            bool result = false;

            if (visualRectangle != null)
            {
                // Edges are inclusive, so rectangles that only touch count as intersecting.
                // Example: Left 0 Width 10 against Left 10 Width 5 gives 10 <= 10 and 15 >= 0,
                // which is true if the vertical ranges also meet.
                result = 
                    visualRectangle.Left <= Left + Width &&
                    visualRectangle.Left + visualRectangle.Width >= Left &&
                    visualRectangle.Top <= Top + Height &&
                    visualRectangle.Top + visualRectangle.Height >= Top;
            }

            return result;
        }

        /// <summary>
        /// Checks whether a point is inside the rectangle.
        /// </summary>
        /// <param name="point">The point to be checked.</param>
        /// <returns>Returns true when the point is inside the rectangle.</returns>
        public bool IsPointInRectangle(PdfPoint point)
        {
            if (point == null)
            {
                throw new ArgumentNullException("point");
            }
            return IsPointInRectangle(point.X, point.Y);
        }

        /// <summary>
        /// Checks whether a point is inside the rectangle.
        /// </summary>
        /// <param name="x">The X coordinate of the point.</param>
        /// <param name="y">The Y coordinate of the point.</param>
        /// <returns>Returns true when the point is inside the rectangle.</returns>
        public bool IsPointInRectangle(double x, double y)
        {
            // Both bounds are inclusive on each axis. Example: Left 2 and Width 3 accept x from 2
            // to 5, including 5 itself.
            if (x >= _left && x <= _left + _width &&
                y >= _top && y <= _top + _height)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a string that represents the current rectangle.
        /// </summary>
        /// <returns>A string that represents the current rectangle.</returns>
        public override string ToString()
        {
            // The invariant culture keeps the decimal point the same in every locale. Up to six
            // decimals are printed with trailing zeros dropped, so 1.5 prints as 1.5 and 1/3
            // prints as 0.333333.
            return string.Format(CultureInfo.InvariantCulture, "[L:{0:0.######} T:{1:0.######} W:{2:0.######} H:{3:0.######}]", _left, _top, _width, _height);
        }
    }
}

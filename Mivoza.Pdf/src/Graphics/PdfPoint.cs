using System;
using System.Globalization;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents an ordered pair of floating-point x- and y- coordinates that defines a point in a two-dimensional plane.
    /// </summary>
    public class PdfPoint
    {
        /// <summary>
        /// Internal fields let PdfMatrix change points in place without going through the
        /// properties.
        /// </summary>
        internal double x;
        internal double y;

        /// <summary>
        /// Initializes a new instance of the PdfPoint class.
        /// </summary>
        public PdfPoint()
        {
            this.x = 0;
            this.y = 0;
        }

        /// <summary>
        /// Initializes a new instance of the PdfPoint class with the specified coordinates.
        /// </summary>
        /// <param name="x">The horizontal position of the point.</param>
        /// <param name="y">The vertical position of the point.</param>
        public PdfPoint(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Initializes a new instance of the PdfPoint class from the specified Point.
        /// </summary>
        /// <param name="point">The point object to copy.</param>
        public PdfPoint(PdfPoint point)
        {
            // Copying from null is refused rather than giving the origin.
            if(point == null)
            {
                throw new ArgumentNullException("point");
            }

            this.x = point.x;
            this.y = point.y;
        }

        /// <summary>
        /// Gets or sets the x-coordinate of the PdfPoint.
        /// </summary>
        public double X
        {
            get { return x; }
            set { x = value; }
        }

        /// <summary>
        /// Gets or sets the y-coordinate of the PdfPoint.
        /// </summary>
        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>
        /// Converts the numeric coordinates of the PdfPoint to their equivalent string representations.
        /// </summary>
        public override string ToString()
        {
            // Invariant culture keeps the decimal point fixed; up to eight decimals and no
            // trailing zeros, so (1.5, 2) gives "X: 1.5; Y: 2".
            return string.Format( CultureInfo.InvariantCulture, "X: {0:0.########}; Y: {1:0.########}", this.x, this.y);           
        }        
    }
}

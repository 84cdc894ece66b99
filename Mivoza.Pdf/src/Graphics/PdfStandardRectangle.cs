using Mivoza.Pdf.Core.Cos;
using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Defines a rectangle object.
    /// </summary>
    public class PdfStandardRectangle
    {
        PdfCosArray array;

        /// <summary>
        /// Initializes a new instance of the PdfStandardRectangle class.
        /// </summary>
        public PdfStandardRectangle()
        {
            // Starts as four zeros, which IsEmpty reports as empty.
            this.array = new PdfCosArray(new double[4]);
        }

        /// <summary>
        /// Initializes a new instance of the PdfStandardRectangle class with the specified values.
        /// </summary>
        /// <param name="llx">The llx position for the rectangle.</param>
        /// <param name="lly">The lly position for the rectangle.</param>
        /// <param name="urx">The urx position for the rectangle.</param>
        /// <param name="ury">The ury position for the rectangle.</param>
        public PdfStandardRectangle(double llx, double lly, double urx, double ury)
            : this(new double[] { llx, lly, urx, ury })
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfStandardRectangle class with the specified PdfPoints.
        /// </summary>
        /// <param name="ll">A PdfPoint representing the point at (LLX, LLY).</param>
        /// <param name="ur">A PdfPoint representing the point at (URX, URY).</param>
        public PdfStandardRectangle(PdfPoint ll, PdfPoint ur)
            : this()
        {
            // Points are stored as given, with no normalization, so LL may end up above or right
            // of UR.
            this.LL = ll;
            this.UR = ur;
        }

        /// <summary>
        /// Initializes a new instance of the PdfStandardRectangle class.
        /// </summary>
        /// <param name="rectangle">The rectangle to copy.</param>
        public PdfStandardRectangle(PdfStandardRectangle rectangle)
            : this()
        {
            if (rectangle == null)
            {
                throw new ArgumentNullException("rectangle");
            }

            this.LL = rectangle.LL;
            this.UR = rectangle.UR;
        }

        internal PdfStandardRectangle(PdfCosArray array)
        {
            // Swaps whole COS elements so the wrapped array itself becomes normalized, with
            // lower-left before upper-right.
            double[] pos = array.GetDoubleArray();
            // normalize rectancle llx < urx && lly < ury
            if (pos[0] > pos[2])
            {
                PdfCosObject obj = array[0];
                array[0] = array[2];
                array[2] = obj;
            }
            if (pos[1] > pos[3])
            {
                PdfCosObject obj = array[1];
                array[1] = array[3];
                array[3] = obj;
            }
            this.array = array;
        }

        /// <summary>
        /// Swaps inside the caller's array, so the passed array is changed too.
        /// </summary>
        internal PdfStandardRectangle(double[] array)
        {
            // normalize rectancle llx < urx && lly < ury
            if (array[0] > array[2])
            {
                double pos = array[0];
                array[0] = array[2];
                array[2] = pos;
            }
            if (array[1] > array[3])
            {
                double pos = array[1];
                array[1] = array[3];
                array[3] = pos;
            }
            this.array = new PdfCosArray(array);
        }

        internal PdfCosArray CosArray
        {
            get { return this.array; }
            set { this.array = value; }
        }

        /// <summary>
        /// Gets or sets the LLX value of the PdfStandardRectangle.
        /// </summary>
        public double LLX
        {
            // Read from the COS array on each access, so the value follows any change to the
            // shared array.
            get { return this.array.GetElementAsNumber(0); }
            internal set { this.array[0] = new PdfCosNumber(value); }
        }

        /// <summary>
        /// Gets or sets the LLY value of the PdfStandardRectangle.
        /// </summary>
        public double LLY
        {
            get { return this.array.GetElementAsNumber(1); }
            internal set { this.array[1] = new PdfCosNumber(value); }
        }

        /// <summary>
        /// Gets or sets a PdfPoint representing the LL (Lower Left) point of the rectangle.
        /// </summary>
        public PdfPoint LL
        {
            get
            {
                return new PdfPoint(this.array.GetElementAsNumber(0), this.array.GetElementAsNumber(1));
            }
            set
            {
                if(value == null)
                {
                    throw new ArgumentNullException("LL");
                }

                this.array[0] = new PdfCosNumber(value.X);
                this.array[1] = new PdfCosNumber(value.Y);
            }
        }

        /// <summary>
        /// Gets or sets the URX value of the PdfStandardRectangle.
        /// </summary>
        public double URX
        {
            get { return this.array.GetElementAsNumber(2); }
            internal set { this.array[2] = new PdfCosNumber(value); }
        }

        /// <summary>
        /// Gets or sets the URY value of the PdfStandardRectangle.
        /// </summary>
        public double URY
        {
            get { return this.array.GetElementAsNumber(3); }
            internal set { this.array[3] = new PdfCosNumber(value); }
        }

        /// <summary>
        /// Gets or sets a PdfPoint representing the UR (Upper Right) point of the rectangle.
        /// </summary>
        public PdfPoint UR
        {
            get
            {
                return new PdfPoint(this.array.GetElementAsNumber(2), this.array.GetElementAsNumber(3));
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("UR");
                }

                this.array[2] = new PdfCosNumber(value.X);
                this.array[3] = new PdfCosNumber(value.Y);
            }
        }

        /// <summary>
        /// Gets or sets the width of the rectangle.
        /// </summary>
        public double Width
        {
            get { return this.URX - this.LLX; }
            internal set 
            {
                // Grows from LLX, so LLX stays fixed and only URX moves.
                if(value < 0)
                {
                    throw new ArgumentOutOfRangeException("Width cannot be less than zero.");
                }

                this.URX = this.LLX + value; 
            }
        }

        /// <summary>
        /// Gets or sets the height of the rectangle.
        /// </summary>
        public double Height
        {
            get { return this.URY - this.LLY; }
            internal set 
            {
                // Grows from LLY, so LLY stays fixed and only URY moves.
                if(value < 0)
                {
                    throw new ArgumentOutOfRangeException("Height cannot be less than zero.");
                }

                this.URY = this.LLY + value; 
            }
        }

        /// <summary>
        /// Returns a string that represents the PdfStandardRectangle.
        /// </summary>
        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "[LLX:{0:0.######} LLY:{1:0.######} URX:{2:0.######} URY:{3:0.######} W:{4:0.######} H:{5:0.######} ]", this.LLX, this.LLY, this.URX, this.URY, this.Width, this.Height);
        }

        /// <summary>
        /// Returns a value indicating whether the specified PdfPoint is in the rectangle.
        /// </summary>
        /// <param name="point">The PdfPoint to evaluate.</param>
        public bool IsPointInRectangle(PdfPoint point)
        {
            if (point == null)
            {
                throw new ArgumentNullException("point");
            }

            return this.IsPointInRectangle(point.X, point.Y);
        }

        /// <summary>
        /// Returns a value indicating whether the specified x-, and y-coordinates are in the rectangle.
        /// </summary>
        /// <param name="x">The x-coordinate to check.</param>
        /// <param name="y">The y-coordinate to check.</param>
        public bool IsPointInRectangle(double x, double y)
        {
            // Edges count as inside; assumes the rectangle is normalized.
            if (x >= this.LLX && x <= this.URX && y >= this.LLY && y <= this.URY)
            {
                return true;
            }
            return false;
        }

        internal double[] ToArray()
        {
            return this.array.GetDoubleArray();
        }

        internal bool IsEmpty
        {
            get
            {
                // All four coordinates at zero also counts as empty, not only a null array.
                return (this.array == null || (this.LLX == 0 && this.LLY == 0 && this.URX == 0 && this.URY == 0));
            }
        }

        internal PdfPoint[] ClipPolygon(PdfPoint[] points)
        {
            return Mivoza.Pdf.NetStandard.ContentOperatorWriter.ClipPolygon(new PdfPoint[] { new PdfPoint(this.LLX, this.LLY), new PdfPoint(this.URX, this.URY) }, points);
        }
    }
}

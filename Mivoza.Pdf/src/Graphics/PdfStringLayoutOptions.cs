namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the text string layout options.
    /// </summary>
    public class PdfStringLayoutOptions
    {
        /// <summary>
        /// Creates a new string layout options instance.
        /// </summary>
        public PdfStringLayoutOptions()
        {
            // Defaults put the text at the origin with top-left alignment. Zero width and height
            // mean no clipping occurs. LineSpacingAdjustment is not set here and keeps the field
            // default of 0.
            _horizontalAlign = PdfStringHorizontalAlign.Left;
            _verticalAlign = PdfStringVerticalAlign.Top;
            _x = 0;
            _y = 0;
            _width = 0;
            _height = 0;
            _rotation = 0;
            _forceLongWordsWrap = false;
        }

        /// <summary>
        /// Creates a new string layout options instance initialized to the specified value.
        /// </summary>
        /// <param name="source">The string layout options object whose values are used to initialize the new string.</param>
        public PdfStringLayoutOptions(PdfStringLayoutOptions source)
        {
            // Every member copied here is a value type, so later changes to either instance do not
            // reach the other.
            _horizontalAlign = source.HorizontalAlign;
            _verticalAlign = source.VerticalAlign;
            _x = source.X;
            _y = source.Y;
            _width = source.Width;
            _height = source.Height;
            _rotation = source.Rotation;
            _lineSpacingAdjustment = source.LineSpacingAdjustment;
            _forceLongWordsWrap = source.ForceLongWordsWrap;
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of text within its containing rectangle.
        /// </summary>
        public PdfStringHorizontalAlign HorizontalAlign
        {
            get { return _horizontalAlign; }
            set { _horizontalAlign = value; }
        }
        private PdfStringHorizontalAlign _horizontalAlign;

        /// <summary>
        /// Gets or sets the vertical alignment of text within its containing rectangle.
        /// </summary>
        public PdfStringVerticalAlign VerticalAlign
        {
            get { return _verticalAlign; }
            set { _verticalAlign = value; }
        }
        private PdfStringVerticalAlign _verticalAlign;

        /// <summary>
        /// Gets or sets the X coordinate on the page where the string is to be drawn.
        /// </summary>
        public double X
        {
            get { return _x; }
            set { _x = value; }
        }
        private double _x;

        /// <summary>
        /// Gets or sets the Y coordinate on the page where the string is to be drawn.
        /// </summary>
        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }
        private double _y;

        /// <summary>
        /// Gets or sets the width of the containing rectangle within which to draw the text.
        /// </summary>
        /// <remarks>
        /// If the Width or Height property has a value of zero, no clipping occurs.
        /// </remarks>
        public double Width
        {
            // Zero here disables clipping even when Height is non-zero. No range check is made, so
            // any double is stored as given.
            get { return _width; }
            set { _width = value; }
        }
        private double _width;

        /// <summary>
        /// Gets or sets the height of the containing rectangle within which to draw the text.
        /// </summary>
        /// <remarks>
        /// If the Width or Height property has a value of zero, no clipping occurs.
        /// </remarks>
        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }
        private double _height;

        /// <summary>
        /// Gets or sets the number of degrees by which text should be rotated.
        /// </summary>
        public double Rotation
        {
            // The value is in degrees and is stored without normalisation, so 450 stays 450 rather
            // than becoming 90.
            get { return _rotation; }
            set { _rotation = value; }
        }
        private double _rotation;

        /// <summary>
        /// Gets or sets line spacing adjustment.
        /// </summary>
        public double LineSpacingAdjustment
        {
            get { return _lineSpacingAdjustment; }
            set { _lineSpacingAdjustment = value; }
        }
        private double _lineSpacingAdjustment; 

        /// <summary>
        /// Gets or sets whether long words should be forcefully wrapped when the string is bounded by a clip rectangle. 
        /// </summary>
        /// <remarks>
        /// Setting this property to true forces words longer than the bounding rectangle to wrap into multiple lines.
        /// </remarks>
        public bool ForceLongWordsWrap
        {
            // This only has an effect when a clip rectangle exists, which requires both Width and
            // Height to be non-zero.
            get { return _forceLongWordsWrap; }
            set { _forceLongWordsWrap = value; }
        }
        private bool _forceLongWordsWrap;
    }
}

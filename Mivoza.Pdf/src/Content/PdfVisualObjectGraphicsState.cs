using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Pdf visual object graphics state.
    /// </summary>
    public class PdfVisualObjectGraphicsState
    {
        /// <summary>
        /// The alpha values are stored exactly as assigned; this class applies no range check.
        /// </summary>
        private double fillAlpha;

        private double strokeAlpha;

        private PdfPathVisualObject clippingPath;

        /// <summary>
        /// Internal string with no use in this class; it is never shown through the public members.
        /// </summary>
        private string extGStateName;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfVisualObjectGraphicsState"/> class.
        /// </summary>
        internal PdfVisualObjectGraphicsState()
        {
        }

        /// <summary>
        /// Gets alpha applied to the fill for vector and raster graphics visual objects
        /// </summary>
        public double FillAlpha
        {
            get => fillAlpha;

            internal set => fillAlpha = value;
        }

        /// <summary>
        /// Gets alpha applied to the stroke for vector graphics visual objects
        /// </summary>
        public double StrokeAlpha
        {
            get => strokeAlpha;

            internal set => strokeAlpha = value;
        }

        /// <summary>
        /// Gets geometric path that limits a visual object area
        /// </summary>
        public PdfPathVisualObject ClippingPath
        {
            get => clippingPath;

            internal set => clippingPath = value;
        }

        internal string ExtGStateName
        {
            get => extGStateName;

            set => extGStateName = value;
        }
    }
}

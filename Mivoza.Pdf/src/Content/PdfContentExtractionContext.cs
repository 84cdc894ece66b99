using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents PDF content extraction context contains methods and properties to control or determine content extraction behavior.
    /// </summary>
    public class PdfContentExtractionContext
    {
        #region Fields

        /// <summary>
        /// Working buffer of 1 MiB, allocated for every context.
        /// </summary>
        internal byte[] WorkBuffer = new byte[1024 * 1024];
        private TextExtractionContext textExtractor;
        private VisualObjectExtractionContext extractionHelper;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Mivoza.Pdf.Content.PdfContentExtractionContext">PdfContentExtractionContext</see> class.
        /// </summary>
        public PdfContentExtractionContext()
        {
            textExtractor = new TextExtractionContext(null);
            extractionHelper = new VisualObjectExtractionContext(null);
            TextExtractionOptions = new PdfTextExtractionOptions();
        }

        #endregion

        #region Properties
        internal TextExtractionContext TextExtractor
        {
            get
            {
                return this.textExtractor;
            }
        }

        /// <summary>
        /// Gets or sets the text Extraction Options.
        /// </summary>
        /// <returns>Returns the text Extraction Options.</returns>
        public PdfTextExtractionOptions TextExtractionOptions
        {
            get { return this.textExtractor.Options; }
            set { this.textExtractor.Options = value; }
        }
        internal VisualObjectExtractionContext ExtractionHelper
        {
            get
            {
                return this.extractionHelper;
            }
        }
        #endregion
    }
}

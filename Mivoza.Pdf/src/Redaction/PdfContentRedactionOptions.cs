using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Redaction
{
    /// <summary>
    /// Represents content redaction options.
    /// </summary>
    public class PdfContentRedactionOptions
    {
        bool includePartialCharacters;
        PdfColor redactionColor;
        PdfContentRedactType contentRedactType;

        /// <summary>
        /// Initializes new instance of the <see cref="PdfContentRedactionOptions"/> class.
        /// </summary>
        public PdfContentRedactionOptions()
        {
            // By default partial characters are redacted, no fill colour is set, and both text and
            // images are redacted.
            this.includePartialCharacters = true;

            this.redactionColor = null;

            this.contentRedactType =  PdfContentRedactType.Text | PdfContentRedactType.Image;
        }

        /// <summary>
        /// Gets or sets whether partial characters need to be redacted.
        /// When this property is <b>true</b> partial characters will be redacted.
        /// When this property is <b>false</b> partial characters will not be redacted.
        /// </summary>
        public bool IncludePartialCharacters
        {
            get { return this.includePartialCharacters; }
            set { this.includePartialCharacters = value; }
        }

        /// <summary>
        /// Gets or sets color used to overwrite redacted area.
        /// </summary>
        public PdfColor RedactionColor
        {
            get { return this.redactionColor; }
            set { this.redactionColor = value; }
        }

        /// <summary>
        /// Gets or sets the content redact type.
        /// </summary>
        public PdfContentRedactType ContentRedactType
        {
            get { return this.contentRedactType; }
            set { this.contentRedactType = value; }
        }
    }
}

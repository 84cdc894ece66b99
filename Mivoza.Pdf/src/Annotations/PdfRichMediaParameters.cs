namespace Mivoza.Pdf.Annotations
{
    #region Using directives

    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;

    #endregion Using directives

    /// <summary>Defines the variables which can be passed to a Flash player instance at the time it is instantiated.,
    /// if PdfRichMediaContent contains Flash content.</summary>
    /// <remarks>
    /// <para />Note: If PdfRichMediaContent content is not a Flash content then the value set to flash variables will be ignored.
    /// <para />Instances of this class are supposed to be used with PdfRichMediaInstance <see cref="PdfRichMediaInstance"/>.
    /// </remarks>
    /// <example><code source="..\Examples\cs\PdfRichMediaParametersExample.cs"/></example>
    public class PdfRichMediaParameters
    {
        /// <summary>
        /// Backing parameters dictionary, referenced by the owning instance under Params.
        /// </summary>
        private PdfCosDictionary cosParameters;

        /// <summary>Initializes a new instance of the <see cref="PdfRichMediaParameters"/> class.</summary>
        public PdfRichMediaParameters()
        {
            this.cosParameters = new PdfCosDictionaryContainer();
            this.cosParameters[PdfNames.Type] = PdfNames.RichMediaParams;
            this.cosParameters[PdfNames.Binding] = PdfNames.Background;
            // FlashVars starts as an empty string, so Variables reads as empty instead of falling
            // back to a default.
            this.cosParameters[PdfNames.FlashVars] = new PdfCosString("");
        }

        /// <summary>Initializes a new instance of the <see cref="PdfRichMediaParameters"/> class.</summary>
        /// <param name="cosParameters">The cosparameters.</param>
        internal PdfRichMediaParameters(PdfCosDictionary cosParameters)
        {
            this.cosParameters = cosParameters;
        }

        /// <summary>Gets or sets the join resource.</summary>
        /// <value>The join resource.</value>
        internal PdfCosDictionary CosDictionary
        {
            get { return cosParameters; }
            set { cosParameters = value; }
        }

        /// <summary>Gets or sets the varibales.</summary>
        /// <value>The varibales.</value>
        public string Variables
        {
            get
            {
                // When no entry exists, an empty string is returned.
                return this.cosParameters.GetString("/FlashVars", "");
            }
            set
            {
                // Null is stored as an empty string, so the getter never returns null for a value
                // set here.
                this.cosParameters[PdfNames.FlashVars] = new PdfCosString(value ?? "");
            }
        }
    }
}

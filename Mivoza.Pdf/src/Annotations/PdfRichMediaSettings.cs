namespace Mivoza.Pdf.Annotations
{
    #region Using directives

    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;

    #endregion Using directives

    /// <summary>Defines the set of active instances of PdfRichMediaInstance for each activation and deactivation state on the page, these states can be stored in a PDF file.</summary>
    /// <example><code source="..\Examples\cs\PdfRichMediaSettingsExample.cs"/></example>
    public class PdfRichMediaSettings
    {
        /// <summary>
        /// Backing dictionary; the activation and deactivation setters keep its entries in sync.
        /// </summary>
        private PdfCosDictionary cosRichMediaSettings;
        private PdfRichMediaActivation richMediaActivation;
        private PdfRichMediaDeactivation richMediaDeactivation;

        /// <summary>Initializes a new instance of the <see cref="PdfRichMediaSettings"/> class.</summary>
        public PdfRichMediaSettings()
        {
            this.cosRichMediaSettings = new PdfCosDictionaryContainer();
            this.cosRichMediaSettings[PdfNames.Type] = PdfNames.RichMediaSettings;

            // The setters are used so the new dictionaries are written into the settings
            // dictionary.
            this.MediaActivation = new PdfRichMediaActivation();
            this.MediaDeactivation = new PdfRichMediaDeactivation();
        }

        /// <summary>Initializes a new instance of the PdfRichMediaSettings class.</summary>
        /// <param name="cosRichMediaSettings">The cosrichmediasettings.</param>
        internal PdfRichMediaSettings(PdfCosDictionary cosRichMediaSettings)
        {
            this.cosRichMediaSettings = cosRichMediaSettings;

            // A non-dictionary Activation entry is treated as missing and replaced.
            PdfCosDictionary cosActivation = cosRichMediaSettings[PdfNames.Activation] as PdfCosDictionary;

            if (cosActivation != null)
            {
                // The field is assigned directly because the dictionary is already stored in the
                // settings.
                this.richMediaActivation = new PdfRichMediaActivation(cosActivation);
            }
            else
            {
                this.MediaActivation = new PdfRichMediaActivation();
            }

            PdfCosDictionary cosDeactivation = cosRichMediaSettings[PdfNames.Deactivation] as PdfCosDictionary;
            if (cosDeactivation != null)
            {
                this.richMediaDeactivation = new PdfRichMediaDeactivation(cosDeactivation);
            }
            else
            {
                this.MediaDeactivation = new PdfRichMediaDeactivation();
            }
        }

        /// <summary>Gets or sets the list memory.</summary>
        /// <value>The list memory.</value>
        internal PdfCosDictionary CosDictionary
        {
            get { return this.cosRichMediaSettings; }
            set { this.cosRichMediaSettings = value; }
        }

        /// <summary>Gets the media activation.</summary>
        /// <value>The media activation.</value>
        public PdfRichMediaActivation MediaActivation
        {
            get
            {
                return this.richMediaActivation;
            }
            internal set
            {
                this.richMediaActivation = value;
                // Null removes the entry, because the null-conditional passes null through.
                this.cosRichMediaSettings[PdfNames.Activation] = this.richMediaActivation?.CosDictionary;
            }
        }

        /// <summary>Gets the media deactivation.</summary>
        /// <value>The media deactivation.</value>
        public PdfRichMediaDeactivation MediaDeactivation
        {
            get
            {
                return this.richMediaDeactivation;
            }
            internal set
            {
                this.richMediaDeactivation = value;
                // Deactivation is exposed through CosDictionary, while activation uses CosDictionary.
                this.cosRichMediaSettings[PdfNames.Deactivation] = this.richMediaDeactivation?.CosDictionary;
            }
        }
    }
}

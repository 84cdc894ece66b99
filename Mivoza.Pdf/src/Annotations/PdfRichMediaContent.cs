namespace Mivoza.Pdf.Annotations
{
    #region Using directives

    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;

    #endregion Using directives

    /// <summary>Defines the set of stream objects that serve as containers
    /// for content which can be used by PdfRichMediaAnnotation PDF annotation.</summary>
    /// <example><code source="..\Examples\cs\PdfRichMediaContentExample.cs"/></example>
    public class PdfRichMediaContent
    {
        /// <summary>
        /// Backing dictionary; the Assets setter keeps its Assets entry in sync.
        /// </summary>
        private PdfCosDictionary cosRichMediaContent;
        private PdfRichMediaConfigurationCollection configurations;
        private PdfRichMediaAssetCollection assets;

        /// <summary>Initializes a new instance of the <see cref="PdfRichMediaContent"/> class.</summary>
        public PdfRichMediaContent()
        {
            this.cosRichMediaContent = new PdfCosDictionaryContainer();
            this.cosRichMediaContent[PdfNames.Type] = PdfNames.RichMediaContent;

            // The setter is used so the new assets dictionary is also stored in the content
            // dictionary.
            this.Assets = new PdfRichMediaAssetCollection();

            // Configurations share this asset collection, so instances can resolve their assets
            // against it.
            this.configurations = new PdfRichMediaConfigurationCollection(this, this.assets);
        }

        /// <summary>Initializes a new instance of the PdfRichMediaContent class.</summary>
        /// <param name="cosRichMediaContent">The cosrichmediacontent.</param>
        internal PdfRichMediaContent(PdfCosDictionary cosRichMediaContent)
        {
            this.cosRichMediaContent = cosRichMediaContent;
            PdfCosDictionary cosAssets = cosRichMediaContent[PdfNames.Assets] as PdfCosDictionary;

            if (cosAssets != null)
            {
                // Assigns the field directly, because the loaded dictionary is already the Assets
                // entry.
                this.assets = new PdfRichMediaAssetCollection(cosAssets);
            }
            else
            {
                // When the file has no usable Assets entry, an empty one is created and written
                // back.
                this.Assets = new PdfRichMediaAssetCollection();
            }

            // Assets must be set up before this line, because configurations resolve instance
            // assets from it.
            this.configurations = new PdfRichMediaConfigurationCollection(this, this.assets);
        }

        /// <summary>Gets or sets the list memory.</summary>
        /// <value>The list memory.</value>
        internal PdfCosDictionary CosDictionary
        {
            get { return this.cosRichMediaContent; }
            set { this.cosRichMediaContent = value; }
        }

        /// <summary>Gets the configurations.</summary>
        /// <value>The configurations.</value>
        public PdfRichMediaConfigurationCollection Configurations
        {
            get { return configurations; }
        }

        /// <summary>Gets or sets the assets.</summary>
        /// <value>The assets.</value>
        public PdfRichMediaAssetCollection Assets
        {
            get
            {
                return this.assets;
            }
            internal set
            {
                this.assets = value;

                // Setting null removes the Assets entry.
                if (assets != null)
                {
                    this.cosRichMediaContent[PdfNames.Assets] = this.assets.CosDictionary;
                    return;
                }
                this.cosRichMediaContent[PdfNames.Assets] = null;
            }
        }
    }
}

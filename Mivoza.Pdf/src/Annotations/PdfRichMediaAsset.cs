namespace Mivoza.Pdf.Annotations
{
    #region Using directives

    using System;

    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.NetStandard;

    #endregion Using directives

    /// <summary>Defines the Asset files that will be used by a PdfRichMediaContent annotation.</summary>
    /// <remarks>
    /// <para />note: Asset Data will be compressed when PdfRichMediaContent <see cref="PdfRichMediaContent"/> Instances are added to a PDF file.
    /// <para />note: Asset Data can be of any Image, Audio, Video kind which can be played within the PDF document.
    /// </remarks>
    /// <example><code source="..\Examples\cs\PdfRichMediaAssetExample.cs"/></example>
    public class PdfRichMediaAsset
    {
        /// <summary>
        /// Holds the asset's name and its data and MIME fields, which every property reads through.
        /// </summary>
        private MediaFileSpecification fileSpecification;

        /// <summary>Initializes a new instance of the <see cref="PdfRichMediaAsset"/> class.</summary>
        public PdfRichMediaAsset()
        {
            fileSpecification = new MediaFileSpecification();
            // The nested objects are created here so that AssetData and MimeType can be set on a
            // new asset without null checks.
            fileSpecification.EmbeddedFiles = new EmbeddedFileDictionary();
            fileSpecification.EmbeddedFiles.EmbeddedFile = new EmbeddedFileStream();
        }

        /// <summary>Initializes a new instance of the <see cref="PdfRichMediaAsset"/> class.</summary>
        /// <param name="assetName">Name of the asset.</param>
        /// <param name="assetData">The asset data.</param>
        /// <exception cref="ArgumentNullException">Asset Name cannot be empty, or asset data is null.</exception>
        public PdfRichMediaAsset(string assetName, byte[] assetData): this()
        {
            // Both setters validate their input, so a null or empty name, or null data, throws.
            this.AssetName = assetName;
            this.AssetData = assetData;
        }

        /// <summary>Initializes a new instance of the PdfRichMediaAsset class.</summary>
        /// <param name="resourceName">Name of the resource.</param>
        /// <param name="dictionary">The dictionary.</param>
        internal PdfRichMediaAsset(string resourceName, PdfCosDictionary dictionary)
        {
            // The loaded dictionary is wrapped as is, and the name comes from the key in the name
            // tree.
            this.fileSpecification = new MediaFileSpecification(dictionary);
            // The name goes through the setter, so a null or empty resource name throws here.
            this.AssetName = resourceName;
        }

        /// <summary>Gets the join resource.</summary>
        /// <value>The join resource.</value>
        internal MediaFileSpecification FileSpecification
        {
            get { return this.fileSpecification; }
            set { this.fileSpecification = value; }
        }

        /// <summary>Gets or sets the name of the asset name.</summary>
        /// <value>The name of the asset name.</value>
        /// <exception cref="ArgumentNullException">AssetName cannot be empty.</exception>
        public string AssetName
        {
            get
            {
                return this.fileSpecification.FileName;
            }
            set
            {
                // Null and empty are both rejected with ArgumentNullException.
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException(nameof(AssetName), "AssetName cannot be empty.");

                this.fileSpecification.FileName = value;
            }
        }

        /// <summary>Gets or sets the asset data.</summary>
        /// <value>The asset data.</value>
        /// <exception cref="ArgumentNullException">The asset data is null.</exception>
        public byte[] AssetData
        {
            get
            {
                return this.fileSpecification.EmbeddedFiles.EmbeddedFile.Data;
            }
            set
            {
                // Only null is rejected; an empty array is accepted.
                if (value == null)
                    throw new ArgumentNullException();

                this.fileSpecification.EmbeddedFiles.EmbeddedFile.Data = value;
            }
        }

        /// <summary>Gets or sets the MIME type.</summary>
        /// <value>The MIME type.</value>
        /// <exception cref="System.ArgumentNullException">MimeType cannot be null or empty.</exception>
        public string MimeType
        {
            get
            {
                return this.fileSpecification.EmbeddedFiles.EmbeddedFile.Subtype;
            }
            set
            {
                // Null and empty are both rejected; the content of the type string is not checked.
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException(nameof(MimeType), "MimeType cannot be null or empty.");

                this.fileSpecification.EmbeddedFiles.EmbeddedFile.Subtype = value;
            }
        }
    }
}

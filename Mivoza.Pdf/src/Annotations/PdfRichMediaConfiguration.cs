/*
 * Wraps a rich media configuration dictionary and exposes its Subtype as a PdfRichMediaType and
 * its Instances array as a PdfRichMediaInstanceCollection. The collection is built only after the
 * dictionary field is set, because its constructor reads or creates the Instances array through
 * this object's CosDictionary. The asset collection handed to it is what each loaded instance uses
 * to resolve its Asset entry.
 */
namespace Mivoza.Pdf.Annotations
{
    #region Using directives

    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;

    #endregion Using directives

    /// <summary>Defines the actions to perform upon activation or deactivation in PDF.</summary>
    /// <remarks>
    /// <para />Instances of this class are supposed to be used with PdfRichMediaContent <see cref="PdfRichMediaContent"/>.
    /// </remarks>
    /// <example><code source="..\Examples\cs\PdfRichMediaConfigurationExample.cs"/></example>
    public class PdfRichMediaConfiguration
    {
        /// <summary>
        /// Every property here reads and writes this dictionary directly, so changes land in the
        /// PDF object without a separate save step.
        /// </summary>
        private PdfCosDictionary cosConfiguration;
        private PdfRichMediaInstanceCollection richMediaInstanceCollection;

        /// <summary>Initializes a new instance of the <see cref="PdfRichMediaConfiguration"/> class.</summary>
        public PdfRichMediaConfiguration()
        {
            // A new configuration starts as Flash, so MediaType reads Flash until it is changed.
            this.cosConfiguration = new PdfCosDictionaryContainer();
            this.cosConfiguration[PdfNames.Type] = PdfNames.RichMediaConfiguration;
            this.cosConfiguration[PdfNames.Subtype] = PdfNames.Flash;

            // This new empty asset collection is not attached to any content. The new dictionary
            // has no Instances array yet, so the collection constructor adds an empty one.
            this.richMediaInstanceCollection = new PdfRichMediaInstanceCollection(this, new PdfRichMediaAssetCollection());
        }

        /// <summary>Initializes a new instance of the <see cref="PdfRichMediaConfiguration"/> class.</summary>
        /// <param name="cosConfiguration">The cosconfiguration.</param>
        /// <param name="assets">The assets.</param>
        internal PdfRichMediaConfiguration(PdfCosDictionary cosConfiguration, PdfRichMediaAssetCollection assets)
        {
            this.cosConfiguration = cosConfiguration;
            // Loaded instances match their Asset dictionaries against this shared collection, so
            // passing the content's assets keeps instances and the asset list pointing at the same
            // objects.
            this.richMediaInstanceCollection = new PdfRichMediaInstanceCollection(this, assets);
        }

        /// <summary>Gets or sets the list memory.</summary>
        /// <value>The list memory.</value>
        internal PdfCosDictionary CosDictionary
        {
            get { return this.cosConfiguration; }
            // The instance collection fetches the dictionary through this property on each change,
            // so after a replacement, later inserts and removals go to the new dictionary's
            // Instances array.
            set { this.cosConfiguration = value; }
        }

        /// <summary>Media activation type of the PdfRichMediaContent in PDF.</summary>
        public PdfRichMediaType MediaType
        {
            get
            {
                PdfRichMediaType richMediaType = PdfRichMediaType.Unknown;

                // A missing Subtype, or one that is not a name, yields Unknown, as does any name
                // outside the four cases, such as /Foo.
                PdfCosName richMediaPlayOption = this.cosConfiguration[PdfNames.Subtype] as PdfCosName;

                if (richMediaPlayOption != null)
                {
                    string timetype = richMediaPlayOption.Value;

                    switch (timetype)
                    {
                        case "/3D":
                            richMediaType = PdfRichMediaType.ThreeD;
                            break;

                        case "/Flash":
                            richMediaType = PdfRichMediaType.Flash;
                            break;

                        case "/Sound":
                            richMediaType = PdfRichMediaType.Sound;
                            break;

                        case "/Video":
                            richMediaType = PdfRichMediaType.Video;
                            break;
                    }
                }

                return richMediaType;
            }
            set
            {
                if (value == PdfRichMediaType.Unknown)
                {
                    // Unknown removes the Subtype entry instead of writing a name, so a later read
                    // also gives Unknown.
                    this.cosConfiguration[PdfNames.Subtype] = null;
                    return;
                }

                switch (value)
                {
                    case PdfRichMediaType.ThreeD:
                        this.cosConfiguration[PdfNames.Subtype] = PdfNames._3D;
                        break;

                    case PdfRichMediaType.Flash:
                        this.cosConfiguration[PdfNames.Subtype] = PdfNames.Flash;
                        break;

                    case PdfRichMediaType.Sound:
                        this.cosConfiguration[PdfNames.Subtype] = PdfNames.Sound;
                        break;

                    case PdfRichMediaType.Video:
                        this.cosConfiguration[PdfNames.Subtype] = PdfNames.Video;
                        break;
                }
            }
        }

        /// <summary>Gets the instances.</summary>
        /// <value>The instances.</value>
        public PdfRichMediaInstanceCollection Instances
        {
            get { return richMediaInstanceCollection; }
        }
    }
}

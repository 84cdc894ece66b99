/*
 * Wraps a rich media instance dictionary and keeps its Subtype, Params and Asset entries in step
 * with the MediaType, Parameters and Asset properties. When loaded from a file, an instance picks
 * up its parameters and matches its Asset dictionary against the shared asset collection, so the
 * same PdfRichMediaAsset object is reachable both from the content's Assets and from here. Setting
 * Parameters or Asset to null removes the corresponding entry.
 */
namespace Mivoza.Pdf.Annotations
{
    #region UsingDirectives

    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;

#endregion UsingDirectives

    /// <summary>Defines the set of actions for instances of PdfRichMediaInstance in PDF.</summary>
    /// <remarks>
    /// <para />Instances of this class are supposed to be added to Instances array from PdfRichMediaConfiguration.
    /// </remarks>
    /// <example><code source="..\Examples\cs\PdfRichMediaInstanceExample.cs"/></example>
    public class PdfRichMediaInstance
    {
        /// <summary>
        /// The two fields below cache wrappers for the Params and Asset entries of this dictionary
        /// and are kept in step only when changed through the property setters.
        /// </summary>
        private PdfCosDictionary cosInstance;
        private PdfRichMediaParameters richMediaParameters;
        private PdfRichMediaAsset richMediaAsset;

        /// <summary>Initializes a new instance of the <see cref="PdfRichMediaInstance"/> class.</summary>
        public PdfRichMediaInstance()
        {
            cosInstance = new PdfCosDictionaryContainer();
            cosInstance[PdfNames.Type] = PdfNames.RichMediaInstance;
            cosInstance[PdfNames.Subtype] = PdfNames.Flash;
            // This goes through the setter, so the default parameters are also written to the
            // Params entry and not only cached.
            this.Parameters = new PdfRichMediaParameters();
        }

        /// <summary>Initializes a new instance of the <see cref="PdfRichMediaInstance"/> class.</summary>
        /// <param name="cosInstance">The cosinstance.</param>
        /// <param name="assets">The assets.</param>
        internal PdfRichMediaInstance(PdfCosDictionary cosInstance, PdfRichMediaAssetCollection assets)
        {
            this.cosInstance = cosInstance;

            PdfCosDictionary cosParameters = cosInstance[PdfNames.Params] as PdfCosDictionary;
            // A missing Params entry, or one that is not a dictionary, leaves Parameters null.
            if (cosParameters != null)
            {
                this.richMediaParameters = new PdfRichMediaParameters(cosParameters);
            }

            PdfCosDictionary cosAsset = cosInstance[PdfNames.Asset] as PdfCosDictionary;

            // The loop does not stop at the first match, so if several assets share the same file
            // specification dictionary, the last one wins.
            for (int i = 0; i < assets.Count; i++)
            {
                if (assets[i].FileSpecification.CosDictionary == cosAsset)
                {
                    this.richMediaAsset = assets[i];
                }
            }

            // An Asset dictionary not found in the collection is still wrapped, under the fixed
            // name RichMediaAsset, but this new asset is not added to the collection. An instance
            // with no Asset entry keeps a null Asset.
            if (this.richMediaAsset == null && cosAsset != null)
            {
                this.richMediaAsset = new PdfRichMediaAsset("RichMediaAsset", cosAsset);
            }
        }

        /// <summary>Gets or sets the list memory.</summary>
        /// <value>The list memory.</value>
        internal PdfCosDictionary CosDictionary
        {
            get { return this.cosInstance; }
            set { this.cosInstance = value; }
        }

        /// <summary>PDF property regarding Type of RichMedia Instance.</summary>
        public PdfRichMediaType MediaType
        {
            get
            {
                PdfRichMediaType richMediaType = PdfRichMediaType.Unknown;

                // This uses the same name-to-enum mapping as the configuration's MediaType, so a
                // missing, non-name or unlisted Subtype reads as Unknown.
                PdfCosName richMediaPlayOption = this.cosInstance[PdfNames.Subtype] as PdfCosName;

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
                    // The entry is cleared rather than given a name, so MediaType reads back
                    // Unknown.
                    this.cosInstance[PdfNames.Subtype] = null;
                    return;
                }

                switch (value)
                {
                    case PdfRichMediaType.ThreeD:
                        this.cosInstance[PdfNames.Subtype] = PdfNames._3D;
                        break;

                    case PdfRichMediaType.Flash:
                        this.cosInstance[PdfNames.Subtype] = PdfNames.Flash;
                        break;

                    case PdfRichMediaType.Sound:
                        this.cosInstance[PdfNames.Subtype] = PdfNames.Sound;
                        break;

                    case PdfRichMediaType.Video:
                        this.cosInstance[PdfNames.Subtype] = PdfNames.Video;
                        break;
                }
            }
        }

        /// <summary>Gets or sets the parameters.</summary>
        /// <value>The parameters.</value>
        public PdfRichMediaParameters Parameters
        {
            get
            {
                return richMediaParameters;
            }
            set
            {
                this.richMediaParameters = value;

                if (richMediaParameters != null)
                {
                    // The parameters' own dictionary is stored, so later changes to Variables on
                    // that object appear in this instance's Params entry.
                    cosInstance[PdfNames.Params] = this.richMediaParameters.CosDictionary;
                    return;
                }
                cosInstance[PdfNames.Params] = null;
            }
        }

        /// <summary>Gets or sets the PdfRichMediaAsset.</summary>
        /// <value>The asset.</value>
        public PdfRichMediaAsset Asset
        {
            get
            {
                return this.richMediaAsset;
            }
            set
            {
                this.richMediaAsset = value;

                if (this.richMediaAsset != null)
                {
                    // Only the asset's file specification dictionary is linked here; this setter
                    // does not add the asset to any asset collection.
                    this.cosInstance[PdfNames.Asset] = this.richMediaAsset.FileSpecification.CosDictionary;
                    return;
                }
                this.cosInstance[PdfNames.Asset] = null;
            }
        }
    }
}

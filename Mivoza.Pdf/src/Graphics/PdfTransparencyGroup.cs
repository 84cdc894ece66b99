using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a transparency group.
    /// </summary>
    public class PdfTransparencyGroup : PdfGroupXObject
    {
        #region PdfTransparencyGroup()

        /// <summary>
        /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfTransparencyGroup"/> class.
        /// </summary>
        public PdfTransparencyGroup()
        {
            // Marks the group subtype as Transparency, which the Isolated, Knockout and ColorSpace
            // entries depend on.
            cosGroup[PdfNames.S] = PdfNames.Transparency;
        }

        internal PdfTransparencyGroup(PdfCosDictionary groupDictionary)
            : base(groupDictionary)
        {
            // A group without a CS entry leaves ColorSpace null instead of failing.
            PdfCosObject cosColorSpace = groupDictionary[PdfNames.CS];

            if (cosColorSpace != null)
            {
                this.colorSpace = PdfColorSpace.CreateFromCosColorSpace(cosColorSpace);
            }
        }

        #endregion

        #region ColorSpace

        private PdfColorSpace colorSpace;

        /// <summary>
        /// Gets or sets the color space.
        /// </summary>
        public PdfColorSpace ColorSpace
        {
            get
            {
                return colorSpace;
            }
            set
            {
                colorSpace = value;

                if (colorSpace != null)
                {
                    cosGroup[PdfNames.CS] = colorSpace.CosColorSpace;
                }
                else
                {
                    // Setting null writes null under CS, so the colour space and the dictionary
                    // stay in step.
                    cosGroup[PdfNames.CS] = null;
                }
            }
        }

        #endregion

        #region Isolated

        /// <summary>
        /// Gets or sets a value indicating whether the transparency group is isolated.
        /// </summary>
        public bool Isolated
        {
            get
            {
                return cosGroup.GetKeyValueAsBool(PdfNames.I, false);
            }
            set
            {
                cosGroup[PdfNames.I] = new PdfCosBoolean(value);
            }
        }

        #endregion

        #region Knockout

        /// <summary>
        /// Gets or sets a value indicating whether the transparency group is knockout.
        /// </summary>
        public bool Knockout
        {
            get
            {
                // A missing K entry reads as false.
                return cosGroup.GetKeyValueAsBool(PdfNames.K, false);
            }
            set
            {
                cosGroup[PdfNames.K] = new PdfCosBoolean(value);
            }
        }

        #endregion
    }
}

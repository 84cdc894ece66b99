using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents a artifact attribute class.
    /// </summary>
    public class PdfStandardArtifactAttribute : PdfStructureElementAttribute
    {
        #region Constructors

        /// <summary>
        /// Initializes new instance of <see cref="PdfStandardArtifactAttribute"/>.
        /// </summary>
        public PdfStandardArtifactAttribute()
        {
            // Every attribute built here has its owner set to Artifact, which marks the content as
            // a decorative artifact.
            CosDictionary[PdfNames.O] = PdfNames.Artifact;
        }
        #endregion

        #region Static Fields

        #endregion

        #region Static Constructors

        #endregion

        #region Fields

        #endregion

        #region Events

        #endregion

        #region Constructors

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the type of the artifact.
        /// </summary>
        /// <value>The type of the artifact attribute or default value it is not set.</value>
        public new PdfStandardArtifactType Type
        {
            // When the Type entry is missing or unrecognised the getter falls back to Layout, so
            // reading Type never signals that it was unset.
            get { return PdfSyntaxHelper.ParseEnum(CosDictionary.GetKeyValueAsString(PdfNames.Type, ""), PdfStandardArtifactType.Layout); }
            // The enum member name becomes a PDF name, so Layout is written as "/Layout".
            set { CosDictionary[PdfNames.Type] = new PdfCosName("/" + value.ToString()); }
        }

        /// <summary>
        /// Gets or sets the subtype of the format.
        /// </summary>
        /// <value>The subtype of the format attribute or default value it is not set.</value>
        public PdfStandardArtifactSubtype Subtype
        {
            // Falls back to Unknown when the Subtype entry is missing or not recognised.
            get { return PdfSyntaxHelper.ParseEnum(CosDictionary.GetKeyValueAsString(PdfNames.Subtype, ""), PdfStandardArtifactSubtype.Unknown); }
            set { CosDictionary[PdfNames.Subtype] = new PdfCosName("/" + value.ToString()); }
        }

        /// <summary>
        /// Gets or sets bounding box of the artifact.
        /// </summary>
        /// <value>The bounding box of artifact or null if it is not set.</value>
        public PdfStandardRectangle BoundingBox
        {
            get
            {
                PdfStandardRectangle boundingBox = null;
                var bBoxRes = CosDictionary[PdfNames.BBox] as PdfCosArray;
                // A BBox array of any length other than four is treated as unset and yields null.
                if (bBoxRes != null)
                    if (bBoxRes.Length == 4)
                    {
                        // The four components are taken in x, y, x, y order to build the
                        // rectangle.
                        var xyxyComponents = bBoxRes.GetDoubleArray();
                        boundingBox = new PdfStandardRectangle(xyxyComponents);
                    }
                return boundingBox;
            }
            set
            {
                // Assigning null removes the BBox entry.
                CosDictionary[PdfNames.BBox] = value == null ? null : value.CosArray;
            }
        }
        #endregion

        #region Methods

        #endregion

        #region Static Methods

        #endregion
    }
}

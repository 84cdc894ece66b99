using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// An appearance stream of an annotation: a form XObject drawn in the annotation's rectangle.
    /// </summary>
    public class PdfAnnotationAppearance : PdfFormXObject
    {
        /// <summary>
        /// Creates an empty appearance of the given size in points.
        /// </summary>
        public PdfAnnotationAppearance(double width, double height)
            : base(width, height)
        {
        }

        /// <summary>
        /// Wraps an appearance stream read from a file.
        /// </summary>
        internal PdfAnnotationAppearance(PdfCosStream appearanceStream)
            : base(appearanceStream)
        {
        }

        /// <summary>
        /// The rotation of the annotation the appearance is drawn for: setting it writes the
        /// /Matrix that turns the appearance box by that many degrees.
        /// </summary>
        internal int Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                rotation = value;
                PdfCosArray bbox = ContentStreamContainer[PdfNames.BBox] as PdfCosArray;
                if (bbox != null)
                {
                    ContentStreamContainer[PdfNames.Matrix] = new PdfCosArray(ContentOperatorWriter.AppearanceMatrix(bbox.GetNumberArray(), value));
                }
            }
        }

        private int rotation;
    }
}

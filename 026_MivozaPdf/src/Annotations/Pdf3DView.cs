using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// A view of a 3D artwork (a /3DView dictionary).
    /// </summary>
    public class Pdf3DView
    {
        /// <summary>
        /// Creates an empty view.
        /// </summary>
        public Pdf3DView()
        {
            OpenEditor = new PdfCosDictionary();
            OpenEditor[PdfNames.Type] = new PdfCosName("/3DView");
        }

        internal Pdf3DView(PdfCosDictionary dictionary)
        {
            OpenEditor = dictionary;
        }

        /// <summary>
        /// The view dictionary.
        /// </summary>
        internal PdfCosDictionary OpenEditor { get; private set; }
    }
}

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// A view of a 3D artwork (a /3DView dictionary).
    /// </summary>
    public class Pdf3DView
    {
        internal Pdf3DView(PdfCosDictionary dictionary)
        {
            CosDictionary = dictionary;
        }

        /// <summary>
        /// The view dictionary.
        /// </summary>
        internal PdfCosDictionary CosDictionary { get; private set; }
    }
}

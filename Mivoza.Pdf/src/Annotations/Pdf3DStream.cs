using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// The 3D stream of a 3D annotation (its /3DD entry), kept as read.
    /// </summary>
    public class Pdf3DStream
    {
        internal Pdf3DStream(PdfCosDictionary stream)
        {
            CosDictionary = stream;
        }

        /// <summary>
        /// The 3D stream dictionary.
        /// </summary>
        internal PdfCosDictionary CosDictionary { get; private set; }
    }
}

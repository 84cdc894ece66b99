using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
    /// <summary>
    /// The document-level JavaScript of a document (the /JavaScript name tree of the catalog).
    /// </summary>
    public class PdfJavaScriptBlockCollection
    {
        private PdfCosDictionary catalog;

        internal PdfJavaScriptBlockCollection(PdfCosDictionary catalog)
        {
            this.catalog = catalog;
        }
    }
}

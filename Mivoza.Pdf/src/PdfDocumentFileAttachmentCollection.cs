using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
    /// <summary>
    /// The files attached to a document (the /EmbeddedFiles name tree of the catalog).
    /// </summary>
    public class PdfDocumentFileAttachmentCollection
    {
        private PdfCosDictionary catalog;

        internal PdfDocumentFileAttachmentCollection(PdfCosDictionary catalog)
        {
            this.catalog = catalog;
        }
    }
}

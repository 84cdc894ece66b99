using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Portfolios
{
    /// <summary>
    /// One field of a portfolio's collection schema (a /CollectionField dictionary).
    /// </summary>
    public class PdfPortfolioAttributeDefinition
    {
        private readonly PdfCosDictionary memory;

        internal PdfPortfolioAttributeDefinition(PdfCosDictionary dictionary)
        {
            memory = dictionary;
        }

        /// <summary>
        /// The field dictionary.
        /// </summary>
        internal PdfCosDictionary ListMemory
        {
            get { return memory; }
        }
    }
}

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Portfolios
{
    /// <summary>
    /// One field of a portfolio's collection schema (a /CollectionField dictionary).
    /// </summary>
    public class PdfPortfolioAttributeDefinition
    {
        private readonly PdfCosDictionary cosDictionary;

        internal PdfPortfolioAttributeDefinition(PdfCosDictionary dictionary)
        {
            cosDictionary = dictionary;
        }

        /// <summary>
        /// The field dictionary.
        /// </summary>
        internal PdfCosDictionary CosDictionary
        {
            get { return cosDictionary; }
        }
    }
}

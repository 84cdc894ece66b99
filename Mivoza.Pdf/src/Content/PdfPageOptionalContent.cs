/*
 * Marks page content as optional content, adding no members beyond what it inherits.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Represents page optional content.
    /// </summary>
    public class PdfPageOptionalContent : PdfPageContent
    {
        #region Constructors

        /// <summary>
        /// Internal, so only library code creates these; the dictionary goes unchanged to the base
        /// constructor.
        /// </summary>
        internal PdfPageOptionalContent(PdfCosDictionary dictionary) : base(dictionary)
        {
        }

        #endregion
    }
}

/*
 * Binds a page transform to one page: ApplyTransform makes the page the transform's context and
 * runs it, rewriting that page's content and, through the transform, the forms and patterns it
 * draws.
 */
using System;

namespace Mivoza.Pdf.Transforms
{
    /// <summary>
    /// The PdfPageTransformer class applies transforms to the content of PDF pages.
    /// </summary>
    public class PdfPageTransformer
    {
        // Page to transform.
        private PdfPage currentPage;

        /// <summary>
        /// Initializes a new instance of the PdfPageTransformer class.
        /// </summary>
        /// <param name="page">Specifies PDF page.</param>
        public PdfPageTransformer(PdfPage page)
        {
            // A null page is rejected here, so ApplyTransform always hands the transform a page.
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }
            this.currentPage = page;
        }

        /// <summary>
        /// Transforms page content.
        /// </summary>
        /// <param name="pageTransform">Specifies page transform.</param>
        public void ApplyTransform(PdfPageTransform pageTransform)
        {
            pageTransform.Context = this.currentPage;
            pageTransform.TransformContent();
        }
    }
}

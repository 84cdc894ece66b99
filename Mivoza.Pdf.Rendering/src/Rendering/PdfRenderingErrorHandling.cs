namespace Mivoza.Pdf.Rendering
{
    /// <summary>
    /// Represents PDF rendering error handling.
    /// </summary>
    public enum PdfRenderingErrorHandling
    {
        /// <summary>
        /// Throw exception on the first error.
        /// </summary>
        ThrowException = 0,

        /// <summary>
        /// Throw exception on any error in PDF that cannot be ignored.
        /// </summary>
        ThrowExceptionForAnyErrors = 1,

        /// <summary>
        /// Ignore errors found in the page content.
        /// </summary>
        IgnorePageContentErrors = 2,

        /// <summary>
        /// Ignore all errors.
        /// </summary>
        IgnoreAllErrors = 3,

        /// <summary>
        /// Ignore errors found in the page content and render other content.
        /// </summary>
        IgnorePageContentErrorsAndContinue = 4,

        /// <summary>
        /// Ignore all errors and render the rest of content.
        /// </summary>
        IgnoreAllErrorsAndContinue = 5,
    }
}

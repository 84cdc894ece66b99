namespace Mivoza.Pdf.Rendering
{
    /// <summary>
    /// Represents rendering error.
    /// </summary>
    public class PdfRenderingError
    {
        private int _pageNumber;
        private PdfRenderingErrorType _errorType;
        private string _message;

        /// <summary>
        /// The page number is -1 when the page has no document.
        /// </summary>
        internal PdfRenderingError(int pageNumber, PdfRenderingErrorType errorType, string message)
        {
            _pageNumber = pageNumber;
            _errorType = errorType;
            _message = message;
        }

        /// <summary>
        /// Gets error page number.
        /// </summary>
        public int PageNumber
        {
            get
            {
                return _pageNumber;
            }
        }

        /// <summary>
        /// Gets error type.
        /// </summary>
        public PdfRenderingErrorType ErrorType
        {
            get
            {
                return _errorType;
            }
        }

        /// <summary>
        /// Gets error message.
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }
        }
    }
}

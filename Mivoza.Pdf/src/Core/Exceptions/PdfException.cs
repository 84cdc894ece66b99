using System;

namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// Base class of the exceptions thrown by the library.
    /// </summary>
    public class PdfException : Exception
    {
        public PdfException(string message)
            : base(message)
        {
        }

        public PdfException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

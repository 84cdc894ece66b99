/*
 * Exception type for barcode errors, carrying only a message for PdfException.
 */
using System;

using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Graphics
{
    public class PdfBarcodeException : PdfException
    {
        public PdfBarcodeException(String message)
            : base(message)
        {
        }
    }
}

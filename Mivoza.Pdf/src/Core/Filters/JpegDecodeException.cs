/*
 * Reports JPEG decode failures as a PdfImageDecodeException carrying only a message.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Imaging;

namespace Mivoza.Pdf.Core.Filters
{
    public class JpegDecodeException : PdfImageDecodeException
    {
        public JpegDecodeException(string message) : base(message)
        {
        }
    }
}

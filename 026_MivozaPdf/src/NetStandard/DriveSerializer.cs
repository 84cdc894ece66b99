namespace Mivoza.Pdf.NetStandard
{
    internal class DriveSerializer : Mivoza.Pdf.Core.Encodings.PdfEncoding
    {
    }
}

namespace Mivoza.Pdf.Destinations
{
    public class PdfNamedDestination
    {
    }
}

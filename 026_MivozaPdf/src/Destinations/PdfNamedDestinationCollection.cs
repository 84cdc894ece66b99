namespace Mivoza.Pdf.Destinations
{
    public class PdfNamedDestinationCollection
    {
    }
}

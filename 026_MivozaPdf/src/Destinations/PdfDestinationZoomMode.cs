namespace Mivoza.Pdf.Destinations
{
    public enum PdfDestinationZoomMode
    {
    }
}

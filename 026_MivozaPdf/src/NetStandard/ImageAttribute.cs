namespace Mivoza.Pdf.NetStandard
{
    internal class ImageAttribute
    {
    }
}

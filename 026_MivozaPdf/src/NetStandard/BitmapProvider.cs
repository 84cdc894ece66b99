namespace Mivoza.Pdf.NetStandard
{
    internal class BitmapProvider
    {
    }
}

namespace Mivoza.Pdf.NetStandard
{
    internal class Aes
    {
    }
}

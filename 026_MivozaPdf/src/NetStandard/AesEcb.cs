namespace Mivoza.Pdf.NetStandard
{
    internal class AesEcb
    {
    }
}

namespace Mivoza.Pdf.NetStandard
{
    internal class Hash
    {
    }
}

namespace Mivoza.Pdf.NetStandard
{
    internal class PcitureSet
    {
    }
}

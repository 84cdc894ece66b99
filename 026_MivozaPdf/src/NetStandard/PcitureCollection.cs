namespace Mivoza.Pdf.NetStandard
{
    internal class PcitureCollection
    {
    }
}

namespace Mivoza.Pdf.NetStandard
{
    internal class LineAttribute
    {
    }
}

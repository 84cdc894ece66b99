namespace Mivoza.Pdf.NetStandard
{
    internal class SelectionHelper
    {
    }
}

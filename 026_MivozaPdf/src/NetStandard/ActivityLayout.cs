namespace Mivoza.Pdf.NetStandard
{
    internal class ActivityLayout
    {
    }
}

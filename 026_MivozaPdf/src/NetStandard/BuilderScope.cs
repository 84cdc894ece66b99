namespace Mivoza.Pdf.NetStandard
{
    internal class BuilderScope
    {
    }
}

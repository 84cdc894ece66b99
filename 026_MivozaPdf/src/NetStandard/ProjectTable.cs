namespace Mivoza.Pdf.NetStandard
{
    internal class ProjectTable
    {
    }
}

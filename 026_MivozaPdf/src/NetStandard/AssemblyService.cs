namespace Mivoza.Pdf.NetStandard
{
    internal class AssemblyService
    {
    }
}

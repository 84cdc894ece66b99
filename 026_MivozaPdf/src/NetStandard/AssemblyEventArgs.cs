namespace Mivoza.Pdf.NetStandard
{
    internal class AssemblyEventArgs
    {
    }
}

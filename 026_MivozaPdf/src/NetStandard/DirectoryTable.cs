namespace Mivoza.Pdf.NetStandard
{
    internal class DirectoryTable
    {
    }
}

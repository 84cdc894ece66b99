namespace Mivoza.Pdf.NetStandard
{
    internal class FileConverter
    {
    }
}

namespace Mivoza.Pdf.NetStandard
{
    internal class DataDecryptor
    {
    }
}

namespace Mivoza.Pdf.NetStandard
{
    internal class DataEncryptor
    {
    }
}

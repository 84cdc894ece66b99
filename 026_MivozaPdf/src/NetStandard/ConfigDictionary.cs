namespace Mivoza.Pdf.NetStandard
{
    internal class ConfigDictionary
    {
    }
}

namespace Mivoza.Pdf.NetStandard
{
    internal class DialogDictionary
    {
    }
}

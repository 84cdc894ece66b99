namespace Mivoza.Pdf.Core
{
    internal class BitStreamReader
    {
    }
}

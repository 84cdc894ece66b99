namespace Mivoza.Pdf.NetStandard
{
    internal class PluginStream
    {
    }
}

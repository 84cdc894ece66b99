namespace Mivoza.Pdf.NetStandard
{
	internal class PluginSettings
	{
	}
}

namespace Mivoza.Pdf.NetStandard
{
	internal class ServerSettings
	{
	}
}

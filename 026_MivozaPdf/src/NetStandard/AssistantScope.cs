namespace Mivoza.Pdf.NetStandard
{
	internal class AssistantScope
	{
	}
}

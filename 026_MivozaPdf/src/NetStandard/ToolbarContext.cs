namespace Mivoza.Pdf.NetStandard
{
	internal class ToolbarContext
	{
	}
}

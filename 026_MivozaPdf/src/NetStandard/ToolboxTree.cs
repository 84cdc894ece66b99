namespace Mivoza.Pdf.NetStandard
{
	internal class ToolboxTree
	{
	}
}

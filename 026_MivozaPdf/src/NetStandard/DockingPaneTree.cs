namespace Mivoza.Pdf.NetStandard
{
	internal class DockingPaneTree
	{
	}
}

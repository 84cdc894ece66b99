namespace Mivoza.Pdf.NetStandard
{
	internal class TreeNodeSettings
	{
	}
}

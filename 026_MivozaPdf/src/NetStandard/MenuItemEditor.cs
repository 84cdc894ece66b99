namespace Mivoza.Pdf.NetStandard
{
	internal class MenuItemEditor
	{
	}
}

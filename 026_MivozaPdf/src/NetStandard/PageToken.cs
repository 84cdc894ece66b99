namespace Mivoza.Pdf.NetStandard
{
	internal class PageToken
	{
	}
}

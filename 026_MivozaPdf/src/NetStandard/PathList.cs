namespace Mivoza.Pdf.NetStandard
{
	internal class PathList
	{
	}
}

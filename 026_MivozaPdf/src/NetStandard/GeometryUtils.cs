namespace Mivoza.Pdf.NetStandard
{
	internal static class GeometryUtils
	{
	}
}

namespace Mivoza.Pdf.NetStandard
{
	internal class PackageAttribute
	{
	}
}

namespace Mivoza.Pdf.NetStandard
{
	internal class DiskFactory
	{
	}
}

namespace Mivoza.Pdf.NetStandard
{
	internal class ImageSet
	{
	}
}

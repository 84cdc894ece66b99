namespace Mivoza.Pdf.NetStandard
{
	internal class VectorLayout
	{
	}
}

namespace Mivoza.Pdf.NetStandard
{
	internal class VectorManager
	{
	}
}

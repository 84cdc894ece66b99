namespace Mivoza.Pdf.NetStandard
{
	internal class VectorSettings
	{
	}
}

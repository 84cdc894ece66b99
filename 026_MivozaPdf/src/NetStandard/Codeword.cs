namespace Mivoza.Pdf.NetStandard
{
	internal class Codeword
	{
	}
}

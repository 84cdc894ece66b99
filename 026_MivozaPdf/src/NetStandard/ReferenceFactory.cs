namespace Mivoza.Pdf.NetStandard
{
	internal class ReferenceFactory
	{
	}
}

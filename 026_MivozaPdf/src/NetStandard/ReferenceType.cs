namespace Mivoza.Pdf.NetStandard
{
	internal class ReferenceType
	{
	}
}

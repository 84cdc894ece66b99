namespace Mivoza.Pdf.NetStandard
{
	internal class PartitionCollection
	{
	}
}

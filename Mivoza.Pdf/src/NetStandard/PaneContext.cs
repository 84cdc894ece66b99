/*
 * Four-member enum with implicit values 0 to 3.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal enum PaneContext
	{
		address,
		previousAddress,
		outputMap,
		containerSet
	}
}

/*
 * Six-member enum with implicit sequential values from 0 to 5.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal enum OutlineOptions
	{
		address,
		previousAddress,
		outputMap,
		containerSet,
		variableEnabled,
		parentContainer
	}
}

/*
 * The first member is set to -1, so the members after it count up from 0 to 6: previousAddress is
 * 0 and parentWindow is 6.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal enum MethodSerializer
	{
		address = -1,
		previousAddress,
		outputMap,
		containerSet,
		variableEnabled,
		parentContainer,
		idHandle,
		parentWindow
	}
}

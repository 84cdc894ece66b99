/*
 * Five-member enum with implicit values 0 to 4 and the same member names as FileEditor.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal enum FormEditor
	{
		address,
		previousAddress,
		outputMap,
		containerSet,
		variableEnabled
	}
}

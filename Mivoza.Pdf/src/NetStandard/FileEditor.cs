/*
 * Five-member enum whose members take the implicit sequential values 0 through 4.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal enum FileEditor
	{
		address,
		previousAddress,
		outputMap,
		containerSet,
		variableEnabled
	}
}

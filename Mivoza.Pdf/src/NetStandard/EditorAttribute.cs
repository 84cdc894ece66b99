/*
 * Six-member enum whose members take the implicit values 0 through 5.
 */
using System.Runtime.CompilerServices;

namespace Mivoza.Pdf.NetStandard
{
	internal enum EditorAttribute
	{
		address,
		previousAddress,
		outputMap,
		containerSet,
		variableEnabled,
		parentContainer
	}
}

/*
 * Flags enum whose seven members are set explicitly to 0 through 6.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
	[Flags]
	internal enum Package : int
	{
		address = 0,
		previousAddress = 1,
		outputMap = 2,
		containerSet = 3,
		variableEnabled = 4,
		parentContainer = 5,
		idHandle = 6
	}
}

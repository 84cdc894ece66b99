/*
 * Flags enum of single-bit members, with address as the empty value 0.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
	[Flags]
	internal enum PackageEditor : int
	{
		address = 0,
		previousAddress = 1 << 0,
		outputMap = 1 << 1,
		containerSet = 1 << 2,
		variableEnabled = 1 << 3,
		parentContainer = 1 << 4,
		idHandle = 1 << 5,
		/// <summary>
		/// Union of all six bits, 1 + 2 + 4 + 8 + 16 + 32 = 63, so it tests true for every other
		/// member.
		/// </summary>
		parentWindow = idHandle | parentContainer | variableEnabled | containerSet | outputMap | previousAddress
	}
}

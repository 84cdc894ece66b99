/*
 * Flags enum of four single bits, 1, 2, 4 and 8, combinable with OR.
 */
using System;
using System.Runtime.CompilerServices;

namespace Mivoza.Pdf.NetStandard
{
	[Flags]
	internal enum TextFileProvider
	{
		address = 1 << 0,
		previousAddress = 1 << 1,
		outputMap = 1 << 2,
		containerSet = 1 << 3
	}
}

using System;

namespace Mivoza.Pdf.NetStandard
{
	[Flags]
	internal enum WindowEventArgs
	{
		address = 1 << 0,
		previousAddress = 1 << 1,
		outputMap = 1 << 2,
		containerSet = 1 << 3,
		variableEnabled = 1 << 4,
		/// <summary>
		/// 65280 covers bits 8 to 15 and does not overlap the single bits above.
		/// </summary>
		parentContainer = 65280
	}
}

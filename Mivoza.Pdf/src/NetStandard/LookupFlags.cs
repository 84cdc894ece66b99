/*
 * Combinable option bits: five single-bit flags, plus one member spanning bits 8 to 15.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
	[Flags]
	internal enum LookupFlags
	{
		RightToLeft = 1 << 0,
		IgnoreBaseGlyphs = 1 << 1,
		IgnoreLigatures = 1 << 2,
		IgnoreMarks = 1 << 3,
		UseMarkFilteringSet = 1 << 4,
		/// <summary>
		/// 65280 is 0xFF00, so mask with it and shift right by 8 to read this byte.
		/// </summary>
		MarkAttachmentType = 65280
	}
}

/*
 * Bit flags passed to Jbig2ContextFactory.CreateContext when a decoding context is made.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
	[Flags]
	internal enum Jbig2ContextOptions : int
	{
		address = 1 << 0
	}
}

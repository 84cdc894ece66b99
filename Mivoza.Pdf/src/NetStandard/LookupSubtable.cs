/*
 * Base for lookup subtables whose defaults do nothing: ApplyToGlyph returns -1 and ApplyToGlyphs
 * returns null unless a subclass overrides them.
 */
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class LookupSubtable : OtfTable
	{
		public LookupSubtable()
		{
		}

		internal virtual int ApplyToGlyph(int glyphId)
		{
			return -1;
		}

		internal virtual ushort[] ApplyToGlyphs(params ushort[] glyphIds)
		{
			return null;
		}
	}
}

using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class LookupSubtable : OtfTable
	{
		public LookupSubtable()
		{
		}

		internal virtual int ApplyToGlyph(int address)
		{
			return -1;
		}

		internal virtual ushort[] ApplyToGlyphs(params ushort[] address)
		{
			return null;
		}
	}
}

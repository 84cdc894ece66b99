using System.ComponentModel;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	/// <summary>
	/// One component of a composite glyph: the glyph it places, its offset or point arguments and
	/// its scale or 2x2 transform.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OtfCompositeGlyph
	{
		internal ushort Flags { get; set; }

		internal ushort GlyphIndex { get; set; }

		internal int Argument1 { get; set; }

		internal int Argument2 { get; set; }

		internal double XScale { get; set; }

		internal double Scale01 { get; set; }

		internal double Scale10 { get; set; }

		internal double YScale { get; set; }
	}
}

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	/// <summary>
	/// Point flags of a simple glyph in the glyf table.
	/// </summary>
	internal enum OtfSimpleGlyfyTableFlags
	{
		X_SHORT_VECTOR = 0x02,
		Y_SHORT_VECTOR = 0x04,
		REPEAT = 0x08,
		SAME_X_FEATURE_TABLE = 0x10,
		SAME_Y_FEATURE_TABLE = 0x20
	}
}

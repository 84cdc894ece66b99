namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// How the codes of a font program find their glyphs: through a cmap (TrueType, the default),
    /// through glyph names (Type 1), through the program's own encoding (CFF), or through glyph
    /// procedures (Type 3).
    /// </summary>
    internal enum GlyphMapping
    {
        Cmap,
        GlyphName,
        BuiltInEncoding,
        GlyphProcedure,
    }
}

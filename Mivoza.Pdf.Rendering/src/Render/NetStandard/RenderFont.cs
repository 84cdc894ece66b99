namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// A font as the renderer uses it: the font program (AllocateDockingPane), the CMap that
    /// splits strings into codes and CIDs (CodeCMap), the code or CID to glyph table
    /// (CodeToGlyph), the widths and vertical metrics, and the font descriptor values.
    /// </summary>
    internal class RenderFont
    {
        /// <summary>
        /// The loaded font program.
        /// </summary>
        internal FontProgramEntry Program;

        /// <summary>
        /// The CMap of the string codes.
        /// </summary>
        internal CMap CodeCMap;

        /// <summary>
        /// CID to Unicode CMap of a substituted CID font, or null.
        /// </summary>
        internal CMap CidToUnicode;

        /// <summary>
        /// Code (simple fonts) or CID (CID fonts) to glyph; null for an identity mapping.
        /// </summary>
        internal ushort[] CodeToGlyph;

        /// <summary>
        /// True for horizontal writing.
        /// </summary>
        internal bool IsHorizontal = true;

        /// <summary>
        /// True when the program is embedded in the document.
        /// </summary>
        internal bool IsEmbedded;

        /// <summary>
        /// Widths as triples of first code, last code and width (1/1000 of text space).
        /// </summary>
        internal int[] Widths;

        /// <summary>
        /// Default width triple for codes outside Widths.
        /// </summary>
        internal int[] DefaultWidth = new int[] { 0, 65535, 1000 };

        /// <summary>
        /// Vertical metrics as five values: first CID, last CID, vertical advance and the
        /// position vector.
        /// </summary>
        internal int[] VerticalMetrics;

        /// <summary>
        /// Font descriptor flags.
        /// </summary>
        internal int Flags;

        /// <summary>
        /// Italic angle, ascent, descent, cap height, x height and missing width of the font
        /// descriptor.
        /// </summary>
        internal double ItalicAngle;
        internal double Ascent;
        internal double Descent;
        internal double CapHeight;
        internal double XHeight;
        internal double MissingWidth;

        /// <summary>
        /// The glyph of a code (simple fonts) or CID.
        /// </summary>
        internal int GlyphOf(int cid)
        {
            if (CodeToGlyph != null)
            {
                return cid >= 0 && cid < CodeToGlyph.Length ? CodeToGlyph[cid] : 0;
            }
            if (CidToUnicode != null)
            {
                int unicode = CidToUnicode.Lookup(cid);
                return unicode < 0 ? 0 : Program.Program.GetGlyphThroughCmap(unicode);
            }
            return cid;
        }

        /// <summary>
        /// Writes the width triple of a code or CID to metrics[0..2].
        /// </summary>
        internal void GetWidth(int cid, double[] metrics)
        {
            int[] widths = Widths;
            if (widths != null)
            {
                for (int i = 0; i + 2 < widths.Length; i += 3)
                {
                    if (cid >= widths[i] && cid <= widths[i + 1])
                    {
                        metrics[0] = widths[i];
                        metrics[1] = widths[i + 1];
                        metrics[2] = widths[i + 2];
                        return;
                    }
                }
            }
            metrics[0] = DefaultWidth[0];
            metrics[1] = DefaultWidth[1];
            metrics[2] = DefaultWidth[2];
        }

        /// <summary>
        /// Writes the vertical metrics of a CID to metrics[0..4]: the vertical advance at 2 and the
        /// position vector at 3 and 4 (defaults -1000, half the width, 880).
        /// </summary>
        internal void GetVerticalMetrics(int cid, double[] metrics)
        {
            int[] vertical = VerticalMetrics;
            if (vertical != null)
            {
                for (int i = 0; i + 4 < vertical.Length; i += 5)
                {
                    if (cid >= vertical[i] && cid <= vertical[i + 1])
                    {
                        for (int j = 0; j < 5; j++)
                        {
                            metrics[j] = vertical[i + j];
                        }
                        return;
                    }
                }
            }
            GetWidth(cid, metrics);
            double width = metrics[2];
            metrics[2] = -1000;
            metrics[3] = width / 2;
            metrics[4] = 880;
        }
    }
}

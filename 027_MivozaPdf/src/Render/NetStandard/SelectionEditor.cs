namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// A font as the renderer uses it: the font program (AllocateDockingPane), the CMap that
    /// splits strings into codes and CIDs (SplitPciture), the code or CID to glyph table
    /// (QuoteReference), the widths and vertical metrics, and the font descriptor values.
    /// </summary>
    internal class SelectionEditor
    {
        /// <summary>
        /// The loaded font program.
        /// </summary>
        internal PartitionEditor AllocateDockingPane;

        /// <summary>
        /// The CMap of the string codes.
        /// </summary>
        internal CMap SplitPciture;

        /// <summary>
        /// CID to Unicode CMap of a substituted CID font, or null.
        /// </summary>
        internal CMap AllocateAssistant;

        /// <summary>
        /// Code (simple fonts) or CID (CID fonts) to glyph; null for an identity mapping.
        /// </summary>
        internal ushort[] QuoteReference;

        /// <summary>
        /// True for horizontal writing.
        /// </summary>
        internal bool QuoteBitmap = true;

        /// <summary>
        /// True when the program is embedded in the document.
        /// </summary>
        internal bool AttachProject;

        /// <summary>
        /// Widths as triples of first code, last code and width (1/1000 of text space).
        /// </summary>
        internal int[] ConnectDockingPane;

        /// <summary>
        /// Default width triple for codes outside ConnectDockingPane.
        /// </summary>
        internal int[] GenerateBuilder = new int[] { 0, 65535, 1000 };

        /// <summary>
        /// Vertical metrics as five values: first CID, last CID, vertical advance and the
        /// position vector.
        /// </summary>
        internal int[] SearchWindow;

        /// <summary>
        /// Font descriptor flags.
        /// </summary>
        internal int ExitServer;

        /// <summary>
        /// Italic angle, ascent, descent, cap height, x height and missing width of the font
        /// descriptor.
        /// </summary>
        internal double RebuildTextFile;
        internal double AttachMemory;
        internal double RebuildPath;
        internal double GeneratePartition;
        internal double QuoteOptions;
        internal double UncheckStore;

        /// <summary>
        /// The glyph of a code (simple fonts) or CID.
        /// </summary>
        internal int RemoveFile(int cid)
        {
            if (QuoteReference != null)
            {
                return cid >= 0 && cid < QuoteReference.Length ? QuoteReference[cid] : 0;
            }
            if (AllocateAssistant != null)
            {
                int unicode = AllocateAssistant.Lookup(cid);
                return unicode < 0 ? 0 : AllocateDockingPane.CloseAspect.GetGlyphThroughCmap(unicode);
            }
            return cid;
        }

        /// <summary>
        /// Writes the width triple of a code or CID to metrics[0..2].
        /// </summary>
        internal void AllocateView(int cid, double[] metrics)
        {
            int[] widths = ConnectDockingPane;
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
            metrics[0] = GenerateBuilder[0];
            metrics[1] = GenerateBuilder[1];
            metrics[2] = GenerateBuilder[2];
        }

        /// <summary>
        /// Writes the vertical metrics of a CID to metrics[0..4]: the vertical advance at 2 and the
        /// position vector at 3 and 4 (defaults -1000, half the width, 880).
        /// </summary>
        internal void OpenVector(int cid, double[] metrics)
        {
            int[] vertical = SearchWindow;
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
            AllocateView(cid, metrics);
            double width = metrics[2];
            metrics[2] = -1000;
            metrics[3] = width / 2;
            metrics[4] = 880;
        }
    }
}

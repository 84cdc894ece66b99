using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// An OpenType font program: one with CFF outlines is read as a CFF program, whose glyphs are
    /// found by name (SplitQueue); one with TrueType outlines as a TrueType program, whose glyphs
    /// are found through its cmap.
    /// </summary>
    internal class OptionsProvider : DatabaseQueue
    {
        private const int TagCff = 0x43464620;

        private DatabaseQueue outlines;

        internal OptionsProvider(Stream stream, int index, bool isCidFont)
        {
            OtfFont font = new OtfStreamParser(stream, index, null).LoadFont();
            OtfTable cff = font.GetFontTable(TagCff);
            if (cff != null && cff.TableData != null && cff.TableData.Length > 0)
            {
                DockingPaneEditor program = new DockingPaneEditor();
                program.EnableDeployment(new MemoryStream(cff.TableData), isCidFont);
                outlines = program;
                keywordsAvailable = MenuLayout.previousAddress;
            }
            else
            {
                stream.Position = 0;
                outlines = new SymbolScope(stream, index);
                keywordsAvailable = MenuLayout.address;
            }
            managerID = outlines.RebuildFile;
            childUrl = outlines.ReduceLine;
            if (font.CmapTable != null && font.CmapTable.EncodingRecords.Length > 0)
            {
                records = font.CmapTable.EncodingRecords;
                managerID = records[0];
            }
        }

        private OtfEncodingRecordTable[] records;

        /// <summary>
        /// How codes find glyphs in this program.
        /// </summary>
        internal MenuLayout SplitQueue
        {
            get { return keywordsAvailable; }
        }

        internal override OtfEncodingRecordTable[] UncheckDrive
        {
            get { return records ?? outlines.UncheckDrive; }
        }

        internal override string[] CloneView
        {
            get { return outlines.CloneView; }
            set { outlines.CloneView = value; }
        }

        internal override int OrderDialog(int code)
        {
            return outlines.OrderDialog(code);
        }

        internal override int FormatAddin(string name)
        {
            return outlines.FormatAddin(name);
        }

        protected override GlyphDefinition CloseSolution(int glyph)
        {
            return outlines.RegisterOutline(glyph, null);
        }
    }
}

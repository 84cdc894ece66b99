using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// A loaded font program (CloseAspect) and whether it stands in for the named font because the
    /// document does not hold that font's program (ExitActivity).
    /// </summary>
    internal class FontProgramEntry
    {
        internal FontProgram Program;

        internal bool IsSubstitute;

        /// <summary>
        /// Loads the font program of a font: from the stream when there is one (Type 1, CFF,
        /// OpenType or TrueType, told apart by the data and the subtype), a Type 3 program, or,
        /// when searching is allowed, the standard font or installed font of that name. The entry
        /// holds no program when none is found.
        /// </summary>
        internal static FontProgramEntry Create(Stream stream, string subType, string fontName, int index, bool search, bool isCidFont, bool implicitEncoding)
        {
            FontProgramEntry entry = new FontProgramEntry();
            if (subType == "/Type3")
            {
                entry.Program = new Type3FontProgram();
            }
            else if (stream != null)
            {
                entry.Program = Load(stream, subType, index, isCidFont);
            }
            else if (search)
            {
                entry.Program = StandardFontProgram.Load(fontName);
                if (entry.Program == null)
                {
                    Stream installed = OtfParser.FindSystemFontStream(fontName, index);
                    if (installed != null)
                    {
                        entry.Program = Load(installed, subType, index, isCidFont);
                    }
                }
                entry.IsSubstitute = entry.Program != null;
            }
            if (entry.Program != null)
            {
                string name = fontName ?? "";
                int tag = name.IndexOf('+');
                entry.Program.FontName = entry.Program.FontName ?? name.Substring(tag + 1).TrimStart('/');
            }
            return entry;
        }

        private static FontProgram Load(Stream stream, string subType, int index, bool isCidFont)
        {
            MemoryStream data = new MemoryStream();
            stream.CopyTo(data);
            data.Position = 0;
            byte[] head = new byte[4];
            data.Read(head, 0, 4);
            data.Position = 0;
            if ((head[0] == '%' && head[1] == '!') || (head[0] == 0x80 && head[1] == 1))
            {
                Type1FontProgram type1 = new Type1FontProgram();
                type1.ReadProgram(data);
                return type1;
            }
            if (head[0] == 'O' && head[1] == 'T' && head[2] == 'T' && head[3] == 'O' || subType == "/OpenType")
            {
                return new OpenTypeFontProgram(data, index, isCidFont);
            }
            if (subType == "/Type1C" || subType == "/CIDFontType0C" || head[0] == 1)
            {
                CffFontProgram cff = new CffFontProgram();
                cff.Parse(data, isCidFont);
                return cff;
            }
            return new TrueTypeFontProgram(data, index);
        }
    }
}

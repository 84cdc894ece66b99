using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Glyph names of the codes 0 to 255 of the named simple-font encodings. WinAnsi and Mac Roman
    /// are read from their code pages and named through the Adobe glyph list; the standard
    /// encoding is the one the Type 1 reader starts with; Symbol and ZapfDingbats are the built-in
    /// encodings of their fonts.
    /// </summary>
    internal static class SimpleFontEncodings
    {
        /// <summary>
        /// Mac Roman: the glyph name of each code.
        /// </summary>
        internal static readonly string[] MacRomanGlyphNames = FromCodePage(10000);

        /// <summary>
        /// The standard encoding, used for codes that have a glyph but no name.
        /// </summary>
        internal static readonly string[] StandardGlyphNames = new Type1FontProgram().EncodingVector;

        private static Dictionary<char, string> names;

        /// <summary>
        /// A new copy of the named encoding's glyph names; unknown names give the standard
        /// encoding.
        /// </summary>
        internal static string[] CopyGlyphNames(string encodingName)
        {
            switch (encodingName)
            {
                case "/WinAnsiEncoding":
                    return FromCodePage(1252);
                case "/MacRomanEncoding":
                    return (string[])MacRomanGlyphNames.Clone();
                case "/Symbol":
                case "/ZapfDingbats":
                    StandardFontProgram font = StandardFontProgram.Load(encodingName);
                    if (font != null)
                    {
                        return (string[])font.EncodingVector.Clone();
                    }
                    break;
            }
            return (string[])StandardGlyphNames.Clone();
        }

        private static string[] FromCodePage(int codePage)
        {
            Encoding encoding = CodePagesEncodingProvider.Instance.GetEncoding(codePage);
            string[] result = new string[256];
            for (int code = 32; code < 256; code++)
            {
                char c = encoding.GetString(new byte[] { (byte)code })[0];
                string name;
                if (Names().TryGetValue(c, out name))
                {
                    result[code] = name;
                }
            }
            return result;
        }

        /// <summary>
        /// The shortest glyph list name of each character, which is its usual name.
        /// </summary>
        private static Dictionary<char, string> Names()
        {
            lock (typeof(SimpleFontEncodings))
            {
                if (names == null)
                {
                    Dictionary<char, string> map = new Dictionary<char, string>();
                    foreach (KeyValuePair<string, char> entry in PdfAdobeGlyphList.GlyphTable)
                    {
                        string known;
                        if (!map.TryGetValue(entry.Value, out known) || entry.Key.Length < known.Length || entry.Key.Length == known.Length && string.CompareOrdinal(entry.Key, known) < 0)
                        {
                            map[entry.Value] = entry.Key;
                        }
                    }
                    names = map;
                }
                return names;
            }
        }
    }
}

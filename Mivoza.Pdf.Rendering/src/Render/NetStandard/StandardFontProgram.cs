using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// The program of a standard font (Helvetica, Times, Courier, Symbol, ZapfDingbats and the
    /// usual other names of the first three, such as Arial or Courier New): the metric-compatible
    /// Type 1 font of Debian's fonts-urw-base35, read from the installed font folders. The widths
    /// come from the standard font metrics.
    /// </summary>
    internal class StandardFontProgram : Type1FontProgram
    {
        private static readonly string[] StandardNames = new string[]
        {
            "Helvetica", "Helvetica-Bold", "Helvetica-Oblique", "Helvetica-BoldOblique",
            "Times-Roman", "Times-Bold", "Times-Italic", "Times-BoldItalic",
            "Courier", "Courier-Bold", "Courier-Oblique", "Courier-BoldOblique",
            "Symbol", "ZapfDingbats"
        };

        private static readonly string[] FileNames = new string[]
        {
            "NimbusSans-Regular", "NimbusSans-Bold", "NimbusSans-Italic", "NimbusSans-BoldItalic",
            "NimbusRoman-Regular", "NimbusRoman-Bold", "NimbusRoman-Italic", "NimbusRoman-BoldItalic",
            "NimbusMonoPS-Regular", "NimbusMonoPS-Bold", "NimbusMonoPS-Italic", "NimbusMonoPS-BoldItalic",
            "StandardSymbolsPS", "D050000L"
        };

        private static readonly string[] FontFolders = new string[]
        {
            Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
            "/usr/share/fonts",
            "/usr/local/share/fonts",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts")
        };

        private static readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        /// <summary>
        /// The built-in encoding until the font's encoding is stored, then that encoding, which
        /// the standard widths are looked up with.
        /// </summary>
        internal override string[] EncodingVector
        {
            get { return encodingVector ?? base.EncodingVector; }
            set { encodingVector = value; }
        }

        /// <summary>
        /// True when the name is one of the standard fonts or another name of one.
        /// </summary>
        internal static bool IsStandardFont(string fontName)
        {
            return StandardIndex(fontName) >= 0;
        }

        /// <summary>
        /// Widths of the codes 0 to 255 of a standard font for the glyph names of an encoding,
        /// as triples of code, code and width.
        /// </summary>
        internal static int[] GetStandardWidths(string baseFont, string[] encoding)
        {
            int index = StandardIndex(baseFont);
            if (index < 0)
            {
                index = 0;
            }
            Dictionary<char, int> byCharacter = index < 8 ? StandardFontTables.GetGlyphWidths(index) : null;
            int[] widths = new int[3 * 256];
            for (int code = 0; code < 256; code++)
            {
                int width = StandardFontTables.Widths[index][code];
                string name = encoding != null ? encoding[code] : null;
                if (index >= 8 && index < 12)
                {
                    width = name == null || name == ".notdef" ? width : 600;
                }
                else if (byCharacter != null && name != null)
                {
                    int unicode = PdfAdobeGlyphList.LookupGlyphCode(name);
                    int known;
                    if (unicode != 0 && byCharacter.TryGetValue((char)unicode, out known))
                    {
                        width = known;
                    }
                }
                widths[3 * code] = code;
                widths[3 * code + 1] = code;
                widths[3 * code + 2] = width;
            }
            return widths;
        }

        /// <summary>
        /// The program of the standard font a name stands for; null when the name is no standard
        /// font or the font file is not installed.
        /// </summary>
        internal static StandardFontProgram Load(string fontName)
        {
            int index = StandardIndex(fontName);
            if (index < 0)
            {
                return null;
            }
            byte[] data = ReadFontFile(FileNames[index]);
            if (data == null)
            {
                return null;
            }
            StandardFontProgram program = new StandardFontProgram();
            program.ReadProgram(new MemoryStream(data));
            program.FontName = StandardNames[index];
            program.DescriptorFlags = index >= 12 ? 4 : 32;
            return program;
        }

        /// <summary>
        /// Index of the standard font a name stands for, or -1. A subset tag and the separators
        /// are ignored, and the style is read from the words Bold and Italic or Oblique.
        /// </summary>
        private static int StandardIndex(string fontName)
        {
            if (fontName == null)
            {
                return -1;
            }
            string name = fontName.Substring(fontName.IndexOf('+') + 1);
            StringBuilder key = new StringBuilder();
            foreach (char c in name)
            {
                if (char.IsLetterOrDigit(c))
                {
                    key.Append(char.ToLowerInvariant(c));
                }
            }
            string k = key.ToString();
            if (k.StartsWith("symbol"))
            {
                return 12;
            }
            if (k.StartsWith("zapfdingbats"))
            {
                return 13;
            }
            int family;
            if (k.StartsWith("helvetica") || k.StartsWith("arial"))
            {
                family = 0;
            }
            else if (k.StartsWith("times"))
            {
                family = 4;
            }
            else if (k.StartsWith("courier"))
            {
                family = 8;
            }
            else
            {
                return -1;
            }
            bool bold = k.Contains("bold");
            bool italic = k.Contains("italic") || k.Contains("oblique");
            return family + (bold ? 1 : 0) + (italic ? 2 : 0);
        }

        private static byte[] ReadFontFile(string name)
        {
            lock (files)
            {
                byte[] data;
                if (files.TryGetValue(name, out data))
                {
                    return data;
                }
                foreach (string folder in FontFolders)
                {
                    if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                    {
                        continue;
                    }
                    foreach (string file in Directory.EnumerateFiles(folder, name + ".*", SearchOption.AllDirectories))
                    {
                        string extension = Path.GetExtension(file).ToLowerInvariant();
                        if (extension == ".t1" || extension == ".pfb" || extension == ".pfa")
                        {
                            data = File.ReadAllBytes(file);
                            files[name] = data;
                            return data;
                        }
                    }
                }
                files[name] = null;
                return null;
            }
        }
    }
}

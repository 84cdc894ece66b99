/*
 * Turns loose style text into PDF drawing values: an alignment word becomes a horizontal
 * alignment, a font name and size become a standard or TrueType font, and an rgb(), hex or named
 * color becomes an RGB color. When nothing matches, each method falls back to a fixed default:
 * Left, Helvetica, the first stream or Black. A generic helper deep-copies an object through
 * binary serialization.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Mivoza.Pdf.Graphics;

namespace Cyrinor.HtmlToPDF
{
    internal static class Utils
    {
        /// <summary>
        /// Copies the whole object graph by writing it to a memory stream and reading it back, so
        /// every type reached must be serializable.
        /// </summary>
        internal static T CreateDeepCopy<T>(T obj)
        {
            using (var ms = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(ms, obj);
                // Rewinds the stream; otherwise Deserialize would start reading at the end of the
                // written data.
                ms.Seek(0, SeekOrigin.Begin);

                return (T)formatter.Deserialize(ms);
            }
        }

        internal static PdfStringHorizontalAlign AlignKnow(string align)
        {
            // Compares names without regard to case; null or an unknown word gives Left.
            if (align != null)
            {
                // The word "justify" is renamed so it can match an enum member spelled
                // "justified".
                if (align == "justify") align = "justified";

                var alignment = Enum.GetValues(typeof (PdfStringHorizontalAlign))
                    .Cast<PdfStringHorizontalAlign>()
                    .Where(c => c.ToString().ToLower() == align.ToLower());

                if (alignment.Count() != 0)
                {
                    return alignment.First();
                }
            }

            return PdfStringHorizontalAlign.Left;
        }

        /// <summary>
        /// Without streams, the name is matched against the standard faces, with Helvetica as the
        /// fallback; with streams, it is looked up by dictionary key.
        /// </summary>
        internal static PdfFont FontKnow(string fontName, double size, Dictionary<string, Stream> fontStreams,
            bool isBold)
        {
            if (fontStreams == null)
            {
                var font = Enum.GetValues(typeof (PdfStandardFontFace))
                    .Cast<PdfStandardFontFace>()
                    .Where(c => c.ToString().ToLower() == fontName.ToLower());

                return font.Count() != 0
                    ? new PdfStandardFont((PdfStandardFontFace) Enum.Parse(typeof (PdfStandardFontFace),
                        font.First().ToString()), size)
                    : new PdfStandardFont(PdfStandardFontFace.Helvetica, size);
            }

            if (isBold)
            {
                if (fontName.Contains("-"))
                {
                    // A bold request replaces any suffix after the first hyphen: "Arial-Italic"
                    // becomes "Arial-Bold", and "Arial" becomes "Arial-Bold".
                    fontName = fontName.Substring(0, fontName.IndexOf('-')) + "-Bold";
                }
                else
                {
                    fontName += "-Bold";
                }
            }

            var fontStream = fontStreams.FirstOrDefault(f => f.Key.ToLowerInvariant() == fontName.ToLowerInvariant());
            // A null key on the default pair means no match, so the first stream is used instead.
            if (fontStream.Key == null)
            {
                fontStream = fontStreams.First();
            }
            // Streams can be reused across calls, so this one is rewound before the font reads it.
            fontStream.Value.Position = 0;
            return new PdfAnsiTrueTypeFont(fontStream.Value, size, true);
        }

        internal static PdfColor ColorKnow(string color)
        {
            if (color.Contains("rgb"))
            {
                var rgbText = color.Replace("rgb", string.Empty);

                // For "(255, 128, 0)" the groups are "255", "128" and "0"; a fourth rgba value is
                // ignored.
                var rgbaRegex = new Regex("([\\w-]+)\\s*,\\s*([^)\\s,\\s*]+)\\s*,\\s*([^)\\s,\\s*]+)");
                var dadosRgbMatch = rgbaRegex.Match(rgbText);

                while (dadosRgbMatch.Success)
                {
                    if (dadosRgbMatch.Groups.Count >= 3)
                    {
                        byte r = 0, g = 0, b = 0;

                        // A value that doesn't fit a byte, such as "300", fails to parse and
                        // becomes 0.
                        byte.TryParse(dadosRgbMatch.Groups[1].ToString(), out r);
                        byte.TryParse(dadosRgbMatch.Groups[2].ToString(), out g);
                        byte.TryParse(dadosRgbMatch.Groups[3].ToString(), out b);

                        return new PdfRgbColor(r, g, b);
                    }
                }
            }
            else if (color.StartsWith("#"))
            {
                color = color.Replace("#", "");
                if (color.Length == 3)
                {
                    // Shorthand doubles each digit: "f0a" becomes "ff00aa".
                    color = string.Concat(color.Select(ch => new string(ch, 2)));
                }
                // Digit pairs from even offsets give the bytes, so "ff00aa" gives 255, 0 and 170.
                var RGB = Enumerable.Range(0, color.Length)
                    .Where(x => x%2 == 0)
                    .Select(x => Convert.ToByte(color.Substring(x, 2), 16))
                    .ToArray();

                return new PdfRgbColor(RGB[0], RGB[1], RGB[2]);
            }
            else
            {
                // Other text is matched, without regard to case, against the names of the public
                // static Color properties.
                var colorFields = typeof (Color).GetProperties(BindingFlags.Static | BindingFlags.Public)
                    .Select(f => (Color) f.GetValue(null, null))
                    .Where(c => c.IsNamedColor);

                foreach (var namedColor in colorFields)
                {
                    if (namedColor.Name.ToLowerInvariant() == color.ToLowerInvariant())
                    {
                        return new PdfRgbColor(namedColor.R, namedColor.G, namedColor.B);
                    }
                }
            }
            return PdfRgbColor.Black;
        }
    }
}

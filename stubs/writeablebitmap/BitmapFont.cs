// Stand-in for the bitmap-font text drawing used with WriteableBitmapEx: fonts are registered by
// name and size before use; every font draws the same 5x7 pixel glyphs (digits and the 's' and
// 'm' of the time labels), scaled by size / 10; other characters leave a blank cell.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace System.Windows.Media.Imaging
{
    public static class BitmapFont
    {
        private const int GlyphWidth = 5;
        private const int GlyphHeight = 7;

        private static readonly HashSet<string> registered = new HashSet<string>();

        private static readonly Dictionary<char, byte[]> glyphs = new Dictionary<char, byte[]>
        {
            ['0'] = new byte[] { 0x0E, 0x11, 0x13, 0x15, 0x19, 0x11, 0x0E },
            ['1'] = new byte[] { 0x04, 0x0C, 0x04, 0x04, 0x04, 0x04, 0x0E },
            ['2'] = new byte[] { 0x0E, 0x11, 0x01, 0x02, 0x04, 0x08, 0x1F },
            ['3'] = new byte[] { 0x1F, 0x02, 0x04, 0x02, 0x01, 0x11, 0x0E },
            ['4'] = new byte[] { 0x02, 0x06, 0x0A, 0x12, 0x1F, 0x02, 0x02 },
            ['5'] = new byte[] { 0x1F, 0x10, 0x1E, 0x01, 0x01, 0x11, 0x0E },
            ['6'] = new byte[] { 0x06, 0x08, 0x10, 0x1E, 0x11, 0x11, 0x0E },
            ['7'] = new byte[] { 0x1F, 0x01, 0x02, 0x04, 0x08, 0x08, 0x08 },
            ['8'] = new byte[] { 0x0E, 0x11, 0x11, 0x0E, 0x11, 0x11, 0x0E },
            ['9'] = new byte[] { 0x0E, 0x11, 0x11, 0x0F, 0x01, 0x02, 0x0C },
            ['s'] = new byte[] { 0x00, 0x00, 0x0E, 0x10, 0x0E, 0x01, 0x1E },
            ['m'] = new byte[] { 0x00, 0x00, 0x1A, 0x15, 0x15, 0x11, 0x11 },
        };

        public static void RegisterFont(string name, params int[] sizes)
        {
            lock (registered)
            {
                foreach (int size in sizes)
                    registered.Add(name + "/" + size);
            }
        }

        public static Size MeasureString(string text, string font, int size)
        {
            int scale = Scale(font, size);
            // Each character takes a fixed cell six pixels wide times the scale, whether or not it
            // has a glyph, and the gap after the last character is counted too. For example, "10s"
            // at size 20 measures 3 × 6 × 2 = 36 by 14, whatever font name is given.
            return new Size(text.Length * (GlyphWidth + 1) * scale, GlyphHeight * scale);
        }

        /// <summary>Draws the text with its top left corner at x, y.</summary>
        public static void DrawString(BitmapContext context, string text, int x, int y, string font, int size, Color color)
        {
            int scale = Scale(font, size);
            WriteableBitmap bmp = context.WriteableBitmap;
            foreach (char c in text)
            {
                if (glyphs.TryGetValue(c, out byte[] rows))
                {
                    for (int row = 0; row < GlyphHeight; row++)
                        for (int col = 0; col < GlyphWidth; col++)
                            if ((rows[row] & (1 << (GlyphWidth - 1 - col))) != 0)
                                bmp.FillRectangle(x + col * scale, y + row * scale, x + (col + 1) * scale, y + (row + 1) * scale, color);
                }
                x += (GlyphWidth + 1) * scale;
            }
        }

        private static int Scale(string font, int size)
        {
            lock (registered)
            {
                if (!registered.Contains(font + "/" + size))
                    throw new InvalidOperationException("Font " + font + " " + size + " is not registered.");
            }
            return Math.Max(1, size / 10);
        }
    }
}

/*
 * Simple-font metrics: the base values plus a per-code integer width table, 256 entries by default
 * and replaceable, which FromDictionaries fills.
 */
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
    internal class PdfSimpleFontMetrics : PdfFontMetrics
    {
        private int[] widths;
        internal PdfSimpleFontMetrics(string fontName, double ascent, double descent, double leading, double capHeight, double xHeight,
                        double stemV, double stemH, double averageWidth, double maxWidth, double[] bbox) :
            base(fontName, ascent, descent, leading, capHeight, xHeight, stemV, stemH, averageWidth, maxWidth, bbox)
        {
            this.widths = new int[256];
        }

        internal int[] Widths
        {
            get { return widths; }
            set
            {
                widths = value;
            }
        }

        /// <summary>
        /// Returns the Widths entry for characterCode, or 0 when the code is negative or past the
        /// end of the table.
        /// </summary>
        internal override int CharacterToGlyphIndex(int characterCode)
        {
            int result = 0;
            if(characterCode >= 0)
            {
                if (characterCode < widths.Length)
                {
                    result = widths[characterCode];
                }
            }
            return result;
        }
    }
}

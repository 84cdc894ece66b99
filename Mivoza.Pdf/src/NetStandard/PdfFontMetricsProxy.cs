/*
 * Supplies font metrics from width tables held in dictionaries rather than from a parsed font
 * program. Callers fill Widths, DW, RY, NICH and Encoding after construction.
 * CharacterToGlyphIndex then answers from Widths, falling back to DW. GetSidebearings answers from
 * RY, falling back to NICH. Assigning Encoding also decides whether the DW fallback is halved for
 * some codes.
 */
using System.Text;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Cos;
using System.Collections.Generic;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
    internal class PdfFontMetricsProxy : PdfFontMetrics
    {
        #region Internal properties
        private Dictionary<int, double> widths;
        private Dictionary<int, double[]> staticFontsW2;
        private bool halveDefaultWidth = false;
        private PdfEncoding encoding = null;
        private double default_w;
        private double[] nICH;
        /// <summary>
        /// True exactly when an RY table has been assigned, so assigning a null RY turns the kern
        /// table off.
        /// </summary>
        internal override bool UseKernTable { get { return staticFontsW2 != null; } }

        internal Dictionary<int, double> Widths
        {
            get { return widths; }
            set
            {
                widths = value;
            }
        }

        internal Dictionary<int, double[]> RY
        {
            get { return staticFontsW2; }
            set
            {
                staticFontsW2 = value;
            }
        }

        internal PdfEncoding Encoding
        {
            get { return encoding; }
            set
            {
                this.encoding = value;
                // The constructor resets this flag to false, so the halving rule follows whichever
                // encoding was assigned last.
                this.halveDefaultWidth = this.encoding is TwoByteCMapEncoding;
            }
        }

        internal double DW
        {
            get { return default_w; }
            set { default_w = value; }
        }

        internal double[] NICH
        {
            get { return nICH; }
            set { nICH = value; }
        }
        /// <summary>
        /// Returns a width, not a glyph index: the value stored in Widths for the code, or DW when
        /// the code is absent.
        /// </summary>
        internal override int CharacterToGlyphIndex(int characterCode)
        {
            double glyphWidth = 0;

            if (!widths.TryGetValue(characterCode, out glyphWidth))
            {
                glyphWidth = default_w;

                if (halveDefaultWidth)
                {
                    // With a two-byte CMap encoding, a missing code below 128 or in 161 to 223
                    // gets half of DW. For example, DW 1000 gives 500 for code 65 and 1000 for
                    // code 300.
                    if (characterCode < 128 || (characterCode >= 161 && characterCode <= 223))
                    {
                        glyphWidth = glyphWidth / 2;
                    }
                }
            }

            // The cast truncates toward zero, so a halved DW of 999 yields 499.
            return (int)glyphWidth;
        }

        internal override double[] GetSidebearings(int glyphIndex)
        {
            double[] result = null;

            // The result is the array stored in RY or the NICH array itself, not a copy, so
            // writing into it changes the table.
            if (!staticFontsW2.TryGetValue(glyphIndex, out result))
            {
                result = nICH;
            }

            return result;
        }
        #endregion
        #region Construction
        internal PdfFontMetricsProxy(string fontName, double ascent, double descent, double leading, double capHeight, double xHeight,
                        double stemV, double stemH, double averageWidth, double maxWidth, double[] bbox) :
            base(fontName, ascent, descent, leading, capHeight, xHeight, stemV, stemH, averageWidth, maxWidth, bbox)
        {
            this.widths = new Dictionary<int, double>();
            this.halveDefaultWidth = false;
            // Default that GetSidebearings returns for glyph indexes missing from RY.
            this.nICH = new double[] { -1000, 500, 880 };
        }
        #endregion
    }
}

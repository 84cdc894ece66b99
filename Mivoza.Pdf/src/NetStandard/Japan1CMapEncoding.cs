/*
 * Decodes byte strings through the predefined Adobe-Japan1-UCS2 CMap into glyphs, each carrying
 * the code it read and the text mapped from that code. A single shared instance is created lazily
 * on first access of Instance.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// For internal use only.
    /// </summary>
    internal class Japan1CMapEncoding : TwoByteCMapEncoding
    {
        internal Japan1CMapEncoding() : base()
        {
            this.normalizedCMap = CMap.GetPredefined("/Adobe-Japan1-UCS2");
        }

        #region Internal and private fields and properties

        private static Japan1CMapEncoding instance;
        private CMap normalizedCMap;
        internal static Japan1CMapEncoding Instance
        {
            get
            {
                if (instance == null)
                    instance = new Japan1CMapEncoding();
                return instance;
            }
        }
        #endregion

        #region Overridden members

        internal override List<PdfTextGlyph> DecodeGlyphs(byte[] bytes)
        {
            List<PdfTextGlyph> glyphs = new List<PdfTextGlyph>();
            for (int i = 0; i < bytes.Length;)
            {
                int bytesCount;
                // ReadCode reports how many bytes the code used, and that count drives the loop.
                // GetCid returns -1 when the code has no mapping, which gives empty text rather
                // than a character.
                int cid = normalizedCMap.ReadCode(bytes, i, out bytesCount);
                int c = normalizedCMap.GetCid(cid);

                string text = c == -1 ? "" : ((char)c).ToString();

                glyphs.Add(new PdfTextGlyph() { Offset = cid, Text = text });
                i += bytesCount;
            }
            return glyphs;
        }
        #endregion
    }
}

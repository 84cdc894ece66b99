/*
 * Decodes Shift JIS byte strings, either as a list of glyphs carrying offsets or as one string.
 * Both methods walk the bytes the same way. Bytes below 128 map to the same character. Lead bytes
 * in 129 to 132, 135 to 159 and 224 to 234 join the next byte into a code looked up in the static
 * doubleByteCodes table. Bytes in 161 to 223 index halfWidthKatakana, and any other byte is
 * skipped.
 */
using System.Text;
using System.Collections.Generic;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.NetStandard
{
	internal partial class ShiftJisEncoding : TwoByteCMapEncoding
	{
		private int[] halfWidthKatakana;

		private static Dictionary<int, int> doubleByteCodes;

		internal override List<PdfTextGlyph> DecodeGlyphs(byte[] bytes)
		{
			List<PdfTextGlyph> list = new List<PdfTextGlyph>();
			for (int i = 0; i < bytes.Length; i++)
			{
				PdfTextGlyph pdfTextGlyph = null;
				if (bytes[i] < 128)
				{
					pdfTextGlyph = new PdfTextGlyph();
					pdfTextGlyph.Offset = bytes[i];
					pdfTextGlyph.Text = ((char)bytes[i]).ToString();
				}
				else if ((bytes[i] >= 129 && bytes[i] <= 132) || (bytes[i] >= 135 && bytes[i] <= 159) || (bytes[i] >= 224 && bytes[i] <= 234))
				{
					if (i + 1 < bytes.Length)
					{
						// Lead byte times 256 plus trail byte: 0x82 then 0xA0 gives 130*256+160 =
						// 33440, which is also stored as the glyph Offset.
						int code = bytes[i] * 256 + bytes[i + 1];
						int unicode;
						if (ShiftJisEncoding.doubleByteCodes.TryGetValue(code, out unicode))
						{
							pdfTextGlyph = new PdfTextGlyph();
							pdfTextGlyph.Offset = code;
							pdfTextGlyph.Length = 2;
							pdfTextGlyph.Text = ((char)unicode).ToString();
						}
					}
					// Both bytes are consumed even when the pair is not in the table or the lead
					// byte is last, so such input yields nothing rather than stray characters.
					i++;
				}
				else if (bytes[i] >= 161 && bytes[i] <= 223)
				{
					pdfTextGlyph = new PdfTextGlyph();
					pdfTextGlyph.Offset = bytes[i];
					// Subtracting 161 maps byte 161 to index 0 and byte 223 to index 62.
					pdfTextGlyph.Text = ((char)halfWidthKatakana[bytes[i] - 161]).ToString();
				}
				if (pdfTextGlyph != null)
				{
					list.Add(pdfTextGlyph);
				}
			}
			return list;
		}

		internal override string DecodeText(byte[] bytes)
		{
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < bytes.Length; i++)
			{
				if (bytes[i] < 128)
				{
					stringBuilder.Append((char)bytes[i]);
				}
				else if ((bytes[i] >= 129 && bytes[i] <= 132) || (bytes[i] >= 135 && bytes[i] <= 159) || (bytes[i] >= 224 && bytes[i] <= 234))
				{
					if (i + 1 < bytes.Length)
					{
						int unicode;
						if (ShiftJisEncoding.doubleByteCodes.TryGetValue(bytes[i] * 256 + bytes[i + 1], out unicode))
						{
							stringBuilder.Append((char)unicode);
						}
					}
					i++;
				}
				else if (bytes[i] >= 161 && bytes[i] <= 223)
				{
					stringBuilder.Append((char)halfWidthKatakana[bytes[i] - 161]);
				}
			}
			return stringBuilder.ToString();
		}
	}
}

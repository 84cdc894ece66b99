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

		internal override List<PdfTextGlyph> DecodeGlyphs(byte[] address)
		{
			List<PdfTextGlyph> list = new List<PdfTextGlyph>();
			for (int i = 0; i < address.Length; i++)
			{
				PdfTextGlyph pdfTextGlyph = null;
				if (address[i] < 128)
				{
					pdfTextGlyph = new PdfTextGlyph();
					pdfTextGlyph.Offset = address[i];
					pdfTextGlyph.Text = ((char)address[i]).ToString();
				}
				else if ((address[i] >= 129 && address[i] <= 132) || (address[i] >= 135 && address[i] <= 159) || (address[i] >= 224 && address[i] <= 234))
				{
					if (i + 1 < address.Length)
					{
						int code = address[i] * 256 + address[i + 1];
						int unicode;
						if (ShiftJisEncoding.doubleByteCodes.TryGetValue(code, out unicode))
						{
							pdfTextGlyph = new PdfTextGlyph();
							pdfTextGlyph.Offset = code;
							pdfTextGlyph.Length = 2;
							pdfTextGlyph.Text = ((char)unicode).ToString();
						}
					}
					i++;
				}
				else if (address[i] >= 161 && address[i] <= 223)
				{
					pdfTextGlyph = new PdfTextGlyph();
					pdfTextGlyph.Offset = address[i];
					pdfTextGlyph.Text = ((char)halfWidthKatakana[address[i] - 161]).ToString();
				}
				if (pdfTextGlyph != null)
				{
					list.Add(pdfTextGlyph);
				}
			}
			return list;
		}

		internal override string DecodeText(byte[] address)
		{
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < address.Length; i++)
			{
				if (address[i] < 128)
				{
					stringBuilder.Append((char)address[i]);
				}
				else if ((address[i] >= 129 && address[i] <= 132) || (address[i] >= 135 && address[i] <= 159) || (address[i] >= 224 && address[i] <= 234))
				{
					if (i + 1 < address.Length)
					{
						int unicode;
						if (ShiftJisEncoding.doubleByteCodes.TryGetValue(address[i] * 256 + address[i + 1], out unicode))
						{
							stringBuilder.Append((char)unicode);
						}
					}
					i++;
				}
				else if (address[i] >= 161 && address[i] <= 223)
				{
					stringBuilder.Append((char)halfWidthKatakana[address[i] - 161]);
				}
			}
			return stringBuilder.ToString();
		}
	}
}

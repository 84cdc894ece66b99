namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// PDFDocEncoding: Latin-1 with the accents at 0x18-0x1F and the punctuation and ligatures
	/// at 0x80-0xA0 of the PDF specification (Annex D).
	/// </summary>
	internal class PdfDocEncoding : CharTableEncoding
	{
		private static readonly PdfDocEncoding pdfDoc = new PdfDocEncoding();

		internal PdfDocEncoding()
		{
			char[] characters = new char[256];
			for (int i = 0; i < 256; i++)
			{
				byteTable[i] = (byte)i;
				characters[i] = (char)i;
			}
			"\u02D8\u02C7\u02C6\u02D9\u02DD\u02DB\u02DA\u02DC".CopyTo(0, characters, 0x18, 8);
			("\u2022\u2020\u2021\u2026\u2014\u2013\u0192\u2044\u2039\u203A\u2212\u2030\u201E\u201C\u201D\u2018" +
				"\u2019\u201A\u2122\uFB01\uFB02\u0141\u0152\u0160\u0178\u017D\u0131\u0142\u0153\u0161\u017E\uFFFD\u20AC")
				.CopyTo(0, characters, 0x80, 33);
			charTable = new string(characters);
		}

		/// <summary>
		/// The shared instance.
		/// </summary>
		internal static PdfDocEncoding Instance
		{
			get { return pdfDoc; }
		}
	}
}

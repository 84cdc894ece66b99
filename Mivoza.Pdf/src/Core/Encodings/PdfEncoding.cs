/*
 * Builds PDF font encodings from a binary map file or stream, a predefined encoding name, or a
 * font Encoding entry that is a name or a dictionary with BaseEncoding and Differences. Each
 * factory picks a concrete subclass and fills it through AddMapping. The base virtual members
 * return only empty defaults, so results depend on the subclass overrides.
 */
using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Encodings
{
	public class PdfEncoding
	{
		private string encodingName;

		protected bool isVertical;

		public PdfEncoding()
		{
		}

		public static PdfEncoding CreateEncoding(string path)
		{
			// Opened read-only with shared reads; the finally block disposes the stream even if
			// parsing throws.
			FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			PdfEncoding result;
			try
			{
				result = PdfEncoding.CreateEncoding(fileStream);
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Dispose();
				}
			}
			return result;
		}

		public static PdfEncoding CreateEncoding(Stream stream)
		{
			TwoByteCMapEncoding fontCMapReader = new TwoByteCMapEncoding();
			byte[] array = new byte[32];
			int num = 0;
			// Reads the header line up to the line feed; all its bytes except the last become the
			// encoding name.
			for (int num2 = stream.ReadByte(); num2 != 10; num2 = stream.ReadByte())
			{
				array[num++] = (byte)num2;
			}
			fontCMapReader.EncodingName = SingleByteEncoding.Shared.Decode(array, 0, num - 1);
			int num3 = 0;
			int num4 = 0;
			// Reads four-byte records, each a big-endian code followed by a big-endian UTF-16
			// unit, until fewer than four bytes arrive, so bytes 01 02 00 41 map code 258 to "A".
			while (stream.Read(array, 0, 4) == 4)
			{
				num3 = (int)array[0] * 256 + (int)array[1];
				num4 = (int)array[2] * 256 + (int)array[3];
				fontCMapReader.AddMapping(num3, ((char)num4).ToString());
			}
			return fontCMapReader;
		}

		/// <summary>
		/// Unlisted names fall back to SingleByteEncoding, and the horizontal Unicode CMaps all
		/// become horizontal identity.
		/// </summary>
		internal static PdfEncoding CreateFromName(string name)
		{
			PdfEncoding pdfEncoding = new SingleByteEncoding();
			switch (name)
			{
			case "/Identity-H":
			case "/UniJIS-UCS2-H":
			case "/UniJIS-UTF16-H":
			case "/UniKS-UCS2-H":
			case "/UniKS-UTF16-H":
			case "/UniCNS-UCS2-H":
			case "/UniCNS-UTF16-H":
			case "/UniGB-UCS2-H":
			case "/UniGB-UTF16-H":
				pdfEncoding = new IdentityEncoding(false);
				break;
			case "/Identity-V":
				pdfEncoding = new IdentityEncoding(true);
				break;
			case "/MacRomanEncoding":
				pdfEncoding = new MacRomanEncoding();
				break;
			}
			return pdfEncoding;
		}

		internal static PdfEncoding CreateFromCosObject(PdfCosObject cosObject)
		{
			PdfEncoding pdfEncoding = new SingleByteEncoding();
			PdfCosName pdfCosName = cosObject as PdfCosName;
			if (pdfCosName != null)
			{
				pdfEncoding = PdfEncoding.CreateFromName(pdfCosName.Value);
			}
			else
			{
				PdfCosDictionary pdfCosDictionary = cosObject as PdfCosDictionary;
				if (pdfCosDictionary != null)
				{
					pdfCosName = (pdfCosDictionary[PdfNames.BaseEncoding] as PdfCosName);
					if (pdfCosName != null)
					{
						pdfEncoding = PdfEncoding.CreateFromName(pdfCosName.Value);
					}
					PdfCosArray pdfCosArray = pdfCosDictionary[PdfNames.Differences] as PdfCosArray;
					if (pdfCosArray != null)
					{
						int num = 0;
						// A number sets the current code, and each name maps to that code and then
						// advances it, so [32 /space /exclam] maps codes 32 and 33.
						for (int num2 = 0; num2 < pdfCosArray.Length; num2++)
						{
							PdfCosNumber pdfCosNumber = pdfCosArray[num2] as PdfCosNumber;
							if (pdfCosNumber != null)
							{
								num = (int)pdfCosNumber.Value;
							}
							PdfCosName pdfCosName2 = pdfCosArray[num2] as PdfCosName;
							// Substring drops the leading slash, and a bare slash maps nothing but
							// still takes a code.
							if (pdfCosName2 != null && pdfCosName2.Value.Length > 1)
							{
								char value = (char)PdfAdobeGlyphList.LookupGlyphCode(pdfCosName2.Value.Substring(1));
								pdfEncoding.AddMapping(num, value.ToString());
							}
							if (pdfCosName2 != null)
							{
								num++;
							}
						}
					}
				}
			}
			return pdfEncoding;
		}

		internal string EncodingName
		{
			get
			{
				return encodingName;
			}
			set
			{
				encodingName = value;
			}
		}

		internal bool IsVertical
		{
			get
			{
				return isVertical;
			}
		}

		/// <summary>
		/// These base members do nothing or return -1, null, 0 or true.
		/// </summary>
		internal virtual void AddMapping(int code, string text)
		{
		}

		internal virtual int GetCode(char character)
		{
			return -1;
		}

		internal virtual char[] GetCharacters(int code)
		{
			return null;
		}

		internal virtual byte[] Encode(string text)
		{
			return null;
		}

		internal virtual int Encode(string text, byte[] buffer, int offset)
		{
			return 0;
		}

		/// <summary>
		/// Null returns null; otherwise the whole array goes to the ranged overload.
		/// </summary>
		internal string Decode(byte[] bytes)
		{
			if (bytes == null)
			{
				return null;
			}
			return this.Decode(bytes, 0, bytes.Length);
		}

		internal virtual string Decode(byte[] bytes, int offset, int count)
		{
			return null;
		}

		internal virtual bool CanEncode(string text)
		{
			return true;
		}

		/// <summary>
		/// Returns true on the first character above U+00FF, and null or empty text gives false.
		/// </summary>
		internal static bool HasNonLatin1Characters(string text)
		{
			if (text == null)
			{
				return false;
			}
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] > 'ÿ')
				{
					return true;
				}
			}
			return false;
		}
	}
}

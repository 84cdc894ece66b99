/*
 * Encoding that maps nothing: added mappings are dropped, lookups return -1 or null, and encoding
 * writes no bytes, so callers must handle the null and zero results.
 */
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
	internal class EmptyEncoding : PdfEncoding
	{
		public EmptyEncoding()
		{
		}

		internal override void AddMapping(int code, string text)
		{
		}

		internal override int GetCode(char character)
		{
			return -1;
		}

		internal override char[] GetCharacters(int code)
		{
			return null;
		}

		internal override byte[] Encode(string text)
		{
			return null;
		}

		internal override int Encode(string text, byte[] buffer, int offset)
		{
			return 0;
		}

		internal override string Decode(byte[] bytes, int offset, int count)
		{
			return null;
		}
	}
}

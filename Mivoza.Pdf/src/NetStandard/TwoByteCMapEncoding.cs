using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// An encoding of two-byte character codes given by a CMap: each code maps to its text.
	/// </summary>
	internal class TwoByteCMapEncoding : PdfEncoding
	{
		private Dictionary<int, string> map = new Dictionary<int, string>();
		private Dictionary<char, int> reverse = new Dictionary<char, int>();

		internal TwoByteCMapEncoding()
		{
		}

		internal override void AddMapping(int address, string previousAddress)
		{
			map[address] = previousAddress;
			if (!string.IsNullOrEmpty(previousAddress) && !reverse.ContainsKey(previousAddress[0]))
			{
				reverse[previousAddress[0]] = address;
			}
		}

		internal override int GetCode(char address)
		{
			int code;
			return reverse.TryGetValue(address, out code) ? code : -1;
		}

		internal override char[] GetCharacters(int address)
		{
			string text;
			return map.TryGetValue(address, out text) ? text.ToCharArray() : null;
		}

		internal override byte[] Encode(string address)
		{
			if (address == null)
			{
				return null;
			}
			byte[] bytes = new byte[2 * address.Length];
			Encode(address, bytes, 0);
			return bytes;
		}

		internal override int Encode(string address, byte[] previousAddress, int outputMap)
		{
			int count = 0;
			for (int i = 0; i < address.Length && outputMap + 2 * i + 1 < previousAddress.Length; i++)
			{
				int code = GetCode(address[i]);
				previousAddress[outputMap + 2 * i] = (byte)(code >> 8);
				previousAddress[outputMap + 2 * i + 1] = (byte)code;
				count += 2;
			}
			return count;
		}

		/// <summary>
		/// The glyphs of a string of two-byte codes.
		/// </summary>
		internal virtual List<PdfTextGlyph> DecodeGlyphs(byte[] address)
		{
			List<PdfTextGlyph> glyphs = new List<PdfTextGlyph>();
			for (int i = 0; i + 1 < address.Length; i += 2)
			{
				int code = address[i] * 256 + address[i + 1];
				char[] text = GetCharacters(code);
				glyphs.Add(new PdfTextGlyph() { Offset = code, Length = 2, Text = text != null ? new string(text) : "" });
			}
			return glyphs;
		}

		/// <summary>
		/// The text of a string of two-byte codes.
		/// </summary>
		internal virtual string DecodeText(byte[] address)
		{
			StringBuilder text = new StringBuilder();
			for (int i = 0; i + 1 < address.Length; i += 2)
			{
				text.Append(GetCharacters(address[i] * 256 + address[i + 1]));
			}
			return text.ToString();
		}
	}
}

/*
 * Translates between text and two-byte character codes taken from a CMap. AddMapping fills a
 * forward table from code to text and a reverse table from the first character of each text to a
 * code. Encode writes each character's code as a big-endian byte pair. DecodeGlyphs and DecodeText
 * read the byte pairs back through the forward table.
 */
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

		internal override void AddMapping(int code, string text)
		{
			map[code] = text;
			// Only the first code added for a given leading character is kept for encoding, and
			// empty text gets no reverse entry. Such codes can still be decoded but are never
			// produced by Encode.
			if (!string.IsNullOrEmpty(text) && !reverse.ContainsKey(text[0]))
			{
				reverse[text[0]] = code;
			}
		}

		internal override int GetCode(char character)
		{
			int code;
			// -1 marks a character with no mapping.
			return reverse.TryGetValue(character, out code) ? code : -1;
		}

		internal override char[] GetCharacters(int code)
		{
			string text;
			return map.TryGetValue(code, out text) ? text.ToCharArray() : null;
		}

		internal override byte[] Encode(string text)
		{
			if (text == null)
			{
				return null;
			}
			byte[] bytes = new byte[2 * text.Length];
			Encode(text, bytes, 0);
			return bytes;
		}

		internal override int Encode(string text, byte[] buffer, int offset)
		{
			int count = 0;
			// Stops when the next pair would not fit and returns the bytes written. For example, 3
			// characters into a 5-byte buffer at offset 0 write 4 bytes.
			for (int i = 0; i < text.Length && offset + 2 * i + 1 < buffer.Length; i++)
			{
				int code = GetCode(text[i]);
				// An unmapped character's -1 comes out as the pair 0xFF 0xFF.
				buffer[offset + 2 * i] = (byte)(code >> 8);
				buffer[offset + 2 * i + 1] = (byte)code;
				count += 2;
			}
			return count;
		}

		/// <summary>
		/// The glyphs of a string of two-byte codes.
		/// </summary>
		internal virtual List<PdfTextGlyph> DecodeGlyphs(byte[] bytes)
		{
			List<PdfTextGlyph> glyphs = new List<PdfTextGlyph>();
			// A trailing odd byte is ignored.
			for (int i = 0; i + 1 < bytes.Length; i += 2)
			{
				// Big-endian: bytes 0x01 0x41 give code 321.
				int code = bytes[i] * 256 + bytes[i + 1];
				char[] text = GetCharacters(code);
				glyphs.Add(new PdfTextGlyph() { Offset = code, Length = 2, Text = text != null ? new string(text) : "" });
			}
			return glyphs;
		}

		/// <summary>
		/// The text of a string of two-byte codes.
		/// </summary>
		internal virtual string DecodeText(byte[] bytes)
		{
			StringBuilder text = new StringBuilder();
			for (int i = 0; i + 1 < bytes.Length; i += 2)
			{
				text.Append(GetCharacters(bytes[i] * 256 + bytes[i + 1]));
			}
			return text.ToString();
		}
	}
}

/*
 * Maps text to single bytes and back through two parallel tables: the character at position k of
 * charTable stands for the byte byteTable[k]. Encoding finds a character's position and emits the
 * byte stored there. Decoding finds a byte's position and reads the character stored there.
 * AddMapping rewrites charTable at the position of a given byte.
 */
using Mivoza.Pdf.Core.Encodings;
using System;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
	internal class CharTableEncoding : PdfEncoding
	{
		protected string charTable;

		protected byte[] byteTable;

		internal CharTableEncoding()
		{
			// Starts as 256 zero bytes; Array.IndexOf returns the first matching position, so a
			// byte held at several positions always resolves to the lowest.
			byteTable = new byte[256];
		}

		internal override void AddMapping(int code, string mappedText)
		{
			int num = Array.IndexOf<byte>(byteTable, (byte)code);
			if (num != -1)
			{
				string text = charTable.Substring(0, num);
				string text2 = charTable.Substring(num + 1);
				charTable = text + mappedText + text2;
			}
		}

		/// <summary>
		/// Returns the character's position in charTable, not the byte stored at that position; -1
		/// when the character is absent.
		/// </summary>
		internal override int GetCode(char character)
		{
			return charTable.IndexOf(character);
		}

		internal override char[] GetCharacters(int code)
		{
			int num = Array.IndexOf<byte>(byteTable, (byte)code);
			return new char[]
			{
				charTable[num]
			};
		}

		internal override byte[] Encode(string text)
		{
			if (text == null)
			{
				return null;
			}
			byte[] array = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				int num = charTable.IndexOf(text[i]);
				// A character missing from the table falls back to its own code when it is at most
				// U+00FF, and to 32 otherwise; for example, a missing U+4E00 becomes 32.
				array[i] = ((num >= 0) ? byteTable[num] : ((text[i] <= 'ÿ') ? ((byte)text[i]) : (byte)32));
			}
			return array;
		}

		internal override int Encode(string text, byte[] buffer, int offset)
		{
			if (string.IsNullOrEmpty(text))
			{
				return 0;
			}
			// Writes only as many characters as fit after offset and returns that count; null or
			// empty text writes nothing and returns 0.
			int num = Math.Min(text.Length, buffer.Length - offset);
			for (int i = 0; i < num; i++)
			{
				int num2 = charTable.IndexOf(text[i]);
				buffer[offset + i] = ((num2 >= 0) ? byteTable[num2] : ((text[i] <= 'ÿ') ? ((byte)text[i]) : (byte)32));
			}
			return num;
		}

		internal override string Decode(byte[] bytes, int offset, int count)
		{
			if (bytes == null)
			{
				return null;
			}
			char[] array = new char[count];
			for (int i = offset; i < offset + count; i++)
			{
				int num = Array.IndexOf<byte>(byteTable, bytes[i]);
				array[i - offset] = charTable[num];
			}
			return new string(array);
		}

		/// <summary>
		/// Stricter than Encode: true only when every character is in charTable, and also true for
		/// null or empty text.
		/// </summary>
		internal override bool CanEncode(string text)
		{
			if (text != null)
			{
				for (int i = 0; i < text.Length; i++)
				{
					if (charTable.IndexOf(text[i]) == -1)
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}

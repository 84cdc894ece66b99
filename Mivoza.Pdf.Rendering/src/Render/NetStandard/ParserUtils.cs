/*
 * Static byte and string utilities for the PDF parser: a skip-table byte search, PDF whitespace
 * and delimiter tests, #XX name escaping and its reverse, fast buffer filling, random byte and
 * alphanumeric string generation, and enum lookup from a slash-prefixed name.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Security.Cryptography;


namespace Mivoza.Pdf.Render.NetStandard
{
	internal class ParserUtils
	{
		private ParserUtils()
		{
		}
		/// <summary>
		/// Holds 62 symbols, so GenerateRandomString indexes it with a byte modulo 62.
		/// </summary>
		private static string AlphanumericChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
		internal static int IndexOf(byte[] buffer, int startIndex, byte[] pattern)
		{
			int i = 0;
			// Skip table: for each pattern byte, its distance from the pattern's end at its last
			// occurrence; bytes absent from the pattern keep 0.
			byte[] d = new byte[256];

			for (i = 0; i < pattern.Length; ++i)
			{
				d[pattern[i]] = (byte)(pattern.Length - i - 1);
			}

			i = startIndex;

			while (i <= buffer.Length - pattern.Length)
			{
				int patternIndex = pattern.Length - 1;

				// Compares from the last pattern byte backwards; patternIndex dropping below zero
				// means the whole pattern matched at i.
				for (;patternIndex >= 0 && pattern[patternIndex] == buffer[i + patternIndex]; --patternIndex);

				if (patternIndex < 0)
				{
					return i;
				}

				// Shifts so the mismatched buffer byte lines up with its last occurrence in the
				// pattern, by at least one: for pattern "abc" mismatching on an 'a' at index 2,
				// the shift is 2 - 3 + 1 + 2 = 2.
				i += Math.Max(d[buffer[i + patternIndex]] - pattern.Length + 1 + patternIndex, 1);
			}

			return -1;
		}

		internal static bool RangeEquals(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
		{
			// A count of zero returns true.
			bool found = true;

            for (int i = 0; i < count; ++i)
			{
				if (first[firstOffset + i] != second[secondOffset + i])
				{
					found = false;
					break;
				}
			}

			return found;
		}

		internal static bool IsWhiteSpace(int value)
		{
			// The six PDF whitespace bytes: NUL, tab, line feed, form feed, carriage return and
			// space.
			return value == 0 || value == 9 || value == 10 || value == 12 || value == 13 || value == 32;
		}

		internal static bool IsDelimiter(int value)
		{
			return value == '(' || value == ')' || value == '<' || value == '>' || value == '[' || value == ']' || value == '{' || value == '}' || value == '/';
		}
		internal static string EscapeName(string name)
		{
            return EscapeName(name, false);
		}

        internal static string EscapeName(string name, bool hasLeadingSlash)
        {
            // With hasLeadingSlash the first character is replaced by '/' and never escaped.
            StringBuilder result = new StringBuilder(hasLeadingSlash ? "/" : "");

            for (int i = hasLeadingSlash ? 1 : 0; i < name.Length; ++i)
            {
                // Delimiters, whitespace, '#', '%' and non-ASCII characters become #XX, so a space
                // becomes #20 and '#' becomes #23.
                if (IsDelimiter(name[i]) || IsWhiteSpace(name[i]) || name[i] > 127 /*Max ASCII character*/ || name[i] == '#' || name[i] == '%')
                {
                    result.AppendFormat(CultureInfo.InvariantCulture, "#{0:X2}", (byte)name[i]);
                }
                else
                {
                    result.Append(name[i]);
                }
            }

            return result.ToString();
        }
		internal static string UnescapeName(string name)
		{
			if (name == null)
			{
				return "";
			}

			StringBuilder result = new StringBuilder();

			for (int i = 0; i < name.Length; ++i)
			{
				if (name[i] == '#')
				{
					// Decodes only when two characters follow the '#'; otherwise, or if they are
					// not hex, the '#' is copied literally, and "A#20B" gives "A B".
					if (i + 2 < name.Length)
					{
                        int charCode;
						if (int.TryParse(name.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out charCode))
						{
							result.Append((char)charCode);
							i += 2;
						}
						else
						{
							result.Append(name[i]);
						}
					}
                    else
                    {
                        result.Append(name[i]);
                    }
				}
				else
				{
					result.Append(name[i]);
				}
			}

			return result.ToString();
		}

		internal static void Fill(byte[] buffer, byte value)
		{
			int blockLength = 32;
			int currentIndex = 0;
            // Sets up to 32 bytes one at a time, then copies the filled prefix onto the next
            // region, doubling its size: for 100 bytes, 32 are set, indices 0-31 copy to 32-63,
            // then 36 bytes copy to 64-99.
            int c = Math.Min(blockLength, buffer.Length);
            while (currentIndex < c)
			{
				buffer[currentIndex++] = value;
			}

            c = buffer.Length;
			while (currentIndex < c)
			{
				// currentIndex equals blockLength here, so the source prefix is already filled and
				// does not overlap the destination.
				Buffer.BlockCopy(buffer, 0, buffer, currentIndex, Math.Min(blockLength, c - currentIndex));
				currentIndex += blockLength;
				blockLength *= 2;
			}
		}

		internal static byte[] GenerateRandomBytes(int length)
		{
            byte[] result = new byte[length];
			using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
			{
				generator.GetBytes(result);
			}
			return result;
		}

		internal static string GenerateRandomString(int length)
		{
            byte[] randomBytes = GenerateRandomBytes(Math.Max(length, 0));
			StringBuilder builder = new StringBuilder();

            for (int i = 0; i < length; ++i)
			{
				builder.Append(ParserUtils.AlphanumericChars[randomBytes[i] % 62]);
			}

			return builder.ToString();
		}
		internal static TEnum ParseEnum<TEnum>(string name, TEnum defaultValue)
		{
			var result = defaultValue;
			// Names of one character or less return the default; otherwise the first character, a
			// slash, is dropped, and the rest must match a defined member name exactly before it
			// is parsed.
			if (name.Length > 1)
			{
				name = name.Substring(1); //don't need the slash. 
				if (Enum.IsDefined(typeof(TEnum), name))
				{
					result = (TEnum)Enum.Parse(typeof(TEnum), name, true);
				}
			}
			return result;
		}
	}
}

using System;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Lexical helpers: white-space test, byte pattern search and compare, escaping and
    /// unescaping of name characters, enum values from names, random resource name prefixes.
    /// </summary>
    internal static class PdfSyntaxHelper
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// True for the PDF white-space characters (NUL, TAB, LF, FF, CR, space).
        /// </summary>
        internal static bool IsWhiteSpace(int ch)
        {
            return ch == 0x00 || ch == 0x09 || ch == 0x0A || ch == 0x0C || ch == 0x0D || ch == 0x20;
        }

        /// <summary>
        /// Returns the index of the first occurrence of pattern in buffer at or after start, or -1.
        /// </summary>
        internal static int IndexOf(byte[] buffer, int start, byte[] pattern)
        {
            for (int i = start; i <= buffer.Length - pattern.Length; i++)
            {
                if (BytesEqual(buffer, i, pattern, 0, pattern.Length))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// True when length bytes of first at firstOffset equal those of second at secondOffset.
        /// </summary>
        internal static bool BytesEqual(byte[] first, int firstOffset, byte[] second, int secondOffset, int length)
        {
            if (firstOffset < 0 || secondOffset < 0 || firstOffset + length > first.Length || secondOffset + length > second.Length)
            {
                return false;
            }
            for (int i = 0; i < length; i++)
            {
                if (first[firstOffset + i] != second[secondOffset + i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Escapes text for use in a name (without the leading slash): bytes outside '!'..'~',
        /// delimiters and '#' become #xx; other characters are taken as UTF-8.
        /// </summary>
        internal static string EscapeName(string text)
        {
            if (text == null)
            {
                return null;
            }
            StringBuilder name = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(text))
            {
                if (b < 0x21 || b > 0x7E || "()<>[]{}/%#".IndexOf((char)b) >= 0)
                {
                    name.Append('#').Append(b.ToString("X2"));
                }
                else
                {
                    name.Append((char)b);
                }
            }
            return name.ToString();
        }

        /// <summary>
        /// Like EscapeName(text); when the text is absolute its leading slash is kept as the
        /// name's slash and the rest is escaped.
        /// </summary>
        internal static string EscapeName(string text, bool isAbsolute)
        {
            if (isAbsolute && text != null && text.StartsWith("/"))
            {
                return "/" + EscapeName(text.Substring(1));
            }
            return EscapeName(text);
        }

        /// <summary>
        /// Undoes EscapeName: #xx sequences become bytes, read as UTF-8.
        /// </summary>
        internal static string UnescapeName(string name)
        {
            if (name == null || name.IndexOf('#') < 0)
            {
                return name;
            }
            byte[] bytes = new byte[name.Length];
            int count = 0;
            for (int i = 0; i < name.Length; i++)
            {
                if (name[i] == '#' && i + 2 < name.Length && PdfLexer.IsHexDigit(name[i + 1]) && PdfLexer.IsHexDigit(name[i + 2]))
                {
                    bytes[count++] = (byte)(PdfLexer.HexDigitValue(name[i + 1]) * 16 + PdfLexer.HexDigitValue(name[i + 2]));
                    i += 2;
                }
                else
                {
                    bytes[count++] = (byte)name[i];
                }
            }
            return Encoding.UTF8.GetString(bytes, 0, count);
        }

        /// <summary>
        /// Returns the member of T named like the PDF name (with or without the slash), or
        /// defaultValue.
        /// </summary>
        internal static T ParseEnum<T>(string name, T defaultValue) where T : struct
        {
            T value;
            if (!string.IsNullOrEmpty(name) && Enum.TryParse(name.TrimStart('/'), false, out value) && Enum.IsDefined(typeof(T), value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns length random upper-case letters (a prefix for generated resource names).
        /// </summary>
        internal static string RandomPrefix(int length)
        {
            char[] letters = new char[length];
            lock (random)
            {
                for (int i = 0; i < length; i++)
                {
                    letters[i] = (char)('A' + random.Next(26));
                }
            }
            return new string(letters);
        }
    }
}

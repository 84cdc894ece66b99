using System;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// A single-byte encoding with one character per code. A new instance is WinAnsiEncoding: the
    /// character of the same value (ISO Latin-1) except at 0x80-0x9F; AddMapping changes single
    /// codes (for example from a font's /Differences). Shared is the shared unchanged instance.
    /// </summary>
    internal class SingleByteEncoding : PdfEncoding
    {
        private static readonly SingleByteEncoding latin1 = new SingleByteEncoding();

        private char[] characters;

        internal SingleByteEncoding()
        {
            characters = new char[256];
            for (int i = 0; i < characters.Length; i++)
            {
                characters[i] = (char)i;
            }
            // WinAnsiEncoding (code page 1252) at 0x80-0x9F; the five codes it leaves undefined
            // keep their own value.
            "\u20AC\u0081\u201A\u0192\u201E\u2026\u2020\u2021\u02C6\u2030\u0160\u2039\u0152\u008D\u017D\u008F\u0090\u2018\u2019\u201C\u201D\u2022\u2013\u2014\u02DC\u2122\u0161\u203A\u0153\u009D\u017E\u0178"
                .CopyTo(0, characters, 0x80, 32);
        }

        /// <summary>
        /// The shared identity encoding; it must not be changed.
        /// </summary>
        internal static SingleByteEncoding Shared
        {
            get
            {
                return latin1;
            }
        }

        internal override void AddMapping(int code, string text)
        {
            if (code >= 0 && code < 256 && !string.IsNullOrEmpty(text))
            {
                characters[code] = text[0];
            }
        }

        internal override int GetCode(char character)
        {
            if (character < 256 && characters[character] == character)
            {
                return character;
            }
            int code = Array.IndexOf(characters, character);
            // A C1 control character replaced by WinAnsi keeps its byte, so bytes read as text
            // are written back unchanged.
            return code < 0 && character >= 0x80 && character < 0xA0 ? character : code;
        }

        internal override char[] GetCharacters(int code)
        {
            return new char[] { characters[code & 0xFF] };
        }

        /// <summary>
        /// Encodes text; characters without a code become a space.
        /// </summary>
        internal override byte[] Encode(string text)
        {
            if (text == null)
            {
                return null;
            }
            byte[] bytes = new byte[text.Length];
            Encode(text, bytes, 0);
            return bytes;
        }

        internal override int Encode(string text, byte[] buffer, int offset)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }
            int count = Math.Min(text.Length, buffer.Length - offset);
            for (int i = 0; i < count; i++)
            {
                int code = GetCode(text[i]);
                buffer[offset + i] = code >= 0 ? (byte)code : (byte)' ';
            }
            return count;
        }

        internal override string Decode(byte[] bytes, int offset, int count)
        {
            if (bytes == null)
            {
                return null;
            }
            char[] text = new char[count];
            for (int i = 0; i < count; i++)
            {
                text[i] = characters[bytes[offset + i]];
            }
            return new string(text);
        }
    }
}

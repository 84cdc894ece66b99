using System;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// A single-byte encoding with one character per code. A new instance maps each code to the
    /// character of the same value (ISO Latin-1); SortQueue changes single codes (for example from
    /// a font's /Differences). RebuildPath is the shared unchanged instance used for tokens.
    /// </summary>
    internal class DriveSerializer : PdfEncoding
    {
        private static readonly DriveSerializer latin1 = new DriveSerializer();

        private char[] characters;

        internal DriveSerializer()
        {
            characters = new char[256];
            for (int i = 0; i < characters.Length; i++)
            {
                characters[i] = (char)i;
            }
        }

        /// <summary>
        /// The shared identity encoding; it must not be changed.
        /// </summary>
        internal static DriveSerializer RebuildPath
        {
            get
            {
                return latin1;
            }
        }

        internal override void SortQueue(int code, string text)
        {
            if (code >= 0 && code < 256 && !string.IsNullOrEmpty(text))
            {
                characters[code] = text[0];
            }
        }

        internal override int OrderStream(char character)
        {
            if (character < 256 && characters[character] == character)
            {
                return character;
            }
            return Array.IndexOf(characters, character);
        }

        internal override char[] FreeSelection(int code)
        {
            return new char[] { characters[code & 0xFF] };
        }

        /// <summary>
        /// Encodes text; characters without a code become a space.
        /// </summary>
        internal override byte[] EditProcess(string text)
        {
            if (text == null)
            {
                return null;
            }
            byte[] bytes = new byte[text.Length];
            EditProcess(text, bytes, 0);
            return bytes;
        }

        internal override int EditProcess(string text, byte[] buffer, int offset)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }
            int count = Math.Min(text.Length, buffer.Length - offset);
            for (int i = 0; i < count; i++)
            {
                int code = OrderStream(text[i]);
                buffer[offset + i] = code >= 0 ? (byte)code : (byte)' ';
            }
            return count;
        }

        internal override string ProcessSymbol(byte[] bytes, int offset, int count)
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

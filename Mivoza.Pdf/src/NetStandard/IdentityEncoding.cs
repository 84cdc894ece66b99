/*
 * Writes each UTF-16 code unit as two big-endian bytes and maps a glyph code back to one
 * character. The two shared instances differ only in the vertical flag.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// For internal use only.
    /// </summary>
    internal class IdentityEncoding : EmptyEncoding
    {
        /// <summary>
        /// byteOrder is stored as the vertical flag: false for IdentityH and true for IdentityV.
        /// </summary>
        internal IdentityEncoding(bool byteOrder) : base()
        {
            this.isVertical = byteOrder;
        }

        #region Internal and private fields and properties

        private static IdentityEncoding identityH = new IdentityEncoding(false);
        internal static IdentityEncoding IdentityH { get { return identityH; } }
        private static IdentityEncoding identityV = new IdentityEncoding(true);
        internal static IdentityEncoding IdentityV { get { return identityV; } }
        #endregion

        #region Overridden members

        /// <summary>
        /// There is no character-to-code lookup; every character yields -1.
        /// </summary>
        internal override int GetCode(char c)
        {
            return -1;
        }

        internal override char[] GetCharacters(int glyphCode)
        {
            return new char[] { (char)glyphCode };
        }

        /// <summary>
        /// Returns null for null text; otherwise returns a new buffer of two bytes per character.
        /// </summary>
        internal override byte[] Encode(string text)
        {
            byte[] buffer = null;
            if (text != null)
            {
                buffer = new byte[text.Length * 2];
                Encode(text, buffer, 0);
            }
            return buffer;
        }

        /// <summary>
        /// The buffer must hold offset + 2 * text.Length bytes. For example, 'A' (0x41) is written
        /// as 0x00, 0x41. Returns the number of bytes written.
        /// </summary>
        internal override int Encode(string text, byte[] buffer, int offset)
        {
            int bytesLength = 0;
            if (text != null)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    int value = (int)text[i];
                    buffer[offset + i * 2] = (byte)((value >> 8) & 0xFF);
                    buffer[offset + i * 2 + 1] = (byte)(value & 0xFF);
                }
                bytesLength = text.Length * 2;
            }
            return bytesLength;
        }

        /// <summary>
        /// Returns null for any input.
        /// </summary>
        internal override string Decode(byte[] bytes, int index, int count)
        {
            return default(string);
        }
        #endregion
    }
}

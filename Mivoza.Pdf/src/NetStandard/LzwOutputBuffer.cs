/*
 * Buffers bytes for an LZW coder in a 64 KiB array. Flush writes the first length bytes to the
 * wrapped stream, then zeroes length and position; it does nothing when length is 0 and always
 * returns true.
 */
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    internal class LzwOutputBuffer
    {
        internal byte[] buffer;
        internal int capacity;
        internal int position;
        internal int length;
        private Stream stream;

        internal LzwOutputBuffer(Stream stream)
        {
            this.stream = stream;
            capacity = 65536;
            buffer = new byte[capacity];
            position = 0;
            length = 0;
        }

        internal bool Flush()
        {
            if (length > 0)
            {
                stream.Write(buffer, 0, length);
                length = 0;
                position = 0;
            }

            return true;
        }
    }
}

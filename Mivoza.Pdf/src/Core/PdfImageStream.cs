using System;

namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// Decoded image samples of fixed size (stride bytes per row, height rows) held in strips;
    /// the library keeps the whole image in the first strip. Writes overwrite bytes in place and
    /// never grow the data.
    /// </summary>
    public class PdfImageStream : PdfStream
    {
        private byte[][] strips;
        private long length;
        private long position;

        /// <summary>
        /// Initializes a new instance holding stride * height zero bytes.
        /// </summary>
        public PdfImageStream(int stride, int height)
        {
            SetStrips(stride, height, new byte[][] { new byte[(long)stride * height] });
        }

        /// <summary>
        /// The sample data.
        /// </summary>
        internal byte[][] Strips
        {
            get
            {
                return strips;
            }
        }

        /// <summary>
        /// Replaces the sample data; the position goes back to the start.
        /// </summary>
        internal void SetStrips(int stride, int height, byte[][] strips)
        {
            this.strips = strips;
            length = 0;
            for (int i = 0; i < strips.Length; i++)
            {
                length += strips[i].Length;
            }
            position = 0;
        }

        public override long Length
        {
            get
            {
                return length;
            }
        }

        public override long Position
        {
            get
            {
                return position;
            }
            set
            {
                position = Math.Max(0, Math.Min(value, length));
            }
        }

        public override int Peek()
        {
            if (position >= length)
            {
                return -1;
            }
            int strip;
            int offset;
            Locate(position, out strip, out offset);
            return strips[strip][offset];
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = 0;
            while (read < count && position < length)
            {
                int strip;
                int stripOffset;
                Locate(position, out strip, out stripOffset);
                int chunk = Math.Min(strips[strip].Length - stripOffset, count - read);
                Buffer.BlockCopy(strips[strip], stripOffset, buffer, offset + read, chunk);
                read += chunk;
                position += chunk;
            }
            return read;
        }

        /// <summary>
        /// Overwrites bytes from the current position; bytes beyond the end are dropped.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            while (count > 0 && position < length)
            {
                int strip;
                int stripOffset;
                Locate(position, out strip, out stripOffset);
                int chunk = Math.Min(strips[strip].Length - stripOffset, count);
                Buffer.BlockCopy(buffer, offset, strips[strip], stripOffset, chunk);
                offset += chunk;
                count -= chunk;
                position += chunk;
            }
        }

        public override void WriteByte(byte value)
        {
            if (position < length)
            {
                int strip;
                int offset;
                Locate(position, out strip, out offset);
                strips[strip][offset] = value;
                position++;
            }
        }

        /// <summary>
        /// The size is fixed by the image; only shortening to the current length is accepted.
        /// </summary>
        public override void SetLength(long value)
        {
            if (value != length)
            {
                throw new NotSupportedException("The size of image data is fixed.");
            }
        }

        public override PdfStream Clone()
        {
            byte[][] copy = new byte[strips.Length][];
            for (int i = 0; i < strips.Length; i++)
            {
                copy[i] = (byte[])strips[i].Clone();
            }
            PdfImageStream clone = new PdfImageStream(0, 0);
            clone.SetStrips(0, 0, copy);
            clone.position = position;
            return clone;
        }

        private void Locate(long index, out int strip, out int offset)
        {
            strip = 0;
            while (index >= strips[strip].Length)
            {
                index -= strips[strip].Length;
                strip++;
            }
            offset = (int)index;
        }
    }
}

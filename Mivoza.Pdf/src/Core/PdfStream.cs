using System;
using System.IO;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// Base class of the library's streams (stream object data, image data, rendering output).
    /// </summary>
    public abstract class PdfStream : Stream
    {
        /// <summary>
        /// Returns the byte at the current position without moving it, or -1 at the end.
        /// </summary>
        public abstract int Peek();

        public override bool CanRead
        {
            get
            {
                return true;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return true;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }

        public override void Flush()
        {
        }

        /// <summary>
        /// Reads the byte at the current position (see Peek) and moves past it; -1 at the end.
        /// </summary>
        public override int ReadByte()
        {
            int value = Peek();
            if (value != -1)
            {
                Position++;
            }
            return value;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Begin:
                    Position = offset;
                    break;
                case SeekOrigin.Current:
                    Position += offset;
                    break;
                case SeekOrigin.End:
                    Position = Length + offset;
                    break;
            }
            return Position;
        }

        /// <summary>
        /// Returns an independent copy of the data, positioned at the current position.
        /// </summary>
        public virtual PdfStream Clone()
        {
            long position = Position;
            PdfBlockStream copy = new PdfBlockStream();
            Position = 0;
            CopyTo(copy);
            Position = position;
            copy.Position = position;
            return copy;
        }

        /// <summary>
        /// Writes the whole content, from the first byte, to stream; the position is kept.
        /// </summary>
        public virtual void WriteTo(Stream stream)
        {
            long position = Position;
            Position = 0;
            CopyTo(stream);
            Position = position;
        }

        /// <summary>
        /// Returns the content encrypted for the given object (the stored data is left as is).
        /// </summary>
        internal PdfStream Encrypt(PdfSecurityHandler securityHandler, int objectNumber, int generationNumber)
        {
            long position = Position;
            Position = 0;
            PdfBlockStream encrypted = new PdfBlockStream();
            securityHandler.EncryptStream(this, encrypted, objectNumber, generationNumber);
            Position = position;
            encrypted.Position = 0;
            return encrypted;
        }

        /// <summary>
        /// Writes text (content-stream syntax) at the current position.
        /// </summary>
        internal void WriteText(string text)
        {
            PdfTokenWriter.WriteText(this, text);
        }

        /// <summary>
        /// Writes numbers, each followed by a space.
        /// </summary>
        internal void WriteNumbers(params double[] values)
        {
            PdfTokenWriter.WriteNumbers(this, values);
        }

        /// <summary>
        /// Writes a colour operator for count components (see PdfTokenWriter.WriteColor).
        /// </summary>
        internal void WriteColor(double[] components, int offset, int count, bool stroke)
        {
            PdfTokenWriter.WriteColor(this, components, offset, count, stroke);
        }
    }
}

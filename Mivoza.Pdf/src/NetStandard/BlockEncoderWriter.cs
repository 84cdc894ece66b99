/*
 * Deflate-compresses the data written to it into a destination stream through a FlateCodecWriter
 * at default level, taking either byte ranges or the whole of another stream. Finish, called after
 * the last write, completes the compressed data, releases the encoder and rewinds the destination
 * to position 0 for reading.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class BlockEncoderWriter
    {
        private System.IO.Stream stream;
        private FlateCodecWriter encoder;
        private byte[] buffer = new byte[16384];

        internal BlockEncoderWriter(System.IO.Stream stream)
        {
            this.stream = stream;
            encoder = new FlateCodecWriter(stream, FlateCodecMode.Compress, FlateCompressionLevel.Default);
        }

        internal void Write(System.IO.Stream source)
        {
            // Copies in 16 KB chunks, from the source's current position, until Read returns 0.
            int count = source.Read(buffer, 0, buffer.Length);

            while (count > 0)
            {
                encoder.Write(buffer, 0, count);
                count = source.Read(buffer, 0, buffer.Length);
            }
        }

        internal void Write(byte[] data, int offset, int count)
        {
            this.encoder.Write(data, offset, count);
        }

        internal void Finish()
        {
            encoder.Finish();
            encoder.Release();
            stream.Position = 0;
        }
    }
}

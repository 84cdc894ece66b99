using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Writes data through a Flate codec into a stream: compressed data when the mode is
    /// FlateCodecMode.address, decompressed data when it is FlateCodecMode.previousAddress.
    /// </summary>
    internal class FlateCodecWriter
    {
        private BufferedStreamCodec codec;

        internal FlateCodecWriter(Stream stream, FlateCodecMode mode, FlateCompressionLevel level)
        {
            codec = new BufferedStreamCodec(stream, mode, level);
        }

        /// <summary>
        /// Passes data through the codec.
        /// </summary>
        internal int Write(byte[] buffer, int offset, int count)
        {
            return codec.Write(buffer, offset, count);
        }

        /// <summary>
        /// Ends the data and writes what the codec still holds.
        /// </summary>
        internal void Finish()
        {
            codec.FlushInternal();
        }

        /// <summary>
        /// Releases the codec.
        /// </summary>
        internal void Release()
        {
            codec.ReleaseAll();
        }
    }
}

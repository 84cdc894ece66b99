using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Imaging.Gif
{
    /// <summary>
    /// Reads the frames of a GIF file: the global palette, the transparent colour of each frame
    /// (graphic control extension) and each image; the frames decode their own pixel data.
    /// </summary>
    internal class GifDecoder
    {
        private readonly List<GifFrame> frames = new List<GifFrame>();

        internal GifDecoder()
        {
        }

        /// <summary>
        /// The frames of the file.
        /// </summary>
        internal List<GifFrame> Frames
        {
            get { return frames; }
        }

        /// <summary>
        /// True when the stream starts with a GIF signature (the position is moved).
        /// </summary>
        internal static bool IsGifImage(Stream stream)
        {
            byte[] header = new byte[6];
            if (stream.Read(header, 0, 6) != 6)
            {
                return false;
            }
            return header[0] == 'G' && header[1] == 'I' && header[2] == 'F' && header[3] == '8'
                && (header[4] == '7' || header[4] == '9') && header[5] == 'a';
        }

        internal void Decode(Stream stream)
        {
            if (!IsGifImage(stream))
            {
                throw new GifDecodeException("Invalid GIF image, the signature is missing.");
            }
            LittleEndianFieldReader reader = new LittleEndianFieldReader(stream);
            reader.ReadUInt16(); // logical screen width
            reader.ReadUInt16(); // logical screen height
            int flags = reader.ReadByte();
            int backgroundIndex = reader.ReadByte();
            reader.ReadByte(); // pixel aspect ratio
            byte[] globalPalette = null;
            if ((flags & 0x80) != 0)
            {
                globalPalette = reader.ReadBytes(3 * (1 << ((flags & 7) + 1)));
            }

            int transparentIndex = -1;
            while (true)
            {
                int block = stream.ReadByte();
                if (block == -1 || block == 0x3B)
                {
                    break;
                }
                if (block == 0x21)
                {
                    int label = stream.ReadByte();
                    if (label == 0xF9)
                    {
                        // Graphic control extension: the transparency applies to the next image.
                        int size = stream.ReadByte();
                        byte[] data = reader.ReadBytes(size);
                        if (size >= 4 && (data[0] & 1) != 0)
                        {
                            transparentIndex = data[3];
                        }
                    }
                    SkipSubBlocks(stream);
                }
                else if (block == 0x2C)
                {
                    GifFrame frame = new GifFrame(backgroundIndex, transparentIndex, globalPalette);
                    if (!frame.Read(stream))
                    {
                        throw new GifDecodeException("Invalid GIF image, a frame cannot be read.");
                    }
                    frames.Add(frame);
                    transparentIndex = -1;
                }
                else
                {
                    throw new GifDecodeException("Invalid GIF image, unknown block type.");
                }
            }
            if (frames.Count == 0)
            {
                throw new GifDecodeException("Invalid GIF image, it holds no frame.");
            }
        }

        private static void SkipSubBlocks(Stream stream)
        {
            for (int size = stream.ReadByte(); size > 0; size = stream.ReadByte())
            {
                stream.Seek(size, SeekOrigin.Current);
            }
        }
    }
}

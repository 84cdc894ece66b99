using System;
using System.IO;
using System.Threading;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// The state of one JBIG2 decode: the global segments it refers to and the embedded stream
    /// data fed to it. The decoding is handed on to Sdcb.SimdCodecs.Jbig2.
    /// </summary>
    internal class Jbig2DecodeContext
    {
        internal Jbig2DecodeContext(Jbig2DecodeContext globals)
        {
            Globals = globals;
            Data = new MemoryStream();
        }

        internal Jbig2DecodeContext Globals { get; private set; }

        internal MemoryStream Data { get; private set; }

        internal Jbig2Page Page { get; set; }
    }

    /// <summary>
    /// A decoded JBIG2 page: rows of packed pixels, each row starting on a byte, 1 for black.
    /// </summary>
    internal class Jbig2Page
    {
        internal byte[] Bits;

        internal int Width { get; set; }

        internal int Height { get; set; }
    }

    /// <summary>
    /// Creates JBIG2 decoding contexts and feeds them data.
    /// </summary>
    internal static class Jbig2ContextFactory
    {
        /// <summary>
        /// A new context for embedded streams, using the global segments of another one (or none).
        /// </summary>
        internal static Jbig2DecodeContext CreateContext(Jbig2ContextOptions options, Jbig2DecodeContext globals)
        {
            return new Jbig2DecodeContext(globals);
        }

        /// <summary>
        /// Appends data to the context; returns 0.
        /// </summary>
        internal static int AddData(Jbig2DecodeContext context, byte[] data)
        {
            context.Data.Write(data, 0, data.Length);
            return 0;
        }
    }

    /// <summary>
    /// Finishes JBIG2 decodes and hands out their pages.
    /// </summary>
    internal static class Jbig2PageDecoder
    {
        /// <summary>
        /// Decodes the page of the context; returns 0, or -1 when it holds no page information.
        /// </summary>
        internal static int DecodePage(Jbig2DecodeContext context)
        {
            byte[] data = context.Data.ToArray();
            byte[] globals = context.Globals != null ? context.Globals.Data.ToArray() : new byte[0];
            int width;
            int height;
            if (!ReadPageSize(data, out width, out height))
            {
                return -1;
            }
            Sdcb.SimdCodecs.Jbig2.Jbig2Image image = Sdcb.SimdCodecs.Jbig2.Jbig2Decoder.Decode(data, globals, width, height, CancellationToken.None);
            int rowBytes = (image.Width + 7) / 8;
            byte[] packed = new byte[rowBytes * image.Height];
            ReadOnlySpan<byte> bits = image.Bits;
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    if (bits[y * image.Width + x] != 0)
                    {
                        packed[y * rowBytes + (x >> 3)] |= (byte)(0x80 >> (x & 7));
                    }
                }
            }
            context.Page = new Jbig2Page { Bits = packed, Width = image.Width, Height = image.Height };
            return 0;
        }

        /// <summary>
        /// The decoded page of the context (an empty one when nothing was decoded).
        /// </summary>
        internal static Jbig2Page GetPage(Jbig2DecodeContext context)
        {
            return context.Page ?? new Jbig2Page { Bits = new byte[0] };
        }

        /// <summary>
        /// Reads the page size from the page information segment of an embedded stream (the
        /// height of a striped page from its end-of-stripe segments).
        /// </summary>
        private static bool ReadPageSize(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            long stripedHeight = 0;
            bool found = false;
            int p = 0;
            while (p + 11 <= data.Length)
            {
                uint number = ReadUInt(data, p);
                p += 4;
                int flags = data[p++];
                int type = flags & 0x3F;
                int referred = data[p] >> 5;
                if (referred == 7)
                {
                    referred = (int)(ReadUInt(data, p) & 0x1FFFFFFF);
                    p += 4 + (referred + 8) / 8;
                }
                else
                {
                    p++;
                }
                p += referred * (number <= 256 ? 1 : number <= 65536 ? 2 : 4);
                p += (flags & 0x40) != 0 ? 4 : 1;
                if (p + 4 > data.Length)
                {
                    break;
                }
                uint length = ReadUInt(data, p);
                p += 4;
                if (type == 48 && p + 8 <= data.Length)
                {
                    width = (int)ReadUInt(data, p);
                    uint pageHeight = ReadUInt(data, p + 4);
                    height = pageHeight == 0xFFFFFFFF ? 0 : (int)pageHeight;
                    found = true;
                }
                else if (type == 50 && p + 4 <= data.Length)
                {
                    stripedHeight = Math.Max(stripedHeight, ReadUInt(data, p) + 1L);
                }
                if (length == 0xFFFFFFFF)
                {
                    break;
                }
                p += (int)length;
            }
            if (found && height == 0)
            {
                height = (int)stripedHeight;
            }
            return found && width > 0 && height > 0;
        }

        private static uint ReadUInt(byte[] data, int p)
        {
            return (uint)((data[p] << 24) | (data[p + 1] << 16) | (data[p + 2] << 8) | data[p + 3]);
        }
    }
}

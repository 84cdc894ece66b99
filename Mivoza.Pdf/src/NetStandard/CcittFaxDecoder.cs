using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging.Tiff;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Decodes CCITT fax data as described by CCITTFaxDecode parameters (K, Columns, Rows,
    /// BlackIs1), through the fax decoder of the TIFF reader.
    /// </summary>
    internal class CcittFaxDecoder
    {
        private readonly int k;
        private readonly int columns;
        private readonly int rows;
        private readonly bool blackIs1;

        internal CcittFaxDecoder(PdfCosDictionary parameters)
        {
            k = parameters != null ? parameters.GetInt("/K", 0) : 0;
            columns = parameters != null ? parameters.GetInt("/Columns", 1728) : 1728;
            rows = parameters != null ? parameters.GetInt("/Rows", 0) : 0;
            blackIs1 = parameters != null && parameters.GetKeyValueAsBool("/BlackIs1", false);
        }

        /// <summary>
        /// Decodes the coded data into rows of packed pixels.
        /// </summary>
        internal void Decode(Stream input, PdfStream output)
        {
            MemoryStream data = new MemoryStream();
            input.CopyTo(data);
            TiffCompression compression = k < 0 ? TiffCompression.Group4Fax : TiffCompression.Group3Fax;
            int height = rows > 0 ? rows : int.MaxValue / 2;
            List<byte[]> strips = new List<byte[]>();
            strips.Add(data.ToArray());
            TiffFaxDecoder decoder = new TiffFaxDecoder(compression, columns, height, height, strips, 1);
            PdfBlockStream decoded;
            try
            {
                decoded = decoder.Decode();
            }
            catch (TiffDecodeException)
            {
                if (rows > 0)
                {
                    throw;
                }
                // Without /Rows the rows run until the data ends.
                decoded = new PdfBlockStream();
            }
            byte[] bytes = decoded.ToArray();
            // The fax decoder sets black pixels to 1; with BlackIs1 false, black is 0.
            if (!blackIs1)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    bytes[i] = (byte)~bytes[i];
                }
            }
            output.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Prepares the decoder for the next block of data.
        /// </summary>
        internal void Reset()
        {
        }
    }
}

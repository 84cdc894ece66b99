/*
 * Decodes JBIG2 image data for a PDF stream. An optional JBIG2Globals stream from the decode
 * parameters is loaded into one context in the constructor. Each Decode call builds a fresh page
 * context on top of that context, decodes one page and writes the page bitmap bytes to the output.
 * Every byte is inverted before it is written.
 */
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Decoder for jbig2 format used in pdf.
    /// </summary>
    internal class Jbig2Decoder
    {
        private Jbig2DecodeContext _globals;

        internal Jbig2Decoder(PdfCosDictionary decodeParms)
        {
            _globals = null;

            if (decodeParms != null)
            {
                if (decodeParms[PdfNames.JBIG2Globals] is PdfCosStream globals)
                {
                    byte[] jbig2Globals = (globals.DecodedStream as PdfBlockStream).ToArray();
                    _globals = Jbig2ContextFactory.CreateContext(Jbig2ContextOptions.address, null);
                    Jbig2ContextFactory.AddData(_globals, jbig2Globals);
                }
            }
        }

        internal PdfBlockStream Decode(Stream stream)
        {
            PdfBlockStream blockStream = new PdfBlockStream();
            this.Decode(stream, blockStream);
            return blockStream;
        }

        internal void Decode(Stream input, PdfStream output)
        {
            byte[] inputBytes = new byte[input.Length];
            int c = input.Read(inputBytes, 0, inputBytes.Length);
            Jbig2DecodeContext _jbig2Encoder = Jbig2ContextFactory.CreateContext(Jbig2ContextOptions.address, _globals);
            int err = Jbig2ContextFactory.AddData(_jbig2Encoder, inputBytes);

            err = Jbig2PageDecoder.DecodePage(_jbig2Encoder);
            Jbig2Page image = Jbig2PageDecoder.GetPage(_jbig2Encoder);

            // XOR with 0xff flips every bit of the page bitmap before it is written.
            for (int i = 0; i < image.Bits.Length; i++)
            {
                image.Bits[i] = (byte)(image.Bits[i] ^ 0xff);
            }

            output.Write(image.Bits, 0, image.Bits.Length);
            // The output is rewound so the caller can read it from the start.
            output.Position = 0;
        }
    }
}

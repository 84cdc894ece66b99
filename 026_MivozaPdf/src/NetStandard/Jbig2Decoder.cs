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
        private SolutionScope _jbig2Decoder;

        internal Jbig2Decoder(PdfCosDictionary decodeParms)
        {
            _jbig2Decoder = null;

            if (decodeParms != null)
            {
                // The globals stream is decoded once here and passed as context to every page
                // decode.
                if (decodeParms[PdfNames.JBIG2Globals] is PdfCosStream globals)
                {
                    byte[] jbig2Globals = (globals.DecodedStream as PdfBlockStream).ToArray();
                    _jbig2Decoder = ClientType.AllocateNode(NodeCollection.address, null);
                    ClientType.CloseBitmap(_jbig2Decoder, jbig2Globals);
                }
            }
        }

        internal PdfBlockStream Decode(Stream stream)
        {
            PdfBlockStream blockStream = new PdfBlockStream();
            this.Decode(stream, blockStream);
            // Decode has already rewound the stream.
            return blockStream;
        }

        internal void Decode(Stream input, PdfStream output)
        {
            // The whole input is read in one call sized from input.Length, so the stream must
            // report its length.
            byte[] inputBytes = new byte[input.Length];
            int c = input.Read(inputBytes, 0, inputBytes.Length);
            SolutionScope _jbig2Encoder = ClientType.AllocateNode(NodeCollection.address, _jbig2Decoder);
            int err = ClientType.CloseBitmap(_jbig2Encoder, inputBytes);

            err = CommandInfo.FreeSelection(_jbig2Encoder);
            DeviceProvider image = CommandInfo.BuildNetwork(_jbig2Encoder);

            // Every byte is inverted before output, for example 0x00 becomes 0xFF.
            for (int i = 0; i < image.containerSet.Length; i++)
            {
                image.containerSet[i] = (byte)(image.containerSet[i] ^ 0xff);
            }

            output.Write(image.containerSet, 0, image.containerSet.Length);
            // Rewinds the output so the caller reads from the start.
            output.Position = 0;
        }
    }
}

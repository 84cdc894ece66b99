/*
 * Splits a PFB-format Type 1 font into its three segments and copies their bodies into one
 * PdfBlockStream, leaving out the six-byte segment headers. Each segment length is reported
 * through segmentsLengths, in order. The stream must support Length and be positioned at the first
 * header.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Represents the Type1 PFA or PFB source class
    /// </summary>
    internal class PfbFontReader
    {
        public PfbFontReader()
        {

        }

        internal static PdfBlockStream ReadSegments(Stream type1Font, out int[] segmentsLengths)
        {
            int fontStreamLength = (int)type1Font.Length;
            long remainingLength = fontStreamLength;

            int currentSegmentLength = 0;
            int index = 0;

            PdfBlockStream fictStream = new PdfBlockStream();

            segmentsLengths = new int[3];
            // Expected type byte for each segment: 1, then 2, then 1 again.
            byte[] sets = new byte[] { 0x01, 0x02, 0x01 };
            for (int segInd = 0; segInd < 3; segInd++)
            {
                if (type1Font.ReadByte() != 0x80)
                {
                    throw new Exception("Section " + segInd.ToString() + " identifier is invalid in PDF stream");
                }

                if (type1Font.ReadByte() != sets[segInd])
                {
                    throw new Exception("Section " + segInd.ToString() + " type is invalid in PFB stream");
                }

                // The length is four bytes, least significant first; 0x10 0x27 0x00 0x00 gives
                // 10000.
                currentSegmentLength = type1Font.ReadByte();
                currentSegmentLength += type1Font.ReadByte() << 8;
                currentSegmentLength += type1Font.ReadByte() << 16;
                currentSegmentLength += type1Font.ReadByte() << 24;

                remainingLength -= 6;

                segmentsLengths[segInd] = currentSegmentLength;

                index = currentSegmentLength;

                if (segInd == 2)
                {
                    // The last segment's body is taken as all bytes after the three headers and
                    // the first two bodies, not the header's value. For a 10000-byte file with
                    // lengths 2000 and 7000 it is 982, while segmentsLengths[2] keeps the header
                    // value.
                    index = fontStreamLength - 18 - segmentsLengths[0] - segmentsLengths[1];
                }

                // Rejects a length that would run past the bytes still unread.
                if (index < 0 || index > remainingLength)
                {
                    throw new Exception("Section " + segInd.ToString() + " length is invalid in PFB stream");
                }

                remainingLength -= index;

                byte[] segData = new byte[index];

                int bytesRead = type1Font.Read(segData, 0, index);

                fictStream.Write(segData, 0, index);
            }

            return fictStream;
        }
    }
}

/*
 * Holds the values of a PFM font header as public fields, with no parsing, validation or behaviour
 * of its own. Every field stays at its default of zero or null until it is assigned from outside.
 */
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.NetStandard
{
    internal class PfmHeader
    {
        internal ushort dfVersion;
        internal ulong dfSize;
        /// <summary>
        /// Null until assigned; the class fixes no length for this array.
        /// </summary>
        internal byte[] dfCopyright;
        internal ushort dfType;
        internal ushort dfPoints;
        internal ushort dfVertRes;
        internal ushort dfHorizRes;
        internal ushort dfAscent;
        internal ushort dfInternalLeading;
        internal ushort dfExternalLeading;
        internal byte dfItalic;
        internal byte dfUnderline;
        internal byte dfStrikeOut;
        internal ushort dfWeight;
        internal byte dfCharSet;
        internal ushort dfPixWidth;
        internal ushort dfPixHeight;
        internal byte dfPitchAndFamily;
        internal ushort dfAvgWidth;
        internal ushort dfMaxWidth;
        internal byte dfFirstChar;
        internal byte dfLastChar;
        internal byte dfDefaultChar;
        internal byte dfBreakChar;
        internal ushort dfWidthBytes;
        /// <summary>
        /// Like dfSize, these offset and pointer fields are declared ulong, while most counts and
        /// sizes above them are ushort or byte.
        /// </summary>
        internal ulong dfDevice;
        internal ulong dfFace;
        internal ulong dfBitsPointer;
        internal ulong dfBitsOffset;
        internal ushort dfSizeFields;
        internal ulong dfExtMetricsOffset;
        internal ulong dfExtentTable;
        internal ulong dfOriginTable;
        internal ulong dfPairKernTable;
        internal ulong dfTrackKernTable;
        internal ulong dfDriverInfo;

        public PfmHeader()
        {

        }
    }
}

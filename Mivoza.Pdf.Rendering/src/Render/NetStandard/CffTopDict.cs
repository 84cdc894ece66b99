using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// A CFF Top DICT or Font DICT: the string IDs of version, notice, copyright, full name,
    /// family name and weight; fixed pitch, italic angle, underline position and thickness, paint
    /// type, charstring type, font matrix (currentName, lastKeywords once set), stroke width,
    /// synthetic base, PostScript, the CID entries (registry, ordering, supplement, version,
    /// revision, type, count, FDArray, FDSelect, font name), unique ID, font box (rootContainer),
    /// the offsets of charset, encoding, CharStrings and Private (with its size), and the units
    /// per em derived from the matrix (captionAvailable).
    /// </summary>
    internal class CffTopDict
    {
        internal uint Version;
        internal uint Notice;
        internal uint Copyright;
        internal uint FullName;
        internal uint FamilyName;
        internal uint Weight;
        internal bool IsFixedPitch;
        internal double ItalicAngle;
        internal double UnderlinePosition = -100;
        internal double UnderlineThickness = 50;
        internal int PaintType;
        internal int CharstringType = 2;
        internal PdfMatrix FontMatrix;
        internal bool HasFontMatrix;
        internal double StrokeWidth;
        internal int SyntheticBase;
        internal uint PostScript;
        internal int Supplement;
        internal uint Ordering;
        internal uint Registry = 65535;
        internal int CidFontVersion;
        internal int CidFontRevision;
        internal int CidFontType;
        internal uint CidCount = 8720;
        internal uint FdArrayOffset;
        internal uint FdSelectOffset;
        internal uint FontName;
        internal uint UniqueId;
        internal double[] FontBBox = new double[4];
        internal uint CharsetOffset;
        internal uint EncodingOffset;
        internal uint CharStringsOffset;
        internal uint PrivateOffset;
        internal uint PrivateSize;
        internal uint UnitsPerEm = 1000;
    }
}

using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Imaging.Tiff
{
    /// <summary>
    /// The TIFF tags the encoder writes, and the compression tag as the key of a decoded image's
    /// tag list.
    /// </summary>
    internal static class TiffTags
    {
        internal const short ImageWidth = 256;
        internal const short ImageLength = 257;
        internal const short BitsPerSample = 258;
        internal const short Compression = 259;
        internal const short PhotometricInterpretation = 262;
        internal const short StripOffsets = 273;
        internal const short SamplesPerPixel = 277;
        internal const short RowsPerStrip = 278;
        internal const short StripByteCounts = 279;
        internal const short XResolution = 282;
        internal const short YResolution = 283;
        internal const short ResolutionUnit = 296;
        internal const short ColorMap = 320;
        internal const short ExtraSamples = 338;

        /// <summary>
        /// The Compression tag (259) in the decoder's tag list.
        /// </summary>
        internal const TiffTag TIFFTAG_COMPRESSION = (TiffTag)Compression;
    }

    /// <summary>
    /// The TIFF field types the encoder writes.
    /// </summary>
    internal static class TiffTypes
    {
        internal const short Short = 3;
        internal const short Long = 4;
        internal const short Rational = 5;
    }

    /// <summary>
    /// The values of the TIFF PhotometricInterpretation tag.
    /// </summary>
    internal static class PhotometricInterpretations
    {
        internal const short WhiteIsZero = 0;
        internal const short BlackIsZero = 1;
        internal const short Rgb = 2;
        internal const short PaletteColor = 3;
        internal const short TransparencyMask = 4;
        internal const short Cmyk = 5;
    }
}

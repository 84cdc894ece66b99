namespace Mivoza.Pdf.Rendering
{
    /// <summary>
    /// Supported page image output formats.
    /// </summary>
    public enum PdfPageImageFormat
    {
        /// <summary>
        /// TIFF.
        /// </summary>
        Tiff = 0,

        /// <summary>
        /// TIFF compressed with Flate algorithm.
        /// </summary>
        TiffZipCompressed = 1,

        /// <summary>
        /// TIFF compressed with LZW algorithm.
        /// </summary>
        TiffLzwCompressed = 2,

        /// <summary>
        /// PNG.
        /// </summary>
        Png = 3,

        /// <summary>
        /// RAW data.
        /// </summary>
        Raw = 4,

        /// <summary>
        /// BMP (Windows bitmap).
        /// </summary>
        Bitmap = 5,
    }
}

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// A source of image rows in the form an encoder writes them (e.g. a rendering surface).
    /// </summary>
    public interface IImageDataProvider
    {
        /// <summary>
        /// Copies count bytes of row y, starting at offset in the buffer.
        /// </summary>
        void ReadProcessedImageLine(int y, byte[] buffer, int offset, int count);
    }
}

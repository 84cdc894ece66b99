namespace Mivoza.Pdf.Core.Filters
{
    /// <summary>
    /// Filters that can encode stream content.
    /// </summary>
    public enum PdfFilterType
    {
        FlateDecode,
        LZWDecode
    }
}

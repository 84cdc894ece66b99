namespace Mivoza.Pdf
{
    /// <summary>
    /// Version of the PDF specification a file follows.
    /// </summary>
    public enum PdfVersion
    {
        Unknown,
        Version10,
        Version11,
        Version12,
        Version13,
        Version14,
        Version15,
        Version16,
        Version17
    }
}

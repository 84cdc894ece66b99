namespace Mivoza.Pdf
{
    /// <summary>
    /// Paper handling for printing (/Duplex).
    /// </summary>
    public enum PdfDuplexPrinting
    {
        None,
        Simplex,
        DuplexFlipShortEdge,
        DuplexFlipLongEdge
    }
}

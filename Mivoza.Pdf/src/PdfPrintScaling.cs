namespace Mivoza.Pdf
{
    /// <summary>
    /// Page scaling of the print dialog (/PrintScaling).
    /// </summary>
    public enum PdfPrintScaling
    {
        AppDefault,
        None
    }
}

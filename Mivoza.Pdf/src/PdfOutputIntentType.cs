namespace Mivoza.Pdf
{
    /// <summary>
    /// The standard an output intent is for (its /S entry).
    /// </summary>
    public enum PdfOutputIntentType
    {
        /// <summary>
        /// PDF/A (/GTS_PDFA1, used by every part of PDF/A).
        /// </summary>
        PdfA = 0,
        /// <summary>
        /// The same as <see cref="PdfA"/>, named after its PDF name.
        /// </summary>
        GtsPdfA1 = PdfA
    }
}

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// Whether the text of a single-line string cell may run outside the cell.
    /// </summary>
    public enum PdfFlowTableStringCellOverflowMode
    {
        /// <summary>
        /// The text is clipped to the cell.
        /// </summary>
        NoOverflow = 0,
        /// <summary>
        /// The text may run outside the cell.
        /// </summary>
        Overflow = 1
    }
}

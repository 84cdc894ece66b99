namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// A column of a flow table. Width is in points, or a percent of the table width when
    /// <see cref="WidthIsRelativeToTable"/> is set; 0 shares the width left over.
    /// </summary>
    public class PdfFlowTableColumn
    {
        public PdfFlowTableColumn()
        {
        }

        /// <summary>
        /// Gets or sets the column width.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Gets or sets whether <see cref="Width"/> is a percent of the table width.
        /// </summary>
        public bool WidthIsRelativeToTable { get; set; }
    }
}

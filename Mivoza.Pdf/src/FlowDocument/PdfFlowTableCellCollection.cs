using System.Collections.ObjectModel;

namespace Mivoza.Pdf.FlowDocument
{
    /// <summary>
    /// The cells of a flow table row. A cell added to the collection belongs to the row; null
    /// entries keep the places of missing cells.
    /// </summary>
    public class PdfFlowTableCellCollection : Collection<PdfFlowTableCell>
    {
        private readonly PdfFlowTableRow row;

        internal PdfFlowTableCellCollection(PdfFlowTableRow row)
        {
            this.row = row;
        }

        protected override void InsertItem(int index, PdfFlowTableCell item)
        {
            base.InsertItem(index, item);
            if (item != null)
            {
                item.Row = row;
            }
        }

        protected override void SetItem(int index, PdfFlowTableCell item)
        {
            base.SetItem(index, item);
            if (item != null)
            {
                item.Row = row;
            }
        }
    }
}

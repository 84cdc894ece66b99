using System.Collections.ObjectModel;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents <see cref="PdfFlowTableRow"/> elements collection.
	/// </summary>
	public class PdfFlowTableRowCollection : Collection<PdfFlowTableRow>
	{
		private PdfFlowTableContent m_table;

		internal PdfFlowTableRowCollection(PdfFlowTableContent table)
		{
			m_table = table;
		}

		/// <summary>
		/// Inserts an element into the <see cref="PdfFlowTableRowCollection"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which newItem should be inserted.</param>
		/// <param name="newItem">The row to insert.</param>
		protected override void InsertItem(int index, PdfFlowTableRow newItem)
		{
			// Inserting or replacing a row attaches it to this table. MinHeight can then fall back
			// to the table's minimum row height.
			newItem.Table = m_table;
			base.InsertItem(index, newItem);
		}

		/// <summary>
		/// Replaces the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to replace.</param>
		/// <param name="newItem">The new value for the element at the specified index.</param>
		protected override void SetItem(int index, PdfFlowTableRow newItem)
		{
			newItem.Table = m_table;
			base.SetItem(index, newItem);
		}

		/// <summary>
		/// Removes the element at the specified index of the <see cref="PdfFlowTableRowCollection"/>.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		protected override void RemoveItem(int index)
		{
			// A removed row is detached from the table.
			this[index].Table = null;
			base.RemoveItem(index);
		}

		/// <summary>
		/// Removes all elements from the <see cref="PdfFlowTableRowCollection"/>.
		/// </summary>
		protected override void ClearItems()
		{
			// Rows cleared here keep their Table reference, unlike rows removed one at a time.
			base.ClearItems();
		}

		/// <summary>
		/// Adds <see cref="PdfFlowTableRow"/> to the <see cref="PdfFlowTableRowCollection"/>.
		/// </summary>
		/// <returns>Created row.</returns>
		public PdfFlowTableRow Add()
		{
			PdfFlowTableRow row = new PdfFlowTableRow();
			row.Table = m_table;

			base.Add(row);

			return row;
		}

		/// <summary>
		/// Adds <see cref="PdfFlowTableRow"/> with cells to the <see cref="PdfFlowTableRowCollection"/>.
		/// </summary>
		/// <param name="cellContents">Cell contents.</param>
		/// <returns>Created row.</returns>
		public PdfFlowTableRow AddRowWithCells(params object[] cellContents)
		{
			PdfFlowTableRow row = Add();

			if (cellContents != null)
			{
				// Only content whose type matches the default cell type of the table goes through
				// CreateCell. Other content gets a plain new cell.
				bool useCachedStringCell = (m_table.DefaultCell is PdfFlowTableStringCell);
				bool useCachedImageCell = (m_table.DefaultCell is PdfFlowTableImageCell);
				bool useCachedFormXObjectCell = (m_table.DefaultCell is PdfFlowTableFormXObjectCell);

				for (int i = 0; i < cellContents.Length; i++)
				{
					if (cellContents[i] == null)
					{
						// A null entry becomes an empty string cell so the column positions are
						// kept, unlike the row constructor, which skips nulls.
						row.Cells.Add(new PdfFlowTableStringCell());
					}
					else if (cellContents[i] is Graphics.PdfImage)
					{
						if (useCachedImageCell)
						{
							row.Cells.Add(m_table.CreateCell(cellContents[i]));
						}
						else
						{
							row.Cells.Add(new PdfFlowTableImageCell(cellContents[i] as Graphics.PdfImage));
						}
					}
					else if (cellContents[i] is Graphics.PdfFormXObject)
					{
						if (useCachedFormXObjectCell)
						{
							row.Cells.Add(m_table.CreateCell(cellContents[i]));
						}
						else
						{
							row.Cells.Add(new PdfFlowTableFormXObjectCell(cellContents[i] as Graphics.PdfFormXObject));
						}
					}
					else if (cellContents[i] is PdfFlowTableCell)
					{
						// A cell passed in is added as the same instance, not a copy.
						row.Cells.Add(cellContents[i] as PdfFlowTableCell);
					}
					else if (cellContents[i] is PdfFlowContent)
					{
						// Any other flow content is wrapped in a composite cell.
						PdfFlowTableCompositeCell cell = new PdfFlowTableCompositeCell();
						cell.Content.Add(cellContents[i] as PdfFlowContent);
						row.Cells.Add(cell);
					}
					else if (useCachedStringCell)
					{
						row.Cells.Add(m_table.CreateCell(cellContents[i]));
					}
					else
					{
						row.Cells.Add(new PdfFlowTableStringCell(cellContents[i].ToString()));
					}
				}
			}

			return row;
		}
	}
}

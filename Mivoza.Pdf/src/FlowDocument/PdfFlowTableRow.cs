using System;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents flow table row.
	/// </summary>
	public class PdfFlowTableRow
	{
		protected LogicalStructure.PdfStructureElement structureElement;

		private PdfFlowTableContent m_table;
		private PdfFlowTableCellCollection m_cells;
		private Graphics.PdfBrush m_background;
		private double m_minHeight;
		private bool m_enableRowSplit;

		/// <summary>
		/// Initializes a new instance of <see cref="PdfFlowTableRow"/> class.
		/// </summary>
		public PdfFlowTableRow()
		{
			m_cells = new PdfFlowTableCellCollection(this);
			m_enableRowSplit = true;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="PdfFlowTableRow"/> class.
		/// </summary>
		public PdfFlowTableRow(params object[] cellContents)
			: this()
		{
			// A null array adds no cells. Null entries are skipped, so later contents move left
			// and the column order changes. Each remaining value becomes a string cell through
			// ToString.
			if (cellContents != null)
			{
				for (int i = 0; i < cellContents.Length; i++)
				{
					if (cellContents[i] != null)
					{
						m_cells.Add(new PdfFlowTableStringCell(cellContents[i].ToString()));
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets row structure element.
		/// </summary>
		public LogicalStructure.PdfStructureElement StructureElement
		{
			get
			{
				return structureElement;
			}
			set
			{
				structureElement = value;
			}
		}

		/// <summary>
		/// Every cell is checked, and a null cell counts as not holding an image.
		/// </summary>
		internal bool ContainsImageCells
		{
			get
			{
				bool imageCellExists = false;
				for (int i = 0; i < m_cells.Count; i++)
				{
					if (m_cells[i] != null)
					{
						imageCellExists = imageCellExists || m_cells[i].IsImageCell;
					}
				}
				return imageCellExists;
			}
		}

		/// <summary>
		/// Gets table that contains the row.
		/// </summary>
		public PdfFlowTableContent Table
		{
			get
			{
				return m_table;
			}
			internal set
			{
				m_table = value;
			}
		}

		/// <summary>
		/// Gets cell collection.
		/// </summary>
		public PdfFlowTableCellCollection Cells
		{
			get
			{
				return m_cells;
			}
		}

		/// <summary>
		/// Gets or sets row background.
		/// </summary>
		public Graphics.PdfBrush Background
		{
			get
			{
				return m_background;
			}
			set
			{
				m_background = value;
			}
		}

		/// <summary>
		/// Gets or sets row minimal height.
		/// </summary>
		public double MinHeight
		{
			get
			{
				// A value of 0 means unset and falls back to the minimum row height of the table.
				// With no table, the result is 0.
				if (m_minHeight > 0)
				{
					return m_minHeight;
				}
				else if (m_table != null)
				{
					return m_table.MinRowHeight;
				}
				return m_minHeight;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("MinHeight");
				}

				m_minHeight = value;
			}
		}

		/// <summary>
		/// Enables or disables row split.
		/// </summary>
		public bool EnableRowSplit
		{
			get
			{
				return m_enableRowSplit;
			}
			set
			{
				m_enableRowSplit = value;
			}
		}

		internal virtual PdfFlowTableRow ComputeRowData()
		{
			PdfFlowTableRow clonedRow = new PdfFlowTableRow();

			clonedRow.EnableRowSplit = m_enableRowSplit;
			// The raw field is copied rather than the property, so an unset height keeps
			// inheriting from whichever table owns the clone.
			clonedRow.MinHeight = m_minHeight;
			clonedRow.Background = m_background;

			for (int i = 0; i < m_cells.Count; i++)
			{
				if (m_cells[i] != null)
				{
					clonedRow.Cells.Add(m_cells[i].Clone());
				}
				else
				{
					// A null cell stays null so the cells that follow keep their column positions.
					clonedRow.Cells.Add(null);
				}
			}

			return clonedRow;
		}

		/// <summary>
		/// The TR element is created once and reused. Each call appends it to the given parent
		/// again.
		/// </summary>
		internal void CreateStructTree(LogicalStructure.PdfStructureElement parentStructureElement)
		{
			if (structureElement == null)
			{
				structureElement = new LogicalStructure.PdfStructureElement("TR");
			}
			parentStructureElement.AppendChild(structureElement);
		}
	}
}

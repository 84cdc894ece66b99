/*
 * Lays out a table cell that holds one form XObject and draws it scaled to fit the cell's column
 * width. GetCellHeight drives sizing: it reads the current border pens and calls
 * ComputeFormXObjectSize, which stores the content box in m_cachedFormXObjectSize. Draw then
 * places the content from that cached box, so the cell must be measured at its width before it is
 * drawn. Split hands the content to one of two fresh copies and marks the other empty. When the
 * cell has a structure element, Draw also tags the content as a figure with a bounding box.
 */
using System;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents flow table formxobject cell.
	/// </summary>
	public class PdfFlowTableFormXObjectCell : PdfFlowTableCell
	{
		/// <summary>
		/// Content to draw; when it is null, only the background and borders are drawn.
		/// </summary>
		private Graphics.PdfFormXObject m_formXObject;
		/// <summary>
		/// Requested width and height. Zero means unset, and the missing side is derived from the
		/// content's aspect ratio.
		/// </summary>
		private double m_formXObjectWidth;
		private double m_formXObjectHeight;
		/// <summary>
		/// Size computed by ComputeFormXObjectSize and read by Draw for placement.
		/// </summary>
		private Graphics.PdfSize m_cachedFormXObjectSize;
		/// <summary>
		/// Cell width that the cached size was computed for; it starts at zero.
		/// </summary>
		private double m_cachedWidth;

		/// <summary>
		/// Initializes a new instance of <see cref="PdfFlowTableFormXObjectCell"/> class.
		/// </summary>
		public PdfFlowTableFormXObjectCell() : this((Graphics.PdfFormXObject)null)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="PdfFlowTableFormXObjectCell"/> class.
		/// </summary>
		/// <param name="content">Cell content.</param>
		public PdfFlowTableFormXObjectCell(Graphics.PdfFormXObject content)
		{
			m_formXObject = content;
			m_cachedFormXObjectSize = new Graphics.PdfSize();
		}

		/// <summary>
		/// Initializes a new instance of <see cref="PdfFlowTableFormXObjectCell"/> class.
		/// </summary>
		/// <param name="source">Source.</param>
		public PdfFlowTableFormXObjectCell(PdfFlowTableFormXObjectCell source)
		{
			// Copies the content and requested sizes but not the cached size, which a later
			// GetCellHeight call recomputes.
			m_formXObject = source.m_formXObject;
			m_formXObjectWidth = source.m_formXObjectWidth;
			m_formXObjectHeight = source.m_formXObjectHeight;

			this.Background = source.Background;
			this.InnerMargins = new PdfFlowContentMargins(source.InnerMargins);

			if (source.Borders != null)
			{
				this.Borders = new PdfFlowContentBorders(source.Borders);
				this.ContinuationBorders = source.ContinuationBorders;
			}

			this.HorizontalAlign = source.HorizontalAlign;
			this.IsDrawn = false;
			this.VerticalAlign = source.VerticalAlign;
			this.IsSplit = false;

			// The cache is fresh and m_cachedWidth is still zero, so the first nonzero width
			// passed to ComputeFormXObjectSize recomputes the size.
			m_cachedFormXObjectSize = new Graphics.PdfSize();

			this.ColSpan = source.ColSpan;
			this.RowSpan = source.RowSpan;
		}

		/// <summary>
		/// PdfFlowTableRow.ContainsImageCells counts this cell as not holding an image.
		/// </summary>
		internal override bool IsImageCell
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets or sets the cell content.
		/// </summary>
		public Graphics.PdfFormXObject Content
		{
			get
			{
				return m_formXObject;
			}
			set
			{
				m_formXObject = value;
			}
		}

		/// <summary>
		/// Gets or sets formxobject width.
		/// </summary>
		public double FormXObjectWidth
		{
			get
			{
				return m_formXObjectWidth;
			}
			set
			{
				// Negative values are rejected; zero is allowed and means the size is derived.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("FormXObjectWidth");
				}

				m_formXObjectWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets formxobject height
		/// </summary>
		public double FormXObjectHeight
		{
			get
			{
				return m_formXObjectHeight;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("FormXObjectHeight");
				}

				m_formXObjectHeight = value;
			}
		}

		/// <summary>
		/// Sets m_cachedFormXObjectSize from the width left after the inner margins and the two
		/// border half-widths. It clamps the content width to that space and derives any unset side
		/// from the content's aspect ratio.
		/// </summary>
		private void ComputeFormXObjectSize(double width, double columnLeftMargin, double columnRightMargin)
		{
			// The cache is keyed by width alone, so a change to the requested sizes or margins
			// takes effect only at a different width.
			if (width != m_cachedWidth)
			{
				m_cachedWidth = width;

				// Example: width 200, inner margins 5 and 5, and border half-widths 0.5 and 0.5
				// leave 189.
				double availableWidth = width - this.InnerMargins.Left - this.InnerMargins.Right - columnLeftMargin - columnRightMargin;

				// With both sides requested, the width is clamped to the available width while the
				// height is kept, so the aspect ratio can change.
				if (m_formXObjectWidth > 0 && m_formXObjectHeight > 0)
				{
					m_cachedFormXObjectSize = new Graphics.PdfSize((m_formXObjectWidth > availableWidth) ? availableWidth : m_formXObjectWidth, m_formXObjectHeight);
					return;
				}

				// With neither side requested and no content, the cached size stays as it was.
				if (m_formXObject != null)
				{
					double formXObjectAspectRatio = m_formXObject.Width / m_formXObject.Height;

					// Width only: for 400 by 200 content (ratio 2) and a requested width of 300,
					// the width clamps to 189 and the height becomes 94.5.
					if (m_formXObjectWidth > 0)
					{
						m_cachedFormXObjectSize = new Graphics.PdfSize((m_formXObjectWidth > availableWidth) ? availableWidth : m_formXObjectWidth, 0);
						m_cachedFormXObjectSize.Height = m_cachedFormXObjectSize.Width / formXObjectAspectRatio;
					}
					else if (m_formXObjectHeight > 0)
					{
						// Height only: height 50 at ratio 2 gives width 100, which is kept because
						// it fits in 189. A wider result shrinks to the available width, and the
						// height is recomputed from the ratio.
						m_cachedFormXObjectSize = new Graphics.PdfSize(m_formXObjectHeight * formXObjectAspectRatio, m_formXObjectHeight);
						if (m_cachedFormXObjectSize.Width > availableWidth)
						{
							m_cachedFormXObjectSize.Width = availableWidth;
							m_cachedFormXObjectSize.Height = m_cachedFormXObjectSize.Width / formXObjectAspectRatio;
							return;
						}
					}
					else
					{
						// Nothing requested: the content fills the available width, giving 189 by
						// 94.5 at ratio 2.
						m_cachedFormXObjectSize = new Graphics.PdfSize(availableWidth, availableWidth / formXObjectAspectRatio);
					}
				}
			}
		}

		internal override PdfFlowTableCell Clone()
		{
			return new PdfFlowTableFormXObjectCell(this);
		}

		/// <summary>
		/// Returns a copy with the content removed, keeping margins, borders, alignment and spans.
		/// </summary>
		internal override PdfFlowTableCell CreateEmptyClone()
		{
			PdfFlowTableFormXObjectCell clonedCell = Clone() as PdfFlowTableFormXObjectCell;
			clonedCell.m_formXObject = null;
			return clonedCell;
		}

		/// <summary>
		/// Returns the content height plus the top and bottom inner margins plus half of the top
		/// and bottom pen widths. The result is cached per width in the base fields.
		/// </summary>
		internal override double GetCellHeight(double width)
		{
			if (widthForCellHeight != width)
			{
				widthForCellHeight = width;
				cellHeight = 0;

				// The left and right half-widths narrow the space the content can take; the top
				// and bottom ones add to the height.
				Graphics.PdfPen topBorderPen = GetCurrentTopBorderPen();
				double topBorderPenHalfWidth = (topBorderPen != null) ? (topBorderPen.Width / 2d) : 0;

				Graphics.PdfPen rightBorderPen = GetCurrentRightBorderPen();
				double rightBorderPenHalfWidth = (rightBorderPen != null) ? (rightBorderPen.Width / 2d) : 0;

				Graphics.PdfPen bottomBorderPen = GetCurrentBottomBorderPen();
				double bottomBorderPenHalfWidth = (bottomBorderPen != null) ? (bottomBorderPen.Width / 2d) : 0;

				Graphics.PdfPen leftBorderPen = GetCurrentLeftBorderPen();
				double leftBorderPenHalfWidth = (leftBorderPen != null) ? (leftBorderPen.Width / 2d) : 0;

				ComputeFormXObjectSize(width, leftBorderPenHalfWidth, rightBorderPenHalfWidth);

				cellHeight = m_cachedFormXObjectSize.Height + InnerMargins.Top + InnerMargins.Bottom + topBorderPenHalfWidth + bottomBorderPenHalfWidth;
			}

			return cellHeight;
		}

		/// <summary>
		/// Splits the cell at a page break into a part that stays and a part that continues; only
		/// one of the two parts keeps the content.
		/// </summary>
		internal override PdfFlowTableCell[] Split(double width, double remainingHeight)
		{
			PdfFlowTableFormXObjectCell cell1 = null;
			PdfFlowTableFormXObjectCell cell2 = this;

			// If the whole cell fits in the remaining height, the content stays in the first part
			// and the second becomes an empty continuation. Otherwise the first part is left empty
			// and the content moves on whole.
			if (GetCellHeight(width) < remainingHeight)
			{
				cell1 = new PdfFlowTableFormXObjectCell(this);
				// No padding is added at the seam: the first part loses its bottom margin and the
				// second part its top margin.
				cell1.InnerMargins.Bottom = 0;
				cell1.ColSpan = this.ColSpan;
				cell1.RowSpan = this.RowSpan;

				cell2 = new PdfFlowTableFormXObjectCell(this);
				cell2.m_formXObject = null;
				cell2.InnerMargins.Top = 0;
				cell2.ColSpan = this.ColSpan;
				cell2.RowSpan = this.RowSpan;

				cell2.IsEmpty = true;
			}
			else
			{
				cell1 = new PdfFlowTableFormXObjectCell(this);
				cell1.m_formXObject = null;
				cell1.InnerMargins.Bottom = 0;
				cell1.ColSpan = this.ColSpan;
				cell1.RowSpan = this.RowSpan;
				cell1.IsEmpty = true;

				cell2 = new PdfFlowTableFormXObjectCell(this);
				cell2.InnerMargins.Top = 0;
				cell2.ColSpan = this.ColSpan;
				cell2.RowSpan = this.RowSpan;
			}

			if (cell1 != null)
			{
				// Both parts share the original structure element, so tagging stays attached to
				// the same element.
				cell1.StructureElement = this.structureElement;
			}
			if (cell2 != null)
			{
				cell2.StructureElement = this.structureElement;
			}

			return new PdfFlowTableCell[] { cell1, cell2 };
		}

		internal override void Draw(Graphics.PdfGraphics graphics, int borderType, double posX, double posY, double cellWidth, double cellHeight)
		{
			// DrawBackground runs before the pens are read and the content is placed.
			DrawBackground(graphics, borderType, posX, posY, cellWidth, cellHeight);

			Graphics.PdfPen topBorderPen = GetCurrentTopBorderPen();
			double topBorderPenHalfWidth = (topBorderPen != null) ? (topBorderPen.Width / 2d) : 0;

			Graphics.PdfPen rightBorderPen = GetCurrentRightBorderPen();
			double rightBorderPenHalfWidth = (rightBorderPen != null) ? (rightBorderPen.Width / 2d) : 0;

			Graphics.PdfPen bottomBorderPen = GetCurrentBottomBorderPen();
			double bottomBorderPenHalfWidth = (bottomBorderPen != null) ? (bottomBorderPen.Width / 2d) : 0;

			Graphics.PdfPen leftBorderPen = GetCurrentLeftBorderPen();
			double leftBorderPenHalfWidth = (leftBorderPen != null) ? (leftBorderPen.Width / 2d) : 0;

			// Borders are drawn with the same pens whose half-widths offset the content below.
			DrawBorders(graphics, topBorderPen, rightBorderPen, bottomBorderPen, leftBorderPen, posX, posY, cellWidth, cellHeight);

			if (m_formXObject != null)
			{
				// Near alignment, the default, places the content just inside the left and top
				// margins and border half-widths.
				double imageX = posX + InnerMargins.Left + leftBorderPenHalfWidth;
				double imageY = posY + InnerMargins.Top + topBorderPenHalfWidth;
				Graphics.PdfGraphicAlign horAlign = GetCurrentHorizontalAlign(borderType);
				switch (horAlign)
				{
					case Graphics.PdfGraphicAlign.Center:
						// Horizontal centering uses the full cell width and ignores margins and
						// borders.
						imageX = posX + cellWidth / 2 - m_cachedFormXObjectSize.Width / 2;
						break;
					case Graphics.PdfGraphicAlign.Far:
						// Far alignment puts the content's right edge at the inner margin plus
						// half the right pen width.
						imageX = posX + cellWidth - InnerMargins.Right - rightBorderPenHalfWidth - m_cachedFormXObjectSize.Width;
						break;
					default:
						break;
				}

				Graphics.PdfGraphicAlign verAlign = GetCurrentVerticalAlign(borderType);
				switch (verAlign)
				{
					case Graphics.PdfGraphicAlign.Center:
						// Vertical centering likewise uses the full cell height.
						imageY = posY + cellHeight / 2 - m_cachedFormXObjectSize.Height / 2;
						break;
					case Graphics.PdfGraphicAlign.Far:
						imageY = posY + cellHeight - InnerMargins.Bottom - bottomBorderPenHalfWidth - m_cachedFormXObjectSize.Height;
						break;
					default:
						break;
				}

				LogicalStructure.PdfStructureElement visualElement = null;
				// Tagging happens only when the cell has a structure element, and the content's
				// own element is reused if it has one.
				if (structureElement != null)
				{
					if (m_formXObject.StructureElement != null)
					{
						visualElement = m_formXObject.StructureElement;
					}
					else
					{
						// Otherwise a new Figure element wraps the drawing; it is opened here and
						// closed after the bounding box is added.
						visualElement = new LogicalStructure.PdfStructureElement("Figure");
						visualElement.ActualText = "Form XObject";
						visualElement.AlternateDescription = "Form XObject";
						graphics.BeginStructureElement(visualElement);
					}

					structureElement.AppendChild(visualElement);
				}

				// Draws the content stretched to the cached size, which GetCellHeight must have
				// set for this width.
				graphics.DrawFormXObject(m_formXObject, imageX, imageY, m_cachedFormXObjectSize.Width, m_cachedFormXObjectSize.Height);

				if (visualElement != null)
				{
					// The bounding box is added only when drawing onto a page, with the placed box
					// converted from visual to standard page coordinates.
					PdfPage page = graphics.GraphicsContainer as PdfPage;
					if (page != null)
					{
						Graphics.PdfStandardRectangle visualElementBBox = page.ConvertVisualRectangleToStandardRectangle(new Graphics.PdfVisualRectangle(imageX, imageY, m_cachedFormXObjectSize.Width, m_cachedFormXObjectSize.Height));
						LogicalStructure.PdfStructureElementAttribute bboxAttribute = new LogicalStructure.PdfStructureElementAttribute();
						bboxAttribute.CosDictionary[Core.PdfNames.BBox] = visualElementBBox.CosArray;
						if (visualElement.Attributes == null)
						{
							visualElement.Attributes = new LogicalStructure.PdfStructureElementAttributeCollection();
						}
						visualElement.Attributes.Add(bboxAttribute);
					}
					// Closes the element only if this method opened it.
					if (m_formXObject.StructureElement == null)
					{
						graphics.EndStructureElement();
					}
				}
			}
		}
	}
}

/*
 * Lays out a table cell holding one raster image and draws it scaled within the column width.
 * GetCellHeight reads the border pens and calls ComputeImageSize, and Draw uses the result in
 * m_cachedImageSize to place and size the image. The cell must therefore be measured at its width
 * before it is drawn. Split produces two fresh copies, one keeping the image and one marked empty.
 * Draw can also tag the image as a figure with a bounding box in the structure tree.
 */
using System;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents flow table image cell.
	/// </summary>
	public class PdfFlowTableImageCell : PdfFlowTableCell
	{
		/// <summary>
		/// Image to draw; when it is null, only the background and borders are drawn.
		/// </summary>
		private Graphics.PdfImage m_image;
		/// <summary>
		/// Requested image sizes. Zero leaves that side to be derived from the image's aspect
		/// ratio.
		/// </summary>
		private double m_imageWidth;
		private double m_imageHeight;
		/// <summary>
		/// Result of ComputeImageSize, read by Draw.
		/// </summary>
		private Graphics.PdfSize m_cachedImageSize;
		/// <summary>
		/// Width that the cached size belongs to; it is zero until the first computation.
		/// </summary>
		private double m_cachedWidth;

		/// <summary>
		/// Initializes a new instance of <see cref="PdfFlowTableImageCell"/> class.
		/// </summary>
		public PdfFlowTableImageCell()
			: this((Graphics.PdfImage)null)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="PdfFlowTableImageCell"/> class.
		/// </summary>
		/// <param name="content">Cell content.</param>
		public PdfFlowTableImageCell(Graphics.PdfImage content)
		{
			m_image = content;
			m_cachedImageSize = new Graphics.PdfSize();
		}

		/// <summary>
		/// Initializes a new instance of <see cref="PdfFlowTableImageCell"/> class.
		/// </summary>
		/// <param name="source">Source.</param>
		public PdfFlowTableImageCell(PdfFlowTableImageCell source)
		{
			m_image = source.m_image;
			m_imageWidth = source.ImageWidth;
			m_imageHeight = source.m_imageHeight;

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

			// Unlike m_cachedWidth, the cached image size is carried over. A copy keeps the
			// source's size until it is measured at a nonzero width.
			m_cachedImageSize = new Graphics.PdfSize(source.m_cachedImageSize.Width, source.m_cachedImageSize.Height);

			this.ColSpan = source.ColSpan;
			this.RowSpan = source.RowSpan;
		}

		/// <summary>
		/// PdfFlowTableRow.ContainsImageCells relies on this being true.
		/// </summary>
		internal override bool IsImageCell
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets or sets the cell content.
		/// </summary>
		public Graphics.PdfImage Content
		{
			get
			{
				return m_image;
			}
			set
			{
				m_image = value;
			}
		}

		/// <summary>
		/// Gets or sets image width.
		/// </summary>
		public double ImageWidth
		{
			get
			{
				return m_imageWidth;
			}
			set
			{
				// Only negative values throw; zero is valid and means unset.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("ImageWidth");
				}

				m_imageWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets image height
		/// </summary>
		public double ImageHeight
		{
			get
			{
				return m_imageHeight;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("ImageHeight");
				}

				m_imageHeight = value;
			}
		}

		/// <summary>
		/// Computes m_cachedImageSize for a column width. It subtracts the inner margins and the
		/// two border half-widths, clamps the width to what is left, and derives an unset side from
		/// the image's aspect ratio.
		/// </summary>
		private void ComputeImageSize(double width, double columnLeftMargin, double columnRightMargin)
		{
			// The cache is keyed on width only, so other inputs changing at the same width leave
			// it as it is.
			if (width != m_cachedWidth)
			{
				m_cachedWidth = width;

				// Example: width 120, inner margins 4 and 4, and no border pens leave 112.
				double availableWidth = width - this.InnerMargins.Left - this.InnerMargins.Right - columnLeftMargin - columnRightMargin;

				// When both sizes are given, the width is capped at the available width and the
				// height is kept as given, even if that changes the proportions.
				if (m_imageWidth > 0 && m_imageHeight > 0)
				{
					m_cachedImageSize = new Graphics.PdfSize((m_imageWidth > availableWidth) ? availableWidth : m_imageWidth, m_imageHeight);
					return;
				}

				if (m_image != null)
				{
					// The casts make this a floating-point division; a 640 by 480 image gives a
					// ratio of 4/3.
					double imageAspectRatio = (double)m_image.Width / (double)m_image.Height;

					// Width only: a requested 160 is capped to 112, and the height becomes 112 /
					// (4/3) = 84.
					if (m_imageWidth > 0)
					{
						m_cachedImageSize = new Graphics.PdfSize((m_imageWidth > availableWidth) ? availableWidth : m_imageWidth, 0);
						m_cachedImageSize.Height = m_cachedImageSize.Width / imageAspectRatio;
					}
					else if (m_imageHeight > 0)
					{
						// Height only: 60 gives a width of 80, which fits in 112. A width over the
						// limit is cut to it and the height is recomputed.
						m_cachedImageSize = new Graphics.PdfSize(m_imageHeight * imageAspectRatio, m_imageHeight);
						if (m_cachedImageSize.Width > availableWidth)
						{
							m_cachedImageSize.Width = availableWidth;
							m_cachedImageSize.Height = m_cachedImageSize.Width / imageAspectRatio;
							return;
						}
					}
					else
					{
						// No size given: the image spans the full 112 and is 84 high.
						m_cachedImageSize = new Graphics.PdfSize(availableWidth, availableWidth / imageAspectRatio);
					}
				}
			}
		}

		internal override PdfFlowTableCell Clone()
		{
			return new PdfFlowTableImageCell(this);
		}

		/// <summary>
		/// Returns a copy that keeps the layout settings but drops the image.
		/// </summary>
		internal override PdfFlowTableCell CreateEmptyClone()
		{
			PdfFlowTableImageCell clonedCell = Clone() as PdfFlowTableImageCell;
			clonedCell.m_image = null;
			return clonedCell;
		}

		/// <summary>
		/// Cached per width in the base fields. The result is the image height plus the vertical
		/// inner margins plus half the top and bottom pen widths, e.g. 84 + 4 + 4 = 92 with no
		/// pens.
		/// </summary>
		internal override double GetCellHeight(double width)
		{
			if (widthForCellHeight != width)
			{
				widthForCellHeight = width;
				cellHeight = 0;

				Graphics.PdfPen topBorderPen = GetCurrentTopBorderPen();
				double topBorderPenHalfWidth = (topBorderPen != null) ? (topBorderPen.Width / 2d) : 0;

				Graphics.PdfPen rightBorderPen = GetCurrentRightBorderPen();
				double rightBorderPenHalfWidth = (rightBorderPen != null) ? (rightBorderPen.Width / 2d) : 0;

				Graphics.PdfPen bottomBorderPen = GetCurrentBottomBorderPen();
				double bottomBorderPenHalfWidth = (bottomBorderPen != null) ? (bottomBorderPen.Width / 2d) : 0;

				Graphics.PdfPen leftBorderPen = GetCurrentLeftBorderPen();
				double leftBorderPenHalfWidth = (leftBorderPen != null) ? (leftBorderPen.Width / 2d) : 0;

				// The left and right pen half-widths act as extra margins that shrink the image's
				// available width.
				ComputeImageSize(width, leftBorderPenHalfWidth, rightBorderPenHalfWidth);

				cellHeight = m_cachedImageSize.Height + InnerMargins.Top + InnerMargins.Bottom + topBorderPenHalfWidth + bottomBorderPenHalfWidth;
			}

			return cellHeight;
		}

		/// <summary>
		/// Returns two copies for a page break; the image goes wholly into one of them and is never
		/// divided.
		/// </summary>
		internal override PdfFlowTableCell[] Split(double width, double remainingHeight)
		{
			PdfFlowTableImageCell cell1 = null;
			PdfFlowTableImageCell cell2 = this;

			// If the cell fits, the first part carries the image and the second is an empty
			// continuation. If it does not fit, the first part is empty and the image moves to the
			// second.
			if (GetCellHeight(width) < remainingHeight)
			{
				cell1 = new PdfFlowTableImageCell(this);
				// Dropping the bottom margin here and the top margin of the other part leaves no
				// gap at the break.
				cell1.InnerMargins.Bottom = 0;
				cell1.ColSpan = this.ColSpan;
				cell1.RowSpan = this.RowSpan;

				cell2 = new PdfFlowTableImageCell(this);
				cell2.m_image = null;
				cell2.InnerMargins.Top = 0;
				cell2.ColSpan = this.ColSpan;
				cell2.RowSpan = this.RowSpan;

				cell2.IsEmpty = true;
			}
			else
			{
				cell1 = new PdfFlowTableImageCell(this);
				cell1.m_image = null;
				cell1.InnerMargins.Bottom = 0;
				cell1.ColSpan = this.ColSpan;
				cell1.RowSpan = this.RowSpan;
				cell1.IsEmpty = true;

				cell2 = new PdfFlowTableImageCell(this);
				cell2.InnerMargins.Top = 0;
				cell2.ColSpan = this.ColSpan;
				cell2.RowSpan = this.RowSpan;
			}

			if (cell1 != null)
			{
				// Both parts point to the same structure element.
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
			DrawBackground(graphics, borderType, posX, posY, cellWidth, cellHeight);

			Graphics.PdfPen topBorderPen = GetCurrentTopBorderPen();
			double topBorderPenHalfWidth = (topBorderPen != null) ? (topBorderPen.Width / 2d) : 0;

			Graphics.PdfPen rightBorderPen = GetCurrentRightBorderPen();
			double rightBorderPenHalfWidth = (rightBorderPen != null) ? (rightBorderPen.Width / 2d) : 0;

			Graphics.PdfPen bottomBorderPen = GetCurrentBottomBorderPen();
			double bottomBorderPenHalfWidth = (bottomBorderPen != null) ? (bottomBorderPen.Width / 2d) : 0;

			Graphics.PdfPen leftBorderPen = GetCurrentLeftBorderPen();
			double leftBorderPenHalfWidth = (leftBorderPen != null) ? (leftBorderPen.Width / 2d) : 0;

			// Borders are drawn before the image, so the image is painted over them.
			DrawBorders(graphics, topBorderPen, rightBorderPen, bottomBorderPen, leftBorderPen, posX, posY, cellWidth, cellHeight);

			if (m_image != null)
			{
				// Near alignment, the default, offsets the image by the inner margin and pen
				// half-width on the left and top.
				double imageX = posX + InnerMargins.Left + leftBorderPenHalfWidth;
				double imageY = posY + InnerMargins.Top + topBorderPenHalfWidth;
				Graphics.PdfGraphicAlign horAlign = GetCurrentHorizontalAlign(borderType);
				switch (horAlign)
				{
					case Graphics.PdfGraphicAlign.Center:
						// Centered positions ignore margins and borders and use the whole cell
						// width.
						imageX = posX + cellWidth / 2 - m_cachedImageSize.Width / 2;
						break;
					case Graphics.PdfGraphicAlign.Far:
						// Far alignment keeps the right margin and half the right pen width clear.
						imageX = posX + cellWidth - InnerMargins.Right - rightBorderPenHalfWidth - m_cachedImageSize.Width;
						break;
					default:
						break;
				}

				Graphics.PdfGraphicAlign verAlign = GetCurrentVerticalAlign(borderType);
				switch (verAlign)
				{
					case Graphics.PdfGraphicAlign.Center:
						imageY = posY + cellHeight / 2 - m_cachedImageSize.Height / 2;
						break;
					case Graphics.PdfGraphicAlign.Far:
						// Far vertical alignment does the same with the bottom margin and pen.
						imageY = posY + cellHeight - InnerMargins.Bottom - bottomBorderPenHalfWidth - m_cachedImageSize.Height;
						break;
					default:
						break;
				}

				LogicalStructure.PdfStructureElement visualElement = null;
				if (structureElement != null)
				{
					// The image's own structure element is reused if set. Otherwise a Figure
					// element is created and opened around the drawing.
					if (m_image.StructureElement != null)
					{
						visualElement = m_image.StructureElement;
					}
					else
					{
						visualElement = new LogicalStructure.PdfStructureElement("Figure");
						visualElement.ActualText = "Image";
						visualElement.AlternateDescription = "Image";
						graphics.BeginStructureElement(visualElement);
					}

					// The element, new or reused, becomes a child of the cell's structure element.
					structureElement.AppendChild(visualElement);
				}

				// Uses the size cached by the last GetCellHeight call.
				graphics.DrawImage(m_image, imageX, imageY, m_cachedImageSize.Width, m_cachedImageSize.Height);

				if (visualElement != null)
				{
					// A BBox attribute is added only on a page, with the placed rectangle
					// converted to standard coordinates. The attribute collection is created on
					// first use.
					PdfPage page = graphics.GraphicsContainer as PdfPage;
					if (page != null)
					{
						Graphics.PdfStandardRectangle visualElementBBox = page.ConvertVisualRectangleToStandardRectangle(new Graphics.PdfVisualRectangle(imageX, imageY, m_cachedImageSize.Width, m_cachedImageSize.Height));
						LogicalStructure.PdfStructureElementAttribute bboxAttribute = new LogicalStructure.PdfStructureElementAttribute();
						bboxAttribute.CosDictionary[Core.PdfNames.BBox] = visualElementBBox.CosArray;
						if (visualElement.Attributes == null)
						{
							visualElement.Attributes = new LogicalStructure.PdfStructureElementAttributeCollection();
						}
						visualElement.Attributes.Add(bboxAttribute);
					}
					// Matches the BeginStructureElement call, which is made only for a newly
					// created element.
					if (m_image.StructureElement == null)
					{
						graphics.EndStructureElement();
					}
				}
			}
		}
	}
}

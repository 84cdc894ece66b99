using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.FlowDocument;
using Mivoza.Pdf.Graphics;
using System;
namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>Creates new flow document content generated from bitmap image.</summary>
	public class PdfFlowImageContent : PdfFlowContent
	{
		/// <summary>
		/// Zero for width and height means the image fits the available space by aspect ratio; one
		/// zero means that side follows the other by aspect ratio.
		/// </summary>
		private PdfImage Image;
		private int layoutResult;
		/// <summary>
		/// Counts LayoutContent calls since the last reset. The -1 result is only reported on the first
		/// pass, so a repeat pass places oversized content rather than rejecting it forever.
		/// </summary>
		private int layoutPassCount;
		private bool isRelative;
		private double fWidth;
		private double fHeight;
		private PdfGraphicAlign alignH;
		private PdfGraphicAlign alignV;
		/// <summary>Creates a new instance of <see cref="T:Mivoza.Pdf.FlowDocument.PdfFlowImageContent" /> class.</summary>
		/// <param name="image">The image to draw in the flow document.</param>
		/// <remarks><para>By default, image will fit the page width and height respecting the aspect ratio.</para></remarks>
		public PdfFlowImageContent(PdfImage image) : this(image, 0, 0)
		{
		}

		/// <summary>Creates a new instance of <see cref="T:Mivoza.Pdf.FlowDocument.PdfFlowImageContent" /> class.</summary>
		/// <param name="image">The image to draw in the flow document.</param>
		/// <param name="imageWidth">Width of the image. When set to <c>0</c>, image will have a default width in respect to its height and aspect ratio.</param>
		/// <param name="imageHeight">Height of the image. When set to <c>0</c>, image will have a default height in respect to its width and aspect ratio.</param>
		public PdfFlowImageContent(PdfImage image, double imageWidth, double imageHeight)
		{
			// The image is required because LayoutContent divides by its dimensions.
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}
			Image = image;
			fWidth = imageWidth;
			fHeight = imageHeight;
			layoutPassCount = 0;
			isRelative = false;
			alignH = PdfGraphicAlign.Near;
			alignV = PdfGraphicAlign.Near;
		}

		/// <summary>Specifies whether image size is relative to available space in the flow.</summary>
		/// <value>
		///   <c>true</c> if the image size is relative to available space; otherwise, <c>false</c>.
		/// </value>
		/// <remarks><para>
		/// When set to <c>true</c>, the <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowImageContent.ImageWidth" /> and <see cref="P:Mivoza.Pdf.FlowDocument.PdfFlowImageContent.ImageHeight" /> properties are relative in
		/// value to available space in the flow. The default is <c>false</c>.
		/// </para></remarks>
		public bool SizeIsRelativeToAvailableSpace
		{
			get
			{
				return isRelative;
			}
			set
			{
				isRelative = value;
			}
		}

		/// <summary>Gets or sets the width of the image.</summary>
		/// <value>
		/// The width of the image.
		/// </value>
		public double ImageWidth
		{
			get
			{
				return fWidth;
			}
			set
			{
				// Negative sizes are rejected; zero keeps its meaning of sizing by aspect ratio.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("Width");
				}
				fWidth = value;
			}
		}

		/// <summary>Gets or sets the height of the image.</summary>
		/// <value>
		/// The height of the image.
		/// </value>
		public double ImageHeight
		{
			get
			{
				return fHeight;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("Height");
				}
				fHeight = value;
			}
		}

		/// <summary>Gets or sets horizontal alignment.</summary>
		/// <value>
		/// The horizontal alignment.
		/// </value>
		public PdfGraphicAlign HorizontalAlign
		{
			get
			{
				return alignH;
			}
			set
			{
				alignH = value;
			}
		}

		/// <summary>Gets or sets vertical alignment.</summary>
		/// <value>
		/// The vertical align.
		/// </value>
		public PdfGraphicAlign VerticalAlign
		{
			get
			{
				return alignV;
			}
			set
			{
				alignV = value;
			}
		}

		/// <summary>Calculates the fit height of the image for the specified width.</summary>
		/// <param name="width">The width available.</param>
		/// <returns>Height of the image for the given width.</returns>
		public override double GetContentHeight(double width)
		{
			// Caches by width, so repeated calls with the same width skip layout.
			if (widthForContentHeight != width)
			{
				widthForContentHeight = width;
				double format_page_number = 0;
				PdfVisualRectangle[] render_visuals = new PdfVisualRectangle[]
				{
					new PdfVisualRectangle(),
					new PdfVisualRectangle(),
					new PdfVisualRectangle()
				};
				ResetLayout();
				// A very large height lets the full image height be measured without the height
				// check failing.
				LayoutContent(0, 0, width, 999999999, render_visuals, ref format_page_number);
				// Reset so the next real layout counts as a first pass again.
				layoutPassCount = 0;
				// Index 2 is the outer box including both margin sets, which is the full space the
				// image takes.
				contentHeight = render_visuals[2].Height;
			}
			return contentHeight;
		}

		internal override PdfGraphicAlign GetHorizontalAlign()
		{
			return alignH;
		}

		/// <summary>
		/// Returns the image as fitting content in slot 0, or moves it whole to slot 1 when it does
		/// not fit; an image is never split.
		/// </summary>
		internal override PdfFlowContent[] SplitContent(double availableWidth, double availableHeight)
		{
			PdfFlowContent[] split_contents = new PdfFlowContent[2];
			double format_page_number = 0;
			PdfVisualRectangle[] render_visuals = new PdfVisualRectangle[]
			{
				new PdfVisualRectangle(),
				new PdfVisualRectangle(),
				new PdfVisualRectangle()
			};
			ResetLayout();
			int format_content = LayoutContent(0, 0, availableWidth, availableHeight, render_visuals, ref format_page_number);
			layoutPassCount = 0;
			if (format_content == 1)
			{
				split_contents[0] = this;
				split_contents[1] = null;
			}
			else
			{
				split_contents[0] = null;
				split_contents[1] = this;
			}
			return split_contents;
		}

		internal override void ResetLayout()
		{
			layoutPassCount = 0;
		}

		/// <summary>
		/// Fills renderVisuals with the image box (0), the box with inner margins (1) and the box
		/// with both margins (2), and returns 1 when it fits or -1 on a first pass that overflows.
		/// </summary>
		internal override int LayoutContent(double startX, double startY, double availableWidth, double availableHeight, PdfVisualRectangle[] renderVisuals, ref double contentHeight)
		{
			PdfPoint node_location = new PdfPoint();
			PdfSize image_renderSize = new PdfSize();
			PdfPoint unsupportedData = new PdfPoint();
			PdfSize symbol = new PdfSize();
			contentHeight = 0;
			layoutPassCount++;
			// Width over height. For example, a 200 by 100 image gives 2.
			double num = (Image.Width * 1)/ Image.Height;
			if (fWidth == 0 && fHeight == 0)
			{
				double available_width_ = (availableWidth - (InnerMargins.Left + InnerMargins.Right)) - (OuterMargins.Left + OuterMargins.Right);
				double available_height_ = (availableHeight - (InnerMargins.Top + InnerMargins.Bottom)) - (OuterMargins.Top + OuterMargins.Bottom);
				image_renderSize.Width = available_width_;
				image_renderSize.Height = available_height_;
				// Height if the image fills the width. For example, a width of 400 and a ratio of
				// 2 give 200; if that exceeds the available height, the width shrinks instead.
				double remainder = (available_width_)/ (num);
				if (remainder > available_height_)
				{
					image_renderSize.Width = available_height_ * (num);
				}
				else
				{
					image_renderSize.Height = remainder;
				}
			}
			else
			{
				if (isRelative)
				{
					// In relative mode the sizes are percentages, so 50 means half of the
					// available side.
					image_renderSize.Width = (availableWidth * fWidth) / 100;
					image_renderSize.Height = (availableHeight * fHeight) / 100;
				}
				else
				{
					image_renderSize.Width = fWidth;
					image_renderSize.Height = fHeight;
				}
				// A zero height is derived from the width even in relative mode, so the ratio is
				// kept.
				if (fHeight == 0)
				{
					image_renderSize.Height = (image_renderSize.Width)/ (num);
				}
				else
				{
					if (fWidth == 0)
					{
						image_renderSize.Width = image_renderSize.Height * (num);
					}
				}
			}
			layoutResult = 1;
			// When the width already overflows, the height is not checked.
			if ((((image_renderSize.Width + InnerMargins.Left) + InnerMargins.Right) + OuterMargins.Left) + OuterMargins.Right > availableWidth)
			{
				if (layoutPassCount == 1)
				{
					layoutResult = -1;
				}
			}
			else
			{
				// Only the top margins count here, not the bottom ones.
				if ((image_renderSize.Height + InnerMargins.Top) + OuterMargins.Top > availableHeight)
				{
					if (layoutPassCount == 1)
					{
						layoutResult = -1;
					}
				}
			}
			symbol.Width = (image_renderSize.Width + InnerMargins.Left) + InnerMargins.Right;
			symbol.Height = (image_renderSize.Height + InnerMargins.Top) + InnerMargins.Bottom;
			switch (alignH)
			{
			case PdfGraphicAlign.Near:
				node_location.X = OuterMargins.Left + InnerMargins.Left;
				break;
			case PdfGraphicAlign.Center:
				// Centers over the whole available width without subtracting margins, then clamps
				// so the image never starts inside the left margins.
				node_location.X = (availableWidth - image_renderSize.Width) / 2;
				if (node_location.X < InnerMargins.Left + OuterMargins.Left)
				{
					node_location.X = InnerMargins.Left + OuterMargins.Left;
				}
				break;
			case PdfGraphicAlign.Far:
				node_location.X = ((availableWidth - image_renderSize.Width) - InnerMargins.Right) - OuterMargins.Right;
				break;
			}
			switch (alignV)
			{
			case PdfGraphicAlign.Near:
				node_location.Y = OuterMargins.Top + InnerMargins.Top;
				// Only Near alignment reports its true height; Center and Far take all the
				// available height, so they push the following content to the end of the space.
				contentHeight = ((((image_renderSize.Height + InnerMargins.Top) + InnerMargins.Bottom) + OuterMargins.Top) + OuterMargins.Bottom);
				break;
			case PdfGraphicAlign.Center:
				node_location.Y = (availableHeight - image_renderSize.Height) / 2;
				if (node_location.Y < InnerMargins.Top + OuterMargins.Top)
				{
					node_location.Y = InnerMargins.Top + OuterMargins.Top;
				}
				contentHeight = availableHeight;
				break;
			case PdfGraphicAlign.Far:
				node_location.Y = ((availableHeight - image_renderSize.Height) - InnerMargins.Bottom) - OuterMargins.Bottom;
				contentHeight = availableHeight;
				break;
			}
			unsupportedData.X = node_location.X - InnerMargins.Left;
			unsupportedData.Y = node_location.Y - InnerMargins.Top;
			renderVisuals[0].Left = startX + node_location.X;
			renderVisuals[0].Top = startY + node_location.Y;
			renderVisuals[0].Width = image_renderSize.Width;
			renderVisuals[0].Height = image_renderSize.Height;
			renderVisuals[1].Left = startX + unsupportedData.X;
			renderVisuals[1].Top = startY + unsupportedData.Y;
			renderVisuals[1].Width = symbol.Width;
			renderVisuals[1].Height = symbol.Height;
			renderVisuals[2].Left = (startX + unsupportedData.X) - OuterMargins.Left;
			renderVisuals[2].Top = (startY + unsupportedData.Y) - OuterMargins.Top;
			renderVisuals[2].Width = ((symbol.Width + OuterMargins.Left) + OuterMargins.Right);
			renderVisuals[2].Height = ((symbol.Height + OuterMargins.Top) + OuterMargins.Bottom);
			return layoutResult;
		}

		internal override void DrawContent(PdfGraphics graphics, double x, double y, double width, double height, PdfVisualRectangle[] renderVisuals)
		{
			// Assumes page graphics; with other graphics the casts give null.
			OnBeforeContentDraw((graphics as PdfPageGraphics).GraphicsContainer as PdfPage, renderVisuals);
			if (Background != null)
			{
				// The background is drawn as an artifact, so screen readers skip it.
				graphics.BeginArtifactMarkedContent();
				graphics.DrawRectangle(Background, renderVisuals[1].Left, renderVisuals[1].Top, renderVisuals[1].Width, renderVisuals[1].Height);
				graphics.EndMarkedContent();
			}
			if (structureElement != null)
			{
				if (structureElement.GenerateMarkedContentSequence)
				{
					graphics.BeginStructureElement(structureElement);
				}
				PdfObjectReference objectReference = structureElement.Children as PdfObjectReference;
				if (objectReference != null)
				{
					(graphics.GraphicsContainer as PdfPage).Document.StructureTree.MapObjectReference(Image, structureElement);
					objectReference.Page = graphics.GraphicsContainer as PdfPage;
				}
			}
			graphics.DrawImage(Image, renderVisuals[0].Left, renderVisuals[0].Top, renderVisuals[0].Width, renderVisuals[0].Height);
			if (structureElement != null)
			{
				if (structureElement.GenerateMarkedContentSequence)
				{
					graphics.EndStructureElement();
				}
			}
			OnAfterContentDraw((graphics as PdfPageGraphics).GraphicsContainer as PdfPage, renderVisuals);
		}

		/// <summary>
		/// Prefers an element already set, then the image's own element, and finally a new Figure.
		/// An image element that differs from the one chosen is nested under it.
		/// </summary>
		internal override void AttachStructureElements(PdfStructureElement parentElement)
		{
			if (structureElement == null)
			{
				structureElement = Image.StructureElement;
			}
			if (structureElement == null)
			{
				structureElement = new PdfStructureElement("Figure");
			}
			if (structureElement != Image.StructureElement && Image.StructureElement != null)
			{
				structureElement.AppendChild(Image.StructureElement);
			}
			parentElement.AppendChild(structureElement);
		}
	}
}

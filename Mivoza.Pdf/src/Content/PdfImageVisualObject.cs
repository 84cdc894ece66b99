using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents an image visual object in the PDF content stream.
	/// </summary>
	public class PdfImageVisualObject : PdfVisualObject
	{
		PdfVisualImage image;

		internal PdfImageVisualObject(PdfVisualImage image, PdfContentStreamContainer parentContainer)
			: base(parentContainer)
		{
			this.image = image;
			this._Type = PdfVisualObjectType.Image;
		}

		/// <summary>
		/// Gets the image rendered by this image visual object.
		/// </summary>
		public PdfVisualImage Image
		{
			get { return this.image; }
		}

		/// <summary>
		/// Gets the visual bounds of the image.
		/// </summary>
		public override PdfVisualRectangle VisualBounds
		{
			// The bounds come from the image's own corners and are computed on each call.
			get { return GeometryUtils.BoundingRectangle(this.image.ImageCorners); }
		}
	}
}

using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents a form XObject visual object in the PDF content stream.
	/// </summary>
	public class PdfFormXObjectVisualObject : PdfVisualObject
	{
		string xObjId;
		double imageWidth;
		double imageHeight;
		PdfVisualObjectCollection visualObjects;
		PdfPoint[] formXObjectCorners;
		PdfGroupXObject transparencyGroup;

		internal PdfFormXObjectVisualObject(PdfContentStreamContainer parentContainer)
			: base(parentContainer)
		{
			// The type tag set here is how callers tell form objects apart from other
			// PdfVisualObject kinds.
			this._Type = PdfVisualObjectType.FormXObject;
		}

		/// <summary>
		/// Gets a unique ID that identifies this form XObject.
		/// </summary>
		public string FormXObjectID
		{
			get { return this.xObjId; }
			internal set { this.xObjId = value; }
		}

		/// <summary>
		/// Gets the width of the form XObject in the page's user space units.
		/// </summary>
		public double Width
		{
			get { return this.imageWidth; }
			internal set { this.imageWidth = value; }
		}

		/// <summary>
		/// Gets the height of the form XObject in the page's user space units.
		/// </summary>
		public double Height
		{
			get { return this.imageHeight; }
			internal set { this.imageHeight = value; }
		}

		/// <summary>
		/// Gets the list of visual objects that comprise this form XObject.
		/// </summary>
		public PdfVisualObjectCollection VisualObjects
		{
			get { return this.visualObjects; }
			internal set { this.visualObjects = value; }
		}

		/// <summary>
		/// Gets the list of points that represent this form XObject corners. Points are in the device space.
		/// </summary>
		public PdfPoint[] FormXObjectCorners
		{
			get { return this.formXObjectCorners; }
			internal set { this.formXObjectCorners = value; }
		}

		/// <summary>
		/// Gets the trasparency group assigned to this form XObject (if any).
		/// </summary>
		public PdfGroupXObject TransparencyGroup
		{
			get { return this.transparencyGroup; }
			internal set { this.transparencyGroup = value; }
		}

		/// <summary>
		/// Gets the visual bounds of this Form XObject.
		/// </summary>
		public override PdfVisualRectangle VisualBounds
		{
			// Bounds come from the device-space corners, so this depends on FormXObjectCorners
			// being assigned first.
			get { return GeometryUtils.BoundingRectangle(this.formXObjectCorners); }
		}
	}
}

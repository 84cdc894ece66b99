/*
 * Holds a shading that a content stream paints: the resource name it was referenced by, exposed as
 * ShadingID, and the resolved shading, both set internally.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	public class PdfShadingVisualObject : PdfVisualObject
	{
		string _ShadingName;
		PdfShading _Shading;

		internal PdfShadingVisualObject( PdfContentStreamContainer owner ) : base(owner)
		{
			_Type = PdfVisualObjectType.Shading;
		}

		public string ShadingID
		{
			get{ return _ShadingName; }
			internal set{ _ShadingName = value; }
		}

		public PdfShading Shading
		{
			get{ return _Shading; }
			internal set{ _Shading = value; }
		}
	}
}

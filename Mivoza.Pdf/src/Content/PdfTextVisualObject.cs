/*
 * Represents one run of text in a content stream together with the text state in force when it was
 * shown: the rendering mode, spacing, scaling, leading, rise and text matrix, and the font as both
 * a resource key and its dictionary. The fragment is fixed at construction, while the state values
 * are filled in afterwards through internal setters. Bounds and string form both come from the
 * fragment.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Content
{
	public class PdfTextVisualObject : PdfVisualObject
	{
		private PdfTextFragment _TextFragment;
		private PdfTextRenderingMode _RenderingMode;
		private double _CharacterSpacing=0;
		private double _WordSpacing=0;
		private double _HorizontalScaling;
		private double _TextLeading=0;
		private double _TextRise=0;
		private PdfMatrix _TextMatrix;
		private string _Fontkey;
		private PdfCosDictionary m_Font;
		/// <summary>
		/// The type is set to Text here, so every text object reports that kind regardless of how
		/// it is filled in later.
		/// </summary>
		internal PdfTextVisualObject( PdfTextFragment textFragment, PdfContentStreamContainer owner ) : base(owner)
		{
			_TextFragment = textFragment;
			_Type = PdfVisualObjectType.Text;
		}

		public PdfTextFragment TextFragment
		{
			get{ return _TextFragment; }
		}

		public PdfTextRenderingMode RenderingMode
		{
			get{ return _RenderingMode; }
			internal set{ _RenderingMode = value; }
		}

		public double CharacterSpacing
		{
			get{ return _CharacterSpacing; }
			internal set{ _CharacterSpacing = value; }
		}

		public double WordSpacing
		{
			get{ return _WordSpacing; }
			internal set{ _WordSpacing = value; }
		}

		public double HorizontalScaling
		{
			get{ return _HorizontalScaling; }
			internal set{ _HorizontalScaling = value; }
		}

		public double TextLeading
		{
			get{ return _TextLeading; }
			internal set{ _TextLeading = value; }
		}

		public double TextRise
		{
			get{ return _TextRise; }
			internal set{ _TextRise = value; }
		}
		public PdfMatrix TextMatrix
		{
			get{ return _TextMatrix;}
			internal set {_TextMatrix = value;}
		}

		/// <summary>
		/// Computed anew on each read from the fragment's corner points, so it follows any change
		/// to the fragment.
		/// </summary>
		public override PdfVisualRectangle VisualBounds
		{
			get{ return GraphicsMath.BoundingBox( _TextFragment.FragmentCorners ); }
		}
		/// <summary>
		/// Resource name of the font. Font holds the matching dictionary, and neither is visible
		/// outside the library.
		/// </summary>
		internal string FontKey
		{
			get{ return _Fontkey;}
			set{ _Fontkey = value;}
		}
		internal PdfCosDictionary Font
		{
			get{ return m_Font;}
			set{ m_Font = value;}
		}
		public override string ToString()
		{
			// A missing fragment yields an empty string rather than null.
			if( this._TextFragment == null )
				return "";

			return _TextFragment.ToString();
		}
	}
}

using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents a PDF glyph in the PDF text fragment (PdfTextFragment).
	/// </summary>
	public sealed class PdfTextGlyph
	{
		int offset;
		int length;
		string text;
		PdfPoint[] glyphCorners;
		PdfPoint[] typographicGlyphCorners;

		internal PdfTextGlyph()
		{
			this.glyphCorners = new PdfPoint[] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() };
			this.typographicGlyphCorners = new PdfPoint[] { new PdfPoint(), new PdfPoint(), new PdfPoint(), new PdfPoint() };
			this.length = 1;
		}

		internal int Offset
		{
			get { return this.offset; }
			set { this.offset = value; }
		}

		internal int Length
		{
			get { return this.length; }
			set { this.length = value; }
		}

		/// <summary>
		/// Gets the text content of this glyph. It can be multiple symbols.
		/// </summary>
		public string Text
		{
			get { return this.text; }
			internal set { this.text = value; }
		}

		/// <summary>
		/// Gets the list of points that represent glyph corners.
		/// </summary>
		public PdfPoint[] GlyphCorners
		{
			get { return this.glyphCorners; }
			internal set { this.glyphCorners = value; }
		}

		/// <summary>
		/// Gets the list of points that represent glyph typographic corners.
		/// </summary>
		public PdfPoint[] TypographicGlyphCorners
		{
			get { return this.typographicGlyphCorners; }
			internal set { this.typographicGlyphCorners = value; }
		}

		/// <summary>
		/// Gets the glyph width in document units.
		/// </summary>
		public double Width
		{
			// Width is the distance from corner 0 to corner 1 along the baseline, so it stays
			// correct for rotated text; for example, (0,0) to (3,4) gives 5.
			get
			{
				return Math.Sqrt((this.glyphCorners[0].X - this.glyphCorners[1].X) * (this.glyphCorners[0].X - this.glyphCorners[1].X) +
					(this.glyphCorners[0].Y - this.glyphCorners[1].Y) * (this.glyphCorners[0].Y - this.glyphCorners[1].Y));
			}
		}

		/// <summary>
		/// Gets the glyph height in document units.
		/// </summary>
		public double Height
		{
			// Height is the distance from corner 0 to corner 3, measured along the vertical side
			// of the glyph.
			get
			{
				return Math.Sqrt((this.glyphCorners[0].X - this.glyphCorners[3].X) * (this.glyphCorners[0].X - this.glyphCorners[3].X) +
					(this.glyphCorners[0].Y - this.glyphCorners[3].Y) * (this.glyphCorners[0].Y - this.glyphCorners[3].Y));
			}
		}

		/// <summary>
		/// Gets the glyph typographic height in document units.
		/// </summary>
		public double TypographicHeight
		{
			get
			{
				return Math.Sqrt((this.typographicGlyphCorners[0].X - this.typographicGlyphCorners[3].X) * (this.typographicGlyphCorners[0].X - this.typographicGlyphCorners[3].X) +
				(this.typographicGlyphCorners[0].Y - this.typographicGlyphCorners[3].Y) * (this.typographicGlyphCorners[0].Y - this.typographicGlyphCorners[3].Y));
			}
		}

		/// <summary>
		/// Returns this glyph as a string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return this.text;
		}
	}
}

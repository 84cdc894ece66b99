using System;
using System.Text;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents a text line in a page.
	/// </summary>
	public class PdfTextLine
	{
		string text;
		PdfTextFragmentCollection textFragments;
		PdfPoint[] lineCorners;
		PdfPoint[] typographicLineCorners;

		internal PdfTextLine()
		{
		}

		/// <summary>
		/// Gets the text of this text line.
		/// </summary>
		public string Text
		{
			get { return this.text; }
		}

		/// <summary>
		/// Gets a collection of fragments that comprise this text line.
		/// </summary>
		public PdfTextFragmentCollection TextFragments
		{
			get { return this.textFragments; }
			internal set { this.textFragments = value; }
		}

		/// <summary>
		/// Gets the list of points that represent this text line corners. Points are in device coordinates.
		/// This property returns corners of the fragment that constitutes the entire line and was created as a result of line normalization.
		/// Original fragments and their corners are may be much shorter than the entire line.
		/// </summary>
		public PdfPoint[] LineCorners
		{
			get
			{
				// Corners are computed once from the first and last fragments and then cached;
				// replacing TextFragments later does not refresh them, and an empty collection
				// throws.
				if (this.lineCorners == null)
				{
					this.lineCorners = new PdfPoint[4];
					// The points are copied, so changing the line corners does not affect the
					// fragments.
					this.lineCorners[0] = new PdfPoint(this.textFragments[0].FragmentCorners[0]);
					this.lineCorners[3] = new PdfPoint(this.textFragments[0].FragmentCorners[3]);
					this.lineCorners[1] = new PdfPoint(this.textFragments[this.textFragments.Count - 1].FragmentCorners[1]);
					this.lineCorners[2] = new PdfPoint(this.textFragments[this.textFragments.Count - 1].FragmentCorners[2]);
				}

				return this.lineCorners;
			}
		}

		/// <summary>
		/// Gets the list of points that represent this text line typographic corners. Points are in device coordinates.
		/// This property returns corners of the fragment that constitutes the entire line and was created as a result of line normalization.
		/// Original fragments and their corners are may be much shorter than the entire line.
		/// </summary>
		public PdfPoint[] TypographicLineCorners
		{
			get
			{
				if (this.typographicLineCorners == null)
				{
					this.typographicLineCorners = new PdfPoint[4];
					this.typographicLineCorners[0] = new PdfPoint(this.textFragments[0].TypographicFragmentCorners[0]);
					this.typographicLineCorners[3] = new PdfPoint(this.textFragments[0].TypographicFragmentCorners[3]);
					this.typographicLineCorners[1] = new PdfPoint(this.textFragments[this.textFragments.Count - 1].TypographicFragmentCorners[1]);
					this.typographicLineCorners[2] = new PdfPoint(this.textFragments[this.textFragments.Count - 1].TypographicFragmentCorners[2]);
				}

				return this.typographicLineCorners;
			}
		}

		/// <summary>
		/// Returns this text line as a string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return this.text;
		}

		internal void GenerateText(double spaceCharacterWidthThreshold)
		{
			StringBuilder lineBuilder = new StringBuilder();

			if (this.textFragments.Count > 0)
			{
				lineBuilder.Append(this.textFragments[0].Text);
			}

			for (int i = 1; i < this.textFragments.Count; ++i)
			{
				// The gap is measured from the end corner 2 of the previous fragment to the start
				// corner 0 of this one, using X only.
				double x1 = this.textFragments[i].FragmentCorners[0].X;
				double x0 = this.textFragments[i - 1].FragmentCorners[2].X;

				// A space is added when the gap exceeds the font size times the threshold. For
				// example, with size 10 and threshold 0.2, a gap larger than 2 units adds one.
				if ((Math.Abs(x1 - x0) > this.textFragments[i].TransformedFontSize * spaceCharacterWidthThreshold))
				{
					// this is at least a space
					if (this.textFragments[i].Text.Length == 0 || this.textFragments[i].Text[0] != ' ')
					{
						lineBuilder.Append(" ");
					}
				}

				lineBuilder.Append(this.textFragments[i].Text);
			}

			this.text = lineBuilder.ToString();
		}
	}
}

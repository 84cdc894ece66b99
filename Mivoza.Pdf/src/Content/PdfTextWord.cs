using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents a word of text in a page.
	/// </summary>
	public class PdfTextWord
	{
		string text;
		PdfTextFragmentCollection textFragments;
		PdfPoint[] wordCorners;
		PdfPoint[] typographicWordCorners;

		internal PdfTextWord(string text)
		{
			this.text = text;
		}

		/// <summary>
		/// Gets the text of this word.
		/// </summary>
		public string Text
		{
			get { return this.text; }
		}

		/// <summary>
		/// Gets a collection of fragments that comprise this word.
		/// </summary>
		public PdfTextFragmentCollection TextFragments
		{
			get { return this.textFragments; }
			internal set { this.textFragments = value; }
		}

		/// <summary>
		/// Gets the list of points that represent this word corners. Points are in the device space.
		/// </summary>
		public PdfPoint[] WordCorners
		{
			get
			{
				// Corners are computed once from the outer fragments and cached; they are copies,
				// and an empty collection throws.
				if (this.wordCorners == null)
				{
					this.wordCorners = new PdfPoint[4];
					this.wordCorners[0] = new PdfPoint(this.textFragments[0].FragmentCorners[0]);
					this.wordCorners[3] = new PdfPoint(this.textFragments[0].FragmentCorners[3]);
					this.wordCorners[1] = new PdfPoint(this.textFragments[this.textFragments.Count - 1].FragmentCorners[1]);
					this.wordCorners[2] = new PdfPoint(this.textFragments[this.textFragments.Count - 1].FragmentCorners[2]);
				}

				return this.wordCorners;
			}
		}

		/// <summary>
		/// Gets the list of points that represent this word typographic corners. Points are in the device space.
		/// </summary>
		public PdfPoint[] TypographicWordCorners
		{
			get
			{
				if (this.typographicWordCorners == null)
				{
					this.typographicWordCorners = new PdfPoint[4];
					this.typographicWordCorners[0] = new PdfPoint(this.textFragments[0].TypographicFragmentCorners[0]);
					this.typographicWordCorners[3] = new PdfPoint(this.textFragments[0].TypographicFragmentCorners[3]);
					this.typographicWordCorners[1] = new PdfPoint(this.textFragments[this.textFragments.Count - 1].TypographicFragmentCorners[1]);
					this.typographicWordCorners[2] = new PdfPoint(this.textFragments[this.textFragments.Count - 1].TypographicFragmentCorners[2]);
				}

				return this.typographicWordCorners;
			}
		}

		/// <summary>
		/// Returns this word as a string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return this.text;
		}
	}
}

using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents a PDF text search result.
	/// </summary>
	public class PdfTextSearchResult
	{
		PdfTextFragmentCollection textFragments;
		string text;

		internal PdfTextSearchResult(string text)
		{
			this.text = text;
		}

		/// <summary>
		/// Gets the text of this search result.
		/// </summary>
		public string Text
		{
			get { return this.text; }
		}

		/// <summary>
		/// Gets a collection of fragments that comprise this search result.
		/// </summary>
		public PdfTextFragmentCollection TextFragments
		{
			get { return this.textFragments; }
			internal set { this.textFragments = value; }
		}

		/// <summary>
		/// Gets the visual bounds of this search result.
		/// </summary>
		public PdfVisualRectangle VisualBounds
		{
			get
			{
				// This reads the first and last fragments directly, so an empty or null
				// TextFragments throws, and the rectangle is recomputed on each call without
				// caching.
				PdfPoint p0 = textFragments[0].FragmentCorners[0];
				PdfPoint p1 = textFragments[0].FragmentCorners[3];
				PdfPoint p2 = textFragments[this.textFragments.Count - 1].FragmentCorners[1];
				PdfPoint p3 = textFragments[this.textFragments.Count - 1].FragmentCorners[2];

				double left = Math.Min(Math.Min(p0.X, p2.X), Math.Min(p3.X, p1.X));
				double top = Math.Min(Math.Min(p0.Y, p2.Y), Math.Min(p3.Y, p1.Y));
				double right = Math.Max(Math.Max(p0.X, p2.X), Math.Max(p3.X, p1.X));
				double bottom = Math.Max(Math.Max(p0.Y, p2.Y), Math.Max(p3.Y, p1.Y));

				return new PdfVisualRectangle(left, top, right - left, bottom - top);
			}
		}

		/// <summary>
		/// Returns this text search result as a string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return this.text;
		}
	}
}

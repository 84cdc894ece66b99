/*
 * Holds one path segment, a segment type plus its points, and turns it back into a PDF
 * content-stream operator string. The copy constructor copies each point into a new PdfPoint, so
 * the copy's points are separate objects from the source's. ToString picks the operator by type,
 * reads a fixed number of points for it, and formats numbers with up to six decimals.
 */
using System.Globalization;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	/// <summary>
	/// Represents an item in a PDF path.
	/// </summary>
	public class PdfPathItem
	{
		PdfPathItemType type;
		PdfPoint[] points;

		internal PdfPathItem(PdfPathItemType type)
		{
			this.type = type;
		}

		internal PdfPathItem(PdfPathItem source)
		{
			this.type = source.Type;
			// A source whose Points is null gives a copy whose points stay null.
			if (source.Points != null)
			{
				this.points = new PdfPoint[source.Points.Length];
				for (int i = 0; i < this.points.Length; ++i)
				{
					this.points[i] = new PdfPoint(source.Points[i].X, source.Points[i].Y);
				}
			}
		}

		/// <summary>
		/// Gets the path item type.
		/// </summary>
		public PdfPathItemType Type
		{
			get { return this.type; }
		}

		/// <summary>
		/// Gets the list of points associated with this path item.
		/// </summary>
		public PdfPoint[] Points
		{
			get { return this.points; }
			internal set { this.points = value; }
		}

		/// <summary>
		/// Returns a PDF content stream command that corresponds to this path item.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string resultString = null;

			// MoveTo and LineTo read one point, Rectangle, VCurveTo and YCurveTo read two, and
			// CCurveTo reads three; a shorter array throws IndexOutOfRangeException, and a type
			// with no case returns null.
			switch (type)
			{
				case PdfPathItemType.MoveTo:
					// Invariant culture keeps '.' as the decimal separator in any locale, and
					// "0.######" drops trailing zeros, so 12.5 gives "12.5" and 3.0 gives "3".
					resultString = string.Format(
						CultureInfo.InvariantCulture,
					"{0:0.######} {1:0.######} m",
					this.points[0].X, this.points[0].Y);
					break;

				case PdfPathItemType.LineTo:
					resultString = string.Format(CultureInfo.InvariantCulture,
						"{0:0.######} {1:0.######} l",
						this.points[0].X, this.points[0].Y);
					break;

				case PdfPathItemType.Rectangle:
					// The item stores two corners but "re" takes an origin plus width and height,
					// so (10,20) and (110,70) give "10 20 100 50 re".
					resultString = string.Format(CultureInfo.InvariantCulture,
						"{0:0.######} {1:0.######} {2:0.######} {3:0.######} re",
						this.points[0].X, this.points[0].Y, this.points[1].X - this.points[0].X, this.points[1].Y - this.points[0].Y);
					break;

				case PdfPathItemType.CCurveTo:
					resultString = string.Format(CultureInfo.InvariantCulture,
					"{0:0.######} {1:0.######} {2:0.######} {3:0.######} {4:0.######} {5:0.######} c",
					this.points[0].X, this.points[0].Y, this.points[1].X, this.points[1].Y, this.points[2].X, this.points[2].Y);
					break;

				case PdfPathItemType.VCurveTo:
					resultString = string.Format(CultureInfo.InvariantCulture,
					"{0:0.######} {1:0.######} {2:0.######} {3:0.######} v",
					this.points[0].X, this.points[0].Y, this.points[1].X, this.points[1].Y);
					break;

				case PdfPathItemType.YCurveTo:
					resultString = string.Format(CultureInfo.InvariantCulture,
					"{0:0.######} {1:0.######} {2:0.######} {3:0.######} y",
					this.points[0].X, this.points[0].Y, this.points[1].X, this.points[1].Y);
					break;

				case PdfPathItemType.CloseSubpath:
					resultString = "h";
					break;

			}

			return resultString;
		}
	}
}

/*
 * Represents a path that a content stream draws or clips: a list of path items plus the fill mode,
 * pen, brush and a clipping flag, which are set internally once the object is built. VisualBounds
 * scans every point of the items to form an axis-aligned box and widens it by half the pen width.
 * ToString lists the items one per line.
 */
using System.Text;

using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Content
{
	public class PdfPathVisualObject : PdfVisualObject
	{
		private PdfPathItemCollection _PathItems;
		private PdfFillMode _FillMode;
		private PdfPen _Pen;
		private PdfBrush _Brush;
		private bool _IsClippingPath;

		internal PdfPathVisualObject( PdfContentStreamContainer owner ) : base(owner)
		{
		}

		public PdfPathItemCollection PathItems
		{
			get{ return _PathItems; }
			internal set{ _PathItems = value; }
		}

		public PdfFillMode FillMode
		{
			get{ return _FillMode; }
			internal set{ _FillMode = value; }
		}

		public PdfPen Pen
		{
			get{ return _Pen; }
			internal set{ _Pen = value; }
		}

		public PdfBrush Brush
		{
			get{ return _Brush; }
			internal set{ _Brush = value; }
		}

		public bool IsClippingPath
		{
			get{ return _IsClippingPath; }
			internal set{ _IsClippingPath = value; }
		}

		public override PdfVisualRectangle VisualBounds
		{
			get
			{
				// The edges start inverted so that the first point sets all four. Example: points
				// (0,0) and (10,5) give left 0, bottom 0, right 10 and top 5 before any pen
				// widening.
				double l = double.MaxValue;
				double b = double.MaxValue;
				double r = double.MinValue;
				double t = double.MinValue;

				// An empty path, or one whose single item has no points, gets a zero box at the
				// origin, which a pen then grows on every side.
				if( (_PathItems.Count == 0) || (_PathItems.Count == 1 && _PathItems[0].Points == null) )
				{
					r = t = l = b = 0;
				}
				else
				{
					for( int i = 0 ; i != _PathItems.Count ; ++i ) 
					{
						PdfPoint[] points = _PathItems[i].Points;

						if( points != null )
						{
							for( int j = 0 ; j != points.Length ; ++j ) 
							{
								if( l > points[j].X ) l = points[j].X; 
								if( b > points[j].Y ) b = points[j].Y; 
								if( r < points[j].X ) r = points[j].X;
								if( t < points[j].Y ) t = points[j].Y; 
							}
						}
					}
				}

				// Half the pen width is added on each side, so the points above with a pen of
				// width 2 give a rectangle at (-1,-1) that is 12 by 7. With no pen the box is the
				// bare extent of the points.
				if( _Pen != null )
				{
					l -= _Pen.Width / 2;
					b -= _Pen.Width / 2;
					r += _Pen.Width / 2;
					t += _Pen.Width / 2;
				}

				// The rectangle is passed the left and bottom edges, then the width r - l and the
				// height t - b.
				return new PdfVisualRectangle( l, b, r - l, t - b );
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			// Each item's own text is followed by CRLF, so an empty path yields an empty string.
			for( int i = 0 ; i < _PathItems.Count ; ++i )
			{
				sb.Append( _PathItems[i].ToString() + "\r\n" );
			}

			return sb.ToString();
		}
	}
}

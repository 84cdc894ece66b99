/*
 * Builds a drawing path as a singly linked list of GraphicPathItem nodes, each holding one command
 * byte and a flat array of x,y values; keeping both head and tail lets items be linked at the end
 * in constant time. Drawing methods create an item, pass it to AddItem and record its end as the
 * current point that the relative forms read. PointCount counts coordinate values and
 * OperatorCount counts items, and each method that links or unlinks items adjusts both.
 */
using System.ComponentModel;
using System.Text;
using Mivoza.Pdf.Graphics;
namespace Mivoza.Pdf.Rendering.Core
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class GraphicPath
	{

		/// <summary>
		/// moveToX and moveToY hold a one-shot offset from SetMoveToOffset that MoveToRelative
		/// clears; currentX and currentY change only in MoveTo, LineTo and CurveTo.
		/// </summary>
		double moveToX, moveToY, currentX, currentY;
		GraphicPathItem head;

		/// <summary>
		/// Counts doubles, not points: a curve item adds 6 and a close item adds 0.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int OperatorCount;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int PointCount;

		GraphicPathItem tail;

		internal GraphicPath()
		{
			Reset();
		}

		internal GraphicPath(GraphicPathItem item)
		{
			this.head = item;
			tail = item;
			moveToX = moveToY = 0;
			currentX = currentY = 0;
			PointCount = item.Points.Length;
			OperatorCount = 1;
		}

		/// <summary>
		/// Items are copied through GraphicPathItem's copy constructor, which clones Points, so
		/// transforming the copy leaves the source unchanged.
		/// </summary>
		internal GraphicPath(GraphicPath source)
		{
			head = new GraphicPathItem(source.head);
			tail = head;
			PointCount = head.Points.Length;
			OperatorCount = 1;
			GraphicPathItem i = source.head.Next;
			while (i != null)
			{
				AddItem(new GraphicPathItem(i));
				i = i.Next;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public GraphicPathItem Start
		{
			get
			{
				return head;
			}
		}

		internal GraphicPathItem End
		{
			get
			{
				return tail;
			}
		}

		internal void GetBounds(ref double left, ref double top, ref double right, ref double bottom)
		{
			// Opposite sentinels are replaced by the first coordinate. After Reset, MoveTo(10,20)
			// and LineTo(30,5) give left 0, top 0, right 30, bottom 20, since the starting MoveTo
			// at the origin counts too.
			left = 999999;
			top = 999999;
			right = -999999;
			bottom = -999999;
			double[] points = null;
			GraphicPathItem i = head;
			while (i != null)
			{
				points = i.Points;
				for (int j = 0; j < points.Length; j += 2)
				{
					if (points[j] < left) left = points[j];
					if (points[j] > right) right = points[j];
					if (points[j + 1] < top) top = points[j + 1];
					if (points[j + 1] > bottom) bottom = points[j + 1];
				}
				i = i.Next;
			}
		}

		internal void Reset()
		{
			head = new GraphicPathItem();
			tail = head;
			moveToX = moveToY = 0;
			currentX = currentY = 0;
			head.ItemCommand = GraphicPathItemCommand.MoveTo;
			head.Points = new double[] { 0, 0 };
			PointCount = 2;
			OperatorCount = 1;
		}

		/// <summary>
		/// Links the source's own items, not copies, so both paths share those nodes and a later
		/// Transform on either moves them in both.
		/// </summary>
		internal void Append(GraphicPath source)
		{
			tail.Next = source.Start;
			tail = source.End;
			PointCount += source.PointCount;
			OperatorCount += source.OperatorCount;
		}

		internal void AddItem(GraphicPathItem item)
		{
			tail.Next = item;
			tail = item;
			PointCount += item.Points.Length;
			OperatorCount++;
		}

		internal void RemoveFirst()
		{
			// Keeps the last item so head never becomes null; tail is not touched.
			if (head.Next != null)
			{
				PointCount -= head.Points.Length;
				OperatorCount--;
				head = head.Next;
			}
		}

		internal void PrependMoveTo(double x, double y)
		{
			GraphicPathItem s = new GraphicPathItem();
			s.ItemCommand = GraphicPathItemCommand.MoveTo;
			s.Points = new double[] { x, y };
			s.Next = head;
			head = s;
			PointCount += 2;
			OperatorCount++;
		}

		internal void ClosePath()
		{
			GraphicPathItem item = new GraphicPathItem();
			item.ItemCommand = GraphicPathItemCommand.Close;
			item.Points = new double[0];
			AddItem(item);
		}

		private void GetCurrentPoint(out double x, out double y)
		{
			x = currentX;
			y = currentY;
		}

		internal void SetMoveToOffset(double x, double y)
		{
			this.moveToX = x;
			this.moveToY = y;
		}

		internal void MoveTo(double x, double y)
		{
			GraphicPathItem item = new GraphicPathItem();
			item.ItemCommand = GraphicPathItemCommand.MoveTo;
			item.Points = new double[] { x, y };
			AddItem(item);
			currentX = x;
			currentY = y;
		}

		/// <summary>
		/// Sums the pending offset, the current point and the delta, then clears the offset. With
		/// current point (10,10) and offset (5,0), MoveToRelative(1,2) moves to (16,12).
		/// </summary>
		internal void MoveToRelative(double x, double y)
		{
			double startX, startY;
			GetCurrentPoint(out startX, out startY);
			MoveTo(moveToX + startX + x, moveToY + startY + y);
			this.moveToX = this.moveToY = 0;
		}

		internal void LineTo(double x, double y)
		{
			GraphicPathItem item = new GraphicPathItem();
			item.ItemCommand = GraphicPathItemCommand.LineTo;
			item.Points = new double[] { x, y };
			AddItem(item);
			currentX = x;
			currentY = y;
		}

		internal void LineToRelative(double x, double y)
		{
			double startX, startY;
			GetCurrentPoint(out startX, out startY);
			LineTo(startX + x, startY + y);
		}

		internal void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			GraphicPathItem item = new GraphicPathItem();
			item.ItemCommand = GraphicPathItemCommand.CCurve;
			item.Points = new double[] { x1, y1, x2, y2, x3, y3 };
			AddItem(item);
			currentX = x3;
			currentY = y3;
		}

		/// <summary>
		/// Each point is relative to the one before it, so the sums build up: from (0,0), deltas
		/// (1,0), (1,0), (1,0) give (1,0), (2,0) and end (3,0).
		/// </summary>
		internal void CurveToRelative(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			double startX, startY;
			GetCurrentPoint(out startX, out startY);
			CurveTo(
				startX + x1, startY + y1,
				startX + x1 + x2, startY + y1 + y2,
				startX + x1 + x2 + x3, startY + y1 + y2 + y3);
		}

		/// <summary>
		/// Converts a quadratic curve to a cubic by putting each control point two thirds of the
		/// way from an end point toward cx,cy. The start is read from the tail item and stays (0,0)
		/// after a Close. From (0,0) via (3,3) to (6,0) the controls are (2,2) and (4,2).
		/// </summary>
		internal void QuadraticCurveTo(double cx, double cy, double x, double y)
		{
			double startX = 0;
			double startY = 0;
			if (tail.ItemCommand == GraphicPathItemCommand.MoveTo || tail.ItemCommand == GraphicPathItemCommand.LineTo)
			{
				startX = tail.Points[0];
				startY = tail.Points[1];
			}
			else if (tail.ItemCommand == GraphicPathItemCommand.CCurve)
			{
				startX = tail.Points[4];
				startY = tail.Points[5];
			}
			CurveTo(
				(startX + cx * 2) / 3, (startY + cy * 2) / 3,
				(x + cx * 2) / 3, (y + cy * 2) / 3,
				x, y);
		}

		internal void Transform(PdfMatrix ctm)
		{
			GraphicPathItem i = head;
			while (i != null)
			{
				i.Transform(ctm);
				i = i.Next;
			}
		}

		public override string ToString()
		{
			StringBuilder sbr = new StringBuilder();
			GraphicPathItem i = head;
			while (i != null)
			{
				sbr.Append(i.ToString() + " ");
				i = i.Next;
			}
			return sbr.ToString();
		}

	} // class GraphicPath
} // namespace

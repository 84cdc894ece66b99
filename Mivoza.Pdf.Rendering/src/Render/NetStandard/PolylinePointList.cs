/*
 * Builds a polyline while dropping near-duplicate vertices. Add compares only the last two stored
 * points before it appends, so a duplicate pair is collapsed one call late. RemoveDuplicates trims
 * trailing duplicates and, for a closed polyline, drops tail points that coincide with the first
 * point.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Render.NetStandard
{
	internal class PolylinePointList
	{
		internal PolylinePointList()
		{
			this.Points = new List<PolylinePoint>();
		}

		internal void Add(PolylinePoint point)
		{
			int count = this.Points.Count;
			if (count > 1 && !this.Points[count - 2].IsDistinctFrom(this.Points[count - 1]))
			{
				this.Points.RemoveAt(count - 1);
			}
			this.Points.Add(point);
		}

		internal void ReplaceLast(PolylinePoint point)
		{
			if (this.Points.Count > 0)
			{
				this.Points[this.Points.Count - 1] = point;
				return;
			}
			this.Points.Add(point);
		}

		internal void RemoveDuplicates(bool closed)
		{
			int count = this.Points.Count;
			while (count > 1 && !this.Points[count - 2].IsDistinctFrom(this.Points[count - 1]))
			{
				PolylinePoint last = this.Points[count - 1];
				this.Points.RemoveAt(count - 1);
				count = this.Points.Count;
				// The surviving slot takes the removed point, so the newest coordinates win: with
				// A followed by B close to A, B ends up in A's slot.
				this.Points[count - 1] = last;
			}
			if (closed)
			{
				while (count > 1 && !this.Points[count - 1].IsDistinctFrom(this.Points[0]))
				{
					this.Points.RemoveAt(count - 1);
					count = this.Points.Count;
				}
			}
		}

		internal List<PolylinePoint> Points;
	}
}

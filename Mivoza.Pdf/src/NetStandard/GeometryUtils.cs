using System;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Geometry helpers for extracted content.
	/// </summary>
	internal static class GeometryUtils
	{
		/// <summary>
		/// The smallest rectangle holding all the points (an empty one for no points).
		/// </summary>
		internal static PdfVisualRectangle BoundingRectangle(PdfPoint[] points)
		{
			if (points == null || points.Length == 0)
			{
				return new PdfVisualRectangle();
			}
			double left = double.MaxValue, top = double.MaxValue, right = double.MinValue, bottom = double.MinValue;
			foreach (PdfPoint point in points)
			{
				left = Math.Min(left, point.X);
				right = Math.Max(right, point.X);
				top = Math.Min(top, point.Y);
				bottom = Math.Max(bottom, point.Y);
			}
			return new PdfVisualRectangle(left, top, right - left, bottom - top);
		}
	}
}

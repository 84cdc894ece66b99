/*
 * Integer colour scaling, linear interpolation and point bounding boxes as static helpers.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
	internal class GraphicsMath
	{
		#region ConfigService
		public GraphicsMath()
		{
		}
		#endregion

		#region Static Methods

		/// <summary>
		/// Rounded value * factor / 255 computed with shifts instead of division. For example, 255
		/// * 255 gives 255 and 128 * 255 gives 128.
		/// </summary>
		static internal int MultiplyDiv255(int value, int factor)
		{
			int product = (value * factor) + 128;
			return (product + (product >> 8)) >> 8;
		}

		/// <summary>
		/// Equal x0 and x1 return y0 to avoid dividing by zero. Example: x 5 on 0..10 mapped to
		/// 0..100 gives 50.
		/// </summary>
		static internal double Interpolate(double x, double x0, double x1, double y0, double y1)
		{
			if (x0 == x1)
			{
				return y0;
			}

			if (y0 == y1)
			{
				return y0;
			}

			return y0 + ((x - x0) * (y1 - y0) / (x1 - x0));
		}

		static internal PdfVisualRectangle BoundingBox(PdfPoint[] points)
		{
			double minX = 999999999.0;
			double maxX = -999999999.0;
			double minY = 999999999.0;
			double maxY = -999999999.0;

			for (int i = 0; i < points.Length; i++)
			{
				if (points[i].X < minX)
				{
					minX = points[i].X;
				}
				if (points[i].X > maxX)
				{
					maxX = points[i].X;
				}
				if (points[i].Y < minY)
				{
					minY = points[i].Y;
				}
				if (points[i].Y > maxY)
				{
					maxY = points[i].Y;
				}
			}

			return new PdfVisualRectangle(minX, minY, maxX - minX, maxY - minY);
		}
		#endregion
	}
}

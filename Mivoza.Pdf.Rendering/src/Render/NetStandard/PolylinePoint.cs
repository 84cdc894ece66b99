/*
 * A polyline vertex. IsDistinctFrom measures the Euclidean distance to another point, stores it in
 * this point's Distance as a side effect, and reports whether that distance exceeds
 * DuplicateTolerance.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	internal class PolylinePoint
	{
		internal PolylinePoint(double x, double y)
		{
			this.X = x;
			this.Y = y;
			this.Distance = 0.0;
		}

		internal bool IsDistinctFrom(PolylinePoint other)
		{
			double dx = other.X - this.X;
			double dy = other.Y - this.Y;
			this.Distance = System.Math.Sqrt(dx * dx + dy * dy);
			return this.Distance > PolylinePoint.DuplicateTolerance;
		}

		internal const double DuplicateTolerance = 9.9999998245167E-15;

		internal double X;

		internal double Y;

		internal double Distance;
	}
}

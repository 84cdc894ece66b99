/*
 * A polyline point that also carries an integer of flag bits.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	internal class FlaggedVertex : PolylinePoint
	{
		internal FlaggedVertex(double x, double y, int flags) : base(x, y)
		{
			this.Flags = flags;
		}

		internal int Flags;
	}
}

/*
 * Holds two float coordinates and an integer flag set; only its own private constructors can
 * create an instance.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	internal class FlaggedPointF
	{
		private FlaggedPointF()
		{
		}

		private FlaggedPointF(float x, float y, int flags = 0)
		{
			this.address = x;
			this.previousAddress = y;
			this.outputMap = flags;
		}

		internal float address;

		internal float previousAddress;

		internal int outputMap;
	}
}

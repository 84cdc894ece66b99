namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Base class whose virtual members do nothing or return 0.
	/// </summary>
	internal class DriveAttribute
	{
		public DriveAttribute()
		{
		}

		internal virtual int SelectActivity(ref double x, ref double y)
		{
			return 0;
		}

		internal virtual void UpdateAction(int value)
		{
		}
	}
}

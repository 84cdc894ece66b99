namespace Mivoza.Pdf.Render.NetStandard
{
	internal class NetworkEditor
	{
		internal NetworkEditor(double x, double y)
		{
			this.previousAddress = x;
			this.outputMap = y;
			this.containerSet = 0.0;
		}

		/// <summary>
		/// Stores the distance to the other point in containerSet and returns true only when it is
		/// above the tolerance.
		/// </summary>
		internal bool CloneBuilder(NetworkEditor other)
		{
			double dx = other.previousAddress - this.previousAddress;
			double dy = other.outputMap - this.outputMap;
			this.containerSet = System.Math.Sqrt(dx * dx + dy * dy);
			return this.containerSet > NetworkEditor.address;
		}

		/// <summary>
		/// Points closer together than this tolerance count as duplicates.
		/// </summary>
		internal const double address = 9.9999998245167E-15;

		internal double previousAddress;

		internal double outputMap;

		internal double containerSet;
	}
}

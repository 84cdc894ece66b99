/*
 * Base type whose four virtual members do nothing by default, so each can be overridden on its
 * own.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	internal class VertexStorage
	{
		public VertexStorage()
		{
		}

		internal virtual void AllocateDockingPane(double x, double y, int value)
		{
		}

		internal virtual void AttachProject(int value)
		{
		}

		/// <summary>
		/// Leaves x and y unchanged and returns 0.
		/// </summary>
		internal virtual int QuoteBitmap(ref double x, ref double y)
		{
			return 0;
		}

		internal virtual void UncheckStore()
		{
		}
	}
}

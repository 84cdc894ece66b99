/*
 * Base for vertex producers; its defaults rewind nothing and always return 0.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	internal class VertexSource
	{
		public VertexSource()
		{
		}

		internal virtual int NextVertex(ref double x, ref double y)
		{
			return 0;
		}

		internal virtual void Rewind(int value)
		{
		}
	}
}

using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Base subtable. The -1 and null results mark a kind that does not override the transform.
	/// </summary>
	internal class ViewStream : OtfTable
	{
		public ViewStream()
		{
		}

		internal virtual int DisposeBookmark(int address)
		{
			return -1;
		}

		internal virtual ushort[] CloneDevice(params ushort[] address)
		{
			return null;
		}
	}
}

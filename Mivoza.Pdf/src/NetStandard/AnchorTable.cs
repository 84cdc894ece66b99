using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// An OpenType anchor table: a point a glyph attaches at, in font units.
	/// </summary>
	internal class AnchorTable : OtfTable
	{
		private short x;
		private short y;

		/// <summary>
		/// Reads an anchor table (formats 1 to 3; the contour point and device tables of formats 2
		/// and 3 are not used).
		/// </summary>
		internal static AnchorTable Read(Stream stream)
		{
			AnchorTable d = new AnchorTable();
			ReadUInt16(stream, ref d.isValid);	// format
			d.x = ReadInt16(stream, ref d.isValid);
			d.y = ReadInt16(stream, ref d.isValid);
			return d;
		}
	}
}

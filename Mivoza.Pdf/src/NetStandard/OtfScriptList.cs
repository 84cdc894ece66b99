using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// The script list of a GSUB or GPOS table: the script tags the font supports, each with the
	/// offset of its script table.
	/// </summary>
	internal class OtfScriptList : OtfTable
	{
		private uint[] scriptTags;
		private ushort[] scriptOffsets;

		/// <summary>
		/// Reads the script list at the stream position.
		/// </summary>
		internal static OtfScriptList Read(Stream stream, int length)
		{
			long start = stream.Position;
			OtfScriptList d = new OtfScriptList();
			if (length > 0)
			{
				d.IsValid = start + length <= stream.Length;
			}
			ushort count = ReadUInt16(stream, ref d.isValid);
			d.scriptTags = new uint[count];
			d.scriptOffsets = new ushort[count];
			for (int i = 0; i < count && d.isValid; i++)
			{
				d.scriptTags[i] = ReadUInt32(stream, ref d.isValid);
				d.scriptOffsets[i] = ReadUInt16(stream, ref d.isValid);
			}
			return d;
		}
	}
}

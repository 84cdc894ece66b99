using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// An OpenType coverage table: the glyphs a lookup applies to, each with its coverage index.
	/// </summary>
	internal class CoverageTable : OtfTable
	{
		private Dictionary<int, int> coverage = new Dictionary<int, int>();

		/// <summary>
		/// Reads a coverage table (format 1: glyph list, format 2: glyph ranges).
		/// </summary>
		internal static CoverageTable Read(Stream stream)
		{
			CoverageTable d = new CoverageTable();
			ushort format = ReadUInt16(stream, ref d.isValid);
			ushort count = ReadUInt16(stream, ref d.isValid);
			if (format == 1)
			{
				for (int i = 0; i < count && d.isValid; i++)
				{
					d.coverage[ReadUInt16(stream, ref d.isValid)] = i;
				}
			}
			else if (format == 2)
			{
				for (int i = 0; i < count && d.isValid; i++)
				{
					ushort startGlyph = ReadUInt16(stream, ref d.isValid);
					ushort endGlyph = ReadUInt16(stream, ref d.isValid);
					ushort startIndex = ReadUInt16(stream, ref d.isValid);
					for (int g = startGlyph; g <= endGlyph && d.isValid; g++)
					{
						d.coverage[g] = startIndex + g - startGlyph;
					}
				}
			}
			return d;
		}

		/// <summary>
		/// The coverage index of the glyph, or -1 when the table does not cover it.
		/// </summary>
		internal int GetCoverageIndex(int glyph)
		{
			int index;
			return coverage.TryGetValue(glyph, out index) ? index : -1;
		}
	}
}

using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// An OpenType class definition table: the class of each glyph (0 for glyphs not listed).
	/// </summary>
	internal class OtfClassDefinition : OtfTable
	{
		private Dictionary<int, int> classes = new Dictionary<int, int>();

		/// <summary>
		/// Reads a class definition table (format 1: class array, format 2: class ranges).
		/// </summary>
		internal static OtfClassDefinition Read(Stream stream)
		{
			OtfClassDefinition d = new OtfClassDefinition();
			ushort format = ReadUInt16(stream, ref d.isValid);
			if (format == 1)
			{
				ushort startGlyph = ReadUInt16(stream, ref d.isValid);
				ushort count = ReadUInt16(stream, ref d.isValid);
				for (int i = 0; i < count && d.isValid; i++)
				{
					d.classes[startGlyph + i] = ReadUInt16(stream, ref d.isValid);
				}
			}
			else if (format == 2)
			{
				ushort count = ReadUInt16(stream, ref d.isValid);
				for (int i = 0; i < count && d.isValid; i++)
				{
					ushort startGlyph = ReadUInt16(stream, ref d.isValid);
					ushort endGlyph = ReadUInt16(stream, ref d.isValid);
					ushort glyphClass = ReadUInt16(stream, ref d.isValid);
					for (int g = startGlyph; g <= endGlyph && d.isValid; g++)
					{
						d.classes[g] = glyphClass;
					}
				}
			}
			return d;
		}

		/// <summary>
		/// The class of the glyph.
		/// </summary>
		internal int GetClass(int glyph)
		{
			int glyphClass;
			return classes.TryGetValue(glyph, out glyphClass) ? glyphClass : 0;
		}
	}
}

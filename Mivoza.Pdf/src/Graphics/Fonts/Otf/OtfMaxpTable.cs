/*
 * Reads just the version and glyph count from the start of a maxp table, leaving the stream 6
 * bytes past where it began; the table's later fields are not read.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	/// <summary>
	/// Represents a OpenType Maximum Profile table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OtfMaxpTable : OtfTable
	{
		private UInt32 version;
		private UInt16 numGlyphs;

		internal OtfMaxpTable() : base()
		{
			this.tag = 0x6D617870;  // "maxp"
		}

		internal UInt32 Version { get { return this.version; } set { this.version = value; } }

		/// <summary>
		/// number of glyphs in the font 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public UInt16 NumGlyphs { get { return this.numGlyphs; } set { this.numGlyphs = value; } }

		internal static OtfMaxpTable Read(Stream stream, uint tableLength)
		{
			long y = stream.Position;
			
			OtfMaxpTable d = new OtfMaxpTable();

			// As in the other table readers, a zero length skips the bounds check, and the two
			// reads below run whether or not the check passed.
			if (tableLength > 0)
			{
				d.IsValid = y + tableLength <= stream.Length;
			}

			d.version = OtfTable.ReadUInt32(stream, ref d.isValid);
			d.numGlyphs = OtfTable.ReadUInt16(stream, ref d.isValid);

			return d;
		}

	}
}

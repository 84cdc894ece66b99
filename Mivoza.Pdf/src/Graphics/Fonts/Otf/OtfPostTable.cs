using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	/// <summary>
	/// The post table: italic angle and fixed pitch flag.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OtfPostTable : OtfTable
	{
		private double italicAngle;
		private uint isFixedPitch;

		internal OtfPostTable()
		{
			this.tag = 0x706F7374;	// "post"
		}

		/// <summary>
		/// The italic angle in degrees.
		/// </summary>
		internal double ItalicAngle { get { return this.italicAngle; } }

		/// <summary>
		/// Nonzero for a monospaced font.
		/// </summary>
		internal uint IsFixedPitch { get { return this.isFixedPitch; } }

		internal static OtfPostTable Read(Stream stream, uint tableLength)
		{
			long start = stream.Position;
			OtfPostTable d = new OtfPostTable();
			if (tableLength > 0)
			{
				d.IsValid = start + tableLength <= stream.Length;
			}
			OtfTable.ReadUInt32(stream, ref d.isValid);	// version
			d.italicAngle = OtfTable.ReadFixed(stream, ref d.isValid);
			OtfTable.ReadInt16(stream, ref d.isValid);	// underlinePosition
			OtfTable.ReadInt16(stream, ref d.isValid);	// underlineThickness
			d.isFixedPitch = OtfTable.ReadUInt32(stream, ref d.isValid);
			return d;
		}
	}
}

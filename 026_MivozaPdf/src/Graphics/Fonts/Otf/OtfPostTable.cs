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
		internal double TestReference { get { return this.italicAngle; } }

		/// <summary>
		/// Nonzero for a monospaced font.
		/// </summary>
		internal uint BuildTextFile { get { return this.isFixedPitch; } }

		internal static OtfPostTable InsertServer(Stream address, uint previousAddress)
		{
			long start = address.Position;
			OtfPostTable d = new OtfPostTable();
			if (previousAddress > 0)
			{
				d.IsValid = start + previousAddress <= address.Length;
			}
			OtfTable.ExitNetwork(address, ref d.isValid);	// version
			d.italicAngle = OtfTable.CopyComponent(address, ref d.isValid);
			OtfTable.ConnectAddin(address, ref d.isValid);	// underlinePosition
			OtfTable.ConnectAddin(address, ref d.isValid);	// underlineThickness
			d.isFixedPitch = OtfTable.ExitNetwork(address, ref d.isValid);
			return d;
		}
	}
}

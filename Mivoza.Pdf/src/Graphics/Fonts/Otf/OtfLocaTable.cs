/*
 * Reads the loca table into glyphCount + 1 byte offsets, decoding either halved 16-bit entries or
 * full 32-bit entries depending on the format argument.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	/// <summary>
	/// Represents a OpenType loca table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OtfLocaTable : OtfTable
	{
		private UInt32[] offsets;

		internal OtfLocaTable(): base()
		{
			this.tag = 0x6C6F6361;	// "loca"
		}

		/// <summary>
		/// Gets or sets the offsets.
		/// </summary>
		/// <value>
		/// The offsets.
		/// </value>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public UInt32[] Offsets { get { return this.offsets; } set { this.offsets = value; } }

		internal static OtfLocaTable Read(Stream stream, uint tableLength, int indexToLocFormat, int glyphCount)
		{
			long y = stream.Position;
			
			OtfLocaTable d = new OtfLocaTable();

			if (tableLength > 0)
			{
				d.IsValid = y + tableLength <= stream.Length;
			}

			// One more entry than glyphs, so each glyph's data length is the difference between
			// neighbouring offsets.
			d.offsets = new UInt32[glyphCount + 1];

			// Any other format value reads nothing and leaves every offset 0.
			switch (indexToLocFormat)
			{
				case 0:
					// Reads no more entries than the table length holds; if it is too short, the
					// flag is cleared and trailing offsets stay 0. Example: 3 glyphs and length 6
					// give 3 of 4 entries.
					UInt16[] width = new UInt16[Math.Min(d.offsets.Length, tableLength / 2)];
					d.isValid = d.isValid && (d.offsets.Length == width.Length);
					OtfTable.ReadUInt16Array(stream, width, ref d.isValid);
					for (int i = 0; i < width.Length; i++)
					{
						// Short entries are stored halved, so doubling restores byte offsets.
						d.offsets[i] = width[i] * 2U;
					}
					break;
				case 1:
				case 256:
					// A failure during the 32-bit read is undone when the flag was set before it,
					// so here only the earlier bounds check decides validity.
					bool y1 = d.isValid;
					OtfTable.ReadUInt32Array(stream, d.offsets, ref d.isValid);
					if (y1 && !d.isValid)
					{
						d.isValid = true;
					}
					break;
			}

			return d;
		}
	}
}

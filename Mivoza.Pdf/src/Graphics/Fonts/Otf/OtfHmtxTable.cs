/*
 * Reads the first metricCount records of an hmtx table, storing each advance width both raw in
 * font units and rescaled to units per 1000 em.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	/// <summary>
	/// Represents a OpenType horizontal metric table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OtfHmtxTable : OtfTable
	{
		private UInt16[] scaledAdvanceWidths;
		private UInt16[] advanceWidths;

		internal OtfHmtxTable() : base()
		{
			this.tag = 0x686D7478;  // "hmtx"
		}

		internal UInt16[] ScaledAdvanceWidths { get { return this.scaledAdvanceWidths; } set { this.scaledAdvanceWidths = value; } }
		internal UInt16[] AdvanceWidths { get { return this.advanceWidths; } set { this.advanceWidths = value; } }

		internal static OtfHmtxTable Read(Stream stream, uint tableLength, int metricCount, int fontUnitsPerEm)
		{
			long y = stream.Position;
			
			OtfHmtxTable d = new OtfHmtxTable();

			if (tableLength > 0)
			{
				d.IsValid = y + tableLength <= stream.Length;
			}

			d.scaledAdvanceWidths = new UInt16[metricCount];
			d.advanceWidths = new UInt16[metricCount];

			// Each record is 4 bytes: an unsigned advance width followed by a signed side bearing
			// that is read only to move the stream on.
			for (int j = 0; j < metricCount; j++)
			{
				d.advanceWidths[j] = OtfTable.ReadUInt16(stream, ref d.isValid);
				// fontUnitsPerEm must be nonzero. Adding 0.5 before the truncating cast rounds
				// half up: 1229 units at 2048 per em gives 600.09 + 0.5, which becomes 600.
				d.scaledAdvanceWidths[j] = (UInt16)((d.advanceWidths[j] * 1000.0) / fontUnitsPerEm + 0.5);    //in PDF it is scaled to 1000-unit text space
				OtfTable.ReadInt16(stream, ref d.isValid);
			}

			return d;
		}
	}
}

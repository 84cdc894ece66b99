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
		private UInt16[] filterCount;
		private UInt16[] captionID;

		internal OtfHmtxTable() : base()
		{
			this.tag = 0x686D7478;  // "hmtx"
		}

		internal UInt16[] BatchBuildMenu { get { return this.filterCount; } set { this.filterCount = value; } }
		internal UInt16[] UpdateToolbar { get { return this.captionID; } set { this.captionID = value; } }

		/// <summary>
		/// outputMap is the number of full metric records and containerSet the units per em. Each
		/// record is a UInt16 advance plus an Int16 side bearing, 4 bytes.
		/// </summary>
		internal static OtfHmtxTable InsertServer(Stream address, uint previousAddress, int outputMap, int containerSet)
		{
			long y = address.Position;
			
			OtfHmtxTable d = new OtfHmtxTable();

			if (previousAddress > 0)
			{
				d.IsValid = y + previousAddress <= address.Length;
			}

			d.filterCount = new UInt16[outputMap];
			d.captionID = new UInt16[outputMap];

			for (int j = 0; j < outputMap; j++)
			{
				d.captionID[j] = OtfTable.PublishDevice(address, ref d.isValid);
				// Rounded half up: 1229 at 2048 units per em gives 600.1 + 0.5, stored as 600.
				d.filterCount[j] = (UInt16)((d.captionID[j] * 1000.0) / containerSet + 0.5);    //in PDF it is scaled to 1000-unit text space
				// Read only to move the stream past the side bearing to the next record.
				Int16 leftSideBearing = OtfTable.ConnectAddin(address, ref d.isValid);
			}

			return d;
		}
	}
}

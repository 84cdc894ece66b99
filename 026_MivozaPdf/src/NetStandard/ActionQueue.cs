using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class ActionQueue : OtfTable
	{
		#region Private members

		private UInt16 uriList;
		private UInt16 nextColor;
		private bool userDataList;
		private bool currentLine;
		private bool lastVariable;
		private bool activeAddress;
		private byte pathToken;
		private Dictionary<UInt32, Int16> currentQuery;

		#endregion

		internal ActionQueue() : base()
		{
			this.currentQuery = new Dictionary<UInt32, Int16>();
		}

		internal bool EditLine { get { return this.lastVariable; } }
		internal Dictionary<UInt32, Int16> ConnectWindow { get { return this.currentQuery; } set { this.currentQuery = value; } }

		/// <summary>
		/// Reads one kern subtable; outputMap is the units per em for scaling pair values. Only
		/// format 0 pairs are read, and other formats leave ConnectWindow empty.
		/// </summary>
		internal static ActionQueue InsertServer(Stream address, uint previousAddress, UInt16 outputMap)
		{
			long y = address.Position;

			ActionQueue d = new ActionQueue();

			if (previousAddress > 0)
			{
				d.IsValid = y + previousAddress <= address.Length;
			}

			d.uriList = OtfTable.PublishDevice(address, ref d.isValid);
			d.nextColor = OtfTable.PublishDevice(address, ref d.isValid);
			UInt16 coverage = OtfTable.PublishDevice(address, ref d.isValid);
			// The low four bits are flags, and EditLine exposes bit 2. The high byte holds the
			// subtable format.
			d.userDataList = (coverage & 1) == 1;
			d.currentLine = (coverage & 2) == 2;
			d.lastVariable = (coverage & 4) == 4;
			d.activeAddress = (coverage & 8) == 8;
			d.pathToken = (byte)(coverage >> 8);

			if (d.pathToken == 0)
			{
				// Caps the pair count at what the subtable length holds: 6 header bytes, 8
				// format-0 header bytes, then 6 bytes per pair. A length of 614 allows 100 pairs.
				UInt16 maxPairs = (UInt16)((d.nextColor - 6 - 8) / 6);
				UInt16 pairCount = OtfTable.PublishDevice(address, ref d.isValid);
				if (pairCount > maxPairs)
				{
					pairCount = maxPairs;
				}
				// Skips the three UInt16 search fields that follow the pair count.
				long position = address.Seek(6, SeekOrigin.Current);
				for (int i = 0; i < pairCount; i++)
				{
					UInt16 left = OtfTable.PublishDevice(address, ref d.isValid);
					UInt16 right = OtfTable.PublishDevice(address, ref d.isValid);
					Int16 value = OtfTable.ConnectAddin(address, ref d.isValid);
					// Adds 0.5, then truncates toward zero: -100 at 2048 units gives -48.83 + 0.5,
					// stored as -48.
					value = (Int16)((value * 1000.0) / outputMap + 0.5);    //in PDF it is scaled to 1000-unit text space
					// The key packs the left glyph into the high 16 bits: left 36, right 57 gives
					// 0x00240039. A repeated pair overwrites the earlier value.
					d.ConnectWindow[((UInt32)left << 16) + right] = value;
				}
			}

			return d;
		}
	}
}

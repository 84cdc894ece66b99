/*
 * Parses one subtable of a kern table into a map of kerning pairs scaled to 1000 units per em. It
 * reads the subtable header, decodes the coverage bits, and for format 0 reads the pair list;
 * other formats leave the map empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class OtfKernSubtable : OtfTable
	{
		#region Private members

		private UInt16 version;
		private UInt16 length;
		private bool horizontal;
		private bool minimum;
		private bool crossStream;
		private bool overrides;
		private byte format;
		private Dictionary<UInt32, Int16> kerningPairs;

		#endregion

		internal OtfKernSubtable() : base()
		{
			this.kerningPairs = new Dictionary<UInt32, Int16>();
		}

		internal bool IsCrossStream { get { return this.crossStream; } }
		internal Dictionary<UInt32, Int16> KerningPairs { get { return this.kerningPairs; } set { this.kerningPairs = value; } }

		internal static OtfKernSubtable Read(Stream stream, uint subtableLength, UInt16 unitsPerEm)
		{
			long y = stream.Position;

			OtfKernSubtable d = new OtfKernSubtable();

			if (subtableLength > 0)
			{
				d.IsValid = y + subtableLength <= stream.Length;
			}

			d.version = OtfTable.ReadUInt16(stream, ref d.isValid);
			d.length = OtfTable.ReadUInt16(stream, ref d.isValid);
			UInt16 coverage = OtfTable.ReadUInt16(stream, ref d.isValid);
			// Bit 0 marks horizontal data, bit 1 minimum values, bit 2 cross-stream and bit 3
			// override; the high byte holds the format.
			d.horizontal = (coverage & 1) == 1;
			d.minimum = (coverage & 2) == 2;
			d.crossStream = (coverage & 4) == 4;
			d.overrides = (coverage & 8) == 8;
			d.format = (byte)(coverage >> 8);

			if (d.format == 0)
			{
				// The pair count is capped to what the subtable length can hold. The 6 header
				// bytes and the 8 bytes of pair-list header are removed, and each pair takes 6
				// bytes, so a length of 50 allows 6 pairs.
				UInt16 maxPairs = (UInt16)((d.length - 6 - 8) / 6);
				UInt16 pairCount = OtfTable.ReadUInt16(stream, ref d.isValid);
				if (pairCount > maxPairs)
				{
					pairCount = maxPairs;
				}
				// Skips the three remaining pair-list header fields that follow the count.
				stream.Seek(6, SeekOrigin.Current);
				for (int i = 0; i < pairCount; i++)
				{
					UInt16 left = OtfTable.ReadUInt16(stream, ref d.isValid);
					UInt16 right = OtfTable.ReadUInt16(stream, ref d.isValid);
					Int16 value = OtfTable.ReadInt16(stream, ref d.isValid);
					// Rounds by adding 0.5 and then truncating toward zero: 100 at 2048 units per
					// em gives 49, and -50 gives -23.
					value = (Int16)((value * 1000.0) / unitsPerEm + 0.5);    //in PDF it is scaled to 1000-unit text space
					// The key packs the left glyph into the high 16 bits and the right glyph into
					// the low 16 bits, so 3 and 5 give 196613. A repeated pair overwrites the
					// earlier value.
					d.KerningPairs[((UInt32)left << 16) + right] = value;
				}
			}

			return d;
		}
	}
}

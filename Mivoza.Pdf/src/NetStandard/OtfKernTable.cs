/*
 * Reads a kern table from the stream's current position: a 16-bit version, a 16-bit subtable
 * count, and then that many subtables read back to back through OtfKernSubtable.Read.
 * HasCrossStream then answers from the parsed subtables.
 */
using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class OtfKernTable : OtfTable
	{
		#region Private members

		private UInt16 version;
		private OtfKernSubtable[] subtables;

		#endregion

		internal OtfKernTable() : base()
		{
			this.tag = 0x6B65726E;  // "kern"
		}

		internal OtfKernSubtable[] Subtables { get { return this.subtables; } }

		/// <summary>
		/// Linear scan over subtables, which only Read sets, so this needs an instance built by
		/// Read.
		/// </summary>
		internal bool HasCrossStream { get { for (int i = 0; i < subtables.Length; i++) { if (subtables[i].IsCrossStream) { return true; } } return false; } }

		internal static OtfKernTable Read(Stream stream, uint length, UInt16 unitsPerEm)
		{
			long y = stream.Position;
			
			OtfKernTable d = new OtfKernTable();

			if (length > 0)
			{
				// The bounds check runs only when a length is given; with 0, IsValid keeps its
				// default.
				d.IsValid = y + length <= stream.Length;
			}

			d.version = OtfTable.ReadUInt16(stream, ref d.isValid);
			UInt16 lookupCount = OtfTable.ReadUInt16(stream, ref d.isValid);
			d.subtables = new OtfKernSubtable[lookupCount];
			for (int i = 0; i < lookupCount; i++)
			{
				// Subtables are passed length 0, so none gets its own bounds check.
				d.subtables[i] = OtfKernSubtable.Read(stream, 0, unitsPerEm);
			}

			return d;
		}
	}
}

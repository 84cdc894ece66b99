/*
 * Parses an OpenType head table from the stream's current position into fields exposed through
 * properties, with units per em and the bounding box public and the rest internal. Read is the
 * only code here that fills the fields. It creates a table, checks that the declared length fits
 * inside the stream, then reads every field in file order, leaving the stream just past the last
 * one. All reads share one validity flag passed by reference, so the result reports on the table
 * as a whole.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	/// <summary>
	/// Represents an OpenType font head table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OtfHeadTable : OtfTable
	{
		#region Private members

		private UInt16 majorVersion;
		private UInt16 minorVersion;
		private Double fontRevision;
		private UInt32 checkSumAdjustment;
		private UInt32 magicNumber;
		private UInt16 flags;
		private UInt16 unitsPerEm;

		/// <summary>
		/// Read does not assign these two, so they keep their default of 0 unless set through the
		/// properties.
		/// </summary>
		private Double created;
		private Double modified;
		private Int16 xMin;
		private Int16 yMin;
		private Int16 xMax;
		private Int16 yMax;
		private UInt16 macStyle;
		private UInt16 lowestRecPPEM;
		private Int16 fontDirectionHint;
		private Int16 indexToLocFormat;
		private Int16 glyphDataFormat;


		#endregion

		internal OtfHeadTable()
		{
			this.tag = 0x68656164;	// "head"
		}

		internal UInt16 MajorVersion { get { return this.majorVersion; } set { this.majorVersion = value; } }
		internal UInt16 MinorVersion { get { return this.minorVersion; } set { this.minorVersion = value; } }
		internal Double FontRevision { get { return this.fontRevision; } set { this.fontRevision = value; } }
		internal UInt32 CheckSumAdjustment { get { return this.checkSumAdjustment; } set { this.checkSumAdjustment = value; } }
		internal UInt32 MagicNumber { get { return this.magicNumber; } set { this.magicNumber = value; } }
		internal UInt16 Flags { get { return this.flags; } set { this.flags = value; } }

		/// <summary>
		/// Defines number of unit per EM.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public UInt16 UnitsPerEm { get { return this.unitsPerEm; } set { this.unitsPerEm = value; } }

		internal Double Created { get { return this.created; } set { this.created = value; } }
		internal Double Modified { get { return this.modified; } set { this.modified = value; } }

		/// <summary>
		/// Defines the glyph bounding box minimum X value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Int16 XMin { get { return this.xMin; } set { this.xMin = value; } }


		/// <summary>
		/// Defines the glyph bounding box minimum Y value
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Int16 YMin { get { return this.yMin; } set { this.yMin = value; } }


		/// <summary>
		/// Defines the glyph bounding box maximum X value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Int16 XMax { get { return this.xMax; } set { this.xMax = value; } }


		/// <summary>
		/// Defines the glyph bounding box maximum Y value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Int16 YMax { get { return this.yMax; } set { this.yMax = value; } }

		internal UInt16 MacStyle { get { return this.macStyle; } set { this.macStyle = value; } }
		internal UInt16 LowestRecPPEM { get { return this.lowestRecPPEM; } set { this.lowestRecPPEM = value; } }
		internal Int16 FontDirectionHint { get { return this.fontDirectionHint; } set { this.fontDirectionHint = value; } }
		internal Int16 IndexToLocFormat { get { return this.indexToLocFormat; } set { this.indexToLocFormat = value; } }
		internal Int16 GlyphDataFormat { get { return this.glyphDataFormat; } set { this.glyphDataFormat = value; } }

		internal static OtfHeadTable Read(Stream stream, uint tableLength)
		{
			// Start offset, kept to check that the declared table length fits in the stream.
			long y = stream.Position;
			
			OtfHeadTable d = new OtfHeadTable();

			// A zero length skips the bounds check, leaving the validity flag at whatever the base
			// type starts with. Example: start 100, length 54 and stream length 150 give 154 >
			// 150, so the table is marked invalid, yet every field below is still read.
			if (tableLength > 0)
			{
				d.IsValid = y + tableLength <= stream.Length;
			}

			// Field order and widths follow the head layout exactly, spanning 54 bytes in all;
			// reordering or dropping a read shifts every later field.
			d.majorVersion = OtfTable.ReadUInt16(stream, ref d.isValid);
			d.minorVersion = OtfTable.ReadUInt16(stream, ref d.isValid);
			d.fontRevision = OtfTable.ReadFixed(stream, ref d.isValid);
			d.checkSumAdjustment = OtfTable.ReadUInt32(stream, ref d.isValid);
			d.magicNumber = OtfTable.ReadUInt32(stream, ref d.isValid);
			d.flags = OtfTable.ReadUInt16(stream, ref d.isValid);
			// Stored as read with no range check, so a zero value is kept.
			d.unitsPerEm = OtfTable.ReadUInt16(stream, ref d.isValid);
			// These four 32-bit reads step over 16 bytes, the two 64-bit date values of the
			// layout, without storing them.
			OtfTable.ReadUInt32(stream, ref d.isValid);
			OtfTable.ReadUInt32(stream, ref d.isValid);
			OtfTable.ReadUInt32(stream, ref d.isValid);
			OtfTable.ReadUInt32(stream, ref d.isValid);
			d.xMin = OtfTable.ReadInt16(stream, ref d.isValid);
			d.yMin = OtfTable.ReadInt16(stream, ref d.isValid);
			d.xMax = OtfTable.ReadInt16(stream, ref d.isValid);
			d.yMax = OtfTable.ReadInt16(stream, ref d.isValid);
			d.macStyle = OtfTable.ReadUInt16(stream, ref d.isValid);
			d.lowestRecPPEM = OtfTable.ReadUInt16(stream, ref d.isValid);
			d.fontDirectionHint = OtfTable.ReadInt16(stream, ref d.isValid);
			d.indexToLocFormat = OtfTable.ReadInt16(stream, ref d.isValid);
			d.glyphDataFormat = OtfTable.ReadInt16(stream, ref d.isValid);

			return d;
		}
	}
}

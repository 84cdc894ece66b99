/*
 * Holds the fields of an OpenType hhea table, read in file order by Read, together with the units
 * per em passed to the constructor. The Scaled properties turn font-unit metrics into thousandths
 * of an em using integer arithmetic, so results are truncated rather than rounded. The remaining
 * properties expose the raw 16-bit values unchanged.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
	/// <summary>
	/// Represents a OpenType horizontal header table.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class OtfHheaTable : OtfTable
	{
		#region Private members

		/// <summary>
		/// Units per em of the font and the divisor of every Scaled property. It must be nonzero,
		/// since the division is done on integers.
		/// </summary>
		private int unitsPerEm;

		private UInt16 majorVersion;
		private UInt16 minorVersion;
		private Int16 ascender;
		private Int16 descender;
		private Int16 lineGap;
		private UInt16 advanceWidthMax;
		private Int16 minLeftSideBearing;
		private Int16 minRightSideBearing;
		private Int16 xMaxExtent;
		private Int16 caretSlopeRise;
		private Int16 caretSlopeRun;
		private Int16 caretOffset;
		private Int16 reserved1;
		private Int16 reserved2;
		private Int16 reserved3;
		private Int16 reserved4;
		private Int16 metricDataFormat;
		/// <summary>
		/// Number of advance-width and side-bearing pairs in the font's hmtx table, per the
		/// OpenType layout.
		/// </summary>
		private UInt16 numberOfHMetrics;

		#endregion

		internal OtfHheaTable(int fontUnitsPerEm) : base()
		{
			this.tag = 0x68686561;  // "hhea"

			this.unitsPerEm = fontUnitsPerEm;
		}

		internal ushort MajorVersion { get { return this.majorVersion; } set { this.majorVersion = value; } }
		internal ushort MinorVersion { get { return this.minorVersion; } set { this.minorVersion = value; } }

		/// <summary>
		/// Ascender value. Indicates distance above the baseline for the highest ascender.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Int16 Ascender { get { return this.ascender; } set { this.ascender = value; } }
		/// <summary>
		/// Computed as value * 1000 / unitsPerEm with integer division: an ascender of 1638 at 2048
		/// units per em gives 799.
		/// </summary>
		internal int ScaledAscender { get { return (this.ascender * 1000 / unitsPerEm); } }

		/// <summary>
		/// Descender value. Indicates distance below baseline for the lowest descender.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Int16 Descender { get { return this.descender; } set { this.descender = value; } }
		/// <summary>
		/// Integer division truncates toward zero, so a descender of -410 at 2048 units per em
		/// gives -200, not -201.
		/// </summary>
		internal int ScaledDescender { get { return (this.descender * 1000) / unitsPerEm; } }

		/// <summary>
		/// Line gap value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Int16 LineGap { get { return this.lineGap; } set { this.lineGap = value; } }
		internal int ScaledLineGap { get { return (this.lineGap * 1000) / unitsPerEm; } }

		/// <summary>
		/// Maximum advanced width value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public UInt16 AdvanceWidthMax { get { return this.advanceWidthMax; } set { this.advanceWidthMax = value; } }
		/// <summary>
		/// advanceWidthMax is unsigned and at most 65535, so the product, up to 65535000, still
		/// fits an int.
		/// </summary>
		internal int ScaledAdvanceWidthMax { get { return (this.advanceWidthMax * 1000) / unitsPerEm; } }

		internal Int16 MinLeftSideBearing { get { return this.minLeftSideBearing; } set { this.minLeftSideBearing = value; } }
		internal int ScaledMinLeftSideBearing { get { return (this.minLeftSideBearing * 1000) / unitsPerEm; } }

		internal Int16 MinRightSideBearing { get { return this.minRightSideBearing; } set { this.minRightSideBearing = value; } }
		internal int ScaledMinRightSideBearing { get { return (this.minRightSideBearing * 1000) / unitsPerEm; } }

		internal Int16 XMaxExtent { get { return this.xMaxExtent; } set { this.xMaxExtent = value; } }
		internal int ScaledXMaxExtent { get { return (this.xMaxExtent * 1000) / unitsPerEm; } }

		internal Int16 CaretSlopeRise { get { return this.caretSlopeRise; } set { this.caretSlopeRise = value; } }
		internal Int16 CaretSlopeRun { get { return this.caretSlopeRun; } set { this.caretSlopeRun = value; } }
		internal Int16 CaretOffset { get { return this.caretOffset; } set { this.caretOffset = value; } }
		internal Int16 Reserved1 { get { return this.reserved1; } set { this.reserved1 = value; } }
		internal Int16 Reserved2 { get { return this.reserved2; } set { this.reserved2 = value; } }
		internal Int16 Reserved3 { get { return this.reserved3; } set { this.reserved3 = value; } }
		internal Int16 Reserved4 { get { return this.reserved4; } set { this.reserved4 = value; } }
		internal Int16 MetricDataFormat { get { return this.metricDataFormat; } set { this.metricDataFormat = value; } }
		internal UInt16 NumberOfHMetrics { get { return this.numberOfHMetrics; } set { this.numberOfHMetrics = value; } }

		internal static OtfHheaTable Read(Stream stream, uint tableLength, int fontUnitsPerEm)
		{
			// Start offset of the table, used only for the length check.
			long y = stream.Position;

			OtfHheaTable d = new OtfHheaTable(fontUnitsPerEm);

			// A length of 0 skips the check and leaves IsValid as the base class set it. Otherwise
			// the table must end within the stream.
			if (tableLength > 0)
			{
				d.IsValid = y + tableLength <= stream.Length;
			}

			// Eighteen 16-bit fields, 36 bytes, are read in the order of the hhea layout. Each
			// read takes the isValid flag by reference, and all fields are read even when the
			// length check has failed.
			d.majorVersion = ReadUInt16(stream, ref d.isValid);
			d.minorVersion = ReadUInt16(stream, ref d.isValid);
			d.ascender = ReadInt16(stream, ref d.isValid);
			d.descender = ReadInt16(stream, ref d.isValid);
			d.lineGap = ReadInt16(stream, ref d.isValid);
			d.advanceWidthMax = ReadUInt16(stream, ref d.isValid);
			d.minLeftSideBearing = ReadInt16(stream, ref d.isValid);
			d.minRightSideBearing = ReadInt16(stream, ref d.isValid);
			d.xMaxExtent = ReadInt16(stream, ref d.isValid);
			d.caretSlopeRise = ReadInt16(stream, ref d.isValid);
			d.caretSlopeRun = ReadInt16(stream, ref d.isValid);
			d.caretOffset = ReadInt16(stream, ref d.isValid);
			d.reserved1 = ReadInt16(stream, ref d.isValid);
			d.reserved2 = ReadInt16(stream, ref d.isValid);
			d.reserved3 = ReadInt16(stream, ref d.isValid);
			d.reserved4 = ReadInt16(stream, ref d.isValid);
			d.metricDataFormat = ReadInt16(stream, ref d.isValid);
			d.numberOfHMetrics = ReadUInt16(stream, ref d.isValid);

			return d;
		}
	}
}

/*
 * Reads a color palette table and looks colors up in it. Read takes the header, then the
 * first-record index of each palette, then the shared array of color records. GetColor adds a
 * palette's first-record index to an entry index to reach a record.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class ColorPaletteTable : OtfTable
{
	private ushort version;

	private ushort paletteEntryCount;

	private uint[] colorRecords;

	private ushort[] colorRecordIndices;

	internal uint[] ColorRecords => colorRecords;

	internal ColorPaletteTable()
	{
		tag = 1129333068u;
	}

	internal static ColorPaletteTable Read(Stream stream, uint length)
	{
		long position = stream.Position;
		ColorPaletteTable symbolFactory = new ColorPaletteTable();
		if (length > 0)
		{
			// With a nonzero length, the table counts as valid only if it ends within the stream;
			// a length of 0 skips this check.
			symbolFactory.IsValid = position + length <= stream.Length;
		}
		symbolFactory.version = ReadUInt16(stream, ref symbolFactory.isValid);
		symbolFactory.paletteEntryCount = ReadUInt16(stream, ref symbolFactory.isValid);
		// One first-record index per palette, read right after the header.
		ushort indexCount = ReadUInt16(stream, ref symbolFactory.isValid);
		symbolFactory.colorRecordIndices = new ushort[indexCount];
		ushort valueCount = ReadUInt16(stream, ref symbolFactory.isValid);
		symbolFactory.colorRecords = new uint[valueCount];
		uint valuesOffset = ReadUInt32(stream, ref symbolFactory.isValid);
		ReadUInt16Array(stream, symbolFactory.colorRecordIndices, ref symbolFactory.isValid);
		// The records offset counts from the table start, so the seek adds it to position.
		_ = stream.Seek(position + valuesOffset, SeekOrigin.Begin);
		ReadUInt32Array(stream, symbolFactory.colorRecords, ref symbolFactory.isValid);
		return symbolFactory;
	}

	/// <summary>
	/// Example: with indices {0, 4}, palette 1, entry 2 gives record 6; an index outside either
	/// array raises IndexOutOfRangeException.
	/// </summary>
	internal uint GetColor(int paletteIndex, int entryIndex)
	{
		int index = colorRecordIndices[paletteIndex] + entryIndex;
		return colorRecords[index];
	}
}

/*
 * Parses one bitmap-size record of a CBLC-style bitmap location table, together with the index
 * subtable array it points to. The fixed fields are read in stored order from the current
 * position. The stream then jumps to the array, whose offset is relative to the enclosing table's
 * start, passed in as tableStart. The glyph range and the index subtables are what OtfCblcTable
 * uses to locate glyphs; the other fields are only stored.
 */
using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class OtfBitmapSize : OtfTable
{
	private uint indexTablesSize;

	private uint indexSubtableCount;

	private OtfSbitLineMetrics horizontalMetrics;

	private OtfSbitLineMetrics verticalMetrics;

	private ushort startGlyphIndex;

	private ushort endGlyphIndex;

	private byte ppemX;

	private byte ppemY;

	private byte bitDepth;

	private byte flags;

	private IndexSubtableArray[] indexSubtables;

	internal ushort StartGlyphIndex => startGlyphIndex;

	internal ushort EndGlyphIndex => endGlyphIndex;

	internal IndexSubtableArray[] IndexSubtables => indexSubtables;

	internal OtfBitmapSize()
	{
	}

	internal static OtfBitmapSize Read(Stream stream, uint length, uint tableStart)
	{
		long position = stream.Position;
		OtfBitmapSize builderTree = new OtfBitmapSize();
		// A zero length skips this up-front check that the record fits in the stream.
		if (length > 0)
		{
			builderTree.IsValid = position + length <= stream.Length;
		}
		uint arrayOffset = ReadUInt32(stream, ref builderTree.isValid);
		builderTree.indexTablesSize = ReadUInt32(stream, ref builderTree.isValid);
		builderTree.indexSubtableCount = ReadUInt32(stream, ref builderTree.isValid);
		// One 32-bit field is read and discarded so that the fields after it are read from the
		// right place.
		ReadUInt32(stream, ref builderTree.isValid);
		builderTree.horizontalMetrics = OtfSbitLineMetrics.Read(stream, 0u);
		builderTree.verticalMetrics = OtfSbitLineMetrics.Read(stream, 0u);
		builderTree.startGlyphIndex = ReadUInt16(stream, ref builderTree.isValid);
		builderTree.endGlyphIndex = ReadUInt16(stream, ref builderTree.isValid);
		builderTree.ppemX = ReadByte(stream, ref builderTree.isValid);
		builderTree.ppemY = ReadByte(stream, ref builderTree.isValid);
		builderTree.bitDepth = ReadByte(stream, ref builderTree.isValid);
		builderTree.flags = ReadByte(stream, ref builderTree.isValid);
		_ = stream.Seek(tableStart + arrayOffset, SeekOrigin.Begin);
		// Each array entry takes 8 bytes, so the count is capped to the entries that fit before
		// the end of the stream. For example, stream length 1000, tableStart 100 and arrayOffset
		// 800 leave room for 12 entries; a stored count of 20 is cut to 12 and marks the record
		// invalid.
		long available = (stream.Length - ((long)tableStart + arrayOffset)) / 8;
		if (builderTree.indexSubtableCount > available)
		{
			builderTree.isValid = false;
			builderTree.indexSubtableCount = (uint)Math.Max(0L, available);
		}
		builderTree.indexSubtables = new IndexSubtableArray[builderTree.indexSubtableCount];
		for (uint index = 0u; index < builderTree.indexSubtableCount; index++)
		{
			// Each entry is read from its own 8-byte slot rather than sequentially, so its
			// position never depends on where the previous read left the stream. The array start
			// is passed as the base for the entry's own offsets.
			_ = stream.Seek(tableStart + arrayOffset + index * 8, SeekOrigin.Begin);
			builderTree.indexSubtables[index] = IndexSubtableArray.Read(stream, 0u, tableStart + arrayOffset);
		}
		return builderTree;
	}
}

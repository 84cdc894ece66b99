/*
 * Parses a CBLC-style bitmap location table and answers where a glyph's bitmap lives. Read takes
 * the version, the number of bitmap-size records and the records themselves. GetGlyphLocation
 * scans those records to turn a glyph id into an offset and an image format, the pair that
 * OtfCbdtTable.GetGlyphData takes.
 */
using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class OtfCblcTable : OtfTable
{
	private ushort majorVersion;

	private ushort minorVersion;

	private OtfBitmapSize[] bitmapSizes;

	internal OtfCblcTable()
	{
		tag = 1128418371u;
	}

	internal static OtfCblcTable Read(Stream stream, uint length)
	{
		long position = stream.Position;
		OtfCblcTable pageScope = new OtfCblcTable();
		if (length > 0)
		{
			pageScope.IsValid = position + length <= stream.Length;
		}
		pageScope.majorVersion = ReadUInt16(stream, ref pageScope.isValid);
		pageScope.minorVersion = ReadUInt16(stream, ref pageScope.isValid);
		uint tableCount = ReadUInt32(stream, ref pageScope.isValid);
		long remaining = stream.Length - stream.Position;
		// The count is bounded by the number of bytes remaining, which keeps a corrupt count from
		// allocating a huge array. For example, 10 bytes left and a count of 50 gives 10 records
		// and marks the table invalid.
		if (tableCount > remaining)
		{
			pageScope.isValid = false;
			tableCount = (uint)Math.Max(0L, remaining);
		}
		pageScope.bitmapSizes = new OtfBitmapSize[tableCount];
		for (int i = 0; i < tableCount; i++)
		{
			// Each record is given the table's start, so its array offset resolves against the
			// beginning of this table.
			pageScope.bitmapSizes[i] = OtfBitmapSize.Read(stream, 0u, (uint)position);
		}
		return pageScope;
	}

	internal void GetGlyphLocation(ushort glyphId, out uint dataOffset, out ushort imageFormat)
	{
		// Both outputs stay zero when no size and subtable cover the glyph, and format 0 makes
		// GetGlyphData return null.
		dataOffset = 0u;
		imageFormat = 0;
		for (int i = 0; i < bitmapSizes.Length; i++)
		{
			// The index subtables of a size are searched only when the size's glyph range holds
			// the glyph. If none of them covers it, the scan goes on to later sizes.
			if (bitmapSizes[i].StartGlyphIndex <= glyphId && glyphId <= bitmapSizes[i].EndGlyphIndex)
			{
				IndexSubtableArray[] cleanCommand = bitmapSizes[i].IndexSubtables;
				for (int j = 0; j < cleanCommand.Length; j++)
				{
					if (cleanCommand[j].FirstGlyph <= glyphId && glyphId <= cleanCommand[j].LastGlyph)
					{
						// The offset is the subtable's image data offset plus the value the
						// subtable gives for this glyph, counted from its first glyph.
						dataOffset = cleanCommand[j].Subtable.Header.ImageDataOffset + cleanCommand[j].Subtable.GetGlyphOffset(glyphId, cleanCommand[j].FirstGlyph);
						imageFormat = cleanCommand[j].Subtable.Header.ImageFormat;
						return;
					}
				}
			}
		}
	}
}

/*
 * Holds a CBDT-style bitmap data table as an in-memory copy and extracts one glyph's image bytes
 * and metrics from it. Read copies the table bytes into tableData and wraps them in a stream.
 * GetGlyphData then seeks within that copy using the offset and image format produced by
 * OtfCblcTable.GetGlyphLocation, so all offsets are relative to the table start.
 */
using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class OtfCbdtTable : OtfTable
{
	private const int windowInstance = 4;

	private MemoryStream tableStream;

	internal OtfCbdtTable()
	{
		tag = 1128416340u;
	}

	internal static OtfCbdtTable Read(Stream stream, uint length)
	{
		long position = stream.Position;
		OtfCbdtTable queueType = new OtfCbdtTable();
		if (length > 0)
		{
			queueType.IsValid = position + length <= stream.Length;
		}
		// The copy is clamped to the bytes left in the stream, so a stated length past the end
		// gives a shorter buffer instead of a read beyond the end.
		long tableLength = Math.Min((long)length, Math.Max(0L, stream.Length - position));
		queueType.tableData = new byte[tableLength];
		int bytesRead = stream.Read(queueType.tableData, 0, (int)tableLength);
		queueType.tableStream = new MemoryStream(queueType.tableData);
		return queueType;
	}

	internal byte[] GetGlyphData(uint dataOffset, ushort imageFormat, out SmallGlyphMetrics smallMetrics, out OtfBigGlyphMetrics bigMetrics)
	{
		smallMetrics = null;
		bigMetrics = null;
		byte[] data = null;
		bool isValid = true;
		tableStream.Seek(dataOffset, SeekOrigin.Begin);
		// Format 17 stores small metrics before the data, format 18 big metrics, and format 19
		// none. Any other format, including the 0 that GetGlyphLocation reports for an unlocated
		// glyph, leaves both metrics null and returns null.
		switch (imageFormat)
		{
		case 17:
			smallMetrics = SmallGlyphMetrics.Read(tableStream, 0u);
			data = ReadData(ref isValid);
			break;
		case 18:
			bigMetrics = OtfBigGlyphMetrics.Read(tableStream, 0u);
			data = ReadData(ref isValid);
			break;
		case 19:
			data = ReadData(ref isValid);
			break;
		}
		return data;
	}

	private byte[] ReadData(ref bool isValid)
	{
		// The data is prefixed by a 32-bit length, which is capped to what remains in the table: a
		// stated 500 bytes with only 120 left returns 120 bytes.
		long length = ReadUInt32(tableStream, ref isValid);
		long remaining = Math.Max(0L, tableStream.Length - tableStream.Position);
		byte[] data = new byte[Math.Min(length, remaining)];
		_ = tableStream.Read(data, 0, data.Length);
		return data;
	}
}

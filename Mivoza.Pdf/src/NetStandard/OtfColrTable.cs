/*
 * Parses a COLR-style color layer table: a header, base glyph records keyed by glyph id, and a
 * flat array of layer records. Both record blocks are located through offsets from the table start
 * and read sequentially. BaseGlyphRecords and LayerRecords then expose them to callers that map a
 * glyph to its layers.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class OtfColrTable : OtfTable
{
	private ushort version;

	private Dictionary<ushort, ColrBaseGlyphRecord> baseGlyphRecords;

	private ColrLayerRecord[] layerRecords;

	internal Dictionary<ushort, ColrBaseGlyphRecord> BaseGlyphRecords => baseGlyphRecords;

	internal ColrLayerRecord[] LayerRecords => layerRecords;

	internal OtfColrTable()
	{
		tag = 1129270354u;
		// The dictionary is created here so it is empty rather than null when the table has no
		// base glyph records.
		baseGlyphRecords = new Dictionary<ushort, ColrBaseGlyphRecord>();
	}

	internal static OtfColrTable Read(Stream stream, uint length)
	{
		long position = stream.Position;
		OtfColrTable activatorService = new OtfColrTable();
		if (length > 0)
		{
			activatorService.IsValid = position + length <= stream.Length;
		}
		activatorService.version = ReadUInt16(stream, ref activatorService.isValid);
		ushort recordCount = ReadUInt16(stream, ref activatorService.isValid);
		uint recordsOffset = ReadUInt32(stream, ref activatorService.isValid);
		uint layersOffset = ReadUInt32(stream, ref activatorService.isValid);
		ushort layerCount = ReadUInt16(stream, ref activatorService.isValid);
		// Both block offsets are relative to the table start held in position.
		_ = stream.Seek(position + recordsOffset, SeekOrigin.Begin);
		for (int i = 0; i < recordCount; i++)
		{
			ColrBaseGlyphRecord deploymentTree = ColrBaseGlyphRecord.Read(stream, 0);
			// A later record with the same glyph id replaces the earlier one.
			activatorService.baseGlyphRecords[deploymentTree.GlyphId] = deploymentTree;
		}
		activatorService.layerRecords = new ColrLayerRecord[layerCount];
		_ = stream.Seek(position + layersOffset, SeekOrigin.Begin);
		for (int j = 0; j < layerCount; j++)
		{
			activatorService.layerRecords[j] = ColrLayerRecord.Read(stream, 0);
		}
		return activatorService;
	}
}

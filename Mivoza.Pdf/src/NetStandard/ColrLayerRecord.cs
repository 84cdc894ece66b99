/*
 * Reads one four-byte layer record: the glyph ID drawn for the layer and its palette index.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class ColrLayerRecord : OtfTable
{
	private ushort glyphId;

	private ushort paletteIndex;

	internal ushort GlyphId => glyphId;

	internal ushort PaletteIndex => paletteIndex;

	internal ColrLayerRecord()
	{
	}

	internal static ColrLayerRecord Read(Stream stream, uint length)
	{
		ColrLayerRecord lineFactory = new ColrLayerRecord();
		// A length of 0 skips the bounds check; otherwise the record is valid only if it fits in
		// the rest of the stream.
		if (length > 0)
		{
			lineFactory.IsValid = stream.Position + length <= stream.Length;
		}
		lineFactory.glyphId = ReadUInt16(stream, ref lineFactory.isValid);
		lineFactory.paletteIndex = ReadUInt16(stream, ref lineFactory.isValid);
		return lineFactory;
	}
}

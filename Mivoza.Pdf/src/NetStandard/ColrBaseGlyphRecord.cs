/*
 * Reads one six-byte base glyph record: a glyph ID, the index of its first layer record and how
 * many layers follow from there.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class ColrBaseGlyphRecord : OtfTable
{
	private ushort glyphId;

	private ushort firstLayerIndex;

	private ushort layerCount;

	internal ushort GlyphId => glyphId;

	internal ushort FirstLayerIndex => firstLayerIndex;

	internal ushort LayerCount => layerCount;

	internal ColrBaseGlyphRecord()
	{
	}

	internal static ColrBaseGlyphRecord Read(Stream stream, uint length)
	{
		ColrBaseGlyphRecord deploymentTree = new ColrBaseGlyphRecord();
		// A nonzero length marks the record valid only if that many bytes remain in the stream
		// from the current position.
		if (length > 0)
		{
			deploymentTree.IsValid = stream.Position + length <= stream.Length;
		}
		deploymentTree.glyphId = ReadUInt16(stream, ref deploymentTree.isValid);
		deploymentTree.firstLayerIndex = ReadUInt16(stream, ref deploymentTree.isValid);
		deploymentTree.layerCount = ReadUInt16(stream, ref deploymentTree.isValid);
		return deploymentTree;
	}
}

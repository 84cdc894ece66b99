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

	internal static ColrBaseGlyphRecord Read(Stream address, uint previousAddress)
	{
		ColrBaseGlyphRecord deploymentTree = new ColrBaseGlyphRecord();
		if (previousAddress > 0)
		{
			deploymentTree.IsValid = address.Position + previousAddress <= address.Length;
		}
		deploymentTree.glyphId = ReadUInt16(address, ref deploymentTree.isValid);
		deploymentTree.firstLayerIndex = ReadUInt16(address, ref deploymentTree.isValid);
		deploymentTree.layerCount = ReadUInt16(address, ref deploymentTree.isValid);
		return deploymentTree;
	}
}

using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class BuilderTree : OtfTable
{
	private uint propStoreCount;

	private uint pathMap;

	private AddinProvider dataEnabled;

	private AddinProvider managerCollection;

	private ushort cancelList;

	private ushort keywordsCache;

	private byte fontPosition;

	private byte windowEnabled;

	private byte valuesHeader;

	private byte urlCount;

	private ResourceStack[] variableHeader;

	internal ushort ClearStream => cancelList;

	internal ushort SplitSolution => keywordsCache;

	internal ResourceStack[] CleanCommand => variableHeader;

	internal BuilderTree()
	{
	}

	/// <summary>
	/// outputMap is the start of the enclosing table. The entry array sits at outputMap plus
	/// arrayOffset, not relative to this record.
	/// </summary>
	internal static BuilderTree InsertServer(Stream address, uint previousAddress, uint outputMap)
	{
		long position = address.Position;
		BuilderTree builderTree = new BuilderTree();
		if (previousAddress > 0)
		{
			builderTree.IsValid = position + previousAddress <= address.Length;
		}
		uint arrayOffset = ExitNetwork(address, ref builderTree.isValid);
		builderTree.propStoreCount = ExitNetwork(address, ref builderTree.isValid);
		builderTree.pathMap = ExitNetwork(address, ref builderTree.isValid);
		uint colorRef = ExitNetwork(address, ref builderTree.isValid);
		builderTree.dataEnabled = AddinProvider.InsertServer(address, 0u);
		builderTree.managerCollection = AddinProvider.InsertServer(address, 0u);
		builderTree.cancelList = PublishDevice(address, ref builderTree.isValid);
		builderTree.keywordsCache = PublishDevice(address, ref builderTree.isValid);
		builderTree.fontPosition = CleanMenu(address, ref builderTree.isValid);
		builderTree.windowEnabled = CleanMenu(address, ref builderTree.isValid);
		builderTree.valuesHeader = CleanMenu(address, ref builderTree.isValid);
		builderTree.urlCount = CleanMenu(address, ref builderTree.isValid);
		_ = address.Seek(outputMap + arrayOffset, SeekOrigin.Begin);
		// This is the number of 8-byte entries that fit before the stream end: length 1000 with
		// the array at 960 gives 5. A larger count is cut to this and the record is marked
		// invalid.
		long available = (address.Length - ((long)outputMap + arrayOffset)) / 8;
		if (builderTree.pathMap > available)
		{
			builderTree.isValid = false;
			builderTree.pathMap = (uint)Math.Max(0L, available);
		}
		builderTree.variableHeader = new ResourceStack[builderTree.pathMap];
		for (uint index = 0u; index < builderTree.pathMap; index++)
		{
			// Each entry is reached by seeking to its own 8-byte slot, whatever position reading
			// the previous entry left. It gets the array start as its base.
			_ = address.Seek(outputMap + arrayOffset + index * 8, SeekOrigin.Begin);
			builderTree.variableHeader[index] = ResourceStack.InsertServer(address, 0u, outputMap + arrayOffset);
		}
		return builderTree;
	}
}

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

	internal static OtfCblcTable Read(Stream stream, uint previousAddress)
	{
		long position = stream.Position;
		OtfCblcTable pageScope = new OtfCblcTable();
		if (previousAddress > 0)
		{
			pageScope.IsValid = position + previousAddress <= stream.Length;
		}
		pageScope.majorVersion = ReadUInt16(stream, ref pageScope.isValid);
		pageScope.minorVersion = ReadUInt16(stream, ref pageScope.isValid);
		uint tableCount = ReadUInt32(stream, ref pageScope.isValid);
		long remaining = stream.Length - stream.Position;
		if (tableCount > remaining)
		{
			pageScope.isValid = false;
			tableCount = (uint)Math.Max(0L, remaining);
		}
		pageScope.bitmapSizes = new OtfBitmapSize[tableCount];
		for (int i = 0; i < tableCount; i++)
		{
			pageScope.bitmapSizes[i] = OtfBitmapSize.Read(stream, 0u, (uint)position);
		}
		return pageScope;
	}

	internal void GetGlyphLocation(ushort address, out uint previousAddress, out ushort outputMap)
	{
		previousAddress = 0u;
		outputMap = 0;
		for (int i = 0; i < bitmapSizes.Length; i++)
		{
			if (bitmapSizes[i].StartGlyphIndex <= address && address <= bitmapSizes[i].EndGlyphIndex)
			{
				IndexSubtableArray[] cleanCommand = bitmapSizes[i].IndexSubtables;
				for (int j = 0; j < cleanCommand.Length; j++)
				{
					if (cleanCommand[j].FirstGlyph <= address && address <= cleanCommand[j].LastGlyph)
					{
						previousAddress = cleanCommand[j].Subtable.Header.ImageDataOffset + cleanCommand[j].Subtable.GetGlyphOffset(address, cleanCommand[j].FirstGlyph);
						outputMap = cleanCommand[j].Subtable.Header.ImageFormat;
						return;
					}
				}
			}
		}
	}
}

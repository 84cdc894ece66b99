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

	internal static ColorPaletteTable Read(Stream address, uint previousAddress)
	{
		long position = address.Position;
		ColorPaletteTable symbolFactory = new ColorPaletteTable();
		if (previousAddress > 0)
		{
			symbolFactory.IsValid = position + previousAddress <= address.Length;
		}
		symbolFactory.version = ReadUInt16(address, ref symbolFactory.isValid);
		symbolFactory.paletteEntryCount = ReadUInt16(address, ref symbolFactory.isValid);
		ushort indexCount = ReadUInt16(address, ref symbolFactory.isValid);
		symbolFactory.colorRecordIndices = new ushort[indexCount];
		ushort valueCount = ReadUInt16(address, ref symbolFactory.isValid);
		symbolFactory.colorRecords = new uint[valueCount];
		uint valuesOffset = ReadUInt32(address, ref symbolFactory.isValid);
		ReadUInt16Array(address, symbolFactory.colorRecordIndices, ref symbolFactory.isValid);
		_ = address.Seek(position + valuesOffset, SeekOrigin.Begin);
		ReadUInt32Array(address, symbolFactory.colorRecords, ref symbolFactory.isValid);
		return symbolFactory;
	}

	internal uint GetColor(int address, int previousAddress)
	{
		int index = colorRecordIndices[address] + previousAddress;
		return colorRecords[index];
	}
}

using System;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class QueueType : OtfTable
{
	private const int windowInstance = 4;

	private MemoryStream idList;

	internal QueueType()
	{
		tag = 1128416340u;
	}

	internal static QueueType InsertServer(Stream address, uint previousAddress)
	{
		long position = address.Position;
		QueueType queueType = new QueueType();
		if (previousAddress > 0)
		{
			queueType.IsValid = position + previousAddress <= address.Length;
		}
		long tableLength = Math.Min((long)previousAddress, Math.Max(0L, address.Length - position));
		queueType.tableData = new byte[tableLength];
		int bytesRead = address.Read(queueType.tableData, 0, (int)tableLength);
		queueType.idList = new MemoryStream(queueType.tableData);
		return queueType;
	}

	internal byte[] NavigateWindow(uint address, ushort previousAddress, out SmallGlyphMetrics outputMap, out OtfBigGlyphMetrics containerSet)
	{
		outputMap = null;
		containerSet = null;
		byte[] data = null;
		bool isValid = true;
		long offset = idList.Seek(address, SeekOrigin.Begin);
		switch (previousAddress)
		{
		case 17:
			outputMap = SmallGlyphMetrics.Read(idList, 0u);
			data = ReadData(ref isValid);
			break;
		case 18:
			containerSet = OtfBigGlyphMetrics.Read(idList, 0u);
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
		long length = ExitNetwork(idList, ref isValid);
		long remaining = Math.Max(0L, idList.Length - idList.Position);
		byte[] data = new byte[Math.Min(length, remaining)];
		_ = idList.Read(data, 0, data.Length);
		return data;
	}
}

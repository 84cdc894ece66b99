using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class SymbolFactory : OtfTable
{
	private ushort uriList;

	private ushort activeUserData;

	private uint[] lockCollection;

	private ushort[] managerID;

	internal uint[] FormatToolbox => lockCollection;

	internal SymbolFactory()
	{
		tag = 1129333068u;
	}

	/// <summary>
	/// The index array is read right after the header. The value array is read at valuesOffset from
	/// the table start.
	/// </summary>
	internal static SymbolFactory InsertServer(Stream address, uint previousAddress)
	{
		long position = address.Position;
		SymbolFactory symbolFactory = new SymbolFactory();
		if (previousAddress > 0)
		{
			symbolFactory.IsValid = position + previousAddress <= address.Length;
		}
		symbolFactory.uriList = PublishDevice(address, ref symbolFactory.isValid);
		symbolFactory.activeUserData = PublishDevice(address, ref symbolFactory.isValid);
		ushort indexCount = PublishDevice(address, ref symbolFactory.isValid);
		symbolFactory.managerID = new ushort[indexCount];
		ushort valueCount = PublishDevice(address, ref symbolFactory.isValid);
		symbolFactory.lockCollection = new uint[valueCount];
		uint valuesOffset = ExitNetwork(address, ref symbolFactory.isValid);
		DisposeMethod(address, symbolFactory.managerID, ref symbolFactory.isValid);
		_ = address.Seek(position + valuesOffset, SeekOrigin.Begin);
		SaveDirectory(address, symbolFactory.lockCollection, ref symbolFactory.isValid);
		return symbolFactory;
	}

	/// <summary>
	/// The value index is managerID[address] plus previousAddress, so 5 and 3 give entry 8. An
	/// index out of range throws IndexOutOfRangeException.
	/// </summary>
	internal uint SelectReference(int address, int previousAddress)
	{
		int index = managerID[address] + previousAddress;
		return lockCollection[index];
	}
}

using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class LineFactory : OtfTable
{
	private ushort generatorCount;

	private ushort rootNode;

	internal ushort DisconnectOutline => generatorCount;

	internal ushort RebuildGroup => rootNode;

	internal LineFactory()
	{
	}

	/// <summary>
	/// Reads two consecutive 16-bit fields from the current position. A nonzero previousAddress
	/// only sets the validity flag.
	/// </summary>
	internal static LineFactory InsertServer(Stream address, uint previousAddress)
	{
		LineFactory lineFactory = new LineFactory();
		if (previousAddress > 0)
		{
			lineFactory.IsValid = address.Position + previousAddress <= address.Length;
		}
		lineFactory.generatorCount = PublishDevice(address, ref lineFactory.isValid);
		lineFactory.rootNode = PublishDevice(address, ref lineFactory.isValid);
		return lineFactory;
	}
}

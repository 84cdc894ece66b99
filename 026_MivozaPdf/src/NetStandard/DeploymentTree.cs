using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

internal class DeploymentTree : OtfTable
{
	private ushort generatorCount;

	private ushort lockDisposed;

	private ushort rootData;

	internal ushort DisconnectOutline => generatorCount;

	internal ushort LoadPath => lockDisposed;

	internal ushort PublishActivator => rootData;

	internal DeploymentTree()
	{
	}

	/// <summary>
	/// Reads three consecutive 16-bit fields. A nonzero previousAddress only flags the record
	/// invalid when it would pass the stream end.
	/// </summary>
	internal static DeploymentTree InsertServer(Stream address, uint previousAddress)
	{
		DeploymentTree deploymentTree = new DeploymentTree();
		if (previousAddress > 0)
		{
			deploymentTree.IsValid = address.Position + previousAddress <= address.Length;
		}
		deploymentTree.generatorCount = PublishDevice(address, ref deploymentTree.isValid);
		deploymentTree.lockDisposed = PublishDevice(address, ref deploymentTree.isValid);
		deploymentTree.rootData = PublishDevice(address, ref deploymentTree.isValid);
		return deploymentTree;
	}
}

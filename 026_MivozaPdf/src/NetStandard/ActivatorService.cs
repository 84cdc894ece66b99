using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard;

/// <summary>
/// Holds records keyed by their first field and a layer list, both read from offsets relative to
/// the table start.
/// </summary>
internal class ActivatorService : OtfTable
{
	private ushort uriList;

	private Dictionary<ushort, DeploymentTree> urlHandle;

	private LineFactory[] containerInitialized;

	internal Dictionary<ushort, DeploymentTree> AttachNode => urlHandle;

	internal LineFactory[] CopyTemplate => containerInitialized;

	internal ActivatorService()
	{
		tag = 1129270354u;
		urlHandle = new Dictionary<ushort, DeploymentTree>();
	}

	/// <summary>
	/// The header is version, record count, records offset, layers offset and layer count. Both
	/// offsets are added to the position where the header starts.
	/// </summary>
	internal static ActivatorService InsertServer(Stream address, uint previousAddress)
	{
		long position = address.Position;
		ActivatorService activatorService = new ActivatorService();
		if (previousAddress > 0)
		{
			activatorService.IsValid = position + previousAddress <= address.Length;
		}
		activatorService.uriList = PublishDevice(address, ref activatorService.isValid);
		ushort recordCount = PublishDevice(address, ref activatorService.isValid);
		uint recordsOffset = ExitNetwork(address, ref activatorService.isValid);
		uint layersOffset = ExitNetwork(address, ref activatorService.isValid);
		ushort layerCount = PublishDevice(address, ref activatorService.isValid);
		_ = address.Seek(position + recordsOffset, SeekOrigin.Begin);
		for (int i = 0; i < recordCount; i++)
		{
			DeploymentTree deploymentTree = DeploymentTree.InsertServer(address, 0);
			// When a key repeats, the record read last is kept.
			activatorService.urlHandle[deploymentTree.DisconnectOutline] = deploymentTree;
		}
		activatorService.containerInitialized = new LineFactory[layerCount];
		_ = address.Seek(position + layersOffset, SeekOrigin.Begin);
		for (int j = 0; j < layerCount; j++)
		{
			activatorService.containerInitialized[j] = LineFactory.InsertServer(address, 0);
		}
		return activatorService;
	}
}

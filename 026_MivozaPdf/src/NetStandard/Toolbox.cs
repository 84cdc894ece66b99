using System.Collections.Generic;
using Mivoza.Pdf.Imaging.Tiff;

namespace Mivoza.Pdf.NetStandard
{
	internal partial class Toolbox
	{
		private int address;
		private int previousAddress;
		private int outputMap;
		private List<byte []> containerSet;
		private int variableEnabled;
		private int parentContainer;
		private byte [] idHandle;
		private bool parentWindow;
		private const int parentUrl = 1;
		private const byte uriList = 0;
		private const byte versionCount = 1;
		private const byte sessionEnabled = 2;
		private const byte currentName = 3;
		private const byte lastKeywords = 4;
		private const byte captionAvailable = 5;
		private const byte pathToken = 6;
		private const byte nextGenerator = 7;
		private const byte rootContainer = 8;
		private const byte keywordsAvailable = 9;
		private const byte urlHandle = 10;
		private const byte containerInitialized = 11;
		private const byte generatorCount = 12;
		private int lockDisposed;
		private int rootData;
		private int rootNode;
		private int [] activeUserData;
		private int lockCollection;
		private int managerID;
		private int windowInstance;
		private int idList;
		private int childUrl;
		private int propStoreCount;
		private int pathMap;
		private byte [] dataEnabled;
		private int managerCollection;
		private TiffCompression cancelList;
		private int keywordsCache;
		private int fontPosition;
		private byte [] windowEnabled;

		/// <summary>
		/// Constructor arguments land in fields of different names, shifted by one position, so
		/// check the mapping below before reordering parameters.
		/// </summary>
		internal Toolbox(TiffCompression address, int previousAddress, int outputMap, int containerSet, List<byte []> variableEnabled, int parentContainer)
		{
			cancelList = address;

			this.address = previousAddress;
			this.previousAddress = outputMap;
			this.outputMap = containerSet;
			this.containerSet = variableEnabled;
			this.variableEnabled = parentContainer;
			// parentWindow always starts false here.
			parentWindow = false;
			// Bytes per row, rounding up so a partial trailing byte still counts: previousAddress
			// 10 gives (10 + 7) / 8 = 2. This assumes previousAddress is a bit count per row; a
			// zero gives 0 and a negative value can give 0 or less.
			this.parentContainer = (previousAddress + 7) / 8;
		}
	}
}

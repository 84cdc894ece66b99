/*
 * Struct that serves only to hold integer constants and declares no instance fields.
 */
using System.Runtime.CompilerServices;

namespace Mivoza.Pdf.NetStandard
{
	internal struct ToolboxDictionary
	{
		/// <summary>
		/// As const values, these are copied into each place that uses them at compile time.
		/// Several share a value: idHandle, versionCount and nextGenerator are all 0, and uriList
		/// and rootContainer are both 1, so an int comparison cannot tell them apart.
		/// </summary>
		internal const int
			address = 1651532643,
			previousAddress = 1919251299,
			outputMap = 1667523942,
			containerSet = 1668246642,
			variableEnabled = 1668112752,
			parentContainer = 1785737827,
			idHandle = 0,
			parentWindow = 17,
			parentUrl = 16,
			uriList = 1,
			versionCount = 0,
			sessionEnabled = 1919251300,
			currentName = 1718909296,
			lastKeywords = 1785737760,
			captionAvailable = 1768449138,
			pathToken = 7,
			nextGenerator = 0,
			rootContainer = 1,
			keywordsAvailable = 256,
			urlHandle = 1685074537,
			containerInitialized = 1785737832,
			generatorCount = 1783636000,
			lockDisposed = 1885564018,
			rootData = 1920099697,
			rootNode = 1919251232,
			activeUserData = 1970433056,
			lockCollection = 1970628964,
			managerID = 1969843814,
			windowInstance = 1969451892,
			idList = 2020437024;


	}
}

/*
 * Flags enum of single-bit values spread over bits 0 to 2 and 12 to 26, with bits 3 to 11 unused.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
	[Flags]
	internal enum XmlFileInfo : int
	{
		address = 1 << 0,
		previousAddress = 1 << 1,
		outputMap = 1 << 2,
		containerSet = 1 << 14,
		variableEnabled = 1 << 15,
		parentContainer = 1 << 16,
		/// <summary>
		/// Equals 1 &lt;&lt; 25, the same value as lastKeywords, so the two members are
		/// interchangeable.
		/// </summary>
		idHandle = 33554432,
		parentWindow = 4096,
		parentUrl = 8192,
		uriList = 1048576,
		versionCount = 4194304,
		sessionEnabled = 8388608,
		currentName = 16777216,
		lastKeywords = 33554432,
		captionAvailable = 131072,
		pathToken = 262144,
		nextGenerator = 524288,
		rootContainer = 2097152,
		keywordsAvailable = 67108864
	}
}

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Values run 0 to 23 in declared order. Inserting a member changes every later value.
	/// </summary>
	internal enum PackageDictionary
	{
		address,
		previousAddress,
		outputMap,
		containerSet,
		variableEnabled,
		parentContainer,
		idHandle,
		parentWindow,
		parentUrl,
		uriList,
		versionCount,
		sessionEnabled,
		currentName,
		lastKeywords,
		captionAvailable,
		pathToken,
		nextGenerator,
		rootContainer,
		keywordsAvailable,
		urlHandle,
		containerInitialized,
		generatorCount,
		lockDisposed,
		rootData
	}
}

namespace Mivoza.Pdf.NetStandard
{
	internal enum StubInvoker
	{
		/// <summary>
		/// Bits 1 through 7 give 254. Later members count up from here.
		/// </summary>
		address = 1 << 7 | 1 << 6 | 1 << 5 | 1 << 4 | 1 << 3 | 1 << 2 | 1 << 1,
		previousAddress = address + 1,
		outputMap = 1 << 8,
		containerSet = outputMap + 1,
		variableEnabled = containerSet + 1,
		parentContainer = variableEnabled + 1,
		/// <summary>
		/// 256+4+2 = 262, so 260 and 261 are unnamed.
		/// </summary>
		idHandle = 1 << 8 | 1 << 2 | 1 << 1,
		parentWindow = idHandle + 1,
		parentUrl = parentWindow + 1,
		uriList = parentUrl + 1,
		versionCount = uriList + 1,
		/// <summary>
		/// 256+8+4+1 = 269, so parentWindow through versionCount cover 263 to 267 and 268 is
		/// unnamed.
		/// </summary>
		sessionEnabled = 1 << 8 | 1 << 3 | 1 << 2 | 1,
		currentName = sessionEnabled + 1,
		lastKeywords = currentName + 1,
		captionAvailable = lastKeywords + 1,
		pathToken = captionAvailable + 1,
		nextGenerator = pathToken + 1,
		/// <summary>
		/// 0x115 = 277, leaving 275 and 276 unnamed after nextGenerator (274).
		/// </summary>
		rootContainer = 0x115,
		keywordsAvailable = rootContainer + 1,
		urlHandle = keywordsAvailable + 1,
		containerInitialized = urlHandle + 1,
		generatorCount = containerInitialized + 1,
		lockDisposed = generatorCount + 1,
		rootData = lockDisposed + 1,
		rootNode = rootData + 1,
		activeUserData = rootNode + 1,
		lockCollection = activeUserData + 1,
		managerID = lockCollection + 1,
		windowInstance = managerID + 1,
		idList = windowInstance + 1,
		childUrl = idList + 1,
		propStoreCount = childUrl + 1,
		pathMap = propStoreCount + 1,
		dataEnabled = pathMap + 1,
		/// <summary>
		/// The step of 3 here, and of 4 and 9 below, leaves gaps. Changing any earlier member
		/// shifts everything chained after it.
		/// </summary>
		managerCollection = dataEnabled + 3,
		cancelList = managerCollection + 1,
		keywordsCache = cancelList + 4,
		fontPosition = keywordsCache + 4,
		windowEnabled = fontPosition + 1,
		valuesHeader = windowEnabled + 9,
		urlCount = valuesHeader + 1,
		variableHeader = urlCount + 1,
		lastUserData = variableHeader + 1,
		nameToken = lastUserData + 1,
		dataList = nameToken + 1,
		previousId = dataList + 1,
		managerLength = previousId + 1,
		currentColor = managerLength + 1,
		managerInstance = currentColor + 1,
		keywordsPosition = managerInstance + 1,
		/// <summary>
		/// 0x14C = 332. The chain restarts at a fixed value, so the earlier steps do not move it.
		/// </summary>
		captionSet = 0x14C,
		categoryInitialized = captionSet + 1,
		currentUrl = categoryInitialized + 1,
		/// <summary>
		/// 0x150 = 336, so 335 is unnamed after currentUrl (334).
		/// </summary>
		messageID = 0x150,
		lineInstance = 0x151,
		childData = lineInstance + 1,
		urlPosition = childData + 1,
		parentSyncObject = urlPosition + 1,
		rootCaption = parentSyncObject + 1,
		syncObjectCollection = rootCaption + 1,
		/// <summary>
		/// 512. windowSet below steps by 2, leaving 516 unnamed.
		/// </summary>
		pathCache = 1 << 9,
		namesMap = pathCache + 1,
		userDataDisposed = namesMap + 1,
		variableSet = userDataDisposed + 1,
		windowSet = variableSet + 2,
		fontInitialized = windowSet + 1,
		previousQuery = fontInitialized + 1,
		nodeToken = previousQuery + 1,
		uriAvailable = nodeToken + 1,
		/// <summary>
		/// 0x211 = 529, leaving 522 to 528 unnamed.
		/// </summary>
		dataCount = 0x211,
		lineLength = dataCount + 1,
		queryInstance = lineLength + 1,
		dataLength = queryInstance + 1,
		/// <summary>
		/// Set directly, outside the sequence above.
		/// </summary>
		lastNode = 33432
	}
}

using System.Linq.Expressions;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// The members before propStoreCount take the implicit values 0 to 30 in declaration order.
    /// </summary>
    internal enum DialogService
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
        rootData,
        rootNode,
        activeUserData,
        lockCollection,
        managerID,
        windowInstance,
        idList,
        childUrl,
        /// <summary>
        /// The explicit value 21 equals generatorCount's implicit value. So a switch cannot have a
        /// case for both, and Enum.ToString on 21 may return either name.
        /// </summary>
        propStoreCount = 21,
    }
}

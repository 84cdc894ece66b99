namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Kinds of token the Tokenizer reads: integer and real numbers; the keywords R, true, false,
    /// trailer, null, obj, endobj, stream, endstream, startxref, xref and any other keyword; end of
    /// data; and names, strings, hex strings, array and dictionary delimiters.
    /// </summary>
    internal enum DomainManager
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
        lockDisposed,
        rootData,
        pathToken,
        nextGenerator,
        rootContainer,
        keywordsAvailable,
        urlHandle,
        containerInitialized,
        generatorCount,
    }
}

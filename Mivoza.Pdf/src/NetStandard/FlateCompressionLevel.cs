namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Compression level of a Flate codec; parentUrl is the default level.
    /// </summary>
    internal enum FlateCompressionLevel
    {
        Default
    }
}

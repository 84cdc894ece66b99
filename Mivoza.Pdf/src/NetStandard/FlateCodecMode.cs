namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Direction of a Flate codec: address compresses, previousAddress decompresses.
    /// </summary>
    internal enum FlateCodecMode
    {
        Compress,
        Decompress
    }
}

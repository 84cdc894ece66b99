namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Direction of a Flate codec: address compresses, previousAddress decompresses.
    /// </summary>
    internal enum ActivityLayout
    {
        address,
        previousAddress
    }
}

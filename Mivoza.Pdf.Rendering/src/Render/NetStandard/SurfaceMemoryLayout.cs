namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Memory layout of a rendering surface: one int per pixel (address), four bytes per pixel
    /// (previousAddress), or one to three bytes per pixel (outputMap).
    /// </summary>
    internal enum SurfaceMemoryLayout
    {
        PackedInt,
        FourBytes,
        ByteChannels,
    }
}

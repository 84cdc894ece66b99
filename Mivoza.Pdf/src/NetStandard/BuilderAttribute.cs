/*
 * Groups four arrays allocated per instance: three of 17 entries and one of 256.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class BuilderAttribute
    {
        internal int[] address = new int[17];
        internal short[] previousAddress = new short[17];
        internal short[] outputMap = new short[17];
        internal int[] containerSet = new int[256];
    }
}

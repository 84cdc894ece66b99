namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// A CFF Private DICT: blue values, other blues, family blues and family other blues, the
    /// standard stem widths, blue scale, shift and fuzz, the stem snaps, force bold, language
    /// group, expansion factor, initial random seed, the offset of the local subroutines
    /// (rootContainer, from the start of the Private DICT) and the default and nominal widths.
    /// </summary>
    internal class ClientConverter
    {
        internal double[] address;
        internal double[] previousAddress;
        internal double[] outputMap;
        internal double[] containerSet;
        internal int parentWindow;
        internal int parentUrl;
        internal double variableEnabled = 0.039625;
        internal int parentContainer = 7;
        internal int idHandle = 1;
        internal double[] uriList;
        internal double[] versionCount;
        internal double sessionEnabled;
        internal int captionAvailable;
        internal double pathToken = 0.06;
        internal int nextGenerator;
        internal uint rootContainer;
        internal int keywordsAvailable;
        internal int urlHandle;
    }
}

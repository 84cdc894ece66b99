using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// A CFF Top DICT or Font DICT: the string IDs of version, notice, copyright, full name,
    /// family name and weight; fixed pitch, italic angle, underline position and thickness, paint
    /// type, charstring type, font matrix (currentName, lastKeywords once set), stroke width,
    /// synthetic base, PostScript, the CID entries (registry, ordering, supplement, version,
    /// revision, type, count, FDArray, FDSelect, font name), unique ID, font box (rootContainer),
    /// the offsets of charset, encoding, CharStrings and Private (with its size), and the units
    /// per em derived from the matrix (captionAvailable).
    /// </summary>
    internal class PaneResolver
    {
        internal uint address;
        internal uint previousAddress;
        internal uint outputMap;
        internal uint containerSet;
        internal uint variableEnabled;
        internal uint parentContainer;
        internal bool idHandle;
        internal double parentWindow;
        internal double parentUrl = -100;
        internal double uriList = 50;
        internal int versionCount;
        internal int sessionEnabled = 2;
        internal PdfMatrix currentName;
        internal bool lastKeywords;
        internal double keywordsAvailable;
        internal int rootNode;
        internal uint activeUserData;
        internal int windowInstance;
        internal uint managerID;
        internal uint lockCollection = 65535;
        internal int idList;
        internal int childUrl;
        internal int propStoreCount;
        internal uint pathMap = 8720;
        internal uint managerCollection;
        internal uint cancelList;
        internal uint keywordsCache;
        internal uint nextGenerator;
        internal double[] rootContainer = new double[4];
        internal uint urlHandle;
        internal uint containerInitialized;
        internal uint generatorCount;
        internal uint lockDisposed;
        internal uint rootData;
        internal uint captionAvailable = 1000;
    }
}

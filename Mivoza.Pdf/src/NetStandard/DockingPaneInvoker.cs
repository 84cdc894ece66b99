/*
 * Groups named integer constants in an internal struct that holds no instance state, so callers
 * read them through the type name as compile-time values. The short constants are mostly negative.
 * The int constants are either small non-negative values or UInt16.MaxValue, which is why System
 * is imported. Several names share a value, so a value alone does not identify which name produced
 * it.
 */
using System;

namespace Mivoza.Pdf.NetStandard
{
    internal struct DockingPaneInvoker
    {
        /// <summary>
        /// The negative short constants here lie between -177 and -39, well inside the short range.
        /// </summary>
        internal const short address = -173;
        internal const short previousAddress = -174;
        internal const short outputMap = -156;
        internal const short containerSet = -157;
        internal const short variableEnabled = -39;
        internal const short parentContainer = -110;
        internal const short idHandle = 2;
        internal const int parentWindow = 2;
        internal const int parentUrl = 1;
        internal const int uriList = 38;
        /// <summary>
        /// UInt16.MaxValue is 65535 and is stored as int here; sessionEnabled and rootContainer
        /// hold the same value.
        /// </summary>
        internal const int versionCount = UInt16.MaxValue;
        internal const int sessionEnabled = UInt16.MaxValue;
        internal const short currentName = -169;
        internal const short lastKeywords = -168;
        internal const short captionAvailable = -161;
        internal const short pathToken = -160;
        internal const short nextGenerator = -159;
        internal const int rootContainer = UInt16.MaxValue;
        internal const short keywordsAvailable = -163;
        internal const short urlHandle = -164;
        internal const short containerInitialized = 1;
        internal const short generatorCount = -162;
        internal const int lockDisposed = 0;
        internal const int rootData = 1;
        internal const int rootNode = 2;
        internal const int activeUserData = 8;
        /// <summary>
        /// lockCollection, windowInstance, managerID, activeUserData and idList are 1, 2, 4, 8 and
        /// 16, one distinct bit each.
        /// </summary>
        internal const int lockCollection = 1;
        internal const int managerID = 4;
        internal const int windowInstance = 2;
        internal const int idList = 16;
        internal const short childUrl = -175;
        internal const short propStoreCount = -177;
        internal const short pathMap = -109;
        internal const short dataEnabled = -111;
        internal const short managerCollection = 6;
        internal const short cancelList = -112;
        /// <summary>
        /// 31 equals 1|2|4|8|16, the five single-bit values above combined.
        /// </summary>
        internal const int keywordsCache = 31;
        internal const int fontPosition = 3;
        internal const int windowEnabled = 7;
        internal const int valuesHeader = 5;
        /// <summary>
        /// urlCount, nameToken and lockDisposed are all zero.
        /// </summary>
        internal const int urlCount = 0;
        internal const int variableHeader = 1;
        internal const int lastUserData = 2;
        internal const int nameToken = 0;
        internal const int dataList = 7;
        internal const short previousId = -171;
  }
}

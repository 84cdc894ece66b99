/*
 * Names the CJK font faces as members of an enum. Most faces come with Bold, Italic and BoldItalic
 * variants listed directly after the base face.
 */
using System.Linq.Expressions;

namespace Mivoza.Pdf.NetStandard
{
    internal enum CjkFontFace
    {
        /// <summary>
        /// Values are implicit and follow declaration order from zero, so inserting a member
        /// renumbers every member after it.
        /// </summary>
        HeiseiKakuGoW5,
        HeiseiKakuGoW5Bold,
        HeiseiKakuGoW5Italic,
        HeiseiKakuGoW5BoldItalic,
        HeiseiMinW3,
        HeiseiMinW3Bold,
        HeiseiMinW3Italic,
        HeiseiMinW3BoldItalic,
        KozMinPr6NRegular,
        KozMinPr6NRegularBold,
        KozMinPr6NRegularItalic,
        KozMinPr6NRegularBoldItalic,
        HYGoThicMedium,
        HYGoThicMediumBold,
        HYGoThicMediumItalic,
        HYGoThicMediumBoldItalic,
        HYSMyeongJoMedium,
        HYSMyeongJoMediumBold,
        HYSMyeongJoMediumItalic,
        HYSMyeongJoMediumBoldItalic,
        MHeiMedium,
        MHeiMediumBold,
        MHeiMediumItalic,
        MHeiMediumBoldItalic,
        MSungLight,
        MSungLightBold,
        MSungLightItalic,
        MSungLightBoldItalic,
        STSongLight,
        STSongLightBold,
        STSongLightItalic,
        propStoreCount = 21,
    }
}

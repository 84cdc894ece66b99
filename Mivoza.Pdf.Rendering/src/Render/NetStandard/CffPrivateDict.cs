namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// A CFF Private DICT: blue values, other blues, family blues and family other blues, the
    /// standard stem widths, blue scale, shift and fuzz, the stem snaps, force bold, language
    /// group, expansion factor, initial random seed, the offset of the local subroutines
    /// (rootContainer, from the start of the Private DICT) and the default and nominal widths.
    /// </summary>
    internal class CffPrivateDict
    {
        internal double[] BlueValues;
        internal double[] OtherBlues;
        internal double[] FamilyBlues;
        internal double[] FamilyOtherBlues;
        internal int StdHW;
        internal int StdVW;
        internal double BlueScale = 0.039625;
        internal int BlueShift = 7;
        internal int BlueFuzz = 1;
        internal double[] StemSnapH;
        internal double[] StemSnapV;
        internal double ForceBold;
        internal int LanguageGroup;
        internal double ExpansionFactor = 0.06;
        internal int InitialRandomSeed;
        internal uint SubrsOffset;
        internal int DefaultWidthX;
        internal int NominalWidthX;
    }
}

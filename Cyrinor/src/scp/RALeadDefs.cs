namespace Cyrinor.ECG
{
    /// <summary>
    /// Lead positions in the resting analysis input (RestingAnalysis.RASamplesInput.Leads): I, II,
    /// then the derived III, aVR, aVL, aVF, then V1 to V6.
    /// </summary>
    public static class RALeadDefs
    {
        public enum Position : short
        {
            POS_I = 0,
            POS_II = 1,
            POS_V1 = 6,
            POS_V2 = 7,
            POS_V3 = 8,
            POS_V4 = 9,
            POS_V5 = 10,
            POS_V6 = 11
        }
    }
}

namespace Cyrinor.ECG
{
    /// <summary>
    /// AC NOTCH filter
    /// </summary>
    public static class ACFilter
    {

        /// <summary>
        /// AC notch frequency
        /// ACFreq
        /// </summary>
        public enum ACFreq : int
        {
            /// <summary>
            /// acfreq50Hz
            /// </summary>
            acfreq50Hz = 50,
            /// <summary>
            /// acfreq60Hz
            /// </summary>
            acfreq60Hz = 60,
            /// <summary>
            /// acfreqOff
            /// </summary>
            acfreqOff = 0,
        }

        /// <summary>
        /// FilterLead
        /// </summary>
        /// <param name="acfreq"></param>
        /// <param name="sampling_rate"></param>
        /// <param name="inBuffer"></param>
        /// <returns></returns>
        public static short[] FilterLead(ACFreq acfreq, int sampling_rate, short[] inBuffer)
        {
            // The output has the same length as the input; the native call fills it one sample per
            // input sample.
            short[] outBuffer = new short[inBuffer.Length];
            // This is a stateless pass over a whole buffer, so it does not touch the per-channel
            // state set up by ACinit.
            NativeMethods.ACFilterBuffer(acfreq, sampling_rate, inBuffer, outBuffer, outBuffer.Length);
            return outBuffer;
        }

        /// <summary>
        /// ACinit
        /// </summary>
        /// <param name="numchan"></param>
        /// <param name="acfreq"></param>
        /// <param name="sampling_rate"></param>
        public static void ACinit(short numchan, ACFreq acfreq, int sampling_rate)
        {

            // Sets up shared native state for the whole process, not for a single instance;
            // calling it again affects every caller.
            NativeMethods.ACinit(numchan, acfreq, sampling_rate);
        }


        /// <summary>
        /// ACSwitchFilter
        /// </summary>
        /// <param name="acfreq"></param>
        public static void ACSwitchFilter(ACFreq acfreq)
        {
            // Changes the notch frequency of the state created by ACinit, so ACinit must be called
            // first.
            NativeMethods.ACSwitchFilter(acfreq);
        }

        /// <summary>
        /// Filter
        /// </summary>
        /// <param name="RawEcg"></param>
        /// <param name="FilteredEcg"></param>
        public static void ACfilter(short[] RawEcg, short[] FilteredEcg)
        {
            // Both arrays carry one sample per channel, and their length is the numchan given to
            // ACinit.
            NativeMethods.ACfilter(RawEcg, FilteredEcg);
        }
    }
}

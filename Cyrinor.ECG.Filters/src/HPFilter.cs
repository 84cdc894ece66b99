using System;

namespace Cyrinor.ECG
{

    /// <summary>
    /// Functions for High Pass filters
    /// </summary>
    public static class HPFilter
    {
        /// <summary>
        /// HPFreq
        /// </summary>
        public enum HPFreq : int
        {
            /// <summary>
            /// hpfreqOff
            /// </summary>
            hpfreqOff = 0,
            /// <summary>
            /// hpfreqOn
            /// </summary>
            hpfreqOn = 1
        }

        /// <summary>
        /// HPinit
        /// </summary>
        /// <param name="numchan"></param>
        /// <param name="sampling_rate"></param>
        public static void HPinit(Int16 numchan, Int32 sampling_rate)
        {
            NativeMethods.HPinit(numchan, sampling_rate);
        }


        /// <summary>
        /// HPSwitchFilter
        /// </summary>
        /// <param name="nOnOff"></param>
        public static void HPSwitchFilter(HPFreq nOnOff)
        {
            NativeMethods.HPSwitchFilter(nOnOff);
        }


        /// <summary>
        /// HPfilter
        /// </summary>
        /// <param name="RawEcg"></param>
        /// <param name="in_flags"></param>
        /// <param name="pm"></param>
        /// <param name="FilteredEcg"></param>
        /// <param name="delayed_flags"></param>
        /// <param name="delayed_pm"></param>
        public static void HPfilter(Int32[] RawEcg, Int16 in_flags, bool pm, Int16[] FilteredEcg, out Int16 delayed_flags, out bool delayed_pm)
        {
            // The pacemaker marker travels through the native filter as bit 0x8000 of the flags
            // word, so it comes out delayed by the same amount as the samples.
            if (pm) in_flags = (Int16)(in_flags | FilterDefs.PM_SPIKE_FLAG);
            Int16 delayed_flags_new;
            NativeMethods.HPfilter(RawEcg, in_flags, FilteredEcg, out delayed_flags_new);
            // The marker bit is split back out after filtering so that callers see it only through
            // delayed_pm.
            delayed_pm = (delayed_flags_new & FilterDefs.PM_SPIKE_FLAG) != 0;
            // The flags value is 16-bit and signed, so 0x8000 is its sign bit; masking it off
            // always leaves a non-negative value.
            delayed_flags = (Int16)(delayed_flags_new & ~FilterDefs.PM_SPIKE_FLAG);
        }


        /// <summary>
        /// HPgetDCOffset
        /// </summary>
        public static Int32[] HPgetDCOffset()
        {
            // The array is sized from the native channel count, which follows the most recent
            // HPinit call.
            Int32[] DCoffsets = new Int32[NativeMethods.HPGetChannelsCount()];
            NativeMethods.HPgetDCOffset(DCoffsets);
            return DCoffsets;
        }

        /// <summary>
        /// FilterLead
        /// </summary>
        /// <param name="sampling_rate"></param>
        /// <param name="inBuffer"></param>
        /// <returns></returns>
        public static Int16[] FilterLead(Int32 sampling_rate, Int32[] inBuffer)
        {
            // The input is 32-bit and the output is 16-bit; the same sample count goes in and
            // comes out.
            Int16[] outBuffer = new Int16[inBuffer.Length];
            NativeMethods.HPFilterBuffer(sampling_rate, inBuffer, outBuffer, outBuffer.Length);
            return outBuffer;
        }

        /// <summary>
        /// The argument is a sampling period in milliseconds, not a rate in hertz.
        /// </summary>
        public static Int16 GetHPDelay(Int32 sampling_time)
        {
            // Integer division: for example, 2 ms gives 500 Hz, and 3 ms gives 333 Hz, not 333.3.
            // A value of 0 throws DivideByZeroException.
            Int32 sampling_rate = 1000 / sampling_time;
            return NativeMethods.HPFilterDelay(sampling_rate);
        }

        /// <summary>
        /// Legacy FilterLead
        /// </summary>
        /// <param name="sampling_rate"></param>
        /// <param name="inBuffer"></param>
        ///
        /// LEGACY; DO NOT USE!!!!
        public static void LegacyFilterLead(Int32 sampling_rate, Int16[] inBuffer)
        {
            // The native buffer filter takes 32-bit input, so the 16-bit samples are widened into
            // a temporary copy.
            Int32[] tmp = new Int32[inBuffer.Length];
            for (int i = 0; i < inBuffer.Length; i++)
            {
                tmp[i] = inBuffer[i];
                // The caller's array is cleared and then reused as the output, so its original
                // contents are replaced by the filtered result.
                inBuffer[i] = (Int16)0;
            }
            NativeMethods.HPFilterBuffer(sampling_rate, tmp, inBuffer, inBuffer.Length);
        }
    }
}

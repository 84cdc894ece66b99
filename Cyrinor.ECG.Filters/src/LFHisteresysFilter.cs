using System;
using System.Runtime.InteropServices;

namespace Cyrinor.ECG
{

    /// <summary>
    /// Functions for Lead Fail classification
    /// </summary>
    public static class LFHisteresysFilter
    {
        /// <summary>
        /// lff can be set to emulate different semantics
        /// </summary>
        public enum LeadFailFlagsSemantic : int
        {
            /// <summary>
            /// Direct use of the bits
            /// </summary>
            lffs_DirectBit = 0,
            /// <summary>
            /// ADS 1298 Lead OFF Semantic
            /// </summary>
            lffs_ADS1x98 = 1,
        };

        /// <summary>
        /// LFHisteresysInit
        /// </summary>
        /// <param name="numchannel"></param>
        /// <param name="sampling_rate"></param>
        /// <param name="lff"></param>
        /// <param name="deb_ms"></param>
        /// <param name="his_ms"></param>
        public static void LFHisteresysInit(Int16 numchannel, Int32 sampling_rate, LeadFailFlagsSemantic lff, Int32 deb_ms, Int32 his_ms)
        {
            // Sets up shared native lead-fail state; deb_ms and his_ms are given in milliseconds,
            // and the sampling rate is passed alongside them.
            NativeMethods.LFHisteresysInit(numchannel, sampling_rate, lff, deb_ms, his_ms);
        }


        /// <summary>
        /// LFHisteresysProcess
        /// </summary>
        /// <param name="RawEcg"></param>
        /// <param name="in_flags"></param>
        /// <param name="outCHFlags"></param>
        /// <param name="FilteredEcg"></param>
        /// <returns></returns>
        public static Int16 LFDebHisProcess([In] Int32[] RawEcg, Int16 in_flags, out Int16 outCHFlags, [Out] Int32[] FilteredEcg)
        {
            // Both arrays are passed straight to native code without length checks, so their sizes
            // must match the channel count given at init.
            return NativeMethods.LFHisteresysProcess(RawEcg, in_flags, out outCHFlags, FilteredEcg);
        }


    }
}

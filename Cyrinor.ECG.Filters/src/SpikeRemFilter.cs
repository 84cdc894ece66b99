using System;

namespace Cyrinor.ECG
{

    /// <summary>
    /// Functions for pacemaker spike removal
    /// </summary>
    public static class SpikeRemFilter
    {
        /// <summary>
        /// InitializeSpikeRemLibrary
        /// </summary>
        /// <param name="numchan"></param>
        /// <param name="sampling_rate"></param>
        /// <param name="Ante_ms"></param>
        /// <param name="Post_ms"></param>
        public static void InitializeSpikeRemLibrary(Int32 numchan, Int32 sampling_rate, Int32 Ante_ms, Int32 Post_ms)
        {
            // Sets up shared native spike-removal state; Ante_ms and Post_ms are given in
            // milliseconds.
            NativeMethods.InitializeSpikeRemLibrary(numchan, sampling_rate, Ante_ms, Post_ms);
        }


        /// <summary>
        /// ResetSpikeRemState
        /// </summary>
        public static void ResetSpikeRemState()
        {
            // Clears the shared spike-removal state without changing the settings from
            // initialization.
            NativeMethods.ResetSpikeRemState();
        }


        /// <summary>
        /// FilterPMSpikes
        /// </summary>
        /// <param name="inECG"></param>
        /// <param name="inFL"></param>
        /// <param name="inPM"></param>
        /// <param name="outECG"></param>
        /// <param name="outLF"></param>
        /// <param name="outPM"></param>
        public static void FilterPMSpikes(Int32[] inECG, UInt16 inFL, bool inPM, Int32[] outECG, out UInt16 outLF, out bool outPM)
        {
            // In this path the pacemaker flag is a separate bool rather than bit 0x8000 of the
            // flags word.
            NativeMethods.FilterPMSpikes(inECG,inFL,inPM,outECG,out outLF, out outPM);
        }
    }
}

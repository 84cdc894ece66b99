/*
 * Exposes the native heart-rate functions as a public managed API, converting bool flags to 0 or 1
 * ints and the sensitivity enum to its short value before forwarding each call.
 */
using System;

namespace Cyrinor.ECG
{
    public static class RealtimeDetect
    {
        public enum SENSITIVITY : short
        {
            LOW = 0,
            STANDARD,
            HIGH
        }

        public static void InitializeHRLibrary(int sampling_rate)
        {
            NativeMethods.InitializeHRLibrary(sampling_rate);
        }

        public static void SynchQRSInit(SENSITIVITY sensitivity, bool sync_slope)
        {
            NativeMethods.SynchQRSInit((short)sensitivity, sync_slope ? 1 : 0);
        }

        public static void ResetComputeAvgRRState()
        {
            NativeMethods.ResetComputeAvgRRState();
        }

        public static bool ComputeAvgRR(bool qrs, out short avg_rr, out short avg_hr)
        {
            avg_rr = 0;
            avg_hr = 0;

            var ret = NativeMethods.ComputeAvgRR(qrs ? 1 : 0, ref avg_rr) != 0;
            // Skipping zero avoids a division by zero and leaves avg_hr at 0. For example, an
            // avg_rr of 800 gives 60000 / 800 = 75.
            if (avg_rr != 0)
            {
                avg_hr = (short)(60000 / avg_rr);
            }
            return ret;
        }

        public static bool FastQRSDetector(short[] rawSample, bool Pace, short lf_flag)
        {

            // This is checked before the native call because that call receives only the array and
            // no length. A null array throws NullReferenceException here.
            if (rawSample.Length < 8)
                throw new ArgumentOutOfRangeException("rawSample", "must supply at least 8 channels");

            return NativeMethods.FastQRSDetector(rawSample, Pace ? 1 : 0, lf_flag) != 0;

        }
    }
}

using System;
using Microsoft.Win32.SafeHandles;

namespace Cyrinor.ECG
{

    /// <summary>
    /// This class implements LP Filter functionalities
    /// </summary>
    public class LPFilter : IDisposable
    {
        /// <summary>
        /// The native handle is released through LPDestroy when the handle is disposed or finalized.
        /// </summary>
        internal class LLHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            public LLHandle() : base(true) { }
            protected override bool ReleaseHandle()
            {
                // Frees the native filter object owned by this handle.
                NativeMethods.LPDestroy(handle);
                return true;
            }
        }

        private readonly Int16 _nch;
        private LPFreq _lpfreq;
        private Int32 _samplingRateHz;
        private bool _smoothing;
        private LLHandle _handle;

#region properties
        /// <summary>
        /// Number of channels
        /// </summary>
        public Int16 NumChannels
        {
            get { return _nch; }
        }


        /// <summary>
        /// current LP Frequency
        /// </summary>
        public LPFreq Frequency
        {
            get
            {
                return _lpfreq;
            }
        }

        /// <summary>
        /// samling rate we are dealing with
        /// </summary>
        public int SamplingRateHz
        {
            get
            {
                return _samplingRateHz;
            }
        }

        /// <summary>
        /// Indicates if we are smoothing
        /// </summary>
        public bool Smoothing
        {
            get
            {
                return _smoothing;
            }
        }
#endregion

        /// <summary>
        /// create a new filter with the specified parameters
        /// <param name="numchan">number of channels in the structure</param>
        /// <param name="lpfreq">lowpass frequency</param>
        /// <param name="sampling_rate">sampling rate in Hz</param>
        /// <param name="smoothing_filter">true for smoothing</param>
        /// </summary>
        public LPFilter(Int16 numchan, LPFreq lpfreq, Int32 sampling_rate, bool smoothing_filter)
        {
            // The native side receives the enum's integer value, so an undefined value is rejected
            // before anything is allocated.
            if (!Enum.IsDefined(typeof(LPFreq), lpfreq)) throw new ArgumentOutOfRangeException("LPFreq can be a valid value");
            _nch = numchan;
            _lpfreq = lpfreq;
            _samplingRateHz = sampling_rate;
            _smoothing = smoothing_filter;

            // Each instance owns its own native state, unlike the AC, HP and lead-fail filters,
            // which keep shared static state.
            _handle = NativeMethods.LPCreate(_nch, (int)_lpfreq, _samplingRateHz, _smoothing ? 1 : 0);
            // A handle of zero or minus one is treated as a failed allocation.
            if (_handle.IsInvalid)
            {
                throw new ArgumentException("Failure to allocate native filter object. Check arguments");
            }
        }

        /// <summary>
        /// Filter
        /// </summary>
        /// <param name="RawEcg">input buffer</param>
        /// <param name="in_flags"></param>
        /// <param name="pmflag"></param>
        /// <param name="FilteredEcg">output buffer</param>
        /// <param name="outflags"></param>
        /// <param name="out_pmflag"></param>
        public void Filter(Int16[] RawEcg, Int16 in_flags, bool pmflag, Int16[] FilteredEcg, out Int16 outflags, out bool out_pmflag)
        {
            // The pacemaker flag is carried through the filter as bit 0x8000, so it comes out
            // aligned with the delayed samples.
            if (pmflag) in_flags = (Int16)(in_flags | FilterDefs.PM_SPIKE_FLAG);
            Int16 tmpOutFlags;
            Filter(RawEcg, in_flags, FilteredEcg, out tmpOutFlags);
            out_pmflag = (tmpOutFlags & FilterDefs.PM_SPIKE_FLAG) != 0;
            // The marker bit is removed from outflags so that it appears only in out_pmflag.
            outflags = (Int16)(tmpOutFlags & ~FilterDefs.PM_SPIKE_FLAG);
        }


        /// <summary>
        /// Filter
        /// </summary>
        /// <param name="RawEcg">input buffer</param>
        /// <param name="in_flags"></param>
        /// <param name="FilteredEcg">output buffer</param>
        /// <param name="outflags"></param>
        public void Filter(Int16[] RawEcg, Int16 in_flags, Int16[] FilteredEcg, out Int16 outflags)
        {
            // Each call handles one sample per channel, so both arrays must hold exactly
            // NumChannels elements.
            if (RawEcg.Length != _nch)
            {
                throw new ArgumentException("RawECG size does not match initialization", "RawEcg");
            }
            if (FilteredEcg.Length != _nch)
            {
                throw new ArgumentException("RawECG size does not match initialization", "FilteredEcg");
            }
            // The out parameter has to be assigned here, although the native call overwrites it.
            outflags = 0;

            NativeMethods.LPfilter(_handle, RawEcg, in_flags, FilteredEcg, out outflags);
        }


        /// <summary>
        /// LPSwitchFilter
        /// </summary>
        /// <param name="lpfreq"></param>
        public void LPSwitchFilter(LPFreq lpfreq)
        {
            // The cached frequency is updated without the validity check the constructor makes, so
            // an undefined value reaches native code.
            _lpfreq = lpfreq;
            NativeMethods.LPSwitchFilter(_handle, (Int32)_lpfreq);
        }


        /// <summary>
        /// Flush the filtered data - clean run for previous data
        /// </summary>
        public void Flush()
        {
            // Clears the filter history so that the next sample does not carry over state from
            // earlier data.
            NativeMethods.LPFlush(_handle);
        }

        /// <summary>
        /// FilterLead LP with parameters
        /// </summary>
        /// <param name="lpfreq"></param>
        /// <param name="smoothing_filter"></param>
        /// <param name="sampling_rate"></param>
        /// <param name="inLead"></param>
        /// <returns></returns>
        public static Int16[] FilterLead(LPFreq lpfreq, bool smoothing_filter, Int32 sampling_rate, Int16[] inLead)
        {
            // A null input is rejected; an empty input returns an empty array without calling
            // native code.
            if (inLead == null) throw new ArgumentNullException("inLead");
            Int16[] outLead = new Int16[inLead.Length];

            if (inLead.Length != 0)
            {
                // This is a stateless whole-buffer pass; the smoothing flag is passed as 1 or 0.
                NativeMethods.LPFilterBuffer((Int32)lpfreq, smoothing_filter ? 1 : 0, sampling_rate, inLead, outLead, inLead.Length);
            }
            return outLead;
        }


        /// <summary>
        /// Calculates the filter delay
        /// </summary>
        /// <param name="lpfreq"></param>
        /// <param name="sampling_rate"></param>
        /// <returns></returns>
        public static Int16 GetFilterDelay(LPFreq lpfreq, int sampling_rate)
        {
            // The delay depends only on the frequency and the sampling rate, not on any instance.
            return NativeMethods.LPGetDelay((Int32)lpfreq, sampling_rate);
        }

        /// <summary>
        /// LPFilterSimple
        /// </summary>
        /// <param name="input_stream"></param>
        /// <param name="input_rate"></param>
        /// <param name="output_stream"></param>
        /// <param name="output_rate"></param>
        public static void FilterSimple(Int16[] input_stream, Int32 input_rate,
                                        Int16[] output_stream, Int32 output_rate)
        {
            // The arrays are passed as they are; the caller must size output_stream to fit
            // output_rate.
            NativeMethods.LPFilterSimple(input_stream, input_rate, output_stream, output_rate);
        }

        /// <summary>
        /// LPOFilter Frequencies
        /// </summary>
        public enum LPFreq : int
        {
            /// <summary>
            /// 150Hz
            /// </summary>
            lpfreq150Hz = 150,
            /// <summary>
            /// 40Hz
            /// </summary>
            lpfreq40Hz = 40,
            /// <summary>
            /// 30Hz
            /// </summary>
            lpfreq30Hz = 30,
            /// <summary>
            /// 25Hz
            /// </summary>
            lpfreq25Hz = 25,
            /// <summary>
            /// OFF
            /// </summary>
            lpfreqOff = 0
        };

#region IDisposable

        /// <summary>
        /// Dispose()
        /// </summary>
        public void Dispose()
        {
            // A second Dispose call does nothing, because the handle has already been set to null;
            // calls to Filter after Dispose will fail.
            _handle?.Dispose();
            _handle = null;
        }

#endregion
    }
}

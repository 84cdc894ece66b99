using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Cyrinor.ECG
{

    /// <summary>
    /// P/Invoke methods
    /// </summary>
    internal class NativeMethods
    {
        /// <summary>
        /// SigProcFlt.dll
        /// </summary>
        internal const string DLLNAME = "SigProcFlt";

        /// <summary>
        /// SetDllDirectory
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool SetDllDirectory(string path);


        /// <summary>
        /// AddDllDirectory
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern IntPtr AddDllDirectory(string path);

        /// <summary>
        /// GetLastError
        /// </summary>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        public static extern uint GetLastError();

        /// <summary>
        /// Runs once, before the first call into any member of this class, so every native import
        /// below resolves against the directory chosen here.
        /// </summary>
        static NativeMethods()
        {
            // Holds the architecture subfolder name; every Windows path assigns it before use.
            string subdir;

            // A 4-byte pointer means a 32-bit process, which can only load the x86 native build.
            if (IntPtr.Size == 4 && RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                subdir = "x86";
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // Any other pointer size on Windows is treated as 64-bit and loads the x64 build.
                subdir = "x64";
            }
            else
            {
                // Off Windows the search path is left alone, so the native library must be found
                // by the platform's own loader rules.
                return;
            }

            // This test always passes, because each branch that reaches here has assigned a
            // non-empty name.
            if (subdir != string.Empty)
            {
                // CodeBase is a file URI rather than a plain path, so it is converted through Uri
                // to get a local directory.
                var location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
                var uri = new Uri(location);
                location = uri.LocalPath;
                // The native builds are expected in "x86" or "x64" subfolders beside this
                // assembly.
                string myDLLPath = Path.Combine(location, subdir);
                // SetDllDirectory replaces the process-wide extra search directory, so a later
                // call elsewhere in the process would override this one.
                if (!NativeMethods.SetDllDirectory(myDLLPath))
                {
                    // The Win32 error code is read straight away, before another call can
                    // overwrite it.
                    uint err = GetLastError();
                    // An exception thrown here surfaces as a TypeInitializationException, and
                    // every later use of NativeMethods then fails in the same way.
                    throw new ApplicationException("SetDllDirectory failed=" + myDLLPath + ";err=" + err.ToString());
                }
            }

        }


        /// <summary>
        /// FilterLib_MaxChannels
        /// </summary>
        /// <returns></returns>
        [DllImport(DLLNAME)]
        public static extern int FilterLib_MaxChannels();


        /// <summary>
        /// LPDestroy
        /// </summary>
        /// <param name="handle"></param>
        [DllImport(DLLNAME)]
        public static extern void LPDestroy(IntPtr handle);

        /// <summary>
        /// LPCreate
        /// </summary>
        /// <param name="numchan"></param>
        /// <param name="lpfreq"></param>
        /// <param name="sampling_rate"></param>
        /// <param name="smoothing_filter"></param>
        /// <returns></returns>
        [DllImport(DLLNAME)]
        public static extern LPFilter.LLHandle LPCreate(short numchan, int lpfreq, int sampling_rate, int smoothing_filter);
        /// <summary>
        /// LPSwitchFilter
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="nFilter"></param>
        [DllImport(DLLNAME)]
        public static extern void LPSwitchFilter(LPFilter.LLHandle handle, int nFilter);
        /// <summary>
        /// LPfilter
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="RawEcg"></param>
        /// <param name="in_flags"></param>
        /// <param name="FilteredEcg"></param>
        /// <param name="outflags"></param>
        [DllImport(DLLNAME)]
        public static extern void LPfilter(LPFilter.LLHandle handle, [In] short[] RawEcg, short in_flags, [Out] short[] FilteredEcg, out short outflags);
        /// <summary>
        /// LPFilterSimple
        /// </summary>
        /// <param name="input_stream"></param>
        /// <param name="input_rate"></param>
        /// <param name="output_stream"></param>
        /// <param name="output_rate"></param>
        [DllImport(DLLNAME)]
        public static extern void LPFilterSimple([In] short[] input_stream, int input_rate, [Out] short[] output_stream, int output_rate);
        /// <summary>
        /// LPFilterBuffer
        /// </summary>
        /// <param name="lpfreq"></param>
        /// <param name="smoothing_filter"></param>
        /// <param name="sampling_rate"></param>
        /// <param name="inBuffer"></param>
        /// <param name="outBuffer"></param>
        /// <param name="n_samples"></param>
        [DllImport(DLLNAME)]
        public static extern void LPFilterBuffer(int lpfreq, int smoothing_filter, int sampling_rate, [In] short[] inBuffer, [Out] short[] outBuffer, int n_samples);
        /// <summary>
        /// LPGetDelay
        /// </summary>
        /// <param name="lpfreq"></param>
        /// <param name="sampling_rate"></param>
        /// <returns></returns>
        [DllImport(DLLNAME)]
        public static extern short LPGetDelay(int lpfreq, int sampling_rate);

        /// <summary>
        /// LPFlush
        /// </summary>
        /// <param name="handle"></param>
        [DllImport(DLLNAME)]
        public static extern void LPFlush(LPFilter.LLHandle handle);

        /// <summary>
        /// ACinit
        /// </summary>
        /// <param name="numchan"></param>
        /// <param name="acfreq"></param>
        /// <param name="sampling_rate"></param>
        [DllImport(DLLNAME)]
        public static extern void ACinit(short numchan, ACFilter.ACFreq acfreq, int sampling_rate);
        /// <summary>
        /// ACSwitchFilter
        /// </summary>
        /// <param name="acfreq"></param>
        [DllImport(DLLNAME)]
        public static extern void ACSwitchFilter(ACFilter.ACFreq acfreq);
        /// <summary>
        /// ACfilter
        /// </summary>
        /// <param name="RawEcg"></param>
        /// <param name="FilteredEcg"></param>
        [DllImport(DLLNAME)]
        public static extern void ACfilter([In] short[] RawEcg, [Out] short[] FilteredEcg);
        /// <summary>
        /// ACFilterBuffer
        /// </summary>
        /// <param name="acfreq"></param>
        /// <param name="sampling_rate"></param>
        /// <param name="RawEcg"></param>
        /// <param name="FilteredEcg"></param>
        /// <param name="n_samples"></param>
        [DllImport(DLLNAME)]
        public static extern void ACFilterBuffer(ACFilter.ACFreq acfreq, int sampling_rate, [In] short[] RawEcg, [Out] short[] FilteredEcg, int n_samples);

        /// <summary>
        /// HPinit
        /// </summary>
        /// <param name="numchan"></param>
        /// <param name="sampling_rate"></param>
        [DllImport(DLLNAME)]
        public static extern void HPinit(short numchan, int sampling_rate);
        /// <summary>
        /// HPfilter
        /// </summary>
        /// <param name="RawEcg"></param>
        /// <param name="in_flags"></param>
        /// <param name="FilteredEcg"></param>
        /// <param name="delayed_flags"></param>
        [DllImport(DLLNAME)]
        public static extern void HPfilter([In] int[] RawEcg, short in_flags, [Out] short[] FilteredEcg, out short delayed_flags);
        /// <summary>
        /// HPgetDCOffset
        /// </summary>
        /// <param name="DCoffsets"></param>
        [DllImport(DLLNAME)]
        public static extern void HPgetDCOffset([Out] int[] DCoffsets);
        /// <summary>
        /// HPGetChannelsCount
        /// </summary>
        /// <returns></returns>
        [DllImport(DLLNAME)]
        public static extern int HPGetChannelsCount();

        /// <summary>
        /// HPSwitchFilter
        /// </summary>
        /// <param name="nOnOff"></param>
        [DllImport(DLLNAME)]
        public static extern void HPSwitchFilter(HPFilter.HPFreq nOnOff);
        /// <summary>
        /// HPFilterBuffer
        /// </summary>
        /// <param name="sampling_rate"></param>
        /// <param name="inBuffer"></param>
        /// <param name="outBuffer"></param>
        /// <param name="n_samples"></param>
        [DllImport(DLLNAME)]
        public static extern void HPFilterBuffer(int sampling_rate, [In] int[] inBuffer, [Out] short[] outBuffer, int n_samples);
        /// <summary>
        /// HPFilterDelay
        /// </summary>
        /// <param name="sampling_rate"></param>
        /// <returns></returns>
        [DllImport(DLLNAME)]
        public static extern short HPFilterDelay(int sampling_rate);

        /// <summary>
        /// LFHisteresysInit
        /// </summary>
        /// <param name="numchannel"></param>
        /// <param name="sampling_rate"></param>
        /// <param name="lff"></param>
        /// <param name="deb_ms"></param>
        /// <param name="his_ms"></param>
        [DllImport(DLLNAME)]
        public static extern void LFHisteresysInit(short numchannel, int sampling_rate, LFHisteresysFilter.LeadFailFlagsSemantic lff, int deb_ms, int his_ms);
        /// <summary>
        /// LFHisteresysProcess
        /// </summary>
        /// <param name="RawEcg"></param>
        /// <param name="in_flags"></param>
        /// <param name="outCHFlags"></param>
        /// <param name="FilteredEcg"></param>
        /// <returns></returns>
        [DllImport(DLLNAME)]
        public static extern short LFHisteresysProcess([In] int[] RawEcg, short in_flags, out short outCHFlags, [Out] int[] FilteredEcg);


        /// <summary>
        /// InitializeSpikeRemLibrary
        /// </summary>
        /// <param name="numchan"></param>
        /// <param name="sampling_rate"></param>
        /// <param name="Ante_ms"></param>
        /// <param name="Post_ms"></param>
        [DllImport(DLLNAME)]
        public static extern void InitializeSpikeRemLibrary(Int32 numchan, Int32 sampling_rate, Int32 Ante_ms, Int32 Post_ms);
        /// <summary>
        /// ResetSpikeRemState
        /// </summary>
        [DllImport(DLLNAME)]
        public static extern void ResetSpikeRemState();
        /// <summary>
        /// FilterPMSpikes
        /// </summary>
        /// <param name="inECG"></param>
        /// <param name="inFL"></param>
        /// <param name="inPM"></param>
        /// <param name="outECG"></param>
        /// <param name="outLF"></param>
        /// <param name="outPM"></param>
        [DllImport(DLLNAME)]
        public static extern void FilterPMSpikes([In] Int32[] inECG, UInt16 inFL, bool inPM, [Out] Int32[] outECG, out UInt16 outLF, out bool outPM);



    }
}

/*
 * Declares P/Invoke entry points into the native SigProcHR library and kernel32, and sets the DLL
 * search path before any of them are used. The static constructor runs before the first call
 * through this class. On Windows it points the loader at an x86 or x64 subfolder beside the
 * managed assembly, chosen by pointer size, before SigProcHR is resolved. On other platforms no
 * directory is set, and the loader's default search applies.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Cyrinor.ECG
{
    internal class NativeMethods
    {
        internal const string DLLNAME = "SigProcHR";
        
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetDllDirectory(string path);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr AddDllDirectory(string path);

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern uint GetLastError();

        [DllImport(NativeMethods.DLLNAME, EntryPoint = "SynchQRSInit", SetLastError = false)]
        internal static extern void SynchQRSInit(short sensitivity, int sync_slope);

        [DllImport(NativeMethods.DLLNAME, EntryPoint = "FastQRSDetector", SetLastError = false)]
        internal static extern int FastQRSDetector([In]short[] rawSample, int Pace, short lf_msk);

        [DllImport(NativeMethods.DLLNAME, EntryPoint = "ComputeAvgRR", SetLastError = false)]
        internal static extern int ComputeAvgRR(int detect, ref short avg_rr);

        [DllImport(NativeMethods.DLLNAME, EntryPoint = "ResetComputeAvgRRState", SetLastError = false)]
        internal static extern void ResetComputeAvgRRState();

        [DllImport(NativeMethods.DLLNAME, EntryPoint = "InitializeHRLibrary", SetLastError = false)]
        internal static extern void InitializeHRLibrary(int sampling_rate);

        static NativeMethods()
        {
            // A 4-byte IntPtr means a 32-bit process and gives "x86", any other Windows process
            // gets "x64", and a non-Windows platform gives an empty string, which skips the setup
            // below.
            var bitness = (IntPtr.Size == 4)
                          && RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                              ? "x86"
                              : RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                                  ? "x64"
                                  : string.Empty;

            if (bitness != string.Empty)
            {
                var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase);
                path = new Uri(path).LocalPath;
                path = Path.Combine(path, bitness);

                // An exception thrown here surfaces as a TypeInitializationException, and every
                // later use of NativeMethods then fails the same way.
                if (!SetDllDirectory(path))
                {
                    var errorCode = GetLastError();
                    throw new ApplicationException($"SetDllDirectory failed={path};err={errorCode}");
                }
            }
        }

    }
}

/*
 * Binds the C memset function from a native library as a cdecl delegate and exposes it through
 * Fill, which passes the destination pointer, fill value and byte count straight to the native
 * call and returns its result.
 */
using System;
using System.Runtime.InteropServices;

namespace Mivoza.Pdf.Render.NetStandard
{
    class NativeMemset
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate IntPtr Memset(IntPtr dest, int c, int byteCount);
        private static readonly Lazy<IntPtr> handle;
        internal static Memset memset;

        static NativeMemset()
        {
            handle     = new Lazy<IntPtr>(() => NativeLibraryLoader.LoadLibrary<NativeMemset>(LibraryName));
            // This must come after the handle is assigned, because GetFunction reads handle.Value,
            // so the library is actually loaded here, during type initialization.
            memset     = GetFunction<Memset>("memset");
        }

        private static T GetFunction<T>(string name) where T : Delegate
        {
            return NativeLibraryLoader.GetFunction<T>(handle.Value, name);
        }

        private static string LibraryName
        {
            get
            {
                return         "";
            }
        }

        internal static IntPtr Fill(IntPtr dest, int c, int byteCount)
        {
            return memset(dest, c, byteCount);
        }
    }
}

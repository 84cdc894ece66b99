using System;
using System.Runtime.InteropServices;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Loads a native library and binds its exported functions to delegates.
    /// </summary>
    internal static class NativeLibraryLoader
    {
        /// <summary>
        /// Handle of the named library, searched beside the assembly of T first.
        /// </summary>
        internal static IntPtr LoadLibrary<T>(string libraryName)
        {
            return NativeLibrary.Load(libraryName, typeof(T).Assembly, null);
        }

        /// <summary>
        /// The exported function as a delegate of type T.
        /// </summary>
        internal static T GetFunction<T>(IntPtr library, string name) where T : Delegate
        {
            return Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(library, name));
        }
    }
}

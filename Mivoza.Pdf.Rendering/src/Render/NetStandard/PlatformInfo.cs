/*
 * Reports platform facts to the renderer. The operating system and ARM flags always return false,
 * and Is64Bit is fixed once, in the static constructor, from the pointer size: 8 bytes means a
 * 64-bit process.
 */
using System;

namespace Mivoza.Pdf.Render.NetStandard
{
    static class PlatformInfo
    {
        static PlatformInfo()
        {
            Is64Bit = (IntPtr.Size == 8);
        }
        
        internal static bool IsUnix
        {
            get { return false; }
        }

        internal static bool IsWindows
        {
            get { return false; }
        }

        internal static bool IsMac
        {
            get { return false; }
        }

        internal static bool IsLinux
        {
            get { return false; }
        }

        internal static bool IsArm
        {
            get { return false; }
        }

        internal static bool Is64Bit
        {
            get;
        }
    }

   
}

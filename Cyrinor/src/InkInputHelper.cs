/*
 * Opens and closes the Windows touch keyboard: opening starts the TabTip process when the
 * VirtualKeyboard setting is on and no tracked instance is running, and closing finds the keyboard
 * window and sends it a close system command through user32. Closing only drops the process
 * reference without ending the process, so the next open always starts it again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Diagnostics;

using NLog;

namespace Cyrinor
{
    public static class InkInputHelper
    {
        private static NLog.Logger myLogger = LogManager.GetLogger("default");

        public static List<object> myDevices = new List<object>();
        public static Type myType = null;

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern Int32 FindWindow(String lpClassName, String lpWindowName);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern Int32 SendMessage(Int32 hWnd, UInt32 Msg, Int32 wParam, Int32 lParam);

        /// <summary>
        /// Win32 values: WM_SYSCOMMAND carrying SC_CLOSE asks a window to close as its system menu
        /// would.
        /// </summary>
        public const int WM_SYSCOMMAND = 0x0112;
        public const int SC_CLOSE = 0xF060;
        static Process myProcess;
        /// <summary>
        /// Does nothing unless force is true or the VirtualKeyboard setting is on; a handle that is
        /// not positive means no window was found and no message is sent.
        /// </summary>
        public static void closeOnScreenKeyboard(bool force = false)
        {
            if (force == false && SettingsCore.VirtualKeyboard == false) return;
            int hwnd = FindWindow("IPTIP_Main_Window", "");
            if (hwnd > 0)
            {
                SendMessage(hwnd, WM_SYSCOMMAND, SC_CLOSE, 0);
            }
            if (myProcess != null)
            {
                myProcess = null;
            }
        }
        public static void openOnScreenKeyboard()
        {
            if (SettingsCore.VirtualKeyboard == true)
            {
                if (myProcess == null || myProcess.HasExited == true)
                {
                    myProcess = Process.Start(@"C:/Program Files/Common Files/Microsoft Shared/ink/TabTip.exe");
                    // Blocks for up to one second, returning sooner only if the process exits.
                    myProcess.WaitForExit(1000);
                }
            }
        }

        public static void EnableWPFTabletSupport()
        {
            myLogger.Debug("BEGIN");
            // With no devices it returns before the END log; otherwise it only logs.
            if (myDevices.Count == 0) return;
            myLogger.Debug("END");
        }
    }// Class
}// Namespace

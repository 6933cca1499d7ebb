/*
 * Shows the Windows touch keyboard by launching TabTip.exe from the common program files folder,
 * and hides it by posting a close command to its main window, found by class name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace NorleDex.Common
{
    /// <summary>
    /// 打开与关闭 Windows 触摸键盘
    /// </summary>
    public static class InputPanelHelper
    {
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_CLOSE = 0xF060;

        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        public static void ShowInputPanel()
        {
            try
            {
                string tabTip = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"microsoft shared\ink\TabTip.exe");
                // Starts the program through the shell; any failure, such as a missing file, is
                // ignored, so callers never see an exception.
                Process.Start(new ProcessStartInfo(tabTip) { UseShellExecute = true });
            }
            catch
            {
            }
        }

        public static void HideInputPanel()
        {
            IntPtr panel = FindWindow("IPTip_Main_Window", null);
            if (panel != IntPtr.Zero)
            {
                // PostMessage returns at once without waiting for the panel to close; when no such
                // window exists, nothing is sent.
                PostMessage(panel, WM_SYSCOMMAND, SC_CLOSE, 0);
            }
        }
    }
}

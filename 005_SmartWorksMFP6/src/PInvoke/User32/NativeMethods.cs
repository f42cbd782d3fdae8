using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace SmartWorks_MFP6.PInvoke.User32
{
    internal static class NativeMethods
    {
        /// <summary>
        /// https://msdn.microsoft.com/en-us/concurrency/ms633545.aspx
        /// </summary>
        /// <param name="uiCommand">http://msdn.microsoft.com/en-gb/library/windows/desktop/ms633548(v=vs.85).aspx</param>
        /// <remarks>OpenIcon  http://msdn.microsoft.com/en-gb/library/windows/desktop/ms633548(v=vs.85).aspx</remarks>
        /// <returns>If the window was previously visible, the return value is nonzero. If the window was previously hidden, the return value is zero.</returns>
        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, Int32 nCmdShow);

        //hWnd [in]
        //    Type: HWND

        //    A handle to the window that should be activated and brought to the foreground.
        //Parameters

        //hWnd 
        //Type: HWND
        //A handle to the window that should be activated and brought to the foreground.
        //Return value

        //Type: BOOL
        //If the window was brought to the foreground, the return value is nonzero. If the window was not brought to the foreground, the return value is zero.
        //Remarks

        //The system restricts which processes can set the foreground window. A process can set the foreground window only if one of the following conditions is true:
        //The process is the foreground process.
        //The process was started by the foreground process.
        //The process received the last input event.
        //There is no foreground process.
        //The calling process can call the AllowSetForegroundWindow function only when one of its threads is performing any of these conditions.
        //Additionally, the foreground process can call the LockSetForegroundWindow function to disable calls to the SetForegroundWindow function.
        //An application cannot force a window to the foreground while the user is working with another window. Instead, Windows flashes the taskbar button of the window to notify the user.
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Show command for ShowWindow that shows the window maximized.
        /// </summary>
        public const int SW_SHOWMAXIMIZED = 3;
    }
}

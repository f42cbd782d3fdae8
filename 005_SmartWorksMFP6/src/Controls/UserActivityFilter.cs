using System;
using System.Runtime.InteropServices;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Reads the time since the last user input from Windows, for the idle time-outs of the
    /// views, the dialogs and the App timer.
    /// </summary>
    public static class UserActivityFilter
    {
        [StructLayout(LayoutKind.Sequential)]
        struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        /// <summary>
        /// The idle time is zero when Windows cannot tell, so no time-out fires on a failed read.
        /// </summary>
        public static IdleTimeInfo GetIdleTimeInfo()
        {
            LASTINPUTINFO lii = new LASTINPUTINFO();
            lii.cbSize = (uint)Marshal.SizeOf(typeof(LASTINPUTINFO));
            uint idleMs = 0;
            if (GetLastInputInfo(ref lii))
            {
                // Both are tick counts in milliseconds; unsigned subtraction stays right when the
                // tick count wraps after 49.7 days.
                idleMs = unchecked((uint)Environment.TickCount - lii.dwTime);
            }
            return new IdleTimeInfo { IdleTime = TimeSpan.FromMilliseconds(idleMs) };
        }
    }
}

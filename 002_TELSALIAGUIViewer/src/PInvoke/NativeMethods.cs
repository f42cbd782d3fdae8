using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TELSALIA.GUI.Viewer.PInvoke
{
    /// <summary>
    /// The Windows functions the viewer calls: memory copy and fill (kernel32) and the system's
    /// colour profile directory (mscms).
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        internal static extern void RtlCopyMemory(IntPtr destination, IntPtr source, UIntPtr length);

        internal static void RtlFillMemory(IntPtr destination, uint length, byte fill)
        {
            FillMemory(destination, new UIntPtr(length), fill);
        }

        [DllImport("kernel32.dll", EntryPoint = "RtlFillMemory")]
        private static extern void FillMemory(IntPtr destination, UIntPtr length, byte fill);

        [DllImport("mscms.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetColorDirectoryW(string machineName, StringBuilder buffer, ref uint size);

        /// <summary>
        /// The folder of the installed colour profiles, or "" when it can't be read.
        /// </summary>
        internal static string GetColorDirectory()
        {
            uint size = 260 * 2;
            var buffer = new StringBuilder((int)size / 2);
            return GetColorDirectoryW(null, buffer, ref size) ? buffer.ToString() : "";
        }
    }
}

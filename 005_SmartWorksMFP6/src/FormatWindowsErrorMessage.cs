/*
 * Turns a Windows error code into its system message text by calling FormatMessage in Kernel32,
 * and returns null when that lookup fails.
 */
using System;
using System.Runtime.InteropServices;

namespace SmartWorks_MFP6
{
    class FormatWindowsErrorMessage
    {
        private const uint FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
        private const uint FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
        private const uint FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
        private const uint FORMAT_MESSAGE_ARGUMENT_ARRAY = 0x00002000;
        private const uint FORMAT_MESSAGE_FROM_HMODULE = 0x00000800;
        private const uint FORMAT_MESSAGE_FROM_STRING = 0x00000400;

        [DllImport("Kernel32.dll", SetLastError = true)]
        private static extern uint FormatMessage(
           uint dwFlags,
           IntPtr lpSource,
           uint dwMessageId,
           uint dwLanguageId,
           ref IntPtr lpBuffer,
           uint nSize,
           IntPtr pArguments
          );

        public static string GetMessageStr(int nLastError)
        {
            IntPtr pbuf = IntPtr.Zero;
            // ALLOCATE_BUFFER makes the system allocate the text and store its address in pbuf, so
            // an nSize of 0 is accepted; language 0 lets Windows choose the default language, and
            // a zero return means the call failed.
            if (FormatMessage(FORMAT_MESSAGE_ALLOCATE_BUFFER | FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS, IntPtr.Zero, (uint)nLastError, 0, ref pbuf, 0, IntPtr.Zero) == 0)
            {
                Marshal.GetLastWin32Error();
                return null;
            }
            return Marshal.PtrToStringAnsi(pbuf);
        }

    }
}

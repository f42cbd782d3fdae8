using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Safe removal of the USB stick: the volume is locked, dismounted and ejected, so no write is
    /// left pending when the stick is pulled.
    /// </summary>
    public static class RemoveUSB
    {
        const uint GENERIC_READ = 0x80000000;
        const uint GENERIC_WRITE = 0x40000000;
        const uint FILE_SHARE_READ = 0x1;
        const uint FILE_SHARE_WRITE = 0x2;
        const uint OPEN_EXISTING = 3;
        const uint FSCTL_LOCK_VOLUME = 0x00090018;
        const uint FSCTL_DISMOUNT_VOLUME = 0x00090020;
        const uint IOCTL_STORAGE_MEDIA_REMOVAL = 0x002D4804;
        const uint IOCTL_STORAGE_EJECT_MEDIA = 0x002D4808;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern SafeFileHandle CreateFile(string fileName, uint access, uint share, IntPtr security, uint creation, uint flags, IntPtr template);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool DeviceIoControl(SafeFileHandle device, uint code, ref byte inBuffer, int inSize, IntPtr outBuffer, int outSize, out int returned, IntPtr overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool DeviceIoControl(SafeFileHandle device, uint code, IntPtr inBuffer, int inSize, IntPtr outBuffer, int outSize, out int returned, IntPtr overlapped);

        /// <summary>
        /// drive is the stick's root, such as "E:\"; only its letter is used. Throws a
        /// Win32Exception when the drive cannot be opened, locked (a file on it is still open),
        /// dismounted or ejected.
        /// </summary>
        public static void RemoveDrive(string drive)
        {
            string volume = @"\\.\" + drive.Substring(0, 1) + ":";
            using (SafeFileHandle handle = CreateFile(volume, GENERIC_READ | GENERIC_WRITE, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero))
            {
                if (handle.IsInvalid)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                int returned;
                // A lock can fail for a moment while Windows still holds the volume, so it is tried
                // a few times before giving up.
                bool locked = false;
                for (int i = 0; i < 10 && !locked; i++)
                {
                    locked = DeviceIoControl(handle, FSCTL_LOCK_VOLUME, IntPtr.Zero, 0, IntPtr.Zero, 0, out returned, IntPtr.Zero);
                    if (!locked)
                    {
                        System.Threading.Thread.Sleep(200);
                    }
                }
                if (!locked
                    || !DeviceIoControl(handle, FSCTL_DISMOUNT_VOLUME, IntPtr.Zero, 0, IntPtr.Zero, 0, out returned, IntPtr.Zero))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                byte preventRemoval = 0;
                DeviceIoControl(handle, IOCTL_STORAGE_MEDIA_REMOVAL, ref preventRemoval, 1, IntPtr.Zero, 0, out returned, IntPtr.Zero);
                if (!DeviceIoControl(handle, IOCTL_STORAGE_EJECT_MEDIA, IntPtr.Zero, 0, IntPtr.Zero, 0, out returned, IntPtr.Zero))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
        }
    }
}

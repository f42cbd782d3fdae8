using System;
using System.Net;
using System.Runtime.InteropServices;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// Connects a Windows share (UNC path) with the given credentials through the Windows
    /// network-connection API (mpr.dll), without a drive letter, and releases the connection again.
    /// </summary>
    public class ConnectToSharedFolder : IDisposable
    {
        private const int RESOURCETYPE_DISK = 1;
        private const int CONNECT_INTERACTIVE = 0x00000008;
        private const int CONNECT_PROMPT = 0x00000010;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NETRESOURCE
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NETRESOURCE netResource, string password, string username, int flags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        private string connectedPath;

        /// <summary>
        /// True when the share can be used. interactive lets Windows ask the user for other
        /// credentials when these are refused (only from the user interface).
        /// </summary>
        public bool Connect(string remotePath, NetworkCredential credentials, bool interactive)
        {
            NETRESOURCE netResource = new NETRESOURCE();
            netResource.dwType = RESOURCETYPE_DISK;
            netResource.lpRemoteName = ShareOf(remotePath);

            string userName = credentials?.UserName;
            if (!string.IsNullOrEmpty(credentials?.Domain))
            {
                userName = credentials.Domain + "\\" + userName;
            }

            int result = WNetAddConnection2(netResource, credentials?.Password, string.IsNullOrEmpty(userName) ? null : userName, interactive ? CONNECT_INTERACTIVE | CONNECT_PROMPT : 0);
            if (result == 0)
            {
                connectedPath = netResource.lpRemoteName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Releases the connection this object made, if any.
        /// </summary>
        public void Close()
        {
            if (connectedPath != null)
            {
                Close(connectedPath);
                connectedPath = null;
            }
        }

        /// <summary>
        /// Releases a connection to the share, whoever made it.
        /// </summary>
        public static void Close(string remotePath)
        {
            WNetCancelConnection2(ShareOf(remotePath), 0, true);
        }

        /// <summary>
        /// The share a path lies in: \\server\share of \\server\share\scans\new.
        /// </summary>
        private static string ShareOf(string path)
        {
            string[] parts = path.TrimStart('\\').Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            return path.StartsWith(@"\\") && parts.Length >= 2 ? @"\\" + parts[0] + "\\" + parts[1] : path.TrimEnd('\\');
        }

        /// <summary>
        /// Leaves the connection: ServerFileSelection lists each folder of the share in a using
        /// block while it still browses the share, and releases it with Close on OK or Cancel.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

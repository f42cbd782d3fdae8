using System.Runtime.InteropServices;

namespace TELSALIA.Logic.TaskWrapper.ImageTransfer
{
    /// <summary>
    /// The colour depth of a page: of a file's pages, of a scan, of a filter's output, of the
    /// pages the viewer chain sends.
    /// </summary>
    public enum ColorDepthType
    {
        CM_MONOCHROME_1_BIT,
        CM_GRAY_4_BIT,
        CM_GRAY_8_BIT,
        CM_COLOR_8_BIT,
        CM_COLOR_24_BIT,
        CM_COLOR_32_BIT,
    }

    /// <summary>
    /// The page a chain is about to send, line by line.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ImageTransferHeader
    {
        public ColorDepthType colorDepth;
        public int width;
        public int length;
    }

    /// <summary>
    /// How a transfer ended: the engine's result code and, on an error, its text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ImageTransferResult
    {
        public uint result;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string errorText;
    }

    /// <summary>
    /// One palette entry, as in a Windows bitmap.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RGBQUAD
    {
        public byte rgbBlue;
        public byte rgbGreen;
        public byte rgbRed;
        public byte rgbReserved;
    }
}

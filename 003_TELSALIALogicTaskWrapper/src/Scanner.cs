using System.Runtime.InteropServices;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;

namespace TELSALIA.Logic.TaskWrapper.Scanner
{
    public enum ScannerCommandType
    {
        OPEN,
        CLOSE,
    }

    /// <summary>
    /// The scanner's state as read from its mode property.
    /// </summary>
    public enum SCANNER_STATUS
    {
        STANDBY,
    }

    /// <summary>
    /// Where the original goes once it is scanned.
    /// </summary>
    public enum OriginalPositionType
    {
        eScan_OriginalPosition_HoldStacker,
        eScan_OriginalPosition_ReturnRear,
    }

    /// <summary>
    /// How the scanner scans: speed, resolution, colour depth, and the area in 1/1200 inch.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ScannerOptions
    {
        public int speed;
        public int Dpi;
        public int xDpi;
        public int yDpi;
        public int width;
        public int length;
        public int xOffset;
        public int yOffset;
        public ColorDepthType colorDepth;
        public OriginalPositionType originalPosition;
    }
}

using System.Drawing;
using System.Runtime.InteropServices;
using TELSALIA.Logic.TaskWrapper.File;
using TELSALIA.Logic.TaskWrapper.Filter;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;
using TELSALIA.Logic.TaskWrapper.Scanner;

namespace TELSALIA.Logic.TaskWrapper.TaskEngine
{
    /// <summary>
    /// The scanner drivers the engine loads when it opens.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DriverSetup
    {
        public enum Type
        {
            CONTEX,
            COLORTRAC,
        }

        public Type Contex;
        public Type Colortrac;
    }

    /// <summary>
    /// A single transfer, or a page added to a multi-page document that the last page completes.
    /// </summary>
    public enum TransferType
    {
        TRANSFER_FILE,
        MULTI_TRANSFER_CONTINUE,
        MULTI_TRANSFER_COMPLETE,
    }

    public enum TransferSourceType
    {
        SCANNER,
        FILE,
        MEMORY,
    }

    /// <summary>
    /// Where a transfer goes; NONE runs the source and the detections only.
    /// </summary>
    public enum TransferTargetType
    {
        NONE,
        FILE,
        MEMORY,
        PRINTER,
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SuperScannerOptions
    {
        public int cfc;
        public int maxLength;
    }

    /// <summary>
    /// The part of the memory image a transfer reads, and its rotation.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MemorySourceOptions
    {
        public RectangleF Area;
        public double RotateInDegrees;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct TransferSourceOptions
    {
        public TransferSourceType source;
        public int page;
        public ScannerOptions scannerOptions;
        public SuperScannerOptions superScannerOptions;
        public MemorySourceOptions memoryOptions;
        public FileSourceOptions fileOptions;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct TransferTargetOptions
    {
        public TransferTargetType target;
        public bool twoFiles;
        public FileTargetOptions file1;
    }

    /// <summary>
    /// One transfer through the engine: from a source (scanner, file or the memory image) through
    /// the filters to a target (file, memory image or printer).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TransferOptions
    {
        public TransferType transferType;
        public TransferSourceOptions sourceOptions;
        public TransferTargetOptions targetOptions;
        public FilterCollectionOptions filterOptions;

        /// <summary>
        /// A single transfer with no filter changing the image: scale 1, 24-bit colour, full
        /// black-to-white range, neutral LUT and paper white, no size detection, no blueprint filter.
        /// </summary>
        public static TransferOptions Default
        {
            get
            {
                TransferOptions options = new TransferOptions();
                options.filterOptions.scaleOptions.factorX = 1.0;
                options.filterOptions.scaleOptions.factorY = 1.0;
                options.filterOptions.iccOptions.paperWhiteR = 255;
                options.filterOptions.iccOptions.paperWhiteG = 255;
                options.filterOptions.iccOptions.paperWhiteB = 255;
                options.filterOptions.iccOptions.paperWhiteGain = 1.0;
                options.filterOptions.colorDepthOptions.colorDepth = ColorDepthType.CM_COLOR_24_BIT;
                options.filterOptions.bwPointOptions.whitepoint = 255;
                options.filterOptions.lutOptions.red = 1.0f;
                options.filterOptions.lutOptions.green = 1.0f;
                options.filterOptions.lutOptions.blue = 1.0f;
                options.filterOptions.lutOptions.gamma = 1.0f;
                options.filterOptions.lutOptions.whitePoint = 255;
                options.filterOptions.filterThresholdToColourOptions.isDisabled = true;
                return options;
            }
        }
    }
}

using System.Runtime.InteropServices;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;

namespace TELSALIA.Logic.TaskWrapper.File
{
    public enum FileFormatType
    {
        PDF,
        PDF_ECRYPT,
        TIFF,
        JPG,
        DWF,
        XPS,
    }

    public enum TiffCompressionType
    {
        NONE,
        FAX3,
        G4,
    }

    public enum PdfVersion
    {
        V1_4_COMPATIBLE,
        PDFA_1B,
    }

    /// <summary>
    /// One page of a file: size in pixels, resolution in dpi and colour depth.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FilePageInfo
    {
        public int width;
        public int length;
        public int resolution;
        public ColorDepthType colorDepth;
    }

    /// <summary>
    /// What the engine reads from a file: its format and its pages (the first pageCount of pages).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FileDocumentInfo
    {
        private const int MaxPages = 1000;

        public FileFormatType format;
        public int pageCount;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MaxPages)]
        public FilePageInfo[] pages;

        public static FileDocumentInfo Default
        {
            get { return new FileDocumentInfo() { pages = new FilePageInfo[MaxPages] }; }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FilePathOptions
    {
        public string inputPath;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct GhostScriptOptions
    {
        public bool allowGhostScript;
    }

    /// <summary>
    /// The file a transfer reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FileSourceOptions
    {
        public FileFormatType format;
        public FilePathOptions pathOptions;
        public GhostScriptOptions ghostScriptOptions;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FileBaseOptions
    {
        public string outputPath;
        public string iccPath;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct TifOptions
    {
        public TiffCompressionType compression;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct JpgOptions
    {
        public int quality;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PdfOptions
    {
        public PdfVersion version;
        public string title;
        public bool flateCompression;
        public JpgOptions jpgOptions;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DwfOptions
    {
        public JpgOptions jpgOptions;
        public TifOptions tifOptions;
    }

    /// <summary>
    /// The file a transfer writes, and the options of each format.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FileTargetOptions
    {
        public FileFormatType fileFormat;
        public FileBaseOptions baseOptions;
        public TifOptions tifOptions;
        public JpgOptions jpgOptions;
        public PdfOptions pdfOptions;
        public DwfOptions dwfOptions;
    }
}

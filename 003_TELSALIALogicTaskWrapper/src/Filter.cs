using System.Runtime.InteropServices;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;

namespace TELSALIA.Logic.TaskWrapper.Filter
{
    public enum IccRenderingIntentType
    {
        ABSOLUTE_COLORIMETRIC,
        MEDIA_RELATIVE_COLORIMETRIC,
    }

    /// <summary>
    /// How grey turns into black and white: one threshold, or adaptive to the neighbourhood.
    /// </summary>
    public enum BwType
    {
        THRESHOLD,
        ADAPTIVE,
    }

    public enum BwaVersion
    {
        BWA2012,
    }

    public enum SizeDetectVersion
    {
        DISABLED,
        FROM_SCAN_2019,
    }

    /// <summary>
    /// The document the size detection found, in pixels of the memory image, and its resolution.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FilterSizeDetectResult
    {
        public int top;
        public int left;
        public int right;
        public int bottom;
        public int dpiX;

        public static FilterSizeDetectResult Default
        {
            get { return new FilterSizeDetectResult(); }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FitOptions
    {
        public int width;
        public int length;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct PrinterMarginOptions
    {
        public int top;
        public int bottom;
        public int left;
        public int right;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ScaleOptions
    {
        public double factorX;
        public double factorY;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct IccOptions
    {
        public IccRenderingIntentType intent;
        public IccRenderingIntentType outputIntent;
        public string sourcePath;
        public string targetPath;
        public byte blackPt;
        public byte paperWhiteR;
        public byte paperWhiteG;
        public byte paperWhiteB;
        public double paperWhiteGain;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SizeDetectOptions
    {
        public SizeDetectVersion version;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MirrorOptions
    {
        public bool mirror;

        /// <summary>
        /// The mirror filter does nothing while mirror is off.
        /// </summary>
        public bool IsDisabled()
        {
            return !mirror;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BwThresholdOptions
    {
        public byte threshold;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Bwa2012Options
    {
        public int level;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BwAdaptiveOptions
    {
        public BwaVersion version;
        public Bwa2012Options bwa2012Options;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ColorDepthOptions
    {
        public ColorDepthType colorDepth;
        public BwType bwType;
        public BwThresholdOptions bwThresholdOptions;
        public BwAdaptiveOptions bwAdaptiveOptions;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BwPointOptions
    {
        public int blackpoint;
        public int whitepoint;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LutOptions
    {
        public bool chageOrderLutAfterICC;
        public bool negative;
        public float red;
        public float green;
        public float blue;
        public float gamma;
        public int brightness;
        public int contrast;
        public int blackPoint;
        public int whitePoint;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct SharpenOptions
    {
        public double radius;
        public double intensity;
        public int threshold;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BilateralOptions
    {
        public int Radius;
        public int Intensity;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ClcOptions
    {
        public bool moderateGraySaturation;
    }

    /// <summary>
    /// Keeps the reference colour (within threshold) and turns everything else black and white.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FilterThresholdToColourOptions
    {
        public bool isDisabled;
        public bool bPassThroughColour;
        public byte passThroughColourR;
        public byte passThroughColourG;
        public byte passThroughColourB;
        public byte threshold;
    }

    /// <summary>
    /// The filters a transfer, or the viewer chain, runs the image through.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FilterCollectionOptions
    {
        public bool disableDetections;
        public bool disableTransformations;
        public FitOptions fitOptions;
        public PrinterMarginOptions printerMarginOptions;
        public ScaleOptions scaleOptions;
        public IccOptions iccOptions;
        public SizeDetectOptions sizeDetectOptions;
        public MirrorOptions mirrorOptions;
        public ColorDepthOptions colorDepthOptions;
        public BwPointOptions bwPointOptions;
        public LutOptions lutOptions;
        public SharpenOptions sharpenOptions;
        public BilateralOptions bilateralOptions;
        public ClcOptions clcOptions;
        public FilterThresholdToColourOptions filterThresholdToColourOptions;
    }
}

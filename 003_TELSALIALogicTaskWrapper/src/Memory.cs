using Ctx.Errors;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using TELSALIA.Logic.TaskWrapper.Filter;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;

namespace TELSALIA.Logic.TaskWrapper.Memory
{
    /// <summary>
    /// How LoadMemory puts an image into the engine's memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MemoryWriterOptions
    {
    }

    /// <summary>
    /// The part of the memory image a page is read from, at what scale, turned and mirrored how.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MemoryReaderOptions
    {
        public RectangleF Area;
        public float scale;
        public double RotateInRadians;
        public bool horizontalFlip;
    }

    /// <summary>
    /// One page the viewer asks its chain for: read with readerOptions, then scaled by outputScale.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ViewerChainPageOptions
    {
        public MemoryReaderOptions readerOptions;
        public float outputScale;

        public static ViewerChainPageOptions Default
        {
            get
            {
                ViewerChainPageOptions options = new ViewerChainPageOptions();
                options.readerOptions.scale = 1f;
                options.outputScale = 1f;
                return options;
            }
        }
    }

    public delegate uint CallbackOpenPage(ImageTransferHeader header);

    public delegate uint CallbackSubmitLine(IntPtr buffer, int length);

    public delegate uint CallbackClosePage();

    public delegate uint CallbackCancelPage();

    public delegate void CallbackFilterOptionsChanged();

    public delegate void FunctionGetDataSize(IntPtr handle, double rotationInRadians, ref double width, ref double length);

    public delegate uint FunctionSendPage(IntPtr handle, ref ViewerChainPageOptions options);

    public delegate uint FunctionSetFilterOptions(IntPtr handle, ref FilterCollectionOptions options);

    /// <summary>
    /// What the chain calls while it sends a page: open, each line, then close or cancel.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ViewerChainCallbackOptions
    {
        public CallbackOpenPage callbackOpenPage;
        public CallbackSubmitLine callbackSubmitLine;
        public CallbackClosePage callbackClosePage;
        public CallbackCancelPage callbackCancelPage;
    }

    /// <summary>
    /// The chain's handle and the functions the engine fills in when it creates the chain, plus
    /// the callback the chain calls when its filter options change.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ViewerChainFunctions
    {
        public IntPtr handle;
        public CallbackFilterOptionsChanged callbackFilterOptionsChanged;
        public FunctionGetDataSize functionGetDataSize;
        public FunctionSendPage functionSendPage;
        public FunctionSetFilterOptions functionSetFilterOptions;
    }

    /// <summary>
    /// A viewer chain: it renders parts of the engine's memory image for a viewer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ViewerChainOptions
    {
        public ViewerChainCallbackOptions callbackOptions;
        public ViewerChainFunctions functions;

        public static ViewerChainOptions Default
        {
            get { return new ViewerChainOptions(); }
        }
    }

    public class CreateViewerChainResult
    {
        public CtxResult Result { get; set; }

        public ViewerChainOptions Options { get; set; }
    }
}

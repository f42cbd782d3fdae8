using System;
using System.Runtime.InteropServices;
using System.Text;
using TELSALIA.Logic.TaskWrapper.File;
using TELSALIA.Logic.TaskWrapper.Filter;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;
using TELSALIA.Logic.TaskWrapper.Memory;
using TELSALIA.Logic.TaskWrapper.Printer;
using TELSALIA.Logic.TaskWrapper.Property;
using TELSALIA.Logic.TaskWrapper.Scanner;
using TELSALIA.Logic.TaskWrapper.TaskEngine;

namespace TELSALIA.Logic.TaskWrapper.PInvoke
{
    /// <summary>
    /// The entry points of the native engine Task.dll. Each returns the engine's result code (0 is
    /// OK) unless it answers a question. Property values travel as VARIANTs.
    /// </summary>
    internal static class NativeMethods
    {
        private const string Dll = "Task.dll";

        [DllImport(Dll)]
        public static extern uint OpenLibrary(string logDirectory, DriverSetup driverSetup);

        [DllImport(Dll)]
        public static extern uint CloseLibrary();

        [DllImport(Dll)]
        public static extern uint GetErrorText(uint ctxResult, StringBuilder english, StringBuilder localized, int length);

        [DllImport(Dll)]
        public static extern uint SendScannerCommand(ScannerCommandType command);

        [DllImport(Dll)]
        public static extern uint SendPrinterCommand(PrinterCommandType command);

        [DllImport(Dll)]
        public static extern uint DiscoverNetworkPrinters(ref NetworkPrinterList list);

        [DllImport(Dll)]
        public static extern uint GetNetworkPrinterName(ref NetworkPrinterItem printer);

        [DllImport(Dll)]
        public static extern uint GetPrinterQueue(ref PrinterQueueList queueList);

        [DllImport(Dll)]
        public static extern uint RemovePrinter(string printer);

        [DllImport(Dll)]
        public static extern uint CancelPrintJob(string jobId);

        [DllImport(Dll)]
        public static extern uint AddPrinter(bool usb, string ipAddress);

        [DllImport(Dll)]
        public static extern uint CleanupUsbPrinters(ref bool added);

        [DllImport(Dll)]
        public static extern uint Cancel();

        [DllImport(Dll)]
        public static extern uint LoadMemory(ref MemoryWriterOptions options);

        [DllImport(Dll)]
        public static extern uint SaveMemory();

        [DllImport(Dll)]
        public static extern uint ClearMemory();

        [DllImport(Dll)]
        public static extern uint GetFileDocumentInfoAllowGhostScript(bool useGhostScript, ref FileDocumentInfo info, string file);

        [DllImport(Dll)]
        public static extern uint GetFileDocumentInfo(ref FileDocumentInfo info, string file);

        [DllImport(Dll)]
        public static extern uint GetIccDescription(StringBuilder info, int length, string file);

        [DllImport(Dll)]
        public static extern uint DetectSize(out FilterSizeDetectResult result);

        [DllImport(Dll)]
        public static extern uint PickBlackPoint(ref TransferOptions options, out byte value);

        [DllImport(Dll)]
        public static extern uint PickWhitePoint(ref TransferOptions options, out byte value);

        [DllImport(Dll)]
        public static extern uint PickGrayBalance(ref TransferOptions options, out double red, out double green, out double blue);

        [DllImport(Dll)]
        public static extern uint DetectBWPoint(ref TransferOptions options, out byte day, out byte night);

        [DllImport(Dll)]
        public static extern uint DetectBWLevel(ref TransferOptions options, out byte day, out byte night);

        [DllImport(Dll)]
        public static extern uint DetectAlignment(ref TransferOptions options, out double precise);

        [DllImport(Dll)]
        public static extern uint DetectPalette(ref TransferOptions options, [In, Out] RGBQUAD[] palette, ref int size);

        [DllImport(Dll)]
        public static extern uint DetectHistogram(ref TransferOptions options, [In, Out] int[] histogram);

        [DllImport(Dll)]
        public static extern bool IsDocumentOpen();

        [DllImport(Dll)]
        public static extern bool IsPageOpen();

        [DllImport(Dll)]
        public static extern int PageCount();

        [DllImport(Dll)]
        public static extern uint GetMemoryDataSize(out int width, out int length);

        [DllImport(Dll)]
        public static extern uint Transfer(ref TransferOptions options, ref ImageTransferResult result);

        [DllImport(Dll)]
        public static extern uint ClosePage(bool cancel);

        [DllImport(Dll)]
        public static extern uint CloseDocument(bool cancel);

        [DllImport(Dll)]
        public static extern uint StitchWizardTransfer(ref TransferOptions options, ref ImageTransferResult result);

        [DllImport(Dll)]
        public static extern uint CloseStitchWizard(bool cancel);

        [DllImport(Dll)]
        public static extern uint SetPropertyValue(string name, [MarshalAs(UnmanagedType.Struct)] ref object value);

        [DllImport(Dll)]
        public static extern uint GetPropertyNames(string module, [MarshalAs(UnmanagedType.Struct)] ref object names);

        [DllImport(Dll)]
        public static extern bool IsPropertySupported(string name);

        [DllImport(Dll)]
        public static extern uint GetPropertyInfo(string name, ref PropertyInfo info);

        [DllImport(Dll)]
        public static extern uint GetPropertyDefault(string name, [MarshalAs(UnmanagedType.Struct)] ref object value);

        [DllImport(Dll)]
        public static extern uint GetPropertyValue(string name, [MarshalAs(UnmanagedType.Struct)] ref object value);

        [DllImport(Dll)]
        public static extern uint GetPropertyInterval(string name, [MarshalAs(UnmanagedType.Struct)] ref object minimum, [MarshalAs(UnmanagedType.Struct)] ref object maximum, [MarshalAs(UnmanagedType.Struct)] ref object increment);

        [DllImport(Dll)]
        public static extern uint GetPropertyEnumeration(string name, [MarshalAs(UnmanagedType.Struct)] ref object hardcoded, [MarshalAs(UnmanagedType.Struct)] ref object localized);

        [DllImport(Dll)]
        public static extern uint CreateViewerChain(ref ViewerChainOptions options);

        [DllImport(Dll)]
        public static extern uint DestroyViewerChain(IntPtr handle);
    }
}

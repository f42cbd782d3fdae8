/*
 * Wraps a native task library in a disposable managed object. Initialize opens the library and
 * records success in Initialized, and disposal closes it again only if that flag is set. Almost
 * every other member forwards to one NativeMethods call, turns its uint return code into a
 * CtxResult, and bundles any values filled through ref or out parameters into a tuple or result
 * object. Most calls run on the thread pool via Task.Run, while GetErrorText and a few queries run
 * synchronously. Exceptions thrown across the interop boundary are logged and replaced by a fixed
 * error result plus fallback output values, so callers get a result and not a faulted task.
 */
using CtxLog;
using Ctx.Errors;
using TELSALIA.Logic.TaskWrapper.ErrorTexts;
using TELSALIA.Logic.TaskWrapper.File;
using TELSALIA.Logic.TaskWrapper.Filter;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;
using TELSALIA.Logic.TaskWrapper.Memory;
using TELSALIA.Logic.TaskWrapper.PInvoke;
using TELSALIA.Logic.TaskWrapper.Printer;
using TELSALIA.Logic.TaskWrapper.Property;
using TELSALIA.Logic.TaskWrapper.Scanner;
using TELSALIA.Logic.TaskWrapper.TaskEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace TELSALIA.Logic.TaskWrapper
{
    /// <summary>
    /// Derived types can take part through the virtual Dispose(bool), the virtual GetPropertyValue
    /// and GetPropertyArray, and the protected setter of Initialized.
    /// </summary>
    public class ManagedTask : IDisposable
    {
        /// <summary>
        /// Set to true only after OpenLibrary returned 0. It drives the early return in Initialize
        /// and decides whether disposal calls CloseLibrary at all.
        /// </summary>
        public bool Initialized { get; protected set; }

        /// <summary>
        /// Guards Dispose(bool) so the close sequence runs at most once, whether it is reached from
        /// Dispose or from the finalizer.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Error result returned by every catch block that reports a CtxResult. It is rebuilt from
        /// the CtxLogicErrors factory on each read, not stored.
        /// </summary>
        private CtxResult PInvokeException { get => CtxLogicErrors.CreateCtxResult(CtxLogicErrors.CtxLogicErrorValue.Task_PInvoke_Exception); }

        #region Dispose Pattern

        /// <summary>
        /// Runs only when Dispose was never called. It passes false so only the unmanaged close
        /// runs, which means CloseLibrary can execute on the finalizer thread and hold it for up to
        /// the ten-second wait below.
        /// </summary>
        ~ManagedTask()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Called after the explicit dispose so the finalizer does not repeat the close. The
            // disposed flag would also turn a second run into a no-op.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed cleanup runs only when called from Dispose (disposing is true), unmanaged
        /// cleanup runs in both cases, and then disposed is set so later calls return at once. An
        /// override should call this base version, or the native library stays open.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    DisposeManagedResources();
                }
                DisposeUnmanagedResources();
                // Set even when the cleanup only logged a timeout or an exception, so a failed
                // close is not tried again.
                disposed = true;
            }
        }

        /// <summary>
        /// Empty because the class holds no managed disposable members.
        /// </summary>
        private void DisposeManagedResources()
        {
        }

        /// <summary>
        /// Closes the native library only if an earlier Initialize succeeded. Initialized is left
        /// unchanged afterwards.
        /// </summary>
        private void DisposeUnmanagedResources()
        {
            if (Initialized)
            {
                try
                {
                    // CloseLibrary runs on a pool thread so the wait can be bounded. Its uint
                    // return code is not examined.
                    Task<uint> task = Task.Run(() => NativeMethods.CloseLibrary());
                    // Wait gives up after ten seconds, but the close keeps running in the
                    // background. If CloseLibrary throws, Wait rethrows it wrapped in an
                    // AggregateException, and the catch below logs it.
                    task.Wait(TimeSpan.FromSeconds(10));
                    // A faulted task would already have thrown from Wait, so an incomplete task
                    // here means the timeout expired.
                    if (!task.IsCompleted)
                        Log.WriteLine(Log.Level.LOG_ERROR, "CloseLibrary (Task.dll) timed out.");
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                }
            }
        }

        #endregion

        /// <summary>
        /// Opens the native library on a pool thread. Once a call has succeeded, later calls return
        /// CtxResult.OK without calling OpenLibrary again. After a failure Initialized stays false,
        /// so the next call tries again. The returned CtxResult wraps the raw OpenLibrary code
        /// unchanged.
        /// </summary>
        public Task<CtxResult> Initialize(string logDirectory, TaskEngine.DriverSetup driverSetup)
        {
            return Task.Run(() =>
            {
                if (Initialized)
                    return CtxResult.OK;

                try
                {
                    // The managed log directory is set before the native open, so managed log
                    // output goes to the same directory that is passed to the library.
                    Log.Directory = logDirectory;
                    uint result = NativeMethods.OpenLibrary(logDirectory, driverSetup);
                    // Only a return code of exactly 0 marks the wrapper as initialized. Any other
                    // code leaves it false, and disposal will then skip CloseLibrary.
                    Initialized = (result == 0u)? true : false;
                    return new CtxResult(result);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return PInvokeException;
                }
            });
        }

        #region ErrorTexts

        /// <summary>
        /// Synchronous lookup of the English and localized texts for a raw result code. Both
        /// builders get the same capacity, and length is also passed to the native side as the
        /// buffer size. The result carries no error code: if the call throws, the exception is
        /// logged and the texts are whatever the builders hold, which is empty unless the call
        /// wrote to them.
        /// </summary>
        public ErrorTextsResult GetErrorText(uint ctxResult, int length = 1024)
        {
            StringBuilder errorEnglish = new StringBuilder(length);
            StringBuilder errorLocalized = new StringBuilder(length);
            try
            {
                NativeMethods.GetErrorText(ctxResult, errorEnglish, errorLocalized, length);
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
            }
            return new ErrorTextsResult() { English = errorEnglish.ToString(), Localized = errorLocalized.ToString() };
        }

        #endregion

        #region Scanner

        /// <summary>
        /// Sends the scanner command on a pool thread and wraps the native code. The same pattern
        /// of try, wrap, log and return PInvokeException is used by all the Task-returning command
        /// methods below.
        /// </summary>
        public Task<CtxResult> SendScannerCommand(ScannerCommandType command)
        {
            return Task.Run(() =>
            {
                try
                {
                    return new CtxResult(NativeMethods.SendScannerCommand(command));
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return PInvokeException;
                }
            });
        }

        #endregion

        #region Printer

        /// <summary>
        /// Printer counterpart of SendScannerCommand, with the same result and error handling.
        /// </summary>
        public Task<CtxResult> SendPrinterCommand(PrinterCommandType command)
        {
            return Task.Run(() =>
            {
                try
                {
                    return new CtxResult(NativeMethods.SendPrinterCommand(command));
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return PInvokeException;
                }
            });
        }

        /// <summary>
        /// The native call fills the list through ref, and items is then cut to count entries. For
        /// example, a count of 2 keeps the first two items, a count larger than the array keeps
        /// every item, and zero or a negative count gives an empty list. After an exception the
        /// list is empty, not null.
        /// </summary>
        public Task<Tuple<CtxResult, List<NetworkPrinterItem>>> DiscoverNetworkPrinters()
        {
            return Task.Run(() =>
            {
                try
                {
                    NetworkPrinterList list = new NetworkPrinterList();
                    // Tuple arguments are evaluated left to right, so the native call has filled
                    // list before Take reads count and items.
                    return Tuple.Create(new CtxResult(NativeMethods.DiscoverNetworkPrinters(ref list)), list.items.Take(list.count).ToList());
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return Tuple.Create(PInvokeException, new List<NetworkPrinterItem>());
                }
            });
        }

        /// <summary>
        /// The IP address goes into a fresh item, the native call fills name in that same item
        /// through ref, and the name is returned with the code. After an exception the name is an
        /// empty string.
        /// </summary>
        public Task<Tuple<CtxResult, string>> GetNetworkPrinterName(string ipAddress)
        {
            return Task.Run(() =>
            {
                try
                {
                    NetworkPrinterItem printer = new NetworkPrinterItem();
                    printer.ipAddress = ipAddress;
                    return Tuple.Create(new CtxResult(NativeMethods.GetNetworkPrinterName(ref printer)), printer.name);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return Tuple.Create(PInvokeException, "");
                }
            });
        }

        /// <summary>
        /// Starts from PrinterQueueList.Default so the exception path still returns a value. On
        /// success the list is returned as the native call filled it.
        /// </summary>
        public Task<Tuple<CtxResult, PrinterQueueList>> GetPrinterQueue()
        {
            return Task.Run(() =>
            {
                PrinterQueueList queueList = PrinterQueueList.Default;
                try
                {
                    return new Tuple<CtxResult, PrinterQueueList>(new CtxResult(NativeMethods.GetPrinterQueue(ref queueList)), queueList);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return new Tuple<CtxResult, PrinterQueueList>(PInvokeException, queueList);
                }
            });
        }

        /// <summary>
        /// The printer name is passed to the native call unchanged, and the code is wrapped like
        /// the other commands.
        /// </summary>
        public Task<CtxResult> RemovePrinter(string printer)
        {
            return Task.Run(() =>
            {
                PrinterQueueList queueList = PrinterQueueList.Default;
                try
                {
                    return new CtxResult(NativeMethods.RemovePrinter(printer));
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return PInvokeException;
                }
            });
        }

        /// <summary>
        /// jobId is passed unchanged to the native CancelPrintJob, and its code is wrapped.
        /// </summary>
        public Task<CtxResult> CancelPrintJob(string jobId)
        {
            return Task.Run(() =>
            {
                try
                {
                    return new CtxResult(NativeMethods.CancelPrintJob(jobId));
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return PInvokeException;
                }
            });
        }

        /// <summary>
        /// Both arguments are forwarded unchanged in one native call.
        /// </summary>
        public Task<CtxResult> AddPrinter(bool usb, string ipAddress)
        {
            return Task.Run(() =>
            {
                try
                {
                    return new CtxResult(NativeMethods.AddPrinter(usb, ipAddress));
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return PInvokeException;
                }
            });
        }

        /// <summary>
        /// added is filled through ref by the native call and returned with the code. It starts as
        /// false, which is also what is returned if the call throws.
        /// </summary>
        public Task<Tuple<CtxResult, bool>> CleanupUsbPrinters()
        {
            return Task.Run(() =>
            {
                try
                {
                    bool added = false;
                    return new Tuple<CtxResult, bool>(new CtxResult(NativeMethods.CleanupUsbPrinters(ref added)), added);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return new Tuple<CtxResult, bool>(PInvokeException, false);
                }
            });
        }

        #endregion

        #region Memory

        /// <summary>
        /// Calls the native Cancel on a pool thread and wraps its code. Cancellation codes coming
        /// back from other calls can be recognised with IsTaskCanceledResult.
        /// </summary>
        public Task<CtxResult> Cancel()
        {
            return Task.Run(() =>
            {
                try
                {
                    return new CtxResult(NativeMethods.Cancel());
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return PInvokeException;
                }
            });
        }

        /// <summary>
        /// options goes to the native call by ref, but only the return code is reported back to the
        /// caller.
        /// </summary>
        public Task<CtxResult> LoadMemory(MemoryWriterOptions options)
        {
            return Task.Run(() =>
            {
                try
                {
                    return new CtxResult(NativeMethods.LoadMemory(ref options));
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return PInvokeException;
                }
            });
        }

        /// <summary>
        /// Wraps the native SaveMemory code, with no arguments.
        /// </summary>
        public Task<CtxResult> SaveMemory()
        {
            return Task.Run(() =>
            {
                try
                {
                    return new CtxResult(NativeMethods.SaveMemory());
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return PInvokeException;
                }
            });
        }

        /// <summary>
        /// Wraps the native ClearMemory code, with no arguments.
        /// </summary>
        public Task<CtxResult> ClearMemory()
        {
            return Task.Run(() =>
            {
                try
                {
                    return new CtxResult(NativeMethods.ClearMemory());
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return PInvokeException;
                }
            });
        }

        #endregion

        #region File

        /// <summary>
        /// Works like GetFileDocumentInfo, with useGhostScript forwarded as the first argument.
        /// info starts from FileDocumentInfo.Default and is returned on both paths, so after an
        /// exception the caller gets that starting value unless the call wrote to it first.
        /// </summary>
        public Task<Tuple<CtxResult, FileDocumentInfo>> GetFileDocumentInfoAllowGhostScript(bool useGhostScript, string file)
        {
            return Task.Run(() =>
            {
                FileDocumentInfo info = FileDocumentInfo.Default;
                try
                {
                    return new Tuple<CtxResult, FileDocumentInfo>(new CtxResult(NativeMethods.GetFileDocumentInfoAllowGhostScript(useGhostScript, ref info, file)), info);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return new Tuple<CtxResult, FileDocumentInfo>(PInvokeException, info);
                }
            });
        }

        /// <summary>
        /// Fills info for the given file through ref and returns it with the code. It starts from
        /// Default for the exception path.
        /// </summary>
        public Task<Tuple<CtxResult, FileDocumentInfo>> GetFileDocumentInfo(string file)
        {
            return Task.Run(() =>
            {
                FileDocumentInfo info = FileDocumentInfo.Default;
                try
                {
                    return new Tuple<CtxResult, FileDocumentInfo>(new CtxResult(NativeMethods.GetFileDocumentInfo(ref info, file)), info);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return new Tuple<CtxResult, FileDocumentInfo>(PInvokeException, info);
                }
            });
        }

        /// <summary>
        /// length sets both the builder capacity and the size passed to the native call, and
        /// defaults to 256. The text is read from the builder after the call. An exception gives an
        /// empty string.
        /// </summary>
        public Task<Tuple<CtxResult, string>> GetIccDescription(string file, int length = 256)
        {
            return Task.Run(() =>
            {
                try
                {
                    StringBuilder info = new StringBuilder(length);
                    return new Tuple<CtxResult, string>(new CtxResult(NativeMethods.GetIccDescription(info, length, file)), info.ToString());
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return new Tuple<CtxResult, string>(PInvokeException, "");
                }
            });
        }

        #endregion

        #region Filter

        /// <summary>
        /// DetectSize writes info through out. The Default assigned first is what the exception
        /// path returns if the call never wrote it.
        /// </summary>
        public Task<Tuple<CtxResult, FilterSizeDetectResult>> DetectSize()
        {
            return Task.Run(() =>
            {
                FilterSizeDetectResult info = FilterSizeDetectResult.Default;
                try
                {
                    return new Tuple<CtxResult, FilterSizeDetectResult>(new CtxResult(NativeMethods.DetectSize(out info)), info);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return new Tuple<CtxResult, FilterSizeDetectResult>(PInvokeException, info);
                }
            });
        }

        #endregion

        #region ImageTransfer

        /// <summary>
        /// The detected byte comes back through out val. Its starting value of 0 is the fallback
        /// returned if the call throws.
        /// </summary>
        public Task<Tuple<CtxResult, byte>> PickBlackPoint(TransferOptions options)
        {
            return Task.Run(() =>
            {
                byte val = 0;
                try
                {
                    return new Tuple<CtxResult, byte>(new CtxResult(NativeMethods.PickBlackPoint(ref options, out val)), val);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return new Tuple<CtxResult, byte>(PInvokeException, val);
                }
            });
        }

        /// <summary>
        /// Same shape as PickBlackPoint, but the fallback byte is 255.
        /// </summary>
        public Task<Tuple<CtxResult, byte>> PickWhitePoint(TransferOptions options)
        {
            return Task.Run(() =>
            {
                byte val = 255;
                try
                {
                    return new Tuple<CtxResult, byte>(new CtxResult(NativeMethods.PickWhitePoint(ref options, out val)), val);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return new Tuple<CtxResult, byte>(PInvokeException, val);
                }
            });
        }

        /// <summary>
        /// Three out doubles, one for each colour channel. Each starts at 1.0, which is what the
        /// exception path returns.
        /// </summary>
        public Task<Tuple<CtxResult, double, double, double>> PickGrayBalance(TransferOptions options)
        {
            return Task.Run(() =>
            {
                double val_r = 1.0;
                double val_g = 1.0;
                double val_b = 1.0;
                try
                {
                    return new Tuple<CtxResult, double, double, double>(new CtxResult(NativeMethods.PickGrayBalance(ref options, out val_r, out val_g, out val_b)), val_r, val_g, val_b);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return new Tuple<CtxResult, double, double, double>(PInvokeException, val_r, val_g, val_b);
                }
            });
        }

        /// <summary>
        /// Two out bytes, with fallbacks of 0 for val_day and 255 for val_night.
        /// </summary>
        public Task<Tuple<CtxResult, byte, byte>> DetectBWPoint(TransferOptions options)
        {
            return Task.Run(() =>
            {
                byte val_day = 0;
                byte val_night = 255;
                try
                {
                    return new Tuple<CtxResult, byte, byte>(new CtxResult(NativeMethods.DetectBWPoint(ref options, out val_day, out val_night)), val_day, val_night);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return new Tuple<CtxResult, byte, byte>(PInvokeException, val_day, val_night);
                }
            });
        }

        /// <summary>
        /// Same as DetectBWPoint, but it calls the native DetectBWLevel.
        /// </summary>
        public Task<Tuple<CtxResult, byte, byte>> DetectBWLevel(TransferOptions options)
        {
            return Task.Run(() =>
            {
                byte val_day = 0;
                byte val_night = 255;
                try
                {
                    return new Tuple<CtxResult, byte, byte>(new CtxResult(NativeMethods.DetectBWLevel(ref options, out val_day, out val_night)), val_day, val_night);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return new Tuple<CtxResult, byte, byte>(PInvokeException, val_day, val_night);
                }
            });
        }

        /// <summary>
        /// A single out double whose fallback is 0.0.
        /// </summary>
        public Task<Tuple<CtxResult, double>> DetectAlignment(TransferOptions options)
        {
            return Task.Run(() =>
            {
                double val_precise = 0.0;
                try
                {
                    return new Tuple<CtxResult, double>(new CtxResult(NativeMethods.DetectAlignment(ref options, out val_precise)), val_precise);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return new Tuple<CtxResult, double>(PInvokeException, val_precise);
                }
            });
        }

        /// <summary>
        /// Uses a fixed 256-entry palette buffer. wantedSize goes in by ref, the native call may
        /// rewrite it, and the buffer is then cut to that many entries. For example, 16 rewritten
        /// to 12 returns 12 entries, a value above 256 returns all 256, and zero or less returns an
        /// empty array. After an exception the full 256-entry buffer is returned uncut.
        /// </summary>
        public Task<Tuple<CtxResult, RGBQUAD[]>> DetectPalette(TransferOptions options, int wantedSize)
        {
            return Task.Run(() =>
            {
                RGBQUAD[] quad = new RGBQUAD[256];
                try
                {
                    // The native call is the first tuple argument, so Take sees the wantedSize
                    // that the call wrote back.
                    return new Tuple<CtxResult, RGBQUAD[]>(new CtxResult(NativeMethods.DetectPalette(ref options, quad, ref wantedSize)), quad.Take(wantedSize).ToArray());
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return new Tuple<CtxResult, RGBQUAD[]>(PInvokeException, quad);
                }
            });
        }

        /// <summary>
        /// A fixed 256-bin histogram buffer is filled by the native call and returned whole on both
        /// paths.
        /// </summary>
        public Task<Tuple<CtxResult, int[]>> DetectHistogram(TransferOptions options)
        {
            return Task.Run(() =>
            {
                int[] histogram = new int[256];
                try
                {
                    return new Tuple<CtxResult, int[]>(new CtxResult(NativeMethods.DetectHistogram(ref options, histogram)), histogram);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return new Tuple<CtxResult, int[]>(PInvokeException, histogram);
                }
            });
        }

        /// <summary>
        /// Treats exactly two module and value pairs as a cancellation: module 61 with value 2999,
        /// and module 100 with value 1003. Every other combination returns false.
        /// </summary>
        public bool IsTaskCanceledResult(CtxResult result)
        {
            if (result.Module == 61 && result.Value == 2999)
                return true;
            else if (result.Module == 100 && result.Value == 1003)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Synchronous query. An exception is logged and reported as false, the same answer as a
        /// closed document.
        /// </summary>
        public bool IsDocumentOpen
        {
            get
            {
                try
                {
                    return NativeMethods.IsDocumentOpen();
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Synchronous query for the current page. An exception is logged and reported as false.
        /// </summary>
        public bool IsPageOpen
        {
            get
            {
                try
                {
                    return NativeMethods.IsPageOpen();
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Synchronous query. An exception is logged and reported as zero pages.
        /// </summary>
        public int PageCount
        {
            get
            {
                try
                {
                    return NativeMethods.PageCount();
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return 0;
                }
            }
        }

        /// <summary>
        /// C# requires out parameters to be assigned on every path, including the catch, so both
        /// are set to zero first. If the native call throws, the caller gets 0 and 0 unless the
        /// call wrote them first.
        /// </summary>
        public void GetMemoryDataSize(out int width, out int length)
        {
            width = 0;
            length = 0;
            try
            {
                NativeMethods.GetMemoryDataSize(out width, out length);
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
            }
        }

        /// <summary>
        /// The return value of the native Transfer is not used. The outcome comes from
        /// result.result in the ref argument. A nonzero code is logged together with errorText when
        /// that text is present, and the code is returned either way.
        /// </summary>
        public Task<CtxResult> Transfer(TransferOptions options)
        {
            return Task.Run(() =>
            {
                try
                {
                    ImageTransferResult result = new ImageTransferResult();
                    NativeMethods.Transfer(ref options, ref result);
                    if (result.result != 0U && !string.IsNullOrEmpty(result.errorText))
                        Log.WriteLine(Log.Level.LOG_ERROR, "ImageTransferResult.errorText: " + result.errorText);
                    return new CtxResult(result.result);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return PInvokeException;
                }
            });
        }

        /// <summary>
        /// cancel is passed unchanged to the native ClosePage.
        /// </summary>
        public Task<CtxResult> ClosePage(bool cancel)
        {
            return Task.Run(() =>
            {
                try
                {
                    return new CtxResult(NativeMethods.ClosePage(cancel));
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return PInvokeException;
                }
            });
        }

        /// <summary>
        /// cancel is passed unchanged to the native CloseDocument.
        /// </summary>
        public Task<CtxResult> CloseDocument(bool cancel)
        {
            return Task.Run(() =>
            {
                try
                {
                    return new CtxResult(NativeMethods.CloseDocument(cancel));
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return PInvokeException;
                }
            });
        }

        #endregion

        #region StitchWizard

        /// <summary>
        /// Same flow as Transfer, calling the native StitchWizardTransfer and reading the outcome
        /// from result.result.
        /// </summary>
        public Task<CtxResult> StitchWizardTransfer(TransferOptions options)
        {
            return Task.Run(() =>
            {
                try
                {
                    ImageTransferResult result = new ImageTransferResult();
                    NativeMethods.StitchWizardTransfer(ref options, ref result);
                    if (result.result != 0U && !string.IsNullOrEmpty(result.errorText))
                        Log.WriteLine(Log.Level.LOG_ERROR, "ImageTransferResult.errorText: " + result.errorText);
                    return new CtxResult(result.result);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return PInvokeException;
                }
            });
        }

        /// <summary>
        /// cancel is passed unchanged to the native CloseStitchWizard.
        /// </summary>
        public Task<CtxResult> CloseStitchWizard(bool cancel)
        {
            return Task.Run(() =>
            {
                try
                {
                    return new CtxResult(NativeMethods.CloseStitchWizard(cancel));
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return PInvokeException;
                }
            });
        }

        #endregion

        #region Property

        /// <summary>
        /// The value is boxed into an object and passed by ref to the native setter. Unlike the
        /// other regions, an exception is logged as a warning with the property name (or "null"),
        /// the value and only ex.Message, and the result is PInvokeException.
        /// </summary>
        public Task<CtxResult> SetPropertyValue<T>(string name, T val)
        {
            return Task.Run(() =>
            {
                try
                {
                    object o = val;
                    return new CtxResult(NativeMethods.SetPropertyValue(name, ref o));
                }
                catch (Exception ex)
                {
                    Log.WriteLine(Log.Level.LOG_WARNING, string.Format("Exception caught.{0}name: {1}{0}val: {2}{0}{3}", Environment.NewLine, name ?? "null", val, ex.Message));
                    return PInvokeException;
                }
            });
        }

        /// <summary>
        /// objNames is filled by reference and read as an array of strings. If the object returned
        /// is not an Array, Names is null. An element that is not a string makes Cast throw
        /// InvalidCastException, and the catch turns that into PInvokeException with Names unset.
        /// </summary>
        public Task<PropertyNamesResult> GetPropertyNames(string module)
        {
            return Task.Run(() =>
            {
                object objNames = null;
                try
                {
                    uint result = NativeMethods.GetPropertyNames(module, ref objNames);
                    return new PropertyNamesResult() { Result = new CtxResult(result), Names = (objNames as Array)?.Cast<string>().ToList() };
                }
                catch (Exception ex)
                {
                    Log.WriteLine(Log.Level.LOG_WARNING, string.Format("Exception caught.{0}module: {1}{0}{2}", Environment.NewLine, module ?? "null", ex.Message));
                    return new PropertyNamesResult() { Result = PInvokeException };
                }
            });
        }

        /// <summary>
        /// Returns false both when the native side answers false and when the call throws.
        /// </summary>
        public Task<bool> IsPropertySupported(string name)
        {
            return Task.Run(() =>
            {
                try
                {
                    return NativeMethods.IsPropertySupported(name);
                }
                catch (Exception ex)
                {
                    Log.WriteLine(Log.Level.LOG_WARNING, string.Format("Exception caught.{0}name: {1}{0}{2}", Environment.NewLine, name ?? "null", ex.Message));
                    return false;
                }
            });
        }

        /// <summary>
        /// Info is set only on the success path. After an exception the result carries
        /// PInvokeException and Info is not assigned.
        /// </summary>
        public Task<PropertyInfoResult> GetPropertyInfo(string name)
        {
            return Task.Run(() =>
            {
                PropertyInfo info = PropertyInfo.Default;
                try
                {
                    uint result = NativeMethods.GetPropertyInfo(name, ref info);
                    return new PropertyInfoResult() { Result = new CtxResult(result), Info = info };
                }
                catch (Exception ex)
                {
                    Log.WriteLine(Log.Level.LOG_WARNING, string.Format("Exception caught.{0}name: {1}{0}{2}", Environment.NewLine, name ?? "null", ex.Message));
                    return new PropertyInfoResult() { Result = PInvokeException };
                }
            });
        }

        /// <summary>
        /// Reads localizedName from the info filled by GetPropertyInfo. The native return code is
        /// not inspected, so Result is OK whenever no exception occurs, and Value is whatever
        /// localizedName holds after the call.
        /// </summary>
        public Task<PropertyValueResult<string>> GetLocalizedName(string name)
        {
            return Task.Run(() =>
            {
                PropertyInfo info = PropertyInfo.Default;
                try
                {
                    NativeMethods.GetPropertyInfo(name, ref info);
                    return new PropertyValueResult<string>() { Result = CtxResult.OK, Value = info.localizedName };
                }
                catch (Exception ex)
                {
                    Log.WriteLine(Log.Level.LOG_WARNING, string.Format("Exception caught.{0}name: {1}{0}{2}", Environment.NewLine, name ?? "null", ex.Message));
                    return new PropertyValueResult<string>() { Result = PInvokeException };
                }
            });
        }

        /// <summary>
        /// A null from the native side becomes default(T). A non-null value must unbox to exactly
        /// T: a boxed int read as int works, but read as long throws InvalidCastException. That
        /// exception is caught and reported as PInvokeException with Value unset.
        /// </summary>
        public Task<PropertyValueResult<T>> GetPropertyDefault<T>(string name)
        {
            return Task.Run(() =>
            {
                object o = null;
                try
                {
                    uint result = NativeMethods.GetPropertyDefault(name, ref o);
                    // For a value type, default(T) is boxed and then unboxed, giving 0 or its
                    // equivalent. For a reference type it stays null.
                    return new PropertyValueResult<T>() { Result = new CtxResult(result), Value = (T)(o ?? default(T)) };
                }
                catch (Exception ex)
                {
                    Log.WriteLine(Log.Level.LOG_WARNING, string.Format("Exception caught.{0}name: {1}{0}{2}", Environment.NewLine, name ?? "null", ex.Message));
                    return new PropertyValueResult<T>() { Result = PInvokeException };
                }
            });
        }

        /// <summary>
        /// Same conversion rules as GetPropertyDefault, but it reads the current value. It is
        /// virtual so a subclass can replace how values are fetched.
        /// </summary>
        public virtual Task<PropertyValueResult<T>> GetPropertyValue<T>(string name)
        {
            return Task.Run(() =>
            {
                object o = null;
                try
                {
                    uint result = NativeMethods.GetPropertyValue(name, ref o);
                    return new PropertyValueResult<T>() { Result = new CtxResult(result), Value = (T)(o ?? default(T)) };
                }
                catch (Exception ex)
                {
                    Log.WriteLine(Log.Level.LOG_WARNING, string.Format("Exception caught.{0}name: {1}{0}{2}", Environment.NewLine, name ?? "null", ex.Message));
                    return new PropertyValueResult<T>() { Result = PInvokeException };
                }
            });
        }

        /// <summary>
        /// Uses the same native GetPropertyValue as the scalar overload and casts each element of
        /// the returned Array to T. A non-array result gives a null Value. An element of another
        /// type throws during Cast and is reported as PInvokeException.
        /// </summary>
        public virtual Task<PropertyArrayResult<T>> GetPropertyArray<T>(string name)
        {
            return Task.Run(() =>
            {
                object o = null;
                try
                {
                    uint result = NativeMethods.GetPropertyValue(name, ref o);
                    return new PropertyArrayResult<T>() { Result = new CtxResult(result), Value = (o as Array)?.Cast<T>().ToArray() };
                }
                catch (Exception ex)
                {
                    Log.WriteLine(Log.Level.LOG_WARNING, string.Format("Exception caught.{0}name: {1}{0}{2}", Environment.NewLine, name ?? "null", ex.Message));
                    return new PropertyArrayResult<T>() { Result = PInvokeException };
                }
            });
        }

        /// <summary>
        /// min, max and inc are each converted with the same null-to-default rule, so a missing
        /// bound reads as default(T), for example 0 for int. A type mismatch in any of the three
        /// fails the whole call.
        /// </summary>
        public Task<PropertyIntervalResult<T>> GetPropertyInterval<T>(string name)
        {
            return Task.Run(() =>
            {
                object min = null;
                object max = null;
                object inc = null;
                try
                {
                    uint result = NativeMethods.GetPropertyInterval(name, ref min, ref max, ref inc);
                    return new PropertyIntervalResult<T>() { Result = new CtxResult(result), Minimum = (T)(min ?? default(T)), Maximum = (T)(max ?? default(T)), Increment = (T)(inc ?? default(T)) };
                }
                catch (Exception ex)
                {
                    Log.WriteLine(Log.Level.LOG_WARNING, string.Format("Exception caught.{0}name: {1}{0}{2}", Environment.NewLine, name ?? "null", ex.Message));
                    return new PropertyIntervalResult<T>() { Result = PInvokeException };
                }
            });
        }

        /// <summary>
        /// Hardcoded elements are cast to T and localized elements to string. Each list is null
        /// when its object is not an array.
        /// </summary>
        public Task<PropertyEnumerationResult<T>> GetPropertyEnumeration<T>(string name)
        {
            return Task.Run(() =>
            {
                object hardcoded = null;
                object localized = null;
                try
                {
                    uint result = NativeMethods.GetPropertyEnumeration(name, ref hardcoded, ref localized);
                    return new PropertyEnumerationResult<T>() { Result = new CtxResult(result), Hardcoded = (hardcoded as Array)?.Cast<T>().ToList(), Localized = (localized as Array)?.Cast<string>().ToList() };
                }
                catch (Exception ex)
                {
                    Log.WriteLine(Log.Level.LOG_WARNING, string.Format("Exception caught.{0}name: {1}{0}{2}", Environment.NewLine, name ?? "null", ex.Message));
                    return new PropertyEnumerationResult<T>() { Result = PInvokeException };
                }
            });
        }

        #endregion

        #region ViewerChain

        /// <summary>
        /// The options are assigned to a local before the task starts. That local is passed by ref
        /// and returned in Options, so the caller sees whatever the native call wrote back. After
        /// an exception Options is not set.
        /// </summary>
        public Task<CreateViewerChainResult> CreateViewerChain(ViewerChainOptions options)
        {
            var copy = options;
            return Task.Run(() =>
            {
                try
                {
                    var result = NativeMethods.CreateViewerChain(ref copy);
                    return new CreateViewerChainResult()
                    {
                        Result = new CtxResult(result),
                        Options = copy
                    };
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return new CreateViewerChainResult()
                    {
                        Result = PInvokeException
                    };
                }
            });
        }

        /// <summary>
        /// The handle is passed unchanged to the native DestroyViewerChain, and the code is
        /// wrapped.
        /// </summary>
        public Task<CtxResult> DestroyViewerChain(IntPtr handle)
        {
            return Task.Run(() =>
            {
                try
                {
                    return new CtxResult(NativeMethods.DestroyViewerChain(handle));
                }
                catch (Exception ex)
                {
                    Log.LogException(ex);
                    return PInvokeException;
                }
            });
        }

        #endregion
    }
}

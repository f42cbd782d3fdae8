using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ctx.Errors;
using TELSALIA.Logic.TaskWrapper;
using TELSALIA.Logic.TaskWrapper.Filter;
using TELSALIA.Logic.TaskWrapper.Memory;
using TELSALIA.Logic.TaskWrapper.Scanner;
using TELSALIA.Logic.TaskWrapper.TaskEngine;
using Xunit;

namespace MFP6.Tests
{
    // 003's ManagedTask on the engine stand-in (stubs/TaskEngine, libTask.so). The stand-in keeps one
    // engine per process, so every test opens it through its own ManagedTask and disposes it.
    public class TaskWrapperTests : IDisposable
    {
        private const uint NotOpen = 0xC0010001, AlreadyOpen = 0xC0010002, ScannerNotOpen = 0xC0010003,
            NoValue = 0xC0010008, NoPrinter = 0xC0010009, PrinterExists = 0xC001000A, NoChain = 0xC001000C;

        private readonly string logDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(logDirectory)) Directory.Delete(logDirectory, true);
        }

        private async Task<ManagedTask> Open()
        {
            var task = new ManagedTask();
            Assert.Equal(CtxResult.OK, await task.Initialize(logDirectory, new DriverSetup()));
            return task;
        }

        private string LogText => File.ReadAllText(Path.Combine(logDirectory, "TaskWrapper.log"));

        [Fact]
        public async Task InitializeOpensOnceAndDisposeClosesOnlyWhatItOpened()
        {
            using (var second = new ManagedTask())
            {
                using (var first = await Open())
                {
                    Assert.True(first.Initialized);
                    // A second call returns OK without reopening: the engine would refuse a reopen.
                    Assert.Equal(CtxResult.OK, await first.Initialize(logDirectory, new DriverSetup()));

                    CtxResult refused = await second.Initialize(logDirectory, new DriverSetup());
                    Assert.Equal(AlreadyOpen, refused.Code);
                    Assert.True(refused.IsError);
                    Assert.False(second.Initialized);
                }
                // first closed the engine on Dispose, so it opens again; second never opened it, so its
                // Dispose must leave the reopened engine alone.
                using (var third = await Open())
                {
                    second.Dispose();
                    Assert.Equal(CtxResult.OK, await third.SendScannerCommand(ScannerCommandType.OPEN));
                }
            }
        }

        [Fact]
        public async Task TransferOutOfOrderGivesTheEnginesCodeAndText()
        {
            using (var task = new ManagedTask())
            {
                CtxResult result = await task.Transfer(TransferOptions.Default);
                Assert.Equal(NotOpen, result.Code);
                Assert.Equal("The engine library is not open.", task.GetErrorText(result.Code).English);
            }

            using (var task = await Open())
            {
                TransferOptions scan = TransferOptions.Default;
                scan.sourceOptions.source = TransferSourceType.SCANNER;
                scan.targetOptions.target = TransferTargetType.MEMORY;
                CtxResult result = await task.Transfer(scan);
                Assert.Equal(ScannerNotOpen, result.Code);
                Assert.Equal("The scanner is not open.", task.GetErrorText(result.Code).Localized);
                Assert.Contains("ImageTransferResult.errorText: The scanner is not open.", LogText);

                // In order, the scan fills the memory, which a second transfer prints as the last page.
                Assert.Equal(CtxResult.OK, await task.SendScannerCommand(ScannerCommandType.OPEN));
                Assert.Equal(CtxResult.OK, await task.Transfer(scan));
                Assert.True(task.IsDocumentOpen);
                TransferOptions print = TransferOptions.Default;
                print.transferType = TransferType.MULTI_TRANSFER_COMPLETE;
                print.sourceOptions.source = TransferSourceType.MEMORY;
                print.targetOptions.target = TransferTargetType.PRINTER;
                Assert.Equal(CtxResult.OK, await task.Transfer(print));
                Assert.False(task.IsDocumentOpen);
                Assert.Equal(0, task.PageCount);
            }
        }

        [Fact]
        public async Task PropertiesReadBackAsSetAndAMismatchIsThePInvokeException()
        {
            using (var task = await Open())
            {
                Assert.Equal(CtxResult.OK, await task.SetPropertyValue("IMG_IO_P_COPIES", 3));
                Assert.Equal(CtxResult.OK, await task.SetPropertyValue("IMG_IO_P_JobName", "Plan A1"));
                Assert.Equal(CtxResult.OK, await task.SetPropertyValue("IMG_IO_P_PrintToFile", true));
                Assert.Equal(CtxResult.OK, await task.SetPropertyValue("CTScanner_Gamma", 2.2));
                Assert.Equal(3, (await task.GetPropertyValue<int>("IMG_IO_P_COPIES")).Value);
                Assert.Equal("Plan A1", (await task.GetPropertyValue<string>("IMG_IO_P_JobName")).Value);
                Assert.True((await task.GetPropertyValue<bool>("IMG_IO_P_PrintToFile")).Value);
                Assert.Equal(2.2, (await task.GetPropertyValue<double>("CTScanner_Gamma")).Value);

                var never = await task.GetPropertyValue<int>("CTScanner_AutoWidth");
                Assert.Equal(NoValue, never.Result.Code);
                Assert.Equal(0, never.Value);

                // The engine holds an int: reading it as long throws inside the wrapper, which reports
                // the P/Invoke exception and logs the property's name.
                var mismatch = await task.GetPropertyValue<long>("IMG_IO_P_COPIES");
                Assert.Equal(CtxLogicErrors.CreateCtxResult(CtxLogicErrors.CtxLogicErrorValue.Task_PInvoke_Exception), mismatch.Result);
                Assert.True(mismatch.Result.IsError);
                Assert.Contains("name: IMG_IO_P_COPIES", LogText);
            }
        }

        [Fact]
        public async Task PrintersAreAddedListedAndRemoved()
        {
            using (var task = await Open())
            {
                Assert.Equal(CtxResult.OK, await task.AddPrinter(false, "127.0.0.1"));
                Assert.Equal(CtxResult.OK, await task.AddPrinter(true, ""));
                Assert.Equal(PrinterExists, (await task.AddPrinter(false, "127.0.0.1")).Code);
                var queue = await task.GetPrinterQueue();
                Assert.Equal(new[] { "127.0.0.1", "USB Printer" }, queue.Item2.items.Take(queue.Item2.count).Select(p => p.name).ToArray());

                Assert.Equal(CtxResult.OK, await task.RemovePrinter("127.0.0.1"));
                Assert.Equal(NoPrinter, (await task.RemovePrinter("127.0.0.1")).Code);
                Assert.Equal(CtxResult.OK, (await task.CleanupUsbPrinters()).Item1);
                Assert.Equal(0, (await task.GetPrinterQueue()).Item2.count);
            }
        }

        [Fact]
        public async Task ViewerChainGivesAHandleAndCallsBackWhenItsFiltersChange()
        {
            using (var task = await Open())
            {
                int changed = 0;
                ViewerChainOptions options = ViewerChainOptions.Default;
                options.functions.callbackFilterOptionsChanged = () => changed++;
                CreateViewerChainResult chain = await task.CreateViewerChain(options);
                Assert.Equal(CtxResult.OK, chain.Result);
                ViewerChainFunctions functions = chain.Options.functions;
                Assert.NotEqual(IntPtr.Zero, functions.handle);

                FilterCollectionOptions filters = TransferOptions.Default.filterOptions;
                Assert.Equal(0u, functions.functionSetFilterOptions(functions.handle, ref filters));
                Assert.Equal(1, changed);

                Assert.Equal(CtxResult.OK, await task.DestroyViewerChain(functions.handle));
                Assert.Equal(NoChain, (await task.DestroyViewerChain(functions.handle)).Code);
                GC.KeepAlive(options);
            }
        }

        [Fact]
        public void OnlyTheTwoCancellationCodesCountAsCancelled()
        {
            using (var task = new ManagedTask())
            {
                Assert.True(task.IsTaskCanceledResult(new CtxResult(0xC03D0BB7)));  // 61/2999
                Assert.True(task.IsTaskCanceledResult(new CtxResult(0xC06403EB)));  // 100/1003
                Assert.False(task.IsTaskCanceledResult(new CtxResult(0xC03D03EB))); // 61/1003
                Assert.False(task.IsTaskCanceledResult(new CtxResult(0xC0640BB7))); // 100/2999
            }
        }
    }
}

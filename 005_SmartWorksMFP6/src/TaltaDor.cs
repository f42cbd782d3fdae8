/*
 * Connects the application to the native printer and scanner libraries and to one shared
 * image-task engine, and turns the current preset and settings into scan, copy, print and file
 * transfers. Most methods fill a TransferOptions value and pass it to TransferAsync, which runs it
 * on the shared managedTask and shows any error that ErrorHandler does not ignore. Scanner and
 * printer settings are written as engine properties that stay set between calls, so OpenScanner
 * comes before scans and SetupCtxPrinterDriverForPrint or InitPrinter comes before print
 * transfers. Synchronous callers block on async engine calls through Task.Run(...).Wait(), while
 * native printer callbacks and transfer continuations hand UI work to the application's
 * Dispatcher. Finished scans flow through ScanComplete, or through the direct path in Scan, into
 * SendFile, which encrypts, copies, saves, uploads or e-mails the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Ctx.Errors;
using TELSALIA.Logic.TaskWrapper;
using TELSALIA.Logic.TaskWrapper.File;
using TELSALIA.Logic.TaskWrapper.Filter;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;
using TELSALIA.Logic.TaskWrapper.Printer;
using TELSALIA.Logic.TaskWrapper.Property;
using TELSALIA.Logic.TaskWrapper.Scanner;
using TELSALIA.Logic.TaskWrapper.TaskEngine;
using TELSALIA.GUI.Viewer;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Security;
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Views;
using Size = System.Drawing.Size;

namespace SmartWorks_MFP6
{
	/// <summary>
	/// One instance holds the engine, the scanner-open state, the normalisation state and the last
	/// engine result; the static members (jobCancelled, isSC, GetScanDpi,
	/// SetFilterOptionsFromPreset and IsPdfEncrypted) are shared by all instances.
	/// </summary>
	class TaltaDor
	{
		/// <summary>
		/// The single engine that every transfer, property read and property write goes through; a
		/// property set by one method stays in effect for later transfers until it is written
		/// again, and OnClosing disposes the engine.
		/// </summary>
		private ManagedTask managedTask = new ManagedTask();
		/// <summary>
		/// Last engine result, overwritten by InitGS, TransferAsync, CancelJobGS and OpenScannerGS;
		/// Init reads it after InitGS to write its failure log, so any other call in between would
		/// replace the value that gets logged.
		/// </summary>
		CtxResult result;
		/// <summary>
		/// Reported to the application by OpenScanner; it keeps this placeholder until
		/// OpenScannerGS matches a scanner name, and the matched name then also selects the width
		/// in SetScannerWidth.
		/// </summary>
		private string scannerName = "TEST";

		/// <summary>
		/// Model numbers from Utils_GetScannerModel that CheckScannerCals handles; any other model
		/// makes it close the scanner and return without reading or saving calibration data.
		/// </summary>
		internal const int SCANNNER_MODEL_T25 = 93;
		internal const int SCANNNER_MODEL_T36 = 94;
		internal const int SCANNER_MODEL_SUMIRE_24 = 95;
		internal const int SCANNER_MODEL_SUMIRE_36 = 96;

		//imports
		#region windows dlls

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_AquireIvecLastInkInfo@@YAHXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int MfpPrinter_AquireIvecLastInkInfo();

		/// <summary>
		/// The EntryPoint strings must equal the DLL's export names exactly; a change in a native
		/// function's parameters changes that name, and the call then fails at first use with
		/// EntryPointNotFoundException. Native bool results are marshalled as one byte (I1) rather
		/// than as the default four-byte Win32 BOOL.
		/// </summary>
		[DllImport("MFPPrinter2.dll", EntryPoint = "?CheckForSC@@YA_NXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool CheckForSC();

		/// <summary>
		/// Text results are written into a caller-supplied StringBuilder, and the int after it
		/// gives the builder's capacity in characters; callers here pass the same number they used
		/// to construct the builder, for example 100 for bin names.
		/// </summary>
		[DllImport("MFPPrinter2.dll", EntryPoint = "?MFPPrinter_BinID@@YA_NHPEA_WH@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool MFPPrinter_BinID(int binNumber, StringBuilder str, int size);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_GetTrayMaxMinHeight@@YA_NHPEAN0@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool MfpPrinter_GetTrayMaxMinHeight(int trayNumber, out double minHeightInches, out double maxHeightInches);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_UpdateOutputTrayInfo@@YA_NXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool MfpPrinter_UpdateOutputTrayInfo();

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_GetMediaAllowedToTopTray@@YA_NH@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool MfpPrinter_GetMediaAllowedToTopTray(int trayNum);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MFPPrinter_GetNumberOfTrays@@YAHXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int MFPPrinter_GetNumberOfTrays();

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MFPPrinter_GetMediaID@@YA_NHPEA_WH@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool MFPPrinter_GetMediaID(int binNumber, StringBuilder str, int size);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?DeleteAndUpdateLocalIvecData@@YAHPEA_W@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int DeleteAndUpdateLocalIvecData([MarshalAs(UnmanagedType.LPWStr)] string lang);

		/// <summary>
		/// Fifteen arguments in a set order: each StringBuilder is followed by its size, and the
		/// out flags report a status monitor, a USB connection and support for photo, CAD and
		/// fluorescence purposes. Arguments of the same type are matched only by position, so
		/// callers must keep this order.
		/// </summary>
		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_GetInfo@@YA_N_NHPEA_WH1H1HAEA_N1H2222@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool MfpPrinter_GetInfo(bool tx1300Only, int printerNum, StringBuilder pName, int nameSize, StringBuilder jkey2, int jkey2Size, StringBuilder pPrinterType, int printerTypeSize, out bool hasStatusMonitor, StringBuilder ipAdrress, int ipAdrressSize, out bool isUSB, out bool supportsPhoto, out bool supportsCad, out bool supportsFluorescence);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_ClosePrinterList@@YAXXZ", CallingConvention = CallingConvention.Cdecl)]
		public static extern void MfpPrinter_ClosePrinterList();

		/// <summary>
		/// Registers the two callbacks the native side invokes while it searches for the printer
		/// and then monitors it; passing the delegate fields rather than new delegates keeps them
		/// referenced for as long as native code may call them. The third argument is the period in
		/// seconds.
		/// </summary>
		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_SearchForPrinter@@YA_NP6AXHHH@ZP6AXH@ZHPEA_W22_N2@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool MfpPrinter_SearchForPrinter([MarshalAs(UnmanagedType.FunctionPtr)] MFPPrinerDllPrinterStatusChange PrinterStatusCallback, [MarshalAs(UnmanagedType.FunctionPtr)] MFPPrinerDllMonitorErrorCallback MonitorErrorCallback, int periodSecs, [MarshalAs(UnmanagedType.LPWStr)] string pPrinterType, [MarshalAs(UnmanagedType.LPWStr)] string pjkey2, [MarshalAs(UnmanagedType.LPWStr)] string pPrintSpooler, bool isUsB, [MarshalAs(UnmanagedType.LPWStr)] string ipaddress);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_GetPrinterStatusInfo@@YAXP6AXHHH@ZP6AXH@Z@Z", CallingConvention = CallingConvention.Cdecl)]
		public static extern void MfpPrinter_GetPrinterStatusInfo([MarshalAs(UnmanagedType.FunctionPtr)] MFPPrinerDllPrinterStatusChange PrinterStatusCallback, [MarshalAs(UnmanagedType.FunctionPtr)] MFPPrinerDllMonitorErrorCallback MonitorErrorCallback);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_GetPrinterStatus@@YAHXZ", CallingConvention = CallingConvention.Cdecl)]
		public static extern int MfpPrinter_GetPrinterStatus();

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_GetPrinterErrorInfo@@YAXPEAH0PEA_WH@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void MfpPrinter_GetPrinterErrorInfo(out int errorCode, out int errorSeverity, StringBuilder errorSummary, int summarySize);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MFPPrinter_UpdateMediaInfo@@YAH_NPEA_W@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int MFPPrinter_UpdateMediaInfo(bool isUsb, [MarshalAs(UnmanagedType.LPWStr)] string lang);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_GetMediaWidth@@YA_NHPEAN@Z", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool MfpPrinter_GetMediaWidth(int binNumber, out double withthInches);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_GetRemainingMediaLength@@YA_NHPEAN@Z", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool MfpPrinter_GetRemainingMediaLength(int binNumber, out double lengthInInches);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_AquireIvecInkInfo@@YAHXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int MfpPrinter_AquireIvecInkInfo();

		[DllImport("MFPPrinter2.dll", EntryPoint = "?GetIvecInkInfo@@YA_NHAEA_NPEA_WH01H01H01H01H01H@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool GetIvecInkInfo(int inkNo, out bool inkModelSet, StringBuilder inkModel, int inkModelSize, out bool inkColourSet, StringBuilder inkColour, int inkColourSize, out bool inkIconSet, StringBuilder inkIcon, int inkIconSize, out bool inkCapacitySet, StringBuilder inkCapacity, int inkCapacitySize, out bool inkLevelSet, StringBuilder inkLevel, int inkLevelSize, out bool inkOrderSet, StringBuilder inkOrder, int inkOrderSize);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?SupportsAllIvec@@YA_NXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool SupportsAllIvec();

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_GetMediaName@@YA_NHPEA_W0H@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool MfpPrinter_GetMediaName(int binNumber, [MarshalAs(UnmanagedType.LPWStr)] string lang, StringBuilder str, int size);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_AquireIvecMaintenanceInfo@@YA_NAEA_N00000000@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool MfpPrinter_AquireIvecMaintenanceInfo(out bool supportsRegular, out bool supportsDeep, out bool supportsChoke, out bool supportsNozzleCheck, out bool supportsAutoRegistration, out bool supportsimpleAutoRegistration, out bool supportsCalibration, out bool supportsAutoRegistrationDetail, out bool supportsIFAdjust);

		/// <summary>
		/// The callback is handed to native code as a function pointer; a delegate passed here has
		/// to stay referenced until the operation ends, or the garbage collector may free it while
		/// native code still holds the pointer.
		/// </summary>
		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_IvecMaintenace@@YA_NHP6A_NHH@Z@Z", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool MfpPrinter_IvecMaintenace(int targetType, [MarshalAs(UnmanagedType.FunctionPtr)] MFPPrinterMaintenanceCallback callback);

		/// <summary>
		/// Returns how many installed printer drivers qualify; GetPrinterList then reads each one
		/// by index, from 0 to count minus 1, with MfpPrinter_WindowsDriversName.
		/// </summary>
		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_GetNoOfValidWindowsDrivers@@YAH_N@Z", CallingConvention = CallingConvention.Cdecl)]
		public static extern int MfpPrinter_GetNoOfValidWindowsDrivers(bool tx1300Only);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_WindowsDriversName@@YAXHPEA_WH@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void MfpPrinter_WindowsDriversName(int prinerNum, StringBuilder str, int size);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_UpdateAccountingInfo@@YAHPEA_W0H@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int MfpPrinter_UpdateAccountingInfo([MarshalAs(UnmanagedType.LPWStr)] string folder, [MarshalAs(UnmanagedType.LPWStr)] string password, int startAtEntry);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_GetMacAddress@@YA_NPEA_WH@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool MfpPrinter_GetMacAddress(StringBuilder str, int size);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_HasStorage@@YA_NXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool MfpPrinter_HasStorage();

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_HasRemoveMediaFunction@@YA_NXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool MfpPrinter_HasRemoveMediaFunction();

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_RevovePrinterMedia@@YA_NH@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool MfpPrinter_RevovePrinterMedia(int trayNum);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MFpPrinter_CheckPrintPurposeForMedia@@YAHHH@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int MFpPrinter_CheckPrintPurposeForMedia(int trayNum, int printProity);

		[DllImport("MFPPrinter2.dll", EntryPoint = "?MfpPrinter_CloseConnections@@YAXXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void MfpPrinter_CloseConnections();

		/// <summary>
		/// The MFPUtill functions address the scanner directly, apart from the engine;
		/// CheckScannerCals pairs Utils_OpenScanner with Utils_CloseScanner on each path where the
		/// open succeeds.
		/// </summary>
		[DllImport("MFPUtill.dll", EntryPoint = "?Utils_OpenScanner@@YA_NXZ", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Utils_OpenScanner();

		[DllImport("MFPUtill.dll", EntryPoint = "?Utils_GetScannerModel@@YAHXZ", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Utils_GetScannerModel();

		[DllImport("MFPUtill.dll", EntryPoint = "?Utils_GetFirmwareVer@@YA_NAEAH0@Z", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Utils_GetFirmwareVer(out int maj, out int min);

		[DllImport("MFPUtill.dll", EntryPoint = "?Utils_GetFPGAVer@@YA_NAEAH@Z", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Utils_GetFPGAVer(out int version);

		[DllImport("MFPUtill.dll", EntryPoint = "?Utils_GetModel@@YA_NAEAH@Z", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Utils_GetModel(out int model);

		[DllImport("MFPUtill.dll", EntryPoint = "?Utils_CloseScanner@@YAXXZ", CallingConvention = CallingConvention.Cdecl)]
		public static extern void Utils_CloseScanner();

		[DllImport("MFPUtill.dll", EntryPoint = "?Utils_GetScannerSleepMins@@YAJXZ", CallingConvention = CallingConvention.Cdecl)]
		public static extern int Utils_GetScannerSleepMins();

		[DllImport("MFPUtill.dll", EntryPoint = "?Utils_ReadScannerCal@@YA_NXZ", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Utils_ReadScannerCal();

		[DllImport("MFPUtill.dll", EntryPoint = "?Utils_ReadScannerCalEx@@YA_NXZ", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Utils_ReadScannerCalEx();

		[DllImport("MFPUtill.dll", EntryPoint = "?Utils_SaveScannerCalsToDisk@@YA_NPEA_W@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Utils_SaveScannerCalsToDisk([MarshalAs(UnmanagedType.LPWStr)] string path);

		[DllImport("MFPUtill.dll", EntryPoint = "?Utils_SaveScannerExCalsToDisk@@YA_NPEA_W@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Utils_SaveScannerCalsExToDisk([MarshalAs(UnmanagedType.LPWStr)] string path);

		[DllImport("MFPUtill.dll", EntryPoint = "?Utils_CompareScannerCals@@YA_NPEA_W@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Utils_CompareScannerCals([MarshalAs(UnmanagedType.LPWStr)] string path);

		[DllImport("MFPUtill.dll", EntryPoint = "?Utils_CompareScannerCalsEx@@YA_NPEA_W@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		[return: MarshalAs(UnmanagedType.I1)]
		public static extern bool Utils_CompareScannerCalsEx([MarshalAs(UnmanagedType.LPWStr)] string path);

		[DllImport("MFPUtill.dll", EntryPoint = "?Utils_GetScannerIdentifier@@YAJXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int Utils_GetScannerIdentifier();
		#endregion

		/// <summary>
		/// Delegates passed to the native printer search and status calls; holding them in fields
		/// keeps them alive while native code may still invoke them. Init creates them, so
		/// SearchForPrinter and GetPrinterOnlineStatus depend on Init having run first.
		/// </summary>
		public MFPPrinerDllPrinterStatusChange MonitorStatusReturn;
		public MFPPrinerDllMonitorErrorCallback MonitorErrorCallback;
		/// <summary>
		/// Static flag set by CancelJob and read by SendFile, which then skips all sending; nothing
		/// in this class clears it.
		/// </summary>
		public static bool jobCancelled = false;


		#region ePDF state variables
		/// <summary>
		/// Last choices from the encryption dialog, fed back into it by EncryptPDF so the next PDF
		/// starts with the same options; passwords are not kept.
		/// </summary>
		bool enPDFInludeUserPassword = false;
		bool enPDFAllowModify = false;
		bool enPDFAllowCopy = false;
		bool enPDFAllowPrint = false;
		#endregion

		//gets results as the monitor checks the printers
		public bool isGettingPrinterStatus = false;
		/// <summary>
		/// Armed by a user-started SearchForPrinter and cleared by ReSearchForPrinter, so a "not
		/// found" callback triggers at most one automatic retry per user-started search.
		/// </summary>
		private bool allowRetryPrinterSearch = false;
		public int numPrinterBins = 0;
		/// <summary>
		/// Resolution the image in engine memory is taken to have: Scan sets it to the scan dpi and
		/// FileOpenToPreview to the caller's dpi. InitPreview passes it to the preview, and the
		/// auto-size code scales detected edges to it.
		/// </summary>
		private int previewDpi = 100;

		/// <summary>
		/// True between a successful OpenScanner and CloseScanner; GetScannerStatus and
		/// CloseScanner only reach the engine while it is set.
		/// </summary>
		private bool scannerOpen = false;

		/// <summary>
		/// Static; OpenScannerGS sets it to true when it selects one of the SC model names, and
		/// nothing here sets it back to false.
		/// </summary>
		public static bool isSC = false;

		/// <summary>
		/// Which normalisation file the scanner was last given: Standard for ordinary scans and
		/// non-DL1 calibration types, Special after a FADGI scan with the DL1_SCANNER_PROFILE type.
		/// Unknown means none has been sent yet, which makes Scan send one.
		/// </summary>
		private enum NormalisationState
		{
			Unknown = 0,
			Standard = 1,
			Special = 2,
		}


		//called when the progams starts
		public bool Init(string logFolder)
		{
			// Checks calibration files with dialogs suppressed, so startup continues without
			// messages when the scanner is absent or does not answer.
			CheckScannerCals(false);
			// The delegates must exist before SearchForPrinter or GetPrinterOnlineStatus hand them
			// to native code.
			MonitorStatusReturn = new MFPPrinerDllPrinterStatusChange(OnPrinterStatusChanged);
			MonitorErrorCallback = new MFPPrinerDllMonitorErrorCallback(OnMonitorError);
			bool ok = true;
			// The awaited engine initialisation runs on a pool thread and the caller blocks until
			// it ends; Init stays synchronous without the await having to resume on the caller's
			// thread.
			Task.Run(async () =>
			{
				ok = await InitGS(logFolder);
			}).Wait();

			// InitGS already maps the accepted engine codes to true, so this block runs only for
			// other failures. It shows the code and writes code, module, severity and value to
			// GSSrrorInit.txt in the settings folder, replacing any earlier copy of that file.
			if (!ok)
			{
				if (result != CtxResult.OK)
				{
					BaseMessageDialog.ShowDialog("error" + result.Code.ToString(), false, true);
					StreamWriter sw = new StreamWriter(Path.Combine(((App)Application.Current).GetSettingsFolder(), "GSSrrorInit.txt"));
					sw.WriteLine("code " + result.Code.ToString());
					sw.WriteLine("Module " + result.Module.ToString());
					sw.WriteLine("Severity " + result.Severity.ToString());
					sw.WriteLine("value " + result.Value.ToString());
					sw.Close();
				}

			}
			// The caller gets false on failure and decides whether to continue; nothing here stops
			// the program.
			return ok;
		}

		/// <summary>
		/// Opens the scanner through the native utility library, passes firmware, sleep time and
		/// identifier to the application, and keeps a per-scanner history of calibration files
		/// under the settings folder. A new .cal and .excal pair is written only when no earlier
		/// file exists or when the current calibration differs from the newest saved .cal file, so
		/// repeated starts with an unchanged scanner add no files.
		/// </summary>
		public void CheckScannerCals(bool showWarnings = true)
		{
			App app = (App)Application.Current;
			// Each failing branch reports the same way: the shared communication error text plus a
			// short suffix (" open1", " rsc1" or " id") that tells which step failed, shown only
			// when showWarnings is true.
			if (Utils_OpenScanner())
			{
				int model = Utils_GetScannerModel();
				// Only these four models get calibration handling. Other models close the scanner
				// and return early.
				if (model != SCANNNER_MODEL_T25 && model != SCANNNER_MODEL_T36 && model != SCANNER_MODEL_SUMIRE_24 && model != SCANNER_MODEL_SUMIRE_36)
				{
					Utils_CloseScanner();
					return;
				}
				// Only the result of Utils_ReadScannerCal below decides whether the sleep time,
				// identifier and file history are handled; this Ex read runs first either way.
				Utils_ReadScannerCalEx();
				int a, b;
				if (Utils_GetFirmwareVer(out a, out b))
				{
					app.SetScannerFirmwareString(a, b);
				}
				if (Utils_ReadScannerCal())
				{
					long slee = Utils_GetScannerSleepMins();
					app.SetScannerTimout((int)slee);
					// The identifier names the per-scanner folder and is stored as
					// lastUsedScanner, which GetNormalisationFile later uses to find normalisation
					// files; zero counts as a failed read and is reported with the " id" suffix.
					long id = Utils_GetScannerIdentifier();
					app.SetFadgiProfile(id);
					if (id != 0)
					{
						string scannerCalFolder = app.GetSettingsFolder();
						// Becomes false if either the settings folder or the scanner's own folder
						// had to be created; a newly created folder cannot hold earlier files, so
						// a save is forced without a comparison.
						bool dirExists = true;
						// see if base folder exists
						if (!Directory.Exists(scannerCalFolder))
						{
							// if not create it
							dirExists = false;
							Directory.CreateDirectory(scannerCalFolder);
						}
						// record last seen device id
						app.appSettings.lastUsedScanner = id.ToString();

						// next folder below base is a device level folder with the id as the name
						scannerCalFolder = Path.Combine(scannerCalFolder, id.ToString());
						// see if this folder exists
						if (!Directory.Exists(scannerCalFolder))
						{
							// if not create it
							dirExists = false;
							Directory.CreateDirectory(scannerCalFolder);
						}

						bool needToSave = false;
						// check both folders existed
						if (dirExists)
						{
							// get saved scanner cal files
							DirectoryInfo dir = new DirectoryInfo(scannerCalFolder);
							// After the sort below, oldest first by creation time, the last
							// element is the newest file and is the one compared with the
							// scanner's current data; a match means nothing is saved.
							FileInfo[] files = dir.GetFiles("*.cal");
							// check if some files exist in the device folder
							if (files.Length > 0)
							{
								// if multiple files sort by creation time so that we get the latest file
								Array.Sort(files, (x, y) => StringComparer.OrdinalIgnoreCase.Compare(x.CreationTime, y.CreationTime));
								// if current scanner calibration data is not the same as last saved device calibration set a flag to save the new settings
								if (!Utils_CompareScannerCals(Path.Combine(scannerCalFolder, files[files.Count() - 1].Name)))
								{
									needToSave = true;
								}
							}
							else  // if we didn't find a file with a .cal extension then save again to be safe
							{
								needToSave = true;
							}
						}
						else // if we didn't find a device folder with id as name then save again to be safe
						{
							needToSave = true;
						}


						if (needToSave) // if flag is set save the cal files to disk
						{
							// Both files share one name built from the current day, month, year,
							// hour, minute and second without zero padding, so a day of 5 appears
							// as "5" and not "05". Two saves within the same second would produce
							// the same name.
							DateTime now = DateTime.Now;
							string dtString = now.Day.ToString() + " " + now.Month.ToString() + " " + now.Year.ToString() + " (" + now.Hour.ToString() + '-' + now.Minute.ToString() + '-' + now.Second.ToString() + ").cal";
							Utils_SaveScannerCalsToDisk(Path.Combine(scannerCalFolder, dtString));
							dtString = now.Day.ToString() + " " + now.Month.ToString() + " " + now.Year.ToString() + " (" + now.Hour.ToString() + '-' + now.Minute.ToString() + '-' + now.Second.ToString() + ").excal";
							Utils_SaveScannerCalsExToDisk(Path.Combine(scannerCalFolder, dtString));
						}
					}
					else
					{
						string tString = SmartWorks_MFP6.Properties.Resources.ScannerCommumicationErrorString + " id";
						if (showWarnings)
						{
							BaseMessageDialog.ShowDialog(tString, false, true);
						}
					}
				}
				else
				{
						string tString = SmartWorks_MFP6.Properties.Resources.ScannerCommumicationErrorString + " rsc1";
					if (showWarnings)
					{
						BaseMessageDialog.ShowDialog(tString, false, true);
					}
				}
				// Closed here on every path where the open succeeded and the model matched,
				// including failed reads.
				Utils_CloseScanner();
			}
			else
			{
					string tString = SmartWorks_MFP6.Properties.Resources.ScannerCommumicationErrorString + " open1";
				if (showWarnings)
				{
					BaseMessageDialog.ShowDialog(tString, false, true);
				}
			}
		}

		public async Task<bool> InitGS(string logFolder)
		{
			// Both driver types are enabled on the setup passed to the engine.
			TELSALIA.Logic.TaskWrapper.TaskEngine.DriverSetup driverSertup = new TELSALIA.Logic.TaskWrapper.TaskEngine.DriverSetup();
			driverSertup.Contex = TELSALIA.Logic.TaskWrapper.TaskEngine.DriverSetup.Type.CONTEX;
			driverSertup.Colortrac = TELSALIA.Logic.TaskWrapper.TaskEngine.DriverSetup.Type.COLORTRAC;

			result = CtxResult.OK;
			result = await managedTask.Initialize(logFolder, driverSertup);

			// Besides OK, three specific results count as success: this full code, module 59 with
			// value 78, and code 126. Any other non-OK result returns false, and Init then logs
			// it.
			if (result.Code == 0x843B004E)
			{
				return true;
			}
			else if (result.Module == 59 && result.Value == 78)
			{
				return true;
			}
			else if (result.Code == 126)
			{
				return true;
			}
			else
			{
				if (result != CtxResult.OK)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Runs one transfer on the engine and awaits it. Errors that ErrorHandler.IgnoreError
		/// accepts count as success; any other error is shown with the engine's localised text,
		/// requested with size 1024, and returns false, so callers only need the bool.
		/// </summary>
		public async Task<bool> TransferAsync(TransferOptions tfo)
		{
			result = await managedTask.Transfer(tfo);
			if (result.IsError && !ErrorHandler.IgnoreError(result))
			{
				TELSALIA.Logic.TaskWrapper.ErrorTexts.ErrorTextsResult res = managedTask.GetErrorText(result.Code, 1024);
				BaseMessageDialog.ShowDialog(ErrorHandler.FormatError(result, res.Localized), false, true);
				return false;
			}
			return true;

		}

		/// <summary>
		/// Sets the static cancel flag before asking the engine to cancel, so a SendFile that runs
		/// after this point sends nothing. The scanner status is set to complete once the engine
		/// call returns, whatever its result.
		/// </summary>
		public void CancelJob()
		{
			jobCancelled = true;
			Task.Run(async () =>
			{
				await CancelJobGS();
			}).Wait();
			App app = (App)App.Current;
			app.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE);
		}

		public async Task CancelJobGS()
		{
			result = await managedTask.Cancel();
		}


		/// <summary>
		/// Runs after a scan transfer, mostly as a ContinueWith continuation, so it may run off the
		/// UI thread; SendFile routes its windows through the Dispatcher. A print-out is logged
		/// only on success for print, copy and copy-and-archive presets, multipage file types are
		/// not sent from here, and app.OnScanComplete runs in every case, including failure.
		/// </summary>
		private void ScanComplete(bool success)
		{
			App app = (App)App.Current;
			Preset preset = app.GetCurrentPreset();
			if (success)
			{

				LogFiles logFiles = new LogFiles();
				if (preset.type == PresetType.PRINT_PRESET || preset.type == PresetType.COPY_PRESET || preset.type == PresetType.COPY_AND_ARCHIVE_PRESET)
				{
					logFiles.AddPrintOut(preset, preset.noOfCopies, preset.printScale * 100);
				}

			}
			if (!app.IsMultipageFileType(preset.scanFileType))
			{
				SendFile();
			}
			app.OnScanComplete();


		}

		/// <summary>
		/// Encrypts the last scanned PDF in place after asking for passwords and permissions. The
		/// scan is renamed to temp.pdf in its folder, opened from there, saved encrypted under the
		/// scan's path and the temporary file removed; if the dialog's GetValues returns false
		/// nothing happens.
		/// </summary>
		internal void EncryptPDF()
		{
			EncryptPDFDialog epdf = new EncryptPDFDialog();
			epdf.SetLastUsedValues(enPDFInludeUserPassword, enPDFAllowModify, enPDFAllowCopy, enPDFAllowPrint);
			epdf.ShowDialog();  //show password options dialog
			bool includeUser;
			bool allowModify;
			bool allowCopy;
			bool allowPrint;
			string ownerpass;
			string userpass;
			// Only a confirmed dialog updates the remembered options; otherwise they keep their
			// earlier values.
			if (epdf.GetValues(out ownerpass, out includeUser, out userpass, out allowModify, out allowCopy, out allowPrint))
			{
				enPDFInludeUserPassword = includeUser;
				enPDFAllowModify = allowModify;
				enPDFAllowCopy = allowCopy;
				enPDFAllowPrint = allowPrint;

				// Without a separate user password the owner password also opens the document, and
				// the else branch below grants every permission.
				if (!includeUser)
				{
					userpass = ownerpass;
				}
				try
				{
					string fileName = ((App)Application.Current).lastScanFilePath;
					string fileName1 = Path.Combine(Path.GetDirectoryName(fileName), "temp.pdf");
					// File.Move throws if temp.pdf already exists in that folder; the exception
					// reaches the catch below, which shows its message.
					File.Move(fileName, fileName1);
					PdfDocument pdfDocument = PdfReader.Open(fileName1, PdfDocumentOpenMode.Modify);
					PdfSecuritySettings securitySettings = pdfDocument.SecuritySettings;
					// The library's V5 default encryption is selected before the passwords and
					// permissions are set.
					pdfDocument.SecurityHandler.SetEncryption(PdfDefaultEncryption.V5);
					securitySettings.OwnerPassword = ownerpass;
					if (includeUser)
					{
						securitySettings.UserPassword = userpass;
						securitySettings.PermitAnnotations = allowModify;
						securitySettings.PermitAssembleDocument = allowModify;
						securitySettings.PermitExtractContent = allowCopy;
						// Form filling is permitted whatever the dialog's choices are, as in the
						// else branch.
						securitySettings.PermitFormsFill = true;
						securitySettings.PermitFullQualityPrint = allowPrint;
						securitySettings.PermitModifyDocument = allowModify;
						securitySettings.PermitPrint = allowPrint;
					}
					else
					{
						securitySettings.UserPassword = ownerpass;
						securitySettings.PermitAnnotations = true;
						securitySettings.PermitAssembleDocument = true;
						securitySettings.PermitExtractContent = true;
						securitySettings.PermitFormsFill = true;
						securitySettings.PermitFullQualityPrint = true;
						securitySettings.PermitModifyDocument = true;
						securitySettings.PermitPrint = true;
					}
					// Saving to the scan's path recreates it as the encrypted file; temp.pdf is
					// deleted only after the save and close complete.
					pdfDocument.Save(fileName);
					pdfDocument.Close();
					File.Delete(fileName1);
				}
				catch (Exception e)
				{
					BaseMessageDialog.ShowDialog(e.Message, false, true);
				}
			}
		}



		/// <summary>
		/// Delivers the last scan to its destinations once the engine document is closed: optional
		/// PDF encryption, copies to chosen local folders, a network save window, a move from the
		/// temporary folder, and, for scan and FADGI presets, cloud upload and e-mail. Windows run
		/// through Dispatcher.Invoke, which blocks this thread until each one finishes, so the
		/// steps happen in this order.
		/// </summary>
		public void SendFile()
		{
			// After CancelJob nothing is sent.
			if (jobCancelled)
			{
				return;
			}
			App pApp = (App)App.Current;
			// The engine's open document is closed and waited for before the file is encrypted or
			// copied.
			managedTask.CloseDocument(false).Wait();
			Preset preset = pApp.GetCurrentPreset();
			// Encryption finishes before any copy below starts, because Dispatcher.Invoke waits
			// for it, so every destination gets the encrypted file.
			if (pApp.IsPDFEcryptedFileType(preset.scanFileType))
			{
				// on the UI thread, as the saves below: it shows the password window
				pApp.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => EncryptPDF()));
			}

			bool cloudAvailable = false;
			bool cloudSelected = false;
			try
			{
				// A failure while checking cloud services is reported with the suffix " 1" and
				// treated as no cloud, and the rest of the sending still runs.
				cloudAvailable = pApp.IsAnyCloudServiceAvailable(CloudServiceFunction.CSF_UPLOAD);
			}
			catch
			{
				BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ErrorString + "(" + SmartWorks_MFP6.Properties.Resources.ScanToCloudString + " 1)", false, true);
				cloudAvailable = false;
			}

			bool emailSelected = preset.scanToEmail;
			cloudSelected = preset.scanToCloud;
			// The network save is told to delete the temporary file only when neither e-mail nor
			// cloud is selected, because both read the same file later in this method.
			bool deleteFileWhenSavingToNetwork = true;
			if (emailSelected || cloudSelected)
			{
				deleteFileWhenSavingToNetwork = false;
			}

			// Entries that are folder IDs are resolved to folder records; local folders get a
			// direct copy and network folders only set a flag. Entries that are not IDs, and IDs
			// without a record, are skipped.
			if (pApp.multipleDestiantionScanToFileList.Count > 0)
			{
				string inFile = pApp.GetScanLastFileName();
				bool toNetwork = false;
				foreach (string computerFolder in pApp.multipleDestiantionScanToFileList)
				{
					bool isCheckBox = pApp.IsFolderStringAnID(computerFolder);
					if (isCheckBox)
					{
						UsersFolderItem folder = pApp.GetfolderInfoFromId(computerFolder);
						if (folder != null)
						{
							if (!folder.isNetworkFolder)
							{
								try
								{
									// The copy keeps the scan's file name; File.Copy does not
									// overwrite, so an existing file of that name, like any other
									// copy error, ends in the empty catch and that folder gets no
									// copy.
									string NewFile = Path.Combine(folder.folderName, Path.GetFileName(inFile));
									File.Copy(inFile, NewFile);
								}
								catch
								{
								}
							}
							else
							{
								toNetwork = true;
							}
						}
					}
				}
				// The network save window sends to every network entry of the list, so it opens
				// once, on the UI thread because it is a window.
				if (toNetwork)
				{
					pApp.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => SaveToNetwork(deleteFileWhenSavingToNetwork)));
				}
			}
			else if (pApp.IsUsingTempLocalDirectory())
			{
				// With a single destination held in a temporary local folder, the file goes either
				// to the network save window or to the local save path, decided on the UI thread.
				pApp.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
				{
					if (pApp.IsSavePathaNetworkFolder(null))
					{
						SaveToNetwork(deleteFileWhenSavingToNetwork);
					}
					else
					{
						pApp.SaveFromTempToLocal(false);
					}
				}));
			}

			// Cloud and e-mail sending happen only for scan and FADGI presets.
			if (pApp.GetCurrentPresetType() == PresetType.SCAN_PRESET || pApp.GetCurrentPresetType() == PresetType.FADGI_PRESET)
			{
				// The preset is fetched again before the cloud and e-mail checks.
				preset = pApp.GetCurrentPreset();
				// Upload needs both a service found available at the start and the preset's cloud
				// option; an exception from the upload call is reported with the suffix " 2".
				if (cloudAvailable && preset.scanToCloud)
				{
					string inFile = pApp.GetScanLastFileName();
					try
					{
						// on the UI thread, as the preview sends it: the helper's exit code may end
						// the program
						pApp.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => pApp.SpawnCloudAppForfileSend(inFile)));
					}
					catch
					{
						BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ErrorString + "(" + SmartWorks_MFP6.Properties.Resources.ScanToCloudString + " 2)", false, true);
					}
				}
				// E-mail needs both the current user's e-mail permission and the preset option;
				// like the other windows it runs synchronously on the UI thread.
				if (pApp.CanCurrentUserUseEmail() && preset.scanToEmail)
				{
					pApp.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
					{
						pApp.SendScantoEmail();
					}));
				}
			}
		}


		/// <summary>
		/// Switches the size detector to the FROM_SCAN_2019 version when the application's
		/// auto-size mode is on and reports whether it did; Scan and ScanToMultplePDF use the
		/// result to choose their detect-and-crop path.
		/// </summary>
		private bool AddGSAutoSize(Preset preset, ref FilterCollectionOptions filterOptions)
		{
			App app = (App)App.Current;
			if (app.IsGSAutoSizeActive())
			{
				filterOptions.sizeDetectOptions.version = SizeDetectVersion.FROM_SCAN_2019;

				return true;
			}
			return false;
		}


		//standard set filter options will set all the standard filters from a preset.
		public static void SetFilterOptionsFromPreset(Preset preset, ref FilterCollectionOptions filterOptions)
		{
			App app = (App)Application.Current;
			// The LUT-after-ICC order flag and the invert flag are set for every colour mode,
			// before the mode-specific settings.
			filterOptions.lutOptions.chageOrderLutAfterICC = true;
			filterOptions.lutOptions.negative = preset.imageInvert;
			switch (preset.colourMode)
			{
				// Black-and-white output is 1-bit, made either by a set threshold from the preset
				// or by the 2012 adaptive method at the preset's level.
				case ColourMode.BlackAndWhite:
					filterOptions.colorDepthOptions.colorDepth = ColorDepthType.CM_MONOCHROME_1_BIT;
					if (preset.monoMode == MonoMode.Threshold)
					{

						filterOptions.colorDepthOptions.bwType = BwType.THRESHOLD;

						filterOptions.colorDepthOptions.bwThresholdOptions.threshold = preset.monoThreshold;
					}
					else
					{
						filterOptions.colorDepthOptions.bwType = BwType.ADAPTIVE;
						filterOptions.colorDepthOptions.bwAdaptiveOptions.version = BwaVersion.BWA2012;
						filterOptions.colorDepthOptions.bwAdaptiveOptions.bwa2012Options.level = preset.adaptiveThresholdLevel;
					}
					break;

				case ColourMode.Colour:
					filterOptions.colorDepthOptions.colorDepth = ColorDepthType.CM_COLOR_24_BIT;
					// The separate black/white point filter stays neutral at 0 and 255 for colour.
					filterOptions.bwPointOptions.blackpoint = 0;
					filterOptions.bwPointOptions.whitepoint = 255;

					// Black and white points are applied in one stage only: with absolute
					// white-point mode, active colour management and one of the listed preset
					// types, the ICC stage takes the preset's black point and paper white and the
					// LUT points stay at 0 and 255; otherwise the ICC stage is neutral (paper
					// white 255, gain 1.0, black 0) and the LUT uses the preset's points.
					bool includeBWPoints = false;
					if (preset.useAbsoluteThresholdWBPoint && app.GetColourManagementActive(preset.scanFileType))
					{
						if (preset.type == PresetType.COPY_AND_ARCHIVE_PRESET || preset.type == PresetType.COPY_PRESET || preset.type == PresetType.SCAN_PRESET || preset.type == PresetType.LONG_SCAN_PRESET || preset.type == PresetType.FADGI_PRESET)
						{
							includeBWPoints = true;
						}
					}

						if (includeBWPoints)
						{
							filterOptions.iccOptions.blackPt = preset.iccBlackPt;
							filterOptions.iccOptions.paperWhiteR = preset.paperWhite;
							filterOptions.iccOptions.paperWhiteG = preset.paperWhite;
							filterOptions.iccOptions.paperWhiteB = preset.paperWhite;
							filterOptions.iccOptions.paperWhiteGain = preset.paperWhiteGain;
							filterOptions.lutOptions.blackPoint = 0;
							filterOptions.lutOptions.whitePoint = 255;
						}
						else
						{

							filterOptions.iccOptions.paperWhiteR = 255;
							filterOptions.iccOptions.paperWhiteG = 255;
							filterOptions.iccOptions.paperWhiteB = 255;
							filterOptions.iccOptions.paperWhiteGain = 1.0;
							filterOptions.iccOptions.blackPt = 0;
							filterOptions.lutOptions.blackPoint = preset.filterBlackPoint;
							filterOptions.lutOptions.whitePoint = preset.filterWhitePoint;
						}

					filterOptions.sharpenOptions.radius = preset.sharpenRadius;
					filterOptions.sharpenOptions.threshold = preset.sharpenThreshold;
					filterOptions.sharpenOptions.intensity = preset.sharpenIntensity;
					filterOptions.bilateralOptions.Radius = (int)preset.smoothRadius;
					filterOptions.bilateralOptions.Intensity = (int)preset.smoothAmount;
					filterOptions.lutOptions.red = preset.RedShift;
					filterOptions.lutOptions.green = preset.GreenShift;
					filterOptions.lutOptions.blue = preset.BlueShift;
					filterOptions.lutOptions.brightness = preset.filterBrightness;
					filterOptions.lutOptions.contrast = preset.filterContrast;
					filterOptions.lutOptions.gamma = preset.filterGamma;
					filterOptions.clcOptions.moderateGraySaturation = preset.greyBalance;
					// The threshold-to-colour filter runs only when the preset's special blueprint
					// option is on; it passes through the preset's reference colour and uses the
					// preset's blue threshold.
					filterOptions.filterThresholdToColourOptions.isDisabled = !preset.specialBluePrintFilterEnabled;
					filterOptions.filterThresholdToColourOptions.bPassThroughColour = true;
					filterOptions.filterThresholdToColourOptions.passThroughColourR = preset.bluePrintFilterReferenceR;
					filterOptions.filterThresholdToColourOptions.passThroughColourG = preset.bluePrintFilterReferenceG;
					filterOptions.filterThresholdToColourOptions.passThroughColourB = preset.bluePrintFilterReferenceB;
					filterOptions.filterThresholdToColourOptions.threshold = preset.bluePrintBlueThreshold;

					break;
				// Greyscale gets only the LUT points, sharpening and neutral black/white points;
				// the ICC, colour-shift, smoothing and blueprint settings are not touched and keep
				// whatever values filterOptions already held.
				case ColourMode.Greyscale:
					filterOptions.colorDepthOptions.colorDepth = ColorDepthType.CM_GRAY_8_BIT;
					filterOptions.lutOptions.blackPoint = preset.filterBlackPoint;
					filterOptions.lutOptions.whitePoint = preset.filterWhitePoint;
					filterOptions.sharpenOptions.radius = preset.sharpenRadius;
					filterOptions.sharpenOptions.threshold = preset.sharpenThreshold;
					filterOptions.sharpenOptions.intensity = preset.sharpenIntensity;
					filterOptions.bwPointOptions.blackpoint = 0;
					filterOptions.bwPointOptions.whitepoint = 255;
					break;
			}

		}

		private void OnMonitorError(int value)
		{

		}

		/// <summary>
		/// Asks the native library for the status synchronously and maps its number: 4 is on line,
		/// 6 initialising, 7 needs attention and 8 critical fault, while 0, 5 and every other value
		/// count as off line.
		/// </summary>
		internal PRINTERSTATUS GetPrinterOnlineStatusAndWait()
		{
			PRINTERSTATUS onlineStatus = PRINTERSTATUS.PRINTER_OFF_LINE;
			int status = 0;
			status = MfpPrinter_GetPrinterStatus();
			switch (status)
			{
				case 0:
					onlineStatus = PRINTERSTATUS.PRINTER_OFF_LINE;
					break;
				case 4:
					onlineStatus = PRINTERSTATUS.PRINTER_ON_LINE;

					break;
				case 5:
					onlineStatus = PRINTERSTATUS.PRINTER_OFF_LINE;
					break;
				case 6:
					onlineStatus = PRINTERSTATUS.PRINTER_INITIALISING;
					break;
				case 7:
					onlineStatus = PRINTERSTATUS.PRINTER_NEEDS_ATTENTION;
					break;
				case 8:
					onlineStatus = PRINTERSTATUS.PRINTER_CRITICAL_FAULT;
					break;
				default:
					onlineStatus = PRINTERSTATUS.PRINTER_OFF_LINE;
					break;
			}
			return onlineStatus;
		}


		/// <summary>
		/// Native status callback for searches and monitoring; it may arrive on a native thread, so
		/// each UI update is posted with Dispatcher.BeginInvoke and this method returns without
		/// waiting. The values match GetPrinterOnlineStatusAndWait, plus 1 for search started, 2
		/// found and 3 not found, and codes 4 to 8 also end a pending status request by clearing
		/// isGettingPrinterStatus.
		/// </summary>
		private void OnPrinterStatusChanged(int value, int statusDetail, int errorCode)
		{
			App app = (App)App.Current;

			switch (value)
			{
				case 1://search
					if (app != null)
					{
						// A new search stops the application's printer timer and marks the current
						// printer as not yet seen.
						app.PrinterTimerStop();
						app.currentPrinterInfo.hasBeenSeen = false;
						app.Dispatcher.BeginInvoke(new Action(() => { app.InvokePrinterStatusChange(PRINTERSTATUS.SEARCHING_FOR_PRINTER, PRINTERSTATUS_DETAIL.PRINTER_STATUS_DETAIL_NONE, 0); }));
					}
					break;
				case 2://found
					if (app != null)
					{
						app.SetPrinterTimerActive(true);
						app.Dispatcher.BeginInvoke(new Action(() => { app.InvokePrinterStatusChange(PRINTERSTATUS.PRINTER_FOUND, (PRINTERSTATUS_DETAIL)statusDetail, 0); }));
					}
					break;
				case 3://not found
					PrinterInfo info = null;
					if (app != null)
					{
						info = app.GetCurrentPrinterInfo();
					}
					// While a retry is still allowed, the search is started again through
					// ReSearchForPrinter instead of reporting not found; any exception while
					// posting that is ignored.
					if (allowRetryPrinterSearch)
					{
						try
						{
							app.Dispatcher.BeginInvoke(new Action(() => { ReSearchForPrinter(info); }));
						}
						catch
						{
						}
					}
					else
					{
						if (app != null)
						{
							app.Dispatcher.BeginInvoke(new Action(() => { app.InvokePrinterStatusChange(PRINTERSTATUS.PRINTER_NOT_FOUND, PRINTERSTATUS_DETAIL.PRINTER_STATUS_DETAIL_NONE, 0); }));
						}
					}
					break;
				case 4://found On line
					if (app != null)
					{

						app.Dispatcher.BeginInvoke(new Action(() => { app.InvokePrinterStatusChange(PRINTERSTATUS.PRINTER_ON_LINE, (PRINTERSTATUS_DETAIL)statusDetail, 0); }));

					}
					isGettingPrinterStatus = false;
					break;
				case 5://found Off line
					if (app != null)
					{
						app.Dispatcher.BeginInvoke(new Action(() => { app.InvokePrinterStatusChange(PRINTERSTATUS.PRINTER_OFF_LINE, PRINTERSTATUS_DETAIL.PRINTER_STATUS_DETAIL_NONE, 0); }));
					}
					isGettingPrinterStatus = false;
					break;
				case 6://initialising
					if (app != null)
					{
						app.Dispatcher.BeginInvoke(new Action(() => { app.InvokePrinterStatusChange(PRINTERSTATUS.PRINTER_INITIALISING, PRINTERSTATUS_DETAIL.PRINTER_STATUS_DETAIL_NONE, 0); }));
					}
					isGettingPrinterStatus = false;
					break;
				case 7://needing attention
					if (app != null)
					{
						app.Dispatcher.BeginInvoke(new Action(() => { app.InvokePrinterStatusChange(PRINTERSTATUS.PRINTER_NEEDS_ATTENTION, (PRINTERSTATUS_DETAIL)statusDetail, errorCode); }));
					}
					isGettingPrinterStatus = false;
					break;
				case 8://fault
					if (app != null)
					{

						app.Dispatcher.BeginInvoke(new Action(() => { app.InvokePrinterStatusChange(PRINTERSTATUS.PRINTER_CRITICAL_FAULT, (PRINTERSTATUS_DETAIL)statusDetail, errorCode); }));
					}
					isGettingPrinterStatus = false;
					break;
				default:
					break;
			}
		}


		/// <summary>
		/// Reads one printer entry from the native list into info and configures the engine for it;
		/// the buffers hold 300 characters for the name, 50 for the address and type and 10 for the
		/// key. The native list is closed whether or not the read succeeded, and InitGSPrinter's
		/// result does not change the returned value.
		/// </summary>
		public bool SetPrinterInfo(int listnum, PrinterInfo info)
		{
			App app = (App)App.Current;
			StringBuilder name = new StringBuilder(300);
			bool statMon;
			StringBuilder ipAdd = new StringBuilder(50);
			bool isUSB;
			bool supphoto;
			bool supCad;
			bool supfl;
			StringBuilder type = new StringBuilder(50);
			StringBuilder jkey2 = new StringBuilder(10);

			bool res = MfpPrinter_GetInfo(app.IsTX1300Version(), listnum, name, 300, type, 50, jkey2, 10, out statMon, ipAdd, 50, out isUSB, out supphoto, out supCad, out supfl);
			if (res)
			{
				info.ipAddress = ipAdd.ToString();
				info.spoolerName = name.ToString();
				info.hasMonitor = statMon;
				info.isUSB = isUSB;
				info.printerType = type.ToString();
				info.supportsPhoto = true;
				info.supportsCad = supCad;
				info.supportsFluorescence = supfl;
				info.jkey2 = jkey2.ToString();
				InitGSPrinter(info);
			}
			MfpPrinter_ClosePrinterList();
			return res;
		}

		/// <summary>
		/// Runs on the UI dispatcher after a failed search; the new search thread passes retrying =
		/// true so it does not re-arm the flag, which limits the search to one retry.
		/// </summary>
		void ReSearchForPrinter(PrinterInfo info)
		{
			if (allowRetryPrinterSearch)
			{
				Thread thread = new Thread(() => SearchForPrinter(info, true));
				allowRetryPrinterSearch = false;
				thread.Start();
			}

			allowRetryPrinterSearch = false;
		}




		/// <summary>
		/// A user-started search arms one automatic retry; a retry leaves the flag as
		/// ReSearchForPrinter set it. The native call gets a 100-second period and the printer
		/// type, key, spooler name, connection kind and address from info.
		/// </summary>
		public void SearchForPrinter(PrinterInfo info, bool retrying = false)
		{
			if (!retrying)
			{
				allowRetryPrinterSearch = true;
			}
			MfpPrinter_SearchForPrinter(MonitorStatusReturn, MonitorErrorCallback, 100, info.printerType, info.jkey2, info.spoolerName, info.isUSB, info.ipAddress);
		}

		public int GetNoOfPrinterBins()
		{
			return numPrinterBins;
		}

		/// <summary>
		/// Updates media data only when PrinterTimerStop returns false; when it returns true this
		/// returns false without touching info. The native call returns the tray count, stored as
		/// info.numPrinterBins.
		/// </summary>
		public bool UpdatePrinterData(PrinterInfo info, string canonLangCode)
		{
			App pApp = (App)Application.Current;
			bool continueUpdate = pApp.PrinterTimerStop();
			if (!continueUpdate)
			{
				info.numPrinterBins = MFPPrinter_UpdateMediaInfo(info.isUSB, canonLangCode);
			}
			else
			{
				return false;
			}
			return true;

		}

		public bool RetrieveMacAddress(PrinterInfo printerInfo)
		{

			int strSize = 100;
			StringBuilder str = new StringBuilder(strSize);

			if (MfpPrinter_GetMacAddress(str, strSize))
			{
				printerInfo.macAddress = str.ToString();
				return true;
			}
			return false;
		}


		/// <summary>
		/// Each request runs on a new thread; the flag blocks a second request while one is
		/// pending, and it is cleared both by the status callback for codes 4 to 8 and when the
		/// native call returns.
		/// </summary>
		public void GetPrinterOnlineStatus()
		{
			Thread thread = new Thread(() => { MfpPrinter_GetPrinterStatusInfo(MonitorStatusReturn, MonitorErrorCallback); isGettingPrinterStatus = false; });
			if (!isGettingPrinterStatus)
			{
				isGettingPrinterStatus = true;
				thread.Start();
			}
		}

		public bool GetCurrentMediaName(int trayNum, string lang, ref string outMedia)
		{
			// The media name buffer holds 70 characters; on failure outMedia is set to an empty
			// string, so the caller never keeps an older value.
			StringBuilder str = new StringBuilder(70);
			if (MfpPrinter_GetMediaName(trayNum, lang, str, 70))
			{
				outMedia = str.ToString();
				return true;
			}
			outMedia = "";
			return false;
		}
		public bool GetCurrentMediaWidth(PrinterInfo info, int trayNumber, ref double outWidthInches)
		{
			return (MfpPrinter_GetMediaWidth(trayNumber, out outWidthInches));
		}

		/// <summary>
		/// Configures the engine printer for info.spoolerName: it sends CONFIGURE, checks the name
		/// against the engine's list of printer names, then sets the driver type, file output off,
		/// scaling off, the output format and status monitoring off. It returns false when
		/// configuration fails, the list cannot be read or the name is absent, and true once the
		/// name is found.
		/// </summary>
		private bool InitGSPrinter(PrinterInfo info)
		{
			PropertyEnumerationResult<string> res = default(PropertyEnumerationResult<string>);
			Ctx.Errors.CtxResult result = CtxResult.OK;
			Task.Run(async () =>
			{
				result = await managedTask.SendPrinterCommand(PrinterCommandType.CONFIGURE);
			}).Wait();
			if (result == CtxResult.OK)
			{
				Task.Run(async () =>
				{
					res = await managedTask.GetPropertyEnumeration<string>("IMG_IO_P_PrinterName");
				}).Wait();

				if (res.Result == CtxResult.OK)
				{
					bool found = false;
					for (int i = 0; i < res.Hardcoded.Count; i++)
					{
						// The name must match an entry exactly, including case.
						if (res.Hardcoded[i] == info.spoolerName)
						{
							found = true;
							break;
						}
					}
					if (found)
					{
						//found printer driver
						if (result == CtxResult.OK)
						{
							Task.Run(async () =>
							{
								result = await managedTask.SetPropertyValue<string>("IMG_IO_P_PrinterName", info.spoolerName);
							}).Wait();
						}
						Task.Run(async () =>
						{
							result = await managedTask.SetPropertyValue<string>("IMG_IO_P_DriverType", "Ctx Printer Driver");
						}).Wait();

						Task.Run(async () =>
						{
							result = await managedTask.SetPropertyValue<bool>("IMG_IO_P_PrintToFile", false);
						}).Wait();

						Task.Run(async () =>
						{
							result = await managedTask.SetPropertyValue<bool>("IMG_IO_P_CI_CAN_SCALE", false);
						}).Wait();

						Task.Run(async () =>
						{
							result = await managedTask.SetPropertyValue<string>("IMG_IO_P_CI_FORMAT", "CANON_IVEC_MFP");
						}).Wait();


						Task.Run(async () =>
						{
							result = await managedTask.SetPropertyValue<bool>("IMG_IO_P_IVEC_ACTIVIVATE_STATUS_MONITORING", false);
						}).Wait();

						// The printer name is written again after the other properties, the same
						// value as the first write.
						Task.Run(async () =>
						{
							result = await managedTask.SetPropertyValue<string>("IMG_IO_P_PrinterName", info.spoolerName);
						}).Wait();
					}
					else
					{
						//failed to find drive
						return false;
					}

				}
				else
				{
					//failed to find printer drivers
					return false;
				}
			}
			else
			{
				//config printer failed
				return false;
			}
			return true;

		}




		/// <summary>
		/// The list is cleared first, so the caller gets only the drivers that qualify for this
		/// version; one StringBuilder is reused, and each ToString makes a separate string for the
		/// list.
		/// </summary>
		internal void GetPrinterList(List<string> printerList)
		{
			App pApp = (App)App.Current;
			printerList.Clear();
			int num = MfpPrinter_GetNoOfValidWindowsDrivers(pApp.IsTX1300Version());
			StringBuilder name = new StringBuilder(300);
			for (int i = 0; i < num; i++)
			{
				MfpPrinter_WindowsDriversName(i, name, 300);
				printerList.Add(name.ToString());
			}

		}


		/// <summary>
		/// scannerOpen is cleared even when the scanner was not open; CloseScannerGS clears it as
		/// well.
		/// </summary>
		public void CloseScanner()
		{
			if (scannerOpen)
			{
				Task.Run(async () =>
				{
					await CloseScannerGS();
				}).Wait();
			}
			scannerOpen = false;
		}

		public async Task CloseScannerGS()
		{
			await managedTask.SendScannerCommand(ScannerCommandType.CLOSE);
			scannerOpen = false;
		}

		/// <summary>
		/// Returns the current state without doing anything when the scanner is already open.
		/// Otherwise it waits for OpenScannerGS, then reports opening and straight after either on
		/// line without media, with the matched name, or off line.
		/// </summary>
		internal bool OpenScanner(bool first)
		{
			App pApp = (App)App.Current;
			if (!scannerOpen)
			{
				Task.Run(async () =>
				{
					bool opened = await OpenScannerGS(first);
					scannerOpen = opened;
				}).Wait();
			
				pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_OPENING);
				if (scannerOpen)
				{
					pApp.SetScannerName(scannerName);
					pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_ON_LINE_NO_MEDIA);
				}
				else
				{
					pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_OFF_LINE);
				}
			}
			return scannerOpen;
		}


		/// <summary>
		/// first == false sends OPEN to the engine before anything else. It then walks the engine's
		/// scanner list and selects the first name that suits the native SC check: without SC,
		/// names containing "Z 24", "Z 36" or "Z XX"; with SC, the four SC Express names listed.
		/// The selected name is stored, written to the engine and used for the width, and false
		/// means no name matched.
		/// </summary>
		public async Task<bool> OpenScannerGS(bool first)
		{
			if (!first)
			{
				//reopen scanner
				await managedTask.SendScannerCommand(ScannerCommandType.OPEN);
			}
			bool ret = false;
			App pApp = (App)App.Current;
			PropertyEnumerationResult<string> listRet = await managedTask.GetPropertyEnumeration<string>("ctxScannerProp_propScanner");
			bool validScanner = false;
			bool isSc = CheckForSC();
			if (listRet.Hardcoded != null)
			{
				if (listRet.Hardcoded.Count > 0)
				{
					for (int i = 0; i < listRet.Hardcoded.Count; i++)
					{
						// Matching uses Contains, so a longer engine name still matches, while
						// SetScannerWidth needs an exact name; a longer name, or "Z XX", gets its
						// 50-inch default.
						if (listRet.Hardcoded[i].Contains("Z 24") || listRet.Hardcoded[i].Contains("Z 36") || listRet.Hardcoded[i].Contains("Z XX"))
						{
							if (!isSc)
							{
								validScanner = true;
							}
						}

						if (isSc)
						{
							if 
							(
							listRet.Hardcoded[i].Contains("SC Express 42 E") || 
							listRet.Hardcoded[i].Contains("SC Express 36 E") || 
							listRet.Hardcoded[i].Contains("SC Express 42 C") || 
							listRet.Hardcoded[i].Contains("SC Express 36 C")
							)
							{
								validScanner = true;
								// Sets the static isSC only for an SC match.
								isSC = true;
							}
						}

						if (validScanner)
						{
							scannerName = listRet.Hardcoded[i].ToString();
							Ctx.Errors.CtxResult res = await managedTask.SetPropertyValue<string>("ctxScannerProp_propScanner", listRet.Hardcoded[i]);
							result = res;
							ret = true;
							SetScannerWidth(scannerName);
							break;
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// True only when the scanner is open and its mode property equals STANDBY; a closed
		/// scanner or a failed read gives false. GetScannerID uses this to decide whether the
		/// engine is asked for the identifier.
		/// </summary>
		public bool GetScannerStatus()
		{
			if (scannerOpen)
			{
				int prs = 0;
				Task.Run(async () =>
				{
					prs = await GetScannerStatusGS();
				}).Wait();
				if (prs == (int)SCANNER_STATUS.STANDBY)
				{
					return true;
				}
				else
				{
					return false;
				}

			}
			return false;
		}

		/// <summary>
		/// Returns 0 when the scanner is closed or the read fails.
		/// </summary>
		public async Task<int> GetScannerStatusGS()
		{
			if (scannerOpen)
			{
				PropertyValueResult<int> res = await managedTask.GetPropertyValue<int>("ctxScannerProp_propScannerMode");
				if (res.Result == CtxResult.OK)
				{
					return res.Value;
				}
				return 0;
			}
			return 0;
		}

		public bool GetScannerButtonPressed()
		{
			bool res = false;
			Task.Run(async () =>
			{
				res = await GetScannerButtonPressedGS();
			}).Wait();
			return res;
		}

		/// <summary>
		/// The button counts as pressed only when the read succeeds and the value is true.
		/// </summary>
		public async Task<bool> GetScannerButtonPressedGS()
		{
			PropertyValueResult<bool> res = await managedTask.GetPropertyValue<bool>("CTScanner_StartButtonPressed");
			return (res.Result == CtxResult.OK) && (res.Value);
		}

		public bool GetScannerMediaStatus()
		{
			bool res = false;
			Task.Run(async () =>
			{
				res = await GetMediaStatusGS();
			}).Wait();
			return res;
		}

		public async Task<bool> GetMediaStatusGS()
		{
			PropertyValueResult<bool> res = await managedTask.GetPropertyValue<bool>("ctxScannerProp_propOriginalStatus");
			return (res.Result == CtxResult.OK) && (res.Value);
		}

		/// <summary>
		/// Both engine values are divided by 600 to give inches: a width value of 14400 gives 24.0
		/// inches and an offset value of 300 gives 0.5 inches. A failed read yields 0 for that
		/// value.
		/// </summary>
		public void GetAutoMediaWidth(out double widthInches, out double offsetInches)
		{
			int ret = 0;
			Task.Run(async () =>
			{
				ret = await GetAutoMediaWidthGS();
			}).Wait();
			widthInches = ((double)ret) / 600d;

			Task.Run(async () =>
			{
				ret = await GetAutoMediaWidthOffsetGS();
			}).Wait();
			offsetInches = ((double)ret) / 600d;

		}

		public async Task<int> GetAutoMediaWidthGS()
		{
			PropertyValueResult<int> res = await managedTask.GetPropertyValue<int>("CTScanner_AutoWidth");
			if (res.Result == CtxResult.OK)
			{
				return res.Value;
			}
			return 0;

		}

		public async Task<int> GetAutoMediaWidthOffsetGS()
		{
			PropertyValueResult<int> res = await managedTask.GetPropertyValue<int>("CTScanner_AutoWidthOffset");
			if (res.Result == CtxResult.OK)
			{
				return res.Value;
			}
			return 0;
		}

		/// <summary>
		/// Maps an exact scanner name to its width in inches for the application; names not listed,
		/// including those with extra text, keep the default of 50.
		/// </summary>
		private void SetScannerWidth(string scannerName)
		{
			App app = (App)App.Current;
			double width = 50;
			switch (scannerName)
			{
				case "Z 24":
					width = 24;
					break;
				case "Z 36":
					width = 36;
					break;
				case "SC Express 42 C":
				case "SC Express 42 M":
				case "SC Express 42 E":
					width = 42;
					break;
				case "SC Express 36 C":
				case "SC Express 36 M":
				case "SC Express 36 E":
				case "SG 36 E":
				case "SG 36 C":
					width = 36;
					break;
				case "SC Express 25 C":
				case "SC Express 25 M":
				case "SC Express 25 E":
					width = 25;
					break;
				case "SC25 C":
				case "SC25 M":
				case "SC25 E":
					width = 25;
					break;
				case "M40b":
				case "M40":
					width = 40;
					break;
				case "SC42 C":
				case "SC42 M":
				case "SC42 E":
					width = 42;
					break;
				case "T36":
					width = 36;
					break;
				default:
					break;
			}
			app.SetScannerWidth(width);
		}



		//FADGI target scan
		internal async Task<bool> ScanICCProfileTarget(COLOUR_CALIBRATION_TYPE scannerCalibrationType, string scannedTifFile)
		{
			// Scans a colour calibration target into scannedTifFile with set values and the
			// matching normalisation file. Timers stop first; chart size and position come from
			// settings in millimetres and are converted to inches, so 254 mm gives 10.0 inches. An
			// unknown calibration type shows a message but carries on with a 10 by 10 inch area
			// and isFadgi false.
			App app = (App)App.Current;
			app.TimersStop();
			bool isFadgi = false;
			double scanWidthInches = 10;
			double scanHeightInches = 10;
			double offsetInches = 0;
			switch (scannerCalibrationType)
			{
				case COLOUR_CALIBRATION_TYPE.IT8_FADGI_PROFILE:
					scanWidthInches = app.appSettings.it8ScanWidthInmm / 25.4;
					scanHeightInches = app.appSettings.it8ScanHeightInmm / 25.4;
					offsetInches = app.appSettings.it8yoffset / 25.4;
					isFadgi = true;
					break;
				case COLOUR_CALIBRATION_TYPE.DL1_SCANNER_PROFILE:
					scanWidthInches = app.appSettings.dl1ScanWidthInmm / 25.4;
					scanHeightInches = app.appSettings.dl1ScanHeightInmm / 25.4;
					offsetInches = app.appSettings.dl1yoffset / 25.4;
					isFadgi = true;
					break;
				case COLOUR_CALIBRATION_TYPE.IT8_2_FADGI_PROFILE:
					scanWidthInches = app.appSettings.it8_2ScanWidthInmm / 25.4;
					scanHeightInches = app.appSettings.it8_2ScanHeightInmm / 25.4;
					offsetInches = app.appSettings.it8_2yoffset / 25.4;
					isFadgi = true;
					break;
				default:
					BaseMessageDialog.ShowDialog("UNKNOWN CALIBARTION TYPE", true, true);
					break;
			}
			TransferOptions tfo = TransferOptions.Default;
			tfo.transferType = TransferType.TRANSFER_FILE;
			tfo.sourceOptions.source = TransferSourceType.SCANNER;
			// Target settings: speed 2, 300 dpi, brightness 5, gamma 1.7, colour. Sizes are first
			// cut to whole 1/1200-inch pixels and divided back for SetScanOptions, so 10.0001
			// inches becomes 12000 pixels and then 10.0 inches.
			int speed = 2;
			int scanWidthPixels = (int)(1200 * scanWidthInches);
			int scanLengthPixels = (int)(1200 * scanHeightInches);
			int offsetPixels = (int)((1200 * offsetInches));
			int brightness = 5;
			double gamma = 1.7;
			int scanDpi = 300;

			bool greyscale = false;

			// The colour file for 300 dpi, which GetNormalisationFile resolves to its 600 variant.
			string normalisationTableFilePath = GetNormalisationFile(isFadgi, scannerCalibrationType,  greyscale, scanDpi);

			// The state records which kind of file was sent, so the next Scan call can tell
			// whether it must send another: DL1 gives Special, other types Standard.
			if (File.Exists(normalisationTableFilePath))
			{
				if (isFadgi)
				{
					if (scannerCalibrationType == COLOUR_CALIBRATION_TYPE.DL1_SCANNER_PROFILE)
					{
						scannerNormalisationStateRGB = NormalisationState.Special;
					}
					else
					{
						scannerNormalisationStateRGB = NormalisationState.Standard;
					}
				}
				else
				{
					scannerNormalisationStateRGB = NormalisationState.Standard;
				}

			}
			else
			{
				// Without the file the scan does not start; the message is shown on the UI thread
				// and false is returned.
				app.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
				{
					BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ScannerRequiresCalibrationString, true, true);
				}));
				return false;
			}


			Task.Run(async () =>
			{
				await managedTask.SetPropertyValue<string>("CTScanner_nomalisationFile", normalisationTableFilePath);
			}).Wait();
			// Waits one second after sending the file before the scan options are set.
			Thread.Sleep(1000);
			SetScanOptions(ref tfo.sourceOptions.scannerOptions, speed, scanDpi, scanWidthPixels / 1200.0, 0, scanLengthPixels / 1200.0, offsetPixels / 1200.0, ColourMode.Colour, false, brightness, gamma);
			tfo.targetOptions.file1.fileFormat = FileFormatType.TIFF;
			tfo.targetOptions.twoFiles = false;
			tfo.targetOptions.file1.baseOptions.outputPath = scannedTifFile;

			// ProfileScanComplete returns true, so this method returns true once the transfer
			// ends, even after a failed transfer; TransferAsync has already shown that failure.
			return await TransferAsync(tfo).ContinueWith(task => ProfileScanComplete(task.Result));
		}


		bool ProfileScanComplete(bool result)
		{
			App app = (App)App.Current;
			app.InvokeProfileScanComplete();
			return true;
		}

		/// <summary>
		/// Checks twelve combinations of GetNormalisationFile arguments; with its mapping they come
		/// to eight distinct files, manId 0 to 3 each at 600 and 1200 dpi, because 300 resolves to
		/// 600 and 700 to 1200. Returns false at the first file that does not exist.
		/// </summary>
		internal bool CheckForRequiredFadgiFiles()
		{
			if (!File.Exists(GetNormalisationFile(true, COLOUR_CALIBRATION_TYPE.DL1_SCANNER_PROFILE, true, 300)))
			{
				return false;
			}
            if (!File.Exists(GetNormalisationFile(true, COLOUR_CALIBRATION_TYPE.IT8_FADGI_PROFILE, true,300)))
			{
				return false;
			}
			if (!File.Exists(GetNormalisationFile(true, COLOUR_CALIBRATION_TYPE.DL1_SCANNER_PROFILE, true, 700)))
			{
				return false;
			}
			if (!File.Exists(GetNormalisationFile(true, COLOUR_CALIBRATION_TYPE.IT8_FADGI_PROFILE, true, 700)))
			{
				return false;
			}

			

			if (!File.Exists(GetNormalisationFile(false, COLOUR_CALIBRATION_TYPE.IT8_FADGI_PROFILE, true, 300)))
			{
				return false;
			}
			if (!File.Exists(GetNormalisationFile(false, COLOUR_CALIBRATION_TYPE.IT8_FADGI_PROFILE, true, 700)))
			{
				return false;
			}

			if (!File.Exists(GetNormalisationFile(false, COLOUR_CALIBRATION_TYPE.IT8_FADGI_PROFILE, false, 300)))
			{
				return false;
			}
			if (!File.Exists(GetNormalisationFile(false, COLOUR_CALIBRATION_TYPE.IT8_FADGI_PROFILE, false, 700)))
			{
				return false;
			}

			if (!File.Exists(GetNormalisationFile(true, COLOUR_CALIBRATION_TYPE.DL1_SCANNER_PROFILE, false, 300)))
			{
				return false;
			}
			if (!File.Exists(GetNormalisationFile(true, COLOUR_CALIBRATION_TYPE.IT8_FADGI_PROFILE, false, 300)))
			{
				return false;
			}
			if (!File.Exists(GetNormalisationFile(true, COLOUR_CALIBRATION_TYPE.DL1_SCANNER_PROFILE, false, 700)))
			{
				return false;
			}
			if (!File.Exists(GetNormalisationFile(true, COLOUR_CALIBRATION_TYPE.IT8_FADGI_PROFILE, false, 700)))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// When the scanner is not in standby the stored lastUsedScanner is returned; otherwise the
		/// engine's identifier is read, stored as lastUsedScanner and returned as text.
		/// </summary>
		string GetScannerID()
		{
			string scannerID = String.Empty;
			App app = ((App)Application.Current);
			if(!GetScannerStatus())
            {
				scannerID = app.appSettings.lastUsedScanner;
            }
			else
			{
				Task.Run(async () =>
					{
						PropertyValueResult<int> res = await managedTask.GetPropertyValue<int>("CTScanner_scannerID");
						scannerID = res.Value.ToString();
						app.appSettings.lastUsedScanner = scannerID;
					}).Wait();
			}

			return scannerID;
		}

		/// <summary>
		/// Builds &lt;normalisation
		/// folder&gt;/&lt;scannerID&gt;/&lt;scannerID&gt;-&lt;manId&gt;-&lt;dpiRes&gt;.norm. The
		/// identifier comes from settings, or from GetScannerID when none is stored; dpi above 600
		/// picks the 1200 file and anything else the 600 file. For example identifier 5001, FADGI,
		/// DL1_SCANNER_PROFILE, colour and 300 dpi give 5001-2-600.norm in folder 5001.
		/// </summary>
		string GetNormalisationFile(bool isFadgi, COLOUR_CALIBRATION_TYPE lastCaltype, bool isGreyscale, int dpi)
		{
			App app = (App)Application.Current;
			string norFileRetString = String.Empty;
			string scannerID = String.Empty;

			if (app.appSettings.lastUsedScanner == String.Empty)
			{
				scannerID = GetScannerID();
			}
			else
			{
				scannerID = app.appSettings.lastUsedScanner;
			}

			int dpiRes = 600;
			if (dpi > 600)
			{
				dpiRes = 1200;
			}


			// Later blocks override earlier ones, giving 0 for colour (non-FADGI, or FADGI with a
			// non-DL1 type), 1 for greyscale (non-FADGI, or FADGI with a non-DL1 type), 2 for
			// FADGI colour with DL1 and 3 for FADGI greyscale with DL1.
			int manId = 0;

			// RGB NFS
			if (!isFadgi && !isGreyscale)
			{
				manId = 0;
			}
			//RGB FS normal
			if (!isFadgi)
			{
				if (isGreyscale)
				{
					manId = 1;
				}
			}
			//RGB FADGI
			if (isFadgi && !isGreyscale)
			{
				if (lastCaltype == COLOUR_CALIBRATION_TYPE.DL1_SCANNER_PROFILE)
				{
					manId = 2;
				}
				else
				{
					manId = 0;
				}
			}
			//Greyscale FADGI
			if (isFadgi)
			{
				if (isGreyscale)
				{
					if (lastCaltype == COLOUR_CALIBRATION_TYPE.DL1_SCANNER_PROFILE)
					{
						manId = 3;
					}
					else
					{
						manId = 1;
					}
				}
			}

			string normFileName = scannerID + "-" + manId.ToString() + "-" + dpiRes.ToString() + ".norm";

			norFileRetString = Path.Combine(app.GetFadgiNormalisationFolder(), scannerID, normFileName);
			return norFileRetString;
		}



		/// <summary>
		/// Kept separately for colour and for greyscale or black-and-white, as each uses its own
		/// file; both start Unknown, so the first scan of each kind sends one.
		/// </summary>
		NormalisationState scannerNormalisationStateRGB = NormalisationState.Unknown;
		NormalisationState scannerNormalisationStateGrey = NormalisationState.Unknown;

		/// <summary>
		/// async void, so callers cannot await it and it returns at the first await that has not
		/// finished. It sets the normalisation file when needed, builds the scan transfer from the
		/// preset, then shows a preview, runs the detect, deskew, print and crop path, or runs a
		/// plain scan that ends in ScanComplete.
		/// </summary>
		public async void Scan(bool preview, bool copyPostPrint)
		{
			App pApp = (App)App.Current;
			Preset preset = pApp.GetCurrentPreset();
		
			bool needNormalisationSet = false;
			string normalisationTableFilePath = string.Empty;
			// A file is needed when the state is Unknown or the wanted kind differs from the last
			// one sent: a FADGI preset with DL1 wants Special, every other case Standard. For
			// example, after a DL1 FADGI scan left RGB at Special, a normal colour scan wants
			// Standard, so a new file is sent; black-and-white presets use the greyscale state.
			if (pApp.allowFADGI)
			{
				if (preset.colourMode == ColourMode.Colour)
				{
					if (scannerNormalisationStateRGB == NormalisationState.Unknown)
					{
						needNormalisationSet = true;
					}
					else
					{
						if (preset.type == PresetType.FADGI_PRESET)
						{
							if (pApp.appSettings.lastUsedCalibrationType == COLOUR_CALIBRATION_TYPE.DL1_SCANNER_PROFILE)
							{
								if (scannerNormalisationStateRGB == NormalisationState.Standard)
								{
									needNormalisationSet = true;
								}
							}
							else
							{
								if (scannerNormalisationStateRGB == NormalisationState.Special)
								{
									needNormalisationSet = true;
								}
							}
						}
						else
						{
							if (scannerNormalisationStateRGB == NormalisationState.Special)
							{
								needNormalisationSet = true;
							}
						}
					}
				}
				else
				{
					if (scannerNormalisationStateGrey == NormalisationState.Unknown)
					{
						needNormalisationSet = true;
					}
					else
					{
						if (preset.type == PresetType.FADGI_PRESET)
						{
							if (pApp.appSettings.lastUsedCalibrationType == COLOUR_CALIBRATION_TYPE.DL1_SCANNER_PROFILE)
							{
								if (scannerNormalisationStateGrey == NormalisationState.Standard)
								{
									needNormalisationSet = true;
								}
							}
							else
							{
								if (scannerNormalisationStateGrey == NormalisationState.Special)
								{
									needNormalisationSet = true;
								}
							}
						}
						else
						{
							if (scannerNormalisationStateGrey == NormalisationState.Special)
							{
								needNormalisationSet = true;
							}
						}
					}
				}

				if (needNormalisationSet)
				{
					bool isFadgi = false;
					bool greyscale = false;
					if (preset.type == PresetType.FADGI_PRESET)
					{
						isFadgi = true;
					}
					if (preset.colourMode != ColourMode.Colour)
					{
						greyscale = true;
					}
					// The state changes only when the file exists, but the path is sent to the
					// engine either way; a path with no file leaves the state as it was, so the
					// same check repeats on the next scan.
					normalisationTableFilePath = GetNormalisationFile(isFadgi, pApp.appSettings.lastUsedCalibrationType, greyscale, GetScanDpi(preset));
					if (File.Exists(normalisationTableFilePath))
					{
						if (greyscale)
						{
							if (isFadgi)
							{
								if (pApp.appSettings.lastUsedCalibrationType == COLOUR_CALIBRATION_TYPE.DL1_SCANNER_PROFILE)
								{
									scannerNormalisationStateGrey = NormalisationState.Special;
								}
								else
								{
									scannerNormalisationStateGrey = NormalisationState.Standard;
								}
							}
							else
							{
								scannerNormalisationStateGrey = NormalisationState.Standard;
							}
						}
						else
						{
							if (isFadgi)
							{
								if (pApp.appSettings.lastUsedCalibrationType == COLOUR_CALIBRATION_TYPE.DL1_SCANNER_PROFILE)
								{
									scannerNormalisationStateRGB = NormalisationState.Special;
								}
								else
								{
									scannerNormalisationStateRGB = NormalisationState.Standard;
								}
							}
							else
							{
								scannerNormalisationStateRGB = NormalisationState.Standard;
							}
						}
					}
					Task.Run(async () =>
					{
						await managedTask.SetPropertyValue<string>("CTScanner_nomalisationFile", normalisationTableFilePath);
					}).Wait();

				}
			}

			TransferOptions tfo = TransferOptions.Default;
			tfo.transferType = TransferType.TRANSFER_FILE;
			tfo.sourceOptions.source = TransferSourceType.SCANNER;

			var useGsAutoSize = AddGSAutoSize(preset, ref tfo.filterOptions);

			// A copy preview goes to memory unless auto-size is on, which takes the file target;
			// everything else goes to a file.
			if (preset.type == PresetType.COPY_PRESET & preview)
			{
				tfo.targetOptions.target = TransferTargetType.MEMORY;
				if (pApp.IsGSAutoSizeActive())
				{
					tfo.targetOptions.target = TransferTargetType.FILE;
				}
			}
			else
			{
				tfo.targetOptions.target = TransferTargetType.FILE;
			}

			int widthPixels;
			int heightPixels;
			int xOffset;
			// The size is requested at 1200 dpi and converted to inches by dividing by 1200 for
			// SetScanOptions; the scanner's own dpi is set separately.
			GetScanSizeatDpi(1200, out widthPixels, out heightPixels, out xOffset);



			int scanDpi = GetScanDpi(preset);
			// previewDpi follows the scan dpi, so later preview scaling and the auto-size
			// rectangle use the image's resolution.
			previewDpi = scanDpi;

			int scanSpeed = pApp.GetScanSpeed();
			// For colour copy-and-archive, scan and long-scan presets at 300 dpi or less, speed 1
			// is raised to 2; this adjusted speed also selects the input ICC profile below.
			if(scanDpi  <= 300)
            {
				if (preset.type == PresetType.COPY_AND_ARCHIVE_PRESET || preset.type == PresetType.SCAN_PRESET || preset.type == PresetType.LONG_SCAN_PRESET)
				{
					if (preset.colourMode == ColourMode.Colour)
					{
						if (scanSpeed == 1)
						{
							scanSpeed = 2;
						}
					}
				}
			}


			InternalFileType fileType = preset.scanFileType;
			double maxAvailableLengthInches = GetMaxScanLengthInches(scanDpi, fileType, preset);

			// heightPixels / 1200 is integer division into whole inches. A zero height (auto size)
			// or a page over the limit caps the length in scan-dpi pixels: a 300 dpi PDF allows
			// 200 inches, so maxLength becomes 60000.
			if (heightPixels / 1200 > maxAvailableLengthInches || heightPixels == 0)
			{
				tfo.sourceOptions.superScannerOptions.maxLength = (int)(maxAvailableLengthInches * scanDpi);
			}

			// With colour management active, the input profile comes from dpi and speed and the
			// output profile from the preset only for FADGI presets; the absolute intent is used
			// only when the preset asks for it, otherwise media relative.
			if (pApp.GetColourManagementActive(fileType))
			{
				string scanInputProfilepath;
				string scananOutputProfilepath;
				pApp.GetInputProfile(scanDpi, scanSpeed, out scanInputProfilepath);
				if (preset.type == PresetType.FADGI_PRESET)
				{
					pApp.GetOutputProfile(out scananOutputProfilepath, preset);
				}
				else
				{
					pApp.GetOutputProfile(out scananOutputProfilepath, null);
				}

				tfo.filterOptions.iccOptions.sourcePath = scanInputProfilepath;
				tfo.filterOptions.iccOptions.targetPath = scananOutputProfilepath;

				if (preset.embedOutputProfile)
				{
					tfo.targetOptions.file1.baseOptions.iccPath = scananOutputProfilepath;
				}
				if (preset.renderingIntent == RENDERING_INTENT.ABSOLUTE)
				{
					tfo.filterOptions.iccOptions.intent = IccRenderingIntentType.ABSOLUTE_COLORIMETRIC;
				}
				else
				{
					tfo.filterOptions.iccOptions.intent = IccRenderingIntentType.MEDIA_RELATIVE_COLORIMETRIC;
				}
			}

			bool isMultipage = false;
			if (preset.type == PresetType.LONG_SCAN_PRESET)
			{
				isMultipage = true;
			}
			SetScanOptions(ref tfo.sourceOptions.scannerOptions, scanSpeed, scanDpi, widthPixels / 1200.0, xOffset / 1200.0, heightPixels / 1200.0, 0, preset.colourMode, isMultipage, preset.scanBrightness, preset.scanGamma);
			// Filters are set after the scan options; AddGSAutoSize above already wrote the size
			// detector version into the same filterOptions, and SetFilterOptionsFromPreset does
			// not change it.
			SetFilterOptionsFromPreset(preset, ref tfo.filterOptions);
			if (preset.colourMode == ColourMode.Colour)
			{
				if (preset.fineDetail)
				{
					tfo.sourceOptions.superScannerOptions.cfc = preset.fineDetailLevel;
				}
			}


			// may be different options for PDF ,MPDF etc
			tfo.targetOptions.file1.fileFormat = pApp.GetGSFileType(fileType);
			tfo.targetOptions.twoFiles = false;
			tfo.targetOptions.file1.baseOptions.outputPath = pApp.GetScanLastFileName();

			// Compression follows the preset's quality level, the colour mode and the file type.
			SetGSFileCompression(ref tfo, preset.colourMode, fileType);

			try
			{
				// A folder that cannot be confirmed stops the scan with a message, while an
				// exception from creating it is ignored and the scan continues.
				if (!Directory.CreateDirectory(Path.GetDirectoryName(tfo.targetOptions.file1.baseOptions.outputPath)).Exists)
				{
					BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ErrorFailedtoCreatFolderString, false, true);
					return;
				}
			}
			catch
			{
			}

			pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCANNING);

			// With preview on, the scan goes to the preview and InitPreview runs when the transfer
			// ends; no file is sent from here.
			if (pApp.appSettings.previewOn)
			{
				Switcher.SwichToPreview(managedTask, true);
				await TransferAsync(tfo).ContinueWith(task => InitPreview(task.Result));

			}
			else
			{
				// This path scans first and then works on the result in the engine: it measures
				// the image through a viewer window, optionally detects skew and page edges,
				// prints from memory for copies, and writes a cropped file for archive and scan
				// presets. The file is then sent directly rather than through ScanComplete.
				if (preset.type == PresetType.COPY_AND_ARCHIVE_PRESET || copyPostPrint || useGsAutoSize || pApp.appSettings.useAutoDeskew)
				{
					bool scanOk = await TransferAsync(tfo);
					ww = new WaitWithViewerWindow();
					ww.Show();
					await ww.Viewer.Attach(managedTask);
					int printWidth=0;
					int printHeigth=0;
					int printOffsetX = 0;
					int printOffsetY = 0;
					RectangleF printRect = new RectangleF(0, 0, 0, 0);
					// The full image size read from memory bounds the detected rectangle and the
					// rotations below.
					RectangleF fullImageRect = new RectangleF(PointF.Empty, ww.Viewer.GetImageSizeFromMemory());
				    double deskewDegrees = 0.0;


					// Alignment is detected on the image in memory, and the angle stays 0 if
					// detection fails.
					if (pApp.appSettings.useAutoDeskew)
					{
						TransferOptions tfo2 = TransferOptions.Default;
						tfo2.sourceOptions.source = TransferSourceType.MEMORY;
						tfo2.targetOptions.target = TransferTargetType.MEMORY;
						var directDegreesFetcher = managedTask.DetectAlignment(tfo2);
						directDegreesFetcher.Wait();
						if (directDegreesFetcher.Result.Item1 == CtxResult.OK)
						{
							deskewDegrees = directDegreesFetcher.Result.Item2;
						}
					}



					if (useGsAutoSize)
					{
						int top = 0;
						int bottom = top;
						int right;
						int left = top;
						right = top; 
						int pageWidth = top;
						
						var fetcher = managedTask.DetectSize();
						fetcher.Wait();
						if (fetcher.Result.Item1 == CtxResult.OK)
						{
							top = fetcher.Result.Item2.top;
							left = fetcher.Result.Item2.left;
							right = fetcher.Result.Item2.right;
							bottom = fetcher.Result.Item2.bottom;
							pageWidth = fetcher.Result.Item2.dpiX;
							if ((pageWidth != 0) && (right != 0))
							{

								// Edges come at the detector's dpiX and are rescaled to previewDpi
								// in integer arithmetic before becoming float: left 1200 at dpiX
								// 600 with previewDpi 200 gives 400. The rectangle is then trimmed
								// so it ends inside the full image.
								float printLeft = left * previewDpi / pageWidth;
								float printTop = top * previewDpi / pageWidth;
								float printWidthN = (right - left) * previewDpi / pageWidth;
								float printHeightN = (bottom - top) * previewDpi / pageWidth;

								if ((printTop+printHeightN)>fullImageRect.Height)
								{
									printHeightN = (fullImageRect.Height)- printTop;
                                }
								if ((printLeft + printWidthN) > fullImageRect.Width)
								{
									printWidthN = (fullImageRect.Width) - printLeft;
								}
								printOffsetX = (int)printLeft;
								printOffsetY = (int)printTop;
								printWidth = (int)printWidthN;
								printHeigth = (int)printHeightN;
								printRect = new RectangleF(printLeft, printTop, printWidthN, printHeightN);

							}
						}

					}
					else
					{

						// Without auto-size the whole image in memory is the area used.
						printWidth = (int)ww.Viewer.GetImageSizeFromMemory().Width;
						printHeigth = (int)ww.Viewer.GetImageSizeFromMemory().Height;
						printRect = new RectangleF(0, 0, printWidth, printHeigth);
					}

					if (copyPostPrint || preset.type == PresetType.COPY_AND_ARCHIVE_PRESET)
					{
						await PrintMemory(scanOk, printOffsetX, printWidth, printHeigth, printOffsetY, fullImageRect, deskewDegrees);
					}
					// The file transfer reuses tfo but reads from memory: the rectangle is widened
					// for the deskew angle, mapped into the rotated image's coordinates and used
					// as both source area and fit size. Detection is disabled so the cropped area
					// is not detected again.
					if (preset.type == PresetType.COPY_AND_ARCHIVE_PRESET || preset.type == PresetType.SCAN_PRESET || preset.type == PresetType.LONG_SCAN_PRESET)
					{
						tfo.sourceOptions.memoryOptions.RotateInDegrees = deskewDegrees;
						printRect = DeskewHelper.FindAutoDeskewRect(printRect, -deskewDegrees);
						Size boundSizeRect = new Size();
						boundSizeRect.Width = (int)fullImageRect.Width;
						boundSizeRect.Height = (int)fullImageRect.Height;
						printRect = RotationHelper.RectToRotatedCoordinates(printRect, deskewDegrees, 0, false, false, boundSizeRect);
						tfo.sourceOptions.source = TransferSourceType.MEMORY;
						tfo.sourceOptions.memoryOptions.Area = printRect;
						tfo.transferType = TransferType.TRANSFER_FILE;
						tfo.filterOptions.fitOptions.length = (int)printRect.Height;
						tfo.filterOptions.fitOptions.width = (int)printRect.Width;
						tfo.filterOptions.disableDetections = true;
						tfo.filterOptions.sizeDetectOptions.version = SizeDetectVersion.DISABLED;

						await TransferAsync(tfo);
					}
					// The window closes before sending, and settings are saved after the status
					// changes.
					ww.Close();
					SendFile();
					pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE);
					pApp.SaveAllUsersSettings();
				}
				else
				{

					pApp.SaveAllUsersSettings();
					// Settings are saved before the scan starts here, and ScanComplete handles
					// sending after the transfer.
					await TransferAsync(tfo).ContinueWith(task => ScanComplete(task.Result));
				}
			}
		}

		/// <summary>
		/// Prints the scan held in memory: rotation and scale come from GetPrintRotationScale for
		/// the cropped size and replace the preset scale computed first, and the printer is
		/// prepared for the preset's copy count. The source area is the cropped rectangle, turned
		/// into the printed orientation when rotation is needed, and the memory rotation adds the
		/// deskew angle to the print rotation.
		/// </summary>
		private async Task PrintMemory(bool success, int xOffset, int imageWidth, int imageHeight, int yOffset, RectangleF fullImageRect, double deskewDegrees)
		{
			App app = (App)Application.Current;
			Preset preset = app.GetCurrentPreset();
			CtxResult res = CtxResult.OK;
			double printScale = preset.printScale * 100.0;
			int printRotation = 0;
			app.GetPrintRotationScale(preset, out printRotation, out printScale, new Size(imageWidth, imageHeight));
			PrinterInfo info = app.GetCurrentPrinterInfo();
			TransferOptions tfo = TransferOptions.Default;
			app.InitPrinterForPrint(info, preset, preset.noOfCopies);
			tfo.filterOptions.scaleOptions.factorX = printScale;
			tfo.filterOptions.scaleOptions.factorY = printScale;
			
			LogFiles logFiles = new LogFiles();
			logFiles.Init();
			logFiles.AddPrintOut(preset, preset.noOfCopies, printScale * 100.0);

			RectangleF fileOutRect = new RectangleF();
			fileOutRect.X = (float)xOffset;
			fileOutRect.Y = (float)yOffset;
			fileOutRect.Height = imageHeight;
			fileOutRect.Width  = imageWidth;

			if (printRotation != 0)
			{
				Size boundSize = new Size();
				boundSize.Width = (int)fullImageRect.Width;
				boundSize.Height = (int)fullImageRect.Height;
				fileOutRect = RotationHelper.RectToRotatedCoordinates(fileOutRect, printRotation, 0, false, false, boundSize);
			}

			tfo.sourceOptions.memoryOptions.Area = fileOutRect;
			tfo.sourceOptions.memoryOptions.RotateInDegrees = printRotation + deskewDegrees;
			tfo.transferType = TransferType.TRANSFER_FILE;
			tfo.sourceOptions.source = TransferSourceType.MEMORY;
			tfo.targetOptions.target = TransferTargetType.PRINTER;
			int speed = app.GetScanSpeed();
			Preset currentPreset = app.GetCurrentPreset();
			int scanRes = GetScanDpi(currentPreset);
			string scanInputProfilepath;
			string printerOutputProfilepath;
			app.GetInputProfile(scanRes, speed, out scanInputProfilepath);
			app.GetOutputProfile(out printerOutputProfilepath, null);
			tfo.filterOptions.iccOptions.sourcePath = scanInputProfilepath;
			tfo.filterOptions.iccOptions.targetPath = printerOutputProfilepath;
			if (currentPreset.renderingIntent == RENDERING_INTENT.ABSOLUTE)
			{
				tfo.filterOptions.iccOptions.intent = IccRenderingIntentType.ABSOLUTE_COLORIMETRIC;
			}
			else
			{
				tfo.filterOptions.iccOptions.intent = IccRenderingIntentType.MEDIA_RELATIVE_COLORIMETRIC;
			}
			tfo.filterOptions.iccOptions.outputIntent = IccRenderingIntentType.MEDIA_RELATIVE_COLORIMETRIC;
			SetFilterOptionsFromPreset(preset, ref tfo.filterOptions);
			int margin = 200;

			// With auto-crop each margin is the crop size in millimetres at the scan dpi: 300 dpi
			// and 3 mm give 300 * 3 / 25.4 = 35.4, stored as 35 on every side.
			if (preset.autoCrop)
			{
				margin = GetScanDpi(preset);
				tfo.filterOptions.printerMarginOptions.top = (int)((margin * ((App)Application.Current).appSettings.autoCropSizemm) / 25.4);
				tfo.filterOptions.printerMarginOptions.bottom = (int)((margin * ((App)Application.Current).appSettings.autoCropSizemm) / 25.4);
				tfo.filterOptions.printerMarginOptions.left = (int)((margin * ((App)Application.Current).appSettings.autoCropSizemm) / 25.4);
				tfo.filterOptions.printerMarginOptions.right = (int)((margin * ((App)Application.Current).appSettings.autoCropSizemm) / 25.4);
			}
			await TransferAsync(tfo);
		}






		/// <summary>
		/// Called after a preview transfer whether or not it succeeded; the preview is refreshed at
		/// previewDpi.
		/// </summary>
		void InitPreview(bool success)
		{
			((App)Application.Current).UpdatePreview(previewDpi);
		}

		/// <summary>
		/// Fills the scanner part of a transfer. Speed is stored as 100 divided by the setting, so
		/// 1 gives 100, 2 gives 50 and 4 gives 25; sizes and offsets are in 1/1200 inch, so 24
		/// inches becomes 28800. Black-and-white is scanned as 8-bit grey and made 1-bit by the
		/// filters.
		/// </summary>
		public void SetScanOptions(ref ScannerOptions scannerOptions, int scanSpeed, int scanDpi, double scanWidthInches, double xOffsetInches, double scanLengthInches, double yOffsetInches, ColourMode cmode, bool longmode, int brightness = 5, double gamma = 1.7)
		{
			App pApp = (App)App.Current;
			double scannerSpeedmmPs = (double)scanSpeed;

			scannerOptions.speed = (int)((1.0 / scannerSpeedmmPs) * 100);

			scannerOptions.originalPosition = pApp.GetPostScanMediaHandling();
			switch (cmode)
			{
				case ColourMode.Colour:
					scannerOptions.colorDepth = ColorDepthType.CM_COLOR_24_BIT;
					break;
				case ColourMode.Greyscale:
				case ColourMode.BlackAndWhite:
					scannerOptions.colorDepth = ColorDepthType.CM_GRAY_8_BIT;
					break;
			}
			scannerOptions.Dpi = scanDpi;
			scannerOptions.xDpi = scanDpi;
			scannerOptions.yDpi = scanDpi;
			scannerOptions.width = (int)(scanWidthInches * 1200);
			scannerOptions.length = (int)(scanLengthInches * 1200);
			scannerOptions.xOffset = (int)(xOffsetInches * 1200);
			scannerOptions.yOffset = (int)(yOffsetInches * 1200);

			// Long-scan mode, gamma and brightness are engine properties written at once rather
			// than part of the options, so they stay in effect for later transfers until the next
			// call.
			Task.Run(async () =>
			{
				await managedTask.SetPropertyValue<bool>("CTScanner_LongScanMode", longmode);
				await managedTask.SetPropertyValue<double>("CTScanner_Gamma", gamma);
				await managedTask.SetPropertyValue<int>("CTScanner_Brightness", brightness);
			}).Wait();

		}

		/// <summary>
		/// Closes the native printer list and disposes the engine.
		/// </summary>
		internal void OnClosing()
		{
			MfpPrinter_ClosePrinterList();
			if (managedTask != null)
			{
				managedTask.Dispose();
			}

		}

		//Wait with viewer window for preview.
		public WaitWithViewerWindow ww;


		/// <summary>
		/// FADGI presets always get 300 dpi. Other presets take the dpi for their quality and
		/// colour mode from settings, the long-scan qualities are set at 200 and 300, and any other
		/// quality keeps 200. A result of 1200 or more on one of the listed large paper sizes is
		/// lowered to 800.
		/// </summary>
		public static int GetScanDpi(Preset preset)
		{
			App app = (App)Application.Current;
			int dpi = 200;
			//set correct parameters for transfer
			if (preset.type == PresetType.FADGI_PRESET)
			{
				//force it8s to be 300dpi
				dpi = 300;
			}
			else
			{
				//set correct dpi from quality settings
				switch (preset.defaultQuality)
				{
					case QUALITY_SETTING.QUALITY_HIGH:
						switch (preset.colourMode)
						{
							case ColourMode.Colour:
								dpi = app.appSettings.scanQualitySettingHigh.dpi;
								break;
							case ColourMode.Greyscale:
								dpi = app.appSettings.scanQualitySettingHigh.greydpi;
								break;
							case ColourMode.BlackAndWhite:
								dpi = app.appSettings.scanQualitySettingHigh.monodpi;
								break;
						}
						break;
					case QUALITY_SETTING.QUALITY_LOW:
						switch (preset.colourMode)
						{
							case ColourMode.Colour:
								dpi = app.appSettings.scanQualitySettingLow.dpi;
								break;
							case ColourMode.Greyscale:
								dpi = app.appSettings.scanQualitySettingLow.greydpi;
								break;
							case ColourMode.BlackAndWhite:
								dpi = app.appSettings.scanQualitySettingLow.monodpi;
								break;
						}
						break;
					case QUALITY_SETTING.QUALITY_STANDARD:
						switch (preset.colourMode)
						{
							case ColourMode.Colour:
								dpi = app.appSettings.scanQualitySettingStandard.dpi;
								break;
							case ColourMode.Greyscale:
								dpi = app.appSettings.scanQualitySettingStandard.greydpi;
								break;
							case ColourMode.BlackAndWhite:
								dpi = app.appSettings.scanQualitySettingStandard.monodpi;
								break;
						}
						break;

					case QUALITY_SETTING.QUALITY_LONG_SCAN:
						dpi = 200;
						break;
					case QUALITY_SETTING.QUALITY_LONG_SCAN_300DPI:
						dpi = 300;
						break;
				}
				if (dpi >= 1200)
				{
					//its an architech size so shouldn't really be over 800dpi
					if (preset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_A0 || preset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_A0L || preset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_ANSI_E || preset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_ANSI_EL
						|| preset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_ANSI_Eplus || preset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_ANSI_EplusL || preset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_ARCH_E || preset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_ARCH_EL || preset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_ARCH_E1 || preset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_ARCH_E1L)
					{
						dpi = 800;
					}
				}
			}
			return dpi;
		}

		/// <summary>
		/// Long-scan JPG presets may scan 50000 mm, about 1968.5 inches. Otherwise the limit falls
		/// with dpi in two tables, one for PDF-like and JPG types and a higher one for TIFF types:
		/// 400 dpi gives 162 inches for PDF and 200 for TIFF. Above 1200 dpi, and for other types,
		/// the limit is 10 inches.
		/// </summary>
		public double GetMaxScanLengthInches(int dpi, InternalFileType ft, Preset preset = null)
		{
			if (preset != null)
			{
				if (preset.type == PresetType.LONG_SCAN_PRESET)
				{
					if (preset.scanFileType == InternalFileType.JPG)
					{
						return 50000.0 / 25.4;
					}
				}
			}

			double maxLengthInches = 10.0;
			switch (ft)
			{
				case InternalFileType.PDF:
				case InternalFileType.JPG:
				case InternalFileType.MPDF:
				case InternalFileType.PDFA:
				case InternalFileType.DWF:
				case InternalFileType.PDFEnc:
				case InternalFileType.MPDFEnc:
					if (dpi <= 200)
					{
						return 315;
					}
					else if (dpi <= 300)
					{
						return 200;
					}
					else if (dpi <= 400)
					{
						return 162;
					}
					else if (dpi <= 600)
					{
						return 96;
					}
					else if (dpi <= 800)
					{
						return 60;
					}
					else if (dpi <= 1000)
					{
						return 36;
					}
					else if (dpi <= 1200)
					{
						return 24;
					}
					break;
				case InternalFileType.TIFF:
				case InternalFileType.RAW_TIF:
				case InternalFileType.MTIFF:
					if (dpi <= 200)
					{
						return 600;
					}
					else if (dpi <= 300)
					{
						return 395;
					}
					else if (dpi <= 400)
					{
						return 200;
					}
					else if (dpi <= 600)
					{
						return 96;
					}
					else if (dpi <= 800)
					{
						return 60;
					}
					else if (dpi <= 1000)
					{
						return 36;
					}
					else if (dpi <= 1200)
					{
						return 24;
					}
					break;
			}
			return maxLengthInches;
		}

		/// <summary>
		/// With auto-size the scan uses the full scanner width (24 inches at 1200 dpi is 28800) and
		/// height 0, and reports found. The auto-size paper modes take width and offset from the
		/// application's auto-size result, and the to-paper-width mode snaps the width to the
		/// nearest enabled paper width within the tolerance, leaving the offset as measured. Other
		/// paper sizes give width and height, with offset 0.
		/// </summary>
		private bool GetScanSizeatDpi(int dpi, out int widthPixels, out int heightPixels, out int offsetX)
		{
			widthPixels = 0;
			offsetX = 0;
			heightPixels = 0;
			bool found = false;
			App pApp = (App)App.Current;
			PAPER_SIZE_REF scanSize = pApp.GetCurrentPreset().paperSize;
			if (pApp.IsGSAutoSizeActive())
			{
				widthPixels = (int)(dpi * pApp.scannerWidth);
				heightPixels = 0;
				return true;
			}
			if (scanSize == PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE || scanSize == PAPER_SIZE_REF.PAPER_SIZE_AUTO_TO_PAPER_WIDTH)
			{
				found = pApp.GetAutoSizeResult(dpi, out widthPixels, out offsetX);
				heightPixels = 0;
				if (scanSize == PAPER_SIZE_REF.PAPER_SIZE_AUTO_TO_PAPER_WIDTH)
				{

					PaperSizesList list = new PaperSizesList();
					System.Tuple<bool, int, double> ret = list.GetNearestPaperWidth((double)widthPixels / (double)dpi, pApp.appSettings.autoToPaperSizeToleranceInches, pApp.appSettings.papersizesISOActive, pApp.appSettings.papersizesANSIActive, pApp.appSettings.papersizesARCHActive, pApp.appSettings.papersizesJISBActive);
					if (ret.Item1)
					{
						PaperSizesList.PaperSizes pap = list.getPaperSizes(ret.Item2);
						if (pap != null)
						{
							widthPixels = (int)(pap.getWidthInInches() * dpi);
						}
					}
				}
			}
			else
			{
				found = pApp.GetCurrentFixedPaperSizePixels(dpi, out widthPixels, out heightPixels);
			}
			return found;

		}

		/// <summary>
		/// Scans straight to the printer with the preset's filters, scale, ICC profiles and
		/// margins. The transfer is started but not awaited, so this returns true at once; its end
		/// is handled by InitPreview or ScanComplete. With preview requested but preview switched
		/// off, no transfer starts.
		/// </summary>
		public bool ScanToPrint(Preset preset, bool preview)
		{
			App pApp = (App)App.Current;
			TransferOptions tfo = TransferOptions.Default;
			tfo.transferType = TransferType.TRANSFER_FILE;
			tfo.sourceOptions.source = TransferSourceType.SCANNER;
			tfo.targetOptions.target = TransferTargetType.PRINTER;
			
			SetFilterOptionsFromPreset(preset, ref tfo.filterOptions);
			// The scale factor is the preset value divided by 100.
			tfo.filterOptions.scaleOptions.factorX = ((double)preset.printScale) / 100.0;
			tfo.filterOptions.scaleOptions.factorY = ((double)preset.printScale) / 100.0;
			if (preset.colourMode == ColourMode.Colour)
			{
				if (preset.fineDetail)
				{
					tfo.sourceOptions.superScannerOptions.cfc = preset.fineDetailLevel;
				}
			}
			int widthPixels;
			int heightPixels;
			int xOffset;
			GetScanSizeatDpi(1200, out widthPixels, out heightPixels, out xOffset);
			int scanDpi = GetScanDpi(preset);
			InternalFileType ft = preset.scanFileType;
			double maxAvailableLengthInches = GetMaxScanLengthInches(scanDpi, ft);

			if (heightPixels / 1200 > maxAvailableLengthInches || heightPixels == 0)
			{
				// The inch limit is cut to a whole number before multiplying: 200 inches at 300
				// dpi gives 60000.
				tfo.sourceOptions.superScannerOptions.maxLength = (int)maxAvailableLengthInches * scanDpi;
			}

			string scanInputProfilepath;
			string printerOutputProfilepath;
			int speed = pApp.GetScanSpeed();
			pApp.GetInputProfile(scanDpi, speed, out scanInputProfilepath);
			pApp.GetOutputProfile(out printerOutputProfilepath, null);
			tfo.filterOptions.iccOptions.sourcePath = scanInputProfilepath;
			tfo.filterOptions.iccOptions.targetPath = printerOutputProfilepath;
			if (preset.renderingIntent == RENDERING_INTENT.ABSOLUTE)
			{
				tfo.filterOptions.iccOptions.intent = IccRenderingIntentType.ABSOLUTE_COLORIMETRIC;
			}
			else
			{
				tfo.filterOptions.iccOptions.intent = IccRenderingIntentType.MEDIA_RELATIVE_COLORIMETRIC;
			}
			tfo.filterOptions.iccOptions.outputIntent = IccRenderingIntentType.MEDIA_RELATIVE_COLORIMETRIC;
			SetScanOptions(ref tfo.sourceOptions.scannerOptions, speed, scanDpi, widthPixels / 1200.0, xOffset / 1200.0, heightPixels / 1200.0, 0, preset.colourMode, false, preset.scanBrightness, preset.scanGamma);
			pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCANNING);

			if (preset.autoCrop)
			{
				tfo.filterOptions.printerMarginOptions.top = (int)((scanDpi * ((App)Application.Current).appSettings.autoCropSizemm) / 25.4);
				tfo.filterOptions.printerMarginOptions.bottom = (int)((scanDpi * ((App)Application.Current).appSettings.autoCropSizemm) / 25.4);
				tfo.filterOptions.printerMarginOptions.left = (int)((scanDpi * ((App)Application.Current).appSettings.autoCropSizemm) / 25.4);
				tfo.filterOptions.printerMarginOptions.right = (int)((scanDpi * ((App)Application.Current).appSettings.autoCropSizemm) / 25.4);
			}

			if (preview)
			{
				if (pApp.appSettings.previewOn)
				{
					Switcher.SwichToPreview(managedTask, true);
					TransferAsync(tfo).ContinueWith(task => InitPreview(task.Result));
				}
			}
			else
			{
				TransferAsync(tfo).ContinueWith(task => ScanComplete(task.Result));
			}
			return true;
		}

		/// <summary>
		/// PDF files are first searched for an encryption marker; an encrypted one is reported as
		/// PDF_ECRYPT with the other fields as new FileDocumentInfo leaves them, and the engine
		/// does not open it. Other files are read by the engine, and a failure there gives the
		/// default info.
		/// </summary>
		public void GetFileInfo(string filename, out FileDocumentInfo info)
		{

			FileDocumentInfo fileInfo;
			bool isPdfEcrypted = false;
			// The extension test ignores case and also matches extensions that merely contain
			// ".pdf".
			if (Path.GetExtension(filename).IndexOf(".pdf", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				isPdfEcrypted = IsPdfEncrypted(filename);
			}
			fileInfo = new FileDocumentInfo();
			if (!isPdfEcrypted)
			{
				Task.Run(async () =>
				{
					fileInfo = await GetFileInfoGS(filename);
				}).Wait();
			}
			else
			{
				fileInfo.format = FileFormatType.PDF_ECRYPT;
				isPdfEcrypted = false;
			}
			info = fileInfo;
		}


		/// <summary>
		/// Looks for the bytes "/Encrypt" anywhere in the file, reading 8192 bytes at a time. The
		/// last seven bytes of each chunk are kept at the front of the buffer for the next read, so
		/// a marker split across two reads, say three bytes then five, is still found.
		/// </summary>
		public static bool IsPdfEncrypted(string filePath)
		{
			const int bufferSize = 8192;

			byte[] searchBytes = Encoding.ASCII.GetBytes("/Encrypt");

			byte[] buffer = new byte[bufferSize + searchBytes.Length];

			using (var stream = File.OpenRead(filePath))
			{
				int bytesProcessed = 0;
				int bytesRead;

				while ((bytesRead = stream.Read(buffer, bytesProcessed, bufferSize)) > 0)
				{
					int actualBytes = bytesProcessed + bytesRead;

					for (int i = 0; i <= actualBytes - searchBytes.Length; i++)
					{
						bool found = true;

						for (int j = 0; j < searchBytes.Length; j++)
						{
							if (buffer[i + j] != searchBytes[j])
							{
								found = false;
								break;
							}
						}

						if (found)
						{
							return true;
						}
					}

					// Keeps searchBytes.Length - 1 bytes, or fewer for a short file, and the next
					// read lands just after them.
					bytesProcessed = Math.Min(searchBytes.Length - 1, actualBytes);

					Array.Copy(buffer, actualBytes - bytesProcessed, buffer, 0, bytesProcessed);
				}
			}

			return false;
		}


		/// <summary>
		/// Asks the engine for document info, with the reader setting taken from the application;
		/// on failure it shows two dialogs and returns the default info.
		/// </summary>
		public async Task<FileDocumentInfo> GetFileInfoGS(string file)
		{
			App app = (App)Application.Current;
			Tuple<CtxResult, FileDocumentInfo> result = await managedTask.GetFileDocumentInfoAllowGhostScript(app.IsGhostSciptReaderActive(), file);

			if (result.Item1 != CtxResult.OK)
			{
				FileDocumentInfo info = FileDocumentInfo.Default;
				BaseMessageDialog.ShowDialog("ERROR FILE TYPE", false, true);
				BaseMessageDialog.ShowDialog("code " + result.Item1.Code.ToString() + " \nModule " + result.Item1.Module.ToString() + " \nSeverity " + result.Item1.Severity.ToString(), false, true);
				return info;
			}
			return result.Item2;
		}

		/// <summary>
		/// Loads a file into engine memory for the preview at the given dpi; the transfer is not
		/// awaited, and InitPreview runs when it ends.
		/// </summary>
		public void FileOpenToPreview(string inFile, FileFormatType type, int dpi)
		{
			previewDpi = dpi;
			TransferOptions tfo = TransferOptions.Default;
			App app = (App)App.Current;
			tfo.sourceOptions.fileOptions.ghostScriptOptions.allowGhostScript = app.IsGhostSciptReaderActive();
			tfo.transferType = TransferType.TRANSFER_FILE;
			tfo.sourceOptions.source = TransferSourceType.FILE;
			tfo.sourceOptions.fileOptions.pathOptions.inputPath = inFile;
			tfo.sourceOptions.fileOptions.format = type;
			tfo.targetOptions.target = TransferTargetType.MEMORY;
			tfo.targetOptions.twoFiles = false;

			Switcher.SwichToPreview(managedTask, false);
			TransferAsync(tfo).ContinueWith(task => InitPreview(task.Result));


		}

		/// <summary>
		/// Adds one scanned page to a multi-page document: removeLastPage true ends the document
		/// with MULTI_TRANSFER_COMPLETE, false continues it. async void, so the caller cannot await
		/// the page.
		/// </summary>
		public async void ScanToMultplePDF(string filename, bool preview,bool removeLastPage, Preset preset)
		{
			TransferOptions tfo = TransferOptions.Default;
			tfo.transferType = removeLastPage ? TransferType.MULTI_TRANSFER_COMPLETE : TransferType.MULTI_TRANSFER_CONTINUE;
			tfo.sourceOptions.source = TransferSourceType.SCANNER;

			int scanDpi = GetScanDpi(preset);
			App pApp = (App)App.Current;

			int widthPixels;
			int heightPixels;
			int xOffset;
			GetScanSizeatDpi(1200, out widthPixels, out heightPixels, out xOffset);

			InternalFileType ft = preset.scanFileType;
			double maxAvailableLengthInches = GetMaxScanLengthInches(scanDpi, ft);
			if (heightPixels/1200 > maxAvailableLengthInches || heightPixels == 0)
			{
				tfo.sourceOptions.superScannerOptions.maxLength = (int)maxAvailableLengthInches * scanDpi;
			}
			int scanSpeed = pApp.GetScanSpeed();
			if (scanDpi <= 300)
			{
				if (preset.type == PresetType.COPY_AND_ARCHIVE_PRESET || preset.type == PresetType.SCAN_PRESET || preset.type == PresetType.LONG_SCAN_PRESET)
				{
					if (preset.colourMode == ColourMode.Colour)
					{
						if (scanSpeed == 1)
						{
							scanSpeed = 2;
						}
					}
				}
			}
			string scanInputProfilepath;
			string scanOutputProfilepath;
			pApp.GetInputProfile(scanDpi, scanSpeed, out scanInputProfilepath);
			pApp.GetOutputProfile(out scanOutputProfilepath, preset);
			tfo.filterOptions.iccOptions.sourcePath = scanInputProfilepath;
			tfo.filterOptions.iccOptions.targetPath = scanOutputProfilepath;
			if (preset.renderingIntent == RENDERING_INTENT.ABSOLUTE)
			{
				tfo.filterOptions.iccOptions.intent = IccRenderingIntentType.ABSOLUTE_COLORIMETRIC;
			}
			else
			{
				tfo.filterOptions.iccOptions.intent = IccRenderingIntentType.MEDIA_RELATIVE_COLORIMETRIC;
			}

			tfo.filterOptions.iccOptions.outputIntent = IccRenderingIntentType.MEDIA_RELATIVE_COLORIMETRIC;
			SetScanOptions(ref tfo.sourceOptions.scannerOptions, scanSpeed, scanDpi, (double)widthPixels / 1200.0, (double)xOffset / 1200.0, (double)heightPixels / 1200.0, 0, preset.colourMode, false, preset.scanBrightness, preset.scanGamma);
			SetFilterOptionsFromPreset(preset, ref tfo.filterOptions);
			bool useGsAutoSize = AddGSAutoSize(preset, ref tfo.filterOptions);
			tfo.targetOptions.target = TransferTargetType.FILE;

			// The multi-page types map to their single-page formats; other types keep the default
			// format.
			if (preset.scanFileType == InternalFileType.MPDF)
			{
				tfo.targetOptions.file1.fileFormat = FileFormatType.PDF;
			}
			else if (preset.scanFileType == InternalFileType.MTIFF)
			{
				tfo.targetOptions.file1.fileFormat = FileFormatType.TIFF;
			}
			else if (preset.scanFileType == InternalFileType.MPDFEnc)
			{
				tfo.targetOptions.file1.fileFormat = FileFormatType.PDF;
			}

			tfo.targetOptions.file1.baseOptions.outputPath = filename;
			pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCANNING);
			if (preview)
			{
				Switcher.SwichToPreview(managedTask, true);
				await TransferAsync(tfo).ContinueWith(task => InitPreview(task.Result));
			}
			else
			{
				int imageWidth = 0;
				int imageHeight = 0;
				RectangleF printRect = new RectangleF(0, 0, 0, 0);
				// With auto-size the page is scanned first, edges are detected and scaled to
				// previewDpi as in Scan, trimmed against the image size read through a viewer
				// window, and the crop is then taken from memory. Without auto-size the final
				// transfer below is the only one and reads from the scanner.
				if (useGsAutoSize)
				{
					await TransferAsync(tfo);
					int top = 0;
					int bottom = top;
					int right;
					int left = top;
					right = top;
					int pageWidth = top;
					var fetcher = await managedTask.DetectSize();
					if (fetcher.Item1 == CtxResult.OK)
					{
						top = fetcher.Item2.top;
						left = fetcher.Item2.left;
						right = fetcher.Item2.right;
						bottom = fetcher.Item2.bottom;
						pageWidth = fetcher.Item2.dpiX;
						if ((pageWidth != 0) && (right != 0))
						{
							float printLeft = left * previewDpi / pageWidth;
							float printTop = top * previewDpi / pageWidth;
							float printWidthN = (right - left) * previewDpi / pageWidth;
							float printHeightN = (bottom - top) * previewDpi / pageWidth;

							// The image in memory is measured through a viewer window of its own,
							// as Scan does.
							ww = new WaitWithViewerWindow();
							ww.Show();
							await ww.Viewer.Attach(managedTask);
							RectangleF fullImageRect = new RectangleF(PointF.Empty, ww.Viewer.GetImageSizeFromMemory());
							ww.Close();

							if ((printTop + printHeightN) > fullImageRect.Height)
							{
								printHeightN = (fullImageRect.Height) - printTop;
							}
							if ((printLeft + printWidthN) > fullImageRect.Width)
							{
								printWidthN = (fullImageRect.Width) - printLeft;
							}

							xOffset = (int)printLeft;
							imageWidth = (int)printWidthN;
							imageHeight = (int)printHeightN;
							printRect = new RectangleF(printLeft, printTop, printWidthN, printHeightN);

						}
					}

					tfo.sourceOptions.source = TransferSourceType.MEMORY;
					tfo.sourceOptions.memoryOptions.Area = printRect;
					// After the crop, the memory transfer adds the page, and finishes the
					// multi-page document only for the last page.
					tfo.transferType = removeLastPage ? TransferType.MULTI_TRANSFER_COMPLETE : TransferType.MULTI_TRANSFER_CONTINUE;
					tfo.filterOptions.fitOptions.length = imageHeight;
					tfo.filterOptions.fitOptions.width = imageWidth;
					tfo.filterOptions.disableDetections = true;
					tfo.filterOptions.sizeDetectOptions.version = SizeDetectVersion.DISABLED;
				}


				await TransferAsync(tfo).ContinueWith(task => ScanComplete(task.Result));
			}
		}

		/// <summary>
		/// Closes the engine's open document and waits for it, which ends a multi-page file.
		/// </summary>
		public void CloseMultiPDF()
		{
			managedTask.CloseDocument(false).Wait();
		}

		/// <summary>
		/// Prints each listed file in one of four orders; for files A and B with 2 copies, PRINT123
		/// sends A, B, A, B at one copy each, PRINT321 sends B, A, B, A, PRINT111 sends A then B at
		/// 2 copies each, and PRINT333 sends B then A. Files that do not exist are skipped, each
		/// print is awaited before the next, and an empty list returns at once.
		/// </summary>
		public void PrintSet(PrinterInfo pi, List<string> fileList, Preset preset, PRINT_SETS_STATUS ps)
		{
			LogFiles logFiles = new LogFiles();
			logFiles.Init();
			App app = (App)Application.Current;
			if (fileList.Count == 0)
			{
				return;
			}
			switch (ps)
			{
				case PRINT_SETS_STATUS.PRINT_SETS_PRINT123:
					for (int copies = 0; copies < preset.noOfCopies; copies++)
					{
						for (int i = 0; i < fileList.Count; i++)
						{
							if (System.IO.File.Exists(fileList[i]))
							{
								double printScale = preset.printScale;
								int rotation = 0;
								// The scale from GetFileRotationScale is a fraction and reaches
								// PrintFile as a percentage, so 0.5 becomes 50.
								GetFileRotationScale(preset, fileList[i], out rotation, out printScale);
								app.InitPrinterForPrint(pi, preset, 1);
								FileFormatType ft = app.GetGSFileType(preset.scanFileType);
								logFiles.AddPrintOut(preset, 1, preset.printScale * 100.0);
								Task.Run(async () =>
								{
									await PrintFile(fileList[i], ft, preset, printScale * 100.0, false, false);
								}).Wait();
							}
						}
					}
					break;
				case PRINT_SETS_STATUS.PRINT_SETS_PRINT321:
					for (int copies = 0; copies < preset.noOfCopies; copies++)
					{
						for (int i = 0; i < fileList.Count; i++)
						{
							if (System.IO.File.Exists(fileList[fileList.Count - (i + 1)]))
							{
								double printScale = preset.printScale;
								int rotation = 0;
								GetFileRotationScale(preset, fileList[fileList.Count - (i + 1)], out rotation, out printScale);
								app.InitPrinterForPrint(pi, preset, 1);
								FileFormatType ft = app.GetGSFileType(preset.scanFileType);
								logFiles.AddPrintOut(preset, 1, printScale * 100.0);
								Task.Run(async () =>
								{
									await PrintFile(fileList[fileList.Count - (i + 1)], ft, preset, printScale * 100.0, false, false);
								}).Wait();
							}
						}
					}
					break;
				case PRINT_SETS_STATUS.PRINT_SETS_PRINT111:
					for (int i = 0; i < fileList.Count; i++)
					{
						double printScale = preset.printScale;
						int rotation = 0;
						// As in the per-set modes, a missing file is skipped before its file
						// info is read.
						if (System.IO.File.Exists(fileList[i]))
						{
							GetFileRotationScale(preset, fileList[i], out rotation, out printScale);
							app.InitPrinterForPrint(pi, preset, preset.noOfCopies);
							FileFormatType ft = app.GetGSFileType(preset.scanFileType);
							logFiles.AddPrintOut(preset, preset.noOfCopies, printScale * 100.0);
							Task.Run(async () =>
							{
								await PrintFile(fileList[i], ft, preset, printScale * 100.0, false, false);
							}).Wait();
						}
					}
					break;
				case PRINT_SETS_STATUS.PRINT_SETS_PRINT333:
					for (int i = 0; i < fileList.Count; i++)
					{
						double printScale = preset.printScale;
						int rotation = 0;
						if (System.IO.File.Exists(fileList[fileList.Count - (i + 1)]))
						{
							GetFileRotationScale(preset, fileList[fileList.Count - (i + 1)], out rotation, out printScale);
							app.InitPrinterForPrint(pi, preset, preset.noOfCopies);
							FileFormatType ft = app.GetGSFileType(preset.scanFileType);
							logFiles.AddPrintOut(preset, preset.noOfCopies, printScale * 100.0);
							Task.Run(async () =>
							{
								await PrintFile(fileList[fileList.Count - (i + 1)], ft, preset, printScale * 100.0, false, false);
							}).Wait();
						}
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Scale starts as the preset percentage over 100 (100 gives 1.0) and rotation as 0; with
		/// auto-rotate the application recomputes both from the first page's size.
		/// </summary>
		public void GetFileRotationScale(Preset preset, string infileName, out int printRotation, out double printScale)
		{
			printRotation = 0;
			printScale = preset.printScale / 100.0;

			FileDocumentInfo openFileInfo;
			GetFileInfo(infileName, out openFileInfo);
			int imageWidth = openFileInfo.pages[0].width;
			int imageHeight = openFileInfo.pages[0].length;

			App pApp = (App)Application.Current;
			if (preset.printAutoRotate)
			{
				pApp.GetPrintRotationScale(preset, out printRotation, out printScale, new Size(imageWidth, imageHeight));
			}
		}

		/// <summary>
		/// Works out scale and rotation for one page, but only when printing selects by media type;
		/// otherwise scale stays at the preset over 100 and rotation 0. The media width is that of
		/// the widest reporting tray, or of the selected tray when the native count is zero, less 6
		/// mm.
		/// </summary>
		private void CheckFileForAutoRotate(FileDocumentInfo openFileInfo, int pageNum, out int printRotation, out double printScale)
		{
			Size imageSize = new Size();
			imageSize.Width = openFileInfo.pages[pageNum].width;
			imageSize.Height = openFileInfo.pages[pageNum].length;
			int imageRes = openFileInfo.pages[pageNum].resolution;

		
			printRotation = 0;
			App pApp = (App)Application.Current;
			Preset preset = pApp.GetCurrentPreset();
			printScale = preset.printScale / 100.0;

			double mediaWidthInches = 0;
			if (preset.printFitToRoll || preset.printAutoRotate)
			{
				int trayNumber = pApp.GetPrinterInfoMediaTray();
				PrinterInfo info = pApp.GetCurrentPrinterInfo();
				bool found = false;
				if (info.selectByMediaType)
				{
					int mediaTrays = MFPPrinter_GetNumberOfTrays();
					double trayWidth = 0;
					mediaWidthInches = 0;
					if (mediaTrays > 0)
					{
						for (int tray = 0; tray < mediaTrays; tray++)
						{
							found = pApp.GetCurrentMediaWidthInches(tray, ref trayWidth);
							if (found)
							{
								if (trayWidth > mediaWidthInches)
								{
									mediaWidthInches = trayWidth;
								}
							}
						}
					}
					else
					{
						found = pApp.GetCurrentMediaWidthInches(trayNumber, ref mediaWidthInches);
					}
					if (mediaWidthInches != 0)
					{
						// 6 mm is 0.236 inches, so 42 inches of media leaves about 41.76.
						mediaWidthInches -= (6.0 / 25.4);
						double imagewidthInches = (double)imageSize.Width / (double)openFileInfo.pages[pageNum].resolution;
						if (preset.printFitToRoll & found)
						{
							imagewidthInches = (double)imageSize.Width / (double)imageRes;
							if (preset.printAutoRotate)
							{
								if (imageSize.Height > imageSize.Width)
								{
									imagewidthInches = (double)imageSize.Height / (double)imageRes;
								}
								else
								{
									imagewidthInches = (double)imageSize.Width / (double)imageRes;
								}
							}
							else
							{
								imagewidthInches = (double)imageSize.Width / (double)imageRes;
							}
							// Fit-to-roll scales the page's printed width to the usable media
							// width; with auto-rotate, a portrait page's height is the length that
							// has to fit instead.
							printScale = mediaWidthInches / imagewidthInches;
						}
						// A portrait page is turned 270 degrees when its scaled height fits the
						// usable width: 7200 by 10800 pixels at 300 dpi and scale 1.0 is 36 inches
						// high, within 41.76, so it rotates.
						if (preset.printAutoRotate & found)
						{
							if (imageSize.Height > imageSize.Width)
							{
								bool fits = false;
								if ((imageRes != 0) & found)
								{
									double mediaHeight = imageSize.Height * printScale / imageRes;
									if (mediaHeight <= mediaWidthInches)
									{
										fits = true;
									}
								}
								else
								{
									found = false;
								}
								if (found & fits)
								{
									printRotation = 270;
								}
							}
						}
					}
				}
			}

		}

        /// <summary>
        /// Prints the listed pages of one file, attaching the viewer to the engine first. Rotated
        /// pages are loaded into memory and turned there with width and height swapped, other pages
        /// print straight from the file. Pages above the page count are skipped, the first failed
        /// transfer returns false, and the last transfer calls MutiPageComplete.
        /// </summary>
        public async Task<bool> PrintFilePages(WaitWithViewerWindow ww2, string inFile, List<int> pageList, FileFormatType type, double printScale)
		{
			await ww2.Viewer.Attach(managedTask);

			App pApp = (App)App.Current;
			
			TransferOptions tfo = TransferOptions.Default;
			tfo.sourceOptions.fileOptions.ghostScriptOptions.allowGhostScript = pApp.IsGhostSciptReaderActive();


			FileDocumentInfo openFileInfo;
			GetFileInfo(inFile, out openFileInfo);
			int imageWidth;
			int imageHeight;
			int count = 0;
			int listLen = pageList.Count();
			foreach (int page in pageList)
			{
				count++;
				if (page <= openFileInfo.pageCount)
				{
					double tprintScale = 0.0;
					int rotation = 0;
					tfo.sourceOptions.memoryOptions.RotateInDegrees = 0.0;

					CheckFileForAutoRotate(openFileInfo, page, out rotation, out tprintScale);
					imageWidth = openFileInfo.pages[page].width;
					imageHeight = openFileInfo.pages[page].length;
					RectangleF fileOutRect = new RectangleF();
					bool useMemory = false;



					if (rotation != 0)
					{
						useMemory = true;
						if (!await LoadFileToMemory(openFileInfo, type, inFile, page))
						{
							return false;
						}


						{
							RectangleF fileOutRectSwap;
							int ht = imageHeight;
							int wd = imageWidth;
							imageHeight = wd;
							imageWidth = ht;
							tfo.sourceOptions.memoryOptions.RotateInDegrees = (double)rotation;
							fileOutRectSwap = new RectangleF(0, 0, imageWidth, imageHeight);
							tfo.sourceOptions.memoryOptions.Area = fileOutRectSwap;
						}



					}
					tfo.filterOptions.scaleOptions.factorX = tprintScale;
					tfo.filterOptions.scaleOptions.factorY = tprintScale;
					imageWidth = (int)((double)(imageWidth * tprintScale) + 0.5);
					imageHeight = (int)((double)(imageHeight * tprintScale) + 0.5);
					tfo.filterOptions.fitOptions.length = imageHeight;
					tfo.filterOptions.fitOptions.width = imageWidth;

					if (!useMemory)
					{
						tfo.sourceOptions.memoryOptions.Area = fileOutRect;
						tfo.transferType = TransferType.TRANSFER_FILE;
						tfo.sourceOptions.source = TransferSourceType.FILE;
						tfo.sourceOptions.page = page;
						tfo.sourceOptions.fileOptions.pathOptions.inputPath = inFile;
						tfo.sourceOptions.fileOptions.format = type;
						tfo.targetOptions.target = TransferTargetType.PRINTER;
						tfo.targetOptions.twoFiles = false;
					}
					else
					{
						tfo.transferType = TransferType.TRANSFER_FILE;
						tfo.sourceOptions.source = TransferSourceType.MEMORY;
						tfo.targetOptions.target = TransferTargetType.PRINTER;
					}
					// The printer driver is set up again for each page, and each page of a print
					// preset is logged.
					SetupCtxPrinterDriverForPrint(pApp.currentPrinterInfo, pApp.GetCurrentPreset());
					Preset currentPreset = pApp.GetCurrentPreset();
					LogFiles logFiles = new LogFiles();
					if (currentPreset.type == PresetType.PRINT_PRESET)
					{
						logFiles.AddPrintOut(currentPreset, currentPreset.noOfCopies, currentPreset.printScale * 100.0);
					}
					if (count < listLen)
					{
						if (! await TransferAsync(tfo))
						{
							return false;
						}
					}
					else
					{
						await TransferAsync(tfo).ContinueWith(task => MutiPageComplete(task.Result));
					}
				}
			}
			return true;
		}

		void MutiPageComplete(bool result)
		{
			((App)Application.Current).OnScanComplete();
		}

		/// <summary>
		/// Loads one page of the file into engine memory so the next transfer can rotate it there.
		/// </summary>
		async Task<bool> LoadFileToMemory(FileDocumentInfo openFileInfo, FileFormatType type, string inFile, int page)
		{
			App pApp = (App)App.Current;
			TransferOptions tfo = TransferOptions.Default;
			tfo.sourceOptions.fileOptions.ghostScriptOptions.allowGhostScript = pApp.IsGhostSciptReaderActive();
			tfo.transferType = TransferType.TRANSFER_FILE;
			tfo.sourceOptions.source = TransferSourceType.FILE;
			tfo.sourceOptions.page = page;
			tfo.sourceOptions.fileOptions.pathOptions.inputPath = inFile;
			tfo.sourceOptions.fileOptions.format = type;
			tfo.targetOptions.target = TransferTargetType.MEMORY;
			tfo.targetOptions.twoFiles = false;
			return await TransferAsync(tfo);
		}

		/// <summary>
		/// Prints a file at printScale percent, with fit width and height from its first page
		/// scaled and rounded, e.g. 7200 at 50 gives 3600. With auto-crop the margins are a
		/// constant 3 mm at the scan dpi, 35 pixels at 300 dpi. completeTask chooses between
		/// ScanComplete and closing the engine document.
		/// </summary>
		public async Task PrintFile(string inFile, FileFormatType type, Preset preset, double printScale, bool useFilters, bool completeTask)
		{
			App pApp = (App)App.Current;
			TransferOptions tfo = TransferOptions.Default;
			tfo.sourceOptions.fileOptions.ghostScriptOptions.allowGhostScript = pApp.IsGhostSciptReaderActive();

			int margin = 200;
			if (preset.autoCrop)
			{
				margin = GetScanDpi(preset);
				tfo.filterOptions.printerMarginOptions.top = (int)((margin * 3) / 25.4);
				tfo.filterOptions.printerMarginOptions.bottom = (int)((margin * 3) / 25.4);
				tfo.filterOptions.printerMarginOptions.left = (int)((margin * 3) / 25.4);
				tfo.filterOptions.printerMarginOptions.right = (int)((margin * 3) / 25.4);
				tfo.filterOptions.scaleOptions.factorX = printScale / 100.0;
				tfo.filterOptions.scaleOptions.factorY = printScale / 100.0;
			}

			FileDocumentInfo openFileInfo;
			GetFileInfo(inFile, out openFileInfo);
			int imageWidth = openFileInfo.pages[0].width;
			int imageHeight = openFileInfo.pages[0].length;
			RectangleF fileOutRect = new RectangleF();
			imageWidth = (int)((double)(imageWidth * (((double)(printScale)) / 100.0)) + 0.5);
			imageHeight = (int)((double)(imageHeight * (((double)(printScale)) / 100.0)) + 0.5);
			tfo.filterOptions.fitOptions.length = imageHeight;
			tfo.filterOptions.fitOptions.width = imageWidth;
			fileOutRect.Height = (float)imageHeight;
			fileOutRect.Width = (float)imageWidth;
			tfo.sourceOptions.memoryOptions.Area = fileOutRect;
			tfo.sourceOptions.memoryOptions.RotateInDegrees = 0.0;
			if (useFilters)
			{
				SetFilterOptionsFromPreset(preset, ref tfo.filterOptions);
			}
			tfo.transferType = TransferType.TRANSFER_FILE;
			tfo.sourceOptions.source = TransferSourceType.FILE;
			tfo.sourceOptions.fileOptions.pathOptions.inputPath = inFile;
			tfo.sourceOptions.fileOptions.format = type;
			tfo.targetOptions.target = TransferTargetType.PRINTER;
			tfo.targetOptions.twoFiles = false;

			if (completeTask)
			{
				await TransferAsync(tfo).ContinueWith(task => ScanComplete(task.Result));
			}
			else
			{
				await TransferAsync(tfo);
				await managedTask.CloseDocument(false);
			}
		}

		/// <summary>
		/// Prepares the engine printer for one job: driver and media, copy count, a job name of
		/// "MFP " plus the stored job number, a 300 dpi raster, accounting fields and
		/// justification. The seven accounting fields are cleared before being filled, so with
		/// accounting off no value from an earlier job stays on the engine.
		/// </summary>
		public bool InitPrinter(PrinterInfo info, Preset preset, int numberOfCopies)
       {
			App pApp = (App)App.Current;
			pApp.TimersStop();

			CtxResult res = CtxResult.OK;
			SetupCtxPrinterDriverForPrint(info, preset);
			string mfpJobName = "MFP " + pApp.appSettings.jobNumber.ToString();
			Task.Run(async () =>
			{
				res = await managedTask.SetPropertyValue<int>("IMG_IO_P_COPIES", numberOfCopies);
				res = await managedTask.SetPropertyValue<string>("IMG_IO_P_JobName", mfpJobName);
				res = await managedTask.SetPropertyValue<int>("IMG_IO_P_RASTER_RES", 300);
				await managedTask.SetPropertyValue<string>("IMG_IO_P_IVEC_ACCOUNTING_ID1", "");
				await managedTask.SetPropertyValue<string>("IMG_IO_P_IVEC_ACCOUNTING_ID2", "");
				await managedTask.SetPropertyValue<string>("IMG_IO_P_IVEC_ACCOUNTING_ID3", "");
				await managedTask.SetPropertyValue<string>("IMG_IO_P_IVEC_ACCOUNTING_ID4", "");
				await managedTask.SetPropertyValue<string>("IMG_IO_P_IVEC_ACCOUNTING_ID5", "");
				await managedTask.SetPropertyValue<string>("IMG_IO_P_IVEC_ACCOUNTING_ID6", "");
				await managedTask.SetPropertyValue<string>("IMG_IO_P_IVEC_ACCOUNTING_ID7", "");
				if (pApp.appSettings.accountingOn)
				{
					//current accounting 
					await managedTask.SetPropertyValue<string>("IMG_IO_P_IVEC_ACCOUNTING_ID1", pApp.appSettings.accountingAccountIDStr);
					await managedTask.SetPropertyValue<string>("IMG_IO_P_IVEC_ACCOUNTING_ID2", pApp.appSettings.accountingDepartmentStr);
					await managedTask.SetPropertyValue<string>("IMG_IO_P_IVEC_ACCOUNTING_ID3", pApp.appSettings.accountingProjectNumberStr);
					await managedTask.SetPropertyValue<string>("IMG_IO_P_IVEC_ACCOUNTING_ID4", pApp.appSettings.accountingOrderNumberStr);
					await managedTask.SetPropertyValue<string>("IMG_IO_P_IVEC_ACCOUNTING_ID5", pApp.appSettings.accountingCustomerIDStr);
					await managedTask.SetPropertyValue<string>("IMG_IO_P_IVEC_ACCOUNTING_ID6", pApp.appSettings.accountingJobNumberIDStr);
					await managedTask.SetPropertyValue<string>("IMG_IO_P_IVEC_ACCOUNTING_ID7", pApp.appSettings.accountingCommentStr);
				}
			}).Wait();

			SetPrintPosition(preset.printJustify);

			return true;
		}

		/// <summary>
		/// Any justification not listed is sent as "left".
		/// </summary>
		public void SetPrintPosition(PrintJustification printPosition)
        {
			CtxResult res = CtxResult.OK;
			Task.Run(async () =>
			{
				String printPositionString = "left";

				switch (printPosition)
				{
					case PrintJustification.PRINT_JUSTIFY_LEFT:
						printPositionString = "left";
						break;
					case PrintJustification.PRINT_JUSTIFY_CENTER:
						printPositionString = "center";
						break;
					case PrintJustification.PRINT_JUSTIFY_RIGHT:
						printPositionString = "right";
						break;
					default:
						break;
				}
				res = await managedTask.SetPropertyValue<string>("IMG_IO_P_PRINT_POSITION", printPositionString);
			}).Wait();
		}

		/// <summary>
		/// Sets the engine's media, roll width, source, colour mode, purpose, quality and output
		/// tray for info's tray. Network printers refresh their media data first, and zero trays
		/// then means the last stored media ID is reused. The returned bool reflects only the last
		/// property write whose result is stored.
		/// </summary>
		private bool SetupCtxPrinterDriverForPrint(PrinterInfo info, Preset preset)
		{
			int mediaTrays = MFPPrinter_GetNumberOfTrays();
			bool isUhg = false;
			if (!info.isUSB)
			{
				mediaTrays = MFPPrinter_UpdateMediaInfo(info.isUSB, "EN");
				if (mediaTrays == 0)
				{
					isUhg = true;
				}
			}
			

			int strSize = 100;
			StringBuilder mediaStrId = new StringBuilder(strSize);
			int trayIndex = info.trayNumber;
			if (!isUhg)
			{
				bool found = false;
				// A tray number above the reported count, or a failed lookup, falls back to tray
				// 0, and that is stored back in info and used for the later width, bin and
				// purpose calls.
				if (info.trayNumber <= mediaTrays)
				{
					found = MFPPrinter_GetMediaID(info.trayNumber, mediaStrId, strSize);
				}
				if (!found)
				{
					found = MFPPrinter_GetMediaID(0, mediaStrId, strSize);
					info.trayNumber = 0;
					trayIndex = 0;
				}
			}
			else
			{
				mediaStrId.Append(info.lastIvecID);
			}

			// A non-empty ID is remembered in info.lastIvecID for the zero-tray case above.
			if (mediaStrId.Length != 0)
			{
				info.lastIvecID = mediaStrId.ToString();
			}

			CtxResult res = CtxResult.OK;
			Task.Run(async () =>
			{
				// The media name is written before the roll width and again after it.
				res = await managedTask.SetPropertyValue<string>("IMG_IO_P_MEDIA_NAME", mediaStrId.ToString());
			}).Wait();

			double widthInches;
			MfpPrinter_GetMediaWidth(trayIndex, out widthInches);
			Task.Run(async () =>
			{
				res = await managedTask.SetPropertyValue<double>("IMG_IO_P_ROLL_WIDTH", widthInches);
			}).Wait();

			Task.Run(async () =>
			{
				res = await managedTask.SetPropertyValue<string>("IMG_IO_P_MEDIA_NAME", mediaStrId.ToString());
			}).Wait();

			bool isSetMediaName = false;
			// When printing does not select by media type and trays exist, the tray's bin ID is
			// the source, or "inputbin_p2" if that lookup fails; in every other case the source is
			// "auto".
			if (!info.selectByMediaType)
			{
				if (mediaTrays > 0)
				{
					string input;
					isSetMediaName = true;
					StringBuilder name = new StringBuilder(strSize);
					if (!MFPPrinter_BinID(trayIndex, name, strSize))
					{
						input = "inputbin_p2";
					}
					else
					{
						input = name.ToString();
					}
					Task.Run(async () =>
					{
						res = await managedTask.SetPropertyValue<string>("IMG_IO_P_MEDIA_SOURCE", input);
					}).Wait();
				}
			}
			if (!isSetMediaName)
			{
				Task.Run(async () =>
				{
					res = await managedTask.SetPropertyValue<string>("IMG_IO_P_MEDIA_SOURCE", "auto");
				}).Wait();
			}

			string colourModeStr = "COLOR";
			switch (preset.ivecColourMode)
			{
				case IVEC_PRINT_COLOUR_MODE.IVEC_CM_AUTO:
					colourModeStr = "AUTO";
					break;
				case IVEC_PRINT_COLOUR_MODE.IVEC_CM_COLOUR:
					colourModeStr = "COLOR";
					break;
				case IVEC_PRINT_COLOUR_MODE.IVEC_CM_MONOCHROME:
					colourModeStr = "MONO";
					break;
				default:
					colourModeStr = "COLOR";
					break;
			}

			Task.Run(async () =>
			{
				res = await managedTask.SetPropertyValue<string>("IMG_IO_P_COLORMODE", colourModeStr);
			}).Wait();


			string printPuposeStr = "PHOTO";
			IVEC_PRINT_PURPOSE ivecPurposeToUse = IVEC_PRINT_PURPOSE.IVEC_PP_PHOTO;
			// The application first reduces the preset purpose to one the printer supports; a
			// non-negative value from the native tray check then replaces it, and a negative value
			// keeps it. A purpose not listed below leaves "PHOTO".
			ivecPurposeToUse = ((App)Application.Current).CheckPrinterSupportForPrintPurpose(preset.ivecPrintPurpose);


			int useTrayOverRide = MFpPrinter_CheckPrintPurposeForMedia(trayIndex, (int)ivecPurposeToUse);
			if (useTrayOverRide >= 0)
			{
				ivecPurposeToUse = (IVEC_PRINT_PURPOSE)useTrayOverRide;
			}

			switch (ivecPurposeToUse)
			{
				case IVEC_PRINT_PURPOSE.IVEC_PP_AUTO:
					printPuposeStr = "AUTO";
					break;
				case IVEC_PRINT_PURPOSE.IVEC_PP_CAD:
					printPuposeStr = "CAD";
					break;
				case IVEC_PRINT_PURPOSE.IVEC_PP_PHOTO:
					printPuposeStr = "PHOTO";
					break;
				case IVEC_PRINT_PURPOSE.IVEC_PP_FLUORESCENCE:
					printPuposeStr = "FLUORESCENCE";
					break;
				default:
					break;
			}

			Task.Run(async () =>
			{
				res = await managedTask.SetPropertyValue<string>("IMG_IO_P_PRINT_PURPOSE", printPuposeStr);
			}).Wait();

			res = SetPrintQualityForPrint(preset);

			// The front tray is used unless the printer has output trays and the media may go to
			// the top tray, in which case outTray 0, 1 and 2 give AUTO, TOP_TRAY and FRONT_TRAY.
			// Without output trays both top-bin heights are set to 0.
			string outTrayStr = "FRONT_TRAY";

			if (info.printerHasOutputTrays)
			{
				if (MfpPrinter_GetMediaAllowedToTopTray(trayIndex))
				{
					switch (info.outTray)
					{
						case 0:
							outTrayStr = "AUTO";
							break;
						case 1:
							outTrayStr = "TOP_TRAY";
							break;
						case 2:
							outTrayStr = "FRONT_TRAY";
							break;
						default:
							break;
					}
				}
				Task.Run(async () =>
				{
					res = await managedTask.SetPropertyValue<string>("IMG_IO_P_OUTPUT_TRAY", outTrayStr);
				}).Wait();

				double maxHeight;
				double minHeight;
				MfpPrinter_GetTrayMaxMinHeight(trayIndex, out minHeight, out maxHeight);
				Task.Run(async () =>
				{
					res = await managedTask.SetPropertyValue<double>("IMG_IO_P_IVEC_TOP_BIN_MAX_HEIGHT_INHCES", maxHeight);
				}).Wait();

				Task.Run(async () =>
				{
					res = await managedTask.SetPropertyValue<double>("IMG_IO_P_IVEC_TOP_BIN_MIN_HEIGHT_INHCES", minHeight);
				}).Wait();
			}
			else
			{
				Task.Run(async () =>
				{
					await managedTask.SetPropertyValue<double>("IMG_IO_P_IVEC_TOP_BIN_MIN_HEIGHT_INHCES", 0);
				}).Wait();

				Task.Run(async () =>
				{
					res = await managedTask.SetPropertyValue<double>("IMG_IO_P_IVEC_TOP_BIN_MAX_HEIGHT_INHCES", 0);
				}).Wait();
			}





			if (res == CtxResult.OK)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads the printer's quality list and picks a value: low wants FAST, else the first
		/// entry; high wants BEST and standard NORMAL, else the last entry. Other qualities send
		/// NORMAL without checking the list, and an empty or null list sets nothing and returns the
		/// enumeration result.
		/// </summary>
		private CtxResult SetPrintQualityForPrint(Preset preset)
		{
			CtxResult res = CtxResult.OK;
			PropertyEnumerationResult<string> qualityRes = new PropertyEnumerationResult<string>();
			Task.Run(async () =>
			{
				qualityRes = await managedTask.GetPropertyEnumeration<string>("IMG_IO_P_QUALITY");
			}).Wait();
			res = qualityRes.Result;
			if (qualityRes.Hardcoded != null)
			{
				if (qualityRes.Hardcoded.Count > 0)
				{
					string qualStr = "NORMAL";
					switch (preset.defaultQuality)
					{
						case QUALITY_SETTING.QUALITY_LOW:
							qualStr = "FAST";
							if (!FindQuality(qualStr, qualityRes))
							{
								qualStr = qualityRes.Hardcoded[0];
							}
							break;
						case QUALITY_SETTING.QUALITY_HIGH:
							qualStr = "BEST";
							if (!FindQuality(qualStr, qualityRes))
							{
								qualStr = qualityRes.Hardcoded[qualityRes.Hardcoded.Count - 1];
							}
							break;
						case QUALITY_SETTING.QUALITY_STANDARD:
							qualStr = "NORMAL";
							if (!FindQuality(qualStr, qualityRes))
							{
								qualStr = qualityRes.Hardcoded[qualityRes.Hardcoded.Count - 1];
							}
							break;
					}

					Task.Run(async () =>
					{
						res = await managedTask.SetPropertyValue<string>("IMG_IO_P_QUALITY", qualStr);
					}).Wait();
				}
			}
			return res;
		}

		/// <summary>
		/// Exact, case-sensitive match against the enumerated qualities.
		/// </summary>
		bool FindQuality(string qualStr, PropertyEnumerationResult<string> qualityRes)
		{
			bool found = false;
			for (int i = 0; i < qualityRes.Hardcoded.Count; i++)
			{
				if (qualityRes.Hardcoded[i] == qualStr)
				{
					found = true;
					break;
				}
			}
			return found;
		}

		/// <summary>
		/// Shows the network save window modally and passes deleteTempFile on to it.
		/// </summary>
		private void SaveToNetwork(bool deleteTempFile)
		{
			WaitWindowNetwork ww = new WaitWindowNetwork(deleteTempFile, false, false);
			try
			{
				ww.ShowDialog();
			}
			catch
			{
				//just send back the cancel message so the image is simply not sent
			}
		}

		/// <summary>
		/// Makes a scaled copy of a single-page file aimed at maxfileSize bytes of raw pixel data;
		/// multi-page files return "". The linear scale is the square root of the area ratio:
		/// 3000000 bytes for a 2000 by 1500 colour page gives sqrt(3000000 / 9000000) = 0.577. The
		/// copy goes to the settings temp folder as "(1)" plus the actual file name.
		/// </summary>
		public async Task<string> ReduceFileSizeForEmail(string infileName, long maxfileSize)
		{
			App app = (App)App.Current;
			FileDocumentInfo inFileInfo;
			GetFileInfo(infileName, out inFileInfo);
			if (inFileInfo.pageCount > 1)
			{
				return "";
			}

			// Grey and unlisted depths count 1 byte per pixel, 1-bit 0.125 and 24-bit 3; unlisted
			// depths keep the colour mode for compression.
			double bytesPerPixel = 1.0;
			ColourMode cm = ColourMode.Colour;
			switch (inFileInfo.pages[0].colorDepth)
			{
				case ColorDepthType.CM_GRAY_8_BIT:
					cm = ColourMode.Greyscale;
					break;
				case ColorDepthType.CM_MONOCHROME_1_BIT:
					bytesPerPixel = 0.125;
					cm = ColourMode.BlackAndWhite;
					break;
				case ColorDepthType.CM_COLOR_24_BIT:
					bytesPerPixel = 3;
					break;
				default:
					break;
			}

			double factor = ((double)maxfileSize) / (bytesPerPixel * inFileInfo.pages[0].width * inFileInfo.pages[0].length);

			if (factor > 0)
			{
				factor = Math.Sqrt(factor);
			}

			TransferOptions tfo = TransferOptions.Default;
			tfo.transferType = TransferType.TRANSFER_FILE;
			tfo.sourceOptions.source = TransferSourceType.FILE;
			tfo.sourceOptions.fileOptions.pathOptions.inputPath = infileName;
			tfo.sourceOptions.fileOptions.format = inFileInfo.format;
			tfo.targetOptions.target = TransferTargetType.FILE;
			tfo.targetOptions.twoFiles = false;
			tfo.targetOptions.file1.fileFormat = inFileInfo.format;

			// TIFF copies are written uncompressed, and JPG copies get the current preset's JPEG
			// quality.
			if (inFileInfo.format == FileFormatType.TIFF)
			{
				tfo.targetOptions.file1.tifOptions.compression = TiffCompressionType.NONE;
			}
			Preset preset = app.GetCurrentPreset();
			if (inFileInfo.format == FileFormatType.JPG)
			{
				SetGSFileCompression(ref tfo, cm, preset.scanFileType);
			}
			tfo.filterOptions.scaleOptions.factorX = factor;
			tfo.filterOptions.scaleOptions.factorY = factor;
			string fname = "(1)" + Path.GetFileName(app.GetActualFileName());
			string tempFileDirectory = Path.Combine(new string[] {app.GetSettingsFolder() + "\\temp\\" });
			try
			{
				if (!Directory.Exists(tempFileDirectory))
				{
					Directory.CreateDirectory(tempFileDirectory);
				}
			}
			catch
			{

			}
			string scalfilePath = Path.Combine(tempFileDirectory, fname);
			tfo.targetOptions.file1.baseOptions.outputPath = scalfilePath;
			await TransferAsync(tfo);
			return scalfilePath;
		}



		/// <summary>
		/// Chooses compression by file type: raw TIFF none; PDF and PDF/A with the quality's JPEG
		/// setting, flate for black-and-white and the title "Scan"; DWF and TIFF with FAX3 for
		/// black-and-white, otherwise JPEG quality for DWF and none for TIFF. The JPEG quality
		/// comes from the preset's quality level, or 50 when no level matches.
		/// </summary>
		private void SetGSFileCompression(ref TransferOptions tfo, ColourMode cm, InternalFileType ft)
		{
			App app = (App)App.Current;
			Preset preset = app.GetCurrentPreset();
			int jpgQuality = 50;
			switch (preset.defaultQuality)
			{
				case QUALITY_SETTING.QUALITY_LOW:
					jpgQuality = app.appSettings.scanQualitySettingLow.jpgQuality;
					break;
				case QUALITY_SETTING.QUALITY_STANDARD:
					jpgQuality = app.appSettings.scanQualitySettingStandard.jpgQuality;
					break;
				case QUALITY_SETTING.QUALITY_HIGH:
					jpgQuality = app.appSettings.scanQualitySettingHigh.jpgQuality;
					break;
				case QUALITY_SETTING.QUALITY_LONG_SCAN:
					jpgQuality = preset.longScanJpqQuality;
					break;
				case QUALITY_SETTING.QUALITY_LONG_SCAN_300DPI:
					jpgQuality = preset.longScanJpqQuality;
					break;
			}
			switch (ft)
			{
				case InternalFileType.RAW_TIF:
					tfo.targetOptions.file1.tifOptions.compression = TiffCompressionType.NONE;
					break;
				case InternalFileType.PDF:
					tfo.targetOptions.file1.pdfOptions.version = PdfVersion.V1_4_COMPATIBLE;
					tfo.targetOptions.file1.pdfOptions.jpgOptions.quality = jpgQuality;
					tfo.targetOptions.file1.pdfOptions.title = "Scan";
					tfo.targetOptions.file1.pdfOptions.flateCompression = cm == ColourMode.BlackAndWhite;
					break;
				case InternalFileType.PDFA:
					tfo.targetOptions.file1.pdfOptions.version = PdfVersion.PDFA_1B;
					tfo.targetOptions.file1.pdfOptions.jpgOptions.quality = jpgQuality;
					tfo.targetOptions.file1.pdfOptions.title = "Scan";
					tfo.targetOptions.file1.pdfOptions.flateCompression = cm == ColourMode.BlackAndWhite;
					break;
				case InternalFileType.DWF:
					if (cm == ColourMode.BlackAndWhite)
					{
						tfo.targetOptions.file1.dwfOptions.tifOptions.compression = TiffCompressionType.FAX3;
					}
					else
					{
						tfo.targetOptions.file1.dwfOptions.jpgOptions.quality = jpgQuality;
					}
					break;
				case InternalFileType.JPG:
					tfo.targetOptions.file1.jpgOptions.quality = jpgQuality;
					break;
				case InternalFileType.TIFF:
				case InternalFileType.MTIFF:
					if (cm == ColourMode.BlackAndWhite)
					{
						tfo.targetOptions.file1.tifOptions.compression = TiffCompressionType.FAX3;
					}
					else
					{
						tfo.targetOptions.file1.tifOptions.compression = TiffCompressionType.NONE;
					}
					break;
			}
		}

		/// <summary>
		/// Returns the shared engine; properties set through it stay in effect for transfers
		/// started here.
		/// </summary>
		internal ManagedTask GetManagedTask()
		{
			return managedTask;
		}

		/// <summary>
		/// Converts a file from the given input profile to the application's output profile with
		/// absolute intent, writing a TIFF with that profile embedded into the settings folder.
		/// async void, so callers cannot await it; errors are shown by TransferAsync.
		/// </summary>
		internal async void ConvertFileFadgiTest(string inFile, string inIccfile, string outfile)
		{
			App app = (App)Application.Current;

			TransferOptions tfo = TransferOptions.Default;
			tfo.transferType = TransferType.TRANSFER_FILE;
			tfo.sourceOptions.source = TransferSourceType.FILE;
			tfo.sourceOptions.fileOptions.pathOptions.inputPath = inFile;
			tfo.targetOptions.target = TransferTargetType.FILE;
			string ictfile = "";
			app.GetOutputProfile(out ictfile, null);
			tfo.targetOptions.file1.baseOptions.iccPath = ictfile;

			tfo.targetOptions.twoFiles = false;
			tfo.filterOptions.iccOptions.sourcePath = inIccfile;
			tfo.filterOptions.iccOptions.targetPath = ictfile;
			tfo.filterOptions.iccOptions.intent = IccRenderingIntentType.ABSOLUTE_COLORIMETRIC;

			tfo.filterOptions.iccOptions.outputIntent = IccRenderingIntentType.MEDIA_RELATIVE_COLORIMETRIC;

			tfo.targetOptions.file1.fileFormat = FileFormatType.TIFF;
			tfo.targetOptions.file1.baseOptions.outputPath = Path.Combine(app.GetSettingsFolder(), outfile);

			await TransferAsync(tfo);
		}
	}

}

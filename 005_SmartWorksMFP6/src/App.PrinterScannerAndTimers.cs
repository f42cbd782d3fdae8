/*
 * Holds the App partial class's printer, scanner, timer, language, colour-profile and accounting
 * logic, mostly as thin wrappers over the shared taltaDor object and the appSettings instance.
 * Scanner state goes through SetScannerStatus, which updates scannerStatus and also decides which
 * of the three timers (UITimer, scannerTimer, printerTimer) run, including the batch-mode path
 * that goes straight on to the next scan. Printer polling is guarded by
 * taltaDor.isGettingPrinterStatus, banTimerStart and restartTimer, so a new poll does not start
 * while a status request is still outstanding. The accounting import reads per-job text files from
 * a folder named after the printer's MAC address, merges them into monthly extended logs, and
 * advances printerMacInfo.lastRetrievedJobNumber.
 */
using System.Threading;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Threading;
using System;
using System.Globalization;
using TELSALIA.Logic.TaskWrapper;
using SmartWorks_MFP6.Properties;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Management;
using System.ServiceProcess;
using Microsoft.Web.WebView2.Core;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Printer Drivers
        /// <summary>
        /// Fills two parallel lists: the entry at index i of pList is the model name whose driver
        /// .inf path is at index i of driver, so callers must read them by the same index. Entries
        /// are appended and the lists are not cleared first, so passing non-empty lists keeps their
        /// existing items ahead of these. Several model names share one .inf path.
        /// </summary>
        public void GetPrinterDriverList(List<string> pList, List<string> driver)
        {
            string driverRoot = "C:\\AIO Canon Printer Drivers\\";
            // In the IsTX1300Version build only two model/driver pairs are offered, and the method
            // returns before the full list of 70 pairs is added.
            if(IsTX1300Version())
            {
                pList.Add("TX-1300"); driver.Add(driverRoot + "TX-1300\\TX-13006.inf");
                pList.Add("TX-5130"); driver.Add(driverRoot + "TX-5130\\TX-51306.inf");
                return;
            }

            pList.Add("TM-200"); driver.Add(driverRoot + "TX-40006\\TX-40006.inf");
            pList.Add("TM-205"); driver.Add(driverRoot + "TX-40006\\TX-40006.inf");
            pList.Add("TM-250"); driver.Add(driverRoot + "TM-3556\\TM-3556.inf");
            pList.Add("TM-255"); driver.Add(driverRoot + "TM-3556\\TM-3556.inf");
            pList.Add("TM-300"); driver.Add(driverRoot + "TX-40006\\TX-40006.inf");
            pList.Add("TM-305"); driver.Add(driverRoot + "TX-40006\\TX-40006.inf");
            pList.Add("TM-350"); driver.Add(driverRoot + "TM-3556\\TM-3556.inf");
            pList.Add("TM-355"); driver.Add(driverRoot + "TM-3556\\TM-3556.inf");
            pList.Add("TM-5200"); driver.Add(driverRoot + "TX-54006\\TX-54006.inf");
            pList.Add("TM-5205"); driver.Add(driverRoot + "TX-54006\\TX-54006.inf");
            pList.Add("TM-5250"); driver.Add(driverRoot + "TM-53556\\TM-53556.inf");
            pList.Add("TM-5255"); driver.Add(driverRoot + "TM-53556\\TM-53556.inf");
            pList.Add("TM-5300"); driver.Add(driverRoot + "TX-54006\\TX-54006.inf");
            pList.Add("TM-5305"); driver.Add(driverRoot + "TX-54006\\TX-54006.inf");
            pList.Add("TM-5350"); driver.Add(driverRoot + "TM-53556\\TM-53556.inf");
            pList.Add("TM-5355"); driver.Add(driverRoot + "TM-53556\\TM-53556.inf");
            pList.Add("TX-1300"); driver.Add(driverRoot + "TX-1300\\TX-13006.inf");
            pList.Add("TX-2000"); driver.Add(driverRoot + "TX-40006\\TX-40006.inf");
            pList.Add("TX-2100"); driver.Add(driverRoot + "TX-41006\\TX-41006.inf");
            pList.Add("TX-2200"); driver.Add(driverRoot + "TZ-320006\\TZ-320006.inf");
            pList.Add("TX-3000"); driver.Add(driverRoot + "TX-40006\\TX-40006.inf");
            pList.Add("TX-3100"); driver.Add(driverRoot + "TX-41006\\TX-41006.inf");
            pList.Add("TX-3200"); driver.Add(driverRoot + "TZ-320006\\TZ-320006.inf");
            pList.Add("TX-3310"); driver.Add(driverRoot + "TX-4310\\TX-43106.inf");
            pList.Add("TX-4000"); driver.Add(driverRoot + "TX-40006\\TX-40006.inf");
            pList.Add("TX-4100"); driver.Add(driverRoot + "TX-41006\\TX-41006.inf");
            pList.Add("TX-4200"); driver.Add(driverRoot + "TZ-320006\\TZ-320006.inf");
            pList.Add("TX-4310"); driver.Add(driverRoot + "TX-4310\\TX-43106.inf");
            pList.Add("TX-5130"); driver.Add(driverRoot + "TX-5130\\TX-51306.inf");
            pList.Add("TX-5200"); driver.Add(driverRoot + "TX-54006\\TX-54006.inf");
            pList.Add("TX-5210"); driver.Add(driverRoot + "TX-54106\\TX-54106.inf");
            pList.Add("TX-5220"); driver.Add(driverRoot + "TZ-53206\\TZ-53206.inf");
            pList.Add("TX-5300"); driver.Add(driverRoot + "TX-54006\\TX-54006.inf");
            pList.Add("TX-5310"); driver.Add(driverRoot + "TX-54106\\TX-54106.inf");
            pList.Add("TX-5320"); driver.Add(driverRoot + "TZ-53206\\TZ-53206.inf");
            pList.Add("TX-5331"); driver.Add(driverRoot + "TX-5431\\TX-54316.inf");
            pList.Add("TX-5400"); driver.Add(driverRoot + "TX-54006\\TX-54006.inf");
            pList.Add("TX-5410"); driver.Add(driverRoot + "TX-54106\\TX-54106.inf");
            pList.Add("TX-5420"); driver.Add(driverRoot + "TZ-53206\\TZ-53206.inf");
            pList.Add("TX-5431"); driver.Add(driverRoot + "TX-5431\\TX-54316.inf");
            pList.Add("TZ -5300"); driver.Add(driverRoot + "TX-54106\\TX-54106.inf");
            pList.Add("TZ-5320"); driver.Add(driverRoot + "TZ-53206\\TZ-53206.inf");
            pList.Add("TZ-30000"); driver.Add(driverRoot + "TX-41006\\TX-41006.inf");
            pList.Add("TZ-32000"); driver.Add(driverRoot + "TZ-320006\\TZ-320006.inf");
            pList.Add("PRO-540"); driver.Add(driverRoot + "PRO-5406\\PRO-5406.inf");
            pList.Add("PRO-540S"); driver.Add(driverRoot + "PRO-540S6\\PRO-540S6.inf");
            pList.Add("PRO-541"); driver.Add(driverRoot + "PRO-5616\\PRO-5616.inf");
            pList.Add("PRO-541S"); driver.Add(driverRoot + "PRO-561S6\\PRO-561S6.inf");
            pList.Add("PRO-546"); driver.Add(driverRoot + "PRO-566\\PRO-5666.inf");
            pList.Add("PRO-566"); driver.Add(driverRoot + "PRO-566\\PRO-5666.inf");
            pList.Add("PRO-4000"); driver.Add(driverRoot + "PRO-40006\\PRO-40006.inf");
            pList.Add("PRO-4000S"); driver.Add(driverRoot + "PRO-4000S6\\PRO-4000S6.inf");
            pList.Add("PRO-4100"); driver.Add(driverRoot + "PRO-61006\\PRO-61006.inf");
            pList.Add("PRO-4100S"); driver.Add(driverRoot + "PRO-6100S6\\PRO-6100S6.inf");
            pList.Add("PRO-4600"); driver.Add(driverRoot + "PRO-6600\\PRO-66006.inf");
            pList.Add("PRO-6100"); driver.Add(driverRoot + "PRO-61006\\PRO-61006.inf");
            pList.Add("PRO-6100S"); driver.Add(driverRoot + "PRO-6100S6\\PRO-6100S6.inf");
            pList.Add("PRO-6600"); driver.Add(driverRoot + "PRO-6600\\PRO-66006.inf");
            pList.Add("GP-200"); driver.Add(driverRoot + "GP-200\\GP-3006.inf");
            pList.Add("GP-2000"); driver.Add(driverRoot + "GP-4000\\GP-40006.inf");
            pList.Add("GP-300"); driver.Add(driverRoot + "GP-200\\GP-3006.inf");
            pList.Add("GP-520"); driver.Add(driverRoot + "GP-540\\GP-5406.inf");
            pList.Add("GP-540"); driver.Add(driverRoot + "GP-540\\GP-5406.inf");
            pList.Add("GP-546S"); driver.Add(driverRoot + "GP-566S\\GP-566S6.inf");
            pList.Add("GP-566S"); driver.Add(driverRoot + "GP-566S\\GP-566S6.inf");
            pList.Add("GP-4000"); driver.Add(driverRoot + "GP-4000\\GP-40006.inf");
            pList.Add("GP-4600S"); driver.Add(driverRoot + "GP-6600S\\GP-6600S6.inf");
            pList.Add("GP-5200"); driver.Add(driverRoot + "GP-5200\\GP-53006.inf");
            pList.Add("GP-5300"); driver.Add(driverRoot + "GP-5200\\GP-53006.inf");
            pList.Add("GP-6600S"); driver.Add(driverRoot + "GP-6600S\\GP-6600S6.inf");
        }
        #endregion

        #region Printer Methods

        void SetUsePrinterOffline(string printer, bool useoffline)
        {
        }


        /// <summary>
        /// mediaName is emptied before the call, so the caller's string starts empty whatever it
        /// held before. The name is requested in the two-letter language code that SetCanonLang
        /// stored.
        /// </summary>
        public bool GetCurrentPrintMediaStr(int trayNumber, ref string mediaName)
        {
            mediaName = "";
            return taltaDor.GetCurrentMediaName(trayNumber, canonLang, ref mediaName);
        }


        /// <summary>
        /// Uses currentPrinterInfo as well as the tray number, so the width reflects whichever
        /// printer is currently selected.
        /// </summary>
        public bool GetCurrentMediaWidthInches(int trayNumber, ref double widthInches)
        {
            return taltaDor.GetCurrentMediaWidth(currentPrinterInfo, trayNumber, ref widthInches);
        }

        /// <summary>
        /// Queries the printer's online state only when the current printer has a monitor and has
        /// already been seen. Otherwise the call does nothing.
        /// </summary>
        public void IsPrinterOnline()
        {
            if (currentPrinterInfo.hasMonitor)
            {
                if (!currentPrinterInfo.hasBeenSeen)
                    return;
                taltaDor.GetPrinterOnlineStatus();
            }
        }

        /// <summary>
        /// True only for PRINTER_ON_LINE. Every other PRINTERSTATUS value, including the not-found
        /// and offline states, counts as not ready.
        /// </summary>
        public bool IsPrinterReady()
        {
            bool ret = false;
            if (printerStatus.currentPrinterStatus == PRINTERSTATUS.PRINTER_ON_LINE)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Decides printerLockAllowance from appSettings.psec, which holds an encrypted timestamp.
        /// The allowance holds for seven days after that time: a timestamp three days old gives
        /// true, one eight days old gives false. A missing appSettings, an empty psec, or a failed
        /// decrypt or parse gives false.
        /// </summary>
        public void CheckPrinterLockAllowance()
        {

            SWLog.WriteEntry(startuplog, "********Printer Lock********", true);

            if (appSettings == null)
            {
                printerLockAllowance = false;
                SWLog.WriteEntry(startuplog, "appsettings = null printerLockAllowance = false");
                return;
            }

            // The allowance is set to true here only briefly; each branch below overwrites it
            // before the method returns.
            printerLockAllowance = true;

            SWLog.WriteEntry(startuplog, "PLock 1");

            if (String.IsNullOrWhiteSpace(appSettings.psec))
            {
                SWLog.WriteEntry(startuplog, "PLock 2");
                printerLockAllowance = false;
                SWLog.WriteEntry(startuplog, "PLock 3");
            }
            else
            {
                try
                {
                    SWLog.WriteEntry(startuplog, "PLock 4");
                    string s = SecString.Decrypt(appSettings.psec);
                    SWLog.WriteEntry(startuplog, "PLock 5");
                    // DateTime.Parse uses the thread's current culture, as does the
                    // DateTime.ToString in ResetPrinterLockAllowance. The round trip therefore
                    // relies on both running under the same culture; otherwise the catch turns a
                    // parse failure into false.
                    DateTime time = DateTime.Parse(s);
                    SWLog.WriteEntry(startuplog, "PLock 6");
                    DateTime adjusted = time.AddDays(7);
                    if (DateTime.Now < adjusted)
                    {
                        printerLockAllowance = true;
                    }
                    else
                    {
                        printerLockAllowance = false;
                    }

                    SWLog.WriteEntry(startuplog, "printer lock ok printerLockAllowance =" + printerLockAllowance.ToString());
                }
                catch
                {
                    printerLockAllowance = false;
                    SWLog.WriteEntry(startuplog, "printer lock failed printerLockAllowance =" + printerLockAllowance.ToString());
                }
            }

            SWLog.WriteEntry(startuplog, "************PLock End************");
        }

        /// <summary>
        /// Stores the current time, encrypted, as the new start of the seven-day window that
        /// CheckPrinterLockAllowance tests. appSettings must not be null here.
        /// </summary>
        public void ResetPrinterLockAllowance()
        {
            appSettings.psec = SecString.Encrypt(DateTime.Now.ToString());
        }

        public bool HasPrinterBeenSeen()
        {
            return currentPrinterInfo.hasBeenSeen;
        }

        public void SetPrinterInfoMediaTray(int trayNum)
        {
            this.currentPrinterInfo.trayNumber = trayNum;
        }
        #endregion

        #region Printer Help
        /// <summary>
        /// Raises printerHelpVisChanged with the current allowPrinterHelp value; nothing is raised
        /// when there are no subscribers.
        /// </summary>
        public void ShowPrinterHelpAllowedChanged()
        {
            if (printerHelpVisChanged != null)
                printerHelpVisChanged(this.appSettings.allowPrinterHelp);
        }
        #endregion

        #region Scanner Methods

        /// <summary>
        /// True while taltaDor has a printer status request in flight, so callers can hold off
        /// actions that would overlap it.
        /// </summary>
        public bool ShouldWaitForPrinter()
        {
            if (taltaDor.isGettingPrinterStatus == true)
                return true;
            return false;
        }

        /// <summary>
        /// The USB monitor is marked scanner-active only when the open succeeds. The one-second
        /// scanner timer is started either way, so polling continues even when taltaDor is null or
        /// the open fails.
        /// </summary>
        public void InitialiseScanner()
        {

            if (taltaDor != null)
            {
                if (taltaDor.OpenScanner(true))
                {
                    usbMon.SetScannerActive(true);
                }
            }

            StartScannerTimer();
        }

        public void CheckScannerCals(bool showwarnings = true)
        {
            taltaDor.CheckScannerCals(showwarnings);
        }

        /// <summary>
        /// Connection events pass through only while scannerConnectAllowed is set.
        /// CloseScannerSearch clears this flag and ReOpenScannerSearch sets it, so reconnects are
        /// ignored while the scanner search is closed. Disconnect events below are not gated.
        /// </summary>
        public void EnvokeScannerConnected()
        {
            if (scannerConnectAllowed)
            {
                if (scannerConnectedEvent != null)
                {
                    scannerConnectedEvent();
                }
            }
        }

        public void EnvokeScannerDisconnected()
        {
            if (scannerDisconnectedEvent != null)
            {
                scannerDisconnectedEvent();
            }
        }

        #region scanner connection raising gui events

        /// <summary>
        /// BeginInvoke queues ScannerConnected on the UI dispatcher and returns at once, so the
        /// state change runs later on the UI thread, not on the caller's thread.
        /// </summary>
        void OnScannerConnected()
        {
            this.Dispatcher.BeginInvoke(new ScannerConnectedEvent(ScannerConnected));
        }

        void OnScannerDisconected()
        {
            this.Dispatcher.BeginInvoke(new ScannerConnectedEvent(ScannerDisconnected));
        }

        /// <summary>
        /// The guard makes repeated disconnect notifications harmless: only the first one moves the
        /// status to offline and closes the scanner.
        /// </summary>
        void ScannerDisconnected()
        {
            if (scannerStatus != SCANNERSTATUS.SCANNER_OFF_LINE)
            {
                SetScannerStatus(SCANNERSTATUS.SCANNER_OFF_LINE);
                taltaDor.CloseScanner();
            }
        }

        /// <summary>
        /// Skipped while the status is already SCANNER_OPENING, so a burst of connect notifications
        /// starts only one open and one timer restart.
        /// </summary>
        void ScannerConnected()
        {
            if (scannerStatus != SCANNERSTATUS.SCANNER_OPENING)
            {
                SetScannerStatus(SCANNERSTATUS.SCANNER_OPENING);
                taltaDor?.OpenScanner(false);
                StartScannerTimer();
            }
            
        }
        #endregion
        #region scanner connection
        /// <summary>
        /// Sets the opening status, starts a non-initial open, allows connect events again and
        /// restarts all timers. This undoes CloseScannerSearch.
        /// </summary>
        public void ReOpenScannerSearch()
        {
            SWLog.WriteEntry(startuplog, "reopen scanner search", true);
            SetScannerStatus(SCANNERSTATUS.SCANNER_OPENING);
            taltaDor?.OpenScanner(false);
            scannerConnectAllowed = true;
            TimersStart();
            return;

        }
        /// <summary>
        /// Stops every timer and blocks connect events before closing the scanner, so no timer tick
        /// or reconnect reopens it mid-close. The status is left at SCANNER_IN_CALS. Any exception
        /// is swallowed, so the method never throws to its caller.
        /// </summary>
        public void CloseScannerSearch()
        {
            SWLog.WriteEntry(startuplog, "close scanner search", true);
            try
            {
                TimersStop();
                SWLog.WriteEntry(startuplog, "close scanner search - timers stopped", true);
                scannerConnectAllowed = false;
                if (taltaDor != null)
                {
                    // we close and reset here rather tan let the APP go off line and rely on the flurry of messages from that process
                    taltaDor.CloseScanner();
                    SetScannerStatus(SCANNERSTATUS.SCANNER_IN_CALS);
                }
            }
            catch
            {

            }
        }

        #endregion

        /// <summary>
        /// Keeps the name locally and also passes it to Switcher, so both hold the same value.
        /// </summary>
        public void SetScannerName(string sName)
        {
            scannerName = sName;
            Switcher.SetScannerName(sName);
        }

        /// <summary>
        /// The minor number is padded to two digits: (3, 7) becomes "3.07" and (2, 15) becomes
        /// "2.15". A minor above 99 prints all of its digits.
        /// </summary>
        public void SetScannerFirmwareString(int maj, int min)
        {
            scannerFirmware = maj.ToString() + "." + min.ToString("00");
        }

        public void SetScannerFirmwareString(string firwareString)
        {
            scannerFirmware = firwareString;

        }

        public string GetScannerFirmwareString()
        {
            return scannerFirmware;
        }

        /// <summary>
        /// The value is kept in minutes, as the parameter name says. Nothing here converts or
        /// checks its range.
        /// </summary>
        public void SetScannerTimout(int mins)
        {
            scannerTimeout = mins;
        }
        public int GetScannerTimeout()
        {
            return scannerTimeout;
        }
        public string GetScannerName()
        {
            return scannerName;
        }

        public SCANNERSTATUS GetScannerStatus()
        {
            return scannerStatus;
        }

        /// <summary>
        /// Ready means online with media loaded; SCANNER_ON_LINE_NO_MEDIA and every other state
        /// give false.
        /// </summary>
        public bool ScannerReady()
        {
            bool ret = false;
            if (scannerStatus == SCANNERSTATUS.SCANNER_ON_LINE_HAS_MEDIA)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Central scanner state machine. It updates scannerStatus, raises
        /// scannerStatusChangedEvent and starts or stops timers according to the new state.
        /// lastAutoWidth is compared with autoWdth so that a change in auto-detected width alone
        /// still raises the event. SCANNER_SCANNING always raises the event and returns early,
        /// without touching lastAutoWidth.
        /// </summary>
        public void SetScannerStatus(SCANNERSTATUS sStatus, string autoWdth = null)
        {
            // While scanning, all polling stops and the app is marked busy, so no timer tick
            // disturbs the scan in progress.
            if (sStatus == SCANNERSTATUS.SCANNER_SCANNING)
            {
                TimersStop();
                SetAppStatus(APP_STATUS.APP_STATUS_BUSY);
                scannerStatus = sStatus;
                if (scannerStatusChangedEvent != null)
                    scannerStatusChangedEvent(sStatus, autoWdth);
                return;
            }
            else if (scannerStatus == SCANNERSTATUS.SCANNER_AWAITING_MEDIA && sStatus == SCANNERSTATUS.SCANNER_ON_LINE_NO_MEDIA)
            {
                // eat it!
                return;
            }

            // Going offline stops scanner polling before the scanner is closed, so no tick acts on
            // a closed device.
            if (sStatus == SCANNERSTATUS.SCANNER_OFF_LINE)
            {
                ScannerTimerStop();
                taltaDor?.CloseScanner();
            }

            // After a scan the scanner timer restarts and the app returns to ready. In batch mode
            // the reported state becomes SCANNER_AWAITING_MEDIA, so the next page is awaited. The
            // remaining timers restart only when preview is off.
            if (sStatus == SCANNERSTATUS.SCANNER_SCAN_COMPLETE)
            {
                StartScannerTimer();
                SetAppStatus(APP_STATUS.APP_STATUS_READY);
                if (batchModeActive)
                {
                    sStatus = SCANNERSTATUS.SCANNER_AWAITING_MEDIA;
                }
                if (!this.appSettings.previewOn)
                {
                    TimersStart();
                }
            }
            if (sStatus == SCANNERSTATUS.SCANNER_OFF_LINE)
            {
                taltaDor?.CloseScanner();
            }
            // The event fires when either the status or the auto width differs from the stored
            // values. For example, SCANNER_ON_LINE_HAS_MEDIA reported again with a new width still
            // fires.
            if ((sStatus != scannerStatus) || (autoWdth != lastAutoWidth))
            {
                if (scannerStatusChangedEvent != null)
                    scannerStatusChangedEvent(sStatus, autoWdth);
            }

            // In batch mode, detected media starts the next scan at once. scannerStatus is set
            // straight to SCANNER_SCANNING without raising the event, so the next has-media report
            // cannot enter this branch again before the scan runs. The early return leaves
            // lastAutoWidth unchanged.
            if (batchModeActive && sStatus == SCANNERSTATUS.SCANNER_ON_LINE_HAS_MEDIA)
            {
                TimersStop();

                scannerStatus = SCANNERSTATUS.SCANNER_SCANNING; // this should stop it going round again

                if (batchModeActive)
                {
                    PreviewNextPage();
                }

                OnGoButton(true);
                return;
            }

            // These two assignments run only on the normal path, after the event decision above
            // has compared against the previous values.
            lastAutoWidth = autoWdth; // needed to avoid firing the MediaChange when the status hasnt actually changed
            scannerStatus = sStatus;
        }
        #endregion


        #region DLL/TaltaDor

        /// <summary>
        /// Exposes the single taltaDor instance this class uses, so other code shares the same
        /// printer and scanner state.
        /// </summary>
        internal TaltaDor GetTaltaDor()
        {
            return taltaDor;
        }
        #endregion

        #region APP Methods
        /// <summary>
        /// Plain setter; SetScannerStatus uses it to switch between busy and ready around a scan.
        /// </summary>
        public void SetAppStatus(APP_STATUS newAppStatus)
        {
            appStatus = newAppStatus;
        }

        public APP_STATUS GetAppStatus()
        {
            return appStatus;
        }
        #endregion

        #region PrinterPoll

        /// <summary>
        /// The UI and scanner timers always start. The printer timer starts only when printer
        /// status monitoring is enabled, and even then PrinterTimerStart may postpone it while a
        /// status request is outstanding.
        /// </summary>
        internal void TimersStart()
        {
            UITimer.Start();
            StartScannerTimer();
            if (this.appSettings.printerStatusMonitoring)
            {
                PrinterTimerStart();
            }
        }

        /// <summary>
        /// Stops all three timers; PrinterTimerStop may also arm the reset timer if a status
        /// request is in flight.
        /// </summary>
        internal void TimersStop()
        {
            UITimer.Stop();
            ScannerTimerStop();
            PrinterTimerStop();
        }

        public void ScannerTimerStop()
        {
            scannerTimer.Stop();
        }

        /// <summary>
        /// Stopping before starting restarts the one-second countdown from zero, so calling this
        /// repeatedly postpones the next tick instead of queuing extra ones.
        /// </summary>
        public void StartScannerTimer()
        {
            scannerTimer.Stop();
            scannerTimer.Interval = new TimeSpan(0, 0, 1);
            scannerTimer.Start();
        }

        /// <summary>
        /// Stops all three timers directly, without the reset logic in PrinterTimerStop. It returns
        /// whether a printer status request is still running so the caller can decide to wait.
        /// </summary>
        public bool HaltTimers()
        {
            scannerTimer.Stop();
            printerTimer.Stop();
            UITimer.Stop();
            return taltaDor.isGettingPrinterStatus;
        }

        /// <summary>
        /// Stops printer polling and cancels any pending restart. If a status request is still
        /// outstanding, it bans restarts and arms the timeout in StartPrinterTimerReset. It returns
        /// whether that request is still outstanding, or false when taltaDor is null.
        /// </summary>
        internal bool PrinterTimerStop()
        {

            SWLog.WriteEntry(SWlogPath, "PrinterTimer Stop", true);
            printerTimer.Stop();
            restartTimer = false;
            if (taltaDor != null)
            {
                if (taltaDor.isGettingPrinterStatus)
                {
                    banTimerStart = true;
                    StartPrinterTimerReset();
                }
                return taltaDor.isGettingPrinterStatus;
            }
            return false;

        }

        public bool IsGettingPrinterStatus()
        {
            return taltaDor.isGettingPrinterStatus;
        }
        /// <summary>
        /// Arms a one-shot timer that, after printerPollingSecs seconds (5 gives 5000 ms), clears
        /// taltaDor.isGettingPrinterStatus on the dispatcher and lifts banTimerStart. If
        /// PrinterTimerStart was called during the ban, restartTimer is set and polling is
        /// restarted at that point. A new DispatcherTimer is created on each call.
        /// </summary>
        internal void StartPrinterTimerReset()
        {
            banTimerStart = true;
            printerTimer.Stop();
            DispatcherTimer theTimer = new DispatcherTimer();
            theTimer.Tick += (a, c) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    taltaDor.isGettingPrinterStatus = false;
                }));
                // Stopping inside the tick handler makes this timer fire once only.
                theTimer.Stop();
                banTimerStart = false;
                if (restartTimer)
                {
                    restartTimer = false;
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PrinterTimerStart();
                    }));
                }

            };
            // this is a safely timeout waiting for the callback, 
            theTimer.Interval = TimeSpan.FromMilliseconds(appSettings.printerPollingSecs * 1000);
            theTimer.Start();
        }
        /// <summary>
        /// While banTimerStart is set the start is not lost: restartTimer records it, and the reset
        /// timer performs it when the ban lifts. Monitoring being disabled still prevents the
        /// start.
        /// </summary>
        internal void PrinterTimerStart()
        {
            if (banTimerStart == false)
            {
                if (this.appSettings.printerStatusMonitoring)
                    printerTimer.Start();
            }
            else
            {
                restartTimer = true;
            }
        }
        /// <summary>
        /// Stores the new interval in appSettings and restarts the printer timer with it. This
        /// restart does not check printerStatusMonitoring or banTimerStart.
        /// </summary>
        internal void SetPrinterPollingInterval(int secs)
        {
            printerTimer.Stop();
            this.appSettings.printerPollingSecs = secs;
            printerTimer.Interval = new TimeSpan(0, 0, this.appSettings.printerPollingSecs);
            printerTimer.Start();
        }
        internal int GetPrinterPollingInterval()
        {
            return this.appSettings.printerPollingSecs;
        }
        #endregion

        #region Language/Translate

        public string GetUILang()
        {
            return appSettings.lang;
        }
        /// <summary>
        /// Records the language and marks it as chosen. Only when updatUI is true are the UI
        /// language and presets refreshed; otherwise the change just waits in appSettings.
        /// </summary>
        public void SetUILanguage(string lang, bool updatUI)
        {
            appSettings.lang = lang;
            appSettings.langSet = true;
            if (updatUI)
            {
                UpdateUILanguage(lang);
                ResetPresets();

                return;
            }
        }

        /// <summary>
        /// Rebuilds the presets from settingsFolder, then loads them and sets the FADGI profile.
        /// The new Presets object must be built before LoadPresets reads it.
        /// </summary>
        public void ResetPresets()
        {
            SWLog.WriteEntry(startuplog, "Reset Presets", true);
            presets = new Presets();
            presets.BuildPresets(settingsFolder);
            LoadPresets();
            SetFadgiProfile();
        }

        /// <summary>
        /// Refreshes printer data in the new language only when the printer has been seen and no
        /// status request is running, which avoids overlapping calls into taltaDor. The UI culture
        /// is switched before ChangeLanguageEvent is raised, so handlers read resources in the new
        /// language.
        /// </summary>
        void UpdateUILanguage(string lang)
        {
            SetCanonLang(lang);
            if ((currentPrinterInfo.hasBeenSeen) && (!taltaDor.isGettingPrinterStatus))
            {

                taltaDor.UpdatePrinterData(currentPrinterInfo, this.canonLang);
                this.numPrinterBins = currentPrinterInfo.numPrinterBins;

            }
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
            if (ChangeLanguageEvent != null)
            {
                ChangeLanguageEvent();
            }
        }

        /// <summary>
        /// Maps UI culture names to the two-letter codes passed to taltaDor. Any unlisted culture
        /// gives "EN". The match is exact, so "de-AT", for example, falls to the default.
        /// </summary>
        void SetCanonLang(string lang)
        {
            switch (lang)
            {
                case "nl-NL": canonLang = "NL"; break;
                case "fi-FI": canonLang = "FI"; break;
                case "sv-SE": canonLang = "SV"; break;
                case "cs": canonLang = "CS"; break;
                case "en-US": canonLang = "EN"; break;
                case "zh-CHS": canonLang = "SC"; break;
                case "zh-CHT": canonLang = "TC"; break;
                case "de-DE": canonLang = "DE"; break;
                case "es-ES": canonLang = "ES"; break;
                case "fr-FR": canonLang = "FR"; break;
                case "it-IT": canonLang = "IT"; break;
                case "ja-JP": canonLang = "JP"; break;
                case "ko-KR": canonLang = "KO"; break;
                case "pl-PL": canonLang = "PL"; break;
                case "pt-BR": canonLang = "PT"; break;
                case "ru-RU": canonLang = "RU"; break;
                case "da-DK": canonLang = "DA"; break;
                default: lang = "en-US"; canonLang = "EN"; break;
            }
        }

        /// <summary>
        /// Covers fewer languages than SetCanonLang, so some UI languages map to "EN" here. For
        /// example, "nl-NL" gives "NL" for printer data but "EN" for online help.
        /// </summary>
        public string GetCanonOnlineHelpLanguage()
        {
            string ret;
            string lc = GetUILang();


            switch (lc)
            {
                case "en-US": ret = "EN"; break;
                case "zh-CHS": ret = "SC"; break;
                case "de-DE": ret = "DE"; break;
                case "es-ES": ret = "ES"; break;
                case "fr-FR": ret = "FR"; break;
                case "it-IT": ret = "IT"; break;
                case "ja-JP": ret = "JP"; break;
                case "ko-KR": ret = "KO"; break;
                case "pt-BR": ret = "PT"; break;
                case "ru-RU": ret = "RU"; break;
                default: ret = "EN"; break;
            }
            return ret;
        }

        #endregion

        #region Presets
        #region Presets - general
        /// <summary>
        /// Always returns false as written.
        /// </summary>
        public bool IsTouchScreenTextPasswordRequired()
        {
            bool textRequired = false;

            return textRequired;
        }

        #endregion

        #region Getting and Setting Parameters

        /// <summary>
        /// Colour management is off only for RAW_TIF; every other file type is colour managed.
        /// </summary>
        public bool GetColourManagementActive(InternalFileType ft)
        {
            if (ft == InternalFileType.RAW_TIF)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Edit and print presets always get the default srgb.icm, because GetOutputProfile is
        /// called without a preset. For other presets, a stored name containing ':' is used as-is
        /// as an absolute path. Any other name is resolved next to the executable, and an empty one
        /// falls back to TSeries19.icm beside it. No File.Exists check is made here.
        /// </summary>
        public void GetInputProfile(int dpi, int scanSpeed, out string inputProfile)
        {

            #region FADGI edit or print to PDF
            if (this.currentPreset.type == PresetType.EDIT_PRESET || this.currentPreset.type == PresetType.PRINT_PRESET)
            {
                // the default output!
                GetOutputProfile(out inputProfile);
                return;
            }
            #endregion


            string cftDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            if (!String.IsNullOrEmpty(currentPreset.inputIccProfile))
            {
                if (currentPreset.inputIccProfile.Contains(":"))
                {
                    inputProfile = currentPreset.inputIccProfile;
                    return;
                }
                inputProfile = Path.Combine(cftDir, currentPreset.inputIccProfile);
            }
            else
            {
                inputProfile = Path.Combine(cftDir, "TSeries19.icm");
            }
        }


        /// <summary>
        /// Starts from srgb.icm beside the executable. A preset profile is used only when its name
        /// contains a path separator and the file exists, either as given or resolved against the
        /// executable's folder. A bare file name such as "x.icm" always falls back to the default.
        /// </summary>
        public void GetOutputProfile(out string outputProfile, Preset preset = null)
        {

            bool useDefault = false;

            string cftDir;

            cftDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            outputProfile = Path.Combine(cftDir, "srgb.icm");

            if (preset == null)
            {
                useDefault = true;

            }
            else
            {
                if (preset.outputProfile == "srgb.icm")
                {
                    useDefault = true;
                }
                else
                {
                    string temp = preset.outputProfile;

                    if (temp.Contains("\\") || temp.Contains("/"))
                    {
                        // A relative name such as "profiles\\x.icm" is first checked against the
                        // process's current directory by File.Exists, and only then against the
                        // executable folder below.
                        if (File.Exists(temp))
                        {
                            outputProfile = temp;
                        }
                        else
                        {
                            string fullpath = Path.Combine(cftDir, preset.outputProfile);
                            if (File.Exists(fullpath))
                            {
                                outputProfile = fullpath;
                            }
                            else
                            {
                                useDefault = true;
                            }
                        }
                    }
                    else
                    {
                        useDefault = true;
                    }

                }

            }

            if (useDefault)
            {
                outputProfile = Path.Combine(cftDir, "srgb.icm");
                return;
            }

        }

        /// <summary>
        /// FADGI presets embed their outputProfile string exactly as stored, without the path
        /// resolution GetOutputProfile applies. All other presets embed srgb.icm from the
        /// executable's folder.
        /// </summary>
        internal void GetProfileToEmbed(Preset preset, out string outembedString)
        {
            if (preset.type == PresetType.FADGI_PRESET)
            {
                outembedString = preset.outputProfile;
            }
            else
            {
                string cftDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

                outembedString = Path.Combine(cftDir, "srgb.icm");
            }
        }

        public int GetScanSpeed()
        {
            return appSettings.scanSpeed;
        }

        /// <summary>
        /// Returns the tray last stored by SetPrinterInfoMediaTray.
        /// </summary>
        public int GetPrinterInfoMediaTray()
        {
            int mediaTray;
            mediaTray = this.currentPrinterInfo.trayNumber;
            return mediaTray;
        }

        public void InitPrinterForPrint(PrinterInfo printerInfo, Preset preset, int copies)
        {
            taltaDor.InitPrinter(printerInfo, preset, copies);
        }
        #endregion

        #endregion

        #region Accounting/Logging
        /// <summary>
        /// Does nothing unless accounting is on and at least one accounting field is enabled. The
        /// dialog is queued on the UI dispatcher and this method blocks until it closes. Timers are
        /// stopped while it is open and restarted after it closes.
        /// </summary>
        public void ShowAccountingInfoDia()
        {

            if (!appSettings.accountingOn)
                return;
            if ((appSettings.accountingAccountIDOn) ||
               (appSettings.accountingDepartmentOn) ||
               (appSettings.accountingProjectNumberOn) ||
               (appSettings.accountingOrderNumberOn) ||
               (appSettings.accountingCustomerIDOn) ||
               (appSettings.accountingJobNumberOn) ||
                (appSettings.accountingCommentOn))
            {
                {
                    var theTask = this.Dispatcher.BeginInvoke(new Action
                    (

                        delegate ()
                        {
                            TimersStop();
                            var ad = new Views.AccountingDia();
                            ad.ShowDialog();
                            TimersStart();
                        }
                    )
                    );

                    theTask.Wait();
                }
            }
        }

        /// <summary>
        /// Imports accounting data from the current printer. The online check blocks until the
        /// status is known, and offline or missing printers are skipped. inLogFileProcessing stops
        /// a second import from starting while one is running. Job files go to a folder named after
        /// the MAC address with its colons removed.
        /// </summary>
        public void UpdatePrinterAccountingInfo()
        {
            lastAcountingUpdate = DateTime.Now;

            PRINTERSTATUS s = taltaDor.GetPrinterOnlineStatusAndWait();

            if (s == PRINTERSTATUS.PRINTER_NOT_FOUND || s == PRINTERSTATUS.PRINTER_OFF_LINE)
            {
                return;
            }
            {
                if (!inLogFileProcessing)
                {
                    inLogFileProcessing = true;
                    string macstr = currentPrinterInfo.macAddress.Replace(":", "");
                    string tempDataFolder = Path.Combine(printersFolder, macstr);
                    CreatePrinterMacAddressFolder(currentPrinterInfo);

                    printerMacInfo.macAddress = currentPrinterInfo.macAddress;

                    int lastJobNumber = 0;
                    // A fixed literal is sent unless a stored password exists and passSet is true,
                    // in which case the decrypted password is used.
                    string pwd = "dummy";
                    if (!String.IsNullOrEmpty(printerMacInfo.printerPasswordSec) && (printerMacInfo.passSet == true))
                    {
                        pwd = SecString.Decrypt(printerMacInfo.printerPasswordSec);
                    }
                    lastJobNumber = TaltaDor.MfpPrinter_UpdateAccountingInfo(tempDataFolder, pwd, printerMacInfo.lastRetrievedJobNumber);

                    // A return of -1 means the retrieval failed, so no merge or save happens and
                    // lastRetrievedJobNumber is left unchanged.
                    if (lastJobNumber != -1)
                    {
                        if (SWLog.enbleLogging)
                        {
                            SWLog.WriteEntry(SWlogPath, "MfpPrinter_UpdateAccountingInfo - Completed", true);
                        }
                        // now process the data with fgroll etc
                        UpdateMFPLogForWithPrinterInfo(tempDataFolder, printerMacInfo.lastRetrievedJobNumber, lastJobNumber);
                        if (SWLog.enbleLogging)
                        {
                            SWLog.WriteEntry(SWlogPath, "UpdateMFPLogForWithPrinterInfo - Completed", true);
                        }
                        SaveLastPrinterInfo(currentPrinterInfo);
                        if (SWLog.enbleLogging)
                        {
                            SWLog.WriteEntry(SWlogPath, "SaveLastPrinterInfo - Completed", true);
                        }
                    }
                    inLogFileProcessing = false;
                }
            }
        }

        /// <summary>
        /// Merges job files start.txt to end.txt from tempDataFolder into monthly extended logs.
        /// For start 10 and end 14 the loop reads jobs 10 to 14, and the loop variable finishes at
        /// 15, so lastRetrievedJobNumber becomes 14. If end is not greater than start, nothing is
        /// read.
        /// </summary>
        void UpdateMFPLogForWithPrinterInfo(string tempDataFolder, int start, int end)
        {
            if (end <= start)
            {
                return;
            }

            string fName = "";
            LogFiles logfile = new LogFiles();

            extendedInfoList exInfo = new extendedInfoList();
            extendedLogInfo exLogInfo = null;
            bool saveDataNeeded = false;

            int number;
            for (number = start; number <= end; number++)
            {
                exLogInfo = null;
                // Each job is read from its own file, named after its job number.
                string fileString = Path.Combine(tempDataFolder, number.ToString() + ".txt");
                try
                {
                    if (File.Exists(fileString))
                    {
                        using (StreamReader reader = new StreamReader(fileString))
                        {
                            string line1 = reader.ReadLine();
                            // The first line is a comma-separated header. Only files whose header
                            // includes job_time_at_processing are processed; the column's position
                            // selects the matching field on the second line.
                            if (line1 != null && line1.Contains("job_time_at_processing"))
                            {
                                string[] headerpieces = line1.Split(new Char[] { ',' });
                                int hnum = Array.FindIndex(headerpieces, item => item == "job_time_at_processing");
                                if (hnum != -1)
                                {
                                    string line2 = reader.ReadLine();
                                    reader.Close();
                                    // The file is deleted as soon as its data line is read, before
                                    // parsing, so a job that then fails to parse is not read again
                                    // on a later import.
                                    File.Delete(fileString);
                                    if (line2 != null)
                                    {
                                        string[] datapieces = line2.Split(new Char[] { ',' });
                                        if (datapieces.Length > hnum)
                                        {
                                            // The timestamp is read as fourteen digits at fixed
                                            // offsets: year (4), month, day, hour, minute and
                                            // second (2 each). A shorter or non-numeric field
                                            // throws, and the catch below skips that job.
                                            string fullDateTimeStr = datapieces[hnum];
                                            string year = fullDateTimeStr.Substring(0, 4);
                                            string month = fullDateTimeStr.Substring(4, 2);
                                            string day = fullDateTimeStr.Substring(6, 2);
                                            string hour = fullDateTimeStr.Substring(8, 2);
                                            string minute = fullDateTimeStr.Substring(10, 2);
                                            string sec = fullDateTimeStr.Substring(12, 2);
                                            int cyear = int.Parse(year);
                                            int cmonth = int.Parse(month);
                                            int cday = int.Parse(day);
                                            int chour = int.Parse(hour);
                                            int cmin = int.Parse(minute);
                                            int csec = int.Parse(sec);

                                            // Only year and month are used to pick the log file,
                                            // so every job from the same month goes to the same
                                            // monthly file.
                                            DateTime recoredateTime = new DateTime(cyear, cmonth, 1);

                                            string file = logfile.GetExtendedDatafileName(recoredateTime);
                                            // When the month file changes and unsaved entries
                                            // exist, the previous month is saved and cleared.
                                            // lastRetrievedJobNumber then records the first job of
                                            // the new month.
                                            if (file != fName)
                                            {
                                                if (saveDataNeeded)
                                                {
                                                    logfile.SaveExList(fName, exInfo); // save existing data    
                                                    exInfo.exInfoList.Clear();
                                                    printerMacInfo.lastRetrievedJobNumber = number;
                                                }
                                                // this is a new month - output the existing data
                                            }
                                            bool alreadyContains = false;
                                            if (File.Exists(file))
                                            {
                                                // On switching to an existing month file, its stored
                                                // entries are loaded into exInfo, so duplicates and
                                                // app-logged jobs from earlier imports can be
                                                // matched.
                                                if (fName != file)
                                                {
                                                    if (logfile.ExtendedLogCreateXMLForStoteredInfo(recoredateTime))
                                                    {
                                                        exInfo.exInfoList.Clear();
                                                        logfile.ExtendedAllLogGetInfo(cyear, cmonth, ref exInfo, false);
                                                        saveDataNeeded = false;
                                                    }
                                                }
                                                string jobnum = number.ToString();
                                                // The duplicate check runs only when the header has
                                                // a job_record_number column. It compares that
                                                // month's stored record numbers against this file's
                                                // job number.
                                                if (Array.FindIndex(headerpieces, item => item == "job_record_number") != -1)
                                                {
                                                    for (int j = 0; j < exInfo.exInfoList.Count; j++)
                                                    {
                                                        {
                                                            if (!String.IsNullOrEmpty(exInfo.exInfoList[j].job_record_number))
                                                            {
                                                                if (jobnum == exInfo.exInfoList[j].job_record_number)
                                                                {
                                                                    alreadyContains = true;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                if (!alreadyContains)
                                                {
                                                    exLogInfo = null;
                                                    // A printer job named like "MFP 42" is matched to an
                                                    // untouched entry with jobnum "42" on the same day
                                                    // whose type is the sent-to-printer string. The
                                                    // printer data then fills in that existing entry
                                                    // instead of creating a new one.
                                                    if (line1.Contains("job_description"))
                                                    {
                                                        int ind = Array.FindIndex(headerpieces, item => item == "job_name");
                                                        if (ind != -1)
                                                        {
                                                            string mfpStr = datapieces[ind];
                                                            if (mfpStr != null)
                                                            {
                                                                if (mfpStr.StartsWith("MFP"))
                                                                {
                                                                    for (int j = 0; j < exInfo.exInfoList.Count; j++)
                                                                    {
                                                                        if (("MFP " + exInfo.exInfoList[j].jobnum == mfpStr) &&
                                                                        (exInfo.exInfoList[j].time.Year == cyear) &&
                                                                        (exInfo.exInfoList[j].time.Month == cmonth) &&
                                                                        (exInfo.exInfoList[j].time.Day == cday) &&
                                                                        (exInfo.exInfoList[j].jobType == SmartWorks_MFP6.Properties.Resources.SentToPrinterString) &&
                                                                        (exInfo.exInfoList[j].touched == false))
                                                                        {
                                                                            exLogInfo = exInfo.exInfoList[j];
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                }

                                            }
                                            if (!alreadyContains)
                                            {
                                                // Without such a match, a new entry typed as
                                                // external is created with the full timestamp and
                                                // added to the current month's list.
                                                if (exLogInfo == null)
                                                {
                                                    exLogInfo = new extendedLogInfo();
                                                    DateTime cDateTime = new DateTime(cyear, cmonth, cday, chour, cmin, csec);
                                                    exLogInfo.time = cDateTime;
                                                    exLogInfo.jobType = SmartWorks_MFP6.Properties.Resources.ExternalString;
                                                    exInfo.exInfoList.Add(exLogInfo);

                                                }
                                                exLogInfo.printerName = currentPrinterInfo.spoolerName;
                                                exLogInfo.printerMacAddress = currentPrinterInfo.macAddress;
                                                // touched marks an entry that has already received
                                                // printer data, so a later file with the same job
                                                // name cannot merge into it again.
                                                exLogInfo.touched = true;
                                                saveDataNeeded = true;
                                                SetPrinterValuesInExRef(headerpieces, datapieces, ref exLogInfo);
                                            }

                                            fName = file;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {

                }
            }

            // Whatever is still unsaved for the last month is written here. fName is the file of
            // the last successfully parsed job.
            if ((exInfo.exInfoList.Count != 0) & saveDataNeeded)
            {
                logfile.SaveExList(fName, exInfo); // save existing data    
            }
            // After the loop, number is end + 1, so this stores end as the last job retrieved.
            if (number > 0)
            {
                printerMacInfo.lastRetrievedJobNumber = number - 1;
            }
        }

    }
    #endregion
}

/*
 * Holds the session state of a scan, copy and print front end and drives the scanner and printer
 * through the taltaDor object. A one-minute UI timer applies an idle timeout: it resets preview,
 * batch and sets options, then goes home and logs off or shuts down. A scanner tick polls whether
 * the scanner is online and has media, and builds the media-width text. OnGoButton routes each
 * press into cancel, end-of-sequence dialogs, print or edit of an open file, multipage scanning,
 * copy-to-print or a plain scan. Scan file names come from the preset's folder, "~" user-folder
 * ids, USB or a local temp folder, and FADGI colour profiles are kept in one folder per scanner
 * identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using System.IO;
using System.Windows.Threading;
using System.Threading;
using System.Reflection;

using System.Security.Principal;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices;


using System.Management;
using SmartWorks_MFP6.Controls;
using System.Xml.Serialization;
using SmartWorks_MFP6.Views;
using System.DirectoryServices.Protocols;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        // Instance variables...

        // String
        private string settingsFolder;
        /// <summary>
        /// Log target passed to every SWLog.WriteEntry call in this class.
        /// </summary>
        public string startuplog;

        // object references
        public User currentUser;

        // status
        private APP_STATUS appStatus;
        /// <summary>
        /// Fallback folder that GetScanPathFolder switches to when the access check on the chosen
        /// scan folder fails.
        /// </summary>
        private string appDefaultScanPath;

        // time
        public TimeSpan currentTimeOffset;

        // idle loss
        private DateTime lostFocusTime;
        /// <summary>
        /// Set by OnDeactivated and cleared by OnActivated; OnTimerTick uses it with lostFocusTime
        /// to measure idle time while the window is inactive.
        /// </summary>
        private bool appDeactivated = false;
        /// <summary>
        /// Built from appSettings.TimeOutMins in SetupUITimer and compared in seconds against every
        /// idle measure in OnTimerTick.
        /// </summary>
        private TimeSpan timeOutSpan;

        /// <summary>
        /// Stamped when a scan is started, so in batch mode the timeout counts from the last scan
        /// rather than from the last user input.
        /// </summary>
        private DateTime lastScanTime;

        /// <summary>
        /// Refreshed on every scanner tick while media is present, and replaced by the nearest
        /// standard paper width when the preset snaps to paper width.
        /// </summary>
        public double autoWidthInches;
        public double autoWidthOffsetInches;

        /// <summary>
        /// Updated on each scanner tick, but only while media is detected.
        /// </summary>
        private bool scannerButtonPressed;

        public bool usbStickAvailble;

        /// <summary>
        /// multiPdfActive marks an open multipage document; multiPdfPgNum counts its pages, rising
        /// by one per completed scan in ScanComplete, falling by one on a rescan and going back to
        /// 0 on complete or cancel.
        /// </summary>
        public bool multiPdfActive;
        public int multiPdfPgNum;

        /// <summary>
        /// Set by SetMultiPDFRescan and read and cleared by the next multipage Go press, so a
        /// rescan request applies to one scan only.
        /// </summary>
        public bool multipdfScanLastPage;

        /// <summary>
        /// Turned on by CheckForFADGI from the command line; when false, no FADGI folders are made
        /// and the profile path stays empty.
        /// </summary>
        public bool allowFADGI;

        /// <summary>
        /// Computed by CheckForGhostScript from the installed update version or a marker file.
        /// </summary>
        private bool allowGhostScript;

        /// <summary>
        /// Becomes true only through SetToSpecailVersionTX130Only and is never cleared here.
        /// </summary>
        private bool TX1300Only;



        
        /// <summary>
        /// Path the scanner actually writes to: either a file in settingsFolder\temp or, when no
        /// local temp copy is used, the same value as actualScanPath.
        /// </summary>
        public string lastScanFilePath;
        /// <summary>
        /// Final destination path chosen by GetScanFilePath, before any redirection to the local
        /// temp folder.
        /// </summary>
        private string actualScanPath;

        /// <summary>
        /// Used as the scan folder in place of the preset's folder whenever usbStickAvailble is
        /// true.
        /// </summary>
        string usbFolder;

        private Preset currentPreset;

        /// <summary>
        /// State of the file opened for print or edit; the preview path reads the format and the
        /// resolution of pages[0] only.
        /// </summary>
        public bool fileopenForPrintIsMultipage;
        public bool fileOpenEdit;
        public TELSALIA.Logic.TaskWrapper.File.FileDocumentInfo openFileInfo; 
        public string openFilename;

        public bool batchModeActive;

        // embedded
        private bool isEmbedded;

        // application settings
        public AllUsersSettings appSettings;
        public Presets presets;

        // UI Timer
        private DispatcherTimer UITimer;


        // FADGI profile
        private string _fadgiProfilePath;


        /// <summary>
        /// Zero-based page indexes to print when the open file is multipage.
        /// </summary>
        private List<int> multiPagePrintPageList = new List<int>();
        /// <summary>
        /// Every scan file named while sets mode is on; ClearSetsPrinting deletes these files and
        /// empties the list.
        /// </summary>
        public List<string> setsFileList = new List<string>();

        /// <summary>
        /// Last folder GetScanPathFolder resolved. It is compared with the fallback folder to
        /// detect a change, and an empty value (see ResetFolderCheck) suppresses the change notice.
        /// </summary>
        private string lastFolderCheckStr;

        public PrinterInfo currentPrinterInfo;


        private TaltaDor taltaDor;


        /// <summary>
        /// Read by the scanner tick, the Go button handler and DeActivateBatchMode to pick what a
        /// press or a tick does.
        /// </summary>
        private SCANNERSTATUS scannerStatus;

        /// <summary>
        /// //////////////////////////////
        /// Setups
        /// </summary>

        private void SetupUITimer()
        {
            // The timer is stopped before its interval changes and then restarted, so new settings
            // take effect from a fresh start. The timeout is checked once a minute: with
            // TimeOutMins = 5, the reset happens on the first tick after more than 300 idle
            // seconds, that is between 5 and 6 minutes of idleness.
            UITimer.Stop();

            timeOutSpan = new TimeSpan(0, appSettings.TimeOutMins, 0);


            TimeSpan mins = new TimeSpan(0, 1, 0);
            UITimer.Interval = mins;

           
            UITimer.Start();

        }
   


        /// <summary>
        /// Records when the app lost focus; OnTimerTick measures the idle time from this moment
        /// while appDeactivated stays true.
        /// </summary>
        protected override void OnDeactivated(EventArgs e)
        {

            lostFocusTime = DateTime.Now;
            appDeactivated = true;

              base.OnDeactivated(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            // Returning to the app stops the focus-loss measure; the other idle measures in
            // OnTimerTick then apply.
            appDeactivated = false;

            base.OnActivated(e);

        }


        /// <summary>
        /// Static flag holding whether this tick has reached the timeout; it is cleared at the
        /// start of every tick.
        /// </summary>
        static private bool t1;

        private void OnTimerTick(object sender, EventArgs e)
        {

            // There are three idle measures. Time since focus loss applies only outside batch
            // mode, time since the last scan applies in batch mode whether focused or not, and
            // system input idle time from UserActivityFilter applies otherwise.
            t1 = false;

            // multipdf is a variation on batchmode...
            if (appDeactivated&& !batchModeActive)
            {

                // Example: focus lost 400 seconds ago with a 5-minute timeout gives 400 > 300, so
                // the reset runs on this tick.
                TimeSpan diff = DateTime.Now - lostFocusTime;

                if (diff.TotalSeconds> timeOutSpan.TotalSeconds)
                {
                    t1 = true;
                }
            }
            else if(batchModeActive)
            {
                TimeSpan diff = DateTime.Now - lastScanTime;

                if (diff.TotalSeconds > timeOutSpan.TotalSeconds)
                {
                    // multiPdfActive must be cleared before DeActivateBatchMode, which does
                    // nothing while a multipage document is active.
                    multiPdfActive = false; // cancel MPDF
                    t1 = true;
                    DeActivateBatchMode();
                }
            }
            else
            {
                // standard idle method

                IdleTimeInfo info = UserActivityFilter.GetIdleTimeInfo();


                if (info.IdleTime.TotalSeconds> timeOutSpan.TotalSeconds)
                {
                    t1 = true;
                }
            }

            // A scan in progress always overrides the timeout, whichever measure triggered it.
            if (GetScannerStatus() == SCANNERSTATUS.SCANNER_SCANNING)
            {
                t1 = false;
            }


            if (t1)
            {
                // On timeout, preview, batch and keep-preview go back to their defaults, and sets
                // and multipage are switched off.
                appSettings.previewOn = appSettings.defaultPreviewModeOn;
                appSettings.batchModeOn = appSettings.defaultBatchModeOn;
                appSettings.setsOn = false;
                appSettings.keepPreview = appSettings.defaultKeepPreview;
                multiPdfActive = false;

                

                if (appSettings.UsersActive)
                {
                    // With user accounts the timer is stopped here and not restarted in this
                    // method; the home view is shown before logging off or shutting down.
                    UITimer.Stop();
                  

                    // need to log off when home view disappears..
                    Switcher.Switch(MyViews.VIEW_HOME);

                    if (isEmbedded)
                    {
                        EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_STANDBY, true);
                    }
                    else
                    {
                        ShowLogOn(false, true);
                        
                    }
                    
                }
                else
                {


                    // Without user accounts no log-on is needed, so only the current preset is
                    // reset before going home.
                    ResetCurrentPreset(currentPreset.type);


                    multiPdfActive = false; 

                    Switcher.Switch(MyViews.VIEW_HOME);

                    if (isEmbedded)
                    {
                        // Timers are halted before the embedded shutdown so no further tick runs
                        // during standby.
                        HaltTimers();
                        EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_STANDBY, true);
                    }

                }
            }

        }


        ///
        /// Scanner Timer Tick
        /// 

        private void OnScannerTick(object sender, EventArgs e)
        {


            // get media status..

            if (scannerStatus != SCANNERSTATUS.SCANNER_OFF_LINE && taltaDor != null)
            {
                // The whole poll is skipped once the status is offline or when no taltaDor object
                // exists; the Go button state is still refreshed at the end of every tick.
                if (taltaDor.GetScannerStatus())
                {
                    // on line..

                    bool mediaStatusOK = taltaDor.GetScannerMediaStatus();

                    // Starts as null, so a found paper name is appended with a leading space, e.g.
                    // " A1"; it stays null when no standard size matches.
                    string paperSizeString = null;

                    if (mediaStatusOK)
                    {

                        // Measured width and offset are written straight into the public fields
                        // through out parameters.
                        taltaDor.GetAutoMediaWidth(out autoWidthInches, out autoWidthOffsetInches);

                        scannerButtonPressed = taltaDor.GetScannerButtonPressed();


                        // For auto-to-paper-width presets the measured width is snapped to the
                        // nearest standard width from the enabled ISO, ANSI, ARCH and JIS B
                        // families within the tolerance. Item1 says whether one was found and
                        // Item2 is its index.
                        if(currentPreset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_AUTO_TO_PAPER_WIDTH)
                        {
                            // get paper size info
                            PaperSizesList paperSizeList = new PaperSizesList();

                            // get width parameters
                            Tuple<bool, int, double> res = paperSizeList.GetNearestPaperWidth(autoWidthInches, appSettings.autoToPaperSizeToleranceInches , appSettings.papersizesISOActive, appSettings.papersizesANSIActive, appSettings.papersizesARCHActive,appSettings.papersizesJISBActive);

                            if(res.Item1)
                            {
                                PaperSizesList.PaperSizes nearestPs = paperSizeList.getPaperSizes(res.Item2);

                                if(nearestPs != null)
                                {

                                    paperSizeString = paperSizeString + " " + nearestPs.paperName;

                                    // The displayed width becomes the standard width, so the
                                    // number shown matches the paper name.
                                    autoWidthInches = nearestPs.getWidthInInches();
                                }  

                            }
                        }

                        // A width of 0 means no width is available; the status shows media present
                        // with no text.
                        if (autoWidthInches == 0)
                        {
                            SetScannerStatus(SCANNERSTATUS.SCANNER_ON_LINE_HAS_MEDIA, null);
                        }
                        else
                        {
                            string mediaString = null;

                            // Millimetres use format "#" and inches "#.#": 24.5 inches shows as
                            // "622" mm (24.5 × 25.4 = 622.3) or as "24.5" inches.
                            if (GetUsesMM())
                            {
                                mediaString = (autoWidthInches * 25.4).ToString("#") + " " + global::SmartWorks_MFP6.Properties.Resources.mmString;
                            }
                            else
                            {
                                mediaString = autoWidthInches.ToString("#.#") + " " + global::SmartWorks_MFP6.Properties.Resources.InchesString;
                            }

                            if(paperSizeString != null)
                            {
                                mediaString = mediaString + " " + paperSizeString;
                            }



                            // For auto-size presets with scanner auto size turned off, the text is
                            // blanked to an empty string rather than null.
                            if(currentPreset.paperSize== PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE || currentPreset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_AUTO_TO_PAPER_WIDTH )
                            {
                                if(!appSettings.useScannerAutoSize)
                                {
                                    mediaString = "";
                                }

                            }



                            SetScannerStatus(SCANNERSTATUS.SCANNER_ON_LINE_HAS_MEDIA, mediaString);
                        }
                    }
                    else
                    {
                        SetScannerStatus(SCANNERSTATUS.SCANNER_ON_LINE_NO_MEDIA, null);
                    }

                }
                else
                {
                    // off line...
                    SetScannerStatus(SCANNERSTATUS.SCANNER_OFF_LINE, null);
                }




            }

            Switcher.SetGoButtonStatus(currentPreset.type);


        }


        /// <summary>
        /// OnScanComplete
        /// </summary>

        public void OnScanComplete()
        {
            // Queues ScanComplete on the application's dispatcher, so the state and status changes
            // run on the UI thread whichever thread calls this.
            this.Dispatcher.BeginInvoke(new ScanCompleteEvent(ScanComplete));

        }

        private void ScanComplete()
        {

            // Each completed page of an open multipage document advances the page counter, and the
            // file name display is told to refresh.
            if (multiPdfActive)
            {
                multiPdfPgNum+=1;
                ScanFileNameUpdater.ScanFileNameChanged();
            }

            SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE, null);

            
        }


        /// <summary>
        /// Next Log Number
        /// </summary>
        /// <returns></returns>
        /// 
        public int GextNextLogNumber()
        {
            // Increments the job number held in appSettings before returning it, so starting from
            // 0 the first call returns 1.
            appSettings.jobNumber += 1;
            return appSettings.jobNumber;
        }

        /// <summary>
        /// OpenEditFileToPreview
        /// </summary>
        /// <returns></returns>
        /// 
        public bool OpenEditFileToPreview()
        {
            // Editing handles single pages only; a multipage file shows a message, clears
            // fileOpenEdit and returns false without opening a preview.
            if(openFileInfo.pageCount > 1)
            {
                fileOpenEdit = false;

                BaseMessageDialog.ShowDialog(global::SmartWorks_MFP6.Properties.Resources.CannotEditMultipageDocumentString, false, true);

                return false;
            }
                 
            // single page only for edit..
            taltaDor.FileOpenToPreview(openFilename, openFileInfo.format, openFileInfo.pages[0].resolution);

            return true;

        }





        /// <summary>
        /// FADGI Settings
        /// </summary>
        internal int GetFADGIScanBrightness()
        {
            // Fixed values; the FADGI and standard brightness and gamma getters return the same
            // numbers.
            return 5;

        }

        internal double GetFADGIScanGamma()
        {
            return (double)1.7;   

        }

        internal int GetStandardScanBrightness()
        {
            return 5;  

        }

        internal double GetStandardScanGamma()
        {
            return (double)1.7;

        }

        internal string GetFADGIProfile()
        {
            // The profile path is resolved lazily: an empty path triggers the full scanner lookup
            // in SetFadgiProfile().
            if(fadgiProfilePath == string.Empty)
            {
                SetFadgiProfile();
            }
            return fadgiProfilePath;

        }

        internal string GetFadgiOutputProfile()
        {
            // The output ICC profile is expected in the same folder as the executing assembly.
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "AdobeRGB1998.icc");
        }

        private string fadgiProfilePath
        {
            get => _fadgiProfilePath;
            set => _fadgiProfilePath = value;
        }


        /// <summary>
        /// Both the device-side FADGI files and, unless disabled by the argument, the input ICC
        /// profile file must be present.
        /// </summary>
        internal bool CheckForFadgiFiles(bool checkForICCprofile = true)
        {
            if (!taltaDor.CheckForRequiredFadgiFiles())
                return false;

            if (checkForICCprofile && File.Exists(GetFADGIProfile()) == false )
                return false;

            return true;
        }


        private string GetFadgiFolder(string id)
        {

            // Returns an empty string when FADGI is not allowed; otherwise it returns
            // settingsFolder\<id>, creating the settings folder and the id subfolder when they are
            // missing.
            string settingsFolder = string.Empty;

            if (allowFADGI)
            {

                settingsFolder = GetSettingsFolder();


                if (!Directory.Exists(settingsFolder))

                {
                    Directory.CreateDirectory(settingsFolder);
                }

                // create a subfolder based on the machine id (the SC1600 or SC5000 id)

                settingsFolder = Path.Combine(settingsFolder, id.ToString());

                if (!Directory.Exists(settingsFolder))
                {
                    Directory.CreateDirectory(settingsFolder);
                }
            }

            return settingsFolder;
        }

        /// <summary>
        /// 
        /// and now a profile path per id...
        /// </summary>

        internal void SetFadgiProfile(long id)
        {
            // Points the profile at settingsFolder\<id>\fadgi.icm and loads the last calibration
            // type from <id>.xml. Folder, file or XML errors are logged and swallowed, and the
            // presets below are updated in every case.
            if (allowFADGI)
            {

                try
                {
                    string settingsFolder = GetFadgiFolder(id.ToString());

                    fadgiProfilePath = Path.Combine(settingsFolder, "fadgi.icm");

                    // per id..


                    string lastUsedScannerInfo = Path.Combine(settingsFolder, id.ToString() + ".xml");


                    LoadLastUsedScannerInfo(lastUsedScannerInfo);

                }
                catch
                {
                    SWLog.WriteEntry(startuplog, "SetFadgiProfile error-" + id.ToString(), false);
                }


              
            }
            else
                fadgiProfilePath = string.Empty;


            if (presets != null && presets.PresetsList.Count > 0)
            {
                // Every FADGI preset receives the profile path except RAW_TIF presets, whose input
                // profile is set to empty.
                foreach (Preset preset in presets.PresetsList)
                {
                    if (preset.type == PresetType.FADGI_PRESET)
                    {
                        if (preset.scanFileType != InternalFileType.RAW_TIF)
                            preset.inputIccProfile = fadgiProfilePath;
                        else
                            preset.inputIccProfile = string.Empty;

                    }
                }
            }
        }

        private void WriteScannerIccInfo(string lastUsedScanner, string targetType)
        {
            string settingsFolder = GetFadgiFolder(lastUsedScanner);

            // per id..     
            string lastUsedScannerInfo = Path.Combine(settingsFolder, lastUsedScanner + ".xml");

            FadgiScannerInfo fadgiScannerInfo = new FadgiScannerInfo();

            // Maps the target type string to a calibration type; an unlisted string leaves the
            // type at the default of a new FadgiScannerInfo.
            switch (targetType)
            {
                case "IT8_FADGI":
                    fadgiScannerInfo.type = COLOUR_CALIBRATION_TYPE.IT8_FADGI_PROFILE;
                    break;
                case "IT8_2_FADGI":
                    fadgiScannerInfo.type = COLOUR_CALIBRATION_TYPE.IT8_2_FADGI_PROFILE;
                    break;
                case "DL1_FADGI":
                    fadgiScannerInfo.type = COLOUR_CALIBRATION_TYPE.DL1_SCANNER_PROFILE;
                    break;
            }

            XmlSerializer serializer = new XmlSerializer(typeof(FadgiScannerInfo));

            // File.Create replaces any earlier XML for this scanner, so only the latest
            // calibration type is kept.
            using (var writer = File.Create(lastUsedScannerInfo))
                serializer.Serialize(writer, fadgiScannerInfo);

        }

        /// <summary>
        /// Does nothing when the file is missing; a deserialization error propagates to the caller,
        /// which in SetFadgiProfile(long) is caught and logged.
        /// </summary>
        private void LoadLastUsedScannerInfo(string  lastUsedScannerInfo)
        {

            // get the last used colour calibration type..
            if (File.Exists(lastUsedScannerInfo))
            {

                using (var stream = File.OpenRead(lastUsedScannerInfo))
                    if (stream != null)
                    {
                        XmlSerializer deSerializer = new XmlSerializer(typeof(FadgiScannerInfo));
                        FadgiScannerInfo fadgiscannerInfo = (FadgiScannerInfo)deSerializer.Deserialize(stream);
                        if (fadgiscannerInfo != null)
                        {
                            appSettings.lastUsedCalibrationType = fadgiscannerInfo.type;
                        }
                    }
            }
        }


   

        public void SetFadgiProfile()
        {
            // Finds the scanner identity by opening the scanner directly, which needs the network
            // scanner search closed first. Models 95 and 96 use the identifier read from the
            // device, other nonzero models use the last used id, and model 0 sets nothing. A
            // failed open or any exception falls back to the last used id.
            SWLog.WriteEntry(startuplog, "Set fadgi profile", true);
            // no scanner seen yet (lastUsedScanner "") is id 0, a scanner that can't be identified
            long.TryParse(appSettings.lastUsedScanner, out long lastUsedScannerId);
            try
            {
                

                // need to close the scanner...
                if (taltaDor != null)
                {
                    CloseScannerSearch();
                }


                SWLog.WriteEntry(startuplog, "Set fadgi profile - CloseScannerSearch ok", true);

                // it needs to be internal BEFORE starting..
                if (allowFADGI)
                {

                    SWLog.WriteEntry(startuplog, "TaltaDor.Utils_OpenScanner()", true);
                    if (TaltaDor.Utils_OpenScanner())
                    {
                        SWLog.WriteEntry(startuplog, "TaltaDor.Utils_OpenScanner()", true);

                        int scannerModel = TaltaDor.Utils_GetScannerModel();

                        SWLog.WriteEntry(startuplog, "Scanner Model" + scannerModel.ToString(), true);

                        if (scannerModel == 95 || scannerModel == 96)

                        {
                            long  id = TaltaDor.Utils_GetScannerIdentifier();

                            SetFadgiProfile(id);
                        }
                        else
                        {
                            if (scannerModel != 0)
                            {
                                // the last one...


                                SWLog.WriteEntry(startuplog, "SetFadgiProfile lastUsedScanner", false);
                                SetFadgiProfile(lastUsedScannerId);
                            }

                            // This return skips the Utils_CloseScanner and ReOpenScannerSearch
                            // calls below, so those run only after the device-identifier case or a
                            // failed open.
                            return;
                        }

                    }
                    else
                    {
                        // most likely a user is logged on and the scanner is locked...
                        SetFadgiProfile(lastUsedScannerId);
                    }

                    TaltaDor.Utils_CloseScanner();

                    // need to re-activate the search on network scanners

                    if (taltaDor != null)
                    {
                        ReOpenScannerSearch();
                    }

                }
                else if (taltaDor != null)
                {
                    // closed above for every system, so reopened here too
                    ReOpenScannerSearch();
                }
              
            }
            catch
            {
                SetFadgiProfile(lastUsedScannerId);
            }
        }


        /// <summary>
        /// Outside embedded mode it returns false without changing allowFADGI. The switch must
        /// match "/enablefadgi" exactly, case included, since Contains on the argument array uses
        /// ordinal string equality, and the flag is only ever set to true here.
        /// </summary>
        private bool CheckForFADGI()
        {
            // only applicable in embedded mode
            if (isEmbedded == false)
                return false;

            // invoked with command line switch
            if (Environment.GetCommandLineArgs().Contains("/enablefadgi"))
            {
                allowFADGI = true;

            }



            return allowFADGI;

        }

        internal void InvokeProfileScanComplete()
        {
            // Raises the profile-target event only when a handler is attached.
            ProfileTargetScanComplete?.Invoke();

        }

       
        

        /// <summary>
        /// GS Reader..
        /// </summary>

        private void CheckForGhostScript()
        {
            SWLog.WriteEntry(startuplog, "*******CheckForGhostScipt****", false);

            string updateVersionPath = @"U:\Users\mfpuser\gssystem\images\updateversion";


            // Reads the version from the first line of the update file. For example
            // "GSC7152W_update_1.0.6.cif" becomes "1.0.6" once the 16-character prefix and ".cif"
            // are removed, giving major 1, minor 0, build 6.
            allowGhostScript = false;
            // check the last file update to see if it is 1.0.6 or higher
            try
            {

                using (StreamReader reader = new StreamReader(updateVersionPath))
                {

                    string content = reader.ReadLine();

                    if (content.Contains("GSC7152W_update_"))
                    {
                        // Remove(0, 16) drops the first 16 characters, which is the length of the
                        // prefix checked just above.
                        content = content.Remove(0, 16);
                    }

                    int len = content.Length;

                    if (content.Contains(".cif") && len > 4)
                    {


                        // Removes the last four characters on the assumption that ".cif" ends the
                        // line.
                        content = content.Remove(len - 4, 4);

                     


                        // Fewer than three dot-separated parts, a non-numeric part, an empty file
                        // or a missing file all throw, and the catch leaves GhostScript disabled.
                        string[] nos = content.Split('.');

                        int major = 0, minor = 0, build = 0;

                        major = int.Parse(nos[0]);
                        minor = int.Parse(nos[1]);
                        build = int.Parse(nos[2]);

                        // The threshold is version 1.0.6: 2.0.0 and 1.1.0 pass, 1.0.6 passes on
                        // the build number, and 1.0.5 fails.
                        if (major > 1)
                        {
                            allowGhostScript = true;                          
                        }
                        else if (major == 1)
                        {
                            if (minor > 0)
                            {
                                allowGhostScript = true;
                               
                            }
                            else if(build >= 6)
                            {
                                allowGhostScript = true;
                                
                            }
                        }
                    }

                }
            }
            catch
            {
                allowGhostScript = false;

            }

            if (allowGhostScript == false)
            {
                // A marker file enables the GhostScript reader whatever version was found.
                if (File.Exists(@"U:\Users\mfpuser\gssystem\ghostscriptenabled"))
                {
                    allowGhostScript = true;
                    
                }
            }
        }

        internal bool IsTX1300Version()
        {
            return TX1300Only;
        }

        internal void SetToSpecailVersionTX130Only()
        {
            TX1300Only = true;
        }
        internal bool IsGhostSciptReaderActive()
        {
            SWLog.WriteEntry(startuplog, "IsGhostSciptReaderActive - " + allowGhostScript.ToString(), false);
            
            return allowGhostScript;
        }


        /// <summary>
        /// Rebuilds the list as the zero-based indexes of the true entries: [true, false, true]
        /// gives {0, 2}.
        /// </summary>
        public void SetPrintPageList(bool[] pageOnOffList)
        {
            multiPagePrintPageList.Clear();

            for (int pg = 0; pg < pageOnOffList.Length; pg++)
            {
                if (pageOnOffList[pg] == true)
                {
                    multiPagePrintPageList.Add(pg);
                }
            }

        }

        public void SetPrintPageList(List<int> pageList)
        {
            // Stores the caller's list object itself, so changes the caller makes later also
            // change the pages printed.
            multiPagePrintPageList = pageList;

        }

        /// <summary>
        /// //////////////////////////////
        /// COMMANDS
        /// </summary>

        internal void OnGoButton(bool batchGo)
        {
            // set job cancelled flag to false..
            TaltaDor.jobCancelled = false;

            // While busy, the Go button acts as Stop: it disables itself, leaves batch mode,
            // cancels the job and marks the scan complete. Otherwise the press ends a waiting
            // sequence, checks the printer, handles print and edit of an open file, or starts a
            // multipage, copy or plain scan.
            if(appStatus == APP_STATUS.APP_STATUS_BUSY)
            {
                Switcher.DisableGoButton();  // only once...
                // stop..

                batchModeActive = false;

                taltaDor.CancelJob();


                SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE, null);


                return;
            }

            // we should do a stop action here...

            if (scannerStatus  == SCANNERSTATUS.SCANNER_AWAITING_MEDIA && !batchGo)
            {
                // A press while the scanner waits for media, other than a batch continuation, asks
                // whether to end the sequence. OnEndMultiPDF always returns true; OnEndSets
                // returns false for rescan and scan-next, and then execution falls through to
                // start another scan.
                bool endSequence = true;

                
                if (multiPdfActive)
                {

                    endSequence = OnEndMultiPDF();
                }
                else if (appSettings.setsOn && currentPreset.type== PresetType.COPY_PRESET )
                {
                    endSequence = OnEndSets();
                    
                }

                if (endSequence == true)
                {
                    DeActivateBatchMode();
                    SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE, null);


                    return;
                }

            }



            // for embedded only..
            if (appSettings.printerStatusMonitoring == false && currentPreset.type != PresetType.EDIT_PRESET && currentPreset.type != PresetType.SCAN_PRESET && currentPreset.type != PresetType.LONG_SCAN_PRESET && currentPreset.type != PresetType.FADGI_PRESET)
            {
                // Printing presets check the printer before anything else when status monitoring
                // is off; scan, long scan, FADGI and edit presets skip the check.
                if (CheckPrinterStatusBeforeFunction() == false)
                {
                    return;
                }

            }


            bool handleFunction = true;
            bool setScanPath = true;

            // Edit, and continuing pages of an open multipage document, skip the accounting dialog
            // and the scan path and logging step.
            if (currentPreset.type == PresetType.EDIT_PRESET)
            {
                handleFunction = false;
                setScanPath = false;
            }

            if(multiPdfActive && !batchGo)
            {
                handleFunction = false;
                setScanPath = false;
            }

            if(handleFunction)
            {
                ShowAccountingInfoDia();


            }


            // now the actual scanning starts....
            if (setScanPath)
            {
                // Destination path and log entry are created before the function runs, for every
                // function that needs a scan path.
                actualScanPath = GetScanFilePath();


                LogFiles logFiles = new LogFiles();
                logFiles.Init();
                logFiles.AddInfo(currentPreset);
            }

            // print and edit operate as currently..
            if (currentPreset.type == PresetType.EDIT_PRESET || currentPreset.type == PresetType.PRINT_PRESET)
            {


                // the only function which actually uses the preview flag for prints...
                if (currentPreset.type == PresetType.EDIT_PRESET || appSettings.previewOn)
                    {
                    // open a preview for the file..

                    // single page only in edit...
                    if (openFileInfo.pageCount > 1)
                    {
                        BaseMessageDialog.ShowDialog(global::SmartWorks_MFP6.Properties.Resources.CannotEditMultipageDocumentString, false, true);
                        return;
                    }


                    taltaDor.FileOpenToPreview(openFilename, openFileInfo.format, openFileInfo.pages[0].resolution);

                }else
                {

                    // init the printer...
                    InitPrinterForPrint(currentPrinterInfo, currentPreset, currentPreset.noOfCopies);



                    if (fileopenForPrintIsMultipage)
                    {
                        WaitWithViewerWindow viewer = new WaitWithViewerWindow();

                        viewer.Show();

                        // Wait() blocks the calling thread until printing finishes; the waiting
                        // viewer is shown first and closed after the wait returns.
                        Task.Run(async () =>
                        {
                            await taltaDor.PrintFilePages(viewer, openFilename, multiPagePrintPageList, openFileInfo.format, currentPreset.printScale);

                        }).Wait();

                        viewer.Close();
                    }
                    else
                    {
                        Task.Run(async () =>
                        {
                            await taltaDor.PrintFile(openFilename, openFileInfo.format, currentPreset, currentPreset.printScale, true,true);
                        }).Wait();
                    }



                }

                return;
            }
            else
            {                         

                // A new scan takes batch mode from the settings, while an open multipage document
                // always keeps batch mode on.
                if (multiPdfActive == false)
                {
                    if (appSettings.batchModeOn)
                    {
                        
                        batchModeActive = true;
                    }
                    else
                    {
                        batchModeActive = false;
                    }
                }
                else
                {
                    batchModeActive = true; // for multipdf
                }

                // Multipage file types always run as multipage and batch, whatever the batch
                // setting.
                if (IsMultipageFileType() == true)
                {
                    multiPdfActive = true;
                    batchModeActive = true;
                    // The rescan flag is read and cleared here, so it affects only this press.
                    bool scanLastPage = multipdfScanLastPage;
                    multipdfScanLastPage = false;


                    bool setScanFileName = true;


                    // first time in..
                    if (multiPdfPgNum == 0 && scanLastPage == false)
                    {
                        setScanFileName = SetLastScanName();
                    }

                    if (setScanFileName == true)
                    {
                        // The batch timeout in OnTimerTick counts from this moment.
                        lastScanTime = DateTime.Now;
                        taltaDor.ScanToMultplePDF(lastScanFilePath, appSettings.previewOn, scanLastPage, currentPreset); 
                    }
                    else
                    {
                        SetAppStatus(APP_STATUS.APP_STATUS_READY);

                        return;
                    }

                }
                else
                {
                    multiPdfActive = false;


                    // Copies without preview and outside sets mode either scan to a file and print
                    // afterwards, or scan straight to the printer, depending on
                    // PostPrintWhenCopying.
                    if (!appSettings.previewOn && currentPreset.type == PresetType.COPY_PRESET && appSettings.setsOn == false)
                    {
                        // check to see about printing while copying

                        bool printWhileScanning = false;


                        printWhileScanning = PostPrintWhenCopying(currentPreset);


                        if (printWhileScanning == true)
                        {
                            SetAppStatus(APP_STATUS.APP_STATUS_BUSY);

                            SetLastScanName();

                            taltaDor.Scan(appSettings.previewOn, printWhileScanning);

                            
                        }
                        else
                        {
                            SetAppStatus(APP_STATUS.APP_STATUS_BUSY);

                            InitPrinterForPrint(currentPrinterInfo, currentPreset, currentPreset.noOfCopies);

                            taltaDor.ScanToPrint(currentPreset, appSettings.previewOn);
                            lastScanTime = DateTime.Now;

                          
                        }

                    }else if (SetLastScanName())
                    {
                        SetAppStatus(APP_STATUS.APP_STATUS_BUSY);

                        taltaDor.Scan(appSettings.previewOn, false);
                        lastScanTime = DateTime.Now;

                    }else
                    {

                        SetAppStatus(APP_STATUS.APP_STATUS_READY);

                        return;
                    }
                    
                }
            }


            // Reached only by scan paths that did not return early.
            Switcher.SetGoButtonStatus(currentPreset.type);

        }

      
        internal bool IsEncryptedPDF(InternalFileType ft )
        {
            // Only the two encrypted PDF types count: PDFEnc and MPDFEnc.
            if(ft == InternalFileType.MPDFEnc || ft== InternalFileType.PDFEnc)
            {
                return true;
            }

            return false;
        }

        private bool PostPrintWhenCopying(Preset preset)
        {

            // Decides whether a copy must be saved first and printed afterwards instead of
            // streamed straight to the printer. Preview always returns false. Auto and full-width
            // sizes need it for auto-rotate or fit-to-roll, fixed sizes need it for any nonzero
            // rotation, and an active GhostScript auto size always needs it.
            if (appSettings.previewOn)
            {
                return false;
            }

            bool postScanPrint = false;


            if (preset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE || preset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_FULL_WIDTH || preset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_AUTO_TO_PAPER_WIDTH)
            {
                if (preset.printAutoRotate || preset.printFitToRoll)
                {
                    postScanPrint = true;
                }
            }
            else // not auto size
            {

                int rot;
                double scale;
                // Only the rotation is used here; a fixed size that needs 90 degrees of rotation
                // gives true.
                GetPrintRotationScale(preset, out rot, out scale);

                if (rot != 0)
                {
                    postScanPrint = true;
                }
            }


            if (IsGSAutoSizeActive())
            {
                postScanPrint = true;
            }

            return postScanPrint;
        }



        private bool SetLastScanName()
        {
            bool createLocalScanPath = true;

            bool folderWriteAccessOK = true;

            // Set the actual path without the version number... 
            actualScanPath = GetScanFilePath();


            // The local temp folder is used when IsUsingTempLocalDirectory returns true.
            createLocalScanPath = IsUsingTempLocalDirectory();


            if (createLocalScanPath == false)
            {
                // we are saving the scan to another directory...
                // is the user allowed access to the folder??
                folderWriteAccessOK = HasWriteAccessToFolder(actualScanPath);
            }
            else
            {
                // the local temp folder always has write access..
                folderWriteAccessOK = true;
            }



            if (folderWriteAccessOK == false)
            {
                BaseMessageDialog.ShowDialog(global::SmartWorks_MFP6.Properties.Resources.ErrorFolderAccessRights + "\n" + actualScanPath, false, true);
            }

            if (folderWriteAccessOK)
            {
                // We always need to set a special temp working file name locally

                if (createLocalScanPath)
                {
                    // now a copy local temp working file path..

                    string fname = Path.GetFileName(actualScanPath);

                    // With a single element Path.Combine returns settingsFolder + "\temp\"
                    // unchanged.
                    string tempScanFilepath = Path.Combine(new string[] { settingsFolder + @"\temp\" });

                    try
                    {
                        Directory.CreateDirectory(tempScanFilepath);
                    }
                    catch
                    {
                        folderWriteAccessOK = false;
                    }

                    lastScanFilePath = Path.Combine(tempScanFilepath, fname);

                    // The access check on the temp file's folder sets the final result, replacing
                    // any value from the folder creation attempt.
                    folderWriteAccessOK = HasWriteAccessToFolder(lastScanFilePath);

                    if (!folderWriteAccessOK) 
                    {
                        BaseMessageDialog.ShowDialog(global::SmartWorks_MFP6.Properties.Resources.ErrorFolderAccessRights + "\n" + lastScanFilePath, false, true);
                    }

                }
                else
                {
                    lastScanFilePath = actualScanPath;

                }



                if (appSettings.setsOn)
                {
                    // Each successfully named scan in sets mode is recorded for printing;
                    // SetsRemoveLastScan removes it again on a rescan.
                    setsFileList.Add(lastScanFilePath);
                }

            }

            return folderWriteAccessOK;
        }
       


        public string GetScanFilePath()
        {
            // Network destinations get the plain name (num 0) with no existence check. Local
            // destinations try num 0, 1, 2, … until the name is free: if "Scan.pdf" exists, "Scan
            // (1).pdf" is returned.
            int num = 0;
            bool fileExists = true;

            if (IsFolderStringAnID(currentPreset.scanFolder) == true)
            {
                // our user temp folders are always network folders.....
                if (GetfolderInfoFromId(currentPreset.scanFolder)?.isNetworkFolder == true)
                {
                    return GetScanFilePath(0);
                }
            }
            else if (appSettings.UsersActive)
            {
                // With user accounts a network destination comes from the user's own settings or
                // from the default scan folder; either way no numbering is done.
                if (currentUser.useNetworkFolder && currentUser.useScanFolderInfo) // we use the general scan path
                {
                    // we do not need versioning of the file here..

                    return GetScanFilePath(0);
                }
                else if (appSettings.isDefaultScanFolderNetwork)
                {
                    return GetScanFilePath(0);
                }

            }
            else if (appSettings.isDefaultScanFolderNetwork)
            {
                    return GetScanFilePath(0);
            }

            string fname;

            do
            {
                // Each attempt rebuilds the whole name, including a fresh timestamp when time
                // stamps are on.
                fname = GetScanFilePath(num);

                if (File.Exists(fname))
                {
                    fileExists = true;
                    num = num + 1;
                }
                else
                {
                    fileExists = false;
                }

            } while (fileExists);

            return fname;
         
        }

        public string GetScanFilePath(int num)
        {
            // The name is the preset prefix, then optionally " year-month-day
            // (hour,minute,second)" without zero padding, then " (num)" when num is nonzero, then
            // the extension. With time stamps off, num 2 and a PDF preset give "<prefix> (2).pdf".
            string path1 = GetScanPathFolder();

           
            string fname = currentPreset.scanFilenamePrefix;

            if (currentPreset.scanTimeStampOn)
            {
                // currentTimeOffset shifts the local clock before it is formatted.
                DateTime time = DateTime.Now + currentTimeOffset;
                fname = fname + " " + time.Year.ToString() + "-" + time.Month.ToString() + "-" + time.Day.ToString() + " (" + time.Hour.ToString() + "," + time.Minute.ToString() + "," + time.Second.ToString() + ")";
            }


            if (num != 0)
            {
                fname = fname + " (" + num.ToString() +")";
            }

            fname = fname + GetFileTypeExtension();


            return Path.Combine(path1, fname);
        }

        public bool IsFolderStringAnID(string idString)
        {
            // Folder ids are non-blank strings starting with "~"; null or whitespace gives false.
            if (string.IsNullOrWhiteSpace(idString))
            {
                return false;
            }

            if (idString.StartsWith("~"))
            {
                return true;
            }

            return false;
        }

        public UsersFolderItem GetfolderInfoFromId(string idString)
        {
            // current user
            User currentUser = GetCurrentUser();

            if (currentUser != null && currentUser.userFolders != null)
            {
                foreach (UsersFolderItem uitem in currentUser.userFolders)
                {
                    if (uitem.id == idString)
                    {
                        return uitem;
                    }
                }
            }
            
            return null; // not set?
        }

        public bool GetfolderNameInfoFromId(string idString, out string folderName, out string displayName)
        {

            // Both outputs stay empty unless a matching folder is displayed or temporary. Network
            // folders give the path built by GetServerPath from server and folder, local ones
            // their folder name as stored.
            folderName = "";
            displayName = "";



            // current user
            User currentUser = GetCurrentUser();

            if (currentUser != null && currentUser.userFolders != null)
            {
                foreach (UsersFolderItem uitem in currentUser.userFolders)
                {
                    if (uitem.id == idString)
                    {
                        if (uitem.isDisplayed || uitem.isTemp)
                        {
                            if (uitem.isNetworkFolder)
                            {
                                folderName = GetServerPath(uitem.networkServer, uitem.folderName);
                            }
                            else
                            {
                                folderName = uitem.folderName;
                            }

                            displayName = uitem.displayName;
                            return true;
                        }
                    }
                }
            }

            return false; // not set?
        }


        public string GetScanPathFolder()
        {
            // Resolved in order: a "~" folder id, then a USB stick, then network-folder rules that
            // differ for copy presets, then the preset folder itself, created if needed and
            // checked for access with a fallback. Copies to a network destination are written to
            // the local temp folder first.
            string pathFolder = currentPreset.scanFolder;

            // set the default local temp folder here
            string path1 = Path.Combine(new string[] { settingsFolder + @"\temp\" });

            // so for non local folders - they need to be created here, otherwise it the folder may not exist


            // particular case of folder id, all info contained in the id..
            if (IsFolderStringAnID(pathFolder))
            {

                // The bool result is ignored; an unknown or hidden id yields an empty folder name,
                // which is returned without creation or an access check.
                GetfolderNameInfoFromId(pathFolder, out string fName, out string displayName);


                lastFolderCheckStr = fName;


                return fName;
            }else if (usbStickAvailble == true)
            {
                // The USB folder replaces the preset folder but still goes through the creation
                // and access check below.
                pathFolder = usbFolder;

            }
            else if (appSettings.UsersActive)
            {
                if (currentUser.useScanFolderInfo && currentUser.useNetworkFolder && currentPreset.type == PresetType.COPY_PRESET)
                {

                    path1 = Path.Combine(new string[] { settingsFolder + @"\temp\" });

                    try
                    {
                        Directory.CreateDirectory(path1);
                    }
                    catch { }


                    return path1;

                }else if(currentUser.useScanFolderInfo && currentUser.useNetworkFolder && currentPreset.type > PresetType.COPY_PRESET)
                {
                    lastFolderCheckStr = pathFolder;

                    return pathFolder;
                }
                else if(currentUser.useScanFolderInfo == false && appSettings.isDefaultScanFolderNetwork && currentPreset.type == PresetType.COPY_PRESET)
                {
                    path1 = Path.Combine(new string[] { settingsFolder + @"\temp\" });

                    try
                    {
                        Directory.CreateDirectory(path1);
                    }
                    catch { }


                    return path1;

                }
                else if (currentUser.useScanFolderInfo == false && appSettings.isDefaultScanFolderNetwork && currentPreset.type > PresetType.COPY_PRESET)
                {
                    lastFolderCheckStr = pathFolder;

                    return pathFolder;
                }

            }
            else if(appSettings.isDefaultScanFolderNetwork && currentPreset.type == PresetType.COPY_PRESET) {

                path1 = Path.Combine(new string[] { settingsFolder + @"\temp\" });

                try
                {
                    Directory.CreateDirectory(path1);
                }
                catch { }


                return path1;

            } else if(appSettings.isDefaultScanFolderNetwork && currentPreset.type > PresetType.COPY_PRESET) {

                lastFolderCheckStr = pathFolder;

                return pathFolder;
            }


            try
            {

                // Creation errors are ignored; the access check below catches a folder that still
                // cannot be used.
                Directory.CreateDirectory(pathFolder);
            }
            catch
            {
            }


            if (hasWriteAccessToFolder(pathFolder) == false)
            {
                pathFolder = appDefaultScanPath;      // the temp folder specified at start..

                // scan folder path has changed...

                if (lastFolderCheckStr != "" && pathFolder != lastFolderCheckStr)
                {
                    lastFolderCheckStr = pathFolder;
                    ScanFileNameUpdater.ScanFileNameChanged();
                }

            }

            lastFolderCheckStr = pathFolder;

            return pathFolder;

        }


        public string GetSettingsFolder()
        {
            return settingsFolder;
        }

        /// <summary>
        /// /////////////////////////////
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        public bool hasWriteAccessToFolder(string folderPath)
        {
            // Being able to read the folder's access control list is taken as access, and any
            // exception, such as a missing folder, gives false.
            try
            {
                System.IO.Directory.GetAccessControl(folderPath);
                return true;
            }
            catch (Exception) // UnauthorizedAccessException
            {
                return false;
            }           
        }

        private bool HasWriteAccessToFolder(string path)
        {

            // Takes a file path and checks its parent directory. Users saving to a network folder
            // from their own scan folder settings always pass without a check.
            if (appSettings.UsersActive && currentUser.useNetworkFolder && currentUser.useScanFolderInfo) // possibly the only way this will work
            {
                return true;
            }

            string directoryName = Path.GetDirectoryName(path);
            try
            {
                // Only UnauthorizedAccessException and IOException, which includes a missing
                // directory, map to false; any other exception propagates to the caller.
                System.IO.Directory.GetAccessControl(directoryName);
                return true;
            }              
            catch (UnauthorizedAccessException) 
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }


        public void ResetFolderCheck()
        {
            // Clearing this stops GetScanPathFolder from sending a folder change notice on its
            // next fallback.
            lastFolderCheckStr = "";
        }



        private string GetFileTypeExtension()
        {

            // All PDF variants give ".pdf" and every TIFF variant gives ".tif"; an unlisted type
            // gives "xxx" with no leading dot, appended straight to the name.
            string fname = "";

            switch (currentPreset.scanFileType)
            {
                case InternalFileType.JPG:
                    fname = ".jpg";
                    break;

                case InternalFileType.DWF:
                    fname = ".dwf";
                    break;

                case InternalFileType.PDF:
                case InternalFileType.MPDF:
                case InternalFileType.PDFA:
                case InternalFileType.PDFEnc:
                case InternalFileType.MPDFEnc:
                    fname = ".pdf";
                    break;

                case InternalFileType.TIFF:
                case InternalFileType.MTIFF:
                    fname = ".tif";
                    break;

                case InternalFileType.RAW_TIF:
                    fname = ".tif";
                    break;

                default:
                    fname = "xxx";
                    break;
            }



            return fname;

        }




        public void CloseMultiPDF()
        {
            taltaDor.CloseMultiPDF();
        }

        private bool OnEndMultiPDF()
        {
           


                // Non-multipage types return true without a dialog, and every dialog result also
                // returns true, so OnGoButton always ends the sequence after this call.
                if (IsMultipageFileType())
                {
                    // do an 'are you sure' or pass through until update is returned...

                    MultiPDFWindow window = new MultiPDFWindow(currentPreset.scanFileType);

                    window.Width = 400;
                    window.Height = 400;

                    // Timers are stopped while the modal dialog is open and started again after it
                    // closes.
                    TimersStop();
                    window.ShowDialog();
                    TimersStart();

                    MPDF_STATUS mpdfStatus = window.GetMPDFStatus();

                    if (mpdfStatus == MPDF_STATUS.MDF_STATUS_COMPLETE)
                    {
                        // end...
                        batchModeActive = false;
                        // Completing clears the multipage state before the document is closed and
                        // sent on; SendFile also handles any print needed for the scan.
                        multiPdfActive = false;
                        multiPdfPgNum = 0;

                        taltaDor.CloseMultiPDF();

                        // this one continues the process, checking if the print required for a single scan instance...
                        taltaDor.SendFile();

                        SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE, null);

                        // then exit....
                        Switcher.ReturnToLastView();

                        return true;
                    }
                    else if (mpdfStatus == MPDF_STATUS.MPDF_STATUS_RESCAN)
                    {
                        // A rescan keeps the document open and sets the scanner waiting for the
                        // replacement page.
                        SetMultiPDFRescan();

                        return true;
                    }
                    else if (mpdfStatus == MPDF_STATUS.MDF_STATUS_CANCEL)
                    {
                        batchModeActive = false;
                        multiPdfActive = false;
                        multiPdfPgNum = 0;
                       

                        taltaDor.CloseMultiPDF();


                        // Cancelling deletes the partly written file at lastScanFilePath, ignoring
                        // delete errors.
                        if (File.Exists(lastScanFilePath))
                            try
                            {
                                File.Delete(lastScanFilePath);
                            }
                            catch { }

                        SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE, null);

                        // then exit....
                        Switcher.ReturnToLastView();


                        return true;
                    }

                }

            

            return true;
        }



        public void SetMultiPDFRescan()
        {
            if (multiPdfPgNum >= -1)
            {
                // Steps the page counter back so the rescanned page takes the same number: after 3
                // pages it drops to 2 and the next ScanComplete brings it back to 3.
                multiPdfPgNum = multiPdfPgNum - 1;

                ScanFileNameUpdater.ScanFileNameChanged();
            }
            multipdfScanLastPage = true;

            // set the scanner going again...
            SetScannerStatus(SCANNERSTATUS.SCANNER_AWAITING_MEDIA, null);
        }


        private bool OnEndSets()
        {
            // The first dialog chooses rescan, scan next or complete. Rescan and scan next return
            // false, so OnGoButton goes on to start a scan; complete opens a second dialog for the
            // print order.
            TimersStop();

            SetsWindow win = new SetsWindow();


            

            TimersStop();
          

                win.ShowDialog();


            TimersStart();

              


            // continue to the next stage..

            PRINT_SETS_STATUS setsStatus = win.GetSetsStatus();


            switch (setsStatus)
            {
                case PRINT_SETS_STATUS.PRINT_SETS_RESCAN:
                    // The last scan's file is removed from the set and deleted before the rescan.
                    SetsRemoveLastScan();
                    return false;

                case PRINT_SETS_STATUS.PRINT_SETS_SCAN_NEXT:
                    SetScannerStatus(SCANNERSTATUS.SCANNER_AWAITING_MEDIA, null);
                    return false;

                case PRINT_SETS_STATUS.PRINT_SETS_COMPLETE:
                    // go on to the final page options..

                    // probably should be using Dialogs here..
                    SetsWindow2 win2 = new SetsWindow2();


                    win2.ShowDialog();

                    PRINT_SETS_STATUS setType = win2.GetPrintSetType();


                    switch (setType)
                    {
                        // The four print orders print the collected set; any other choice deletes
                        // the collected files and leaves batch mode without printing.
                        case PRINT_SETS_STATUS.PRINT_SETS_PRINT123:
                        case PRINT_SETS_STATUS.PRINT_SETS_PRINT321:
                        case PRINT_SETS_STATUS.PRINT_SETS_PRINT111:
                        case PRINT_SETS_STATUS.PRINT_SETS_PRINT333:
                            PrintSets(currentPreset, setType);
                            SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE, null);
                            return true;

                        default:
                            ClearSetsPrinting();
                            DeActivateBatchMode();
                            SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE, null);
                            return true;
                    }

                // Any other first-dialog result ends the sequence with no further action.
                default:
                    return true;
            }
        }

        

        public void PrintSets(Preset currentPreset, PRINT_SETS_STATUS ps)
        {
            // The currentPreset parameter hides the field of the same name, so the caller's preset
            // is used. Batch mode ends first, the set is printed, and then its files are deleted.
            DeActivateBatchMode();

            taltaDor.PrintSet(currentPrinterInfo, setsFileList, currentPreset, ps);

            ClearSetsPrinting();
            SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE, null);

        }

        public void DeActivateBatchMode()
        {
            // only for sets..
            if (multiPdfActive == false)
            {
                // Does nothing while a multipage document is active, so callers such as the idle
                // timeout clear multiPdfActive first. A scanner waiting for media is switched to
                // scan complete.
                batchModeActive = false;
                multiPdfActive = false;

                if (scannerStatus == SCANNERSTATUS.SCANNER_AWAITING_MEDIA)
                {
                    SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE, null);
                }
                
            }
            
        }


        public void ClearSetsPrinting()
        {
           
            // clear the files last print...
            int num = setsFileList.Count();

            // Each file is deleted on its own and failures are ignored, so one locked file does
            // not stop the rest; the list is emptied afterwards either way.
            for (int i = 0; i < num; i++)
            {
                try
                {
                    File.Delete(setsFileList[i]);

                }
                catch
                {

                }
            }

            setsFileList.Clear();

        }

        public void SetsRemoveLastScan()
        {

            if (setsFileList.Count() > 0)
            {
                // List.Remove drops only the first entry equal to the last scan path, and the file
                // is then deleted, ignoring errors.
                setsFileList.Remove(lastScanFilePath);
            }

            try
            {
                File.Delete(lastScanFilePath);

            }
            catch { }

           

            // The scanner is set waiting for media so the removed page can be scanned again.
            SetScannerStatus(SCANNERSTATUS.SCANNER_AWAITING_MEDIA, null);
        }


    }
}

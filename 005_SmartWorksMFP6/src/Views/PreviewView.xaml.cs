/*
 * Drives the preview screen that follows a scan, copy, edit or print job. SetMagagedTask attaches
 * the ManagedTask to PreviewViewer, and UpdatePreview then runs InitPreview, which sets up the
 * crop and deskew tools and runs any automatic size, deskew and black/white point detection.
 * Sliding menus write into one shared PreviewViewData, and UpdateSettings pushes its filterOptions
 * back into the viewer. Every save and print routine reads the rotateAngle, deskewDegrees, mirror
 * state and Selection rectangle when it builds TransferOptions. OnGoButton, OnBackButton or the
 * idle timer end the session by closing the document, disposing the viewer and switching view.
 */
using Ctx.Errors;
using TELSALIA.GUI.Viewer.Helpers;
using TELSALIA.GUI.Viewer.Tools;
using TELSALIA.GUI.Viewer.Tools.LineStyles;
using TELSALIA.GUI.Viewer.Tools.RectangleStyles;
using TELSALIA.Logic.TaskWrapper;
using TELSALIA.Logic.TaskWrapper.File;
using TELSALIA.Logic.TaskWrapper.Memory;
using TELSALIA.Logic.TaskWrapper.TaskEngine;
using SmartWorks_MFP6.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Brush = System.Windows.Media.Brush;
using Button = System.Windows.Controls.Button;
using Color = System.Drawing.Color;
using Pen = System.Drawing.Pen;
using Size = System.Drawing.Size;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for PreviewView.xaml
    /// </summary>
    public partial class PreviewView : UserControl
    {
        /// <summary>
        /// The four levels of the sliding menu. BuildMainMenu builds menu1 once as the main list.
        /// menu2 to menu4 are rebuilt each time a submenu is opened, and the OnBackToMenu handlers
        /// slide back to whichever instance is stored here at that moment.
        /// </summary>
        private UserControl menu1;
        private UserControl menu2;
        private UserControl menu3;
        private UserControl menu4;
        /// <summary>
        /// Stays true until OnChangeFileName runs. While it is true, Go on an edit preset asks
        /// before overwriting the opened file. After a rename the question is skipped.
        /// </summary>
        private bool showEditFileOverWrite = true;
        private PreviewViewData previewData;
        /// <summary>
        /// When true, OnCrop recomputes the four crop figures from the current rectangles before
        /// showing them. OnCrop clears it and OnResetCrop sets it again.
        /// </summary>
        private bool cropFirstTime = true;
        /// <summary>
        /// UpdateSettings does nothing until InitPreview sets this. Slider and switch events raised
        /// before then do not push filter options into the viewer.
        /// </summary>
        private bool slidersActive = false;
        /// <summary>
        /// Set when the multipage or sets dialog chooses a rescan. SavePage skips writing the page
        /// while it is set and clears it at the end. OnGoButton also clears it before deciding
        /// anything.
        /// </summary>
        private bool multiReScan = false;
        /// <summary>
        /// Set by OnGoButton when Go is pressed while the scanner is still scanning. Once it is
        /// set, UpdatePreview and InitPreview return at once, so a cancelled scan never starts the
        /// preview.
        /// </summary>
        private bool scanCancelled = false;
        /// <summary>
        /// True only for the RotateImage call made inside SetMirror. They become the two flip
        /// arguments of RotationHelper.RectToRotatedCoordinates: mirrorChanged when the view is at
        /// 0 or 180 degrees, mirrorYChanged when it is at 90 or 270.
        /// </summary>
        private bool mirrorChanged;
        private bool mirrorYChanged = false;
        /// <summary>
        /// Fine skew angle in degrees, taken from the measure line or from automatic detection. It
        /// is added to rotateAngle wherever the viewer rotation or a transfer's RotateInDegrees is
        /// set. OnResetDeskew sets it back to zero.
        /// </summary>
        private double deskewDegrees;
        /// <summary>
        /// Quarter-turn angle of the view. The rotate handlers keep it at 0, 90, 180 or 270, and
        /// the save, print and mirror code branch on exactly those values.
        /// </summary>
        private int rotateAngle;
        /// <summary>
        /// The deskew angle the Selection rectangle was last rotated to. OnDeskewOk turns the
        /// rectangle only by deskewDegrees minus this value, so applying 1.5 degrees after 1.0
        /// turns it by a further 0.5.
        /// </summary>
        private double lastDeskew;
        /// <summary>
        /// True while the rotation page is open. During that time the four button fields point at
        /// its entries, so the toolbar rotate buttons can move the highlight through
        /// SetRotationMenu. OnLeaveRotate clears all five.
        /// </summary>
        private bool rotateMenuActive;
        private Button zeroDegreesButton;
        private Button ninetyDegreesButton;
        private Button oneEightyDegreesButton;
        private Button twoSeventyDegreesButton;
        /// <summary>
        /// screenTimer ticks every 500 ms from SetMagagedTask and refreshes the viewer until
        /// InitPreview stops it. uiTimer is the one-minute idle check started by UpdatePreview.
        /// </summary>
        private DispatcherTimer screenTimer = new DispatcherTimer();
        private DispatcherTimer uiTimer = new DispatcherTimer();
        /// <summary>
        /// The quarter-turn angle that the Selection and PaperFrame rectangles currently match.
        /// RotateImage turns them by the difference between the new angle and this one, then stores
        /// the new angle here.
        /// </summary>
        private int lastRotateAngle;
        /// <summary>
        /// Width of every menu entry. Titles get 60 less (220), and the copies keypad is 1.1 times
        /// this (308 by 308).
        /// </summary>
        private const int menuItemWidth = 280;
        private bool selectionOn = false;
        /// <summary>
        /// Created only when BuildPrinterMediaList finds two or more trays holding the same media
        /// name. OnMediaSelected checks it for null before using it.
        /// </summary>
        private MenuSelectionSwitch autoRollSwitch;
        private DialogNumPad numpad;
        /// <summary>
        /// The application instance, cached once. A few methods declare a local of the same name
        /// with the same value.
        /// </summary>
        private readonly App pApp = (App)Application.Current;
        private EventHandler storyBoardComplete;
        /// <summary>
        /// Set by every edit: rotate, mirror, deskew, crop, filter changes and automatic detection.
        /// SavePage, ShowMPDFScreen and OnGoButton rewrite the file only when it is true, and an
        /// encrypted PDF target forces it on.
        /// </summary>
        public bool imageChanged;
        private bool _filterSettingsChange;
        private bool screenTimerActive;
        /// <summary>
        /// Black and white levels measured by FindBWPoints in InitPreview. They keep 0 and 255 when
        /// detection fails, and SetAutoWhitePt derives the automatic points from them.
        /// </summary>
        private byte scanBP;
        private byte scanWP = 255;
        /// <summary>
        /// Document rectangle found by FindDocumentAutoSizeGS, in preview pixels. A zero width
        /// means nothing was found, and GetPreviewBounds then falls back to the full image.
        /// </summary>
        private RectangleF gsAutoSizeRect;
        /// <summary>
        /// Set once ClosePreview has disposed the viewer. It prevents a second Dispose and makes
        /// InitPreview skip its last viewer refresh.
        /// </summary>
        private bool isVeiwerDisposed;
        /// <summary>
        /// Function table from PreviewViewer.GetInterface, filled in SetMagagedTask.
        /// functionSetFilterOptions takes its handle plus previewData.filterOptions by reference
        /// and is called after every filter change.
        /// </summary>
        private ViewerChainFunctions viewerFunctions;
        private ManagedTask managedTask;
        private bool previewScanned;
        /// <summary>
        /// Counts screenTimer ticks. OnTimerTick starts refreshing only from the third tick, about
        /// a second after the timer starts.
        /// </summary>
        private int tickCount;
        /// <summary>
        /// Marks a timer-driven refresh. When it is set, OnGoButton sleeps for 500 ms before
        /// carrying on.
        /// </summary>
        private bool updatingPreview;
        /// <summary>
        /// Pixels per inch of the preview image, replaced by pApp.GetPreviewDpi in InitPreview. It
        /// converts preview pixel distances to inches for the crop figures, the auto-size results
        /// and fit-to-roll scaling.
        /// </summary>
        private int previewDpi = 100;

        /// <summary>
        /// Labels the toolbar and builds the main menu from the current preset. The Go button stays
        /// busy until InitPreview enables it. previewData must exist before BuildMainMenu, which
        /// reads its preset.
        /// </summary>
        public PreviewView()
        {
            InitializeComponent();
            Preset currentPreset = pApp.GetCurrentPreset();
            BackButton.contentControl1.Content = "HOME";
            deleteButton.contentControl1.Content = "TRASH_CAN";
            // The trash button is shown only for copy-and-archive and scan presets. Hidden, unlike
            // Collapsed, keeps its space in the layout.
            if (currentPreset.type == PresetType.COPY_AND_ARCHIVE_PRESET || currentPreset.type == PresetType.SCAN_PRESET)
            {
                deleteButton.Visibility = Visibility.Visible;
            }
            else
            {
                deleteButton.Visibility = Visibility.Hidden;
            }
            PreviewViewer.SamplingFactorFast = 1f;
            PreviewViewer.SamplingFactorQuality = 3f;
            ZoomIn.contentControl1.Content = "ZOOM_IN";
            ZoomOut.contentControl1.Content = "ZOOM_OUT";
            ZoomAll.contentControl1.Content = "ZOOM_ALL";
            RotateRight.contentControl1.Content = "ROTATE_RIGHT";
            RotateLeft.contentControl1.Content = "ROTATE_LEFT";
            // Init runs before any menu is built, because every binding created later uses this
            // object as its source.
            previewData = new PreviewViewData();
            previewData.Init();
            BuildMainMenu();
            // Only Go is wired here. BuildMainMenu wires the back, trash, zoom and rotate buttons.
            goButton.hitButton.Click += OnGoButton;
            goButton.ShowBusy();
        }

        /// <summary>
        /// Finishes the job. The order is: stop the timers, keep changed filters as the custom
        /// preset, cancel a running scan, and let the multipage or sets dialog loop back for
        /// another page. Then it saves, encrypts, prints, copies to extra folders, frees the
        /// document and viewer, passes the file to its destination, and starts cloud and email
        /// before returning to the previous view.
        /// </summary>
        private void OnGoButton(object sender, RoutedEventArgs e)
        {
            // Menus and both timers are stopped first, so no idle timeout or timer refresh runs
            // while the job is finished.
            EnableMenus(false);
            screenTimerActive = false;
            screenTimer.Stop();
            uiTimer.Stop();
            // When filters were changed, SetPresetFromPreview stores the settings under the custom
            // preset name.
            if (filterSettingsChange)
            {
                pApp.SetPresetFromPreview(previewData.currentPreset, SmartWorks_MFP6.Properties.Resources.CustomPresetString, false);
            }

            // A fixed half-second pause when a timer refresh is flagged. It does not wait for the
            // refresh to finish.
            if (updatingPreview == true)
            {
                Thread.Sleep(500);
            }

            multiReScan = false;

            // Pressing Go while the scanner is still scanning cancels the scan. StopScan returns
            // false on both of its paths, so this press only cancels and returns. scanCancelled
            // stops any later preview start.
            if (pApp.GetScannerStatus() == SCANNERSTATUS.SCANNER_SCANNING)
            {
                scanCancelled = true;
                if (!StopScan())
                {
                    return;
                }
            }


            bool doingMPDF = false;
            bool rescan = false;
            bool doPrint = false;

            bool shareOnwardsOperation = false;

            // MultiPage PDF
            if (pApp.IsMultipageFileType(previewData.currentPreset.scanFileType))
            {
                doingMPDF = true;
                if (ShowMPDFScreen(ref rescan))
                {
                    return;
                }
                else
                {
                    if (rescan == false)
                    {
                        shareOnwardsOperation = true;
                    }
                }
            }
            // Copy with sets on. ShowSetScreen handles scan next, cancel and complete itself and
            // returns true for them, and the menus stay disabled.
            if (previewData.currentPreset.type == PresetType.COPY_PRESET)
            {
                if (pApp.appSettings.setsOn)
                {
                    if (ShowSetScreen(ref rescan))
                    {
                        EnableMenus(false);
                        return;
                    }
                }
            }

            // A rescan leaves the document open and returns. For a sets job, which is not
            // multipage, SetMultiPDFRescan records the rescan.
            if (rescan)
            {
                if (!pApp.IsMultipageFileType(previewData.currentPreset.scanFileType))
                {
                    pApp.SetMultiPDFRescan();
                }
                return;
            }

            // From here the job is final, so the batch and multipage flags are cleared.
            pApp.batchModeActive = false;
            pApp.multiPdfActive = false;
            pApp.DeActivateBatchMode();
            string filenameScan = null;
            // Default output is the last scan file name, in the format mapped from the preset's
            // file type. Edit and print presets replace both with the opened file below.
            FileFormatType currentScanFileType = pApp.GetGSFileType(previewData.currentPreset.scanFileType);

            filenameScan = pApp.GetScanLastFileName();

            // Passed to SaveToNetwork as its overwriteFile argument. Only edit presets set it.
            bool useTempStrangeFolder = false;

            if (doingMPDF == false)
            {

                // Single-page jobs choose per preset type whether to print, to share onwards
                // (save, encrypt, move, send), or both. Scan and FADGI only share, copy only
                // prints, and copy-and-archive does both.
                switch (previewData.currentPreset.type)
                {

                    case PresetType.COPY_AND_ARCHIVE_PRESET:
                        doPrint = true;
                        shareOnwardsOperation = true;
                        break;

                    case PresetType.COPY_PRESET:
                        doPrint = true;
                        break;

                    case PresetType.EDIT_PRESET:
                        // An edit overwrites the opened file, so the user confirms unless the file
                        // was renamed. Closing the dialog (null) and answering no both leave
                        // through OnBackButton without saving.
                        if (showEditFileOverWrite == true)
                        {
                            bool? areYouSureResult = new AreYouSureDialog() { title = { Text = SmartWorks_MFP6.Properties.Resources.OverWriteFileString } }.ShowDialog();
                            if (areYouSureResult == null)
                            {
                                OnBackButton(null, null);
                                return;
                            }
                            if (areYouSureResult == false)
                            {
                                OnBackButton(null, null);
                                return;
                            }
                        }
                        FileDocumentInfo fileDocumentInfo;
                        // Edit and print work on the opened file. Its path and detected format
                        // replace the scan defaults.
                        pApp.GetOpenFileInfo(out filenameScan, out fileDocumentInfo);
                        currentScanFileType = fileDocumentInfo.format;
                        shareOnwardsOperation = true;
                        useTempStrangeFolder = true;
                        break;

                    case PresetType.PRINT_PRESET:
                        {
                            FileDocumentInfo printFileInfo;
                            pApp.GetOpenFileInfo(out filenameScan, out printFileInfo);
                            currentScanFileType = printFileInfo.format;
                            doPrint = true;
                        }
                        break;

                    case PresetType.SCAN_PRESET:
                        shareOnwardsOperation = true;
                        break;

                    case PresetType.FADGI_PRESET:
                        shareOnwardsOperation = true;
                        break;
                }
            }
            // Multipage jobs close the document here, before sharing. ShowMPDFScreen already wrote
            // the last page when it was edited.
            if (doingMPDF == true)
            {
                managedTask.CloseDocument(false).Wait();
            }
            bool doingEncryption = false;


            if (shareOnwardsOperation == true)
            {
                // An encrypted PDF target forces imageChanged, so the file is rewritten and then
                // encrypted. For any other target the file is rewritten only when it was edited.
                if (pApp.IsEncryptedPDF(previewData.currentPreset.scanFileType))
                {
                    imageChanged = true;
                }
                if (imageChanged == true)
                {
                    var ww = new WaitWindow();
                    // This handler runs on the UI thread, so Dispatcher.Invoke runs the delegate
                    // at once and the wait window is up before the blocking save starts.
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate ()
                        {
                            ww.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
                            ww.SetSecondTitleMessage(SmartWorks_MFP6.Properties.Resources.SavingFileString);

                            ww.Show();
                        }
                        ));

                    if (doingMPDF == false)
                    {
                        // Single-page files are written from memory with the current crop,
                        // rotation, mirror and filters. Multipage pages were written earlier.
                        SaveFile(filenameScan, currentScanFileType, previewData.currentPreset.colourMode);
                    }

                    if (pApp.IsEncryptedPDF(previewData.currentPreset.scanFileType))
                    {
                        // This flag is later passed negated to SaveToNetwork and
                        // SaveFromTempToLocal. SaveToNetwork encrypts only when its argument is
                        // true, so the file is not encrypted a second time there.
                        doingEncryption = true;
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                           delegate ()
                           {
                               pApp.GetTaltaDor().EncryptPDF();
                           }
                           ));
                    }
                    ww.Close();
                }
                // Saves the scan information for the multipage file and closes the document before
                // sharing.
                if (doingMPDF == true)
                {
                    pApp.SaveXMLScanInfo(filenameScan);
                    managedTask.CloseDocument(false).Wait();
                }
            }

            // Printing disables Go and shows a wait window. It then blocks the UI thread on
            // OnPrintAsync, run through Task.Run, and shows an error after the window closes if
            // the result is not zero.
            if (doPrint == true)
            {
                goButton.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                          delegate ()
                          {
                              goButton.ShowEnabled(false);
                          }));

                var ww = new WaitWindow();
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                   delegate ()
                   {
                       ww.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
                       ww.SetSecondTitleMessage(SmartWorks_MFP6.Properties.Resources.PrintingString);

                       ww.Show();
                   }
                   ));
                int printResult = 0;
                Task.Run(async () =>
                {
                    printResult = await OnPrintAsync(previewData.currentPreset.noOfCopies, previewData.currentPreset.printScale);
                }).Wait();
                ww.Close();
                if (printResult != 0)
                {
                    BaseMessageDialog.ShowDialog(Properties.Resources.ErrorString + "(" + Properties.Resources.PrintingString + ")", false, true);
                }
            }

            // Email follows only when the user may email, the preset is scan or FADGI, and the
            // preset has scan-to-email on.
            bool emailFlag = false;
            if (pApp.CanCurrentUserUseEmail() == true)
            {
                if (pApp.GetCurrentPresetType() == PresetType.SCAN_PRESET || pApp.GetCurrentPresetType() == PresetType.FADGI_PRESET)
                {
                    if (previewData.currentPreset.scanToEmail)
                    {
                        emailFlag = true;
                    }
                }
            }

            // Cloud upload needs both an available upload service and the preset's scan-to-cloud
            // flag.
            bool cloudFlag = false;
            if (pApp.IsAnyCloudServiceAvailable(CloudServiceFunction.CSF_UPLOAD) == true)
            {
                if (previewData.currentPreset.scanToCloud == true)
                {
                    cloudFlag = true;
                }
            }

            // Extra destinations. Each entry that resolves to a local folder gets a copy of the
            // last scan file and its XML scan info; network folders and unknown IDs are skipped.
            // File.Copy throws when the target already exists, and every failure is swallowed so
            // the job continues.
            if (pApp.multipleDestiantionScanToFileList.Count > 0)
            {
                string fileName = pApp.GetScanLastFileName();

                foreach (var item in pApp.multipleDestiantionScanToFileList)
                {
                    if (pApp.IsFolderStringAnID(item))
                    {
                        UsersFolderItem ufi = pApp.GetfolderInfoFromId(item);
                        if (ufi != null)
                        {
                            if (ufi.isNetworkFolder == false)
                            {
                                try
                                {
                                    string newFileName = Path.Combine(ufi.folderName, Path.GetFileName(fileName));
                                    // No copy is made when the destination folder is the file's
                                    // own folder.
                                    if (fileName != newFileName)
                                    {
                                        System.IO.File.Copy(fileName, newFileName);
                                        pApp.SaveXMLScanInfo(newFileName);
                                    }
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                }
            }

            // True when neither email nor cloud will use the file afterwards. It becomes
            // SaveToNetwork's deleteTempFile argument, so the temporary file is kept while those
            // steps still need it.
            bool needtocloseOPeration = emailFlag == false && cloudFlag == false;

            // The document and memory are released and the viewer disposed before the file is
            // passed on. This CloseDocument call is not waited on.
            managedTask.CloseDocument(false);
            managedTask.ClearMemory();

            ClosePreview();

            // With a temporary local directory, the file is now handed to SaveToNetwork or
            // SaveFromTempToLocal, depending on the save path. Print and copy presets skip this
            // step.
            if (pApp.IsUsingTempLocalDirectory())
            {
                if (previewData.currentPreset.type != PresetType.PRINT_PRESET)
                {
                    if (previewData.currentPreset.type != PresetType.COPY_PRESET)
                    {
                        if (pApp.IsSavePathaNetworkFolder(null) == true)
                        {
                            SaveToNetwork(doingEncryption == false, needtocloseOPeration, useTempStrangeFolder);
                        }
                        else
                        {
                            pApp.SaveFromTempToLocal(!doingEncryption);
                        }
                    }
                }
            }

            // Cloud and email run after the file has been passed on. A failure while checking or
            // starting the cloud upload shows an error tagged 1 or 2, and the job still completes.
            if (previewData.currentPreset.type == PresetType.SCAN_PRESET || previewData.currentPreset.type == PresetType.FADGI_PRESET)
            {
                bool cloudServiceAvaliable = false;
                try
                {
                    cloudServiceAvaliable = pApp.IsAnyCloudServiceAvailable(CloudServiceFunction.CSF_UPLOAD);
                }
                catch
                {
                    BaseMessageDialog.ShowDialog(Properties.Resources.ErrorString + "(" + Properties.Resources.ScanToCloudString + " 1)", false, true);
                    cloudServiceAvaliable = false;
                }
                if (cloudServiceAvaliable == true)
                {
                    if (previewData.currentPreset.scanToCloud == true)
                    {
                        string filename = pApp.GetScanLastFileName();
                        try
                        {
                            pApp.SpawnCloudAppForfileSend(filename);
                        }
                        catch
                        {
                            BaseMessageDialog.ShowDialog(Properties.Resources.ErrorString + "(" + Properties.Resources.ScanToCloudString + " 2)", false, true);

                        }
                    }
                }

                if (emailFlag == true)
                {
                    // Sending the email is invoked through the application's dispatcher.
                    pApp.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate ()
                    {


                        pApp.SendScantoEmail();

                    }));
                }
            }

            // Marks the scan complete, restarts the printer timer and the app timers, saves user
            // settings, and returns to the previous view.
            pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE, null);
            pApp.SetPrinterTimerActive(true);

            pApp.TimersStart();
            pApp.SaveAllUsersSettings();

            Switcher.ReturnToLastView();
        }

        /// <summary>
        /// Handles the sets dialog for copy jobs. Returns true when Go must stop here (scan next,
        /// cancel, complete, or an unknown status). Returns false with rescan set for a rescan, and
        /// false with rescan untouched for any other status.
        /// </summary>
        private bool ShowSetScreen(ref bool rescan)
        {
            var ww = new SetsWindow();
            // batchModeActive is cleared before the modal dialog opens. Only the branches that
            // continue the batch set it again.
            pApp.batchModeActive = false;
            ww.ShowDialog();
            var setsStatus = ww.GetSetsStatus();
            if (setsStatus == PRINT_SETS_STATUS.PRINT_SETS_UNKNOWN)
            {
                pApp.batchModeActive = true;
                return true;
            }
            // Rescan calls SetsRemoveLastScan, keeps batch mode on, and tells OnGoButton through
            // rescan to record the rescan.
            if (setsStatus == PRINT_SETS_STATUS.PRINT_SETS_RESCAN)
            {
                multiReScan = true;
                pApp.SetsRemoveLastScan();
                pApp.batchModeActive = true;
                rescan = true;
                return false;
            }
            // Cancel clears sets printing and batch mode, closes the preview and returns to the
            // last view.
            if (setsStatus == PRINT_SETS_STATUS.PRINT_SETS_CANCEL)
            {
                pApp.ClearSetsPrinting();
                pApp.DeActivateBatchMode();
                ClosePreview();

                pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE);
                Switcher.ReturnToLastView();
                return true;
            }
            // Complete asks for the print type in a second dialog. Unless that is cancelled, the
            // current page is saved, the document closed, and the preset and type handed to
            // PrintSets. In both cases the preview closes and the view is left.
            if (setsStatus == PRINT_SETS_STATUS.PRINT_SETS_COMPLETE)
            {
                var ww2 = new SetsWindow2();
                ww2.ShowDialog();
                var printType = ww2.GetPrintSetType();
                if (printType != PRINT_SETS_STATUS.PRINT_SETS_CANCEL)
                {
                    FileFormatType currentScanFileType = pApp.GetGSFileType(previewData.currentPreset.scanFileType);
                    string filenameScan = pApp.GetScanLastFileName();
                    SaveFile(filenameScan, currentScanFileType, previewData.currentPreset.colourMode);
                    managedTask.CloseDocument(false).Wait();
                    pApp.PrintSets(previewData.currentPreset, printType);
                }
                else
                {
                    pApp.ClearSetsPrinting();
                    pApp.DeActivateBatchMode();
                }
                ClosePreview();

                pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE);
                Switcher.ReturnToLastView();
                return true;
            }

            // Scan next keeps batch mode on and returns true.
            if (setsStatus == PRINT_SETS_STATUS.PRINT_SETS_SCAN_NEXT)
            {
                pApp.batchModeActive = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles the multipage dialog. Both mode flags are cleared before it opens, and each
        /// branch sets them again. Returns true when Go must stop (unknown, scan next or cancel)
        /// and false for rescan or complete.
        /// </summary>
        private bool ShowMPDFScreen(ref bool rescan)
        {
            var ww = new MultiPDFWindow(previewData.currentPreset.scanFileType);
            pApp.multiPdfActive = false;
            pApp.batchModeActive = false;
            bool retVal = false;
            ww.ShowDialog();
            var retStatus = ww.GetMPDFStatus();
            if (retStatus == MPDF_STATUS.MPDF_STATUS_UNKNOWN)
            {
                retVal = true;
                pApp.batchModeActive = true;
                pApp.multiPdfActive = true;
            }
            if (retStatus == MPDF_STATUS.MPDF_STATUS_RESCAN)
            {
                pApp.batchModeActive = true;
                pApp.multiPdfActive = true;
                multiReScan = true;
                rescan = true;
                retVal = false;

            }
            if (retStatus == MPDF_STATUS.MPDF_STATUS_SCAN_NEXT)
            {
                pApp.batchModeActive = true;
                pApp.multiPdfActive = true;
                retVal = true;
            }

            // Complete writes the current page only if it was edited, closes the document, logs
            // the job and resets the page counter. OnGoButton then carries on with the onward
            // steps.
            if (retStatus == MPDF_STATUS.MDF_STATUS_COMPLETE)
            {
                if (imageChanged == true)
                {
                    SavePDFPage();
                }
                managedTask.CloseDocument(false).Wait();
                LogFiles log = new LogFiles();
                log.AddInfo(previewData.currentPreset);
                pApp.batchModeActive = false;
                pApp.multiPdfActive = false;
                pApp.multiPdfPgNum = 0;
                pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE);
            }

            // Cancel passes true to CloseDocument, clears all multipage state, closes the preview
            // and returns to the last view.
            if (retStatus == MPDF_STATUS.MDF_STATUS_CANCEL)
            {
                managedTask.CloseDocument(true).Wait();
                pApp.batchModeActive = false;
                pApp.multiPdfActive = false;
                pApp.multiPdfPgNum = 0;
                ww.Close();
                pApp.DeActivateBatchMode();
                ClosePreview();
                pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE);

                Switcher.ReturnToLastView();
                retVal = true;
            }
            ww.Close();
            return retVal;
        }


        /// <summary>
        /// Appends the current page to the open multipage file as a continued transfer. It uses the
        /// same selection, rotation, mirror and filters as a single-page save.
        /// </summary>
        private void SavePDFPage()
        {

            var tfo1 = TransferOptions.Default;

            tfo1.transferType = TransferType.MULTI_TRANSFER_CONTINUE;
            tfo1.sourceOptions.source = TransferSourceType.MEMORY;
            tfo1.targetOptions.target = TransferTargetType.FILE;
            // Encrypted and plain multipage PDF both write PDF pages, and multipage TIFF writes
            // TIFF.
            switch (previewData.currentPreset.scanFileType)
            {
                case InternalFileType.MPDF:
                    tfo1.targetOptions.file1.fileFormat = FileFormatType.PDF;
                    break;
                case InternalFileType.MPDFEnc:
                    tfo1.targetOptions.file1.fileFormat = FileFormatType.PDF;
                    break;
                case InternalFileType.MTIFF:
                    tfo1.targetOptions.file1.fileFormat = FileFormatType.TIFF;
                    break;
                default:
                    BaseMessageDialog.ShowDialog("Multipage file type error", false, true);
                    break;
            }
            tfo1.filterOptions = previewData.filterOptions;
            // The rotation is the quarter turn plus the fine deskew.
            tfo1.sourceOptions.memoryOptions.RotateInDegrees = rotateAngle + deskewDegrees;
            Size size = new Size();
            size.Width = (int)PreviewViewer.Tools.Selection.ImageCoordinates.Width;
            size.Height = (int)PreviewViewer.Tools.Selection.ImageCoordinates.Height;

            // The area starts as the Selection rectangle passed through RectToRotatedCoordinates
            // with no turn and no flip, sized to the selection itself.
            var area = RotationHelper.RectToRotatedCoordinates(PreviewViewer.Tools.Selection.ImageCoordinates, 0, 0, false, false, size);
            size.Width = (int)area.Width;
            size.Height = (int)area.Height;

            PointF copyPos = new PointF();
            // Mirrored output takes the selection from the other side: new X = full width − (X +
            // width). For a 1000 px image with a selection at 100 that is 300 wide, that gives
            // 600.
            if (PreviewViewer.Mirror == true)
            {
                if (rotateAngle == 0 || rotateAngle == 180)
                {
                    copyPos.X = PreviewViewer.Tools.Image.FullCoordinates.Width - (PreviewViewer.Tools.Selection.ImageCoordinates.X + PreviewViewer.Tools.Selection.ImageCoordinates.Width);
                    area.X = copyPos.X;
                }
                // When the view is mirrored at 90 or 270, the transfer turns the other way: 90
                // becomes 270 and 270 becomes 90, with the deskew added.
                if (rotateAngle == 90 || rotateAngle == 270)
                {
                    copyPos.X = PreviewViewer.Tools.Image.FullCoordinates.Width - (PreviewViewer.Tools.Selection.ImageCoordinates.X + PreviewViewer.Tools.Selection.ImageCoordinates.Width);
                    area.X = copyPos.X;
                    int angle = 90;
                    if (rotateAngle == 90)
                    {
                        angle = 270;
                    }
                    tfo1.sourceOptions.memoryOptions.RotateInDegrees = angle + deskewDegrees;
                }
            }
            // Fit length and width match the area, so the page is written at the cropped size.
            tfo1.filterOptions.fitOptions.length = size.Height;
            tfo1.filterOptions.fitOptions.width = size.Width;

            tfo1.sourceOptions.memoryOptions.Area = area;
            TransferBlocking(tfo1);
        }

        /// <summary>
        /// Runs managedTask.Transfer on the thread pool and blocks the caller until it ends. Errors
        /// that ErrorHandler does not ignore are shown with their localized text. Returns true on
        /// success or on an ignorable error, and false otherwise.
        /// </summary>
        public bool TransferBlocking(TransferOptions tfo)
        {
            CtxResult result = CtxResult.OK;
            Task.Run(async () =>
            {
                result = await managedTask.Transfer(tfo);
            }).Wait();

            bool error = result.IsError && !ErrorHandler.IgnoreError(result);

            if (error)
            {
                var errorText = managedTask.GetErrorText(result.Code, 1024);
                BaseMessageDialog.ShowDialog(ErrorHandler.FormatError(result, errorText.Localized), false, true);
            }
            return !error;
        }

        /// <summary>
        /// Cancels the running job and waits for it. Single-page jobs outside sets also stop the
        /// scanner timer, turn batch mode off and go home. Multipage and sets jobs record a rescan
        /// where needed and put Go in its wait state. Both paths return false.
        /// </summary>
        private bool StopScan()
        {
            Task.Run(async () =>
            {
                await CancelJobGS();
            }).Wait();
            bool retVal = true;
            if (!(pApp.IsMultipageFileType(previewData.currentPreset.scanFileType) ||
                (previewData.currentPreset.type == PresetType.COPY_PRESET && pApp.appSettings.setsOn)))
            {
                retVal = false;
                pApp.ScannerTimerStop();
                pApp.batchModeActive = false;
                pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE);

                ReturnHome(null, null);
            }
            else
            {
                // Only the sets case calls SetMultiPDFRescan here. A multipage job keeps its own
                // state.
                if (!pApp.IsMultipageFileType(previewData.currentPreset.scanFileType))
                {
                    pApp.SetMultiPDFRescan();

                }
                pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE);
                goButton.ShowWait();
                retVal = false;
            }
            return retVal;
        }

        private async Task CancelJobGS()
        {
            await managedTask.Cancel();
        }

        /// <summary>
        /// Deletes the last scan file if it exists, ignoring any failure, then leaves through
        /// OnBackButton. Passing the sender lets OnBackButton recognise the trash button and skip
        /// the network save.
        /// </summary>
        private void OnDeleteImage(object sender, RoutedEventArgs e)
        {
            string filepath = pApp.GetActualLastScanName();
            try
            {
                if (System.IO.File.Exists(filepath))
                {
                    System.IO.File.Delete(filepath);
                }
            }
            catch
            {

            }
            OnBackButton(sender, null);
        }

        /// <summary>
        /// Leaves the preview without finishing. It clears multipage and sets state, releases the
        /// document and memory, may pass the temporary file on to its destination, then goes home.
        /// </summary>
        private void OnBackButton(object sender, RoutedEventArgs e)
        {
            // Read before it is cleared, because CloseDocument below takes its negation.
            bool mpdfActive = pApp.multiPdfActive;
            pApp.multiPdfPgNum = 0;
            pApp.multiPdfActive = false;
            pApp.multiPdfPgNum = 0;
            pApp.SetPrinterTimerActive(true);
            pApp.ClearSetsPrinting();
            pApp.DeActivateBatchMode();
            ClosePreview();

            managedTask.CloseDocument(!mpdfActive).Wait();
            managedTask.ClearMemory().Wait();

            bool doSave = false;
            // With a network save path the file is still passed on, unless the click came from the
            // trash button. The button's parent Grid sits inside a GraphicButton, which is
            // compared with deleteButton.
            if (pApp.IsSavePathaNetworkFolder(null) == true)
            {
                doSave = true;

                if (sender != null)
                {
                    var controlOild = (sender as Button).Parent;
                    if (controlOild != null)
                    {

                        var controlShould = (controlOild as Grid).Parent;
                        if (controlShould != null)
                        {
                            if (controlShould as GraphicButton == deleteButton)
                            {
                                doSave = false;
                            }
                        }
                    }
                }
            }
            // Only these four preset types pass the file on. Print, copy and edit presets skip
            // this step.
            if (pApp.IsUsingTempLocalDirectory())
            {
                if (previewData.currentPreset.type == PresetType.COPY_AND_ARCHIVE_PRESET ||
                    previewData.currentPreset.type == PresetType.SCAN_PRESET ||
                    previewData.currentPreset.type == PresetType.FADGI_PRESET ||
                    previewData.currentPreset.type == PresetType.LONG_SCAN_PRESET)
                {
                    if (doSave == true)
                    {
                        if (pApp.IsSavePathaNetworkFolder(null) == true)
                        {
                            SaveToNetwork(true, true, false);
                        }
                        else
                        {
                            pApp.SaveFromTempToLocal(true);
                        }
                    }
                }
            }
            pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE);
            ReturnHome(null, null);
        }

        /// <summary>
        /// Restores the default batch and preview modes and turns sets off. Switcher.returning is
        /// set before the switch to home, and settings and the current user are saved after it.
        /// </summary>
        private void ReturnHome(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.batchModeOn = pApp.appSettings.defaultBatchModeOn;
            pApp.appSettings.previewOn = pApp.appSettings.defaultPreviewModeOn;
            pApp.appSettings.setsOn = false;
            Switcher.returning = true;
            Switcher.Switch(MyViews.VIEW_HOME);
            pApp.SaveAllUsersSettings();
            pApp.SaveCurrentUser();
        }

        /// <summary>
        /// Turns the menu panels and the zoom, back and trash buttons on or off together. It is
        /// called with false while the menu is built and with true from InitPreview.
        /// </summary>
        private void ActiviateMainMenu(bool enable)
        {
            EnableMenus(enable);

            ZoomIn.IsEnabled = enable;
            ZoomOut.IsEnabled = enable;
            ZoomIn.IsEnabled = enable;
            BackButton.IsEnabled = enable;
            deleteButton.IsEnabled = enable;
        }

        /// <summary>
        /// Builds the first menu level for the preset. Settings and Layout are always there.
        /// Adjustments, and Save new preset when the user may save and the type is not edit or
        /// print, appear for every type except FADGI. Reset is always added to the lower panel.
        /// </summary>
        private void BuildMainMenu()
        {
            Preset currentPreset = pApp.GetCurrentPreset();

            BackButton.hitButton.Click += OnBackButton;
            if (currentPreset.type == PresetType.COPY_AND_ARCHIVE_PRESET ||
                currentPreset.type == PresetType.SCAN_PRESET ||
                currentPreset.type == PresetType.FADGI_PRESET ||
                currentPreset.type == PresetType.LONG_SCAN_PRESET)
            {
                deleteButton.hitButton.Click += OnDeleteImage;
            }
            ZoomIn.hitButton.Click += OnZoominButton;
            ZoomOut.hitButton.Click += OnZoomOutButton;
            ZoomAll.hitButton.Click += OnZoomExtents;
            RotateRight.hitButton.Click += OnRotateRight;
            RotateLeft.hitButton.Click += OnRotateLeft;

            menu1 = new PreviewListView();
            var lmv = menu1 as PreviewListView;

            //
            //  Settings
            //

            MenuSelection msSettings = new MenuSelection();
            AddMenuSelection(msSettings, SmartWorks_MFP6.Properties.Resources.SettingsString, true, lmv.scrollerPanel);
            msSettings.hitButton.Click += OnPreviewSettings;

            //
            //  Layout
            //

            MenuSelection msLayout = new MenuSelection();
            AddMenuSelection(msLayout, SmartWorks_MFP6.Properties.Resources.LayoutString, true, lmv.scrollerPanel);
            msLayout.hitButton.Click += OnLayout;

            //
            //  Adjustments
            //

            if (currentPreset.type != PresetType.FADGI_PRESET)
            {
                MenuSelection msAdjustments = new MenuSelection();
                AddMenuSelection(msAdjustments, SmartWorks_MFP6.Properties.Resources.AdjustmentsString, true, lmv.scrollerPanel);
                msAdjustments.hitButton.Click += OnAdjustments;


                //
                //  Save Preset
                //
                if (previewData.currentPreset.type != PresetType.EDIT_PRESET &&
                    previewData.currentPreset.type != PresetType.PRINT_PRESET && pApp.CanCurrentUserSavePreset())
                {
                    MenuSelection msSave = new MenuSelection();
                    AddMenuSelection(msSave, SmartWorks_MFP6.Properties.Resources.SaveNewPresetString, true, lmv.lowerScrollerPanel);
                    msSave.hitButton.Click += OnSavePreset;
                }
            }
            //
            //  Reset
            //

            MenuSelection msReset = new MenuSelection();
            msReset.hitButton.Click += OnResetPreset;

            AddMenuSelection(msReset, SmartWorks_MFP6.Properties.Resources.ResetString, false, lmv.lowerScrollerPanel);

            // The list becomes the slider's first page and starts disabled until InitPreview
            // enables it.
            menuSlide.SetFirstMenu(menu1);
            ActiviateMainMenu(false);
        }

        /// <summary>
        /// Saves the current settings as a new user preset. The app timers restart whether or not
        /// the dialog was confirmed.
        /// </summary>
        private void OnSavePreset(object sender, RoutedEventArgs e)
        {
            NewPresetNameDialog nd = new NewPresetNameDialog(SmartWorks_MFP6.Properties.Resources.PresetString);

            var res = nd.ShowDialog();
            pApp.TimersStart();
            string presetName;
            var presetsAdmin = new List<Preset>();
            pApp.presets.GetPresetsAdmin(presetsAdmin, previewData.currentPreset.type);

            if (res != null && res == true)
            {
                presetName = nd.GetPresetName();

                // When the name is already taken, numbered names are tried until one matches none
                // of the admin presets of this type. With "Photo" and "Photo (1)" taken, n=1 gives
                // "Photo (1)", which matches, and n=2 gives "Photo (2)", which ends the loop.
                if (pApp.GetPresetAdmin(presetName, previewData.currentPreset.type) != null)
                {
                    int n = 0;
                    bool exists = false;
                    do
                    {
                        n++;
                        presetName = NextName(presetName, n);
                        exists = true;

                        for (int i = 0; i < presetsAdmin.Count; i++)
                        {
                            if (presetName == presetsAdmin[i].PresetName)
                            {
                                exists = false;
                            }
                        }
                    }
                    while (exists == false);
                }
                // Clearing filterSettingsChange stops OnGoButton from also storing these settings
                // as the custom preset.
                previewData.currentPreset.PresetName = presetName;
                previewData.currentPreset.level = PresetLevel.USER_PRESET;
                filterSettingsChange = false;
                pApp.SetPresetFromPreview(previewData.currentPreset, presetName, true);
            }
        }

        /// <summary>
        /// Returns presetName with " (num)" appended. If the name contains both " (" and ")",
        /// everything from the first " (" is dropped first. ("Scan", 2) gives "Scan (2)", ("Scan
        /// (3)", 4) gives "Scan (4)", and ("A (b) c", 1) gives "A (1)".
        /// </summary>
        private string NextName(string presetName, int num)
        {
            string nnum = " (" + num.ToString() + ")";
            string retString = presetName;
            bool foundString = false;
            if (presetName.Contains(" (") && presetName.Contains(")"))
            {
                int csIndex = presetName.IndexOf(" (");
                retString = presetName.Substring(0, csIndex);
                retString += nnum;
                foundString = true;
            }
            if (foundString == false)
            {
                retString = presetName + " (" + num.ToString() + ")";
            }
            return retString;
        }

        /// <summary>
        /// Returns every setting and transform to its starting state: previewData defaults, no
        /// rotation, no mirror, a horizontal measure line applied as the deskew, and both
        /// rectangles back to GetPreviewBounds, with the crop and deskew tools hidden.
        /// </summary>
        private void OnResetPreset(object sender, RoutedEventArgs e)
        {
            previewData.Reset();

            viewerFunctions.functionSetFilterOptions(viewerFunctions.handle, ref previewData.filterOptions);
            deskewDegrees = 0.0;
            rotateAngle = 0;
            lastRotateAngle = 0;
            PreviewViewer.Mirror = false;
            // OnResetDeskew lays the measure line flat, and OnDeskewOk then applies it, so the
            // viewer rotation is rebuilt from the reset values.
            OnResetDeskew(null, null);
            OnDeskewOk(null, null);

            // The rectangles are set after OnDeskewOk, replacing the selection it rotated.
            var rect = GetPreviewBounds();
            PreviewViewer.Tools.PaperFrame.ImageCoordinates = rect;
            PreviewViewer.Tools.Selection.ImageCoordinates = rect;
            ShowSelectionRectangle = false;
            ShowDeskew = false;
        }

        /// <summary>
        /// Uses the detected document rectangle when auto size is active and found one. Otherwise
        /// it uses the full memory image from the origin.
        /// </summary>
        private System.Drawing.RectangleF GetPreviewBounds()
        {
            RectangleF rect;

            if (!(pApp.IsGSAutoSizeActive() && this.gsAutoSizeRect.Width != 0))
            {
                rect = new RectangleF(PointF.Empty, PreviewViewer.GetImageSizeFromMemory());
            }
            else
            {
                rect = gsAutoSizeRect;
            }
            return rect;
        }

        /// <summary>
        /// Memory image size in preview pixels, truncated to whole pixels. RotateImage sizes the
        /// rotated rectangles with these.
        /// </summary>
        private int GetPreviewWidth()
        {
            return (int)(PreviewViewer.GetImageSizeFromMemory().Width);
        }

        private int GetPreviewHeight()
        {
            return (int)(PreviewViewer.GetImageSizeFromMemory().Height);
        }

        /// <summary>
        /// FADGI presets get the short adjustments list, and all others get the full one.
        /// </summary>
        private void OnAdjustments(object sender, RoutedEventArgs e)
        {
            if (previewData.currentPreset.type == PresetType.FADGI_PRESET)
            {
                OnFadgiAdjustments();
                return;
            }
            OnAdjustments();
        }

        /// <summary>
        /// Offers only brightness/contrast and black/white points, and only in colour or greyscale.
        /// In black and white the list holds just the back entry.
        /// </summary>
        private void OnFadgiAdjustments()
        {
            menu2 = new PreviewListView();
            var lmv = (menu2 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.AdjustmentString;
            ms2.hitButton.Click += OnBackToMenu1;
            lmv.scrollerPanel.Children.Add(ms2);

            if (previewData.currentPreset.colourMode == ColourMode.Colour || previewData.currentPreset.colourMode == ColourMode.Greyscale)
            {
                // Brightness Contrast

                MenuSelection msBrightness = new MenuSelection();
                AddMenuSelection(msBrightness, SmartWorks_MFP6.Properties.Resources.BrightnessContrastString, true, lmv.scrollerPanel);
                msBrightness.hitButton.Click += OnBrightness;

                //   Blackpoints and whitepoints

                MenuSelection msBwPoints = new MenuSelection();
                AddMenuSelection(msBwPoints, SmartWorks_MFP6.Properties.Resources.BWPointsString, true, lmv.scrollerPanel);
                msBwPoints.hitButton.Click += OnBWPoints;
            }

            SlideLeft(menu2);
        }

        /// <summary>
        /// With the blueprint filter on, the list offers only Blueprint 3, and only in colour.
        /// Otherwise colour balance and rendering intent appear for colour; brightness, sharpening
        /// and black/white points for colour and greyscale; threshold for black and white; and an
        /// invert switch for every mode.
        /// </summary>
        private void OnAdjustments()
        {
            menu2 = new PreviewListView();
            var lmv = (menu2 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.AdjustmentString;
            ms2.hitButton.Click += OnBackToMenu1;
            lmv.scrollerPanel.Children.Add(ms2);

            if (previewData.currentPreset.specialBluePrintFilterEnabled == true)
            {
                if (previewData.currentPreset.colourMode == ColourMode.Colour)
                {
                    var msBlue = new MenuSelection();
                    AddMenuSelection(msBlue, SmartWorks_MFP6.Properties.Resources.Blueprint3String, true, lmv.scrollerPanel);
                    msBlue.hitButton.Click += OnBluePrint3;
                }
            }
            else
            {
                if (previewData.currentPreset.colourMode == ColourMode.Colour)
                {
                    //      Colour change

                    var msColour = new MenuSelection();
                    AddMenuSelection(msColour, SmartWorks_MFP6.Properties.Resources.ColourString, true, lmv.scrollerPanel);
                    msColour.hitButton.Click += OnColourChange;
                }

                //    Brightness Contrast

                if (previewData.currentPreset.colourMode == ColourMode.Colour || previewData.currentPreset.colourMode == ColourMode.Greyscale)
                {
                    MenuSelection msBrightness = new MenuSelection();
                    AddMenuSelection(msBrightness, SmartWorks_MFP6.Properties.Resources.BrightnessContrastString, true, lmv.scrollerPanel);
                    msBrightness.hitButton.Click += OnBrightness;


                    //     Sharpening 

                    MenuSelection msSharpening = new MenuSelection();
                    AddMenuSelection(msSharpening, SmartWorks_MFP6.Properties.Resources.SharpeningString, true, lmv.scrollerPanel);
                    msSharpening.hitButton.Click += OnSharpening;

                    //   Blackpoints and whitepoints

                    MenuSelection msBwPoints = new MenuSelection();
                    AddMenuSelection(msBwPoints, SmartWorks_MFP6.Properties.Resources.BWPointsString, true, lmv.scrollerPanel);
                    msBwPoints.hitButton.Click += OnBWPoints;
                }

                //  Rendering Intent

                if (previewData.currentPreset.colourMode == ColourMode.Colour)
                {
                    MenuSelection msRendering = new MenuSelection();
                    AddMenuSelection(msRendering, SmartWorks_MFP6.Properties.Resources.RenderingIntentString, true, lmv.scrollerPanel);
                    msRendering.hitButton.Click += OnRenderingChange;
                }

                if (previewData.currentPreset.colourMode == ColourMode.BlackAndWhite)
                {
                    MenuSelection msThreshold = new MenuSelection();
                    AddMenuSelection(msThreshold, SmartWorks_MFP6.Properties.Resources.ThresholdString, true, lmv.scrollerPanel);
                    msThreshold.hitButton.Click += OnMonoThreshold;
                }

                var ms = new MenuSelectionSwitch();
                ms.SetTitleText(SmartWorks_MFP6.Properties.Resources.InvertString + ": ", 180, true);
                ms.hitButton.Click += OnInvert;
                // The switch starts from the preset's invert flag, and OnInvert reads its new
                // state.
                ms.SetSwitch(previewData.currentPreset.imageInvert);
                lmv.scrollerPanel.Children.Add(ms);
            }
            SlideLeft(menu2);
        }

        /// <summary>
        /// Third level for the blueprint filter. Threshold runs from 0 to 255 in steps of 1 and red
        /// tolerance from 0 to 100 in steps of 0.1, both bound to previewData. The last entry opens
        /// the reference colour page.
        /// </summary>
        private void OnBluePrint3(object sender, RoutedEventArgs e)
        {
            menu3 = new PreviewListView();
            var lmv = (menu3 as PreviewListView);
            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.Blueprint3String;
            ms2.hitButton.Click += OnBackToMenu2;
            lmv.scrollerPanel.Children.Add(ms2);

            // bluePrintThresholdString

            MenuTextBlock mtb = new MenuTextBlock();
            BindTextBlock(mtb.TBlock, "bluePrintThresholdString");
            lmv.scrollerPanel.Children.Add(mtb);

            SliderControl2 s = new SliderControl2();
            s.SetMaxMinStep(0, 255, 1);

            Binding b = new Binding("bluePrintThresholdValue");
            b.Source = this.previewData;
            s.mainSlider.SetBinding(Slider.ValueProperty, b);

            s.mainSlider.ValueChanged += OnBluePrintThresholdChanged;

            lmv.scrollerPanel.Children.Add(s);

            // blueRedTolerance

            mtb = new MenuTextBlock();
            BindTextBlock(mtb.TBlock, "bluePrintRedToleranceString");
            lmv.scrollerPanel.Children.Add(mtb);

            SliderControl2 s2 = new SliderControl2();
            s2.SetMaxMinStep(0, 100, 0.1);

            Binding b2 = new Binding("bluePrintRedToleranceValue");
            b2.Source = this.previewData;
            s2.mainSlider.SetBinding(Slider.ValueProperty, b2);

            s2.mainSlider.ValueChanged += OnBluePrintRedToleranceChanged;

            lmv.scrollerPanel.Children.Add(s2);

            //   bluePrintRedReferenceString

            var ms = new MenuSelection();
            ms.OnwardArrow.Visibility = Visibility.Visible;
            ms.hitButton.Click += OnBluePrintRedReference;
            AddMenuSelectionWithStringBinding(ms, "bluePrintRedReferenceString", false, lmv.scrollerPanel);
            SlideLeft(menu3);
        }

        /// <summary>
        /// Fourth level with the red, green and blue reference sliders, each from 0 to 255. They
        /// are not bound: each starts from the preset's stored channel, and its handler is attached
        /// after that assignment, so setting the value raises no update.
        /// </summary>
        private void OnBluePrintRedReference(object sender, RoutedEventArgs e)
        {
            menu4 = new PreviewListView();
            var lmv = (menu4 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = Properties.Resources.BluePrint + " 3";
            ms2.hitButton.Click += OnBackToMenu3;
            lmv.scrollerPanel.Children.Add(ms2);

            //   redRefString

            MenuTextBlock mtb10 = new MenuTextBlock();
            BindTextBlock(mtb10.TBlock, "redRefString");
            lmv.scrollerPanel.Children.Add(mtb10);

            SliderControl2 s10 = new SliderControl2();
            s10.SetMaxMinStep(0, 255, 1);
            s10.mainSlider.Value = previewData.currentPreset.bluePrintFilterReferenceR;
            s10.mainSlider.ValueChanged += OnRedBluePrintRef;

            lmv.scrollerPanel.Children.Add(s10);

            MenuTextBlock mtb11 = new MenuTextBlock();
            BindTextBlock(mtb11.TBlock, "greenRefString");
            lmv.scrollerPanel.Children.Add(mtb11);

            SliderControl2 s11 = new SliderControl2();
            s11.SetMaxMinStep(0, 255, 1);
            s11.mainSlider.Value = previewData.currentPreset.bluePrintFilterReferenceG;
            s11.mainSlider.ValueChanged += OnGreenBluePrintRef;
            lmv.scrollerPanel.Children.Add(s11);

            //   blueRefString

            MenuTextBlock mtb12 = new MenuTextBlock();
            BindTextBlock(mtb12.TBlock, "blueRefString");

            lmv.scrollerPanel.Children.Add(mtb12);

            SliderControl2 s12 = new SliderControl2();
            s12.SetMaxMinStep(0, 255, 1);
            s12.mainSlider.Value = previewData.currentPreset.bluePrintFilterReferenceB;
            s12.mainSlider.ValueChanged += OnBlueBluePrintRef;

            lmv.scrollerPanel.Children.Add(s12);

            SlideLeft(menu4);
        }

        private void OnBlueBluePrintRef(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Each channel handler passes its new value and the preset's other two channels to
            // SetBluePrintRedReference. The cast truncates, so 127.9 becomes 127.
            previewData.SetBluePrintRedReference(previewData.currentPreset.bluePrintFilterReferenceR, previewData.currentPreset.bluePrintFilterReferenceG, (byte)e.NewValue);
            UpdateSettings();
        }

        private void OnGreenBluePrintRef(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            previewData.SetBluePrintRedReference(previewData.currentPreset.bluePrintFilterReferenceR, (byte)e.NewValue, previewData.currentPreset.bluePrintFilterReferenceB);
            UpdateSettings();
        }

        private void OnRedBluePrintRef(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            previewData.SetBluePrintRedReference((byte)e.NewValue, previewData.currentPreset.bluePrintFilterReferenceG, previewData.currentPreset.bluePrintFilterReferenceB);
            UpdateSettings();
        }

        private void OnBluePrintRedToleranceChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Tolerance moves in steps of 0.1 but is stored as an int, so 12.7 is kept as 12.
            previewData.bluePrintRedToleranceValue = (int)e.NewValue;
            UpdateSettings();
        }

        private void OnBluePrintThresholdChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            previewData.bluePrintThresholdValue = (int)e.NewValue;
            UpdateSettings();
        }

        /// <summary>
        /// Threshold page with a type selector and entries for the simple and adaptive settings.
        /// The visibility of those two entries is bound to previewData, so the page shows only what
        /// previewData marks visible.
        /// </summary>
        private void OnMonoThreshold(object sender, RoutedEventArgs e)
        {
            menu3 = new PreviewListView();
            var lmv = (menu3 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.ThresholdString;
            ms2.hitButton.Click += OnBackToMenu2;
            lmv.scrollerPanel.Children.Add(ms2);

            var ms = new MenuSelection();

            AddMenuSelectionWithStringBinding(ms, "monoThresholdTypeString", true, lmv.scrollerPanel);
            ms.hitButton.Click += OnMonoThresholdType;
            var ms3 = new MenuSelection();

            AddMenuSelectionWithStringBinding(ms3, "monoSimpleThresholdString", true, lmv.scrollerPanel);
            BindUserControlVisability(ms3, "simpleThresholdVis");
            ms3.hitButton.Click += OnSimpleThreshold;

            var ms4 = new MenuSelection();
            AddMenuSelectionWithStringBinding(ms4, "monoAdaptiveThresholdString", true, lmv.scrollerPanel);
            BindUserControlVisability(ms4, "adaptiveThresholdVis");
            ms4.hitButton.Click += OnAdvancedThreshold;
            SlideLeft(menu3);
        }

        /// <summary>
        /// Adaptive threshold slider from −10 to 20, bound to adaptiveThresholdValue.
        /// OnAdvancedThresholdChanged stores the whole-number value and refreshes.
        /// </summary>
        private void OnAdvancedThreshold(object sender, RoutedEventArgs e)
        {
            menu4 = new PreviewListView();
            var lmv = (menu4 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.ThresholdString;
            ms2.hitButton.Click += OnBackToMenu3;
            lmv.scrollerPanel.Children.Add(ms2);

            var ms = new MenuSelection();

            AddMenuSelectionWithStringBinding(ms, "monoAdaptiveThresholdString", false, lmv.scrollerPanel);

            SliderControl2 s = new SliderControl2();
            s.SetMaxMinStep(-10, 20, 1);

            Binding b = new Binding("adaptiveThresholdValue");
            b.Source = this.previewData;
            s.mainSlider.SetBinding(Slider.ValueProperty, b);

            s.mainSlider.ValueChanged += OnAdvancedThresholdChanged;

            lmv.scrollerPanel.Children.Add(s);
            SlideLeft(menu4);
        }

        private void OnAdvancedThresholdChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            previewData.adaptiveThresholdValue = (int)e.NewValue;
            UpdateSettings();
        }

        /// <summary>
        /// Simple threshold slider from 0 to 255, bound to simpleThresholdValue. Its handler stores
        /// the value as a byte.
        /// </summary>
        private void OnSimpleThreshold(object sender, RoutedEventArgs e)
        {
            menu4 = new PreviewListView();
            var lmv = (menu4 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.ThresholdString;
            ms2.hitButton.Click += OnBackToMenu3;
            lmv.scrollerPanel.Children.Add(ms2);

            var ms = new MenuSelection();

            AddMenuSelectionWithStringBinding(ms, "monoSimpleThresholdString", false, lmv.scrollerPanel);

            SliderControl2 s = new SliderControl2();
            s.SetMaxMinStep(0, 255, 1);

            Binding b = new Binding("simpleThresholdValue");
            b.Source = this.previewData;
            s.mainSlider.SetBinding(Slider.ValueProperty, b);

            s.mainSlider.ValueChanged += OnSimpleThresholdChanged;

            lmv.scrollerPanel.Children.Add(s);
            SlideLeft(menu4);
        }

        private void OnSimpleThresholdChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            previewData.simpleThresholdValue = (byte)e.NewValue;
            UpdateSettings();
        }

        /// <summary>
        /// Two-choice list for the threshold type. Each click runs OnMonoThresholdingChanged and
        /// then OnStackItemSelected to move the highlight. The preset's current mode starts
        /// highlighted.
        /// </summary>
        private void OnMonoThresholdType(object sender, RoutedEventArgs e)
        {
            menu4 = new PreviewListView();
            var lmv = (menu4 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.ThresholdString;
            ms2.hitButton.Click += OnBackToMenu3;
            lmv.scrollerPanel.Children.Add(ms2);

            var ms3 = new MenuSelection();
            ms3.title.Text = SmartWorks_MFP6.Properties.Resources.SimpleThresholdingString;
            ms3.hitButton.Click += OnMonoThresholdingChanged;
            ms3.hitButton.Click += OnStackItemSelected;
            lmv.scrollerPanel.Children.Add(ms3);

            var ms4 = new MenuSelection();
            ms4.title.Text = SmartWorks_MFP6.Properties.Resources.AdaptiveThresholding;
            ms4.hitButton.Click += OnMonoThresholdingChanged;
            ms4.hitButton.Click += OnStackItemSelected;
            lmv.scrollerPanel.Children.Add(ms4);
            if (previewData.currentPreset.monoMode == MonoMode.Adaptive)
            {
                ms4.selected = true;
            }
            else
            {
                ms3.selected = true;
            }

            SlideLeft(menu4);
        }

        private void OnMonoThresholdingChanged(object sender, RoutedEventArgs e)
        {
            MenuSelection ms = GetMenuSelectionFromButton(sender);

            // The choice is identified by the entry's displayed title, so SetMonoThresholdType
            // receives the localized text.
            previewData.SetMonoThresholdType(ms.title.Text);
            UpdateSettings();
        }

        /// <summary>
        /// Black/white point page. The type selector appears only in colour. The standard and
        /// threshold entries are shown or hidden through previewData's visibility properties.
        /// </summary>
        private void OnBWPoints(object sender, RoutedEventArgs e)
        {
            menu3 = new PreviewListView();
            var lmv = (menu3 as PreviewListView);
            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.BWPointsString;
            ms2.hitButton.Click += OnBackToMenu2;
            lmv.scrollerPanel.Children.Add(ms2);
            if (previewData.currentPreset.colourMode == ColourMode.Colour)
            {
                var ms = new MenuSelection();
                AddMenuSelectionWithStringBinding(ms, "blackAndWhitePtType", true, lmv.scrollerPanel);
                ms.hitButton.Click += OnBWPointType;
            }
            var ms3 = new MenuSelection();

            AddMenuSelectionWithStringBinding(ms3, "standardBWPointStr", true, lmv.scrollerPanel);
            BindUserControlVisability(ms3, "standardBWVis");
            ms3.hitButton.Click += OnStandardBW;

            var ms4 = new MenuSelection();

            AddMenuSelectionWithStringBinding(ms4, "thresholdBWPointStr", true, lmv.scrollerPanel);
            BindUserControlVisability(ms4, "thresholdBWPointsVis");

            ms4.hitButton.Click += OnBWThreshold;
            SlideLeft(menu3);
        }

        private void OnAutoBWChanged(object sender, RoutedEventArgs e)
        {
            UpdateSettings();
        }

        /// <summary>
        /// Flips the automatic black/white point flag and derives the points again from the
        /// measured levels. OnAutoBWChanged, attached second, then pushes the filters.
        /// </summary>
        private void OnAutoBWPoints(object sender, RoutedEventArgs e)
        {
            previewData.autoBWPt = !previewData.autoBWPt;
            SetAutoWhitePt();
        }

        /// <summary>
        /// Threshold black/white points: an auto switch, black point 0 to 255, white point 1 to
        /// 255, and paper white gain 1 to 5 in steps of 0.1, all bound to previewData.
        /// </summary>
        private void OnBWThreshold(object sender, RoutedEventArgs e)
        {
            menu4 = new PreviewListView();
            var lmv = (menu4 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.BWPointsString;
            ms2.hitButton.Click += OnBackToMenu3;
            lmv.scrollerPanel.Children.Add(ms2);

            MenuSelectionSwitch ms = new MenuSelectionSwitch();
            ms.title.Text = SmartWorks_MFP6.Properties.Resources.AutoBlackAndWhitePointString + ": ";
            ms.SetSwitch(previewData.autoBWPt);
            ms.hitButton.Click += OnAutoBWPoints;
            ms.hitButton.Click += OnAutoBWChanged;
            lmv.scrollerPanel.Children.Add(ms);

            var mtb = new MenuTextBlock();

            BindTextBlock(mtb.TBlock, "thresholdBpString");

            lmv.scrollerPanel.Children.Add(mtb);

            SliderControl2 s2 = new SliderControl2();
            s2.SetMaxMinStep(0, 255, 1);

            Binding b = new Binding("thresholdBp");
            b.Source = this.previewData;
            s2.mainSlider.SetBinding(Slider.ValueProperty, b);

            s2.mainSlider.ValueChanged += OnThresholdBPChanged;

            lmv.scrollerPanel.Children.Add(s2);

            var mtb2 = new MenuTextBlock();

            BindTextBlock(mtb2.TBlock, "thresholdWpString");

            lmv.scrollerPanel.Children.Add(mtb2);

            SliderControl2 s3 = new SliderControl2();
            s3.SetMaxMinStep(1, 255, 1);

            Binding b2 = new Binding("thresholdWp");
            b2.Source = this.previewData;
            s3.mainSlider.SetBinding(Slider.ValueProperty, b2);

            s3.mainSlider.ValueChanged += OnThresholdWPChanged;
            lmv.scrollerPanel.Children.Add(s3);

            var mtb3 = new MenuTextBlock();

            BindTextBlock(mtb3.TBlock, "paperWhiteGainString");

            lmv.scrollerPanel.Children.Add(mtb3);

            SliderControl2 s4 = new SliderControl2();
            s4.SetMaxMinStep(1, 5, 0.1);

            // The binding set just after this replaces the starting value.
            s4.mainSlider.Value = previewData.currentPreset.paperWhiteGain;

            Binding b3 = new Binding("thresholdWpGain");
            b3.Source = this.previewData;
            s4.mainSlider.SetBinding(Slider.ValueProperty, b3);

            s4.mainSlider.ValueChanged += OnPaperWhiteGain;
            lmv.scrollerPanel.Children.Add(s4);

            SlideLeft(menu4);
        }

        private void OnPaperWhiteGain(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            previewData.SetThresholdWhiteGain(e.NewValue);
            UpdateSettings();
        }

        private void OnThresholdWPChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            previewData.SetThresholdWhitePointValue((int)e.NewValue);
            UpdateSettings();
        }

        private void OnThresholdBPChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            previewData.SetThresholdBlackPointValue((int)e.NewValue);
            UpdateSettings();
        }

        /// <summary>
        /// Standard black/white points: an auto switch, black point 0 to 254 and white point 1 to
        /// 255, bound to standardBp and standardWp. Labels are limited to 230 wide.
        /// </summary>
        private void OnStandardBW(object sender, RoutedEventArgs e)
        {
            menu4 = new PreviewListView();

            var lmv = (menu4 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.BWPointsString;
            ms2.hitButton.Click += OnBackToMenu3;
            lmv.scrollerPanel.Children.Add(ms2);

            MenuSelectionSwitch ms = new MenuSelectionSwitch();
            ms.SetTitleText(SmartWorks_MFP6.Properties.Resources.AutoBlackAndWhitePointString + ": ", 180, true);
            ms.SetSwitch(previewData.autoBWPt);
            ms.hitButton.Click += OnAutoBWPoints;
            ms.hitButton.Click += OnAutoBWChanged;
            lmv.scrollerPanel.Children.Add(ms);

            var mtb0 = new MenuTextBlock();

            BindTextBlock(mtb0.TBlock, "standardBpString");
            mtb0.TBlockVB.MaxWidth = 230;
            lmv.scrollerPanel.Children.Add(mtb0);

            SliderControl2 s = new SliderControl2();
            s.SetMaxMinStep(0, 254, 1);

            Binding b = new Binding("standardBp");
            b.Source = this.previewData;
            s.mainSlider.SetBinding(Slider.ValueProperty, b);

            s.mainSlider.ValueChanged += OnStandardBPChanged;

            lmv.scrollerPanel.Children.Add(s);

            var mtb2 = new MenuTextBlock();

            BindTextBlock(mtb2.TBlock, "standardWpString");
            mtb2.TBlockVB.MaxWidth = 230;
            lmv.scrollerPanel.Children.Add(mtb2);

            SliderControl2 s2 = new SliderControl2();
            s2.SetMaxMinStep(1, 255, 1);

            Binding b2 = new Binding("standardWp");
            b2.Source = this.previewData;
            s2.mainSlider.SetBinding(Slider.ValueProperty, b2);

            s2.mainSlider.ValueChanged += OnStandardWPChanged;
            lmv.scrollerPanel.Children.Add(s2);

            SlideLeft(menu4);
        }

        private void OnStandardBPChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            previewData.SetStandardBlackPointValue((int)e.NewValue);
            UpdateSettings();
        }

        private void OnStandardWPChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            previewData.SetStandardWhitePointValue((int)e.NewValue);
            UpdateSettings();
        }

        /// <summary>
        /// Choice between standard and threshold points. It highlights the type the preset uses;
        /// useAbsoluteThresholdWBPoint true means threshold.
        /// </summary>
        private void OnBWPointType(object sender, RoutedEventArgs e)
        {
            menu4 = new PreviewListView();
            var lmv = (menu4 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.BWPointsString;
            ms2.hitButton.Click += OnBackToMenu3;
            lmv.scrollerPanel.Children.Add(ms2);
            var ms = new MenuSelection();
            ms.title.Text = SmartWorks_MFP6.Properties.Resources.StandardString;
            if (previewData.currentPreset.useAbsoluteThresholdWBPoint == false)
            {
                ms.selected = true;
            }
            ms.hitButton.Click += OnBWtypeSelected;
            ms.hitButton.Click += OnStackItemSelected;
            lmv.scrollerPanel.Children.Add(ms);
            var ms5 = new MenuSelection();
            ms5.title.Text = SmartWorks_MFP6.Properties.Resources.ThresholdString;
            if (previewData.currentPreset.useAbsoluteThresholdWBPoint == true)
            {
                ms5.selected = true;
            }
            ms5.hitButton.Click += OnBWtypeSelected;
            ms5.hitButton.Click += OnStackItemSelected;
            lmv.scrollerPanel.Children.Add(ms5);
            SlideLeft(menu4);
        }

        /// <summary>
        /// Acts only when the chosen title differs from the current type. Threshold seeds the
        /// points from the preset's filter black and white points with gain 5. Standard seeds them
        /// from its ICC black point and paper white. All values are cast to byte.
        /// </summary>
        private void OnBWtypeSelected(object sender, RoutedEventArgs e)
        {
            MenuSelection ms = GetMenuSelectionFromButton(sender);

            if (previewData.blackAndWhitePtType != ms.title.Text)
            {
                previewData.SetBlackWhitePointsType(ms.title.Text);
                if (ms.title.Text == SmartWorks_MFP6.Properties.Resources.ThresholdString)
                {
                    previewData.SetThresholdBWPoints((byte)previewData.currentPreset.filterBlackPoint, (byte)previewData.currentPreset.filterWhitePoint, 5);
                }
                else
                {
                    previewData.SetStandardBWPointsValues((byte)previewData.currentPreset.iccBlackPt, (byte)previewData.currentPreset.paperWhite);
                }
                UpdateSettings();
            }
        }

        /// <summary>
        /// Rendering intent choice between absolute and relative white point, preselected from the
        /// preset's intent.
        /// </summary>
        private void OnRenderingChange(object sender, RoutedEventArgs e)
        {
            menu3 = new PreviewListView();
            var lmv = (menu3 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.RenderingIntentString;
            ms2.hitButton.Click += OnBackToMenu2;
            lmv.scrollerPanel.Children.Add(ms2);

            var ms = new MenuSelection();

            AddMenuSelection(ms, SmartWorks_MFP6.Properties.Resources.AbsoluteWhitePointString, false, lmv.scrollerPanel);
            ms.hitButton.Click += OnStackItemSelected;
            ms.hitButton.Click += OnChangeRendering;

            var ms4 = new MenuSelection();
            AddMenuSelection(ms4, SmartWorks_MFP6.Properties.Resources.RelativeWhitePointString, false, lmv.scrollerPanel);
            ms4.hitButton.Click += OnStackItemSelected;
            ms4.hitButton.Click += OnChangeRendering;
            if (previewData.currentPreset.renderingIntent == RENDERING_INTENT.ABSOLUTE)
            {
                ms.selected = true;
            }
            else
            {
                ms4.selected = true;
            }
            SlideLeft(menu3);
        }

        private void OnChangeRendering(object sender, RoutedEventArgs e)
        {
            MenuSelection ms = GetMenuSelectionFromButton(sender);
            // As with the other lists, the localized title identifies the choice.
            previewData.SetRenderingIntent(ms.title.Text);
            UpdateSettings();
        }

        /// <summary>
        /// Sharpening sliders: amount 0 to 100 and radius 0 to 20 in steps of 0.1, and threshold 0
        /// to 255. Each starts from the preset, and its handler is attached after that assignment.
        /// </summary>
        private void OnSharpening(object sender, RoutedEventArgs e)
        {
            menu3 = new PreviewListView();
            var lmv = (menu3 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.SharpeningString;
            ms2.hitButton.Click += OnBackToMenu2;
            lmv.scrollerPanel.Children.Add(ms2);

            var mtb = new MenuTextBlock();

            BindTextBlock(mtb.TBlock, "sharpeningAmountString");

            lmv.scrollerPanel.Children.Add(mtb);

            SliderControl2 s = new SliderControl2();
            s.SetMaxMinStep(0, 100, 0.1);
            s.mainSlider.Value = previewData.currentPreset.sharpenIntensity;

            s.mainSlider.ValueChanged += OnSharpeningAmount;
            lmv.scrollerPanel.Children.Add(s);

            var mtb1 = new MenuTextBlock();

            BindTextBlock(mtb1.TBlock, "sharpeningRadiusString");

            lmv.scrollerPanel.Children.Add(mtb1);

            SliderControl2 s1 = new SliderControl2();
            s1.SetMaxMinStep(0, 20, 0.1);
            s1.mainSlider.Value = previewData.currentPreset.sharpenRadius;

            s1.mainSlider.ValueChanged += OnSharpeningRadius;
            lmv.scrollerPanel.Children.Add(s1);

            var mtb2 = new MenuTextBlock();

            BindTextBlock(mtb2.TBlock, "sharpeningThresholdString");

            lmv.scrollerPanel.Children.Add(mtb2);

            SliderControl2 s2 = new SliderControl2();
            s2.SetMaxMinStep(0, 255, 1);
            s2.mainSlider.Value = previewData.currentPreset.sharpenThreshold;

            s2.mainSlider.ValueChanged += OnSharpeningThreshold;
            lmv.scrollerPanel.Children.Add(s2);

            SlideLeft(menu3);
        }

        private void OnSharpeningThreshold(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Each sharpening handler sends its own new value together with the preset's other two
            // values. The threshold is truncated to int.
            previewData.SetSharpening(previewData.currentPreset.sharpenIntensity, previewData.currentPreset.sharpenRadius, (int)e.NewValue);
            UpdateSettings();
        }

        private void OnSharpeningRadius(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            previewData.SetSharpening(previewData.currentPreset.sharpenIntensity, e.NewValue, previewData.currentPreset.sharpenThreshold);
            UpdateSettings();
        }

        private void OnSharpeningAmount(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            previewData.SetSharpening(e.NewValue, previewData.currentPreset.sharpenRadius, previewData.currentPreset.sharpenThreshold);
            UpdateSettings();
        }

        /// <summary>
        /// Brightness −255 to 255, contrast −100 to 100 and gamma 0 to 3 in steps of 0.1, each
        /// starting from the preset.
        /// </summary>
        private void OnBrightness(object sender, RoutedEventArgs e)
        {
            menu3 = new PreviewListView();
            var lmv = (menu3 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.BrightnessContrastString;
            ms2.hitButton.Click += OnBackToMenu2;
            lmv.scrollerPanel.Children.Add(ms2);

            var mtb = new MenuTextBlock();

            BindTextBlock(mtb.TBlock, "brightnessString");

            lmv.scrollerPanel.Children.Add(mtb);

            SliderControl2 s = new SliderControl2();
            s.SetMaxMinStep(-255, 255, 1);
            s.mainSlider.Value = previewData.currentPreset.filterBrightness;

            s.mainSlider.ValueChanged += OnBrightnessChanged;
            lmv.scrollerPanel.Children.Add(s);

            var mtb1 = new MenuTextBlock();

            BindTextBlock(mtb1.TBlock, "ContrastString");

            lmv.scrollerPanel.Children.Add(mtb1);

            SliderControl2 s1 = new SliderControl2();
            s1.SetMaxMinStep(-100, 100, 1);
            s1.mainSlider.Value = previewData.currentPreset.filterContrast;

            s1.mainSlider.ValueChanged += OnContrastChanged;
            lmv.scrollerPanel.Children.Add(s1);

            var mtb2 = new MenuTextBlock();

            BindTextBlock(mtb2.TBlock, "GammaString");

            lmv.scrollerPanel.Children.Add(mtb2);

            SliderControl2 s2 = new SliderControl2();
            s2.SetMaxMinStep(0, 3, 0.1);
            s2.mainSlider.Value = previewData.currentPreset.filterGamma;

            s2.mainSlider.ValueChanged += OnGammaChanged;
            lmv.scrollerPanel.Children.Add(s2);

            SlideLeft(menu3);
        }

        private void OnGammaChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Each handler rebuilds the full brightness, contrast and gamma triple from the preset
            // plus its own new value. Brightness and contrast are truncated to int, and gamma is
            // narrowed to float.
            previewData.SetBrightnessContrast(previewData.currentPreset.filterBrightness, previewData.currentPreset.filterContrast, (float)e.NewValue);
            UpdateSettings();
        }

        private void OnContrastChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            previewData.SetBrightnessContrast(previewData.currentPreset.filterBrightness, (int)e.NewValue, previewData.currentPreset.filterGamma);
            UpdateSettings();
        }

        private void OnBrightnessChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            previewData.SetBrightnessContrast((int)e.NewValue, previewData.currentPreset.filterContrast, previewData.currentPreset.filterGamma);
            UpdateSettings();
        }

        /// <summary>
        /// Red, green and blue shift sliders, each 0 to 2 in steps of 0.1, starting from the
        /// preset's shifts.
        /// </summary>
        private void OnColourChange(object sender, RoutedEventArgs e)
        {
            menu3 = new PreviewListView();
            var lmv = (menu3 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.ColourString;
            ms2.hitButton.Click += OnBackToMenu2;
            lmv.scrollerPanel.Children.Add(ms2);

            var mtb = new MenuTextBlock();

            BindTextBlock(mtb.TBlock, "redString");

            lmv.scrollerPanel.Children.Add(mtb);

            SliderControl2 s = new SliderControl2();
            s.SetMaxMinStep(0, 2, 0.1);
            s.mainSlider.Value = (double)previewData.currentPreset.RedShift;

            s.mainSlider.ValueChanged += OnRedAmount;
            lmv.scrollerPanel.Children.Add(s);

            var mtb1 = new MenuTextBlock();

            BindTextBlock(mtb1.TBlock, "greenString");

            lmv.scrollerPanel.Children.Add(mtb1);

            SliderControl2 s1 = new SliderControl2();
            s1.SetMaxMinStep(0, 2, 0.1);
            s1.mainSlider.Value = (double)previewData.currentPreset.GreenShift;

            s1.mainSlider.ValueChanged += OnGreenAmount;
            lmv.scrollerPanel.Children.Add(s1);

            var mtb2 = new MenuTextBlock();

            BindTextBlock(mtb2.TBlock, "blueString");

            lmv.scrollerPanel.Children.Add(mtb2);

            SliderControl2 s2 = new SliderControl2();
            s2.SetMaxMinStep(0, 2, 0.1);
            s2.mainSlider.Value = (double)previewData.currentPreset.BlueShift;

            s2.mainSlider.ValueChanged += OnBlueAmount;
            lmv.scrollerPanel.Children.Add(s2);

            SlideLeft(menu3);
        }

        private void OnBlueAmount(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Each colour handler sends its one new channel shift, with the other two taken from
            // the preset.
            previewData.SetColourChange(previewData.currentPreset.RedShift, previewData.currentPreset.GreenShift, (float)e.NewValue);
            UpdateSettings();
        }

        private void OnGreenAmount(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            previewData.SetColourChange(previewData.currentPreset.RedShift, (float)e.NewValue, previewData.currentPreset.BlueShift);
            UpdateSettings();
        }

        private void OnRedAmount(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            previewData.SetColourChange((float)e.NewValue, previewData.currentPreset.GreenShift, previewData.currentPreset.BlueShift);
            UpdateSettings();
        }

        /// <summary>
        /// Layout page with the deskew, rotation and crop submenus, plus a mirror switch that
        /// starts from the viewer's current mirror state.
        /// </summary>
        private void OnLayout(object sender, RoutedEventArgs e)
        {
            menu2 = new PreviewListView();
            var lmv = (menu2 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.LayoutString;
            ms2.hitButton.Click += OnBackToMenu1;
            lmv.scrollerPanel.Children.Add(ms2);

            //   Deskew

            var ms = new MenuSelection();
            AddMenuSelection(ms, SmartWorks_MFP6.Properties.Resources.DeskewString, true, lmv.scrollerPanel);
            ms.hitButton.Click += OnDeskew;

            // Rotate

            var ms4 = new MenuSelection();
            AddMenuSelection(ms4, SmartWorks_MFP6.Properties.Resources.RotationString, true, lmv.scrollerPanel);
            ms4.hitButton.Click += OnRotate;

            //   Crop

            var ms2a = new MenuSelection();
            AddMenuSelection(ms2a, SmartWorks_MFP6.Properties.Resources.CropString, true, lmv.scrollerPanel);
            ms2a.hitButton.Click += OnCrop;

            //  Mirror

            var ms3 = new MenuSelectionSwitch();
            ms3.SetTitleText(SmartWorks_MFP6.Properties.Resources.MirrorString + ": ", 180, true);
            ms3.SetSwitch(PreviewViewer.Mirror);
            ms3.hitButton.Click += OnMirror;
            lmv.scrollerPanel.Children.Add(ms3);
            SlideLeft(menu2);
        }

        private void OnInvert(object sender, RoutedEventArgs e)
        {
            // Reads the switch state after the click and stores it as the invert filter.
            var ms = GetMenuSwitchFromButton(sender);

            previewData.SetInvert(ms.onSwitch.on);
            UpdateSettings();
        }

        private void OnMirror(object sender, RoutedEventArgs e)
        {
            var ms = GetMenuSwitchFromButton(sender);

            SetMirror(ms.onSwitch.on);
            // Mirroring changes the output, so the page is marked as edited.
            imageChanged = true;
        }

        /// <summary>
        /// Turns mirroring on or off in both the filter options and the viewer, then flips the
        /// Selection and PaperFrame rectangles to match.
        /// </summary>
        private void SetMirror(bool mir)
        {
            // When the mirror options report themselves disabled, transformations are enabled
            // again so the mirror takes effect.
            if (previewData.filterOptions.mirrorOptions.IsDisabled())
            {
                previewData.filterOptions.disableTransformations = false;
            }
            previewData.filterOptions.mirrorOptions.mirror = mir;
            PreviewViewer.Mirror = mir;

            // RotateImage is called with the current angle, so its relative turn is 0 and only the
            // flip flag acts. It gets the Y flag when the view is at 90 or 270 degrees and the X
            // flag otherwise.
            int angle = lastRotateAngle;
            if (angle == 90 || angle == 270)
            {
                mirrorYChanged = true;
                RotateImage(lastRotateAngle);
            }
            else
            {
                mirrorChanged = true;
                RotateImage(lastRotateAngle);
            }
            PreviewViewer.UpdateData(false);
            // The flags are cleared after the redraw, so later rotations do not flip again.
            mirrorChanged = false;
            mirrorYChanged = false;
        }

        /// <summary>
        /// Shows the measure line as an enabled tool, or hides it. The property has no getter.
        /// </summary>
        public bool ShowDeskew
        {
            set
            {
                PreviewViewer.Tools.SetToolMode(PreviewViewer.Tools.MeasureLine, value ? ToolModeType.Enabled : ToolModeType.Hidden);
            }
        }

        private void FullAutoDeskew()
        {
        }

        /// <summary>
        /// Opens the deskew page. The viewer is turned by the quarter turn plus the just-zeroed
        /// deskew. Back resets the line and discards the change. Apply runs OnDeskewOk before
        /// leaving the tool.
        /// </summary>
        private void OnDeskew(object sender, RoutedEventArgs e)
        {
            // the deskew line is downwards so we need to reset the image to zero so as to see the full image
            OnResetDeskew(null, null);
            PreviewViewer.RotationInDegrees = (float)deskewDegrees + rotateAngle;
            ShowSelectionRectangle = false;
            ShowDeskew = true;
            PreviewViewer.UpdateData(true);

            menu3 = new PreviewListView();
            var lmv = (menu3 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.DeskewString;
            ms2.hitButton.Click += OnResetDeskew;
            ms2.hitButton.Click += ReturnToImageFromTool;
            ms2.hitButton.Click += OnBackToMenu2;
            lmv.scrollerPanel.Children.Add(ms2);

            //    deskewString

            int deskewSize = 20;

            // Text block bound to previewData.deskewString, which OnUpdateDeskewValue rewrites
            // each time the line is repainted.
            var mtb = new TextBlock();
            mtb.Style = (Style)Application.Current.Resources["LightFontStyle"];
            mtb.Foreground = (Brush)Application.Current.Resources["TextColour"];
            mtb.FontSize = deskewSize;

            Binding b = new Binding("deskewString");
            b.Source = this.previewData;

            BindingOperations.SetBinding(mtb, TextBlock.TextProperty, b);

            lmv.scrollerPanel.Children.Add(mtb);

            //  Reset

            var ms3 = new MenuSelection();
            ms3.OnwardArrow.Visibility = Visibility.Hidden;
            ms3.title.Text = SmartWorks_MFP6.Properties.Resources.ResetString;
            ms3.hitButton.Click += OnResetDeskew;
            lmv.scrollerPanel.Children.Add(ms3);

            var ms5 = new MenuSelection();
            ms5.OnwardArrow.Visibility = Visibility.Hidden;
            ms5.title.Text = SmartWorks_MFP6.Properties.Resources.ApplyString;
            ms5.hitButton.Click += OnDeskewOk;
            ms5.hitButton.Click += ReturnToImageFromTool;
            ms5.hitButton.Click += OnBackToMenu2;
            lmv.scrollerPanel.Children.Add(ms5);
            // Opening the page marks the image as edited, even if nothing is applied.
            imageChanged = true;
            SlideLeft(menu3);
        }

        private void OnAutoDeskewTest(object sender, RoutedEventArgs e)
        {
            ApplyAutoDeskew();
        }

        /// <summary>
        /// Lays the measure line flat across the middle 80% of the image width, one tenth from the
        /// top. For a 1000×800 image it runs from (100, 80) to (900, 80). The deskew angle and its
        /// text go back to 0.
        /// </summary>
        private void OnResetDeskew(object sender, RoutedEventArgs e)
        {
            RectangleF rect = new RectangleF(PointF.Empty, PreviewViewer.GetImageSizeFromMemory());
            float dx = (float)(rect.Width / 10);
            float dy = (float)(rect.Height / 10);
            PreviewViewer.Tools.MeasureLine.ImageLine = new LineF(dx, dy, rect.Width - dx, dy);
            deskewDegrees = 0.0;
            previewData.deskewString = deskewDegrees.ToString();
            PreviewViewer.UpdateData(true);
        }

        /// <summary>
        /// Called from the line style on every repaint. Shows the line's angle to one decimal
        /// place, so 2.46 shows as 2.5 and 3 as 3.
        /// </summary>
        private void OnUpdateDeskewValue()
        {
            previewData.deskewString = PreviewViewer.Tools.MeasureLine.AngleInDegrees.ToString("0.#");
        }

        /// <summary>
        /// Hides the deskew and crop tools and puts the viewer back in plain image mode.
        /// </summary>
        private void ReturnToImageFromTool(object sender, RoutedEventArgs e)
        {
            ShowDeskew = false;
            ShowSelectionRectangle = false;
            PreviewViewer.Tools.SetToolMode(PreviewViewer.Tools.Image, ToolModeType.Enabled);
        }

        /// <summary>
        /// Applies the measure line's angle as the deskew and turns the view by the deskew plus the
        /// quarter turn. It also turns the Selection by the change since the last deskew, so the
        /// crop follows the image, and then updates lastDeskew.
        /// </summary>
        private void OnDeskewOk(object sender, RoutedEventArgs e)
        {
            imageChanged = true;
            deskewDegrees = PreviewViewer.Tools.MeasureLine.AngleInDegrees;
            PreviewViewer.RotationInDegrees = (float)deskewDegrees + rotateAngle;
            ShowDeskew = false;
            PreviewViewer.Tools.SetToolMode(PreviewViewer.Tools.Image, ToolModeType.Enabled);
            PreviewViewer.UpdateData(true);

            Size size = new Size();
            size.Height = (int)(PreviewViewer.GetImageSizeFromMemory().Height);
            size.Width = (int)(PreviewViewer.GetImageSizeFromMemory().Width);
            RectangleF rect2 = RotationHelper.RectToRotatedCoordinates(PreviewViewer.Tools.Selection.ImageCoordinates, deskewDegrees - lastDeskew, 0,
                false, false, size);

            PreviewViewer.Tools.Selection.ImageCoordinates = rect2;

            lastDeskew = deskewDegrees;
        }

        /// <summary>
        /// Rotation page with four fixed angles. Each entry carries its angle in dataTextStr for
        /// RotateImage(sender), and its button is stored so toolbar rotations can move the
        /// highlight. Back also runs OnLeaveRotate, which clears those references.
        /// </summary>
        private void OnRotate(object sender, RoutedEventArgs e)
        {
            rotateMenuActive = true;
            imageChanged = true;
            menu3 = new PreviewListView();
            var lmv = (menu3 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.RotationString;
            ms2.hitButton.Click += OnBackToMenu2;
            ms2.hitButton.Click += OnLeaveRotate;
            lmv.scrollerPanel.Children.Add(ms2);

            var ms3 = new MenuSelection();
            ms3.title.Text = "0°";
            ms3.dataTextStr = "0";
            ms3.hitButton.Click += RotateImage;
            ms3.hitButton.Click += OnStackItemSelected;
            zeroDegreesButton = ms3.hitButton;
            lmv.scrollerPanel.Children.Add(ms3);

            var ms4 = new MenuSelection();
            ms4.title.Text = "90°";
            ms4.dataTextStr = "90";
            ms4.hitButton.Click += RotateImage;
            ms4.hitButton.Click += OnStackItemSelected;
            ninetyDegreesButton = ms4.hitButton;
            lmv.scrollerPanel.Children.Add(ms4);

            var ms5 = new MenuSelection();
            ms5.title.Text = "180°";
            ms5.dataTextStr = "180";
            ms5.hitButton.Click += RotateImage;
            ms5.hitButton.Click += OnStackItemSelected;
            oneEightyDegreesButton = ms5.hitButton;
            lmv.scrollerPanel.Children.Add(ms5);

            var ms6 = new MenuSelection();
            ms6.title.Text = "270°";
            ms6.dataTextStr = "270";
            ms6.hitButton.Click += RotateImage;
            ms6.hitButton.Click += OnStackItemSelected;
            twoSeventyDegreesButton = ms6.hitButton;
            lmv.scrollerPanel.Children.Add(ms6);
            PreviewViewer.UpdateData(true);

            // Highlights the entry that matches the current quarter turn.
            switch (rotateAngle)
            {
                case 0:
                    ms3.selected = true;
                    break;
                case 90:
                    ms4.selected = true;
                    break;
                case 180:
                    ms5.selected = true;
                    break;
                case 270:
                    ms6.selected = true;
                    break;
            }
            SlideLeft(menu3);
        }

        private void OnLeaveRotate(object sender, RoutedEventArgs e)
        {
            rotateMenuActive = false;
            zeroDegreesButton = null;
            ninetyDegreesButton = null;
            oneEightyDegreesButton = null;
            twoSeventyDegreesButton = null;
        }

        /// <summary>
        /// Steps the angle down by 90, wrapping 0 to 270, applies it, and moves the rotation page
        /// highlight if that page is open.
        /// </summary>
        private void OnRotateLeft(object sender, RoutedEventArgs e)
        {
            rotateAngle -= 90;
            if (rotateAngle < 0)
            {
                rotateAngle = 360 + rotateAngle;
            }
            RotateImage(rotateAngle);

            SetRotationMenu();
        }

        /// <summary>
        /// Steps the angle up by 90, wrapping 270 to 0.
        /// </summary>
        private void OnRotateRight(object sender, RoutedEventArgs e)
        {
            rotateAngle += 90;
            if (rotateAngle >= 360)
            {
                rotateAngle -= 360;
            }
            RotateImage(rotateAngle);

            SetRotationMenu();
        }

        /// <summary>
        /// Acts only while the rotation page is open. It calls OnStackItemSelected directly with a
        /// stored button to move the highlight.
        /// </summary>
        private void SetRotationMenu()
        {
            if (rotateMenuActive == true)
            {
                Button msToSelect = null;

                switch (rotateAngle)
                {
                    case 0:
                        msToSelect = zeroDegreesButton;
                        break;
                    case 90:
                        msToSelect = ninetyDegreesButton;
                        break;
                    case 180:
                        msToSelect = oneEightyDegreesButton;
                        break;
                    case 270:
                        msToSelect = twoSeventyDegreesButton;
                        break;
                }

                if (msToSelect != null)
                {
                    OnStackItemSelected(msToSelect, null);
                }
            }
        }

        /// <summary>
        /// Sets the view's quarter turn to Angle and turns the Selection and PaperFrame rectangles
        /// by the angle relative to lastRotateAngle. The table gives (Angle − lastRotateAngle) mod
        /// 360: from 90 to 0 is 270, and from 0 to 90 is 90. An Angle outside the four values
        /// leaves rotateAngle unchanged and turns nothing.
        /// </summary>
        private void RotateImage(int Angle)
        {
            bool swapAxis = false;
            int rotAngle = 0;

            double dA = deskewDegrees;

            // Under mirroring the deskew is applied to the viewer in the opposite direction.
            if (PreviewViewer.Mirror)
            {
                dA = -dA;
            }

            switch (Angle)
            {
                case 0:

                    rotateAngle = 0;
                    switch (lastRotateAngle)
                    {
                        case 0:
                            rotAngle = 0;
                            break;
                        case 90:
                            rotAngle = 270;
                            swapAxis = true;
                            break;
                        case 180:
                            rotAngle = 180;
                            break;
                        case 270:
                            rotAngle = 90;
                            swapAxis = true;
                            break;
                    }
                    break;

                case 90:
                    rotateAngle = 90;
                    switch (lastRotateAngle)
                    {
                        case 0:
                            rotAngle = 90;
                            swapAxis = true;
                            break;
                        case 90:
                            rotAngle = 0;
                            break;
                        case 180:
                            rotAngle = 270;
                            swapAxis = true;
                            break;
                        case 270:
                            rotAngle = 180;
                            break;
                    }
                    break;

                case 180:
                    rotateAngle = 180;
                    switch (lastRotateAngle)
                    {
                        case 0:
                            rotAngle = 180;
                            break;
                        case 90:
                            rotAngle = 90;
                            swapAxis = true;
                            break;
                        case 180:
                            rotAngle = 0;
                            break;
                        case 270:
                            rotAngle = 270;
                            swapAxis = true;
                            break;
                    }
                    break;

                case 270:
                    rotateAngle = 270;
                    switch (lastRotateAngle)
                    {
                        case 0:
                            rotAngle = 270;
                            swapAxis = true;
                            break;
                        case 90:
                            rotAngle = 180;
                            break;
                        case 180:
                            rotAngle = 90;
                            swapAxis = true;
                            break;
                        case 270:
                            rotAngle = 0;
                            break;
                    }
                    break;
            }

            Size size = new Size();


            // The viewer is turned and redrawn before the rectangles are converted.
            PreviewViewer.RotationInDegrees = (float)(rotateAngle + dA);
            PreviewViewer.UpdateData(true);

            // A relative quarter turn swaps the image width and height passed to RotationHelper. A
            // half turn or no turn keeps them.
            if (swapAxis == true)
            {
                size.Height = GetPreviewWidth();
                size.Width = GetPreviewHeight();
            }
            else
            {
                size.Width = GetPreviewWidth();
                size.Height = GetPreviewHeight();

            }

            // Both rectangles are converted with the same turn and flip flags, so the crop and the
            // paper frame stay aligned.
            RectangleF newSelectionRect = RotationHelper.RectToRotatedCoordinates(PreviewViewer.Tools.Selection.ImageCoordinates, rotAngle, 0,
                mirrorChanged, mirrorYChanged, size);

            PreviewViewer.Tools.Selection.ImageCoordinates = newSelectionRect;



            RectangleF paperRect = RotationHelper.RectToRotatedCoordinates(PreviewViewer.Tools.PaperFrame.ImageCoordinates, rotAngle, 0,
            mirrorChanged, mirrorYChanged, size);

            PreviewViewer.Tools.PaperFrame.ImageCoordinates = paperRect;

            lastRotateAngle = rotateAngle;
        }

        private void RotateImage(object sender, RoutedEventArgs e)
        {
            int ang;
            // The angle comes from the entry's dataTextStr, and a failed parse gives 0.
            int.TryParse(GetMenuSelectionFromButton(sender).dataTextStr, out ang);
            RotateImage(ang);
        }

        /// <summary>
        /// Crop rectangle visibility: ActiveDraw while shown and Disabled otherwise. The getter
        /// returns the last value set.
        /// </summary>
        public bool ShowSelectionRectangle
        {
            get
            {
                return selectionOn;
            }
            set
            {
                PreviewViewer.Tools.SetToolMode(PreviewViewer.Tools.Selection, value ? ToolModeType.ActiveDraw : ToolModeType.Disabled);
                selectionOn = value;
            }
        }

        /// <summary>
        /// Crop page with four live figures bound to previewData, plus Reset and Apply. Back resets
        /// the crop and leaves the tool, and Apply keeps the rectangle and leaves it. The selection
        /// is drawn while the page is open.
        /// </summary>
        private void OnCrop(object sender, RoutedEventArgs e)
        {
            menu3 = new PreviewListView();
            var lmv = (menu3 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.CropString;
            ms2.hitButton.Click += OnBackToMenu2;
            ms2.hitButton.Click += OnResetCrop;
            ms2.hitButton.Click += ReturnToImageFromTool;
            lmv.scrollerPanel.Children.Add(ms2);

            if (cropFirstTime == true)
            {
                SetCropValues();
            }
            int cropFontSize = 20;

            //    leftString

            var mtbl3 = new TextBlock();
            mtbl3.Style = (Style)Application.Current.Resources["LightFontStyle"];
            mtbl3.Foreground = (Brush)Application.Current.Resources["TextColour"];
            mtbl3.FontSize = cropFontSize;

            Binding bl3 = new Binding("leftCrop");
            bl3.Source = this.previewData;

            BindingOperations.SetBinding(mtbl3, TextBlock.TextProperty, bl3);

            lmv.scrollerPanel.Children.Add(mtbl3);

            //    rightString

            var mtbr3 = new TextBlock();
            mtbr3.Style = (Style)Application.Current.Resources["LightFontStyle"];
            mtbr3.Foreground = (Brush)Application.Current.Resources["TextColour"];
            mtbr3.FontSize = cropFontSize;

            Binding br3 = new Binding("rightCrop");
            br3.Source = this.previewData;

            BindingOperations.SetBinding(mtbr3, TextBlock.TextProperty, br3);

            lmv.scrollerPanel.Children.Add(mtbr3);

            //    topString

            var mtbt3 = new TextBlock();
            mtbt3.Style = (Style)Application.Current.Resources["LightFontStyle"];
            mtbt3.Foreground = (Brush)Application.Current.Resources["TextColour"];
            mtbt3.FontSize = cropFontSize;

            Binding bt3 = new Binding("topCrop");
            bt3.Source = this.previewData;

            BindingOperations.SetBinding(mtbt3, TextBlock.TextProperty, bt3);

            lmv.scrollerPanel.Children.Add(mtbt3);

            //    bottomString

            var mtbb3 = new TextBlock();
            mtbb3.Style = (Style)Application.Current.Resources["LightFontStyle"];
            mtbb3.Foreground = (Brush)Application.Current.Resources["TextColour"];
            mtbb3.FontSize = cropFontSize;

            Binding bb3 = new Binding("bottomCrop");
            bb3.Source = this.previewData;

            BindingOperations.SetBinding(mtbb3, TextBlock.TextProperty, bb3);

            lmv.scrollerPanel.Children.Add(mtbb3);

            var ms3 = new MenuSelection();
            ms3.title.Text = SmartWorks_MFP6.Properties.Resources.ResetString;
            ms3.hitButton.Click += OnResetCrop;
            lmv.scrollerPanel.Children.Add(ms3);

            var ms5 = new MenuSelection();

            ms5.title.Text = SmartWorks_MFP6.Properties.Resources.ApplyString;
            ms5.hitButton.Click += OnApplyCrop;
            ms5.hitButton.Click += ReturnToImageFromTool;
            ms5.hitButton.Click += OnBackToMenu2;
            lmv.scrollerPanel.Children.Add(ms5);
            cropFirstTime = false;
            ShowSelectionRectangle = true;
            imageChanged = true;
            SlideLeft(menu3);
        }

        /// <summary>
        /// Puts the crop back to the paper frame and refreshes the figures. The tool is switched
        /// off and on again around the change.
        /// </summary>
        private void OnResetCrop(object sender, RoutedEventArgs e)
        {
            ShowSelectionRectangle = false;
            cropFirstTime = true;
            PreviewViewer.Tools.Selection.ImageCoordinates = PreviewViewer.Tools.PaperFrame.ImageCoordinates;
            SetCropValues();
            ShowSelectionRectangle = true;
        }

        /// <summary>
        /// Writes each edge's offset from the paper frame in inches, or in millimetres when
        /// IsUsingMM, to one decimal: (selection edge − paper edge) × conv / previewDpi. At 100 dpi
        /// a left edge at 150 against 100 reads 0.5 (12.7 mm), and a right edge at 900 against 1000
        /// reads −1. It runs on every frame repaint.
        /// </summary>
        private void SetCropValues()
        {
            double conv = 1;
            if (pApp.IsUsingMM() == true)
            {
                conv = 25.4;
            }
            var leftAmount = ((PreviewViewer.Tools.Selection.ImageCoordinates.Left - PreviewViewer.Tools.PaperFrame.ImageCoordinates.Left) * conv / previewDpi).ToString("0.#");
            var rightAmount = ((PreviewViewer.Tools.Selection.ImageCoordinates.Right - PreviewViewer.Tools.PaperFrame.ImageCoordinates.Right) * conv / previewDpi).ToString("0.#");
            var topAmount = ((PreviewViewer.Tools.Selection.ImageCoordinates.Top - PreviewViewer.Tools.PaperFrame.ImageCoordinates.Top) * conv / previewDpi).ToString("0.#");
            var bottomAmount = ((PreviewViewer.Tools.Selection.ImageCoordinates.Bottom - PreviewViewer.Tools.PaperFrame.ImageCoordinates.Bottom) * conv / previewDpi).ToString("0.#");

            previewData.leftCrop = Properties.Resources.LeftString + ": " + leftAmount;
            previewData.rightCrop = Properties.Resources.RightString + ": " + rightAmount;
            previewData.topCrop = Properties.Resources.TopString + ": " + topAmount;
            previewData.bottomCrop = Properties.Resources.BottomString + ": " + bottomAmount;
        }

        private void OnApplyCrop(object sender, RoutedEventArgs e)
        {
            ShowSelectionRectangle = false;
        }

        /// <summary>
        /// Settings page. Copies and the printer items follow printerSettingVis. Media appears only
        /// when the printer reports trays, and output tray only when it has output trays. Print
        /// sample is offered for print and copy types. Save a copy and rename are offered for scan,
        /// copy-and-archive and edit presets with single-page file types.
        /// </summary>
        private void OnPreviewSettings(object sender, RoutedEventArgs e)
        {
            menu2 = new PreviewListView();
            var lmv = (menu2 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.SettingsString;
            ms2.hitButton.Click += OnBackToMenu1;
            lmv.scrollerPanel.Children.Add(ms2);

            //copies

            var ms13 = new MenuSelection();

            AddMenuSelectionWithStringBinding(ms13, "presetCopiesStr", true, lmv.scrollerPanel);
            BindUserControlVisability(ms13, "printerSettingVis");
            ms13.hitButton.Click += OnStackItemSelected;
            ms13.hitButton.Click += OnCopiesClick;

            // printer media

            var trays = pApp.currentPrinterInfo.numPrinterBins;
            bool printerMediaSelectable = true;

            if (trays > 0)
            {
                var ms18 = new MenuSelection();

                AddMenuSelectionWithStringBinding(ms18, "printerMediaStr", printerMediaSelectable, lmv.scrollerPanel);
                BindUserControlVisability(ms18, "printerSettingVis");
                if (printerMediaSelectable)
                {
                    ms18.hitButton.Click += OnStackItemSelected;
                    ms18.hitButton.Click += OnPrinterMedia;
                }
            }

            if (pApp.currentPrinterInfo.printerHasOutputTrays)
            {
                var ms19 = new MenuSelection();
                BindUserControlVisability(ms19, "outTrayVis");
                ms19.OnwardArrow.Visibility = Visibility.Visible;
                ms19.title.Text = SmartWorks_MFP6.Properties.Resources.OutputTrayString;
                ms19.hitButton.Click += OnStackItemSelected;
                ms19.hitButton.Click += OnPrinterOuputTray;
                lmv.scrollerPanel.Children.Add(ms19);
            }

            if (previewData.currentPreset.type == PresetType.PRINT_PRESET || previewData.currentPreset.type == PresetType.COPY_PRESET || previewData.currentPreset.type == PresetType.COPY_AND_ARCHIVE_PRESET)
            {
                var msPrintSample = new MenuSelection();
                msPrintSample.title.Text = SmartWorks_MFP6.Properties.Resources.PrintASampleString;
                BindUserControlVisability(msPrintSample, "printerSettingVis");

                msPrintSample.hitButton.Click += OnStackItemSelected;
                msPrintSample.hitButton.Click += OnPrintSample;
                lmv.scrollerPanel.Children.Add(msPrintSample);
            }

            //
            // Save a copy

            if (previewData.currentPreset.type == PresetType.SCAN_PRESET || previewData.currentPreset.type == PresetType.COPY_AND_ARCHIVE_PRESET || previewData.currentPreset.type == PresetType.EDIT_PRESET)
            {

                if (pApp.IsMultipageFileType(previewData.currentPreset.scanFileType) == false)
                {

                    var ms18 = new MenuSelection();

                    ms18.title.Text = SmartWorks_MFP6.Properties.Resources.SaveACopy;

                    ms18.hitButton.Click += OnStackItemSelected;
                    ms18.hitButton.Click += OnSaveACopy;
                    lmv.scrollerPanel.Children.Add(ms18);
                }
            }

            // change file name

            if (previewData.currentPreset.type == PresetType.SCAN_PRESET || previewData.currentPreset.type == PresetType.COPY_AND_ARCHIVE_PRESET || previewData.currentPreset.type == PresetType.EDIT_PRESET)
            {

                if (pApp.IsMultipageFileType(previewData.currentPreset.scanFileType) == false)
                {

                    // Rename permission. With users active, power users and users each need their
                    // own setting, and any other level gets no rename entry. Without users, the
                    // no-users setting decides.
                    UserLevel userLevel = pApp.GetCurrentUser().userLevel;

                    bool changeFileName = false;

                    if (pApp.appSettings.UsersActive == true)
                    {
                        if (userLevel == UserLevel.PowerUser && (bool)pApp.appSettings.allowChangeFileNameForPowerUsers == true)
                        {
                            changeFileName = true;
                        }
                        if (userLevel == UserLevel.User && (bool)pApp.appSettings.allowChangeFileNameForUsers == true)
                        {
                            changeFileName = true;
                        }
                    }
                    else
                    {
                        if ((bool)pApp.appSettings.allowChangeFileNameNoUsers == true)
                        {
                            changeFileName = true;
                        }
                        if ((bool)pApp.appSettings.allowChangeFileNameNoUsers == true)
                        {
                            changeFileName = true;
                        }
                    }

                    if (changeFileName == true)
                    {

                        var ms19 = new MenuSelection();

                        ms19.title.Text = SmartWorks_MFP6.Properties.Resources.ChangeFileNameString;

                        ms19.hitButton.Click += OnStackItemSelected;
                        ms19.hitButton.Click += OnChangeFileName;
                        lmv.scrollerPanel.Children.Add(ms19);
                    }
                }
            }


            SlideLeft(menu2);
        }

        /// <summary>
        /// Renames the output file. The app's actual file name and the last scan file (or the
        /// opened file, for edit) both get the typed base name in their own folders, keeping the
        /// extension. Typing "Plan" turns "scans\Scan001.pdf" into "scans\Plan.pdf".
        /// </summary>
        private void OnChangeFileName(object sender, RoutedEventArgs e)
        {
            // After a rename, Go no longer asks before overwriting the edited file.
            showEditFileOverWrite = false;
            string filename;
            filename = pApp.GetActualFileName();
            if (previewData.currentPreset.type == PresetType.EDIT_PRESET)
            {
                filename = pApp.openFilename;
            }

            string fpath = Path.GetDirectoryName(filename);

            string filename2 = string.Empty;
            if (previewData.currentPreset.type == PresetType.EDIT_PRESET)
            {
                filename2 = Path.GetFileNameWithoutExtension(pApp.openFilename);
            }
            else
            {
                filename2 = Path.GetFileNameWithoutExtension(pApp.GetActualFileName());
            }
            string ext = Path.GetExtension(filename);

            FileNameDialog fnd = new FileNameDialog(filename2);
            var res = fnd.ShowDialog();
            if (res != null && res == true)
            {
                string newFileName = fpath + "\\" + fnd.filename + ext;
                pApp.SetActualFileName(newFileName);

                string oldFileName = string.Empty;
                string newFileName2 = oldFileName = string.Empty;
                if (previewData.currentPreset.type == PresetType.EDIT_PRESET)
                {
                    oldFileName = pApp.openFilename;
                    fpath = Path.GetDirectoryName(oldFileName);
                    newFileName2 = fpath + "\\" + fnd.filename + ext;
                    pApp.openFilename = newFileName2;
                }
                else
                {
                    oldFileName = pApp.GetScanLastFileName();
                    fpath = Path.GetDirectoryName(oldFileName);
                    newFileName2 = fpath + "\\" + fnd.filename + ext;
                }


                // An existing target is replaced only if the user confirms. Closing the dialog or
                // declining returns at once.
                if (System.IO.File.Exists(newFileName2))
                {
                    MessageDialog md = new MessageDialog(SmartWorks_MFP6.Properties.Resources.OverWriteFileString, false, true);
                    var res2 = md.ShowDialog();
                    if (res2 != null)
                    {
                        if (res2 == true)
                        {
                            pApp.SetScanLastFileName(newFileName2);
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    pApp.SetScanLastFileName(newFileName2);
                }
                // The old file is moved to the new name. An existing target is deleted first
                // unless it is the same path ignoring case. Any file error is swallowed.
                try
                {
                    if (System.IO.File.Exists(oldFileName))
                    {
                        if (System.IO.File.Exists(newFileName2) && !string.Equals(oldFileName, newFileName2, StringComparison.OrdinalIgnoreCase))
                        {
                            System.IO.File.Delete(newFileName2);
                        }
                        System.IO.File.Move(oldFileName, newFileName2);
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Output tray list. Auto, Top and Lower map to outTray 0, 1 and 2 through the dataTextStr
        /// codes AUTO, TOP and FRONT.
        /// </summary>
        private void OnPrinterOuputTray(object sender, RoutedEventArgs e)
        {
            menu3 = new PreviewListView();
            var lmv = (menu3 as PreviewListView);

            var ms22 = new MenuSelectionBackControl();
            ms22.title.Text = SmartWorks_MFP6.Properties.Resources.OutputTrayString;
            ms22.hitButton.Click += OnBackToMenu2;
            ms22.hitButton.Click += OnBackToMenu2;
            lmv.scrollerPanel.Children.Add(ms22);

            var ms23 = new MenuSelection();

            ms23 = new MenuSelection();
            ms23.title.Text = SmartWorks_MFP6.Properties.Resources.AutoString;
            ms23.dataTextStr = "AUTO";
            ms23.hitButton.Click += OnStackItemSelected;
            ms23.hitButton.Click += OnOutTraySelected;
            if (pApp.currentPrinterInfo.outTray == 0)
            {
                ms23.selected = true;
            }

            lmv.scrollerPanel.Children.Add(ms23);

            var ms24 = new MenuSelection();
            ms24.title.Text = SmartWorks_MFP6.Properties.Resources.TopTrayString;
            ms24.hitButton.Click += OnStackItemSelected;
            ms24.hitButton.Click += OnOutTraySelected;
            ms24.dataTextStr = "TOP";
            if (pApp.currentPrinterInfo.outTray == 1)
            {
                ms24.selected = true;
            }
            lmv.scrollerPanel.Children.Add(ms24);

            var ms25 = new MenuSelection();
            ms25.title.Text = SmartWorks_MFP6.Properties.Resources.LowerTrayString;
            ms25.hitButton.Click += OnStackItemSelected;
            ms25.hitButton.Click += OnOutTraySelected;
            ms25.dataTextStr = "FRONT";
            if (pApp.currentPrinterInfo.outTray == 2)
            {
                ms25.selected = true;
            }
            lmv.scrollerPanel.Children.Add(ms25);

            SlideLeft(menu3);
        }

        /// <summary>
        /// Maps the code back to outTray. An unknown code leaves it unchanged.
        /// </summary>
        private void OnOutTraySelected(object sender, RoutedEventArgs e)
        {
            App pApp = (App)Application.Current;
            var ms = GetMenuSelectionFromButton(sender);
            if (ms != null)
            {
                var text = ms.dataTextStr;
                switch (text)
                {
                    case "AUTO":
                        pApp.currentPrinterInfo.outTray = 0;
                        break;
                    case "TOP":
                        pApp.currentPrinterInfo.outTray = 1;
                        break;
                    case "FRONT":
                        pApp.currentPrinterInfo.outTray = 2;
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the current view to a new numbered file beside the source, then passes it on to
        /// the save destination. With a temporary directory the source is the last scan file,
        /// otherwise the actual last scan name. Edit presets use the opened file and its format.
        /// </summary>
        private void OnSaveACopy(object sender, RoutedEventArgs e)
        {
            FileFormatType currentScanFileType = pApp.GetGSFileType(previewData.currentPreset.scanFileType);
            string filenameScan;
            bool saveToNetwork = false;
            if (pApp.IsUsingTempLocalDirectory())
            {
                filenameScan = pApp.GetScanLastFileName();
                saveToNetwork = true;
            }
            else
            {
                filenameScan = pApp.GetActualLastScanName();
            }

            if (previewData.currentPreset.type == PresetType.EDIT_PRESET)
            {
                filenameScan = pApp.openFilename;
                currentScanFileType = pApp.openFileInfo.format;
            }

            // Finds the first free name: with "Scan.pdf" and "Scan (1).pdf" present, n=2 gives
            // "Scan (2).pdf". exists becomes true once no file has the candidate name.
            int n = 0;
            bool exists = false;
            string fileWithoutExt = System.IO.Path.GetFileNameWithoutExtension(filenameScan);
            string path = System.IO.Path.GetDirectoryName(filenameScan);
            string newfileName;
            do
            {
                n++;
                newfileName = path + "\\" + fileWithoutExt + " (" + n.ToString() + ")";
                newfileName += System.IO.Path.GetExtension(filenameScan);
                if (System.IO.File.Exists(newfileName) == false)
                {
                    exists = true;
                }
            }
            while (exists == false);
            WaitWindow ww = new WaitWindow();
            ww.SetTitleMessage(Properties.Resources.PleaseWaitString);
            ww.Show();
            // The save runs on the thread pool while the UI thread blocks.
            Task.Run(async () =>
            {
                await AsyncSaveFile(newfileName, currentScanFileType, previewData.currentPreset.colourMode);
            }).Wait();
            ww.Close();
            // lastScanFilePath points at the copy only while the copy is passed on, and is
            // restored afterwards.
            if (saveToNetwork)
            {
                pApp.lastScanFilePath = newfileName;
            }
            if (pApp.IsSavePathaNetworkFolder(null) == true)
            {
                SaveToNetwork(true, false, false, true);
            }
            else
            {
                pApp.SaveFromTempToLocal(true);
            }
            if (saveToNetwork)
            {
                pApp.lastScanFilePath = filenameScan;
            }
        }

        /// <summary>
        /// Shows a WaitWindow2 owned by the main window and runs SaveFile through it on this view's
        /// dispatcher. Returns a task that completes when the window closes.
        /// </summary>
        Task ShowSavePopup<TPopup>(TPopup popup, string newfileName, FileFormatType ft, ColourMode cm) where TPopup : WaitWindow2
        {
            var task = new TaskCompletionSource<object>();
            popup.Owner = Application.Current.MainWindow;
            popup.Closed += delegate (object s, EventArgs a) { task.SetResult(null); };
            popup.Show(() =>
            {
                SaveFile(newfileName, ft, previewData.currentPreset.colourMode);
            }, this.Dispatcher);
            popup.Focus();
            return task.Task;
        }

        /// <summary>
        /// Prints one copy at the preset's scale, blocking behind a wait window that runs on its
        /// own thread. A result that is not zero shows a printing error.
        /// </summary>
        private void OnPrintSample(object sender, RoutedEventArgs e)
        {
            GetMenuSelectionFromButton(sender);

            ThreadedWaitWindow waitWindow = new ThreadedWaitWindow();
            waitWindow.Start();
            int printResult = 0;
            Task.Run(async () =>
            {
                printResult = await OnPrintAsync(1, previewData.currentPreset.printScale);
            }).Wait();
            waitWindow.Stop();
            if (printResult != 0)
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.ErrorString + "(" + Properties.Resources.PrintingString + ")", false, true);
            }
        }

        private void OnPrinterMedia(object sender, RoutedEventArgs e)
        {
            menu3 = new PreviewListView();

            var lmv = (menu3 as PreviewListView);
            BuildPrinterMediaList(lmv);
            SlideLeft(menu3);
        }

        /// <summary>
        /// Rebuilds the media page into lmv. After MFPPrinter_UpdateMediaInfo, each tray that
        /// reports a media name gets an entry "name (width units)". The entry is highlighted if it
        /// is the current tray, with the tray index in dataTextStr and the bare name in
        /// dataTextStr2. A Retrieve entry ends the list.
        /// </summary>
        private void BuildPrinterMediaList(PreviewListView lmv)
        {
            lmv.scrollerPanel.Children.Clear();
            var ms = new MenuSelectionBackControl();
            ms.title.Text = SmartWorks_MFP6.Properties.Resources.PrinterMediaString;
            ms.hitButton.Click += OnBackToMenu2;
            lmv.scrollerPanel.Children.Add(ms);

            App pApp = (App)Application.Current;

            PrinterInfo printerInfo = pApp.GetCurrentPrinterInfo();

            TaltaDor.MFPPrinter_UpdateMediaInfo(printerInfo.isUSB, pApp.canonLang);

            int trays = pApp.GetNumberOfPrintTrays();
            List<string> mediaList = new List<string>();

            if (trays >= 1)
            {
                for (int i = 0; i < trays; i++)
                {
                    string str = "";
                    double dWidth = 0;
                    string fullStr = "";

                    if (pApp.GetCurrentPrintMediaStr(i, ref str))
                    {
                        MenuSelection ms2 = new MenuSelection();
                        fullStr = str;

                        mediaList.Add(str);
                        {
                            string units = SmartWorks_MFP6.Properties.Resources.InchesString;
                            if (pApp.GetCurrentMediaWidthInches(i, ref dWidth))
                            {
                                // Widths stay in inches unless mm is in use and the width is not
                                // zero. 36 in shows as 914.4mm.
                                if (dWidth != 0 && pApp.GetUsesMM() == true)
                                {
                                    units = SmartWorks_MFP6.Properties.Resources.mmString;
                                    dWidth *= 25.4;
                                }
                                fullStr += " (" + dWidth.ToString() + units + ")";
                            }
                        }

                        if (i == pApp.currentPrinterInfo.trayNumber)
                        {
                            ms2.selected = true;
                        }
                        else
                        {
                            ms2.selected = false;
                        }

                        ms2.title.Text = fullStr;
                        ms2.dataTextStr = i.ToString();
                        ms2.dataTextStr2 = str;
                        ms2.hitButton.Click += OnStackItemSelected;
                        ms2.hitButton.Click += OnMediaSelected;
                        lmv.scrollerPanel.Children.Add(ms2);
                    }
                }
                // Auto roll selection is offered only when two or more trays report media and all
                // names are equal. A single tray or mixed media gives no switch.
                bool allSame = true;

                if (mediaList.Count > 1)
                {
                    string str1 = mediaList[0];
                    for (int i = 0; i < mediaList.Count; i++)
                    {
                        if (mediaList[i] != str1)
                        {
                            allSame = false;
                        }
                    }
                }
                else
                {
                    allSame = false;
                }

                if (allSame == true)
                {
                    autoRollSwitch = new MenuSelectionSwitch();
                    autoRollSwitch.SetTitleText(SmartWorks_MFP6.Properties.Resources.AutoRollSelectString + ": ", 180, true);
                    if (printerInfo.selectByMediaType == true)
                    {
                        autoRollSwitch.SetSwitch(true);
                    }
                    else
                    {
                        autoRollSwitch.SetSwitch(false);
                    }
                    autoRollSwitch.hitButton.Click += OnAutoRollSwitch;
                    lmv.scrollerPanel.Children.Add(autoRollSwitch);
                }
                SetAutoMediaListSections(printerInfo.selectByMediaType);
            }
            var ms3 = new MenuSelection2();

            ms3.title.Text = SmartWorks_MFP6.Properties.Resources.RetrieveMediaInfoString;
            ms3.hitButton.Click += OnSelectPrinterMedia;
            ms3.hitButton.Click += OnUpdatePrinterMedia;
            lmv.scrollerPanel.Children.Add(ms3);
        }

        /// <summary>
        /// Highlights the Retrieve entry through its dispatcher.
        /// </summary>
        private void OnSelectPrinterMedia(object sender, RoutedEventArgs e)
        {
            var ms = GetMenuSelectionFromButton2(sender);
            if (ms != null)
            {
                ms.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                  delegate ()
                  {
                      ms.selected = true;
                  }));
            }
        }

        /// <summary>
        /// Reads the printer media again, rebuilds the page in place inside menu3, and confirms
        /// with a dialog that has only OK.
        /// </summary>
        private void OnUpdatePrinterMedia(object sender, RoutedEventArgs e)
        {
            var ms = GetMenuSelectionFromButton2(sender);
            if (ms != null)
            {
                ms.selected = true;
            }
            App pApp = (App)Application.Current;
            var lmv = (menu3 as PreviewListView);

            pApp.UpdatePrintMediaInfo();

            BuildPrinterMediaList(lmv);

            ms = GetMenuSelectionFromButton2(sender);
            if (ms != null)
            {
                ms.selected = false;
            }
            MessageDialog md = new MessageDialog(SmartWorks_MFP6.Properties.Resources.MediaInfoUpdatedString, true, true);

            md.title.Text = SmartWorks_MFP6.Properties.Resources.MediaInfoUpdatedString;
            md.okButton.title.Text = SmartWorks_MFP6.Properties.Resources.OkString;

            md.cancelButton.Visibility = Visibility.Collapsed;
            md.ShowDialog();
        }

        /// <summary>
        /// Stores the chosen tray index, or 0 if the code is not a number. Turns off
        /// select-by-media-type and its switch, shows the tray's media name, and updates output
        /// tray visibility.
        /// </summary>
        private void OnMediaSelected(object sender, RoutedEventArgs e)
        {
            var ms = GetMenuSelectionFromButton(sender);
            PrinterInfo printerInfo = pApp.GetCurrentPrinterInfo();
            if (ms != null)
            {
                int num = 0;
                if (int.TryParse(ms.dataTextStr, out num) == true)
                {
                    printerInfo.trayNumber = num;
                }
                else
                {
                    printerInfo.trayNumber = 0;
                }
            }
            printerInfo.selectByMediaType = false;
            if (autoRollSwitch != null)
            {
                autoRollSwitch.SetSwitch(false);
            }
            previewData.printerMediaStr = ms.dataTextStr2;
            previewData.UpDateOutTrayVis();
        }

        /// <summary>
        /// Copies the switch state into the printer's select-by-media-type flag and redraws the
        /// highlights.
        /// </summary>
        private void OnAutoRollSwitch(object sender, RoutedEventArgs e)
        {
            PrinterInfo printerInfo = pApp.GetCurrentPrinterInfo();
            if (autoRollSwitch.onSwitch.on == true)
            {
                printerInfo.selectByMediaType = true;
            }
            else
            {
                printerInfo.selectByMediaType = false;
            }
            SetAutoMediaListSections(printerInfo.selectByMediaType);
        }

        /// <summary>
        /// Redraws the media highlights from printerInfo, not from the argument. With
        /// select-by-media-type on, every MenuSelection child is highlighted; otherwise only the
        /// child whose position in the panel equals trayNumber. If none matched, the child at
        /// position 1 is highlighted and trayNumber is reset to 0.
        /// </summary>
        private void SetAutoMediaListSections(bool on)
        {
            PrinterInfo printerInfo = pApp.GetCurrentPrinterInfo();

            var lmv = (menu3 as PreviewListView);

            int j = 0;
            bool num = false;
            foreach (var item in lmv.scrollerPanel.Children)
            {
                var data = item as MenuSelection;
                if (data != null)
                {
                    if (printerInfo.selectByMediaType == true)
                    {
                        data.selected = true;
                    }
                    else
                    {
                        if (j == printerInfo.trayNumber)
                        {
                            data.selected = true;
                            num = true;
                        }
                        else
                        {
                            data.selected = false;
                        }
                    }
                }
                j++;
            }

            if (printerInfo.selectByMediaType == false) // if not selected, select second entry
            {
                if (num == false)
                {
                    var ms = lmv.scrollerPanel.Children[1] as MenuSelection;
                    ms.selected = true;
                    printerInfo.trayNumber = 0;
                }
            }
        }

        /// <summary>
        /// Copies page with a 308 by 308 keypad limited to two digits, starting from the preset's
        /// count. Changes are tracked through a value-changed hook on the keypad's label text.
        /// </summary>
        private void OnCopiesClick(object sender, RoutedEventArgs e)
        {
            menu3 = new PreviewListView();
            var lmv = (menu3 as PreviewListView);

            var ms2 = new MenuSelectionBackControl();
            ms2.title.Text = SmartWorks_MFP6.Properties.Resources.CopiesString;
            ms2.hitButton.Click += OnBackToMenu2;
            lmv.scrollerPanel.Children.Add(ms2);

            numpad = new DialogNumPad();
            numpad.Width = menuItemWidth * 1.1;
            numpad.Height = menuItemWidth * 1.1;
            numpad.HorizontalAlignment = HorizontalAlignment.Center;
            numpad.SetMaxCharacters(2);
            numpad.HideDecimalPoint();
            numpad.SetInitDisplay(previewData.currentPreset.noOfCopies.ToString("0"));
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock)).AddValueChanged(numpad.valLabel, OnCalculatorCopiesChanged);
            lmv.scrollerPanel.Children.Add(numpad);
            SlideLeft(menu3);
        }

        private void OnCalculatorCopiesChanged(object sender, EventArgs e)
        {
            int num;
            // Empty or non-numeric text is ignored. A new number updates both the shown string and
            // the preset, and the two-digit limit caps it at 99.
            if (numpad.valLabel.Text != null && numpad.valLabel.Text != "" && int.TryParse(numpad.valLabel.Text, out num) == true)
            {
                if (num != previewData.currentPreset.noOfCopies)
                {
                    previewData.presetCopiesStr = numpad.valLabel.Text;
                    previewData.currentPreset.noOfCopies = num;
                }
            }
        }

        //
        // some handy functions
        //

        private void AddMenuSelection(MenuSelection ms, string titleText, bool onWardVis, StackPanel stackPanel)
        {
            // Sizes the entry to the menu width with a 220-wide title, left-aligns it, shows the
            // onward arrow when asked, and appends it to the panel.
            ms.title.Text = titleText;
            ms.Width = menuItemWidth;
            ms.titleViewBox.Width = menuItemWidth - 60;
            ms.HorizontalAlignment = HorizontalAlignment.Left;
            if (onWardVis)
            {
                ms.OnwardArrow.Visibility = Visibility.Visible;
            }
            stackPanel.Children.Add(ms);
        }

        /// <summary>
        /// Same layout as AddMenuSelection, but the title is bound to a previewData property
        /// instead of fixed text.
        /// </summary>
        private void AddMenuSelectionWithStringBinding(MenuSelection ms, string bindString, bool onWardVis, StackPanel stackPanel)
        {
            ms.Width = menuItemWidth;
            ms.titleViewBox.Width = menuItemWidth - 60;
            ms.HorizontalAlignment = HorizontalAlignment.Left;
            if (onWardVis)
            {
                ms.OnwardArrow.Visibility = Visibility.Visible;
            }
            BindTextBlock(ms.title, bindString);
            stackPanel.Children.Add(ms);
        }

        /// <summary>
        /// Binds a text block to the named previewData property.
        /// </summary>
        private void BindTextBlock(TextBlock textBlock, string propertyName)
        {
            Binding b = new Binding(propertyName);
            b.Source = this.previewData;

            textBlock.SetBinding(TextBlock.TextProperty, b);
        }

        /// <summary>
        /// Binds a control's Visibility to the named previewData property.
        /// </summary>
        private void BindUserControlVisability(UserControl uc, string propertyName)
        {
            Binding b = new Binding(propertyName);
            b.Source = this.previewData;

            BindingOperations.SetBinding(uc, VisibilityProperty, b);
        }

        /// <summary>
        /// Walks the logical tree up from the button until it reaches the MenuSelectionSwitch that
        /// holds it.
        /// </summary>
        private MenuSelectionSwitch GetMenuSwitchFromButton(Object sender)
        {
            DependencyObject parentObject = (sender as Button).Parent;

            while (!(parentObject is MenuSelectionSwitch))
            {
                parentObject = LogicalTreeHelper.GetParent(parentObject);
            }

            return parentObject as MenuSelectionSwitch;
        }

        /// <summary>
        /// The same walk, stopping at the enclosing MenuSelection.
        /// </summary>
        private MenuSelection GetMenuSelectionFromButton(Object sender)
        {
            DependencyObject parentObject = (sender as Button).Parent;

            while (!(parentObject is MenuSelection))
            {
                parentObject = LogicalTreeHelper.GetParent(parentObject);
            }

            return parentObject as MenuSelection;
        }

        /// <summary>
        /// Setting it true also marks the image as edited, while setting it false leaves
        /// imageChanged as it was. When it is true at Go or at the next page, the settings are
        /// stored as the custom preset.
        /// </summary>
        public bool filterSettingsChange
        {
            get
            {
                return _filterSettingsChange;
            }
            internal set
            {
                _filterSettingsChange = value;
                if (filterSettingsChange)
                {
                    imageChanged = true;
                }
            }
        }

        /// <summary>
        /// Single-choice highlighting. Clears selected on every MenuSelection in the nearest
        /// StackPanel above the button, then selects the clicked entry, swallowing any failure.
        /// SetRotationMenu also calls it with a stored button and no event args.
        /// </summary>
        private void OnStackItemSelected(object sender, RoutedEventArgs e)
        {
            try
            {
                var button = sender as Button;
                DependencyObject parentObject = button.Parent;

                while (!(parentObject is StackPanel))
                {
                    parentObject = LogicalTreeHelper.GetParent(parentObject);
                }

                var stackPanel = parentObject as StackPanel;
                if (stackPanel != null)
                {
                    for (int i = 0; i < stackPanel.Children.Count; i++)
                    {
                        var item = stackPanel.Children[i] as MenuSelection;
                        if (item != null)
                        {
                            item.selected = false;
                        }
                    }
                }

                parentObject = button.Parent;
                while (!(parentObject is MenuSelection))
                {
                    parentObject = LogicalTreeHelper.GetParent(parentObject);
                }
                (parentObject as MenuSelection).selected = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// The menus stay disabled until the slide's completion callback enables them again.
        /// </summary>
        private void SlideLeft(UserControl menu)
        {
            EnableMenus(false);
            storyBoardComplete = OnStoryBoardComplete;
            menuSlide.SlideLeft(menu, OnStoryBoardComplete);
        }

        private void SlideRight(UserControl menu)
        {
            EnableMenus(false);
            storyBoardComplete = OnStoryBoardComplete;
            menuSlide.SlideRight(menu, OnStoryBoardComplete);
        }

        private void OnStoryBoardComplete(object sender, EventArgs e)
        {
            EnableMenus(true);
        }

        /// <summary>
        /// Deeper menus exist only after their page has been opened, hence the null checks.
        /// </summary>
        private void EnableMenus(bool enable)
        {
            if (menu1 != null)
            {
                menu1.IsEnabled = enable;
            }
            if (menu2 != null)
            {
                menu2.IsEnabled = enable;
            }
            if (menu3 != null)
            {
                menu3.IsEnabled = enable;
            }
            if (menu4 != null)
            {
                menu4.IsEnabled = enable;
            }
        }

        /// <summary>
        /// Each back handler slides to the menu stored for that level.
        /// </summary>
        private void OnBackToMenu1(object sender, RoutedEventArgs e)
        {
            SlideRight(menu1);
        }

        private void OnBackToMenu2(object sender, RoutedEventArgs e)
        {
            SlideRight(menu2);
        }

        private void OnBackToMenu3(object sender, RoutedEventArgs e)
        {
            SlideRight(menu3);
        }

        /// <summary>
        /// Starts the one-minute idle check and prepares the preview, unless the scan was
        /// cancelled.
        /// </summary>
        public void UpdatePreview()
        {
            if (scanCancelled)
            {
                return;
            }
            TimeSpan interval = new TimeSpan(0, 1, 0);
            uiTimer.Interval = interval;
            uiTimer.Tick += OnUITimer;
            uiTimer.Start();
            InitPreview();
        }

        /// <summary>
        /// Compares system idle time with the timeout. With 5 minutes set, anything over 300
        /// seconds leaves through OnBackButton and calls EndApp with the standby shutdown mode.
        /// </summary>
        private void OnUITimer(object sender, EventArgs e)
        {
            IdleTimeInfo idleInfo = UserActivityFilter.GetIdleTimeInfo();
            TimeSpan timeOut = new TimeSpan(0, pApp.appSettings.TimeOutMins, 0);
            if (idleInfo.IdleTime.TotalSeconds > timeOut.TotalSeconds)
            {
                uiTimer.Stop();
                ClosePreview();
                OnBackButton(null, null);
                pApp.EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_STANDBY, true);
            }
        }

        /// <summary>
        /// Prepares the viewer for editing. Order matters: the timer refresh stops, tools and
        /// rectangles are set to the full image, styles are attached, then auto size and auto
        /// deskew may change the rectangles. Batch jobs stop there with Go waiting; other jobs
        /// detect black/white points, apply the automatic ones and redraw.
        /// </summary>
        private void InitPreview()
        {
            App pApp = (App)Application.Current;
            // previewDpi is read before the cancel check, so it is set even for a cancelled scan.
            previewDpi = pApp.GetPreviewDpi();
            if (scanCancelled)
            {
                return;
            }
            screenTimerActive = false;
            screenTimer.Stop();
            slidersActive = true;
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    ActiviateMainMenu(true);
                }));
            PreviewViewer.Tools.SetToolMode(PreviewViewer.Tools.Image, ToolModeType.Enabled);
            // Both rectangles start as the whole image, and auto size may shrink them below.
            RectangleF rect = new RectangleF(PointF.Empty, PreviewViewer.GetImageSizeFromMemory());
            PreviewViewer.Tools.PaperFrame.ImageCoordinates = rect;
            PreviewViewer.Tools.Selection.ImageCoordinates = rect;
            viewerFunctions.functionSetFilterOptions(viewerFunctions.handle, ref previewData.filterOptions);

            // The frame style paints the crop rectangle and, through updateCropRect, refreshes the
            // crop figures on every repaint.
            var frameStyle = new myFrameStyle();
            frameStyle.fullWindowRect = PreviewViewer.GetRectGetFullWindowF();
            frameStyle.SetRectTool(PreviewViewer.Tools.Selection);
            frameStyle.updateCropRect += SetCropValues;
            PreviewViewer.Tools.Selection.Style = frameStyle;

            var lineStyle = new myLineStyle();
            PreviewViewer.Tools.MeasureLine.style = lineStyle;
            float dx = (float)(rect.Width / 10);
            float dy = (float)(rect.Height / 10);
            // The measure line starts flat, one tenth into the image, as in OnResetDeskew.
            PreviewViewer.Tools.MeasureLine.ImageLine = new LineF(dx, dy, rect.Width - dx, dy);
            lineStyle.upDateDeskew += OnUpdateDeskewValue;
            PreviewViewer.Tools.SetToolMode(PreviewViewer.Tools.Selection, ToolModeType.Disabled);
            screenTimer.Stop();

            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    // Auto size runs before auto deskew, so the deskew rectangle is derived from
                    // the detected document.
                    if (pApp.IsGSAutoSizeActive())
                    {
                        frameStyle.gsAutoSizeActive = true;
                        imageChanged = true;
                        if (FindDocumentAutoSizeGS())
                        {
                            imageChanged = true;
                        }
                    }
                    if (pApp.appSettings.useAutoDeskew)
                    {
                        ApplyAutoDeskew();
                        imageChanged = true;
                    }
                }));

            if (previewData.currentPreset != null)
            {
                // Batch jobs skip black/white detection. Go is put in its wait state and the
                // status is set to complete.
                if (pApp.batchModeActive)
                {
                    uiTimer.Start();
                    goButton.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate ()
                        {
                            goButton.ShowWait();
                            pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE, null);
                        }));
                    screenTimer.Stop();
                    return;
                }
                screenTimerActive = false;
                screenTimer.Stop();
                goButton.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate ()
                    {
                        goButton.ShowEnabled(true);
                        pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE, null);
                    }));
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate ()
                    {
                        // FindBWPoints fills scanBP and scanWP before SetAutoWhitePt reads them.
                        FindBWPoints(out scanBP, out scanWP);
                        SetAutoWhitePt();
                    }));
                // Blocks until the viewer's pending update ends, then redraws unless the viewer
                // was disposed in the meantime.
                PreviewViewer.WaitForUpdate().Wait();
                if (!isVeiwerDisposed)
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                        delegate ()
                        {
                            PreviewViewer.UpdateData(true);
                        }));
                }
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate ()
                    {
                        pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE, null);
                    }));
            }
        }

        /// <summary>
        /// When automatic paper white is on, derives the points from the measured levels with a
        /// white margin of 10. Threshold mode uses white point scanWP − 10 and gain (255 −
        /// whitePoint) / (10 / 3.33), capped at 5: scanWP 255 gives 245 and gain ≈3.33, and scanWP
        /// 240 gives 230 and gain 5. Standard mode uses scanBP and scanWP − 10. The filters are
        /// pushed and redrawn in both cases.
        /// </summary>
        private void SetAutoWhitePt()
        {
            if (previewData.currentPreset.paperWhiteAuto)
            {
                if (previewData.currentPreset.useAbsoluteThresholdWBPoint)
                {
                    int whiteMargin = 10;
                    byte whitePoint = (byte)(scanWP - whiteMargin);
                    int blackMargin = 0;
                    double gain = (255.0 - whitePoint) / (whiteMargin / 3.33);
                    if (gain > 5.0)
                    {
                        gain = 5.0;
                    }
                    previewData.SetThresholdBWPoints((byte)(scanBP + blackMargin), whitePoint, gain);
                    filterSettingsChange = true;
                }
                else
                {
                    int whiteMargin = 10;
                    byte whitePoint = (byte)(scanWP - whiteMargin);
                    previewData.SetStandardBWPointsValues(scanBP, whitePoint);
                    filterSettingsChange = true;
                }
            }
            viewerFunctions.functionSetFilterOptions(viewerFunctions.handle, ref previewData.filterOptions);
            PreviewViewer.UpdateData(false);
        }

        /// <summary>
        /// Detects the skew, derives a rectangle from the selection with DeskewHelper, and turns
        /// the view by the deskew alone. It then turns that rectangle by the change since
        /// lastDeskew and makes it the Selection.
        /// </summary>
        private void ApplyAutoDeskew()
        {
            FindAutoDeskew();
            RectangleF deskewRect = DeskewHelper.FindAutoDeskewRect(PreviewViewer.Tools.Selection.ImageCoordinates, -deskewDegrees);
            PreviewViewer.RotationInDegrees = (float)deskewDegrees;
            Size size = new Size();
            size.Height = (int)(PreviewViewer.GetImageSizeFromMemory().Height);
            size.Width = (int)(PreviewViewer.GetImageSizeFromMemory().Width);
            RectangleF rect = RotationHelper.RectToRotatedCoordinates(deskewRect, deskewDegrees - lastDeskew, 0, false, false, size);
            PreviewViewer.Tools.Selection.ImageCoordinates = rect;
            PreviewViewer.UpdateData(false);
        }

        /// <summary>
        /// Runs alignment detection on the memory image with no output and blocks until it ends. On
        /// success it stores the angle and returns true; otherwise deskewDegrees is left unchanged.
        /// </summary>
        private bool FindAutoDeskew()
        {
            var tfo = TransferOptions.Default;
            tfo.sourceOptions.source = TransferSourceType.MEMORY;
            tfo.targetOptions.target = TransferTargetType.NONE;
            var detectTask = managedTask.DetectAlignment(tfo);
            detectTask.Wait();
            if (detectTask.Result.Item1 == CtxResult.OK)
            {
                deskewDegrees = detectTask.Result.Item2;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs black/white level detection and blocks until it ends. On failure the outputs stay 0
        /// and 255. It returns true in every case.
        /// </summary>
        private bool FindBWPoints(out byte blackPoint, out byte whitePoint)
        {
            blackPoint = 0;
            whitePoint = 255;
            var tfo = TransferOptions.Default;
            tfo.sourceOptions.source = TransferSourceType.MEMORY;
            tfo.targetOptions.target = TransferTargetType.NONE;
            var detectTask = managedTask.DetectBWPoint(tfo);
            detectTask.Wait();
            if (detectTask.Result.Item1 == CtxResult.OK)
            {
                blackPoint = detectTask.Result.Item2;
                whitePoint = detectTask.Result.Item3;
            }
            return true;
        }

        /// <summary>
        /// Converts the detected document edges from scan resolution to preview pixels by
        /// previewDpi / dpiX, in integer arithmetic. At a 600 dpi scan and 100 dpi preview, left
        /// 605 becomes 100 and a span of 6000 becomes 1000. A zero dpi or right edge returns false
        /// without touching the rectangles.
        /// </summary>
        private bool FindDocumentAutoSizeGS()
        {
            int dpiX = 0;
            int left = 0;
            int right = 0;
            int top = 0;
            int bottom = 0;
            var detectTask = managedTask.DetectSize();
            detectTask.Wait();
            if (detectTask.Result.Item1 == CtxResult.OK)
            {
                bottom = detectTask.Result.Item2.bottom;
                top = detectTask.Result.Item2.top;
                left = detectTask.Result.Item2.left;
                right = detectTask.Result.Item2.right;
                dpiX = detectTask.Result.Item2.dpiX;
                if (dpiX != 0 && right != 0)
                {
                    float x = left * previewDpi / dpiX;
                    float y = top * previewDpi / dpiX;
                    float width = (right - left) * previewDpi / dpiX;
                    float height = (bottom - top) * previewDpi / dpiX;
                    RectangleF imageRect = new RectangleF(PointF.Empty, PreviewViewer.GetImageSizeFromMemory());
                    // Clipping keeps the rectangle inside the memory image: y 700 with height 200
                    // on an 800-high image becomes height 100.
                    if (y + height > imageRect.Height)
                    {
                        height = imageRect.Height - y;
                    }
                    if (x + width > imageRect.Width)
                    {
                        width = imageRect.Width - x;
                    }
                    gsAutoSizeRect = new RectangleF(x, y, width, height);
                    PreviewViewer.Tools.PaperFrame.ImageCoordinates = gsAutoSizeRect;
                    PreviewViewer.Tools.Selection.ImageCoordinates = gsAutoSizeRect;
                }
                else
                {
                    return false;
                }
                PreviewViewer.UpdateData(false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stops the idle timer and hides and disposes the viewer only once; later calls skip the
        /// disposal. Errors are swallowed.
        /// </summary>
        public void ClosePreview()
        {
            try
            {
                uiTimer.Stop();
                if (!isVeiwerDisposed)
                {
                    isVeiwerDisposed = true;
                    PreviewViewer.Visibility = Visibility.Hidden;
                    PreviewViewer.Dispose();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Between pages of a batch: stops the idle timer, saves or prints this page, and stores
        /// changed filters as the custom preset.
        /// </summary>
        internal void PreviewNextPage()
        {
            uiTimer.Stop();
            SavePage();
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    if (filterSettingsChange)
                    {
                        pApp.SetPresetFromPreview(previewData.currentPreset, SmartWorks_MFP6.Properties.Resources.CustomPresetString, false);
                    }
                }));
        }

        /// <summary>
        /// Stores or prints one page according to the preset type. Scan and copy-and-archive append
        /// a multipage page when it was edited and no rescan is pending, or rewrite a single-page
        /// file when it was edited. Copy saves the page for sets unless a rescan is pending, or
        /// prints it. multiReScan is cleared at the end.
        /// </summary>
        internal void SavePage()
        {
            var ww = new WaitWindow();
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    ww.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
                    ww.Show();
                }));
            FileFormatType currentScanFileType = pApp.GetGSFileType(previewData.currentPreset.scanFileType);
            if (previewData.currentPreset.type == PresetType.SCAN_PRESET || previewData.currentPreset.type == PresetType.COPY_AND_ARCHIVE_PRESET)
            {
                ww.SetSecondTitleMessage(SmartWorks_MFP6.Properties.Resources.SavingFileString);
                if (pApp.IsMultipageFileType(previewData.currentPreset.scanFileType))
                {
                    if (imageChanged && !multiReScan)
                    {
                        SavePDFPage();
                    }
                    ww.Close();
                }
                else
                {
                    ww.SetSecondTitleMessage(SmartWorks_MFP6.Properties.Resources.SavingFileString);
                    if (imageChanged)
                    {
                        SaveFile(pApp.GetScanLastFileName(), currentScanFileType, previewData.currentPreset.colourMode);
                    }
                    ww.Close();
                    pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE, null);
                }
            }
            if (previewData.currentPreset.type == PresetType.COPY_PRESET)
            {
                if (pApp.appSettings.setsOn)
                {
                    ww.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
                    if (!multiReScan)
                    {
                        SaveFile(pApp.GetScanLastFileName(), currentScanFileType, previewData.currentPreset.colourMode);
                    }
                }
                else
                {
                    ww.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PrintingString);
                    int copies = previewData.copies;
                    OnPrint(copies, previewData.currentPreset.printScale);
                    pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE, null);
                }
                ww.Close();
            }
            // Copy-and-archive also prints the page, after the save above, with the page's copy
            // count.
            if (previewData.currentPreset.type == PresetType.COPY_AND_ARCHIVE_PRESET)
            {
                int copies = previewData.copies;
                OnPrint(copies, previewData.currentPreset.printScale);
                pApp.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE, null);
            }
            multiReScan = false;
        }

        /// <summary>
        /// Prints the current view from memory, treating copies below 1 as 1. With a preset, the
        /// scale comes from GetPrintRotationScale (fit to roll or auto rotate, which can also add a
        /// print rotation) or is printScale/100, so 50 gives 0.5. Returns 0 on success or an
        /// ignorable error, and 1 otherwise.
        /// </summary>
        private async Task<int> OnPrintAsync(int copies, double printScale)
        {
            if (copies < 1)
            {
                copies = 1;
            }
            var tfo = TransferOptions.Default;
            tfo.transferType = TransferType.TRANSFER_FILE;
            tfo.sourceOptions.source = TransferSourceType.MEMORY;
            tfo.targetOptions.target = TransferTargetType.PRINTER;
            tfo.filterOptions = previewData.filterOptions;
            tfo.filterOptions.scaleOptions.factorX = printScale / 100.0;
            tfo.filterOptions.scaleOptions.factorY = printScale / 100.0;

            Size size = new Size();
            size.Width = (int)PreviewViewer.Tools.Selection.ImageCoordinates.Width;
            size.Height = (int)PreviewViewer.Tools.Selection.ImageCoordinates.Height;
            double rotation = rotateAngle + deskewDegrees;
            int printRotation = 0;
            double rotationScale = 1.0;

            if (previewData.currentPreset != null)
            {
                if (previewData.currentPreset.printFitToRoll || previewData.currentPreset.printAutoRotate)
                {
                    pApp.GetPrintRotationScale(previewData.currentPreset, out printRotation, out rotationScale, size);
                    printScale = rotationScale;
                }
                else
                {
                    printScale = previewData.currentPreset.printScale / 100.0;
                }
                tfo.filterOptions.scaleOptions.factorX = printScale;
                tfo.filterOptions.scaleOptions.factorY = printScale;
                PrinterInfo printerInfo = pApp.GetCurrentPrinterInfo();
                pApp.InitPrinterForPrint(printerInfo, previewData.currentPreset, copies);
            }

            // The area and fit size follow the selection turned by the print rotation. A 1000 px
            // width at scale 0.5 gives 1000 × 0.5 + 0.5, truncated to 500.
            RectangleF area = RotationHelper.RectToRotatedCoordinates(PreviewViewer.Tools.Selection.ImageCoordinates, printRotation, 0, false, false, size);
            tfo.sourceOptions.memoryOptions.RotateInDegrees = rotation + printRotation;
            size.Width = (int)area.Width;
            size.Height = (int)area.Height;
            tfo.filterOptions.fitOptions.length = (int)(size.Height * printScale + 0.5);
            tfo.filterOptions.fitOptions.width = (int)(size.Width * printScale + 0.5);
            tfo.sourceOptions.memoryOptions.Area = area;

            int scanDpi = 200;
            // Auto crop adds equal printer margins of scanDpi × autoCropSizemm / 25.4 pixels; 300
            // dpi and 5 mm give 59.
            if (previewData.currentPreset.autoCrop)
            {
                scanDpi = TaltaDor.GetScanDpi(previewData.currentPreset);
                tfo.filterOptions.printerMarginOptions.top = (int)(scanDpi * pApp.appSettings.autoCropSizemm / 25.4);
                tfo.filterOptions.printerMarginOptions.bottom = (int)(scanDpi * pApp.appSettings.autoCropSizemm / 25.4);
                tfo.filterOptions.printerMarginOptions.left = (int)(scanDpi * pApp.appSettings.autoCropSizemm / 25.4);
                tfo.filterOptions.printerMarginOptions.right = (int)(scanDpi * pApp.appSettings.autoCropSizemm / 25.4);
            }

            LogFiles log = new LogFiles();
            log.Init();
            log.AddPrintOut(previewData.currentPreset, copies, printScale * 100.0);
            CtxResult result = await managedTask.Transfer(tfo);
            if (result.IsError && !ErrorHandler.IgnoreError(result))
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Synchronous print used between pages. It applies its own fit-to-roll and auto-rotate
        /// rules instead of GetPrintRotationScale and ends by enabling Go again.
        /// </summary>
        private void OnPrint(int copies, double printScale)
        {
            if (copies < 1)
            {
                copies = 1;
            }
            var tfo = TransferOptions.Default;
            tfo.transferType = TransferType.TRANSFER_FILE;
            tfo.sourceOptions.source = TransferSourceType.MEMORY;
            tfo.targetOptions.target = TransferTargetType.PRINTER;
            tfo.filterOptions = previewData.filterOptions;
            tfo.filterOptions.scaleOptions.factorX = printScale / 100.0;
            tfo.filterOptions.scaleOptions.factorY = printScale / 100.0;

            Size size = new Size();
            size.Width = (int)PreviewViewer.Tools.Selection.ImageCoordinates.Width;
            size.Height = (int)PreviewViewer.Tools.Selection.ImageCoordinates.Height;
            double rotation = rotateAngle + deskewDegrees;
            double printRotation = 0;

            if (previewData.currentPreset != null)
            {
                printScale = previewData.currentPreset.printScale / 100.0;
                double mediaWidth = 0;
                if (previewData.currentPreset.printFitToRoll || previewData.currentPreset.printAutoRotate)
                {
                    int mediaTray = pApp.GetPrinterInfoMediaTray();
                    bool widthKnown = pApp.GetCurrentMediaWidthInches(mediaTray, ref mediaWidth);
                    // Fit to roll sets scale = usable media width / image width in inches, after a
                    // fixed amount is taken off the media width. With 36 in media and a 2000 px
                    // selection at 100 dpi (20 in), the scale is about 35.76 / 20 ≈ 1.79. Portrait
                    // images under auto rotate use their height as the width.
                    if (mediaWidth != 0)
                    {
                        mediaWidth -= 0.2362204724409449;
                        double imageWidth = (double)size.Width / previewDpi;
                        if (previewData.currentPreset.printFitToRoll && widthKnown)
                        {
                            if (previewData.currentPreset.printAutoRotate && size.Height > size.Width)
                            {
                                imageWidth = (double)size.Height / previewDpi;
                            }
                            printScale = mediaWidth / imageWidth;
                            tfo.filterOptions.scaleOptions.factorX = printScale;
                            tfo.filterOptions.scaleOptions.factorY = printScale;
                        }
                        // Auto rotate turns a portrait image by 270 when its scaled height in
                        // inches fits the usable width, after subtracting twice the auto-crop
                        // margin for copy presets. A zero previewDpi skips the check.
                        if (previewData.currentPreset.printAutoRotate && widthKnown && size.Height > size.Width)
                        {
                            bool fitsRotated = false;
                            double cropMargin = 0;
                            if (previewData.currentPreset.type == PresetType.COPY_PRESET || previewData.currentPreset.type == PresetType.COPY_AND_ARCHIVE_PRESET)
                            {
                                if (previewData.currentPreset.autoCrop)
                                {
                                    cropMargin = pApp.appSettings.autoCropSizemm / 25.4;
                                }
                            }
                            if (previewDpi != 0 && widthKnown)
                            {
                                if (size.Height * printScale / previewDpi - cropMargin * 2 <= mediaWidth)
                                {
                                    fitsRotated = true;
                                }
                            }
                            else
                            {
                                widthKnown = false;
                            }
                            if (widthKnown && fitsRotated)
                            {
                                printRotation += 270;
                            }
                        }
                    }
                }
                PrinterInfo printerInfo = pApp.GetCurrentPrinterInfo();
                pApp.InitPrinterForPrint(printerInfo, previewData.currentPreset, copies);
            }

            RectangleF area = RotationHelper.RectToRotatedCoordinates(PreviewViewer.Tools.Selection.ImageCoordinates, printRotation, 0, false, false, size);
            tfo.sourceOptions.memoryOptions.RotateInDegrees = rotation + printRotation;
            size.Width = (int)area.Width;
            size.Height = (int)area.Height;
            tfo.filterOptions.fitOptions.length = (int)(size.Height * printScale + 0.5);
            tfo.filterOptions.fitOptions.width = (int)(size.Width * printScale + 0.5);
            tfo.sourceOptions.memoryOptions.Area = area;

            int scanDpi = 200;
            if (previewData.currentPreset.autoCrop)
            {
                scanDpi = TaltaDor.GetScanDpi(previewData.currentPreset);
                tfo.filterOptions.printerMarginOptions.top = (int)(scanDpi * pApp.appSettings.autoCropSizemm / 25.4);
                tfo.filterOptions.printerMarginOptions.bottom = (int)(scanDpi * pApp.appSettings.autoCropSizemm / 25.4);
                tfo.filterOptions.printerMarginOptions.left = (int)(scanDpi * pApp.appSettings.autoCropSizemm / 25.4);
                tfo.filterOptions.printerMarginOptions.right = (int)(scanDpi * pApp.appSettings.autoCropSizemm / 25.4);
            }

            LogFiles log = new LogFiles();
            log.Init();
            log.AddPrintOut(previewData.currentPreset, copies, printScale * 100.0);
            TransferBlocking(tfo);
            goButton.ShowEnabled(true);
        }

        /// <summary>
        /// Acts only for network destinations. Encrypts first when asked and the target is an
        /// encrypted PDF, then runs the modal network window with the delete, overwrite and copy
        /// flags. Errors from the dialog are swallowed.
        /// </summary>
        private void SaveToNetwork(bool doEncryption, bool deleteTempFile, bool overwriteFile, bool saveAcopy = false)
        {
            if (pApp.IsSavePathaNetworkFolder(null))
            {
                if (doEncryption && pApp.IsEncryptedPDF(previewData.currentPreset.scanFileType))
                {
                    pApp.GetTaltaDor().EncryptPDF();
                }
                var networkWindow = new WaitWindowNetwork(deleteTempFile, overwriteFile, saveAcopy);
                try
                {
                    networkWindow.ShowDialog();
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Builds file TransferOptions from the current view. They take the format, compression
        /// from SetGSFileCompression, the filters, an optional embedded ICC profile, the selection
        /// as the area, and a rotation of deskew plus quarter turn.
        /// </summary>
        private void SetUpSaveFile(string filename, FileFormatType fileFormat, ColourMode cm, out TransferOptions tfo)
        {
            tfo = TransferOptions.Default;
            tfo.transferType = TransferType.TRANSFER_FILE;
            tfo.sourceOptions.source = TransferSourceType.MEMORY;
            tfo.targetOptions.target = TransferTargetType.FILE;
            tfo.targetOptions.file1.fileFormat = fileFormat;
            SetGSFileCompression(ref tfo, cm, previewData.currentPreset.scanFileType);
            tfo.filterOptions = previewData.filterOptions;

            if (previewData.currentPreset.embedOutputProfile)
            {
                string profilePath;
                pApp.GetProfileToEmbed(previewData.currentPreset, out profilePath);
                tfo.targetOptions.file1.baseOptions.iccPath = profilePath;
            }

            Size size = new Size();
            size.Width = (int)PreviewViewer.Tools.Selection.ImageCoordinates.Width;
            size.Height = (int)PreviewViewer.Tools.Selection.ImageCoordinates.Height;
            tfo.sourceOptions.memoryOptions.RotateInDegrees = deskewDegrees + rotateAngle;

            PointF copyPos = new PointF();
            copyPos.X = PreviewViewer.Tools.Selection.ImageCoordinates.X;
            // The area is the selection converted with no turn, and with the X flip when the view
            // is mirrored.
            RectangleF area = RotationHelper.RectToRotatedCoordinates(PreviewViewer.Tools.Selection.ImageCoordinates, 0, 0, PreviewViewer.Mirror, false, size);
            double deskew = deskewDegrees;
            // Under mirroring the area's X is mirrored as in SavePDFPage. At 90 and 270 the
            // transfer turns the other quarter way, with the deskew negated when the angle is 270.
            if (PreviewViewer.Mirror)
            {
                if (rotateAngle == 180 || rotateAngle == 270)
                {
                    deskew = -deskewDegrees;
                }
                if (rotateAngle == 0 || rotateAngle == 180)
                {
                    copyPos.X = PreviewViewer.Tools.Image.FullCoordinates.Width - (PreviewViewer.Tools.Selection.ImageCoordinates.X + PreviewViewer.Tools.Selection.ImageCoordinates.Width);
                    area.X = copyPos.X;
                }
                if (rotateAngle == 90 || rotateAngle == 270)
                {
                    copyPos.X = PreviewViewer.Tools.Image.FullCoordinates.Width - (PreviewViewer.Tools.Selection.ImageCoordinates.X + PreviewViewer.Tools.Selection.ImageCoordinates.Width);
                    area.X = copyPos.X;
                    int angle = 90;
                    if (rotateAngle == 90)
                    {
                        angle = 270;
                    }
                    tfo.sourceOptions.memoryOptions.RotateInDegrees = angle + deskew;
                }
            }

            // For copy with sets, the print rotation and scale decide the turn, and the area is
            // recomputed with the deskew and mirror.
            if (previewData.currentPreset.type == PresetType.COPY_PRESET && pApp.appSettings.setsOn)
            {
                double scale;
                pApp.GetPrintRotationScale(previewData.currentPreset, out rotateAngle, out scale, size);
                tfo.sourceOptions.memoryOptions.RotateInDegrees = deskewDegrees + rotateAngle;
                area = RotationHelper.RectToRotatedCoordinates(PreviewViewer.Tools.Selection.ImageCoordinates, rotateAngle, deskewDegrees, PreviewViewer.Mirror, false, size);
            }

            size.Width = (int)area.Width;
            size.Height = (int)area.Height;
            tfo.sourceOptions.memoryOptions.Area = area;
            tfo.targetOptions.twoFiles = false;
            tfo.targetOptions.file1.baseOptions.outputPath = filename;
        }

        /// <summary>
        /// Awaitable save without the XML scan info, used by OnSaveACopy.
        /// </summary>
        private async Task AsyncSaveFile(string filename, FileFormatType fileFormat, ColourMode cm)
        {
            TransferOptions tfo = TransferOptions.Default;
            SetUpSaveFile(filename, fileFormat, cm, out tfo);
            await managedTask.Transfer(tfo);
        }

        /// <summary>
        /// Blocking save. Writes the XML scan info first when that setting is on, and reports
        /// transfer errors through TransferBlocking.
        /// </summary>
        private void SaveFile(string filename, FileFormatType fileFormat, ColourMode cm)
        {
            TransferOptions tfo = TransferOptions.Default;
            SetUpSaveFile(filename, fileFormat, cm, out tfo);
            if (pApp.appSettings.saveUserXMLInfo)
            {
                pApp.SaveXMLScanInfo(filename);
            }
            TransferBlocking(tfo);
        }

        /// <summary>
        /// Takes the JPEG quality from the quality level of the app's current preset, or 50 when
        /// none matches. The file type then decides which options receive it and which compression
        /// applies. Black and white uses G4 for TIFF and DWF and flate for PDF, while other modes
        /// get JPEG quality or uncompressed TIFF. Multipage PDF and raw TIFF keep the defaults.
        /// </summary>
        private void SetGSFileCompression(ref TransferOptions tfo, ColourMode cm, InternalFileType ft)
        {
            App app = (App)Application.Current;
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
            }

            switch (ft)
            {
                case InternalFileType.JPG:
                    tfo.targetOptions.file1.jpgOptions.quality = jpgQuality;
                    break;

                case InternalFileType.DWF:
                    if (cm == ColourMode.BlackAndWhite)
                    {
                        tfo.targetOptions.file1.dwfOptions.tifOptions.compression = TiffCompressionType.G4;
                    }
                    else
                    {
                        tfo.targetOptions.file1.dwfOptions.jpgOptions.quality = jpgQuality;
                    }
                    break;

                // PDF/A output is PDF/A-1b with the title "Scan", and flate is set on or off
                // explicitly.
                case InternalFileType.PDFA:
                    tfo.targetOptions.file1.pdfOptions.version = PdfVersion.PDFA_1B;
                    tfo.targetOptions.file1.pdfOptions.jpgOptions.quality = jpgQuality;
                    tfo.targetOptions.file1.pdfOptions.title = "Scan";
                    if (cm == ColourMode.BlackAndWhite)
                    {
                        tfo.targetOptions.file1.pdfOptions.flateCompression = true;
                    }
                    else
                    {
                        tfo.targetOptions.file1.pdfOptions.flateCompression = false;
                    }
                    break;

                // Plain PDF sets flate only for black and white; other modes keep the default.
                case InternalFileType.PDF:
                    tfo.targetOptions.file1.pdfOptions.version = PdfVersion.V1_4_COMPATIBLE;
                    tfo.targetOptions.file1.pdfOptions.jpgOptions.quality = jpgQuality;
                    tfo.targetOptions.file1.pdfOptions.title = "Scan";
                    if (cm == ColourMode.BlackAndWhite)
                    {
                        tfo.targetOptions.file1.pdfOptions.flateCompression = true;
                    }
                    break;

                case InternalFileType.TIFF:
                case InternalFileType.MTIFF:
                    if (cm == ColourMode.BlackAndWhite)
                    {
                        tfo.targetOptions.file1.tifOptions.compression = TiffCompressionType.G4;
                    }
                    else
                    {
                        tfo.targetOptions.file1.tifOptions.compression = TiffCompressionType.NONE;
                    }
                    break;

                case InternalFileType.MPDF:
                case InternalFileType.RAW_TIF:
                default:
                    break;
            }
        }

        /// <summary>
        /// Must run before UpdatePreview. It clears the task's memory, attaches the viewer while
        /// blocking on the thread pool, takes the viewer's function table, pushes the current
        /// filters and starts the 500 ms refresh timer.
        /// </summary>
        public void SetMagagedTask(ManagedTask manTask, bool scanned)
        {
            managedTask = manTask;
            managedTask.ClearMemory().Wait();
            Task.Run(async () =>
            {
                await PreviewViewer.Attach(managedTask);
            }).Wait();
            viewerFunctions = PreviewViewer.GetInterface();
            viewerFunctions.functionSetFilterOptions(viewerFunctions.handle, ref previewData.filterOptions);
            previewScanned = scanned;
            screenTimerActive = true;
            TimeSpan interval = new TimeSpan(0, 0, 0, 0, 500);
            screenTimer.Interval = interval;
            screenTimer.Tick += OnTimerTick;
            screenTimer.Start();
        }

        /// <summary>
        /// Pushes previewData's filter options into the viewer, flags the change and redraws. It
        /// does nothing until InitPreview has run.
        /// </summary>
        private void UpdateSettings()
        {
            if (slidersActive)
            {
                viewerFunctions.functionSetFilterOptions(viewerFunctions.handle, ref previewData.filterOptions);
                filterSettingsChange = true;
                PreviewViewer.UpdateData(false);
            }
        }

        internal void SetSlidersFromPreset(Preset preset, bool v)
        {
        }

        /// <summary>
        /// The timer stops itself at the start of each tick, so ticks never overlap, and restarts
        /// only while screenTimerActive. From the third tick on, each tick redraws the viewer,
        /// until InitPreview clears the flag.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            tickCount++;
            screenTimer.Stop();
            if (updatingPreview)
            {
                tickCount = 0;
                updatingPreview = false;
                return;
            }
            if (tickCount > 2)
            {
                updatingPreview = true;
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate ()
                    {
                        PreviewViewer.UpdateData(true);
                    }));
            }
            updatingPreview = false;
            if (screenTimerActive)
            {
                screenTimer.Start();
            }
        }

        private void OnZoomExtents(object sender, RoutedEventArgs e)
        {
            // Redraws with UpdateData(true), the same call used after rotating.
            PreviewViewer.UpdateData(true);
        }

        private void OnZoomOutButton(object sender, RoutedEventArgs e)
        {
            // Zoom moves in steps of √2, so two presses halve or double it.
            PreviewViewer.Zoom /= (float)Math.Sqrt(2);
            PreviewViewer.UpdateData(false);
        }

        private void OnZoominButton(object sender, RoutedEventArgs e)
        {
            PreviewViewer.Zoom *= (float)Math.Sqrt(2);
            PreviewViewer.UpdateData(false);
        }

        /// <summary>
        /// Signatures of the events the frame and line styles raise on each paint.
        /// </summary>
        public delegate void UpdateCropRectDelegate();

        public delegate void UpdateDeskew();

        /// <summary>
        /// Paints the deskew measure line as a black 3 px stroke under a white 1 px stroke with
        /// round caps, adds marks of size 5 at both ends, then raises upDateDeskew.
        /// </summary>
        private class myLineStyle : ILineStyle
        {
            private float GuideSize = 10f;

            public event UpdateDeskew upDateDeskew;

            public void Paint(Graphics g, LineF line)
            {
                var pen = new Pen(System.Drawing.Color.Black, 3);
                this.PaintLine(g, pen, line);

                pen = new Pen(System.Drawing.Color.White, 1);
                this.PaintLine(g, pen, line);
                this.PaintGuidemarks(g, line);
                if (upDateDeskew != null)
                {
                    upDateDeskew();
                }
            }

            public void PaintGuidemarks(Graphics g, LineF line)
            {
                var pen = new Pen(System.Drawing.Color.Black, 3);
                this.PaintGuidemarks(g, line, pen);
                pen = new Pen(System.Drawing.Color.White, 1);
                this.PaintGuidemarks(g, line, pen);
            }

            private void PaintGuidemarks(Graphics g, LineF line, Pen pen)
            {
                pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                Guidemarks.MarkPoint(g, pen, line.Start, GuideSize / 2);
                Guidemarks.MarkPoint(g, pen, line.End, GuideSize / 2);
            }

            public void PaintOriginal(Graphics g, LineF line)
            {
            }

            private void PaintLine(Graphics g, Pen pen, LineF line)
            {
                pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                g.DrawLine(pen, line.Start, line.End);
            }
        }

        /// <summary>
        /// Paints the crop rectangle. While the tool is active, the inside is shaded with
        /// translucent black (alpha 96) and outlined in solid black. When the tool is disabled the
        /// outline is dashed 4 on 2; with auto size active and the window size known, everything
        /// outside the rectangle is painted opaque white. updateCropRect is raised after each
        /// paint.
        /// </summary>
        private class myFrameStyle : IRectangleStyle
        {
            private RectangleTool frameTool;
            public bool gsAutoSizeActive = false;
            public RectangleF fullWindowRect;

            public event UpdateCropRectDelegate updateCropRect;

            public void SetRectTool(RectangleTool tool)
            {
                this.frameTool = tool;
            }

            public void Paint(Graphics g, RectangleF rectangle)
            {
                var brush = new System.Drawing.SolidBrush(Color.FromArgb(96, Color.Black));

                if (this.frameTool.ToolMode != ToolModeType.Disabled)
                {
                    using (var region = new Region(rectangle))
                    {
                        g.FillRegion(brush, region);
                    }
                }
                Pen pen;

                if (this.frameTool.ToolMode != ToolModeType.Disabled)
                {
                    pen = new Pen(System.Drawing.Color.Black);
                }

                else
                {
                    if (gsAutoSizeActive == true && this.fullWindowRect.Width != 0)
                    {
                        // not image
                        using (var region = new Region(this.fullWindowRect))
                        {
                            region.Exclude(rectangle);
                            var brush2 = new System.Drawing.SolidBrush(Color.FromArgb(255, Color.White));
                            g.FillRegion(brush2, region);
                        }
                    }
                    pen = new Pen(brush);
                    var pattern = new float[] { 4, 2 };
                    pen.DashPattern = pattern;
                    pen.DashCap = System.Drawing.Drawing2D.DashCap.Round;
                }
                g.DrawRectangle(pen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);

                // show measurements

                if (this.updateCropRect != null)
                {
                    this.updateCropRect();
                }
            }

            public void PaintCenter(Graphics g, RectangleF rectangle)
            {
            }

            /// <summary>
            /// Guide marks from Guidemarks.MarkRectangle at size 10, drawn in black with round
            /// caps.
            /// </summary>
            public void PaintGuidemarks(Graphics g, RectangleF rectangle)
            {
                var pen = new Pen(System.Drawing.Color.Black);
                pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                Guidemarks.MarkRectangle(g, pen, rectangle, 10);
            }
        }

        /// <summary>
        /// The same logical-tree walk, stopping at a MenuSelection2.
        /// </summary>
        private SmartWorks_MFP6.Controls.MenuSelection2 GetMenuSelectionFromButton2(Object sender)
        {
            DependencyObject parentObject = (sender as Button).Parent;

            while (!(parentObject is MenuSelection2))
            {
                parentObject = LogicalTreeHelper.GetParent(parentObject);
            }

            return parentObject as MenuSelection2;
        }
    }
}

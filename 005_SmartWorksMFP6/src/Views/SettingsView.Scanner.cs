/*
 * Builds the scanner branch of the settings screen as a stack of list menus: the root scanner
 * menu, then third-, fourth- and fifth-level submenus that slide in from the right and each have a
 * back button to the level above. Most rows run OnStackItemSelected and then their own handler.
 * Several row labels are bound to properties of settingsViewData, so a submenu handler that
 * changes one of those strings also updates the label on the parent menu. The rest of the file
 * calibrates the scanner, guards the engineering menu with a password, and updates the scanner
 * firmware from a cab file. The firmware update unpacks the cab into a temporary folder, checks
 * the files it finds, installs them through a dialog and then clears the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6;
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// Builds menu2, the root scanner menu, and installs it as the first menu of menuSlide.
        /// Each row is a MenuSelection whose hitButton Click handlers run in the order they were
        /// added: OnStackItemSelected first, then the row's own handler.
        /// </summary>
        private void OnScanSettings(object sender, RoutedEventArgs e)
        {
            menu2 = new ListMenuView("SCANNER_SETTINGS");
            ListMenuView view = menu2 as ListMenuView;
            view.title.Text = Properties.Resources.ScannerSettingsString;
            pApp.GetCurrentUserLevel(inSetupMode);
            MenuSelection scanDPI = new MenuSelection();
            // The DPI row label is bound rather than copied, so later changes to scanDpiString
            // reach the row without rebuilding the menu.
            BindTextBlock(scanDPI.title, "scanDpiString");
            scanDPI.OnwardArrow.Visibility = Visibility.Visible;
            scanDPI.hitButton.Click += OnStackItemSelected;
            scanDPI.hitButton.Click += OnScanDpi;
            view.scrollerPanel.Children.Add(scanDPI);

            // The low, standard and high quality dpi values are passed to settingsViewData, which
            // derives the DPI label strings from them.
            settingsViewData.SetScanDpiStrings(pApp.appSettings.scanQualitySettingLow.dpi, pApp.appSettings.scanQualitySettingStandard.dpi, pApp.appSettings.scanQualitySettingHigh.dpi);

            MenuSelection scanSpeed = new MenuSelection();
            scanSpeed.OnwardArrow.Visibility = Visibility.Visible;
            scanSpeed.hitButton.Click += OnStackItemSelected;
            scanSpeed.hitButton.Click += OnScanSpeed;
            // The stored speed is a divisor, and the label shows 100 divided by it, rounded down:
            // 1 gives 100%, 3 gives 33% and 4 gives 25%. Any value outside 1 to 4 leaves
            // scanSpeedString as it was.
            int speed = pApp.appSettings.scanSpeed;
            switch (speed)
            {
                case 1:
                    settingsViewData.scanSpeedString = "100%";
                    break;
                case 2:
                    settingsViewData.scanSpeedString = "50%";
                    break;
                case 3:
                    settingsViewData.scanSpeedString = "33%";
                    break;
                case 4:
                    settingsViewData.scanSpeedString = "25%";
                    break;
            }
            BindTextBlock(scanSpeed.title, "scanSpeedString");
            view.scrollerPanel.Children.Add(scanSpeed);



            MenuSelection mediaHandling = new MenuSelection();
            mediaHandling.OnwardArrow.Visibility = Visibility.Visible;
            mediaHandling.hitButton.Click += OnStackItemSelected;
            mediaHandling.hitButton.Click += OnMediaHandling;
            // scanEjectRear true means eject and false means hold. OnPostScanEject and
            // OnPostScanHold later set the same postScanMediaHandling string, and this row's bound
            // label follows it.
            if (pApp.appSettings.scanEjectRear)
            {
                settingsViewData.postScanMediaHandling = Properties.Resources.EjectMediaString;
            }
            else
            {
                settingsViewData.postScanMediaHandling = Properties.Resources.HoldMediaString;
            }
            BindTextBlock(mediaHandling.title, "postScanMediaHandling");
            view.scrollerPanel.Children.Add(mediaHandling);

            MenuSelection autoProcessTypeSelect = new MenuSelection();
            // The auto size row shows whichever label OnScannerAutoSizeTypeSelection or
            // OnGsEngineAutoSelectected last wrote to autoSizeType.
            BindTextBlock(autoProcessTypeSelect.title, "autoSizeType");
            autoProcessTypeSelect.OnwardArrow.Visibility = Visibility.Visible;
            autoProcessTypeSelect.hitButton.Click += OnStackItemSelected;
            autoProcessTypeSelect.hitButton.Click += OnAutoSizeType;
            view.scrollerPanel.Children.Add(autoProcessTypeSelect);


                // The deskew switch is shown with the stored value, and each click flips the
                // stored value through OnAutoDeskewSwitch. It has no submenu, so
                // OnStackItemSelected is not attached.
                MenuSelectionSwitch autoDeskew = new MenuSelectionSwitch();
                autoDeskew.SetTitleText(Properties.Resources.AutoDeskewString + ": ", MaxSwitchTextSize, true, true);
            autoDeskew.SetSwitch(pApp.appSettings.useAutoDeskew);
            autoDeskew.hitButton.Click += OnAutoDeskewSwitch;
            view.scrollerPanel.Children.Add(autoDeskew);

            // The maintenance row leads to calibration, firmware update and the engineering menu,
            // so it is left out while inSetupMode is true.
            if (!inSetupMode)
            {
                MenuSelection scannerMaintenance = new MenuSelection();
                scannerMaintenance.title.Text = Properties.Resources.ScannerMaintenanceString;
                scannerMaintenance.OnwardArrow.Visibility = Visibility.Visible;
                scannerMaintenance.hitButton.Click += OnStackItemSelected;
                scannerMaintenance.hitButton.Click += OnscannerMaintenance;
                view.scrollerPanel.Children.Add(scannerMaintenance);
            }
            
            // menu2 becomes the bottom of the slide stack, and the submenus below return to it
            // through OnBackButtonToMenu2.
            menuSlide.SetFirstMenu(menu2);
        }

        /// <summary>
        /// Opens the FADGI calibration selection view only when pApp.CheckForProfiler returns true.
        /// Otherwise the click does nothing and gives no message.
        /// </summary>
        private void OnFADGICalibration(object sender, RoutedEventArgs e)
        {
            if (pApp.CheckForProfiler())
            {//if profiler is available
                Switcher.SwichToSystemSettings(MyViews.VIEW_FADGI_CALIBRATION_SELECTION);
            }
    }

        /// <summary>
        /// Switches the system settings area to the IT8 insert-target view. No calibration is run
        /// here.
        /// </summary>
        private void OnIT8Calibrate(object sender, RoutedEventArgs e)
        {
            Switcher.SwichToSystemSettings(MyViews.VIEW_IT8_CALIBRATE_INSERT_TARGET);
        }

        /// <summary>
        /// Switches the system settings area to the view selected by
        /// VIEW_DL1_CALIBRATE_INSERT_TARGET, whatever the FADGI name of this handler.
        /// </summary>
        private void OnFADGICalibrate(object sender, RoutedEventArgs e)
        {
            Switcher.SwichToSystemSettings(MyViews.VIEW_DL1_CALIBRATE_INSERT_TARGET);
        }

        /// <summary>
        /// The setting is flipped on every click and not read back from the switch. It stays in
        /// step with the switch only because OnScanSettings set the switch from this same value.
        /// </summary>
        private void OnAutoDeskewSwitch(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.useAutoDeskew = !pApp.appSettings.useAutoDeskew;
        }

        /// <summary>
        /// Builds the auto size submenu as menu3, replacing any earlier third-level menu, with a
        /// back button to menu2.
        /// </summary>
        private void OnAutoSizeType(object sender, RoutedEventArgs e)
        {
            menu3 = new ListMenuView("SCANNER_SETTINGS");
            ListMenuView view = menu3 as ListMenuView;
            view.title.Text = Properties.Resources.MediaWidthString;
            view.BackButton.Visibility = Visibility.Visible;
            view.BackButton.hitButton.Click += OnBackButtonToMenu2;

            MenuSelection standView = new MenuSelection();
            standView.title.Text = Properties.Resources.StandardString;
            standView.hitButton.Click += OnStackItemSelected;
            standView.hitButton.Click += OnScannerAutoSizeTypeSelection;
            view.scrollerPanel.Children.Add(standView);

            MenuSelection qVHiView = new MenuSelection();
            qVHiView.title.Text = Properties.Resources.QualityVHighString;
            qVHiView.hitButton.Click += OnStackItemSelected;
            qVHiView.hitButton.Click += OnGsEngineAutoSelectected;
            view.scrollerPanel.Children.Add(qVHiView);
            // The row marked as selected reflects useScannerAutoSize. The selection handlers set
            // the label, and through it the setting.
            if (pApp.appSettings.useScannerAutoSize)
            {
                standView.selected = true;
            }
            else
            {
                qVHiView.selected = true;
            }

            SlideLeft(menu3);
        }

        /// <summary>
        /// Writes only the display string. The bound autoSizeType label on menu2 shows the new
        /// value at once.
        /// </summary>
        private void OnGsEngineAutoSelectected(object sender, RoutedEventArgs e)
        {
            settingsViewData.autoSizeType = Properties.Resources.QualityVHighString;
        }

        private void OnScannerAutoSizeTypeSelection(object sender, RoutedEventArgs e)
        {
            settingsViewData.autoSizeType = Properties.Resources.StandardString;
        }


        /// <summary>
        /// Builds the post-scan media submenu as menu3, with an eject row and a hold row, and a
        /// back button to menu2.
        /// </summary>
        private void OnMediaHandling(object sender, RoutedEventArgs e)
        {
            menu3 = new ListMenuView("SCANNER_SETTINGS");
            ListMenuView view = menu3 as ListMenuView;
            view.title.Text = Properties.Resources.PostScanString;
            view.BackButton.Visibility = Visibility.Visible;
            view.BackButton.hitButton.Click += OnBackButtonToMenu2;

            MenuSelection eject = new MenuSelection();
            eject.title.Text = Properties.Resources.EjectMediaString;
            eject.hitButton.Click += OnStackItemSelected;
            eject.hitButton.Click += OnPostScanEject;
            view.scrollerPanel.Children.Add(eject);

            MenuSelection hold = new MenuSelection();
            hold.title.Text = Properties.Resources.HoldMediaString;
            hold.hitButton.Click += OnStackItemSelected;
            hold.hitButton.Click += OnPostScanHold;
            view.scrollerPanel.Children.Add(hold);

            // The row marked as selected reflects scanEjectRear. The Hold and Eject handlers set
            // the displayed string, and through it the setting.
            if (pApp.appSettings.scanEjectRear)
            {
                eject.selected = true;
            }
            else
            {
                hold.selected = true;
            }

            SlideLeft(menu3);
        }

        /// <summary>
        /// Sets the bound label on menu2 to the hold string.
        /// </summary>
        private void OnPostScanHold(object sender, RoutedEventArgs e)
        {
            settingsViewData.postScanMediaHandling = Properties.Resources.HoldMediaString;
        }

        private void OnPostScanEject(object sender, RoutedEventArgs e)
        {
            settingsViewData.postScanMediaHandling = Properties.Resources.EjectMediaString;
        }

        /// <summary>
        /// Builds the maintenance submenu as menu3, containing power saver, calibration, firmware
        /// and engineering rows, with a back button to menu2.
        /// </summary>
        private void OnscannerMaintenance(object sender, RoutedEventArgs e)
        {
            menu3 = new ListMenuView("SCANNER_SETTINGS");
            ListMenuView view = menu3 as ListMenuView;
            view.title.Text = Properties.Resources.ScannerMaintenanceString;
            view.BackButton.Visibility = Visibility.Visible;
            view.BackButton.hitButton.Click += OnBackButtonToMenu2;

            MenuSelection PowerSaver = new MenuSelection();
            // The timeout is fetched from pApp once, when the menu is built. The bound label then
            // follows powerSaverTimerStr, which the power saver submenu can change.
            settingsViewData.powerSaverTimerStr = pApp.GetScannerTimeout().ToString();
            BindTextBlock(PowerSaver.title, "powerSaverTimerStr");
            PowerSaver.OnwardArrow.Visibility = Visibility.Visible;
            PowerSaver.hitButton.Click += OnStackItemSelected;
            PowerSaver.hitButton.Click += OnPowerSaverTimer;
            view.scrollerPanel.Children.Add(PowerSaver);

            MenuSelection calibrateScanner = new MenuSelection();
            calibrateScanner.title.Text = Properties.Resources.CalibrationString;
            calibrateScanner.OnwardArrow.Visibility = Visibility.Visible;
            // This row attaches its own handler before OnStackItemSelected, the reverse of the
            // order used by every other row in this file.
            calibrateScanner.hitButton.Click += OnCalibrateScanner;
            calibrateScanner.hitButton.Click += OnStackItemSelected;
            view.scrollerPanel.Children.Add(calibrateScanner);

            MenuSelection updateFirmware = new MenuSelection();
            // The firmware version is written into the label once and is not bound, so after an
            // update it changes only when this menu is built again.
            updateFirmware.title.Text = Properties.Resources.FirmwareString + ": " + pApp.GetScannerFirmwareString();
            updateFirmware.OnwardArrow.Visibility = Visibility.Visible;
            updateFirmware.hitButton.Click += OnStackItemSelected;
            updateFirmware.hitButton.Click += OnUpdateFirmware;
            view.scrollerPanel.Children.Add(updateFirmware);

            MenuSelection engMenu = new MenuSelection();
            engMenu.title.Text = Properties.Resources.EngineerMenuString;
            engMenu.OnwardArrow.Visibility = Visibility.Visible;
            engMenu.hitButton.Click += OnStackItemSelected;
            engMenu.hitButton.Click += OnEngineeringMenu;
            view.scrollerPanel.Children.Add(engMenu);

            SlideLeft(menu3);
        }

        /// <summary>
        /// Builds the calibration submenu as menu4, with a back button to menu3. It offers
        /// normalise and auto-stitch calibration, plus a FADGI entry when pApp.allowFADGI is set.
        /// </summary>
        private void OnCalibrateScanner(object sender, RoutedEventArgs e)
        {
            menu4 = new ListMenuView("SCANNER_SETTINGS");
            ListMenuView view = menu4 as ListMenuView;
            view.title.Text = Properties.Resources.CalibrationString;
            view.BackButton.Visibility = Visibility.Visible;
            view.BackButton.hitButton.Click += OnBackButtonToMenu3;

            MenuSelection Calibrate = new MenuSelection();
            Calibrate.title.Text = Properties.Resources.CalibrateString;
            Calibrate.hitButton.Click += OnStackItemSelected;
            Calibrate.hitButton.Click += OnScannerNormalise;
            view.scrollerPanel.Children.Add(Calibrate);

            // The FADGI row appears only when FADGI is allowed, so the menu has two or three rows.
            if (pApp.allowFADGI)
            {
                MenuSelection FADGICalibrate = new MenuSelection();
                FADGICalibrate.title.Text = Properties.Resources.CalibrationString + " [FADGI]";
                FADGICalibrate.OnwardArrow.Visibility = Visibility.Visible;
                FADGICalibrate.hitButton.Click += OnStackItemSelected;
                FADGICalibrate.hitButton.Click += OnFADGICalibration;
                view.scrollerPanel.Children.Add(FADGICalibrate);
            }

            MenuSelection AutoStitch  = new MenuSelection();
            AutoStitch.title.Text = Properties.Resources.AutoStitchString;
            AutoStitch.hitButton.Click += OnStackItemSelected;
            AutoStitch.hitButton.Click += OnAutoStitchScanner;
            view.scrollerPanel.Children.Add(AutoStitch);

            SlideLeft(menu4);
        }

        private void OnAutoStitchScanner(object sender, RoutedEventArgs e)
        {
            CalibrateScanner(SCANCALIBRATION_TYPE.STITCH);
        }

        /// <summary>
        /// With FADGI allowed, the normalisation result is saved to the folder given by
        /// pApp.GetFadgiNormalisationFolder. Otherwise the folder stays null and the default
        /// argument is used.
        /// </summary>
        private void OnScannerNormalise(object sender, RoutedEventArgs e)
        {
            string normalisationSaveFolder = null;
            if (pApp.allowFADGI)
            {
                normalisationSaveFolder = pApp.GetFadgiNormalisationFolder();
                CalibrateScanner(SCANCALIBRATION_TYPE.NORMALISE, normalisationSaveFolder);
            }
            else
            {
                CalibrateScanner(SCANCALIBRATION_TYPE.NORMALISE);
            }
        }

        /// <summary>
        /// Disables the whole settings view while the calibration call runs, so the menus take no
        /// clicks until it returns.
        /// </summary>
        internal void CalibrateScanner(SCANCALIBRATION_TYPE type, string normalisationSaveFolder = null)
        {
            this.IsEnabled = false;
            ScannerCalibration calibrator = new ScannerCalibration();
            calibrator.CalibrateScanner(type, normalisationSaveFolder);
            this.IsEnabled = true;
        }

        /// <summary>
        /// Firmware update flow: pick a cab file, open the scanner, read its model and FPGA
        /// version, unpack the cab into the temp folder, and select the firmware and FPGA images
        /// the hardware needs. It then checks both images against the CRCs taken from the sec file,
        /// asks for confirmation, and hands the image paths and CRCs to ScannerFirmwareDialog. Once
        /// the scanner has been opened, every exit goes through OnEndFirmwareUpdate.
        /// </summary>
        private void OnUpdateFirmware(object sender, RoutedEventArgs e)
        {
            string settingsFolder;
            ulong firmwareCRC = 0, fpgaCRC = 0;
            string firmwareFilePath = "", fpgaFilePath = "";
            SCANNER_MODELS scannerModel = SCANNER_MODELS.SCANNER_MODEL_UNKNOWN;
            FPGA_VERSIONS scannerFPGAVersion = FPGA_VERSIONS.SCANNER_FPGA_UNKNOWN;


            settingsFolder = pApp.GetSettingsFolder();
            // All unpacked files go to the tempFirmware subfolder of the settings folder, and
            // OnEndFirmwareUpdate empties it again.
            settingsFolder = System.IO.Path.Combine(settingsFolder, "tempFirmware");

            if(!System.IO.Directory.Exists(settingsFolder))
            {
                System.IO.Directory.CreateDirectory(settingsFolder);
            }

            int i;
            bool? result = null;

            string Filename = String.Empty;
            // allowLocalFolderBrowsing selects the standard file dialog. Otherwise the file must
            // come from a USB drive, and the method returns with a message if no drive is found.
            if (pApp.appSettings.allowLocalFolderBrowsing)
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog()
                {
                    DefaultExt = ".cab",
                };
                
                // The timers are stopped before the modal file dialog and started again after it,
                // as in OnEngineeringMenu.
                pApp.TimersStop();
                result = dlg.ShowDialog();
                pApp.TimersStart();
                Filename = dlg.FileName;

            }
            else
            {
                string rootFolder;
                //get settings folder on the USB drive
                if (!pApp.CheckForUSBDriveForExportOfData(out rootFolder))
                {
                    BaseMessageDialog.ShowDialog(Properties.Resources.PleaseInsertUSBMemoryStickString, false, true);
                    return;
                }


                // USBFileOpen is rooted at the drive folder and filtered to .cab files. Filename
                // is set only when the dialog returns true.
                USBFileOpen dlg = new USBFileOpen(rootFolder, ".cab");
                result = dlg.ShowDialog();
                if (result.HasValue && result.GetValueOrDefault())
                {
                    Filename = dlg.GetSelectedFilePath();
                }
            }

            // A cancelled or closed dialog leaves result null or false, so nothing else runs: the
            // scanner search is not closed and the temp folder is not touched.
            if (result.HasValue && result.GetValueOrDefault())
            {
                // Scanner search is closed before the scanner is opened directly through TaltaDor.
                // OnEndFirmwareUpdate closes the scanner and reopens the search.
                pApp.CloseScannerSearch();
                if (TaltaDor.Utils_OpenScanner() == false)
                {
                    MessageDialog dialog = new MessageDialog(Properties.Resources.ScannerCommumicationErrorString, true, true);
                    dialog.okButton.Visibility = Visibility.Visible;
                    dialog.okButton.title.Text = Properties.Resources.OkString;
                    dialog.cancelButton.Visibility = Visibility.Collapsed;
                    dialog.ShowDialog();
                    OnEndFirmwareUpdate();
                    return;
                }

                // If either query fails, its value stays UNKNOWN, and the sec2 and spi2 branches
                // below are then skipped.
                if (TaltaDor.Utils_GetFPGAVer(out i))
                {
                    scannerFPGAVersion = (FPGA_VERSIONS)i;
                }
                if (TaltaDor.Utils_GetModel(out i))
                {
                    scannerModel = (SCANNER_MODELS)i;
                }



                // Unpacks every file in the cab into the temp folder. The checks below work only
                // on what is found there afterwards.
                ExtractFirware(Filename, settingsFolder);
                DirectoryInfo directory = new DirectoryInfo(settingsFolder);

                //did the cab contain an FPGA sec2 file?
                FileInfo[] FileInfoPath = directory.GetFiles("*.sec2");
                bool useSec2 = false;

                // Only the three listed models with the SCANNER_FPGA_P107_DBAD FPGA use the sec2
                // and spi2 images. Every other combination uses sec and spi.
                if (scannerModel == SCANNER_MODELS.SCANNER_MODEL_SUMIRE_24 || scannerModel == SCANNER_MODELS.SCANNER_MODEL_SUMIRE_36 || scannerModel == SCANNER_MODELS.SCANNER_MODEL_P107_BOARD_104)
                {
                    if (scannerFPGAVersion == FPGA_VERSIONS.SCANNER_FPGA_P107_DBAD)
                    {//this FPGA needs an sec2 file
                        if (FileInfoPath.Length != 1)
                        {//we dont have the FPGA image
                            MessageDialog dialog = new MessageDialog(Properties.Resources.FirmwareErrorString + ": " + Properties.Resources.FileErrorString + " (S0)", true, true);
                            dialog.cancelButton.Visibility = Visibility.Collapsed;
                            dialog.okButton.title.Text = Properties.Resources.OkString;
                            dialog.ShowDialog();
                            OnEndFirmwareUpdate();
                            return;
                        }
                        useSec2 = true;
                    }
                }

                // The sec2 file is deleted before searching for "*.sec" because Directory.GetFiles
                // with a three-letter extension pattern also matches longer extensions. Otherwise
                // "*.sec" could return the sec2 file as well and fail the one-file check.
                if (!useSec2)
                {
                    //delete the sec2 file for FPGA not needing it
                    if (FileInfoPath.Length > 0)
                    {
                        File.Delete(FileInfoPath[0].FullName);
                    }

                    FileInfoPath = directory.GetFiles("*.sec");

                    //we need firmware!
                    if (FileInfoPath.Length != 1)
                    {
                        MessageDialog dialog = new MessageDialog(Properties.Resources.FirmwareErrorString + ": " + Properties.Resources.FileErrorString + " (S0)", true, true);
                        dialog.cancelButton.Visibility = Visibility.Collapsed;
                        dialog.okButton.title.Text = Properties.Resources.OkString;
                        dialog.ShowDialog();
                        OnEndFirmwareUpdate();
                        return;
                    }
                }
                firmwareFilePath = FileInfoPath[0].FullName;
                // The sec file yields the CRCs for the firmware and FPGA images. Zero means
                // success, and they are used for the .bin and .spi checks below.
                long res = Utils_CheckSecFile(firmwareFilePath, out firmwareCRC, out fpgaCRC);

                if (res != 0)
                {
                    MessageDialog dialog = new MessageDialog("", true, true);

                    // A nonzero result is one more than a FIRMWARE_SEC_ERR value, so subtracting
                    // one gives the enum value. For example, res 3 selects the case whose enum
                    // value is 2. An unlisted code falls to default and leaves the dialog title
                    // empty.
                    switch((res - 1))
                    {
                        case (int)FIRMWARE_SEC_ERR.FIRMWARE_SEC_ERR_OPEN_FAILED:
                            dialog.title.Text = Properties.Resources.FirmwareErrorString + ": " + Properties.Resources.MemoryErrorString + "(S1)";
                            break;
                        case (int)FIRMWARE_SEC_ERR.FIRMWARE_SEC_ERR_NOT_SEC_FILE:
                            dialog.title.Text = Properties.Resources.FirmwareErrorString + ": " + Properties.Resources.CabFileErrorString + "(S2)";
                            break;
                        case (int)FIRMWARE_SEC_ERR.FIRMWARE_SEC_ERR_FAILED_TO_GET_CRC:
                            dialog.title.Text = Properties.Resources.FirmwareErrorString + ": " + Properties.Resources.CabFileErrorString + "(S3)";
                            break;
                        case (int)FIRMWARE_SEC_ERR.FIRMWARE_SEC_ERR_DEVICE_NOT_OPEN:
                            dialog.title.Text = Properties.Resources.FirmwareErrorString + ": " + Properties.Resources.ScannerOffLineString + "(S4)";
                            break;
                        case (int)FIRMWARE_SEC_ERR.FIRMWARE_SEC_ERR_SCANNER_NOT_ENGINEERED:
                            dialog.title.Text = Properties.Resources.FirmwareErrorString + ": " + Properties.Resources.WrongFirmwareString + "(S5)";
                            break;

                        default:
                            break;
                    }
                    dialog.cancelButton.Visibility = Visibility.Collapsed;
                    dialog.okButton.title.Text = Properties.Resources.OkString;
                    dialog.ShowDialog();
                    OnEndFirmwareUpdate();
                    return;
                }

                // Exactly one .bin firmware image must be present. It is checked against
                // firmwareCRC, and its own result code is shown after "B".
                FileInfoPath = directory.GetFiles("*.bin");
                if (FileInfoPath.Length != 1)
                {
                    MessageDialog dialog = new MessageDialog(Properties.Resources.FirmwareErrorString + ": " + Properties.Resources.FileErrorString + " (B0)", true, true);
                    dialog.okButton.title.Text = Properties.Resources.OkString;
                    dialog.cancelButton.Visibility = Visibility.Collapsed;
                    dialog.ShowDialog();
                    OnEndFirmwareUpdate();
                    return;
                }
                res = Utils_CheckCRCFile(FileInfoPath[0].FullName, firmwareCRC, false);
                if (res != 0)
                {
                    MessageDialog dialog = new MessageDialog(Properties.Resources.FirmwareErrorString + ": " + Properties.Resources.FileErrorString + " (B" + res.ToString() + ")", true, true);
                    dialog.cancelButton.Visibility = Visibility.Collapsed;
                    dialog.okButton.title.Text = Properties.Resources.OkString;
                    dialog.ShowDialog();
                    OnEndFirmwareUpdate();
                    return;
                }
                // firmwareFilePath now points at the .bin image instead of the sec file, and this
                // is the path given to ScannerFirmwareDialog.
                firmwareFilePath = FileInfoPath[0].FullName;

                FileInfoPath = directory.GetFiles("*.spi2");
                bool useSpi2 = false;
                if (scannerModel == SCANNER_MODELS.SCANNER_MODEL_SUMIRE_24 || scannerModel == SCANNER_MODELS.SCANNER_MODEL_SUMIRE_36 || scannerModel == SCANNER_MODELS.SCANNER_MODEL_P107_BOARD_104)
                {
                    if (scannerFPGAVersion == FPGA_VERSIONS.SCANNER_FPGA_P107_DBAD)
                    {//this FPGA needs an spi2 file
                        if (FileInfoPath.Length != 1)
                        {
                            MessageDialog dialog = new MessageDialog(Properties.Resources.FirmwareErrorString + ": " + Properties.Resources.FileErrorString + " (F0)", true, true);
                            dialog.cancelButton.Visibility = Visibility.Collapsed;
                            dialog.okButton.title.Text = Properties.Resources.OkString;
                            dialog.ShowDialog();
                            OnEndFirmwareUpdate();
                            return;
                        }
                        useSpi2 = true;
                    }
                }

                // As with sec2, an unused spi2 file is removed before the "*.spi" search so the
                // pattern cannot match it. Its read-only flag is cleared first because File.Delete
                // fails on read-only files.
                if (!useSpi2)
                {
                    if (FileInfoPath.Length > 0)
                    {
                        FileAttributes attributes = File.GetAttributes(FileInfoPath[0].FullName);
                        File.SetAttributes(FileInfoPath[0].FullName, attributes & ~FileAttributes.ReadOnly);
                        File.Delete(FileInfoPath[0].FullName);
                    }

                    FileInfoPath = directory.GetFiles("*.spi");
                    if (FileInfoPath.Length != 1)
                    {
                        MessageDialog dialog = new MessageDialog(Properties.Resources.FirmwareErrorString + ": " + Properties.Resources.FileErrorString + " (F0)", true, true);
                        dialog.cancelButton.Visibility = Visibility.Collapsed;
                        dialog.okButton.title.Text = Properties.Resources.OkString;
                        dialog.ShowDialog();
                        OnEndFirmwareUpdate();
                        return;
                    }
                }

                // The FPGA image is checked against fpgaCRC, with true passed where the firmware
                // check passed false. A nonzero result is shown after "S".
                res = Utils_CheckCRCFile(FileInfoPath[0].FullName, fpgaCRC, true);
                if (res != 0)
                {
                    MessageDialog dialog = new MessageDialog(Properties.Resources.FirmwareErrorString + ": " + Properties.Resources.FileErrorString + " (S" + res.ToString() + ")", true, true);
                    dialog.cancelButton.Visibility = Visibility.Collapsed;
                    dialog.okButton.title.Text = Properties.Resources.OkString;
                    dialog.ShowDialog();
                    OnEndFirmwareUpdate();
                    return;
                }

                
                fpgaFilePath = FileInfoPath[0].FullName;




                // Last confirmation before installing. OK runs ScannerFirmwareDialog, while cancel
                // or a closed dialog only runs the cleanup.
                bool? msgResult = new MessageDialog(Properties.Resources.ContinueFirmwareInstallString, true, true)
                {
                    okButton = { title = { Text = Properties.Resources.OkString } },
                    cancelButton = { title = { Text = Properties.Resources.CancelString } }
                }.ShowDialog();

                if (msgResult.HasValue)
                {
                    if (msgResult.GetValueOrDefault())
                    {
                        ScannerFirmwareDialog dialog = new ScannerFirmwareDialog(firmwareFilePath, firmwareCRC, fpgaFilePath, fpgaCRC);
                        dialog.ShowDialog();
                        OnEndFirmwareUpdate();
                    }
                    else
                    {
                        OnEndFirmwareUpdate();
                    }
                }
                else
                {
                    OnEndFirmwareUpdate();
                }
            }
        }

        /// <summary>
        /// Cleanup after any firmware attempt that got as far as opening the scanner: it closes the
        /// scanner, restarts the scanner search and deletes the files in tempFirmware. The folder
        /// exists by then because OnUpdateFirmware creates it first.
        /// </summary>
        void OnEndFirmwareUpdate()
        {
            TaltaDor.Utils_CloseScanner();
            pApp.ReOpenScannerSearch();

            DirectoryInfo directory = new DirectoryInfo(System.IO.Path.Combine(pApp.GetSettingsFolder(), "tempFirmware"));

            //remove all files in the temp directory
            foreach (System.IO.FileInfo file in directory.GetFiles("*.*"))
            {
                FileAttributes attributes = File.GetAttributes(file.FullName);
                File.SetAttributes(file.FullName, attributes & ~FileAttributes.ReadOnly);
                File.Delete(file.FullName);
            }
        }

        /// <summary>
        /// Runs the Windows expand.exe tool with no window to unpack every file (-F:*) from the cab
        /// into outpath. For cab x.cab and folder out, the arguments are "x.cab" "out" -F:*, with
        /// quotes so that paths containing spaces work. Returns the process exit code.
        /// </summary>
        private int ExtractFirware(string cabfile, string outpath)
        {
            string command = "expand.exe";
            string options = "\"" + cabfile + "\"" + " " + "\"" + outpath + "\""+ " " + "-F:*";

            System.Diagnostics.Process pro = new System.Diagnostics.Process();
            pro.StartInfo.FileName = command;
            pro.StartInfo.Arguments = options;
            pro.StartInfo.CreateNoWindow = true;
            pro.StartInfo.UseShellExecute = false;
            pro.StartInfo.RedirectStandardError = true;
            pro.StartInfo.RedirectStandardOutput = true;
            pro.Start();
            // Standard error is redirected, and one line of it is read before waiting for the
            // process to exit.
            string str = pro.StandardError.ReadLine();
            pro.WaitForExit();
            return pro.ExitCode;
        }



        /// <summary>
        /// Shows the password dialog with the app timers stopped. Cancel or a closed dialog returns
        /// at once, and a wrong password shows a message and stays on menu3.
        /// </summary>
        private void OnEngineeringMenu(object sender, RoutedEventArgs e)
        {
            PasswordDia dia = new PasswordDia(Properties.Resources.ScannerEngineringPasswordString);
            pApp.TimersStop();
            dia.ShowDialog();
            pApp.TimersStart();
            bool slideView = false;

            if (dia.DialogResult.HasValue)
            {
                if (dia.DialogResult.GetValueOrDefault())
                {
                    // Only an exact match with the fixed engineering password opens the menu.
                    if (dia.pass.Password == "p107")
                    {
                        slideView = true;
                    }
                    else
                    {
                        BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.IncorrectPasswordString, false, true);
                    }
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

            // Builds the engineering menu as menu4 with a back button to menu3, replacing the
            // calibration submenu if that was the last one built.
            if (slideView)
            {
                menu4 = new ListMenuView("SCANNER_SETTINGS");
                ListMenuView view = menu4 as ListMenuView;
                view.title.Text = Properties.Resources.EngineerMenuString;
                view.BackButton.Visibility = Visibility.Visible;
                view.BackButton.hitButton.Click += OnBackButtonToMenu3;

                MenuSelection manualSettings = new MenuSelection();
                manualSettings.title.Text = Properties.Resources.ManualScannerSettingsString;
                manualSettings.hitButton.Click += OnStackItemSelected;
                manualSettings.hitButton.Click += OnManualScannerSettings;
                view.scrollerPanel.Children.Add(manualSettings);

                MenuSelection restoreValues = new MenuSelection();
                restoreValues.title.Text = Properties.Resources.RestoreScannerValuesString;
                restoreValues.hitButton.Click += OnStackItemSelected;
                restoreValues.hitButton.Click += OnRestoreScannerValues;
                view.scrollerPanel.Children.Add(restoreValues);

                SlideLeft(menu4);
            }

        }

        /// <summary>
        /// Builds menu5, the deepest level, with a back button to menu4. Its four rows have no
        /// onward arrow, and each runs its own handler after OnStackItemSelected.
        /// </summary>
        private void OnManualScannerSettings(object sender, RoutedEventArgs e)
        {
            menu5 = new ListMenuView("SCANNER_SETTINGS");
            ListMenuView view = menu5 as ListMenuView;
            view.title.Text = Properties.Resources.ManualScannerSettingsString;
            view.BackButton.Visibility = Visibility.Visible;
            view.BackButton.hitButton.Click += OnBackButtonToMenu4;

            MenuSelection motorSpeed = new MenuSelection();
            motorSpeed.title.Text = Properties.Resources.MotorSpeedString;
            motorSpeed.hitButton.Click += OnStackItemSelected;
            motorSpeed.hitButton.Click += OnScannerMotorSpeed;
            view.scrollerPanel.Children.Add(motorSpeed);

            MenuSelection manualStitch = new MenuSelection();
            manualStitch.title.Text = Properties.Resources.ManualStitchString;
            manualStitch.hitButton.Click += OnStackItemSelected;
            manualStitch.hitButton.Click += OnScannerManualStitch;
            view.scrollerPanel.Children.Add(manualStitch);

            MenuSelection paperStaging = new MenuSelection();
            paperStaging.title.Text = Properties.Resources.PaperStagingString;
            paperStaging.hitButton.Click += OnStackItemSelected;
            paperStaging.hitButton.Click += OnScannerPaperStaging;
            view.scrollerPanel.Children.Add(paperStaging);

            MenuSelection loadDelay = new MenuSelection();
            loadDelay.title.Text = Properties.Resources.LoadDelayString;
            loadDelay.hitButton.Click += OnStackItemSelected;
            loadDelay.hitButton.Click += OnScannerLoadDelay;
            view.scrollerPanel.Children.Add(loadDelay);

            SlideLeft(menu5);
        }
    }
}

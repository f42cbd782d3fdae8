/*
 * Runs the scanner calibration and scan-setting screens of the settings view. Each calibration
 * handler opens a session with OnOpenScannerforCals, reads the current values, shows an editing
 * dialog and writes the edited values back. It then either saves through SaveAndExitScannerCals or
 * releases the scanner through OnCloseScannerForCals. The background scanner search in pApp is
 * stopped for the whole session and restarted by those exit methods, so each path out of a session
 * has to reach one of them. Failed reads and writes show the shared communication-error text with
 * a short tag that differs per step. The scan speed and DPI handlers build nested menus instead
 * (menu3, menu4 and menu5) and store the choices in pApp.appSettings and settingsViewData.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using SmartWorks_MFP6.Controls;
using System.DirectoryServices.AccountManagement;
using System.IO;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// Edits the paper stage and run-on length as a pair: both are read from the scanner, shown
        /// together in ScannerPaperStagingDia and written back with a single Utils_SetPaperStage
        /// call.
        /// </summary>
        private void OnScannerPaperStaging(object sender, RoutedEventArgs e)
        {
            long paperStage = 0;
            long runOnLength = 0;

            if (OnOpenScannerforCals())
            {

                 paperStage = Utils_GetPaperStage();
                // A returned zero is treated as a failed read, so a stored value of zero stops the
                // edit here. The session is closed before returning so the scanner search
                // restarts.
                if (paperStage == 0)
                {
                    // Every error box in this file is set up the same way: the message carries a
                    // step tag, only a relabelled OK button is visible, Cancel is hidden and the
                    // box is shown modally.
                    MessageDialog mDia = new MessageDialog(Properties.Resources.ScannerCommumicationErrorString + " (ps1)", true, true);
                    mDia.okButton.Visibility = Visibility.Visible;
                    mDia.okButton.title.Text = Properties.Resources.OkString;
                    mDia.cancelButton.Visibility = Visibility.Hidden;
                    mDia.ShowDialog();
                    OnCloseScannerForCals();
                    return;
                }

                 runOnLength = Utils_GetRunOnLength();
                // Run-on length follows the same rule as the paper stage: zero means the read
                // failed.
                if (runOnLength == 0)
                {
                    MessageDialog mDia = new MessageDialog(Properties.Resources.ScannerCommumicationErrorString + " (rl1)", true, true);
                    mDia.okButton.Visibility = Visibility.Visible;
                    mDia.okButton.title.Text = Properties.Resources.OkString;
                    mDia.cancelButton.Visibility = Visibility.Hidden;
                    mDia.ShowDialog();
                    OnCloseScannerForCals();
                    return;
                }

                ScannerPaperStagingDia sDia = new ScannerPaperStagingDia();
                sDia.SetPaperStage(paperStage, runOnLength);

                // Only an explicit true result writes anything. False, or null when the dialog is
                // closed another way, leaves the scanner values as they were.
                bool? dret = sDia.ShowDialog();

                if (dret == true)
                {
                    // The edited values come back through out parameters and replace the values
                    // read earlier.
                    sDia.GetPaperStage(out paperStage, out runOnLength);

                    if (Utils_SetPaperStage(paperStage, runOnLength) == false)
                    {
                        MessageDialog mDia = new MessageDialog(Properties.Resources.ScannerCommumicationErrorString + " (ps2)", true, true);
                        mDia.okButton.Visibility = Visibility.Visible;
                        mDia.okButton.title.Text = Properties.Resources.OkString;
                        mDia.cancelButton.Visibility = Visibility.Hidden;
                        mDia.ShowDialog();
                        OnCloseScannerForCals();
                        return;
                    }
                    SaveAndExitScannerCals();
                }

            }
            // Reached after the dialog closes with or without saving, and also when the session
            // could not be opened.
            OnCloseScannerForCals();
        }




        /// <summary>
        /// Edits the stitch values: six LR and six FB values for each of the 600 and 1200 sets,
        /// which is 24 values in all. All of them are read before the dialog opens and all are
        /// written back in one call.
        /// </summary>
        private void OnScannerManualStitch(object sender, RoutedEventArgs e)
        {
            long scanLRVal600_1 = 0, scanLRVal600_2 = 0, scanLRVal600_3 = 0;
            long scanLRVal600_4 = 0, scanLRVal600_5 = 0, scanLRVal600_6 = 0;
            long scanFBVal600_1 = 0, scanFBVal600_2 = 0, scanFBVal600_3 = 0;
            long scanFBVal600_4 = 0, scanFBVal600_5 = 0, scanFBVal600_6 = 0;

            long scanLRVal1200_1 = 0, scanLRVal1200_2 = 0, scanLRVal1200_3 = 0;
            long scanLRVal1200_4 = 0, scanLRVal1200_5 = 0, scanLRVal1200_6 = 0;
            long scanFBVal1200_1 = 0, scanFBVal1200_2 = 0, scanFBVal1200_3 = 0;
            long scanFBVal1200_4 = 0, scanFBVal1200_5 = 0, scanFBVal1200_6 = 0;


            // The dialog is created before the scanner is opened, but it is only shown when every
            // read succeeds.
            ScannerStitchDia sDia = new ScannerStitchDia();

            if (OnOpenScannerforCals())
            {

                int numCams = Utils_GetNumberOfCameras();
                // Here the failure value is -1, unlike the zero checks in the other handlers, so a
                // count of zero is passed on to the dialog.
                if( numCams == -1)
                {
                    MessageDialog mDia = new MessageDialog(Properties.Resources.ScannerCommumicationErrorString + " (gs0)", true, true);
                    mDia.okButton.Visibility = Visibility.Visible;
                    mDia.okButton.title.Text = Properties.Resources.OkString;
                    mDia.cancelButton.Visibility = Visibility.Hidden;
                    mDia.ShowDialog();
                    OnCloseScannerForCals();
                    return;
                }
                sDia.SetNumberOfCameras(numCams);


                // The 600 set has to read successfully before the 1200 set is requested. A failure
                // at either step returns without showing the dialog.
                Boolean bRes = Utils_GetStitch600(
                    out scanLRVal600_1, out scanLRVal600_2, out scanLRVal600_3, out scanLRVal600_4, out scanLRVal600_5, out scanLRVal600_6,
                    out scanFBVal600_1, out scanFBVal600_2, out scanFBVal600_3, out scanFBVal600_4, out scanFBVal600_5, out scanFBVal600_6);
                if (bRes == false)
                {
                    MessageDialog mDia = new MessageDialog(Properties.Resources.ScannerCommumicationErrorString + " (gs1)", true, true);
                    mDia.okButton.Visibility = Visibility.Visible;
                    mDia.okButton.title.Text = Properties.Resources.OkString;
                    mDia.cancelButton.Visibility = Visibility.Hidden;
                    mDia.ShowDialog();
                    OnCloseScannerForCals();
                    return;
                }
                sDia.SetStitch600(
                    scanLRVal600_1, scanLRVal600_2, scanLRVal600_3, scanLRVal600_4, scanLRVal600_5, scanLRVal600_6,
                    scanFBVal600_1, scanFBVal600_2, scanFBVal600_3, scanFBVal600_4, scanFBVal600_5, scanFBVal600_6);


                bRes = Utils_GetStitch1200(
                    out scanLRVal1200_1, out scanLRVal1200_2, out scanLRVal1200_3, out scanLRVal1200_4, out scanLRVal1200_5, out scanLRVal1200_6,
                    out scanFBVal1200_1, out scanFBVal1200_2, out scanFBVal1200_3, out scanFBVal1200_4, out scanFBVal1200_5, out scanFBVal1200_6);
                if (bRes == false)
                {
                    MessageDialog mDia = new MessageDialog(Properties.Resources.ScannerCommumicationErrorString + " (gs2)", true, true);
                    mDia.okButton.Visibility = Visibility.Visible;
                    mDia.okButton.title.Text = Properties.Resources.OkString;
                    mDia.cancelButton.Visibility = Visibility.Hidden;
                    mDia.ShowDialog();
                    OnCloseScannerForCals();
                    return;
                }
                sDia.SetStitch1200(
                    scanLRVal1200_1, scanLRVal1200_2, scanLRVal1200_3, scanLRVal1200_4, scanLRVal1200_5, scanLRVal1200_6,
                    scanFBVal1200_1, scanFBVal1200_2, scanFBVal1200_3, scanFBVal1200_4, scanFBVal1200_5, scanFBVal1200_6);


                // Both sets are loaded into the dialog before it opens, so the user sees and edits
                // the full table.
                bool? dret = sDia.ShowDialog();
                if (dret == true)
                {
                    // Both sets are read back even if only one was changed, because
                    // Utils_SetStitch always takes all 24 values.
                    sDia.GetStitch600(
                        out scanLRVal600_1, out scanLRVal600_2, out scanLRVal600_3, out scanLRVal600_4, out scanLRVal600_5, out scanLRVal600_6,
                        out scanFBVal600_1, out scanFBVal600_2, out scanFBVal600_3, out scanFBVal600_4, out scanFBVal600_5, out scanFBVal600_6);

                    sDia.GetStitch1200(
                        out scanLRVal1200_1, out scanLRVal1200_2, out scanLRVal1200_3, out scanLRVal1200_4, out scanLRVal1200_5, out scanLRVal1200_6,
                        out scanFBVal1200_1, out scanFBVal1200_2, out scanFBVal1200_3, out scanFBVal1200_4, out scanFBVal1200_5, out scanFBVal1200_6);



                    // The argument order is 600 LR, 600 FB, 1200 LR, then 1200 FB. It has to match
                    // the parameter order of Utils_SetStitch.
                    bRes = Utils_SetStitch(
                        scanLRVal600_1, scanLRVal600_2, scanLRVal600_3, scanLRVal600_4, scanLRVal600_5, scanLRVal600_6,
                        scanFBVal600_1, scanFBVal600_2, scanFBVal600_3, scanFBVal600_4, scanFBVal600_5, scanFBVal600_6,
                        scanLRVal1200_1, scanLRVal1200_2, scanLRVal1200_3, scanLRVal1200_4, scanLRVal1200_5, scanLRVal1200_6,
                        scanFBVal1200_1, scanFBVal1200_2, scanFBVal1200_3, scanFBVal1200_4, scanFBVal1200_5, scanFBVal1200_6);
                    if (bRes == false)
                    {
                        MessageDialog mDia = new MessageDialog(Properties.Resources.ScannerCommumicationErrorString + " (gs3)", true, true);
                        mDia.okButton.Visibility = Visibility.Visible;
                        mDia.okButton.title.Text = Properties.Resources.OkString;
                        mDia.cancelButton.Visibility = Visibility.Hidden;
                        mDia.ShowDialog();
                        OnCloseScannerForCals();
                        return;
                    }
                    SaveAndExitScannerCals();
                }
                else
                {
                    // Cancelling releases the scanner without writing. When opening fails there is
                    // no close call here, because OnOpenScannerforCals has already restarted the
                    // search.
                    OnCloseScannerForCals();
                }
            }
        }

        /// <summary>
        /// Edits the motor speed. A read of zero counts as a communication failure, and the write
        /// result is checked separately.
        /// </summary>
        private void OnScannerMotorSpeed(object sender, RoutedEventArgs e)
        {
            long motorSpeed = 0;
            if (OnOpenScannerforCals())
            {
                motorSpeed = Utils_GetMotorSpeed();
                if (motorSpeed == 0)
                {
                    MessageDialog mDia = new MessageDialog(Properties.Resources.ScannerCommumicationErrorString + " (ms1)", true, true);
                    mDia.okButton.Visibility = Visibility.Visible;
                    mDia.okButton.title.Text = Properties.Resources.OkString;
                    mDia.cancelButton.Visibility = Visibility.Hidden;
                    mDia.ShowDialog();
                    OnCloseScannerForCals();
                    return;
                }


                ScannerMotorSpeedDia sDia = new ScannerMotorSpeedDia();
                // The dialog's button captions are filled from the localized resources before it
                // is shown.
                sDia.okButton.title.Text = Properties.Resources.OkString;
                sDia.cancelButton.title.Text = Properties.Resources.CancelString;

                // The dialog works on its public motorSpeed field: it holds the value read here on
                // entry and the edited value after OK.
                sDia.motorSpeed = motorSpeed;

                bool? dret = sDia.ShowDialog();
                if (dret == true)
                {
                    if (Utils_SetMotorSpeed(sDia.motorSpeed) == false)
                    {
                        MessageDialog mDia = new MessageDialog(Properties.Resources.ScannerCommumicationErrorString + " (ms2)", true, true);
                        mDia.okButton.Visibility = Visibility.Visible;
                        mDia.okButton.title.Text = Properties.Resources.OkString;
                        mDia.cancelButton.Visibility = Visibility.Hidden;
                        mDia.ShowDialog();
                        OnCloseScannerForCals();
                        return;
                    }
                    SaveAndExitScannerCals();
                }
                else
                {
                    OnCloseScannerForCals();
                }
            }
        }


        /// <summary>
        /// Edits the load delay. The value read is not checked, so any number, zero included, goes
        /// straight into the dialog. Only the write is checked.
        /// </summary>
        private void OnScannerLoadDelay(object sender, RoutedEventArgs e)
        {
            long loadDelay = 0;
            if (OnOpenScannerforCals())
            {
                loadDelay = Utils_GetLoadDelay();
                ScannerLoadDelay sDia = new ScannerLoadDelay();
                sDia.SetLoadDelay(loadDelay);

                bool? dret = sDia.ShowDialog();
                if (dret == true)
                {
                    if (Utils_SetLoadDelay(sDia.GetLoadDelay()) == false)
                    {
                        MessageDialog mDia = new MessageDialog(Properties.Resources.ScannerCommumicationErrorString + " (ld2)", true, true);
                        mDia.okButton.Visibility = Visibility.Visible;
                        mDia.okButton.title.Text = Properties.Resources.OkString;
                        mDia.cancelButton.Visibility = Visibility.Hidden;
                        mDia.ShowDialog();
                        OnCloseScannerForCals();
                        return;
                    }
                    SaveAndExitScannerCals();
                }
                else
                {
                    OnCloseScannerForCals();
                }
            }
        }

        /// <summary>
        /// Ends a session by saving. It closes the scanner, shows a wait window with the
        /// restore-point text while pApp.CheckScannerCals(true) runs, and then holds for 2000 ms.
        /// Thread.Sleep blocks the calling thread for those two seconds while the window is open.
        /// Finally OnCloseScannerForCals restarts the scanner search.
        /// </summary>
        private void SaveAndExitScannerCals()
        {
            TaltaDor.Utils_CloseScanner();
            WaitWindow splash1 = new WaitWindow();
            splash1.Label1.Content = Properties.Resources.SettingScannerRestorePointString;
            splash1.Show();
            pApp.CheckScannerCals(true);
            Thread.Sleep(2000);
            splash1.Close();
            OnCloseScannerForCals();
        }

        

        /// <summary>
        /// The shared end of every session: it closes the scanner and restarts the background
        /// search that OnOpenScannerforCals stopped.
        /// </summary>
        private void OnCloseScannerForCals()
        {
            TaltaDor.Utils_CloseScanner();
            pApp.ReOpenScannerSearch();
        }

        /// <summary>
        /// Starts a session. It returns true only when the scanner opened and its calibration data
        /// was read. On true the scanner is left open and the search stopped, and the caller must
        /// finish with OnCloseScannerForCals or SaveAndExitScannerCals. On false this method has
        /// already reported the error and restarted the search.
        /// </summary>
        private bool OnOpenScannerforCals()
        {
            // The search is stopped before the scanner is opened, so the two never run at the same
            // time.
            pApp.CloseScannerSearch();
            if (TaltaDor.Utils_OpenScanner())
            {
                // The scanner opened but its calibration could not be read. The error is tagged
                // "(cals)" and control falls through to the failure exit below.
                if (TaltaDor.Utils_ReadScannerCal() == false)
                {
                    MessageDialog mDia = new MessageDialog(Properties.Resources.ScannerCommumicationErrorString + " (cals)", true, true);
                    mDia.okButton.Visibility = Visibility.Visible;
                    mDia.okButton.title.Text = Properties.Resources.OkString;
                    mDia.cancelButton.Visibility = Visibility.Hidden;
                    mDia.ShowDialog();
                }
                else
                {
                    return true;
                }
            }
            else
            {
                MessageDialog mDia = new MessageDialog(Properties.Resources.ScannerCommumicationErrorString, true, true);
                mDia.okButton.Visibility = Visibility.Visible;
                mDia.okButton.title.Text = Properties.Resources.OkString;
                mDia.cancelButton.Visibility = Visibility.Hidden;
                mDia.ShowDialog();
            }
            // Both failure branches end here, so a false result always leaves the search running
            // again.
            pApp.ReOpenScannerSearch();
            return false;
        }

        /// <summary>
        /// Restores calibration from a saved restore point. The files are looked for in a folder
        /// named after the scanner identifier, inside the settings folder.
        /// </summary>
        private void OnRestoreScannerValues(object sender, RoutedEventArgs e)
        {
            pApp.CloseScannerSearch();
            if (OnOpenScannerforCals())
            {
                long id  = TaltaDor.Utils_GetScannerIdentifier();
                // An identifier of zero is treated as a failed read and reported with the "(id)"
                // tag.
                if (id != 0)
                {
                    String calDir = pApp.GetSettingsFolder();
                    bool testRestoreDir = true;
                    if (Directory.Exists(calDir) == false)
                    {
                        testRestoreDir = false;
                    }
                    if (testRestoreDir)
                    {
                        calDir = System.IO.Path.Combine(calDir, id.ToString());
                        if (Directory.Exists(calDir) == false)
                        {
                            testRestoreDir = false;
                        }

                    }
                    // A DirectoryInfo can be built for a missing path. GetFiles is only called
                    // once the folder is known to exist, because it throws
                    // DirectoryNotFoundException on a missing folder.
                    DirectoryInfo dirInfo = new DirectoryInfo(calDir);
                    FileInfo[] Files = testRestoreDir ? dirInfo.GetFiles("*.cal") : new FileInfo[0];

                    if (testRestoreDir)
                    {
                        // If the folder exists but holds no .cal files, nothing is shown and the
                        // method goes straight to closing the session.
                        if (Files.Length > 0)
                        {
                            // The dialog lists the files and hands back the chosen file name, or
                            // an empty string when nothing was chosen.
                            RestoreScannerDialog dia = new RestoreScannerDialog("", true);
                            dia.SetRestorePointList(Files, calDir);
                            bool? dret = dia.ShowDialog();
                            if (dret == true)
                            {
                                String selectedFile = dia.GetSelected();

                                if (selectedFile != "")
                                {
                                    // The choice is matched against each file's Name, not its full
                                    // path, and the matching FullName is then passed to the
                                    // update.
                                    for (int i = 0; i < Files.Length; i++)
                                    {
                                        if (Files[i].Name == selectedFile)
                                        {
                                            // testRestoreDir is reused here to hold whether the
                                            // .cal update succeeded.
                                            testRestoreDir = Utils_UpdateScannerCalsromFile(Files[i].FullName);
                                            if (testRestoreDir == false)
                                            {
                                                MessageDialog mDia = new MessageDialog("update cal fail", true, true);
                                                mDia.okButton.Visibility = Visibility.Visible;
                                                mDia.okButton.title.Text = Properties.Resources.OkString;
                                                mDia.cancelButton.Visibility = Visibility.Hidden;
                                                mDia.ShowDialog();
                                            }
                                            if (testRestoreDir == true)
                                            {
                                                // ChangeExtension swaps the extension, so
                                                // "point.cal" becomes "point.excal". This companion
                                                // file is only applied when the .cal update
                                                // succeeded and the file exists, and its result is
                                                // not reported.
                                                String excalPath = System.IO.Path.ChangeExtension(Files[i].FullName, "excal");
                                                if (File.Exists(excalPath))
                                                {
                                                    testRestoreDir = Utils_UpdateScannerCalsEXfromFile(excalPath);
                                                }
                                            }
                                        }
                                    }

                                }
                            }

                        }
                    }
                    else
                    {
                        // Shown when either the settings folder or the identifier subfolder is
                        // missing.
                        MessageDialog mDia = new MessageDialog(Properties.Resources.NoRestoreFilesString, true, true);
                        mDia.okButton.Visibility = Visibility.Visible;
                        mDia.okButton.title.Text = Properties.Resources.OkString;
                        mDia.cancelButton.Visibility = Visibility.Hidden;
                        mDia.ShowDialog();
                    }
                }
                else
                {
                    MessageDialog mDia = new MessageDialog(Properties.Resources.ScannerCommumicationErrorString + " (id)", true, true);
                    mDia.okButton.Visibility = Visibility.Visible;
                    mDia.okButton.title.Text = Properties.Resources.OkString;
                    mDia.cancelButton.Visibility = Visibility.Hidden;
                    mDia.ShowDialog();
                }
            }
            // Every path ends here, including the case where the session could not be opened.
            OnCloseScannerForCals();
            pApp.ReOpenScannerSearch();
        }


        /// <summary>
        /// Edits the scanner power-save time. The number pad accepts two digits, so 0 to 99 can be
        /// typed, and anything above 60 is capped twice: live in OnScannerTimeOutChanged and again
        /// on OK. Application timers are paused while the pad is open and restarted on every exit,
        /// including when the session fails to open.
        /// </summary>
        private void OnPowerSaverTimer(object sender, RoutedEventArgs e)
        {
            NumDialog numPad = new NumDialog();
            numPad.title.Text = Properties.Resources.PowerSaveTimeString;
            numPad.numpad.HideDecimalPoint();
            numPad.numpad.SetMaxCharacters(2);
            // TextBlock.Text has no change event of its own, so a DependencyPropertyDescriptor
            // value-changed hook is used. It fires each time the pad's display text changes.
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));
            dpd.AddValueChanged(numPad.numpad.valLabel, new EventHandler(OnScannerTimeOutChanged));
            pApp.TimersStop();

            long secs = 15;
            // If the session fails to open, the timers stopped above are restarted before
            // returning.
            if (OnOpenScannerforCals() == false)
            {
                pApp.TimersStart();
                return;
            }
            // The value read is not range-checked before it becomes the pad's starting display.
            secs = Utils_GetScannerSleepMins();

            numPad.numpad.SetInitDisplay(secs.ToString());

            bool? dret = numPad.ShowDialog();
            // The timers restart as soon as the pad closes, before any value is written to the
            // scanner.
            pApp.TimersStart();

            if (dret == true)
            {
                // Text that does not parse, such as an empty display, closes the session without
                // saving.
                if (long.TryParse( numPad.numpad.valLabel.Text, out secs))
                {
                    // For example, 75 is stored as 60. The live handler normally caps the display
                    // already, so this is a second guard.
                    if( secs > 60)
                    {
                        secs = 60;
                    }
                    // The capped value goes to the scanner, then to the app timeout (the cast to
                    // int is safe since the value is at most 60), then to the displayed setting
                    // string, and then it is saved.
                    Utils_SetScannerSleep(secs);
                    pApp.SetScannerTimout((int)secs);
                    settingsViewData.powerSaverTimerStr = secs.ToString();
                    SaveAndExitScannerCals();
                }
                else
                {
                    OnCloseScannerForCals();
                }

            }
            else
            {
                OnCloseScannerForCals();
            }

        }


        /// <summary>
        /// Caps the live number-pad display at 60. If "75" is typed, the text is replaced with
        /// "60". Setting Text fires this handler again, but "60" is not above the limit, so it
        /// stops there. Text that does not parse is left alone.
        /// </summary>
        private void OnScannerTimeOutChanged(object sender, EventArgs e)
        {
            TextBlock addr1Tblock = sender as TextBlock;
            if (addr1Tblock != null)
            {
                int val = 0;
                if (int.TryParse(addr1Tblock.Text, out val))
                {
                    if (val > 60)
                    {
                        addr1Tblock.Text = "60";
                    }
                }
            }

        }


        /// <summary>
        /// Builds the scan speed menu with four fixed options and slides it in as menu3. Its back
        /// button returns to menu2.
        /// </summary>
        private void OnScanSpeed(object sender, RoutedEventArgs e)
        {
            menu3 = new ListMenuView("SCANNER_SETTINGS");
            ListMenuView tView = menu3 as ListMenuView;
            tView.title.Text = Properties.Resources.ScanSpeedString;
            tView.BackButton.Visibility = Visibility.Visible;
            tView.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu2);

            MenuSelection tStack = new MenuSelection();
            tStack.title.Text = "100%";
            // Each option gets two Click handlers: OnStackItemSelected and then
            // OnScanSpeedChanged, which stores the choice.
            tStack.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            tStack.hitButton.Click += new RoutedEventHandler(OnScanSpeedChanged);
            tView.scrollerPanel.Children.Add(tStack);

            MenuSelection tStack1 = new MenuSelection();
            tStack1.title.Text = "50%";
            tStack1.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            tStack1.hitButton.Click += new RoutedEventHandler(OnScanSpeedChanged);
            tView.scrollerPanel.Children.Add(tStack1);

            MenuSelection tStack2 = new MenuSelection();
            tStack2.title.Text = "33%";
            tStack2.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            tStack2.hitButton.Click += new RoutedEventHandler(OnScanSpeedChanged);
            tView.scrollerPanel.Children.Add(tStack2);

            MenuSelection tStack3 = new MenuSelection();
            tStack3.title.Text = "25%";
            tStack3.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            tStack3.hitButton.Click += new RoutedEventHandler(OnScanSpeedChanged);
            tView.scrollerPanel.Children.Add(tStack3);

            pApp.GetCurrentUserLevel(inSetupMode);

            int spd = 2;
            spd = pApp.appSettings.scanSpeed;

            // Codes 1 to 4 map to 100%, 50%, 33% and 25%. Any other stored value leaves no option
            // marked as selected.
            switch (spd)
            {
                case 1:
                    tStack.selected = true;
                    break;
                case 2:
                    tStack1.selected = true;
                    break;
                case 3:
                    tStack2.selected = true;
                    break;
                case 4:
                    tStack3.selected = true;
                    break;
            }

            SlideLeft(menu3);
        }

        /// <summary>
        /// Turns the chosen label back into a speed code, for example "33%" becomes 3. The code is
        /// stored in pApp.appSettings and the label in settingsViewData. Nothing is sent to the
        /// scanner here.
        /// </summary>
        private void OnScanSpeedChanged(object sender, RoutedEventArgs e)
        {
            MenuSelection tStack = GetMenuSelectionFromButton(sender);

            settingsViewData.scanSpeedString = tStack.title.Text;

            // A label that matches none of the cases keeps the default code 2.
            int spd = 2;
            switch (tStack.title.Text)
            {
                case "100%":
                    spd = 1;
                    break;

                case "50%":
                    spd = 2;
                    break;

                case "33%":
                    spd = 3;
                    break;

                case "25%":
                    spd = 4;
                    break;
            }

            pApp.appSettings.scanSpeed = spd;
        }




        /// <summary>
        /// Builds the first DPI menu (menu3), with one entry per colour mode. Each entry leads on
        /// to OnScanDpi1.
        /// </summary>
        private void OnScanDpi(object sender, RoutedEventArgs e)
        {
            menu3 = new ListMenuView("SCANNER_SETTINGS");
            ListMenuView tView = menu3 as ListMenuView;
            tView.title.Text = Properties.Resources.DpiString;
            tView.BackButton.Visibility = Visibility.Visible;
            tView.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu2);

            MenuSelection tStack = new MenuSelection();
            tStack.title.Text = Properties.Resources.ColourString;
            tStack.OnwardArrow.Visibility = Visibility.Visible;
            tStack.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            tStack.hitButton.Click += new RoutedEventHandler(OnScanDpi1);
            tView.scrollerPanel.Children.Add(tStack);

            MenuSelection tStack1 = new MenuSelection();
            tStack1.title.Text = Properties.Resources.GreyScaleString;
            tStack1.OnwardArrow.Visibility = Visibility.Visible;
            tStack1.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            tStack1.hitButton.Click += new RoutedEventHandler(OnScanDpi1);
            tView.scrollerPanel.Children.Add(tStack1);

            MenuSelection tStack2 = new MenuSelection();
            tStack2.title.Text = Properties.Resources.BlackAndWhiteString;
            tStack2.OnwardArrow.Visibility = Visibility.Visible;
            tStack2.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            tStack2.hitButton.Click += new RoutedEventHandler(OnScanDpi1);
            tView.scrollerPanel.Children.Add(tStack2);

            SlideLeft(menu3);
        }

        /// <summary>
        /// Loads the low, standard and high DPI values for the chosen colour mode into
        /// settingsViewData. It then builds menu4 with one row per quality level, and its back
        /// button returns to menu3.
        /// </summary>
        private void OnScanDpi1(object sender, RoutedEventArgs e)
        {
            MenuSelection tStack = GetMenuSelectionFromButton(sender);
            // The mode is found by comparing the clicked label with the localized resource
            // strings, so the labels must stay exactly the resource text.
            if (tStack.title.Text == Properties.Resources.ColourString)
            {
                settingsViewData.SetScanDpiStrings(pApp.appSettings.scanQualitySettingLow.dpi,
                    pApp.appSettings.scanQualitySettingStandard.dpi,
                    pApp.appSettings.scanQualitySettingHigh.dpi);
            }
            if (tStack.title.Text == Properties.Resources.GreyScaleString)
            {
                settingsViewData.SetScanDpiStrings(pApp.appSettings.scanQualitySettingLow.greydpi,
                    pApp.appSettings.scanQualitySettingStandard.greydpi,
                    pApp.appSettings.scanQualitySettingHigh.greydpi);
            }
            if (tStack.title.Text == Properties.Resources.BlackAndWhiteString)
            {
                settingsViewData.SetScanDpiStrings(pApp.appSettings.scanQualitySettingLow.monodpi,
                    pApp.appSettings.scanQualitySettingStandard.monodpi,
                    pApp.appSettings.scanQualitySettingHigh.monodpi);
            }

            menu4 = new ListMenuView("SCANNER_SETTINGS");
            ListMenuView tView = menu4 as ListMenuView;
            tView.title.Text = Properties.Resources.DpiString;
            tView.BackButton.Visibility = Visibility.Visible;
            tView.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu3);

            MenuSelection tStack1 = new MenuSelection();
            // The row title is bound to a settingsViewData property, so it updates when the DPI
            // strings change. The draft row edits the scanQualitySettingLow values.
            BindTextBlock(tStack1.title, "draftScanDpiString");
            tStack1.OnwardArrow.Visibility = Visibility.Visible;
            tStack1.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            tStack1.hitButton.Click += new RoutedEventHandler(OnEditDraftDpi);
            // dataTextStr carries the chosen colour mode to the edit handlers, which use it to
            // pick the dpi, greydpi or monodpi field.
            tStack1.dataTextStr = tStack.title.Text;
            tView.scrollerPanel.Children.Add(tStack1);


            MenuSelection tStack2 = new MenuSelection();
            BindTextBlock(tStack2.title, "standardScanDpiString");
            tStack2.OnwardArrow.Visibility = Visibility.Visible;
            tStack2.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            tStack2.hitButton.Click += new RoutedEventHandler(OnEditStandardDpi);
            tStack2.dataTextStr = tStack.title.Text;
            tView.scrollerPanel.Children.Add(tStack2);

            MenuSelection tStack3 = new MenuSelection();
            BindTextBlock(tStack3.title, "highScanDpiString");
            tStack3.OnwardArrow.Visibility = Visibility.Visible;
            tStack3.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            tStack3.hitButton.Click += new RoutedEventHandler(OnEditHighDpi);
            tStack3.dataTextStr = tStack.title.Text;
            tView.scrollerPanel.Children.Add(tStack3);
            SlideLeft(menu4);
        }

        /// <summary>
        /// Opens the number pad on the high-quality DPI for the carried colour mode. If the mode
        /// matches none of the three labels, the pad starts at 200.
        /// </summary>
        private void OnEditHighDpi(object sender, RoutedEventArgs e)
        {
            MenuSelection tStack = GetMenuSelectionFromButton(sender);

            pApp.GetCurrentUserLevel(inSetupMode);

            bool showUserDpi = false;

            int dpi = 200;
            if (tStack.dataTextStr == Properties.Resources.ColourString)
            {
                dpi = pApp.appSettings.scanQualitySettingHigh.dpi;
            }
            if (tStack.dataTextStr == Properties.Resources.GreyScaleString)
            {
                dpi = pApp.appSettings.scanQualitySettingHigh.greydpi;
            }
            if (tStack.dataTextStr == Properties.Resources.BlackAndWhiteString)
            {
                dpi = pApp.appSettings.scanQualitySettingHigh.monodpi;
            }
            OnShowDpiNumPad(tStack.dataTextStr, Properties.Resources.QualityHighString, showUserDpi, dpi);

        }

        /// <summary>
        /// Same as the high handler, but it reads the standard-quality setting.
        /// </summary>
        private void OnEditStandardDpi(object sender, RoutedEventArgs e)
        {
            bool showUserDpi = false;
            MenuSelection tStack = GetMenuSelectionFromButton(sender);

            int dpi = 200;
            if (tStack.dataTextStr == Properties.Resources.ColourString)
            {
                dpi = pApp.appSettings.scanQualitySettingStandard.dpi;
            }
            if (tStack.dataTextStr == Properties.Resources.GreyScaleString)
            {
                dpi = pApp.appSettings.scanQualitySettingStandard.greydpi;
            }
            if (tStack.dataTextStr == Properties.Resources.BlackAndWhiteString)
            {
                dpi = pApp.appSettings.scanQualitySettingStandard.monodpi;
            }

            OnShowDpiNumPad(tStack.dataTextStr, Properties.Resources.QualityStandardString, showUserDpi, dpi);
        }

        /// <summary>
        /// The draft row reads and edits scanQualitySettingLow.
        /// </summary>
        private void OnEditDraftDpi(object sender, RoutedEventArgs e)
        {
            bool showUserDpi = false;

            MenuSelection tStack = GetMenuSelectionFromButton(sender);

            int dpi = 200;
            if (tStack.dataTextStr == Properties.Resources.ColourString)
            {
                dpi = pApp.appSettings.scanQualitySettingLow.dpi;
            }
            if (tStack.dataTextStr == Properties.Resources.GreyScaleString)
            {
                dpi = pApp.appSettings.scanQualitySettingLow.greydpi;
            }
            if (tStack.dataTextStr == Properties.Resources.BlackAndWhiteString)
            {
                dpi = pApp.appSettings.scanQualitySettingLow.monodpi;
            }
            OnShowDpiNumPad(tStack.dataTextStr, Properties.Resources.QualityLowString, showUserDpi, dpi);
        }

        /// <summary>
        /// Opens the DPI number pad as menu5, with a back button to menu4. The title combines the
        /// DPI label with the colour mode and quality in brackets. OnNumPadDpiChanged passes that
        /// title on, so the title is how SetScanDpi receives which setting is being edited. Input
        /// is limited to four digits with no decimal point.
        /// </summary>
        private void OnShowDpiNumPad(String colourModeStr, String qualityString, bool showUserDpi, int dpi)
        {
            menu5 = new Calculator("");
            Calculator tView = menu5 as Calculator;
            tView.BackButton.Visibility = Visibility.Visible;
            tView.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu4);

            tView.title.Text = Properties.Resources.DpiString +" [" + colourModeStr + " "+qualityString+"]";
            tView.SetMaxCharacters(4);
            tView.HideDecimalPoint();
            tView.SetInitDisplay(dpi.ToString());
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));
            dpd.AddValueChanged(tView.valLabel, new EventHandler(OnNumPadDpiChanged));
            SlideLeft(tView);
        }

        /// <summary>
        /// Runs on every change to the pad's display. Only whole numbers from 100 to 1200 are
        /// passed on. Typing 1, then 5, then 0 ignores "1" and "15" and applies 150, while "1500"
        /// is never applied.
        /// </summary>
        private void OnNumPadDpiChanged(object sender, EventArgs e)
        {
            Calculator tView = menu5 as Calculator;
            if (tView.valLabel.Text != "")
            {
                int dpi = 0;
                if (int.TryParse(tView.valLabel.Text, out dpi))
                {
                    if( dpi >= 100 && dpi <= 1200)
                    {
                        settingsViewData.SetScanDpi(dpi, tView.title.Text);
                    }
                }
            }
        }




    }
}

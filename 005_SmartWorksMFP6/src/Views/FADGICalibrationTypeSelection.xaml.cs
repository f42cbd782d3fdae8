/*
 * Runs the first screen of FADGI calibration. The user picks either full calibration with
 * profiling or, when FADGI files already exist, profiling only, and chooses a reference .txt file.
 * The reference file comes either from a USB stick, copied into a "Profiling Ref Files" folder
 * under the settings folder, or from that folder directly. Next saves the chosen file to app
 * settings and moves to the view for the selected mode and target type. The target type is held in
 * lastTargetType as one of the IT8, IT8_2 and DL1 constants.
 */
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;
using System.IO;
using SmartWorks_MFP6.Properties;
namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for FADGICalibationTypeSelection.xaml
    /// </summary>
    public partial class FADGICalibationTypeSelection : UserControl
    {
        /// <summary>
        /// Target type codes, also passed to It8Parameters by the scan screen to choose its
        /// settings.
        /// </summary>
        public const int IT8 = 0;
        public const int IT8_2 = 1;
        public const int DL1 = 2;
        string extStr = string.Empty;
        /// <summary>
        /// Path of the reference file used by Next; empty means none has been chosen, and Next
        /// refuses to continue.
        /// </summary>
        string lastUsedRefFile = string.Empty;
        App pApp = (App)Application.Current;
        int lastTargetType;
        public FADGICalibationTypeSelection()
        {
            InitializeComponent();
            lastTargetType = IT8;
            // This first check fills in the displayed file name; any exception leaves the text and
            // path unset.
            try
            {
                if (File.Exists(pApp.appSettings.lastUsedRefFile))
                {
                    lastUsedRefFile = pApp.appSettings.lastUsedRefFile;
                    refFileTextBlock.Text = Path.GetFileName(lastUsedRefFile);
                }
            }
            catch
            {

            }

            BackButton.hitButton.Click += OnBackButton;
            // With existing FADGI files, a second choice (profile only) is added at index 1 and
            // preselected. Otherwise index 0, calibration and profiling, is the only choice and is
            // selected.
            bool hasProfile = pApp.CheckForFadgiFiles(false);
            calibrationTypeCombo.Items.Add(Properties.Resources.CalibrationAndProfilingString);
            if (hasProfile)
            {
                calibrationTypeCombo.Items.Add(Properties.Resources.ProfileOnlyString);
            }
            if (!hasProfile)
            {
                calibrationTypeCombo.SelectedIndex = 0;
            }
            else
            {
                calibrationTypeCombo.SelectedIndex = 1;
            }
            // Only the IT8 target is offered, and lastTargetType is IT8 to match.
            targetCombo.Items.Add("IT8");
            targetCombo.SelectedIndex = 0;
            lastTargetType = IT8;
            try
            {
                // A stored path whose file no longer exists is cleared from settings, so later
                // runs start without a reference file.
                if (File.Exists(pApp.appSettings.lastUsedRefFile))
                {
                    lastUsedRefFile = pApp.appSettings.lastUsedRefFile;
                }
                else
                {
                    lastUsedRefFile = string.Empty;
                    pApp.appSettings.lastUsedRefFile = string.Empty;
                }

            }
            catch
            {
                lastUsedRefFile = string.Empty;
                pApp.appSettings.lastUsedRefFile = string.Empty;
            }
            refFileButton.title.Text = Properties.Resources.SelectFileString;
            refFileButton.hitButton.Click += OnRefFileButton;
            BackButton.title.Text = Properties.Resources.CancelString;
            NextButton.title.Text = Properties.Resources.NextString;
            NextButton.hitButton.Click += OnNextButton;
        }
        void OnNextButton(object sender, RoutedEventArgs e)
        {
            if(string.IsNullOrEmpty(lastUsedRefFile))
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.PleaseSelectedAReferenceFileString, false, true);
                return;
            }
            MyViews targetView = MyViews.VIEW_NO_VIEW;
            // Saved before switching views so that the scan screen later reads this file as
            // lastUsedRefFile when it creates the profile.
            pApp.appSettings.lastUsedRefFile = lastUsedRefFile;
            // Index 1 is the profile-only entry, which skips calibration and goes straight to
            // inserting the target. Index 0 goes through scanner calibration first; for example,
            // IT8 with index 0 leads to VIEW_SCANNER_CALIBRAION_THEN_IT8_PROFILE.
            if (calibrationTypeCombo.SelectedIndex==1)
            {
                switch(lastTargetType)
                {
                    case IT8:
                        targetView = MyViews.VIEW_IT8_CALIBRATE_INSERT_TARGET;
                        break;
                    case IT8_2:
                        targetView = MyViews.VIEW_IT8_2_CALIBRATE_INSERT_TARGET;
                        break;
                    case DL1:
                        targetView = MyViews.VIEW_DL1_CALIBRATE_INSERT_TARGET;
                        break;
                }
                Switcher.SwichToSystemSettings(targetView);
            }
            else
            {
                switch (lastTargetType)
                {
                    case IT8:
                        targetView = MyViews.VIEW_SCANNER_CALIBRAION_THEN_IT8_PROFILE;
                        break;
                    case IT8_2:
                        targetView = MyViews.VIEW_SCANNER_CALIBRAION_THEN_IT8_2_PROFILE;
                        break;
                    case DL1:
                        targetView = MyViews.VIEW_SCANNER_CALIBRAION_THEN_DL1_PROFILE;
                        break;
                }
                Switcher.SwichToSystemSettings(targetView);
            }
        }
        void OnBackButton(object sender, RoutedEventArgs e)
        {
            Switcher.ReturnToLastView();
        }
        void OnRefFileButton(object sender, RoutedEventArgs e)
        {

            string startPath = Path.Combine(pApp.GetSettingsFolder(), "Profiling Ref Files");
            if (!Directory.Exists(startPath))
            {
                // A failure to create the folder is ignored here, and the method carries on to the
                // dialogs.
                try
                {
                    Directory.CreateDirectory(startPath);
                }
                catch
                {

                }
            }
            AreYouSureDialog areYouSureDialog = new AreYouSureDialog();
            areYouSureDialog.title.Text = Properties.Resources.ReferenceFileString;
            areYouSureDialog.title2.Visibility = Visibility.Visible;
            areYouSureDialog.title2.Text = Properties.Resources.InstallRefFromUSBString;
            areYouSureDialog.Width = 450;
            // Yes means install from USB; No, or closing the dialog, browses the existing
            // reference folder instead.
            if (areYouSureDialog.ShowDialog().GetValueOrDefault())
            {
                string usbDrive;
                // The check fills usbDrive, which then becomes the root folder for browsing.
                if (!pApp.CheckForUSBDriveForExportOfData(out usbDrive))
                {
                    BaseMessageDialog.ShowDialog(Properties.Resources.PleaseInsertUSBMemoryStickString,false, true);
                    return;
                }
                extStr = ".txt";
                USBFileOpen usbFileOpen= new USBFileOpen(usbDrive, extStr);
                if(usbFileOpen.ShowDialog().GetValueOrDefault())
                {
                    string filePath, fileName;
                    filePath = usbFileOpen.GetSelectedFilePath();
                    // Null, blank or name-less paths end the method without changing the current
                    // selection.
                    if (filePath == null)
                        return;
                    if(string.IsNullOrWhiteSpace(filePath))
                        return;
                    fileName = Path.GetFileName(filePath);
                    if(string.IsNullOrWhiteSpace(fileName))
                        return;
                    try
                    {
                        string destinationPath = Path.Combine(startPath, fileName);
                        // File.Copy without overwrite throws if a file of that name is already in
                        // the folder. That exception lands in the error message below and keeps
                        // the previous selection.
                        File.Copy(filePath, destinationPath);
                        lastUsedRefFile = destinationPath;
                        refFileTextBlock.Text = fileName;


                    }
                    catch
                    {
                        BaseMessageDialog.ShowDialog(Properties.Resources.FileErrorString, false, true);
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
                extStr = ".txt";
                USBFileOpen fileOpen = new USBFileOpen(startPath, extStr);
                if (fileOpen.ShowDialog().GetValueOrDefault())
                {
                    // The selected path is taken as it is; if it is null or empty, Next asks the
                    // user to select a file.
                    lastUsedRefFile = fileOpen.GetSelectedFilePath();
                    refFileTextBlock.Text = fileOpen.GetSelectedFileName();
                }
            }
        }
    }
}

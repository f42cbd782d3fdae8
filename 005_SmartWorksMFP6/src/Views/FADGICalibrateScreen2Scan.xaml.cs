/*
 * Runs the second step of FADGI calibration. It scans the inserted target into a TIFF in the
 * settings folder with a live preview, then builds a scanner profile from that TIFF and the last
 * used reference file. The constructor stops the app timers and subscribes to the app's
 * scan-complete event, which refreshes the preview. Scan has to run before Next, because Next
 * reads the TIFF path that Scan sets. Cancel restarts the app timers and returns to lastView.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;
using TELSALIA.GUI.Viewer;
using System.Threading.Tasks;
using TELSALIA.Logic.TaskWrapper;
using SmartWorks_MFP6.Properties;
using System.Windows.Threading;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for FADGICalibrateScreen2Scan.xaml
    /// </summary>
    public partial class FADGICalibrateScreen2Scan : UserControl
    {
        private MyViews lastView = MyViews.VIEW_SETTINGS_HOME;
        App pApp = (App)Application.Current;
        String targetName;
        DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Empty until a scan is started; Next passes it to profile creation as it stands.
        /// </summary>
        string outtiffFile = string.Empty;
        public FADGICalibrateScreen2Scan(MyViews lView, string targetType)
        {
            InitializeComponent();
            targetName = targetType;
            lastView = lView;

            ScanButton.title.Text = Properties.Resources.ScanString;
            CancelButton.title.Text = Properties.Resources.CancelString;
            NextButton.title.Text = Properties.Resources.NextString;
            SettingsButton.Visibility = Visibility.Collapsed;
            ScanButton.hitButton.Click += OnScanButton;
            CancelButton.hitButton.Click += OnCancelButton;
            NextButton.hitButton.Click += OnNextButton;

            // OnProfileScanComplete runs when the app reports that the target scan has finished,
            // and refreshes the preview with final data.
            pApp.ProfileTargetScanComplete += OnProfileScanComplete;
            pApp.TimersStop();
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += OnTimerTick;
            title.Text = Properties.Resources.ScanString;

        }
        void OnSettingsButton(object sender, RoutedEventArgs e)
        {
            // Unrecognised target names fall back to the DL1 settings.
            int targetType = FADGICalibationTypeSelection.DL1;
            switch (targetName)
            {
                case "IT8_FADGI":
                    targetType = FADGICalibationTypeSelection.IT8;
                    break;
                case "IT8_2_FADGI":
                    targetType = FADGICalibationTypeSelection.IT8_2;
                    break;
                case "DL1_FADGI":
                    targetType = FADGICalibationTypeSelection.DL1;
                    break;
            }
            It8Parameters it8Parameters = new It8Parameters(targetType);
            it8Parameters.ShowDialog();
        }


        void OnProfileScanComplete()
        {
            PreviewViewer.UpdateData(true);
        }
        void OnNextButton(object sender, RoutedEventArgs e)
        {
            bool result = false;
            WaitWindow2 waitWindow = new WaitWindow2();
            waitWindow.SetTitleMessage(Properties.Resources.PleaseWaitString);
            // Profile creation runs inside the wait window on this control's dispatcher, using the
            // reference file saved by the type selection screen. The view then switches to
            // settings home.
            waitWindow.Show(() =>
            {
                result = pApp.CreateScannerProfile(pApp.appSettings.lastUsedRefFile,outtiffFile,targetName);
            }, this.Dispatcher);
            
            Switcher.Switch(MyViews.VIEW_SETTINGS_HOME);

        }
        void OnCancelButton(object sender,RoutedEventArgs e)
        {
            timer.Stop();
            pApp.TimersStart();
            Switcher.ResetLastView();
            Switcher.Switch(lastView);
        }

        void OnScanButton(object sender, RoutedEventArgs e)
        {
            pApp.TimersStop();
            TaltaDor gs = pApp.GetTaltaDor();
            ManagedTask managedTask = gs.GetManagedTask();

            // Each async step is waited on synchronously, so memory is cleared, the viewer
            // attached and the scan run strictly in that order. The UI thread is blocked until
            // each step finishes.
            Task.Run(async () =>
            {
                await managedTask.ClearMemory();
            }).Wait();
            // Defaults to the IT8 FADGI profile; the checks below override it for DL1 and IT8.2
            // targets.
            COLOUR_CALIBRATION_TYPE cct = COLOUR_CALIBRATION_TYPE.IT8_FADGI_PROFILE;
            if (targetName=="DL1_FADGI")
            {
                cct = COLOUR_CALIBRATION_TYPE.DL1_SCANNER_PROFILE;
            }

            if (targetName == "IT8_FADGI")
            {
                cct = COLOUR_CALIBRATION_TYPE.IT8_FADGI_PROFILE;
            }
            if (targetName == "IT8_2_FADGI")
            {
                cct = COLOUR_CALIBRATION_TYPE.IT8_2_FADGI_PROFILE;
            }
            // The same file name is used for every scan, in the app's settings folder.
            outtiffFile = Path.Combine(pApp.GetSettingsFolder(), "proileScan.tif");
            Task.Run(async () =>
            {
                await PreviewViewer.Attach(managedTask);
            }).Wait();
            Task.Run(async () =>
            {
                await gs.ScanICCProfileTarget(cct, outtiffFile);
            }).Wait();
        }
        void OnTimerTick(object sender,EventArgs e)
        {
            // Refreshes the preview with false, unlike the true passed on scan completion, and
            // reveals Next.
            PreviewViewer.UpdateData(false);
            NextButton.Visibility = Visibility.Visible;
        }
    }
}

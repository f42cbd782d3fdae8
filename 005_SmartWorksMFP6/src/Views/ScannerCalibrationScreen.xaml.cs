/*
 * Asks the user to insert a calibration target and offers Next only once the scanner reports it is
 * online with media. On load the status is read once; if the scanner is not ready, the app's
 * scanner timer and a local two-second timer start, and each tick shows or hides Next again. Next
 * stops polling, runs a normalisation calibration into the app's FADGI normalisation folder, then
 * moves to the insert screen named by the constructor argument. Cancel stops polling, restarts the
 * app timers and returns to the settings home view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SmartWorks_MFP6.Views
{
     public partial class ScannerCalibrationScreen : UserControl
    {
        App pApp = (App)Application.Current;

        DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// Never reassigned in this class, so Cancel always returns to the settings home view.
        /// </summary>
        MyViews lastView = MyViews.VIEW_SETTINGS_HOME;
        string nextTargetName;

        public ScannerCalibrationScreen(string profilingTargetName)
        {
            InitializeComponent();
            title.Text = Properties.Resources.InsertCalibartionTargetString;

            nextTargetName = profilingTargetName;

            NextButton.title.Text = Properties.Resources.NextString;
            BackButton.title.Text = Properties.Resources.CancelString;
            NextButton.hitButton.Click += new RoutedEventHandler(OnNextButton);
            BackButton.hitButton.Click += new RoutedEventHandler(OnCancelButton);
            // Stays hidden until a status check finds media, so calibration can't start without a
            // target in the scanner.
            NextButton.Visibility = Visibility.Hidden;

            timer.Interval = new TimeSpan(0, 0, 2);
            timer.Tick += new EventHandler(OnTimerTick);
        }

        void OnCancelButton(object sender, RoutedEventArgs e)
        {
            timer.Stop();
            pApp.TimersStart();

            Switcher.ResetLastView();
            Switcher.Switch(lastView);

        }

        void OnNextButton(object sender, RoutedEventArgs e)
        {
            timer.Stop();

            title.Text = Properties.Resources.CalibratingString;
            this.IsEnabled = false;

            string FadgiNormalisationFolder = pApp.GetFadgiNormalisationFolder();
            ScannerCalibration theProfiler = new ScannerCalibration();

            // Runs inside the click handler, and the screen is enabled again only after it
            // returns.
            theProfiler.CalibrateScanner(SCANCALIBRATION_TYPE.NORMALISE, FadgiNormalisationFolder);

            this.IsEnabled = true;
            // A name that matches none of the three targets leaves this screen showing with the
            // calibrating title.
            if (nextTargetName == "DL1_FADGI")
            {
                Switcher.SwichToSystemSettings(MyViews.VIEW_DL1_CALIBRATE_INSERT_TARGET);
            }
            else if (nextTargetName == "IT8_2_FADGI")
            {
                Switcher.SwichToSystemSettings(MyViews.VIEW_IT8_2_CALIBRATE_INSERT_TARGET);
            }
            else if (nextTargetName == "IT8_FADGI")
            {
                Switcher.SwichToSystemSettings(MyViews.VIEW_IT8_CALIBRATE_INSERT_TARGET);
            }

        }

        void OnTimerTick(object sender, EventArgs e)
        {
            SCANNERSTATUS theStatus = pApp.GetScannerStatus();

            if (theStatus == SCANNERSTATUS.SCANNER_ON_LINE_HAS_MEDIA)
            {
                NextButton.Visibility = Visibility.Visible;
            }
            else
            {
                // Hides Next again if the media is taken out while the screen waits.
                NextButton.Visibility = Visibility.Hidden;
            }

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SCANNERSTATUS theStatus = pApp.GetScannerStatus();

            // When media is already present, neither timer is started, so nothing polls on this
            // path.
            if (theStatus == SCANNERSTATUS.SCANNER_ON_LINE_HAS_MEDIA)
            {
                NextButton.Visibility = Visibility.Visible;
            }
            else
            {
                pApp.StartScannerTimer();
                timer.Start();
            }
        }
    }
}

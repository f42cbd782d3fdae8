/*
 * Runs the first step of FADGI colour calibration. It asks the user to insert the named target,
 * shows the matching picture, and waits for the scanner to report media before offering Next.
 * While nothing is loaded, a two-second timer polls scanner status. Next stops the timer and moves
 * to the scan view for that target. Cancel stops it, restarts the app timers and returns to
 * lastView.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;
using System.Windows.Threading;
using SmartWorks_MFP6.Properties;
namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for FADGICalibrateScreen1.xaml
    /// </summary>
    public partial class FADGICalibrateScreen1 : UserControl
    {
        App pApp = (App)Application.Current;
        MyViews lastView = MyViews.VIEW_SETTINGS_HOME;
        String targetName;
        /// <summary>
        /// Polls the scanner every two seconds; it is started only from Loaded, when no media is
        /// present.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        public FADGICalibrateScreen1(MyViews lView, string targetType)
        {
            InitializeComponent();
            targetName =targetType;
            // For example, with IT8_FADGI the title is the resource text followed by "
            // [IT8_FADGI]".
            title.Text = Properties.Resources.InsertCalibartionTargetString+" ["+targetName +"]";
            // Only these three names select a picture; any other name leaves the images as set in
            // the XAML.
            if (targetName=="IT8_FADGI")
            {
                it8TargetImage.Visibility = Visibility.Visible;
                dl1TargetImage.Visibility = Visibility.Collapsed;
                it82TargetImage.Visibility = Visibility.Collapsed;

            }
            else if (targetName == "IT8_2_FADGI")
            {
                it8TargetImage.Visibility = Visibility.Collapsed;
                dl1TargetImage.Visibility = Visibility.Collapsed;
                it82TargetImage.Visibility = Visibility.Visible;

            }
            else if (targetName == "DL1_FADGI")
            {
                it8TargetImage.Visibility = Visibility.Collapsed;
                dl1TargetImage.Visibility = Visibility.Visible;
                it82TargetImage.Visibility = Visibility.Collapsed;

            }

            NextButton.title.Text = Properties.Resources.NextString;
            BackButton.title.Text = Properties.Resources.CancelString;
            NextButton.hitButton.Click += OnNextButton;
            BackButton.hitButton.Click += OnCancelButton;
            // Hidden until the scanner reports a loaded target, so the user cannot advance with an
            // empty scanner.
            NextButton.Visibility = Visibility.Collapsed;
            timer.Interval = new TimeSpan(0, 0, 2);
            timer.Tick += OnTimerTick;
        }
        void OnCancelButton(object sender,RoutedEventArgs e)
        {
            timer.Stop();
            // Restarts the app-wide timers, which the scan screen stops.
            pApp.TimersStart();
            Switcher.ResetLastView();
            Switcher.Switch(lastView);
        }
        void OnNextButton(object sender, RoutedEventArgs e)
        {

            timer.Stop();
            // Each target name maps to its own scan view; an unrecognised name only stops the
            // timer and leaves the screen as it is.
            if (targetName == "DL1_FADGI")
            {
                Switcher.SwichToSystemSettings(MyViews.VIEW_DL1_CALIBRATE_SCAN);
            }
            else if(targetName == "IT8_2_FADGI")
            {
                Switcher.SwichToSystemSettings(MyViews.VIEW_IT8_2_CALIBRATE_FADGI_SCAN);
            }
            else if (targetName == "IT8_FADGI")
            {
                Switcher.SwichToSystemSettings(MyViews.VIEW_IT8_CALIBRATE_FADGI_SCAN);
            }
        }
        void OnTimerTick(object sender, EventArgs e)
        {
            // Next is hidden again if the media is removed, so the button follows the live scanner
            // state.
            if (pApp.GetScannerStatus() == SCANNERSTATUS.SCANNER_ON_LINE_HAS_MEDIA)
            {
                NextButton.Visibility = Visibility.Visible;
            }
            else
            {
                NextButton.Visibility = Visibility.Collapsed;
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (pApp.GetScannerStatus() == SCANNERSTATUS.SCANNER_ON_LINE_HAS_MEDIA)
            {
                NextButton.Visibility = Visibility.Visible;
            }
            else
            {
                // Media is absent at load, so both the app's scanner timer and the local polling
                // timer are started to keep status refreshing.
                pApp.StartScannerTimer();

                timer.Start();
            }
        }
    }
}

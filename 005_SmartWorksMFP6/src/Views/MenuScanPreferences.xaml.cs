/*
 * Builds the scan option switches and enforces how they depend on each other. Sets mode forces
 * preview and batch on and locks them. Long scan forces them off and locks them. When neither is
 * on, both switches are unlocked and reset to the app's default settings.
 */
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for MenuScanPreferences.xaml
    /// </summary>
    public partial class MenuScanPreferences : UserControl
    {
        public MenuScanPreferences(bool previewOn, bool batchOn, bool setsOn, bool setsVisable, bool longScanOn, bool showLongScan)
        {
            InitializeComponent();
            SetsModeCntrl.Init(SmartWorks_MFP6.Properties.Resources.SetsString, setsOn);
            LongScanCntrl.Init(SmartWorks_MFP6.Properties.Resources.LongScanModeString, longScanOn);

            // Applied before `Init`, so the passed preview and batch values cannot contradict sets
            // mode.
            if (setsOn)
            {
                previewOn = true;
                batchOn = true;
            }
            PreviewCntrl.Init(SmartWorks_MFP6.Properties.Resources.PreviewString, previewOn);
            BatchModeCntrl.Init(SmartWorks_MFP6.Properties.Resources.BatchModeString, batchOn);
            SetsModeCntrl.hitButton.Click += OnSetsClicked;
            LongScanCntrl.hitButton.Click += OnLongScanClicked;
            if (!setsVisable)
            {
                SetsModeCntrl.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Applies the sets rule at once. If sets is off, this resets preview and batch to
                // the app defaults, replacing the passed values.
                OnSetsClicked(null, null);
            }
            if(!showLongScan)
            {
                LongScanCntrl.Visibility = Visibility.Collapsed;
            }
            // Applied last, so long scan takes priority over sets mode in the starting state.
            if(longScanOn)
            {
                BatchModeCntrl.SetSwitch(false);
                PreviewCntrl.SetSwitch(false);
                BatchModeCntrl.EnbleSwitch(false);
                PreviewCntrl.EnbleSwitch(false);
            }
        }

        void OnLongScanClicked(object sender, RoutedEventArgs e)
        {
            App app = (App)Application.Current;

            // Long scan on turns preview and batch off and locks them, whatever sets mode is.
            if (LongScanCntrl.onSwitch.on)
            {
                BatchModeCntrl.SetSwitch(false);
                PreviewCntrl.SetSwitch(false);
                BatchModeCntrl.EnbleSwitch(false);
                PreviewCntrl.EnbleSwitch(false);
            }
            else if (SetsModeCntrl.onSwitch.on)
            {
                // Sets mode is still on, so preview and batch go back on and stay locked.
                OnSetsClicked(null, null);
            }
            else
            {
                // Neither mode is on, so both switches are unlocked and return to the defaults,
                // not to the values they had before.
                BatchModeCntrl.EnbleSwitch(true);
                PreviewCntrl.EnbleSwitch(true);
                BatchModeCntrl.SetSwitch(app.appSettings.defaultBatchModeOn);
                PreviewCntrl.SetSwitch(app.appSettings.defaultPreviewModeOn);
            }
        }

        void OnSetsClicked(object sender, RoutedEventArgs e)
        {
            App app = (App)Application.Current;

            if (SetsModeCntrl.onSwitch.on)
            {
                BatchModeCntrl.SetSwitch(true);
                PreviewCntrl.SetSwitch(true);
                BatchModeCntrl.EnbleSwitch(false);
                PreviewCntrl.EnbleSwitch(false);
            }
            else
            {
                BatchModeCntrl.EnbleSwitch(true);
                PreviewCntrl.EnbleSwitch(true);
                BatchModeCntrl.SetSwitch(app.appSettings.defaultBatchModeOn);
                PreviewCntrl.SetSwitch(app.appSettings.defaultPreviewModeOn);
            }
        }
    }
}

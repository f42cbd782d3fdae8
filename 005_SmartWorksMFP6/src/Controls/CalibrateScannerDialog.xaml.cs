using System.Windows;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for CalibrateScannerDialog.xaml. Shown by ScannerCalibration while it holds
    /// the open scanner: Calibrate reads the scanner's calibration values back into the kiosk
    /// (TaltaDor's Utils_ReadScannerCal / Utils_ReadScannerCalEx), Cancel leaves them as they are.
    /// The calibration run itself is the scanner's own; no file declares an entry point that
    /// starts it.
    /// </summary>
    public partial class CalibrateScannerDialog : Window
    {
        public CalibrateScannerDialog(SCANCALIBRATION_TYPE type, string normalisationSaveFolder)
        {
            InitializeComponent();
            try
            {
                if (Application.Current.MainWindow != null)
                    Owner = Application.Current.MainWindow;
            }
            catch { }
            Topmost = true;

            title.Text = Properties.Resources.CalibrationString + " - " + type.ToString();
            message.Text = normalisationSaveFolder ?? "";
            okButton.title.Text = Properties.Resources.CalibrateString;
            okButton.hitButton.Click += OnCalibrate;
            cancelButton.title.Text = Properties.Resources.CancelString;
            cancelButton.hitButton.IsCancel = true;
        }

        void OnCalibrate(object sender, RoutedEventArgs e)
        {
            message.Text = Properties.Resources.CalibratingString;
            bool ok = TaltaDor.Utils_ReadScannerCal() && TaltaDor.Utils_ReadScannerCalEx();
            DialogResult = ok;
            Close();
        }
    }
}

/*
 * Runs a scanner calibration as one modal step. It stops the app's scanner search, opens the
 * scanner through TaltaDor and shows CalibrateScannerDialog. It then closes the scanner and
 * restarts the search. If the scanner cannot be opened, it shows an error dialog instead, and the
 * search is restarted on that path too.
 */
using System.Windows;

namespace SmartWorks_MFP6
{
    class ScannerCalibration
    {
        App pApp = (App)Application.Current;
        internal void CalibrateScanner(SCANCALIBRATION_TYPE type, string normalisationSaveFolder = null)
        {
            // The search is closed before opening the scanner so that calibration has the device
            // to itself.
            pApp.CloseScannerSearch();

            if (!TaltaDor.Utils_OpenScanner())
            {
                // The dialog shows a single OK button.
                SmartWorks_MFP6.Controls.MessageDialog md = new SmartWorks_MFP6.Controls.MessageDialog(Properties.Resources.ScannerCommumicationErrorString, false);
                md.okButton.Visibility = Visibility.Visible;
                md.okButton.title.Text = Properties.Resources.OkString;
                md.cancelButton.Visibility = Visibility.Collapsed;
                md.ShowDialog();
                pApp.ReOpenScannerSearch();

                return;
            }

            SmartWorks_MFP6.Controls.CalibrateScannerDialog csd = new SmartWorks_MFP6.Controls.CalibrateScannerDialog(type, normalisationSaveFolder);
            _ = csd.ShowDialog();

            // This runs only after the dialog closes, so the scanner stays open for the dialog's
            // whole lifetime.
            TaltaDor.Utils_CloseScanner();

            pApp.ReOpenScannerSearch();
        }
    }
}

/*
 * Dialog shown between pages of a multipage scan. It titles itself for TIFF or PDF output, and
 * each of its four buttons records one choice and closes the window. The caller reads that choice
 * through GetMPDFStatus once the window has closed.
 */
using System.Windows;
using SmartWorks_MFP6.Properties;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// MultiPDFWindow
    /// </summary>
    public partial class MultiPDFWindow : Window
    {
        /// <summary>
        /// Stays unknown if the window is closed without pressing any of the four buttons.
        /// </summary>
        private MPDF_STATUS status = MPDF_STATUS.MPDF_STATUS_UNKNOWN;

        public MultiPDFWindow(InternalFileType ft)
        {
            InitializeComponent();

            // Any file type other than MTIFF gets the PDF title.
            if (ft == InternalFileType.MTIFF)
                title.Text = Properties.Resources.MultipageTiffString;
            else
                title.Text = Properties.Resources.MultiPagePDFString;

            ScanNextButton.title.Text = Properties.Resources.ScanNextPageString;
            // Handlers are attached to each custom button's inner hitButton, which raises the
            // Click event.
            ScanNextButton.hitButton.Click += OnScanNextPage;

            ReScanButton.title.Text = Properties.Resources.RescanLastPageString;
            ReScanButton.hitButton.Click += OnRescanPage;

            CompleteScanningButton.title.Text = Properties.Resources.FinishString;
            CompleteScanningButton.hitButton.Click += OnFinishDoc;

            CancelButton.title.Text = Properties.Resources.CancelJobString;
            CancelButton.hitButton.Click += OnCancelButton;
        }

        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            status = MPDF_STATUS.MDF_STATUS_CANCEL;
            Close();
        }

        private void OnFinishDoc(object sender, RoutedEventArgs e)
        {
            status = MPDF_STATUS.MDF_STATUS_COMPLETE;
            Close();
        }

        private void OnRescanPage(object sender, RoutedEventArgs e)
        {
            status = MPDF_STATUS.MPDF_STATUS_RESCAN;
            Close();
        }

        private void OnScanNextPage(object sender, RoutedEventArgs e)
        {
            status = MPDF_STATUS.MPDF_STATUS_SCAN_NEXT;
            Close();
        }

        /// <summary>
        /// Meaningful only after Close has run from one of the button handlers.
        /// </summary>
        public MPDF_STATUS GetMPDFStatus()
        {
            return status;
        }
    }
}

/*
 * Shows a printer graphic and a status circle on the home view. The circle's content is one of
 * four status keys chosen from the printer status reported by App.OnChangePrinterStatus. It starts
 * on the offline key until the first status event arrives, and SetGraphic swaps the graphic for
 * its "_NO_PAPER" form.
 */
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for HomeViewPrinterStatus.xaml
    /// </summary>
    public partial class HomeViewPrinterStatus : UserControl
    {
        /// <summary>
        /// The passed string becomes contentControl1's content. The control subscribes to printer
        /// status changes on the shared App for as long as it lives.
        /// </summary>
        public HomeViewPrinterStatus(string graphicString)
        {
            InitializeComponent();
            contentControl1.Content = graphicString;
            statusCircleControl.Content = "PRINTER_STATUS_OFFLINE";
            Title.Text = Properties.Resources.PrinterStatusString;
            App pApp = (App)Application.Current;
            pApp.OnChangePrinterStatus += new PrinterStatusChange(OnPrinterStatusChanged);
        }

        private void OnPrinterStatusChanged(PRINTERSTATUS status, PRINTERSTATUS_DETAIL detail, int printerErrorCode)
        {
            // A printer that is found but not yet online still shows the offline key, while one
            // that is initialising already shows ready. Statuses not listed here leave the circle
            // unchanged.
            switch (status)
            {
                case PRINTERSTATUS.NO_PRINTER_SET:
                case PRINTERSTATUS.SEARCHING_FOR_PRINTER:
                case PRINTERSTATUS.PRINTER_NOT_FOUND:
                case PRINTERSTATUS.PRINTER_FOUND:
                case PRINTERSTATUS.PRINTER_OFF_LINE:
                    statusCircleControl.Content = "PRINTER_STATUS_OFFLINE";
                    break;
                case PRINTERSTATUS.PRINTER_ON_LINE:
                case PRINTERSTATUS.PRINTER_INITIALISING:
                    statusCircleControl.Content = "PRINTER_STATUS_READY";
                    break;
                case PRINTERSTATUS.PRINTER_NEEDS_ATTENTION:
                    // Among the listed details, an empty or jammed media tray shows error and the
                    // others show warning. A detail not listed keeps the previous circle content.
                    switch(detail)
                    {
                        case PRINTERSTATUS_DETAIL.PRINTER_STATUS_DETAIL_NONE:
                        case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_DEVICE_BUSY:
                        case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_DOOR_OPEN:
                            statusCircleControl.Content = "PRINTER_STATUS_WARNING";
                            break;
                        case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_MEDIA_EMPTY:
                        case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_MEDIA_JAM:
                            statusCircleControl.Content = "PRINTER_STATUS_ERROR";
                            break;
                        case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_MARK_SUPPLY_ATTENTION:
                            statusCircleControl.Content = "PRINTER_STATUS_WARNING";
                            break;
                        case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_ATTENTION_REQUIRED:
                            statusCircleControl.Content = "PRINTER_STATUS_WARNING";
                            break;
                    }
                    break;
                case PRINTERSTATUS.PRINTER_CRITICAL_FAULT:
                    statusCircleControl.Content = "PRINTER_STATUS_ERROR";
                    break;
            }
        }

        /// <summary>
        /// Appends the suffix to the given key, so "X" becomes "X_NO_PAPER", and replaces the
        /// graphic set in the constructor.
        /// </summary>
        public void SetGraphic(string graphicString)
        {
            contentControl1.Content = graphicString + "_NO_PAPER";
        }
    }
}

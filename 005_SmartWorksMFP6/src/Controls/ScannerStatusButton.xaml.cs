/*
 * Button-style control that shows a printer graphic with a status circle and updates the circle
 * whenever the application reports a printer status change. The constructor sets both contents to
 * their defaults and subscribes OnPrinterStatusChanged to the App's OnChangePrinterStatus event.
 * That handler maps each status, and for attention states the detail, to one of four circle
 * strings: offline, ready, warning or error. SetGraphic and SetBackgroundTransparent let a host
 * change the graphic and hide the background and title.
 */
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for ScannerStatusButton.xaml
    /// </summary>
    public partial class ScannerStatusButton : UserControl
    {
        public ScannerStatusButton()
        {
            InitializeComponent();
            contentControl1.Content = "PRINTER_OUTLINE";
            // Starts as offline until the first status event arrives.
            statusCircleControl.Content = "PRINTER_STATUS_OFFLINE";
            ((App)App.Current).OnChangePrinterStatus += OnPrinterStatusChanged;
        }
        public void SetBackgroundTransparent()
        {
            BackgroundRect.Opacity = 0;
            TitleBlock.Visibility = Visibility.Collapsed;
        }
        public void SetGraphic(string graphicStr)
        {
            contentControl1.Content = graphicStr;
        }
        public void OnPrinterStatusChanged(PRINTERSTATUS status, PRINTERSTATUS_DETAIL detail, int printerErrorCode)
        {
            switch (status)
            {
                // Every state before the printer is online, including a printer that has been
                // found but is not yet online, shows as offline.
                case PRINTERSTATUS.NO_PRINTER_SET:
                case PRINTERSTATUS.SEARCHING_FOR_PRINTER:
                case PRINTERSTATUS.PRINTER_NOT_FOUND:
                case PRINTERSTATUS.PRINTER_FOUND:
                case PRINTERSTATUS.PRINTER_OFF_LINE:
                    statusCircleControl.Content = "PRINTER_STATUS_OFFLINE";
                    break;
                // Initialising already counts as ready.
                case PRINTERSTATUS.PRINTER_ON_LINE:
                case PRINTERSTATUS.PRINTER_INITIALISING:
                    statusCircleControl.Content = "PRINTER_STATUS_READY";
                    break;
                // Attention states go by detail: busy, open door, supply attention, general
                // attention and no detail give a warning, while empty or jammed media give an
                // error. A detail not listed leaves the circle as it was.
                case PRINTERSTATUS.PRINTER_NEEDS_ATTENTION:
                    switch (detail)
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
                // Spooler-only and any unlisted status leave the circle unchanged.
                case PRINTERSTATUS.SPOOLER_ONLY:
                default:
                    break;
            }
           
        }
    }
}

/*
 * Shows a dialog with the current printer's name, port, status, error details and per-bin media
 * information, and keeps it updated as the app reports status changes. The constructor draws the
 * first state from the application object's current printer status and printer info, then builds
 * the media list. Status events pass through OnPrinterStatusChanged, which fills the error,
 * severity, summary and status text and records the last error code. That code decides whether the
 * online help button is shown and what OnOnlineHelp sends. The media panel is rebuilt from scratch
 * after each update request or media removal, with the printer timer stopped and restarted around
 * those calls.
 */
using System.Text;
using System.Windows;
using static System.Windows.Application;
using System.Windows.Controls;
using System.Windows.Media;
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for PrintInfoDialog.xaml
    /// </summary>
    public partial class PrintInfoDialog : BaseDia
    {
        /// <summary>
        /// Holds the printer error code from the most recent status update, or 0 when there was
        /// none; OnOnlineHelp does nothing while it is 0.
        /// </summary>
        private int lastErrorNumber;

        public PrintInfoDialog()
        {
            InitializeComponent();

            var app = (App)Current;

            app.OnChangePrinterStatus += OnPrinterStatusChanged;

            // turn the background of the printer status graphic to transparent
            statusGraphic.SetBackgroundTransparent();
            // The graphic is given an error code of 0 here, while the text fields below receive
            // the real current error code.
            statusGraphic.OnPrinterStatusChanged(app.printerStatus.currentPrinterStatus, app.printerStatus.currentDetail, 0);

            // update the printer text fields
            OnPrinterStatusChanged(app.printerStatus.currentPrinterStatus, app.printerStatus.currentDetail, app.printerStatus.currentPrinterError);

            // The graphic is chosen by name after the initial status call, so the status update
            // above cannot replace this image.
            string gfxName = app.GetPrinterGraphicName();
            statusGraphic.SetGraphic(gfxName);

            OnlineHelpButton.title.Text = Properties.Resources.HelpString;
            OnlineHelpButton.hitButton.Click += OnOnlineHelp;

            // dialog buttons
            okStack.cancelButton.Visibility = Visibility.Collapsed;
            okStack.okButton.hitButton.Click += OnOk;

            // Disable ink info for previous printers
            if (!TaltaDor.SupportsAllIvec())
                InkTitle.Visibility = Visibility.Hidden;

            // USB printers show a localized USB label in place of an address; network printers
            // show their IP address.
            PrinterNameText.Text = app.currentPrinterInfo.spoolerName;
            if (app.currentPrinterInfo.isUSB)
                PrinterPortText.Text = Properties.Resources.UsbString;
            else
                PrinterPortText.Text = app.currentPrinterInfo.ipAddress;


            // This runs after the first status update, so when there are no bins the "no media"
            // text it writes to PrinterStatusText is what appears first.
            UpdateMediaStatusPanel();


            // Update media button
            updateMediaButton.title.Text = Properties.Resources.UpdateString;
            updateMediaButton.hitButton.Click += OnUpdateMediaButton;

            app.OnChangePrinterStatus += OnPrinterStatusChanged;

        }

        /// <summary>
        /// Opens help for the recorded error, either inside the app or as a QR code for another
        /// device.
        /// </summary>
        private void OnOnlineHelp(object sender, RoutedEventArgs e)
        {


            if (lastErrorNumber != 0)
            {
                var app = (App)Current;

                PrinterInfo info = app.GetCurrentPrinterInfo();

                string lang = app.GetCanonOnlineHelpLanguage();

                // The error code goes into the query in hexadecimal, so error 4099 is sent as
                // "1003", matching the text shown in PrinterErrorText.
                string url = "https://rs.ciggws.net/rd2.cgi?FNC=SCANNER_CNTL_ERR&DEV=" + info.printerType + "&LNG=" + lang + "&ERR=" + lastErrorNumber.ToString("X"); ;


                if (app.appSettings.allowPrinterHelp)
                {
                    // The help page address must be set before the web viewer is launched, since
                    // the viewer is opened only by view identifier.
                    Switcher.SetPrinterErrorHelpPage(url);

                    app.LaunchWebViewer(MyViews.VIEW_PRINTER_ERROR_HELP);
                    OnOk(null, null); // exit twice because we came in from a scan
                }
                else
                {
                    // When in-app printer help is turned off, the same address is shown as a QR
                    // code, and this dialog stays open.
                    QRCodeDia dlg = new QRCodeDia(url);
                    dlg.Show();
                }
            }

        }

        /// <summary>
        /// Rebuilds every status text field from the reported values and records the error code;
        /// any error, severity or summary text from an earlier call is replaced or cleared.
        /// </summary>
        private void OnPrinterStatusChanged(PRINTERSTATUS status, PRINTERSTATUS_DETAIL detail, int printerErrorCode)
        {
            // The error state is reset first, so a call with error code 0 hides the help button
            // and leaves lastErrorNumber at 0.
            lastErrorNumber = 0;
            OnlineHelpButton.Visibility = Visibility.Hidden;

            if (printerErrorCode != 0)
            {
                lastErrorNumber = printerErrorCode;

                OnlineHelpButton.Visibility = Visibility.Visible;

                // An unknown code yields an empty description, which gives text like "Error code:
                // (1003)".
                string err = GetPrinterErrorString(printerErrorCode);


                PrinterErrorText.Text = Properties.Resources.ErrorCodeString + ": " + err + " (" + printerErrorCode.ToString("X") + ")";

                int iErrSeverity = 0; // 10=ServiceCall     20=OperatorCall     30=Emergency     40=Busy    50=Guide     60=Info
                int num = 50;
                var Err_type = new StringBuilder(num);


                // The printer is asked again for severity and type; the printerErrorCode argument
                // is not passed to this call. Err_type takes up to 50 characters.
                TaltaDor.MfpPrinter_GetPrinterErrorInfo(out int _, out iErrSeverity, Err_type, num);


                string severity = Properties.Resources.SeverityString + ": ";

                // Severity codes step by 10 and map to localized labels; code 30 uses the warning
                // label. An unlisted value such as 0 leaves only "Severity: " and the number in
                // brackets.
                switch (iErrSeverity)
                {
                    case 10:
                        severity += Properties.Resources.ServiceCallString;
                        break;
                    case 20:
                        severity += Properties.Resources.OperatorCallString;
                        break;
                    case 30:
                        severity += Properties.Resources.WarningString;
                        break;
                    case 40:
                        severity += Properties.Resources.BusyString;
                        break;
                    case 50:
                        severity += Properties.Resources.GuideString;
                        break;
                    case 60:
                        severity += Properties.Resources.InformationString;
                        break;
                    default:
                        break;
                }

                severity += " (" + iErrSeverity.ToString() + ")";
                PrinterErrorSeverityText.Text = severity;

                string summary = Properties.Resources.SummaryString + ": ";

                // The type string reported by the printer is matched exactly, including case,
                // against known names.
                switch (Err_type.ToString())
                {
                    case "Other":
                        summary += Properties.Resources.OtherString;
                        break;
                    case "InkEmpty":
                        summary += Properties.Resources.InkEmptyString;
                        break;
                    case "InkLow":
                        summary += Properties.Resources.LowInkString;
                        break;
                    case "InkUnknown":
                        summary += Properties.Resources.InkErrorString;
                        break;
                    case "MaintenanceCartridgeAlmostFull":
                        summary += Properties.Resources.MaintenanceCartridgeAlmostFullString;
                        break;
                    case "MaintenanceCartridgeFull":
                        summary += Properties.Resources.MaintenanceCartridgeFullString;
                        break;
                    case "PaperEmpty":
                        summary += Properties.Resources.PaperEmptyString;
                        break;
                    case "PaperJam":
                        summary += Properties.Resources.PaperJamString;
                        break;
                    // Unlike severity, an unknown type clears the whole summary line, label
                    // included.
                    default:
                        summary = "";
                        break;
                }
                PrinterErrorSummaryText.Text = summary;
            }
            else
            {
                PrinterErrorText.Text = "";
                PrinterErrorSeverityText.Text = "";
                PrinterErrorSummaryText.Text = "";
            }


            string statusDetail = "";
            // ATTENTION_REQUIRED sets a single space instead of leaving the string empty, and
            // unlisted details give an empty string.
            switch (detail)
            {
                case PRINTERSTATUS_DETAIL.PRINTER_STATUS_DETAIL_NONE:
                    statusDetail = "";
                    break;
                case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_DEVICE_BUSY:
                    statusDetail = Properties.Resources.BusyString;
                    break;
                case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_DOOR_OPEN:
                    statusDetail = Properties.Resources.DoorOpenString;
                    break;
                case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_MARK_SUPPLY_ATTENTION:
                    statusDetail = Properties.Resources.LowInkString;
                    break;
                case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_MEDIA_EMPTY:
                    statusDetail = Properties.Resources.NoMediaString;
                    break;
                case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_MEDIA_JAM:
                    statusDetail = statusDetail = Properties.Resources.MediaJamString;
                    break;
                case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_ATTENTION_REQUIRED:
                    statusDetail = " ";
                    break;
                default:
                    break;
            }

            PrinterStatusDetailText.Text = statusDetail;

            string statusStr = "";
            string onlineStr = "";

            // Statuses without a case give an empty status line.
            switch (status)
            {
                case PRINTERSTATUS.PRINTER_OFF_LINE:
                    onlineStr = Properties.Resources.OffLineString;
                    break;
                case PRINTERSTATUS.PRINTER_NEEDS_ATTENTION:
                    onlineStr = Properties.Resources.PrinterNeedsAttensionSting;
                    break;
                case PRINTERSTATUS.PRINTER_CRITICAL_FAULT:
                    onlineStr = Properties.Resources.CriticalFaultString;
                    break;
                case PRINTERSTATUS.PRINTER_ON_LINE:
                    onlineStr = Properties.Resources.OnlineString;
                    break;
                default:
                    break;
            }
            PrinterStatusText.Text = onlineStr;
        }

        private void UpdateErrorInfo()
        {

        }

        /// <summary>
        /// Asks the app to refresh media info, redraws the panel, and then starts the printer
        /// timer. OnRemoveMediaButton relies on this restart after it stops the timer.
        /// </summary>
        private void OnUpdateMediaButton(object sender, RoutedEventArgs e)
        {
            var app = (App)Current;
            app.UpdatePrintMediaInfo();
            UpdateMediaStatusPanel();
            app.PrinterTimerStart();
        }

        /// <summary>
        /// Clears MediaListStack and adds one grid per printer bin, holding the media name, width
        /// and, when available, the remaining length, plus a remove button when the printer
        /// supports removal.
        /// </summary>
        private void UpdateMediaStatusPanel()
        {

            var app = (App)Current;

            bool hasRemoveMedia = app.currentPrinterInfo.hasRemoveMediaFunction;

            MediaListStack.Children.Clear();

            int numBins = app.currentPrinterInfo.numPrinterBins;


            if (numBins > 0)
            {
                MediaTitle.Text = Properties.Resources.MediaString;
            }
            else
            {
                // we have no bins.  Change the title to show that fact
                MediaTitle.Text = Properties.Resources.NoMediaString;
                // Overwrites the online or offline status text. A later status event sets that
                // field again.
                PrinterStatusText.Text = Properties.Resources.NoMediaString;
            }

            string mediaStr = "";
            string units = Properties.Resources.InchesString;

            for (int i = 0; i < numBins; i++)
            {
                int dupI = i; // delegate capture problem

                // Create our Remove Media and media info Panel

                // grid in a dialog
                Grid g = new Grid();
                g.Margin = new Thickness(0, 20, 0, 20);

                // Stream info column
                ColumnDefinition c1 = new ColumnDefinition();
                c1.Width = new GridLength(0, GridUnitType.Auto);
                g.ColumnDefinitions.Add(c1);

                // The remove button sits in a second auto-width column to the right of the text
                // column.
                if (hasRemoveMedia)
                {
                    // Remove Media button column
                    ColumnDefinition c2 = new ColumnDefinition();
                    c2.Width = new GridLength(0, GridUnitType.Auto);
                    g.ColumnDefinitions.Add(c2);

                    // Add button
                    DialogButton rmb = new DialogButton
                    {
                        title =
                        {
                            Text = Properties.Resources.RemoveMediaString
                        },
                        Height = 40,
                        Width = 180,
                        Margin = new Thickness(50, 0, 10, 0)
                    };

                    rmb.SetValue(Grid.ColumnProperty, 1);
                    // The bin index is stored on the button so that OnRemoveMediaButton can tell
                    // which bin to remove.
                    rmb.dataInt = dupI;
                    rmb.hitButton.Click += OnRemoveMediaButton;
                    g.Children.Add(rmb);

                }

                // Add stream list
                StackPanel sp = new StackPanel();
                g.Children.Add(sp);

                // add our grid to the list
                MediaListStack.Children.Add(g);



                // create text info
                if (app.appSettings.usesMM)
                {
                    // Set on each pass, so a bin sees millimetres even after an earlier bin
                    // changed units to metres for its length line.
                    units = Properties.Resources.mmString;
                }

                // Bins whose media string cannot be read keep their empty grid and get no text
                // lines.
                if (app.GetCurrentPrintMediaStr(dupI, ref mediaStr))
                {
                    double fWidth = 0;
                    app.GetCurrentMediaWidthInches(dupI, ref fWidth);
                    if (app.appSettings.usesMM)
                        fWidth *= 25.4;

                    string FileWidthStr = Properties.Resources.WidthString + ": " + fWidth.ToString("0.0") + ' ' + units;

                    TextBlock t = new TextBlock
                    {
                        Text = mediaStr
                    };
                    SolidColorBrush br = (SolidColorBrush)FindResource("TextColour");
                    t.Foreground = br;
                    t.FontWeight = FontWeights.Normal;
                    t.FontSize = 24;
                    sp.Children.Add(t);

                    TextBlock t2 = new TextBlock
                    {
                        Text = FileWidthStr,
                        Foreground = br,
                        FontWeight = FontWeights.Light,
                        FontSize = 24
                    };
                    sp.Children.Add(t2);

                    // Show length if we can get it
                    double mediaLenInches = -1;
                    // Length is shown only when the query succeeds and returns a positive value.
                    if (TaltaDor.MfpPrinter_GetRemainingMediaLength(dupI, out mediaLenInches) && mediaLenInches > 0)
                    {
                        if (app.appSettings.usesMM)
                        {
                            // Inches become metres at 0.0254 per inch, so 100 in is shown as "2.5
                            // m"; units changes to "m" for this line only because the next bin
                            // resets it.
                            mediaLenInches *= 0.0254;
                            units = "m";
                        }

                        TextBlock t3 = new TextBlock
                        {
                            Text = Properties.Resources.MediaRemainingString + ": " + mediaLenInches.ToString("0.0") + ' ' + units,
                            Foreground = br,
                            FontWeight = FontWeights.Light,
                            FontSize = 24
                        };
                        sp.Children.Add(t3);
                    }
                }
            }

        }

        /// <summary>
        /// Removes the media in the bin tied to the clicked button, then refreshes the panel.
        /// </summary>
        private void OnRemoveMediaButton(object sender, RoutedEventArgs e)
        {

            var button = (Button)sender;
            var parent = button.Parent as DependencyObject;
            // The click comes from the inner Button, so the logical tree is walked up to the
            // DialogButton that holds the bin index.
            while ((parent is DialogButton) == false)
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }

            var testbed = parent as DialogButton;
            if (testbed != null)
            {
                try
                {
                    var app = (App)Current;
                    // The printer timer is stopped during removal and restarted by
                    // OnUpdateMediaButton. Any exception from these calls is caught and discarded.
                    app.PrinterTimerStop();
                    TaltaDor.MfpPrinter_RevovePrinterMedia(testbed.dataInt);
                    OnUpdateMediaButton(null, null);
                }
                catch { }

            }
        }

        /// <summary>
        /// Searches the error table in order and returns the first matching text, or an empty
        /// string when the code is not listed.
        /// </summary>
        string GetPrinterErrorString(int errNumber)
        {
            string errStr = "";
            for (int i = 0; i < PrinterErrorStrct.ErrArray.Count; i++)
            {
                if (errNumber == PrinterErrorStrct.ErrArray[i].Errorval)
                {
                    errStr = PrinterErrorStrct.ErrArray[i].ErrorStr;
                    break;
                }
            }
            return errStr;
        }

        /// <summary>
        /// Also called with null arguments from OnOnlineHelp to close the dialog after the help
        /// viewer opens.
        /// </summary>
        private void OnOk(object sender, RoutedEventArgs e)
        {
            Close();
        }


        /*****************************************************/
        /************ sizing of the dialog surface ***********/
        /*****************************************************/
        private void BaseDia_Loaded(object sender, RoutedEventArgs e)
        {
            // respect the borders and set the inner height / width
            mainGrid.Width = SystemParameters.PrimaryScreenWidth;
            mainGrid.Height = SystemParameters.PrimaryScreenHeight;

            // Gives the scroller a minimum height of 90% of the screen height less 150; on a
            // 1080-pixel screen that is (1080 − 150) × 0.9 = 837.
            InkScroller.MinHeight = (SystemParameters.PrimaryScreenHeight - 150) * 0.9;

        }

    }
}

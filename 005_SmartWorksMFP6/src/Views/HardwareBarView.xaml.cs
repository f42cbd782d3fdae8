/*
 * Drives the status bar that shows the printer and scanner state, and swaps the views shown in the
 * main area below it. The constructor subscribes to App events: printer status, monitor and
 * language changes rebuild PrinterStack, scanner status changes rebuild ScannerStack, and user
 * changes set the user title. The printer info button either offers a driver selection or halts
 * the App's timers and shows PrintInfoDialog, polling once a second with printerWaitTimer until
 * the App finishes its printer status call. Low ink and empty media details may email the
 * administrator, at most once per session each, spaced by stored timestamps and repeatEmailDays.
 * SetCurrentView chooses and slides in the home, scan, settings and help views.
 */
using QRCoder;
using SmartWorks_MFP6.Controls;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// User control to relay hardware status
    /// </summary>
    public partial class HardwareBarView : UserControl
    {
        #region Members
        /// <summary>
        /// The main view that holds three buttons to display FADGI, Archive, Map
        /// </summary>
        private HomeViewFlat homeView = new HomeViewFlat();

        /// <summary>
        /// The main view for all scanner controls
        /// </summary>
        private ScanView scanView = new ScanView();

        /// <summary>
        /// Created anew by SetCurrentView each time one of these views is requested, replacing the
        /// previous instance.
        /// </summary>
        private SettingsView settingsView;
        private HtmlHelpView helpView;
        private XPSHelpView xpsHelpView;

        /// <summary>
        /// Shown in the status labels; both start as a single space until SetPrinterName or
        /// SetScannerName is called.
        /// </summary>
        private string printerName = " ";
        private string scannerName = " ";

        /// <summary>
        /// Local App reference avoids having to cast all the time
        /// </summary>
        private App pApp = (App)Application.Current;

        /// <summary>
        /// Time to give front end time to recover from printer call
        /// </summary>
        private System.Windows.Threading.DispatcherTimer printerWaitTimer = 
            new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// One wait window is shared by both timer handlers and ShowPrinternerInfoDialog; null
        /// means none is shown, and each path that closes it sets it back to null so a later tick
        /// can create a new one.
        /// </summary>
        private SmartWorks_MFP6.Controls.WaitWindow waitWindow = null;
        private bool waitingForPrinterStatus = false;   // Make sure we don't get in a loop where we are waitng
                                                        // for a printer call and then asking for printer status

        private bool inkLevelEmailedCheckedThisSession = false;
        /// <summary>
        /// Like the ink flag above, once set this stops CheckAndSendMediaOut doing anything more
        /// for the life of this control, whether or not an email went out.
        /// </summary>
        private bool paperCheckedThisSession = false;
        /// <summary>
        /// Set through SetPrinterErrorHelpPage; while it is empty or whitespace,
        /// VIEW_PRINTER_ERROR_HELP leaves the current view unchanged.
        /// </summary>
        private string printerErrorHelpPage = "";       // Help page for the current printer error

        /// <summary>
        /// Fixed culture used to parse the stored "MM/dd/yyyy hh:mm" timestamps in the two email
        /// checks.
        /// </summary>
        private System.Globalization.CultureInfo enUS = new System.Globalization.CultureInfo("en-US");

        #endregion

        #region C'tor

        /// <summary>
        /// The handlers must be attached here because the bar is only rebuilt when the App raises
        /// these events; the scanner status is also read once at the end so the bar is not left
        /// blank.
        /// </summary>
        public HardwareBarView()
        {
            InitializeComponent();
            // Default start is log out of user
            this.contentControl1.Content = "LOG_OUT_SMALL";
            // Stays collapsed until OnChangeUser finds an active, non-default user.
            this.contentControl1.Visibility = Visibility.Collapsed;
            pApp.ChangeUserEvent += new OnChangeUserDelegate(OnChangeUser);
            pApp.ChangeLanguageEvent += OnChangeLang;
            pApp.OnChangePrinterStatus += OnPrinterStatusChanged;
            pApp.OnChangePrinterMonitorOn += OnMonitorActiveChanged;
            pApp.scannerStatusChangedEvent += SetScannerStatus; // Used internal to this window currently
            // the start may have set the scanner's status before this view existed
            SetScannerStatus(pApp.GetScannerStatus(), null);
            infoButton.Click += OnPrinterInfo;
        }


        #endregion

        #region Methods

        /// <summary>
        /// Has two paths. If the current printer has already been seen, the status wait and info
        /// dialog run through StartWaitForPrinterTimer. If not, and no search is under way and no
        /// printer has been found, the user may pick a driver. In every other case the click does
        /// nothing.
        /// </summary>
        public void OnPrinterInfo(object sender, RoutedEventArgs e)
        {
            // already attempted a status
            if (pApp.currentPrinterInfo.hasBeenSeen == true)
            {
                StartWaitForPrinterTimer();
                return;
            }
            // A printer that is being searched for or has just been found but not yet seen gets
            // neither the dialog nor the driver choice.
            if (pApp.printerStatus.currentPrinterStatus != PRINTERSTATUS.SEARCHING_FOR_PRINTER &&
                pApp.printerStatus.currentPrinterStatus != PRINTERSTATUS.PRINTER_FOUND)
            {
                //
                // Known printers - up to now
                //
                List<string> printerDriversList = new List<string>();
                // An empty driver list skips the dialog, so with no valid drivers the click has no
                // visible effect.
                GetPrinterList(printerDriversList);
                if (printerDriversList.Count > 0)
                {
                    SelectPrinterDialog dlg = new SelectPrinterDialog(true);
                    // Timers are stopped while the modal dialog is up; afterwards only the scanner
                    // timer is started again here.
                    pApp.TimersStop();
                    dlg.ShowDialog();
                    bool bSelectionFlag = dlg.GetDiaRes();
                    pApp.StartScannerTimer();

                    if (bSelectionFlag == true)
                    {
                        // Only a confirmed selection reaches the spooler; a cancelled dialog
                        // leaves the printer setting as it was.
                        pApp.SetPrinterSpooler(dlg.GetSelected(), true);
                    }
                }
            }
        }

        // token for StartWaitForPrinterStatus
        private void StartWaitForPrinterTimer()
        {
            // When HaltTimers returns true, the dialog is deferred to a once-a-second poll that
            // waits for IsGettingPrinterStatus to turn false. Otherwise the dialog opens at once.
            if (pApp.HaltTimers() == true)
            {
                TimeSpan t = new TimeSpan(0, 0, 1);

                printerWaitTimer.Interval = t;
                // The handler is removed again in OnCheckIsInPrinterOperation when the poll ends,
                // so each wait holds one subscription.
                printerWaitTimer.Tick += OnCheckIsInPrinterOperation;
                printerWaitTimer.Start();
            }
            else
            {
                ShowPrinternerInfoDialog();
            }
        }

        /// <summary>
        /// Runs on each one-second tick. While the App is still fetching printer status, it shows a
        /// single wait window (the null check stops duplicates). Once the fetch is done it closes
        /// the window, stops and unhooks the timer, then decides from the final status whether to
        /// show the info dialog.
        /// </summary>
        private void OnCheckIsInPrinterOperation(object sender, EventArgs e)
        {
            if (pApp.IsGettingPrinterStatus() == true)
            {
                if (waitWindow == null)
                {
                    waitWindow = new WaitWindow();
                    waitWindow.Show();
                }
            }
            else
            {
                if (waitWindow != null)
                {
                    waitWindow.Close();
                }
                waitWindow = null;
                printerWaitTimer.Stop();
                printerWaitTimer.Tick -= OnCheckIsInPrinterOperation;

                // Only on-line, needs-attention and critical-fault states open the dialog, which
                // restarts the timers itself when it closes. Any other state, for example
                // PRINTER_OFF_LINE, goes straight to TimersStart, so the timers resume on both
                // branches.
                switch (pApp.printerStatus.currentPrinterStatus)
                {
                    case (PRINTERSTATUS.PRINTER_ON_LINE):
                    case PRINTERSTATUS.PRINTER_NEEDS_ATTENTION:
                    case PRINTERSTATUS.PRINTER_CRITICAL_FAULT:
                        ShowPrinternerInfoDialog();
                        break;
                    default:
                        pApp.TimersStart(); // have to restart timers, if we are here
                        break;
                }
            }
        }

        /// <summary>
        /// Hooks the wait-window tick, starts the timer, then calls the App's blocking status
        /// fetch. The waitingForPrinterStatus flag marks just that call. Afterwards it closes any
        /// wait window the ticks opened, refreshes media information and shows PrintInfoDialog
        /// modally. Timers are restarted only after the dialog closes.
        /// </summary>
        private void ShowPrinternerInfoDialog()
        {
            // Get the printer status as we are going into the printer info dialog
            // and wait for it to come back before continuing
            printerWaitTimer.Tick += ShowWaitForPrinterStatus;
            TimeSpan t = new TimeSpan(0, 0, 1);
            printerWaitTimer.Interval = t;
            // A DispatcherTimer tick runs on the UI thread, so the wait window can only appear if
            // the Dispatcher gets to run during GetPrinterOnlineStatusAndWait.
            printerWaitTimer.Start();
            waitingForPrinterStatus = true;
            pApp.GetPrinterOnlineStatusAndWait();
            // Cleared straight after the call returns, so any tick that fires later will not open
            // a new wait window.
            waitingForPrinterStatus = false;
            if (waitWindow != null)
            {
                waitWindow.Close();
                waitWindow = null;
            }
            // Called after the status fetch and before the dialog is created, so the App's media
            // information is refreshed first.
            pApp.UpdatePrintMediaInfo();

            PrintInfoDialog dlg = new PrintInfoDialog();
            dlg.ShowDialog();
            // Pairs with HaltTimers or TimersStop from the calling path, so the App's timers are
            // stopped only while the dialog is open.
            pApp.TimersStart(); // have to restart timers, if we are here
        }
        /// <summary>
        /// Tick handler that opens the wait window only while the blocking status call is in
        /// progress; otherwise the tick does nothing.
        /// </summary>
        private void ShowWaitForPrinterStatus(object sender, EventArgs e)
        {
            // If we need to wait put up a waiting message box
            if (waitingForPrinterStatus == true)
            {
                if (waitWindow == null)
                {
                    waitWindow = new WaitWindow();
                    waitWindow.Show();
                }
            }
        }

        /// <summary>
        /// Fills the caller's list in place, clearing it first so repeated calls do not add
        /// duplicate names.
        /// </summary>
        public void GetPrinterList(List<string> printerList)
        {
            printerList.Clear();

            // The driver count and the names are read through TaltaDor by index, so the count must
            // be taken first and indices run 0 to count-1.
            int iNumber = TaltaDor.MfpPrinter_GetNoOfValidWindowsDrivers(pApp.IsTX1300Version());

            // A single buffer is reused for every index; ToString takes the current text before
            // the next call overwrites it. Its capacity matches the 300 passed as the maximum
            // length.
            StringBuilder pText = new StringBuilder(300);

            int iMaxName = 300;

            // A count of zero or less skips the loop, so the list comes back empty.
            for (int i = 0; i < iNumber; i++)
            {
                TaltaDor.MfpPrinter_WindowsDriversName(i, pText, iMaxName);
                printerList.Add(pText.ToString());
            }
        }

        /// <summary>
        /// Makes the clicked entry the only selected one in its menu. It climbs the logical tree
        /// from the button to the nearest StackPanel and clears every MenuSelection child there. It
        /// then climbs again to the nearest MenuSelection ancestor and marks it. Clearing runs
        /// first, so the clicked entry ends up selected even when it is one of the children just
        /// cleared.
        /// </summary>
        private void OnStackItemSelected(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            DependencyObject dep = btn.Parent;
            while (dep as StackPanel == null)
                dep = LogicalTreeHelper.GetParent(dep);

            StackPanel stack = dep as StackPanel;
            if (stack != null)
            {
                for (int i = 0; i < stack.Children.Count; i++)
                {
                    MenuSelection menu = stack.Children[i] as MenuSelection;
                    if (menu != null)
                    {
                        menu.selected = false;
                    }
                }
            }

            DependencyObject depb = btn.Parent;
            while (depb as MenuSelection == null)
                depb = LogicalTreeHelper.GetParent(depb);

            MenuSelection selection = depb as MenuSelection;
            selection.selected = true;
        }

        /// <summary>
        /// Both rebuilds take their text from Properties.Resources, so running them again redraws
        /// the user title and printer bar in the new language.
        /// </summary>
        private void OnChangeLang()
        {
            OnChangeUser();
            OnMonitorActiveChanged();
        }

        /// <summary>
        /// Redraws the printer bar from the App's current status and detail with error code 0.
        /// Whether the bar shows an Update button depends on printerStatusMonitoring, so a change
        /// in monitoring needs this redraw.
        /// </summary>
        private void OnMonitorActiveChanged()
        {
            // Reset the Printer Monitor status
            OnPrinterStatusChanged(pApp.printerStatus.currentPrinterStatus,
                pApp.printerStatus.currentDetail,
                0);
        }

        /// <summary>
        /// Handler for the change user event
        /// Update the header with the new user name
        /// </summary>
        public void OnChangeUser()
        {
            User user = pApp.GetCurrentUser();
            // The title is shown only when users are active and the current user is not the one
            // named "Default"; otherwise it is cleared and the content control collapsed.
            bool bShown = false;

            // If we are not in normal mode don't show the user name
            if (pApp.appSettings.UsersActive == true &&
                 user.name != "Default")
            {
                bShown = true;
            }
            if (bShown == true)
            {
                string level = "";
                // A level not listed here leaves the prefix empty, so the title then reads ": "
                // followed by the name.
                switch (user.userLevel)
                {
                    case (UserLevel.Administrator):
                        {
                            level = Properties.Resources.AdministratorString;
                            break;
                        }
                    case (UserLevel.PowerUser):
                        {
                            level = Properties.Resources.PowerUserString;
                            break;
                        }
                    case (UserLevel.User):
                        {
                            level = Properties.Resources.UserString;
                            break;
                        }
                }
                // For example, a power user named scan1 gives PowerUserString followed by ":
                // scan1".
                UserNameTitle.Text = level + ": " + user.name;
                this.contentControl1.Visibility = Visibility.Visible;
            }
            else
            {
                UserNameTitle.Text = "";
                this.contentControl1.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Set the name of the currently selected scanner
        /// </summary>
        /// <param name="sName">scanner name</param>
        internal void SetScannerName(string sName)
        {
            // Stored only; the scanner label shows the new name the next time SetScannerStatus
            // runs.
            scannerName = sName;
        }

        /// <summary>
        /// Set up address of current printer error help page, if there is one
        /// </summary>
        /// <param name="address"></param>
        public void SetPrinterErrorHelpPage(string address)
        {
            // Read by the VIEW_PRINTER_ERROR_HELP case of SetCurrentView.
            printerErrorHelpPage = address;
        }

        /// <summary>
        /// Update the hardware bar with the current printer name
        /// </summary>
        /// <param name="pname"></param>
        public void SetPrinterName(string pname)
        {
            // The printer label is not redrawn here; the name appears the next time
            // OnPrinterStatusChanged builds the bar. Only the home view's printer graphic is
            // refreshed at once.
            printerName = pname;

            if (homeView != null)
            {
                homeView.UpdatePrinterGraphic();
            }
        }

        /// <summary>
        /// Delegate call to set the bar graph images and status message 
        /// </summary>
        /// <param name="status">Printer status eg 'Offline'</param>
        /// <param name="detail">Printer details eg 'Error'</param>
        /// <param name="printerErrorCode">Printer error code</param>
        private void OnPrinterStatusChanged(PRINTERSTATUS status, PRINTERSTATUS_DETAIL detail, int printerErrorCode)
        {
            // Reads Application.Current again and hides the field of the same name; both refer to
            // the running App.
            App pApp = (App)Application.Current;
            try
            {
                // Just opening a settings file or a CAL file can cause the printer status to show a warning when those settings
                // would/could be changed during the copy
                if (pApp.GetAppStatus() == APP_STATUS.APP_STATUS_BUSY && pApp.currentPrinterInfo.isUSB == true && status == PRINTERSTATUS.PRINTER_OFF_LINE)
                    return;

                // The (1) image on the top
                ContentControl cc = new ContentControl();
                // Content is a template key that UIGraphicTemplateSelector turns into a graphic.
                // The status graphic starts as offline and the cases below change it; the info
                // circle is always added.
                cc.ContentTemplateSelector = new UIGraphicTemplateSelector();
                cc.Content = "PRINTER_STATUS_OFFLINE";
                // The (i) image on the bottom
                ContentControl cci = new ContentControl();
                cci.ContentTemplateSelector = new UIGraphicTemplateSelector();
                cci.Content = "PRINTER_INFO_CIRCLE";

                Label label = new Label();
                label.FontSize = 30;
                label.Content = "";
                // Build informational text to go after OnLine, Offline
                // Text hopefully in sync with PrintInfoDialog text

                HardwareButton hb = null;
                string detailString = "";
                // Turns the detail into bracketed text that is put into the label. The low-ink and
                // no-media cases also run the admin email checks. These checks happen before the
                // status is looked at, so they can run whatever the status is, and each does real
                // work at most once per session. Details not listed leave the text empty.
                switch (detail)
                {
                    case PRINTERSTATUS_DETAIL.PRINTER_STATUS_DETAIL_NONE:
                        {
                            detailString = "";
                            break;
                        }
                    case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_DEVICE_BUSY:
                        {
                            detailString = " [" + Properties.Resources.BusyString + "] ";
                            break;
                        }
                    case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_DOOR_OPEN:
                        {
                            detailString = " [" + Properties.Resources.DoorOpenString + "] ";
                            break;
                        }
                    case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_MARK_SUPPLY_ATTENTION:
                        {
                            detailString = " [" + Properties.Resources.LowInkString + "] ";
                            CheckAndSendAdminInkLevelEmail(status, detail, printerErrorCode);
                            break;
                        }
                    case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_MEDIA_EMPTY:
                        {
                            detailString = " [" + Properties.Resources.NoMediaString + "] ";
                            CheckAndSendMediaOut(status, detail, printerErrorCode);
                            break;
                        }
                    case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_MEDIA_JAM:
                        {
                            // Gives the bracketed media-jam text, for example " [" +
                            // MediaJamString + "] ".
                            detailString = detailString = " [" + Properties.Resources.MediaJamString + "] ";
                            break;
                        }
                    case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_ATTENTION_REQUIRED:
                        {
                            detailString = " ! ";
                            break;
                        }
                    case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_DRIVER_MISMATCH:
                        {
                            detailString = "";
                            break;
                        }
                }

                // FindResource throws if the key is missing; the catch at the end then swallows
                // that and leaves the bar as it was, since nothing has been cleared yet.
                SolidColorBrush scb = (SolidColorBrush)this.FindResource("StatusBarWarningColour"); ;

                // The Update button exists only when status monitoring is off. Even then it is
                // added only for the offline, initialising, found, on-line, needs-attention and
                // critical-fault states.
                if (pApp.appSettings.printerStatusMonitoring == false)
                {
                    hb = new HardwareButton();
                    hb.title.Text = Properties.Resources.UpdateString;
                    hb.hitButton.Click += OnUpdateStatus;
                }

                // Both stacks are emptied before rebuilding, so the bar holds only the latest
                // status, in the order status graphic, info circle, label.
                this.PrinterStack.Children.Clear();
                this.UpdateButtonStack.Children.Clear();
                this.PrinterStack.Children.Add(cc);
                this.PrinterStack.Children.Add(cci);

                switch (status)
                {
                    case PRINTERSTATUS.NO_PRINTER_SET:
                        {
                            label.Content = Properties.Resources.NoPrinterString;
                            label.Foreground = scb;
                            this.PrinterStack.Children.Add(label);
                            break;
                        }
                    case PRINTERSTATUS.PRINTER_NOT_FOUND:
                        {
                            label.Content = Properties.Resources.PrinterNotFound;
                            label.Foreground = scb;
                            this.PrinterStack.Children.Add(label);
                            break;
                        }
                    case PRINTERSTATUS.SEARCHING_FOR_PRINTER:
                        {
                            label.Content = Properties.Resources.SearchingForPrinterString;
                            label.Foreground = scb;
                            this.PrinterStack.Children.Add(label);
                            break;
                        }
                    case PRINTERSTATUS.PRINTER_OFF_LINE:
                        {
                            // Offline text is the printer name, a colon and OffLineString, in the
                            // warning colour.
                            label.Content = printerName + ": " + Properties.Resources.OffLineString;
                            label.Foreground = scb;
                            this.PrinterStack.Children.Add(label);
                            if (hb != null)
                            {
                                this.UpdateButtonStack.Children.Add(hb);
                            }
                            break;
                        }
                    case PRINTERSTATUS.PRINTER_INITIALISING:
                        {
                            // Initialising uses the ready graphic, but the label is drawn in the
                            // warning colour.
                            cc.Content = "PRINTER_STATUS_READY";
                            label.Content = printerName + ": " + Properties.Resources.PrinterInialising;
                            label.Foreground = scb;
                            this.PrinterStack.Children.Add(label);
                            if (hb != null)
                            {
                                this.UpdateButtonStack.Children.Add(hb);
                            }
                            break;
                        }
                    case PRINTERSTATUS.PRINTER_FOUND:
                        {
                            // Unlike the other printer cases there is no colon, so a printer P1
                            // with its door open reads "P1 [DoorOpen] ", using the resource text.
                            label.Content = printerName + detailString;
                            SolidColorBrush stb = (SolidColorBrush)this.FindResource("TextColour");

                            label.Foreground = stb;
                            this.PrinterStack.Children.Add(label);
                            if (hb != null)
                            {
                                this.UpdateButtonStack.Children.Add(hb);
                            }
                            break;
                        }
                    case PRINTERSTATUS.PRINTER_ON_LINE:
                        {
                            cc.Content = "PRINTER_STATUS_READY";
                            // Content starts as "", so += joins as a string; P1 when busy gives
                            // "P1:  [Busy] " followed by OnlineString.
                            label.Content += printerName + ": " +
                                detailString + Properties.Resources.OnlineString;
                            SolidColorBrush stb = (SolidColorBrush)this.FindResource("TextColour");

                            label.Foreground = stb;
                            this.PrinterStack.Children.Add(label);
                            if (hb != null)
                            {
                                this.UpdateButtonStack.Children.Add(hb);
                            }
                            break;
                        }
                    case PRINTERSTATUS.PRINTER_NEEDS_ATTENTION:
                        {
                            // 3 Warning possibilities
                            switch (detail)
                            {
                                case PRINTERSTATUS_DETAIL.PRINTER_STATUS_DETAIL_NONE:
                                case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_DEVICE_BUSY:
                                case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_DOOR_OPEN:
                                    {
                                        cc.Content = "PRINTER_STATUS_WARNING";
                                        break;
                                    }
                                case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_MEDIA_EMPTY:
                                case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_MEDIA_JAM:
                                    {
                                        cc.Content = "PRINTER_STATUS_ERROR";
                                        break;
                                    }
                                case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_MARK_SUPPLY_ATTENTION:
                                    {
                                        cc.Content = "PRINTER_STATUS_WARNING";
                                        break;
                                    }
                                case PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_ATTENTION_REQUIRED:
                                    {
                                        cc.Content = "PRINTER_STATUS_WARNING";
                                        break;
                                    }
                            }
                            label.Content = printerName + ": " + detailString + Properties.Resources.PrinterNeedsAttensionSting;
                            label.Foreground = scb;
                            this.PrinterStack.Children.Add(label);
                            if (hb != null)
                            {
                                this.UpdateButtonStack.Children.Add(hb);
                            }
                            break;
                        }
                    case PRINTERSTATUS.PRINTER_CRITICAL_FAULT:
                        {
                            // A critical fault always uses the error graphic and the warning
                            // colour, whatever the detail.
                            cc.Content = "PRINTER_STATUS_ERROR";
                            label.Content = printerName + ": " + detailString + Properties.Resources.CriticalFaultString;
                            label.Foreground = scb;
                            this.PrinterStack.Children.Add(label);
                            if (hb != null)
                            {
                                this.UpdateButtonStack.Children.Add(hb);
                            }
                            break;
                        }
                    case PRINTERSTATUS.SPOOLER_ONLY:
                        {
                            label.Content = printerName;
                            // Spooler-only mode shows just the name in fixed black rather than the
                            // theme's text colour, and never offers the Update button.
                            label.Foreground = new SolidColorBrush(Colors.Black);
                            this.PrinterStack.Children.Add(label);
                            break;
                        }
                }
            }
            catch
            {
                // For some reason there was an exception saying that PrinterStack was null
            }
        }


        /// <summary>
        /// Create a data structure containing the constant information for each ink
        /// Uses AquireIvecLastInkInfo rather the AquireInkInfo as we want to get both
        /// the live data and the last saved data
        /// </summary>
        /// <returns></returns>
        private List<InkLevel> BuildInkLevelList()
        {
            // One length is used both as each buffer's capacity and as the maximum passed to the
            // reader.
            int iLength = 50;
            bool bExists;
            bool bfarbIsCustom;

            StringBuilder pfusingAgentName = new StringBuilder(iLength);
            StringBuilder pfarbName = new StringBuilder(iLength);
            StringBuilder pfautoName = new StringBuilder(iLength);
            StringBuilder pforigName = new StringBuilder(iLength);
            StringBuilder pflevel = new StringBuilder(iLength);
            StringBuilder pfformatter = new StringBuilder(iLength);

            List<InkLevel> inkLevels = new List<InkLevel>();

            // The count comes from this call, and entries are then read by index from 0 up to
            // count minus one; zero or a negative count returns an empty list.
            int iInkCount = TaltaDor.MfpPrinter_AquireIvecLastInkInfo();
            if (iInkCount > 0)
            {
                for (int i = 0; i < iInkCount; i++)
                {
                    // An entry is kept only when the read succeeds and reports that the ink
                    // exists. Of everything read back, only the name in pfusingAgentName and the
                    // level text are stored.
                    if (TaltaDor.GetIvecInkInfo(i, out bExists, pfusingAgentName, iLength, out bfarbIsCustom,
                                            pfarbName, iLength, out bool pfautoMatched, pfautoName, iLength, out bool pforigMatched,
                                            pforigName, iLength, out bool pflevelMatched, pflevel, iLength, out bool pfformatterMatched,
                                            pfformatter, iLength) == true)
                    {
                        if (bExists == true)
                        {
                            var info = new InkLevel
                            {
                                cartridgeName = pfusingAgentName.ToString(),
                                level = pflevel.ToString()
                            };
                            inkLevels.Add(info);
                        }
                    }
                }
            }
            return inkLevels;
        }

        /// <summary>
        /// Check for no media and, if so, send a message to the Administrator, if the most relevant time has been reached
        /// </summary>
        /// <param name="printerStatus"></param>
        /// <param name="printerStatusDetail"></param>
        /// <param name="errorCode"></param>
        private void CheckAndSendMediaOut(PRINTERSTATUS printerStatus, PRINTERSTATUS_DETAIL printerStatusDetail, int errorCode)
        {
            // Runs its checks at most once per session, when the feature is on. The short-circuit
            // means CheckInfoEmailSettings runs only when the first two tests pass. An email goes
            // out either when no timestamp is stored, or when the stored one parses and is more
            // than repeatEmailDays old. A stored stamp that fails to parse sends nothing.
            bool featureOn = pApp.appSettings.InfoPrinterWarningMediaOn;
            bool emailSent = false;

            // Has feature been set and has it been checked already this session
            // CheckInfoEmail might give an error dialog saying why this check cannot be done
            if (featureOn  && paperCheckedThisSession == false && pApp.CheckInfoEmailSettings(false) == true)
            {
                // No media
                paperCheckedThisSession = true;

                // The timestamp read and written below is the lastPaperLowDateTime of the object
                // GetCurrentPrinterInfo returns.
                PrinterInfo currentPrinterInfo = pApp.GetCurrentPrinterInfo();
                if (string.IsNullOrEmpty(currentPrinterInfo.lastPaperLowDateTime) == false)
                {
                    DateTime dtNow = DateTime.Now;
                    DateTime lastDate;
                    // We have checked out this error before - and we may have emailed the Administrator
                    // See if we need to email them again
                    if (DateTime.TryParseExact(currentPrinterInfo.lastPaperLowDateTime, "MM/dd/yyyy hh:mm",
                        enUS, System.Globalization.DateTimeStyles.None, out lastDate) == true &&
                        lastDate.AddDays(pApp.appSettings.repeatEmailDays) < dtNow)
                    {
                        // Decided to send an email to the administrator
                        emailSent = true;
                        currentPrinterInfo.lastPaperLowDateTime = dtNow.ToString("MM/dd/yyyy hh:mm");
                    }
                }
                else
                {
                    // Never emailed the Administrator
                    emailSent = true;
                    currentPrinterInfo.lastPaperLowDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm");
                }
            }
            // The send comes after the decision, so at most one email goes out per call.
            if (true == emailSent)
            {
                // Should we email the Administrator?
                pApp.SendAdminPrinterStatusEmail(printerStatus, printerStatusDetail, errorCode);
            }
        }

        /// <summary>
        /// Check for a Low Ink situation and, if so,
        /// even if the warning has been checked this session, check the time 
        /// between occurrences of the warning
        /// and email the Administrator, if the time limit has been reached 
        /// </summary>
        /// <param name="printerStatus"></param>
        /// <param name="printerStatusDetail"></param>
        /// <param name="errorCode"></param>
        private void CheckAndSendAdminInkLevelEmail(PRINTERSTATUS printerStatus, 
            PRINTERSTATUS_DETAIL printerStatusDetail, int errorCode)
        {
            // Like the media check, this runs at most once per session. With no stored cartridge
            // levels it records the current levels and a timestamp and emails at once, even if no
            // ink is low. Otherwise each cartridge at 15 or below is compared with its stored
            // level by name. Any such cartridge can set the single email flag, subject to the
            // repeatEmailDays spacing.
            bool featureOn = pApp.appSettings.InfoPrinterWarningLowInkOn;
            bool emailSent = false;

            // Has feature been set and has it been checked already this session
            if ( featureOn && inkLevelEmailedCheckedThisSession == false && pApp.CheckInfoEmailSettings(false) == true)
            {
                // Ink level
                inkLevelEmailedCheckedThisSession = true;
                // Get objects holding the general printer info and the ink levels
                PrinterInfo currentPrinterInfo = pApp.GetCurrentPrinterInfo();

                bool bExists = false;
                // A null or empty stored list counts as the first look at this printer and takes
                // the else branch below.
                if (currentPrinterInfo.cartridgeInfo != null && currentPrinterInfo.cartridgeInfo.Count > 0)
                {
                    bExists = true;
                }
                // Is this the first time we have looked at errors for this printer?
                if (true == bExists)
                {
                    // No, work out the current ink levels
                    List<InkLevel> latestInkLevels = BuildInkLevelList();
                    // We are using 15% low ink level as the critical level
                    int LOW_INK_LEVEL = 15;

                    // See if1 of the ink levels is low or no ink
                    if (latestInkLevels != null)
                    {
                        // Only cartridges at or below the limit are examined; one above 15 never
                        // causes an email.
                        foreach (InkLevel li in latestInkLevels)
                        {
                            // Is either the live or last saved ink level below 15%
                            int level = 0;
                            // TryParse leaves 0 when the text does not parse, so an unreadable
                            // level counts as low.
                            int.TryParse(li.level, out level);

                            if (level <= LOW_INK_LEVEL)
                            {
                                // This one is, lets see if we previously checked out ink levels and saved any of them
                                InkLevel? lastCheckedInkLevel = null;
                                // Finds the stored entry with the same cartridge name; the first
                                // match wins, and none leaves the value null.
                                for (int i = 0; i < currentPrinterInfo.cartridgeInfo.Count; i++)
                                {
                                    if (currentPrinterInfo.cartridgeInfo[i].cartridgeName == li.cartridgeName)
                                    {
                                        lastCheckedInkLevel = currentPrinterInfo.cartridgeInfo[i];
                                        break;
                                    }
                                }
                                if (true == lastCheckedInkLevel.HasValue)
                                {
                                    // Does it also need attention
                                    int ilevel = 0;
                                    if (true == lastCheckedInkLevel.HasValue)
                                    {
                                        // Parses the stored level the same way, so unreadable
                                        // stored text also becomes 0.
                                        int.TryParse(lastCheckedInkLevel.Value.level, out ilevel);
                                    }
                                    // A stored level above 15, or 0, means the last record did not
                                    // already show this cartridge as low, so the timestamp rule
                                    // decides. For example, stored 40 and now 12 goes on to the
                                    // timestamp check, while stored 10 and now 8 sends nothing.
                                    if (ilevel > LOW_INK_LEVEL || ilevel == 0)
                                    {
                                        // We haven't sent or maybe sent but refilled ink
                                        if (string.IsNullOrEmpty(currentPrinterInfo.lastInkErrorDateTime) == false)
                                        {
                                            // We have emailed the Administrator previously
                                            // See if we need to email them again
                                            DateTime dtNow = DateTime.Now;
                                            DateTime lastDate;
                                            // A stored stamp that fails to parse sends nothing and
                                            // leaves the stamp and levels unchanged.
                                            if (DateTime.TryParseExact(currentPrinterInfo.lastInkErrorDateTime, "MM/dd/yyyy hh:mm",
                                                    enUS, System.Globalization.DateTimeStyles.None, out lastDate) == true)
                                            {
                                                // For example, with repeatEmailDays at 7, a stamp 8
                                                // days old sends and replaces the stamp and stored
                                                // levels, while one 2 days old does nothing for this
                                                // cartridge.
                                                if (lastDate.AddDays(pApp.appSettings.repeatEmailDays) < dtNow)
                                                {
                                                    // Decided to send an email to the administrator
                                                    emailSent = true;
                                                    currentPrinterInfo.lastInkErrorDateTime = dtNow.ToString("MM/dd/yyyy hh:mm");
                                                    // Store the last level exceptions
                                                    currentPrinterInfo.cartridgeInfo = latestInkLevels;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Never emailed the Administrator
                                            emailSent = true;
                                            // With no stamp stored, the first low cartridge sets
                                            // the stamp to now, so any later cartridge in this
                                            // loop sees a fresh stamp and does not pass the age
                                            // test.
                                            DateTime dtNow = DateTime.Now;
                                            currentPrinterInfo.lastInkErrorDateTime = dtNow.ToString("MM/dd/yyyy hh:mm");
                                            // Store the last level exceptions
                                            currentPrinterInfo.cartridgeInfo = latestInkLevels;
                                        }
                                    }
                                    else
                                    {
                                        // We've refilled the ink, so the next time it goes low we will have to email them ASAP
                                    }
                                }
                                else // Same as above
                                {
                                    // We haven't sent, maybe sent but refilled ink
                                    if (string.IsNullOrEmpty(currentPrinterInfo.lastInkErrorDateTime) == false)
                                    {
                                        // We have emailed the Administrator previously
                                        // See if we need to email them again
                                        DateTime dtNow = DateTime.Now;
                                        // Same rule as for a cartridge with a stored level: a
                                        // parseable stamp older than repeatEmailDays sends an
                                        // email and records the latest levels.
                                        DateTime lastDate;
                                        if (DateTime.TryParseExact(currentPrinterInfo.lastInkErrorDateTime, "MM/dd/yyyy hh:mm",
                                                    enUS,
                                                    System.Globalization.DateTimeStyles.None, out lastDate) == true)
                                        {
                                            if (lastDate.AddDays(pApp.appSettings.repeatEmailDays) < dtNow)
                                            {
                                                // Decided to send an email to the administrator
                                                emailSent = true;
                                                currentPrinterInfo.lastInkErrorDateTime = dtNow.ToString("MM/dd/yyyy hh:mm");
                                                // Store the last level exceptions
                                                currentPrinterInfo.cartridgeInfo = latestInkLevels;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Never emailed the Administrator
                                        emailSent = true;
                                        // A cartridge missing from the stored list is treated like
                                        // one that was not low before.
                                        DateTime dtNow = DateTime.Now;
                                        currentPrinterInfo.lastInkErrorDateTime = dtNow.ToString("MM/dd/yyyy hh:mm");
                                        // Store the last level exceptions
                                        currentPrinterInfo.cartridgeInfo = latestInkLevels;
                                    }
                                }
                            }
                        }  // end foreach
                    }   // end not null
                }
                else
                {
                    // Yes
                    List<InkLevel> latestInkLevels = BuildInkLevelList();
                    // Store the last level exceptions
                    currentPrinterInfo.lastInkErrorDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm");
                    // Store the last level exceptions
                    currentPrinterInfo.cartridgeInfo = latestInkLevels;
                    // On the first check the email goes out even when every level is above 15.
                    emailSent = true;
                }
            }

            // A single bool gathers the decision, so several low cartridges still lead to one
            // email per call.
            if (true == emailSent)
            {
                // Email Administrator
                pApp.SendAdminPrinterStatusEmail(printerStatus, printerStatusDetail, errorCode);
            }
        }
        /// <summary>
        /// Should really do a retry per Engineering recommendation
        /// </summary>
        /// <param name="e"></param>
        /// <param name="sender"></param>
        private void OnUpdateStatus(object sender, RoutedEventArgs e)
        {
            // Swaps the whole printer bar, graphics included, for a please-wait label, then asks
            // the App to check the printer. The return value is not used; the bar is rebuilt only
            // when the App raises its printer status event again.
            this.PrinterStack.Children.Clear();

            Label label = new Label();
            label.FontSize = 30;
            label.Content = Properties.Resources.PleaseWaitString;
            this.PrinterStack.Children.Add(label);
            pApp.IsPrinterOnline();
        }

        /// <summary>
        /// Method called from ScanView to update the status of the scanner 
        /// on the hardware bar
        /// </summary>
        /// <param name="sStatus">The status of the scanner</param>
        internal void SetScannerStatus(SCANNERSTATUS sStatus, string autoWidth)
        {

            // The text set here is replaced in each case. A status not handled below adds nothing,
            // so the scanner area is left empty.
            Label label = new Label();
            label.FontSize = 30;
            label.Content = Properties.Resources.ScannerOffLineString;

            // Cleared first so only the newest scanner state is shown.
            this.ScannerStack.Children.Clear();

            SolidColorBrush stb = (SolidColorBrush)this.FindResource("TextColour");

            SolidColorBrush scb = (SolidColorBrush)this.FindResource("StatusBarWarningColour"); ;

            switch (sStatus)
            {
                case SCANNERSTATUS.SCANNER_OFF_LINE:
                    {
                        label.Content = Properties.Resources.ScannerOffLineString;
                        label.Foreground = scb;
                        this.ScannerStack.Children.Add(label);
                        break;
                    }
                case SCANNERSTATUS.SCANNER_ON_LINE_HAS_MEDIA:
                    {
                        // For example, scanner S with autoWidth "36" shows "S: (" +
                        // MediaWidthString + " 36)".
                        label.Content = scannerName + ": (" + Properties.Resources.MediaWidthString + " " + autoWidth + ")";
                        label.Foreground = stb;
                        this.ScannerStack.Children.Add(label);
                        break;
                    }
                case SCANNERSTATUS.SCANNER_ON_LINE_NO_MEDIA:
                    {
                        label.Content = scannerName + ": (" + Properties.Resources.NoMediaString + ")";
                        label.Foreground = stb;
                        this.ScannerStack.Children.Add(label);
                        break;
                    }
                case SCANNERSTATUS.SCANNER_SCANNING:
                    {
                        label.Content = scannerName + ": (" + Properties.Resources.ScanningString + ")";
                        label.Foreground = stb;
                        this.ScannerStack.Children.Add(label);
                        break;
                    }
                case SCANNERSTATUS.SCANNER_AWAITING_MEDIA:
                    {
                        label.Content = scannerName + ": (" + Properties.Resources.WaitingForMediaString + ")";
                        label.Foreground = stb;
                        this.ScannerStack.Children.Add(label);
                        break;
                    }
                case SCANNERSTATUS.SCANNER_IN_CALS:
                    {
                        // During calibration only the scanner name is shown, with no bracketed
                        // state.
                        label.Content = scannerName;
                        label.Foreground = stb;
                        this.ScannerStack.Children.Add(label);
                        break;
                    }
            }
        }

        /// <summary>
        /// Method called from MainWindow to set the current view. Called with 
        /// </summary>
        /// <param name="view">The view to change to</param>
        /// <param name="returning">
        /// True if going back to previous view - reset presenters. Sometimes this is unnecessary
        /// as in going back to the home view - but no harm done
        /// </param>
        public void SetCurrentView(MyViews view, bool returning = false)
        {
            // Each case prepares its view and slides it into UsableArea. When returning is true,
            // ResetPresenters runs first. Scan modes reuse the one scanView and reconfigure it,
            // while settings and help views are created anew. VIEW_PREVIEW and values not listed
            // leave the display unchanged.
            switch (view)
            {
                case MyViews.VIEW_HOME_FORCED:
                    {
                        // The operator information entry is refreshed each time home is shown, so
                        // it follows the App's current state.
                        this.homeView.homepageMenu.SetOperatorInformationVisible(pApp.KeyOperatorInfoAvailable());

                        if (returning == true)
                        {
                            UsableArea.ResetPresenters();
                            UsableArea.SlideRight(homeView);
                        }
                        else
                        {
                            UsableArea.SlideLeft(homeView);
                        }

                        if (App.restartRequired == true)
                        {
                            // The restart prompt appears after the view has started to slide.
                            ShowProgramRestartDialog();
                        }
                        break;
                    }
                case MyViews.VIEW_HOME:
                    {
                        this.homeView.homepageMenu.SetOperatorInformationVisible(pApp.KeyOperatorInfoAvailable());

                        // Cover possibility of a restart having been requested
                        if (pApp.appSettings.UsersActive == true && pApp.currentUser.userLevel == UserLevel.Administrator)
                        {
                            settingsView = new SettingsView(false);
                            if (returning == true)
                            {
                                UsableArea.ResetPresenters();
                            }
                            UsableArea.SlideLeft(settingsView);
                        }
                        else
                        {
                            if (returning == true)
                            {
                                UsableArea.ResetPresenters();
                                UsableArea.SlideRight(homeView);
                            }
                            else
                            {
                                UsableArea.SlideLeft(homeView);
                            }
                        }

                        if (App.restartRequired == true)
                        {
                            ShowProgramRestartDialog();
                        }
                        break;
                    }
                case MyViews.VIEW_SCAN_TO_FADGI:
                    {
                        // The scan cases differ only in which Build method sets up the shared
                        // scanView before it is shown.
                        scanView.BuildScanToFADGI();
                        if (returning == true)
                        {
                            UsableArea.ResetPresenters();
                        }
                        UsableArea.SlideLeft(scanView);
                        break;
                    }
                case MyViews.VIEW_SCAN_TO_FILE:
                    {
                        scanView.BuildScanToFile();
                        if (returning == true)
                        {
                            UsableArea.ResetPresenters();
                        }
                        UsableArea.SlideLeft(scanView);
                        break;
                    }
                case MyViews.VIEW_SCAN_TO_PRINT:
                    {
                        scanView.BuildScanToPrint();
                        if (returning == true)
                        {
                            UsableArea.ResetPresenters();
                        }
                        UsableArea.SlideLeft(scanView);
                        break;
                    }
                case MyViews.VIEW_COPY_AND_ARCHIVE:
                    {
                        scanView.BuildCopyAndArchive();
                        if (returning == true)
                        {
                            UsableArea.ResetPresenters();
                        }
                        UsableArea.SlideLeft(scanView);
                        break;
                    }
                case MyViews.VIEW_PRINT_FILE:
                    {
                        // The file path comes from the App when the view is requested, not from
                        // this control.
                        string filePath = pApp.GetOpenFilePath();
                        scanView.BuildPrintFile(filePath);
                        if (returning == true)
                        {
                            UsableArea.ResetPresenters();
                        }
                        UsableArea.SlideLeft(scanView);
                        break;
                    }
                case MyViews.VIEW_SETTINGS_HOME:
                    {
                        settingsView = new SettingsView(false);
                        if (returning == true)
                        {
                            UsableArea.ResetPresenters();
                        }
                        UsableArea.SlideLeft(settingsView);
                        break;
                    }
                case MyViews.VIEW_HELP:
                    {
                        // Because we are using a locally installed Help manual we need up take file structure
                        // and installation changes into account
                        string uiLang = @pApp.GetUILang();
                        string xpsFileName = "MFP6 Help_EN";
                        switch (uiLang)
                        {
                            case "cs":
                                {
                                    xpsFileName = "MFP6 Help_CS";
                                    break;
                                }
                            case "fr-FR":
                                {
                                    xpsFileName = "MFP6 Help_FR";
                                    break;
                                }
                            case "de-DE":
                                {
                                    xpsFileName = "MFP6 Help_DE";
                                    break;
                                }
                            case "it-IT":
                                {
                                    xpsFileName = "MFP6 Help_IT";
                                    break;
                                }
                            case "zh-CHS":
                                {
                                    xpsFileName = "MFP6 Help_ZH-CN";
                                    break;
                                }
                            case "zh-CHT":
                                {
                                    xpsFileName = "MFP6 Help_ZH-HK";
                                    break;
                                }
                            case "ja-JP":
                                {
                                    xpsFileName = "MFP6 Help_JP";
                                    break;
                                }
                            case "es-ES":
                                {
                                    xpsFileName = "MFP6 Help_ES";
                                    break;
                                }
                            case "ko-KR":
                                {
                                    xpsFileName = "MFP6 Help_KO";
                                    break;
                                }
                            case "pl-PL":
                                {
                                    xpsFileName = "MFP6 Help_PL";
                                    break;
                                }
                            case "pt-BR":
                                {
                                    xpsFileName = "MFP6 Help_PT";
                                    break;
                                }
                            case "ru-RU":
                                {
                                    xpsFileName = "MFP6 Help_RU";
                                    break;
                                }
                        }

                        string exePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

                        // For example, "de-DE" gives the folder of the running assembly followed
                        // by "\MFP5 Help\MFP6 Help\MFP6 Help_DE\MFP6 Help_DE.xps".
                        string helpPath = exePath + "\\MFP5 Help\\MFP6 Help\\" +
                                                xpsFileName + "\\" + xpsFileName + ".xps";

                        xpsHelpView = new XPSHelpView(helpPath);
                        if (returning == true)
                        {
                            UsableArea.ResetPresenters();
                        }
                        UsableArea.SlideLeft(xpsHelpView);
                        break;
                    }
                case MyViews.VIEW_PRINTERS_UI:
                    {
                        try
                        {
                            // The printer's own web page is reached over plain HTTP at the stored
                            // IP address; a failure while building the view is shown in a message
                            // dialog.
                            string address = "http://"+pApp.currentPrinterInfo.ipAddress;
                            helpView = new HtmlHelpView(address, Properties.Resources.PrinterString);
                        }
                        catch (Exception ex)
                        {
                            BaseMessageDialog.ShowDialog(ex.Message, false, true);
                        }
                        if (returning == true)
                        {
                            UsableArea.ResetPresenters();
                        }
                        UsableArea.SlideLeft(helpView);
                        break;
                    }
                case MyViews.VIEW_PRINTER_ERROR_HELP:
                    {
                        // With no help page set, this request does nothing, so no view is reset or
                        // slid in.
                        if (string.IsNullOrWhiteSpace(printerErrorHelpPage) == false)
                        {
                            try
                            {
                                helpView = new HtmlHelpView(printerErrorHelpPage, null);
                            }
                            catch (Exception ex)
                            {
                                BaseMessageDialog.ShowDialog(ex.Message, false, true);
                            }
                            if (returning == true)
                            {
                                UsableArea.ResetPresenters();
                            }
                            UsableArea.SlideLeft(helpView);
                        }
                        break;
                    }
                case MyViews.VIEW_PRINTER_HELP:
                    {
                        try
                        {
                            // Opens a fixed online manual page, with errors from building the view
                            // shown in a message dialog.
                            helpView = new HtmlHelpView("https://ugp01.c-ij.com/ij/webmanual/WebPortal/PTL/ptl-select.html?lng=en&type=manual&area=&opt=reset", null);
                        }
                        catch (Exception ex)
                        {
                            BaseMessageDialog.ShowDialog(ex.Message, false, true);
                        }
                        if (returning == true)
                        {
                            UsableArea.ResetPresenters();
                        }
                        UsableArea.SlideLeft(helpView);
                        break;
                    }
                // Preview and any other value fall through with no change to the displayed view.
                case MyViews.VIEW_PREVIEW:
                default:
                    break;
            }
        }

        /// <summary>
        /// Asks whether to restart now. On Yes the flag is cleared and the App is ended with a
        /// program restart. On No or a closed dialog the flag stays set, so the question comes back
        /// the next time a home view is shown.
        /// </summary>
        private void ShowProgramRestartDialog()
        {
            // the settings have been changed - restart or not
            if (true == App.restartRequired)
            {
                MessageDialog dialog = new MessageDialog(Properties.Resources.SystemRestartNowString, true, true);
                dialog.SetOkCancelText(Properties.Resources.YesString, Properties.Resources.NoString);
                // The dialog's OK and Cancel buttons are relabelled Yes and No, so true here means
                // the user chose Yes.
                bool? bError = dialog.ShowDialog();
                if (bError == true)
                {
                    App.restartRequired = false;
                    // Shutdown MFP
                    pApp.EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_RESTART_PROGRAM, true);
                }
            }
        }


        /// <summary>
        /// Set the GO icon status
        /// </summary>
        /// <param name="func"></param>
        public void SetGoButtonStatus(string func)
        {
            // Forwards to the shared scanView whatever view is on screen, so the state is ready
            // when that view is next shown.
            this.scanView.SetStartButton(func);
        }

        public void DisableGoButton()
        {
            // Like SetGoButtonStatus, this acts on the one shared scanView.
            this.scanView.DisableGoButton();
        }
        #endregion
    }
}

/*
 * Builds a slide-down menu of GraphicMenuSelection items in MenuStack. Each item's button is wired
 * to an action and to RollupMenu, which collapses the nearest Expander above the button. The
 * constructor decides which items join the stack and then subscribes to App events for language,
 * user, printer-help visibility and printer status. Those events later change item titles or
 * visibility. Printer help either opens the web viewer or shows a QR code dialog whose address is
 * chosen from the printer type, and all shared state lives in the item fields and the App
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Views;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for HomePageSlideMenu.xaml
    /// </summary>
    public partial class HomePageSlideMenu : UserControl
    {
        /// <summary>
        /// Each item is built from a graphic key. Several items share a key and are told apart only
        /// by the title text set later.
        /// </summary>
        GraphicMenuSelection settings = new GraphicMenuSelection("SETTINGS_SMALL");
        GraphicMenuSelection help = new GraphicMenuSelection("HELP_SMALL");

        GraphicMenuSelection printerhelp = new GraphicMenuSelection("HELP_SMALL");
        GraphicMenuSelection printerWebPage = new GraphicMenuSelection("HELP_SMALL");

        GraphicMenuSelection shut = new GraphicMenuSelection("SHUT_SMALL");

        GraphicMenuSelection restart = new GraphicMenuSelection("SHUT_SMALL");
        GraphicMenuSelection sleep = new GraphicMenuSelection("SHUT_SMALL");

        GraphicMenuSelection logOut = new GraphicMenuSelection("LOG_OUT_SMALL");

        GraphicMenuSelection keyOperator = new GraphicMenuSelection("ABOUT_SMALL");
        GraphicMenuSelection about = new GraphicMenuSelection("ABOUT_SMALL");

        /// <summary>
        /// Read at field initialisation, so Application.Current must already be the App type when
        /// this control is created.
        /// </summary>
        App pApp = (App)Application.Current;

        /// <summary>
        /// Kept in a field so that the same delegate instance built in the constructor is the one
        /// added to App.ChangeLanguageEvent.
        /// </summary>
        private ChangeLanguageEventDelegate menuchangeLanguageEvent;

        public HomePageSlideMenu()
        {
            InitializeComponent();

            // Handlers on one Click run in the order they were added. Here the settings view is
            // switched before the menu rolls up, while restart, sleep, shut, logOut, keyOperator
            // and about roll up first.
            settings.hitButton.Click += new System.Windows.RoutedEventHandler(OnSelectSettings);
            settings.hitButton.Click += new System.Windows.RoutedEventHandler(RollupMenu);
            MenuStack.Children.Add(settings);

            help.hitButton.Click += new System.Windows.RoutedEventHandler(OnSelectHelp);
            help.hitButton.Click += new System.Windows.RoutedEventHandler(RollupMenu);
            MenuStack.Children.Add(help);

            printerhelp.hitButton.Click += new System.Windows.RoutedEventHandler(OnPrinterSelectHelp);
            printerhelp.hitButton.Click += new System.Windows.RoutedEventHandler(RollupMenu);
            MenuStack.Children.Add(printerhelp);

            // This title is set only here, not in OnChangeLanguage, so it keeps this text after a
            // language change. The item starts collapsed until CheckInPrinterUiISAvailable shows
            // it.
            printerWebPage.title.Text = Properties.Resources.PrinterUiString;
            printerWebPage.Visibility = Visibility.Collapsed;
            MenuStack.Children.Add(printerWebPage);
            printerWebPage.hitButton.Click += new System.Windows.RoutedEventHandler(OnPrinterUIWebPage);
            printerWebPage.hitButton.Click += new System.Windows.RoutedEventHandler(RollupMenu);

            // Restart and sleep get their handlers in every case, but they reach MenuStack only on
            // an embedded system; otherwise they never appear.
            restart.hitButton.Click += new System.Windows.RoutedEventHandler(RollupMenu);
            restart.hitButton.Click += new System.Windows.RoutedEventHandler(OnRestartSystem);

            sleep.hitButton.Click += new System.Windows.RoutedEventHandler(RollupMenu);
            sleep.hitButton.Click += new System.Windows.RoutedEventHandler(OnSystemSleep);

            if (pApp.IsEmbeddedSystem())
            {
                MenuStack.Children.Add(sleep);
                MenuStack.Children.Add(restart);
            }

            shut.hitButton.Click += new System.Windows.RoutedEventHandler(RollupMenu);
            shut.hitButton.Click += new System.Windows.RoutedEventHandler(OnExit);

            MenuStack.Children.Add(shut);

            logOut.hitButton.Click += new System.Windows.RoutedEventHandler(RollupMenu);
            logOut.hitButton.Click += new System.Windows.RoutedEventHandler(OnLogOut);

            MenuStack.Children.Add(logOut);

            // This is only the starting state; OnChangeUser recomputes logOut visibility from the
            // same setting whenever the user changes.
            if (!pApp.appSettings.UsersActive)
            {
                logOut.Visibility = System.Windows.Visibility.Collapsed;
            }

            keyOperator.title.Text = Properties.Resources.KeyOperatorString;
            keyOperator.hitButton.Click += new System.Windows.RoutedEventHandler(RollupMenu);
            keyOperator.hitButton.Click += new System.Windows.RoutedEventHandler(OnShowKeyOperatorInformation);

            MenuStack.Children.Add(keyOperator);

            about.hitButton.Click += new System.Windows.RoutedEventHandler(RollupMenu);
            about.hitButton.Click += new System.Windows.RoutedEventHandler(OnAboutBox);
            MenuStack.Children.Add(about);

            // Called once directly so the items have titles before any language change event
            // fires.
            OnChangeLanguage();
            menuchangeLanguageEvent += new ChangeLanguageEventDelegate(OnChangeLanguage);
            pApp.ChangeLanguageEvent += menuchangeLanguageEvent;
            pApp.ChangeUserEvent += new OnChangeUserDelegate(OnChangeUser);

            // Until one of these printer events runs CheckInPrinterUiISAvailable, the printer web
            // page item stays collapsed.
            pApp.printerHelpVisChanged += new PrinterHelpVisibilityChangedDelegate(OnPrinterHelpVisibilityChanged);
            pApp.OnChangePrinterStatus +=new PrinterStatusChange(OnPrinterStatusChanged);
        }

        /// <summary>
        /// Passing true shows the key operator item; passing false collapses it so it also leaves
        /// the layout.
        /// </summary>
        internal void SetOperatorInformationVisible(bool on)
        {
            Visibility vis = Visibility.Collapsed;

            if (on)
                vis = Visibility.Visible;

            keyOperator.Visibility = vis;
        }

        /// <summary>
        /// ShowDialog blocks until the key operator window closes. RollupMenu has already run
        /// because it was subscribed first.
        /// </summary>
        private void OnShowKeyOperatorInformation(object sender, RoutedEventArgs e)
        {
            KeyOperatorDialog wnd = new KeyOperatorDialog(true);
            wnd.ShowDialog();
        }

        private void OnPrinterStatusChanged(PRINTERSTATUS status, PRINTERSTATUS_DETAIL detail, int printerErrorCode)
        {
            CheckInPrinterUiISAvailable();
        }

        /// <summary>
        /// The item is collapsed first, so any failed condition leaves it hidden. It becomes
        /// visible only when the printer has been seen, is not USB, has a non-blank IP address and
        /// printer help is allowed. For example, a USB printer with an IP address stays collapsed.
        /// </summary>
        private void CheckInPrinterUiISAvailable()
        {
            printerWebPage.Visibility = Visibility.Collapsed;

            if ((pApp.currentPrinterInfo.hasBeenSeen) && (!pApp.currentPrinterInfo.isUSB) &&
                (!string.IsNullOrWhiteSpace(pApp.currentPrinterInfo.ipAddress)) && (pApp.appSettings.allowPrinterHelp))
            {
                printerWebPage.Visibility = Visibility.Visible;
            }
        }

        private void OnPrinterUIWebPage(object sender, RoutedEventArgs e)
        {
            LaunchWebViewer(MyViews.VIEW_PRINTERS_UI);
        }

        /// <summary>
        /// A true value re-runs the availability check for the web page item. A false value always
        /// collapses the web page item.
        /// </summary>
        private void OnPrinterHelpVisibilityChanged(bool vis)
        {
            if (vis)
            {
                printerhelp.Visibility = Visibility.Visible;
                CheckInPrinterUiISAvailable();
            }
            else
            {
                printerhelp.Visibility = Visibility.Visible;
                printerWebPage.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Ends the app in standby mode, passing true as the second EndApp argument, the same value
        /// OnRestartSystem and OnExit pass.
        /// </summary>
        private void OnSystemSleep(object sender, RoutedEventArgs e)
        {
            pApp.EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_STANDBY, true); ;
        }

        private void OnRestartSystem(object sender, RoutedEventArgs e)
        {
            pApp.EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_REBOOT_NORMAL, true);
        }

        private void LaunchWebViewer(MyViews myview)
        {
            pApp.LaunchWebViewer(myview);
        }

        /// <summary>
        /// When printer help is allowed, the web viewer opens. Otherwise a QR dialog shows one of
        /// two addresses chosen by HasFrequentlyAskedQuestions. A type that fails the check gets
        /// the fixed manual address; a passing type, such as one starting with "TZ", is appended to
        /// the redirect address as the DEV parameter.
        /// </summary>
        private void OnPrinterSelectHelp(object sender, RoutedEventArgs e)
        {
            if (pApp.appSettings.allowPrinterHelp)
            {
                LaunchWebViewer(MyViews.VIEW_PRINTER_HELP);

            }
            else
            {
                string helpUrl = "";

                PrinterInfo pio = pApp.GetCurrentPrinterInfo();

                if (!HasFrequentlyAskedQuestions(pio.printerType))
                {
                    helpUrl = "https://manuals.example/webmanual/WebPortal/PTL/ptl-select.html?lng=en&type=manual&area=&opt=reset";
                }
                else
                {
                    helpUrl = "https://redirect.example/rd2.cgi?FNC=SCANNER_CNTL_QR_MOV&DEV=" + pio.printerType + "&CTN=MOV%2Fmovie_faq.html";
                }

                // Show, not ShowDialog, so the click returns at once and the QR window stays open
                // alongside the app.
                QRCodeDia dialog = new QRCodeDia(helpUrl);
                dialog.Show();
            }
        }

        /// <summary>
        /// Null or whitespace gives false. Any type starting with "TZ" gives true. Types starting
        /// with "TX" or "TM" give true only on an exact match with a listed name, so "TX-9999"
        /// gives false. Any other prefix gives false.
        /// </summary>
        private bool HasFrequentlyAskedQuestions(string printerType)
        {
            bool hasFrequentlyAskedQuestions = false;

            if (string.IsNullOrWhiteSpace(printerType))
            {
                return false;
            }

            if (printerType.StartsWith("TZ"))
            {
                hasFrequentlyAskedQuestions = true;
            }

            if (printerType.StartsWith("TX"))
            {
                if (printerType == "TX-4100" || printerType == "TX-3100" || printerType == "TX-2100" ||
                    printerType == "TX-5300" || printerType == "TX-4100" ||
                    printerType == "TX-5310" || printerType == "TX-5410" || printerType == "TX-5210")
                {
                    hasFrequentlyAskedQuestions = true;
                }
            }

            if(printerType.StartsWith("TM"))
            {
                if (printerType == "TM-255" || printerType == "TM-240" || printerType == "TM-355" || printerType == "TM-350" ||
                    printerType == "TM-340" || printerType == "TM-5255" || printerType == "TM-5250" ||
                    printerType == "TM-5240" || printerType == "TM-5355" || printerType == "TM-5350")
                {
                    hasFrequentlyAskedQuestions = true;
                }
            }

            return hasFrequentlyAskedQuestions;
        }

        void OnAboutBox(object sender, System.Windows.RoutedEventArgs e)
        {
            MFPAboutBox box = new MFPAboutBox(false);
            box.ShowDialog();
        }

        void OnExit(object sender, System.Windows.RoutedEventArgs e)
        {
            pApp.EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_POWER_OFF, true);
        }

        /// <summary>
        /// Starts at the clicked button's parent and climbs the logical tree until it reaches an
        /// Expander, then collapses it. The button must therefore sit somewhere inside an Expander.
        /// </summary>
        private void RollupMenu(object sender, RoutedEventArgs e)
        {
            DependencyObject control = (sender as System.Windows.Controls.Button).Parent;

            while (!(control is Expander))
            {
                control = LogicalTreeHelper.GetParent(control);
            }

            (control as Expander).IsExpanded = false;
        }


        /// <summary>
        /// While users are active, the logon dialog is shown again until it returns true; a false
        /// or null result repeats it.
        /// </summary>
        void OnLogOut(object sender, System.Windows.RoutedEventArgs e)
        {
            if (pApp.appSettings.UsersActive)
            {
                bool? result = null; 
                
                while(!(result.GetValueOrDefault()))
                    result = this.pApp.ShowLogOn(false, true);
            }
        }

        /// <summary>
        /// Settings are hidden for User level. For PowerUser they are shown only if at least one of
        /// the five allow flags is set, so a PowerUser with all five false sees no settings item.
        /// Any other level sees settings. LogOut simply follows UsersActive.
        /// </summary>
        public void OnChangeUser()
        {
            bool showSettings = true;

            UserLevel level = pApp.GetCurrentUserLevel(false); 

            if (level == UserLevel.User)
            {
                showSettings = false;
            }

            if (level == UserLevel.PowerUser)
            {
                if (pApp.appSettings.allowProgramPreferencesForPowerUsers || pApp.appSettings.allowPrinterSettingsForPowerUsers ||
                    pApp.appSettings.allowScannerSettingsForPowerUsers || pApp.appSettings.allowFileSettingsForPowerUsers || pApp.appSettings.allowPresetSettingsForPowerUsers)
                {
                    showSettings = true;
                }
                else
                {
                    showSettings = false;
                }
            }

            if (showSettings)
            {
                settings.Visibility = System.Windows.Visibility.Visible;

            }
            else
            {
                settings.Visibility = System.Windows.Visibility.Collapsed;
            }


            if (pApp.appSettings.UsersActive)
            {
                logOut.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                logOut.Visibility = System.Windows.Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Re-reads every item title from resources so it can run again on each language change
        /// event.
        /// </summary>
        private void OnChangeLanguage()
        {
            settings.title.Text = Properties.Resources.SettingsString;
            help.title.Text = Properties.Resources.HelpString;
            printerhelp.title.Text = Properties.Resources.PrinterHelpString;
            about.title.Text = Properties.Resources.aboutString;
            logOut.title.Text = Properties.Resources.LogOutString;
            restart.title.Text = Properties.Resources.RestartString;
            sleep.title.Text = Properties.Resources.SleepString;

            // Only the label changes between shutdown and exit; OnExit passes the power-off mode
            // either way.
            if (pApp.GetShutDownPC())
            {
                shut.title.Text = Properties.Resources.ShutdownString;
            }
            else
            {
                shut.title.Text = Properties.Resources.ExitString;
            }
        }

        /// <summary>
        /// Navigation goes through Switcher rather than through this control.
        /// </summary>
        void OnSelectSettings(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(MyViews.VIEW_SETTINGS_HOME);
        }

        void OnSelectHelp(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(MyViews.VIEW_HELP);
        }


    }
}

/*
 * Builds the settings screen: a fixed left-hand list of categories (menu1) and a right-hand panel
 * hosted in menuSlide whose content is rebuilt as categories are chosen. The constructor picks the
 * button layout from setup mode and user level, and adds only the categories that level may see.
 * It then puts a blank menu2 in the slide host and subscribes to the application's language-change
 * event. OnSystemAdmin can ask for a password before it fills menu2 with administration entries,
 * and OnSharedFolders builds menu3 and slides it over menu2. The class also declares native
 * imports from MFPUtill.dll, with wrappers that widen 32-bit outputs to 64-bit.
 */
using MFPAdminInterface;
using SmartWorks_MFP6.Controls;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using SettingsViewData = SmartWorks_MFP6.ViewModels.Settings.SettingsViewData;

namespace SmartWorks_MFP6.Views
{
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// menu1 is the left-hand category list that the constructor fills; the later menu fields
        /// hold panels that are created on demand and shown in menuSlide.
        /// </summary>
        private ListMenuView menu1 = (ListMenuView)null;
        /// <summary>
        /// menu2 is the panel that menuSlide shows after a category is chosen; the constructor and
        /// OnSystemAdmin replace it, and menu3's back button is wired to OnBackButtonToMenu2.
        /// </summary>
        private UserControl menu2 = null;
        private UserControl menu3 = null;
        private UserControl menu4 = null;
        private UserControl menu5 = null;
        private UserControl menu6 = null;
        private UserControl menu7 = null;
        private UserControl menu8 = null;
        private UserControl menu9 = null;
        /// <summary>
        /// View data created in the constructor; its on and off brushes are set before Init(true),
        /// and OnSharedFolders calls SetAllowSharing on it so it matches the stored sharing flag.
        /// </summary>
        private SettingsViewData settingsViewData = (SettingsViewData)null;
        private EventHandler storyBoardComplete = (EventHandler)null;
        /// <summary>
        /// Kept in a field so the exact delegate added to pApp.ChangeLanguageEvent stays reachable,
        /// because removing a handler from an event needs an equal delegate.
        /// </summary>
        private ChangeLanguageEventDelegate changeLanguageEvent = (ChangeLanguageEventDelegate)null;
        /// <summary>
        /// Set from the constructor argument. When true, Back, Help and About are hidden and Next
        /// is shown, the printer and preset categories are left out, and the value is passed to
        /// GetCurrentUserLevel.
        /// </summary>
        private bool inSetupMode = false;
        /// <summary>
        /// Stored in fields so that handlers can reach these switches after they are built; both
        /// are null until OnSharedFolders creates them.
        /// </summary>
        private MenuSelectionSwitch makeSystemDiscoverySwitch = (MenuSelectionSwitch)null;
        private MenuSelectionSwitch httpFileAccessSwitch = (MenuSelectionSwitch)null;
        /// <summary>
        /// Static, so every SettingsView instance shares one value instead of each view having its
        /// own.
        /// </summary>
        private static bool appachiChangeActive = false;
        /// <summary>
        /// Evaluated as a field initializer, before the constructor body runs; the cast throws
        /// InvalidCastException if Application.Current is not an App.
        /// </summary>
        private App pApp = (App)System.Windows.Application.Current;
        private MenuSelectionSwitch autoSecurityUpdatesSwitch = (MenuSelectionSwitch)null;
        private MenuSelection automaticUpdatesLocation = (MenuSelection)null;
        private MenuSelectionSwitch autoUpdateSwitch = (MenuSelectionSwitch)null;
        private bool printerMaintenanceSupportSet = false;
        private bool supportsRegular = false;
        private bool supportsDeep = false;
        private bool supportsChoke = false;
        private bool supportsNozzleCheck = false;
        private bool supportsAutoRegistration = false;
        private bool supportsimpleAutoRegistration = false;
        private bool supportsCalibration = false;
        private bool supportsAutoRegistrationDetail = false;
        private bool supportsLFAdjust = false;
        private DispatcherTimer waitForPrinterTimer = (DispatcherTimer)null;
        private int printerWaitCount = 0;
        /// <summary>
        /// Starts at -1, a value that no zero-based list index can have.
        /// </summary>
        private int lastSelectedPrinter = -1;
        private MenuSelectionSwitch emailLowInkSwitch = (MenuSelectionSwitch)null;
        private MenuSelectionSwitch mediaOutSwitch = (MenuSelectionSwitch)null;
        private MenuSelectionSwitch fineDetailSwitch = (MenuSelectionSwitch)null;
        private MenuSelectionSwitch invertSwitch = (MenuSelectionSwitch)null;
        /// <summary>
        /// new PAPER_SIZE_REF?() is a null nullable (HasValue is false), so all eight from, to and
        /// last paper fields start out empty.
        /// </summary>
        private PAPER_SIZE_REF? fromScalePaper = new PAPER_SIZE_REF?();
        private PAPER_GROUP_REF? fromScalePaperGroup = new PAPER_GROUP_REF?();
        private PAPER_SIZE_REF? lastfromScalePaper = new PAPER_SIZE_REF?();
        private PAPER_GROUP_REF? lastfromScalePaperGroup = new PAPER_GROUP_REF?();
        private PAPER_SIZE_REF? toScalePaper = new PAPER_SIZE_REF?();
        private PAPER_GROUP_REF? toScalePaperGroup = new PAPER_GROUP_REF?();
        private PAPER_SIZE_REF? lasttoScalePaper = new PAPER_SIZE_REF?();
        private PAPER_GROUP_REF? lasttoScalePaperGroup = new PAPER_GROUP_REF?();
        private bool preferencesUSeOnOFFText = false;
        private MenuSelectionSwitch allowNetworkFolderSelection = (MenuSelectionSwitch)null;
        private MenuSelectionSwitch previewOn = (MenuSelectionSwitch)null;
        private MenuSelectionSwitch batchOn = (MenuSelectionSwitch)null;
        /// <summary>
        /// Unlike the other control fields, this one is built eagerly, so it is never null.
        /// </summary>
        private MenuSelection localServerDetails = new MenuSelection();
        /// <summary>
        /// Passed as the second argument to SetTitleText for each switch title in the
        /// administration panel.
        /// </summary>
        private int MaxSwitchTextSize = 370;

        /// <summary>
        /// Bound by its exact exported entry-point name, so the native export must keep that name
        /// or the call fails with EntryPointNotFoundException; the path is marshaled as a wide
        /// string.
        /// </summary>
        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_CheckSecFile@@YAHPEA_WAEAK1@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern int Utils_CheckSecFileNative([MarshalAs(UnmanagedType.LPWStr)] string path, out uint firmwareCRC, out uint fpgaCRC);

        /// <summary>
        /// Calls the native check and widens its two uint outputs to ulong and its int result to
        /// long. Widening loses nothing: a native 0xFFFFFFFF comes back as 4294967295.
        /// </summary>
        public static long Utils_CheckSecFile(string path, out ulong firmwareCRC, out ulong fpgaCRC)
        {
            uint firmware;
            uint fpga;
            int result = Utils_CheckSecFileNative(path, out firmware, out fpga);
            firmwareCRC = firmware;
            fpgaCRC = fpga;
            return result;
        }

        /// <summary>
        /// The crc parameter is a 64-bit ulong, so callers can pass a value from Utils_CheckSecFile
        /// without converting it.
        /// </summary>
        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_CheckCRCFile@@YAHPEA_WK_N@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int Utils_CheckCRCFile([MarshalAs(UnmanagedType.LPWStr)] string path, ulong crc, bool fourByteBoundary);

        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_GetRunOnLength@@YAJXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int Utils_GetRunOnLength();

        /// <summary>
        /// MarshalAs(I1) reads the result as a single byte rather than the four-byte default for
        /// bool; the other bool-returning imports in this class do the same.
        /// </summary>
        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_SetRunOnLength@@YA_NJ@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Utils_SetRunOnLength(long runOnLength);

        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_GetPaperStage@@YAJXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int Utils_GetPaperStage();

        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_SetPaperStage@@YA_NJJ@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Utils_SetPaperStage(long paperStage, long paperEnd);

        /// <summary>
        /// Fills twelve int outputs, six lr values and then six fb values, and returns a success
        /// flag.
        /// </summary>
        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_GetStitch600@@YA_NAEAJ00000000000@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool Utils_GetStitch600Native(out int lr1, out int lr2, out int lr3, out int lr4, out int lr5, out int lr6, out int fb1, out int fb2, out int fb3, out int fb4, out int fb5, out int fb6);

        /// <summary>
        /// Copies each native output into the matching long parameter in the same order and returns
        /// the native flag unchanged. The outputs are assigned even when the flag is false, as C#
        /// requires for out parameters.
        /// </summary>
        public static bool Utils_GetStitch600(out long lr1, out long lr2, out long lr3, out long lr4, out long lr5, out long lr6, out long fb1, out long fb2, out long fb3, out long fb4, out long fb5, out long fb6)
        {
            int a1, a2, a3, a4, a5, a6, b1, b2, b3, b4, b5, b6;
            bool result = Utils_GetStitch600Native(out a1, out a2, out a3, out a4, out a5, out a6, out b1, out b2, out b3, out b4, out b5, out b6);
            lr1 = a1; lr2 = a2; lr3 = a3; lr4 = a4; lr5 = a5; lr6 = a6;
            fb1 = b1; fb2 = b2; fb3 = b3; fb4 = b4; fb5 = b5; fb6 = b6;
            return result;
        }

        /// <summary>
        /// Same shape as the 600 import: six lr values and then six fb values, each as an int.
        /// </summary>
        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_GetStitch1200dpi@@YA_NAEAJ00000000000@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool Utils_GetStitch1200Native(out int lr1, out int lr2, out int lr3, out int lr4, out int lr5, out int lr6, out int fb1, out int fb2, out int fb3, out int fb4, out int fb5, out int fb6);

        /// <summary>
        /// Same widening as Utils_GetStitch600, applied to the 1200 values.
        /// </summary>
        public static bool Utils_GetStitch1200(out long lr1, out long lr2, out long lr3, out long lr4, out long lr5, out long lr6, out long fb1, out long fb2, out long fb3, out long fb4, out long fb5, out long fb6)
        {
            int a1, a2, a3, a4, a5, a6, b1, b2, b3, b4, b5, b6;
            bool result = Utils_GetStitch1200Native(out a1, out a2, out a3, out a4, out a5, out a6, out b1, out b2, out b3, out b4, out b5, out b6);
            lr1 = a1; lr2 = a2; lr3 = a3; lr4 = a4; lr5 = a5; lr6 = a6;
            fb1 = b1; fb2 = b2; fb3 = b3; fb4 = b4; fb5 = b5; fb6 = b6;
            return result;
        }

        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_GetNumberOfCameras@@YAHXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int Utils_GetNumberOfCameras();

        /// <summary>
        /// Arguments are positional: the six lr and six fb values of the 600 set, then the same
        /// twelve of the 1200 set. This matches the output order of the two Get wrappers, so
        /// passing their results straight through keeps the values aligned.
        /// </summary>
        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_SetStitch@@YA_NJJJJJJJJJJJJJJJJJJJJJJJJ@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Utils_SetStitch(long lr600_1, long lr600_2, long lr600_3, long lr600_4, long lr600_5, long lr600_6, long fb600_1, long fb600_2, long fb600_3, long fb600_4, long fb600_5, long fb600_6, long lr1200_1, long lr1200_2, long lr1200_3, long lr1200_4, long lr1200_5, long lr1200_6, long fb1200_1, long fb1200_2, long fb1200_3, long fb1200_4, long fb1200_5, long fb1200_6);

        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_SetLoadDelay@@YA_NJ@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Utils_SetLoadDelay(long loadDelay);

        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_GetLoadDelay@@YAJXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int Utils_GetLoadDelay();

        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_GetMotorSpeed@@YAJXZ", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int Utils_GetMotorSpeed();

        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_SetMotorSpeed@@YA_NJ@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Utils_SetMotorSpeed(long motorSpeed);

        /// <summary>
        /// Takes a file path marshaled as a wide string and reports success as a one-byte boolean.
        /// </summary>
        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_UpdateScannerCalsromFile@@YA_NPEA_W@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Utils_UpdateScannerCalsromFile([MarshalAs(UnmanagedType.LPWStr)] string path);

        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_UpdateScannerCalsEXfromFile@@YA_NPEA_W@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Utils_UpdateScannerCalsEXfromFile([MarshalAs(UnmanagedType.LPWStr)] string path);

        /// <summary>
        /// This import and the next one give no CharSet, which makes no difference because neither
        /// has string parameters.
        /// </summary>
        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_SetScannerSleep@@YA_NJ@Z", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool Utils_SetScannerSleep(long mins);

        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_GetScannerSleepMins@@YAJXZ", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Utils_GetScannerSleepMins();

        /// <summary>
        /// The optional setupMode argument switches the view to its setup-wizard form.
        /// </summary>
        public SettingsView(bool setupMode = false)
        {
            // Has to run first, because it creates the named XAML elements (SeupRowDef, nextButton
            // and the buttons) that the lines below use.
            InitializeComponent();
            inSetupMode = setupMode;

            if (inSetupMode)
            {
                // Gives the setup row a 10-star proportional share of the grid's remaining height,
                // so the Next button has room.
                this.SeupRowDef.Height = new System.Windows.GridLength(10.0, GridUnitType.Star);
                this.nextButton.Visibility = Visibility.Visible;
                this.nextButton.title.Text = Properties.Resources.NextString;
                this.nextButton.hitButton.Click += new RoutedEventHandler(this.OnNextButton);
            }
            this.settingsViewData = new SettingsViewData();
            // FindResource throws if a key is not found anywhere on the resource lookup path, so
            // both brush keys must exist. The brushes are assigned before Init(true) runs.
            this.settingsViewData.on = (System.Windows.Media.SolidColorBrush)this.FindResource("ItemSelectedColour");
            this.settingsViewData.off = (System.Windows.Media.SolidColorBrush)this.FindResource("ItemUnSelectedColour");
            this.settingsViewData.Init(true);
            if (inSetupMode)
            {
                this.HelpButton.Visibility = Visibility.Collapsed;
                this.AboutButton.Visibility = Visibility.Collapsed;
                this.BackButton.Visibility = Visibility.Collapsed;
            }
            else if (this.pApp.appSettings.UsersActive && this.pApp.currentUser.userLevel == UserLevel.Administrator)
            {
                this.BackButton.contentControl1.Content = "LOGOFF_BIG";
                this.BackButton.hitButton.Click += new RoutedEventHandler(this.Admin_ExitButton_Click);
                this.HelpButton.contentControl1.Content = "HELP_SMALL";
                this.HelpButton.hitButton.Click += new RoutedEventHandler(this.OnHelpButton);
                this.AboutButton.contentControl1.Content = "ABOUT_SMALL";
                this.AboutButton.hitButton.Click += new RoutedEventHandler(this.OnInfoButton);
            }
            else
            {
                this.HelpButton.Visibility = Visibility.Collapsed;
                this.AboutButton.Visibility = Visibility.Collapsed;
                this.BackButton.contentControl1.Content = "HOME";
                this.BackButton.hitButton.Click += new RoutedEventHandler(this.HomeButton_Click);
            }
            this.menu1 = new ListMenuView("SETTINGS");
            this.menu1.title.Text = Properties.Resources.SettingsString;
            // Only PowerUser consults the allow flags; any other level sees each general category.
            // For example, a PowerUser with allowPrinterSettingsForPowerUsers false sees no
            // printer entry, while an Administrator sees it outside setup mode.
            UserLevel currentUserLevel = this.pApp.GetCurrentUserLevel(inSetupMode);
            bool showProgramPreferences = true;
            if (currentUserLevel == UserLevel.PowerUser)
                showProgramPreferences = this.pApp.appSettings.allowProgramPreferencesForPowerUsers;
            if (showProgramPreferences)
            {
                MenuSelection menuSelection1 = new MenuSelection();
                this.BindTextBlock(menuSelection1.title, "progPrefsString");
                // WPF calls Click handlers in the order they were added, so OnStackItemSelected
                // runs before OnProgramPreferences; the other categories follow the same order
                // except presets.
                menuSelection1.hitButton.Click += new RoutedEventHandler(this.OnStackItemSelected);
                menuSelection1.hitButton.Click += new RoutedEventHandler(this.OnProgramPreferences);
                this.menu1.scrollerPanel.Children.Add(menuSelection1);
            }
            bool showPrinterSettings = true;
            if (currentUserLevel == UserLevel.PowerUser)
                showPrinterSettings = this.pApp.appSettings.allowPrinterSettingsForPowerUsers;
            // The printer category is never added in setup mode, whatever the user level.
            if (showPrinterSettings && !inSetupMode)
            {
                MenuSelection menuSelection2 = new MenuSelection();
                this.BindTextBlock(menuSelection2.title, "printerSettingString");
                menuSelection2.hitButton.Click += new RoutedEventHandler(this.OnStackItemSelected);
                menuSelection2.hitButton.Click += new RoutedEventHandler(this.OnPrinterSettings);
                this.menu1.scrollerPanel.Children.Add(menuSelection2);
            }
            bool showScannerSettings = true;
            if (currentUserLevel == UserLevel.PowerUser)
                showScannerSettings = this.pApp.appSettings.allowScannerSettingsForPowerUsers;
            if (showScannerSettings)
            {
                MenuSelection menuSelection3 = new MenuSelection();
                this.BindTextBlock(menuSelection3.title, "scannerSettingString");
                menuSelection3.hitButton.Click += new RoutedEventHandler(this.OnStackItemSelected);
                menuSelection3.hitButton.Click += new RoutedEventHandler(this.OnScanSettings);
                // Outside setup mode, visibility is bound to ScannerSettingVis; in setup mode the
                // entry is forced visible.
                if (!inSetupMode)
                {
                    this.BindUserControlVisability(menuSelection3, "ScannerSettingVis");
                }
                else
                {
                    menuSelection3.Visibility = Visibility.Visible;
                }
                this.menu1.scrollerPanel.Children.Add(menuSelection3);
            }
            bool showFileSettings = true;
            if (currentUserLevel == UserLevel.PowerUser)
                showFileSettings = this.pApp.appSettings.allowFileSettingsForPowerUsers;
            if (showFileSettings)
            {
                MenuSelection menuSelection4 = new MenuSelection();
                this.BindTextBlock(menuSelection4.title, "fileSettingsStr");
                menuSelection4.hitButton.Click += new RoutedEventHandler(this.OnStackItemSelected);
                menuSelection4.hitButton.Click += new RoutedEventHandler(this.OnFileSettings);
                this.menu1.scrollerPanel.Children.Add(menuSelection4);
            }
            bool showPresetSettings = true;
            if (currentUserLevel == UserLevel.PowerUser)
                showPresetSettings = this.pApp.appSettings.allowPresetSettingsForPowerUsers;
            if (showPresetSettings && !inSetupMode)
            {
                MenuSelection menuSelection5 = new MenuSelection();
                this.BindTextBlock(menuSelection5.title, "presetStr");
                // Here OnPresetsButton is added before OnStackItemSelected, so it runs first.
                menuSelection5.hitButton.Click += new RoutedEventHandler(this.OnPresetsButton);
                menuSelection5.hitButton.Click += new RoutedEventHandler(this.OnStackItemSelected);
                this.menu1.scrollerPanel.Children.Add(menuSelection5);
            }
            // System administration is gated only by the Administrator level, with no allow flag.
            if (currentUserLevel == UserLevel.Administrator)
            {
                MenuSelection menuSelection6 = new MenuSelection();
                this.BindTextBlock(menuSelection6.title, "systemAdminString");
                menuSelection6.hitButton.Click += new RoutedEventHandler(this.OnStackItemSelected);
                menuSelection6.hitButton.Click += new RoutedEventHandler(this.OnSystemAdmin);
                this.menu1.scrollerPanel.Children.Add(menuSelection6);
            }
            // The right-hand panel starts as a blank menu and stays that way until a category
            // handler replaces menu2.
            this.menu2 = new BlankMenuView();
            this.LHSMenu.Child = this.menu1;
            this.menuSlide.Init(this.menu2);
            this.menuSlide.SetFirstMenu(this.menu2);
            this.changeLanguageEvent = new ChangeLanguageEventDelegate(this.OnChangeLanguage);
            // Subscribing to an application-level event means the App holds a reference to this
            // view through the delegate.
            this.pApp.ChangeLanguageEvent += this.changeLanguageEvent;
        }

        private void OnNextButton(object sender, RoutedEventArgs e)
        {
            // Moves the setup wizard on to the printer step.
            Switcher.SwichToSystemSettings(MyViews.VIEW_SYSTEM_SETUP_PRINTER);
        }

        private void OnInfoButton(object sender, RoutedEventArgs e)
        {
            MFPAboutBox mfpAboutBox = new MFPAboutBox(true);
            mfpAboutBox.ShowDialog();
        }

        private void OnHelpButton(object sender, RoutedEventArgs e) => Switcher.Switch(MyViews.VIEW_HELP);

        private void Admin_ExitButton_Click(object sender, RoutedEventArgs e)
        {
            // Switches to the forced home view first, then shows the log-on prompt.
            Switcher.Switch(MyViews.VIEW_HOME_FORCED);
            this.pApp.ShowLogOn(false, true);
        }

        /// <summary>
        /// Gates and then builds the administration panel. A password is asked for only when users
        /// are inactive and no-users admin password protection is on.
        /// </summary>
        private void OnSystemAdmin(object sender, RoutedEventArgs e)
        {
            if (!this.pApp.appSettings.UsersActive)
            {
                // A null or empty salt turns protection off in appSettings itself, so the dialog
                // is shown only when a salt exists.
                if (this.pApp.appSettings.sNoUsersAdminSalt == null)
                    this.pApp.appSettings.noUsersAdminPasswordOn = false;
                else if (this.pApp.appSettings.sNoUsersAdminSalt.Length == 0)
                    this.pApp.appSettings.noUsersAdminPasswordOn = false;
                if (this.pApp.appSettings.noUsersAdminPasswordOn)
                {
                    bool flag = false;
                    NewPasswordDialog newPasswordDialog = new NewPasswordDialog(false, this.pApp.appSettings.sNoUsersAdminPassword, this.pApp.appSettings.sNoUsersAdminSalt);
                    newPasswordDialog.title.Text = Properties.Resources.AdministartorProgramSettingsString;
                    bool? nullable = newPasswordDialog.ShowDialog();
                    // The attempt is accepted only if the dialog returned true and the password
                    // box holds more than whitespace. For example, closing with true after typing
                    // three spaces still fails.
                    if (nullable.HasValue && nullable.GetValueOrDefault() && !string.IsNullOrWhiteSpace(newPasswordDialog.AdminPasswordControl.tBox.Password))
                        flag = true;
                    if (!flag)
                    {
                        // On refusal, a blank panel slides in and the method returns before any
                        // administration entries are built.
                        this.menu2 = new BlankMenuView();
                        this.SlideLeft(this.menu2);
                        return;
                    }
                }
            }
            // Rebuilds menu2 from scratch each time the category is chosen, so the entries reflect
            // current settings.
            this.menu2 = new ListMenuView("SETTINGS");
            ListMenuView menu2 = this.menu2 as ListMenuView;
            menu2.title.Text = Properties.Resources.SystemAdministrationString;
            menu2.MenuButton.Visibility = Visibility.Visible;
            // Without user accounts, the admin password switch and the privileges entry stand in
            // for per-user rights.
            if (!this.pApp.appSettings.UsersActive)
            {
                bool noUsersAdminPasswordOn = this.pApp.appSettings.noUsersAdminPasswordOn;
                MenuSelectionSwitch menuSelectionSwitch = new MenuSelectionSwitch();
                menuSelectionSwitch.SetSwitch(noUsersAdminPasswordOn);
                menuSelectionSwitch.SetTitleText(Properties.Resources.PasswordProtectAdminString + ": ", this.MaxSwitchTextSize, true, true);
                menuSelectionSwitch.hitButton.Click += new RoutedEventHandler(this.OnAdminPasswordProtectSwitch);
                menu2.scrollerPanel.Children.Add(menuSelectionSwitch);
                MenuSelection menuSelection1 = new MenuSelection();
                menuSelection1.title.Text = Properties.Resources.PrivilegesSting;
                menuSelection1.OnwardArrow.Visibility = Visibility.Visible;
                menuSelection1.hitButton.Click += new RoutedEventHandler(this.OnNoUsersPrivileges);
                menu2.scrollerPanel.Children.Add(menuSelection1);
            }
            // Entries for administrators only: user accounts outside setup, file management on
            // embedded systems outside setup, shared folders on embedded systems, and email
            // settings.
            if (this.pApp.GetCurrentUserLevel(inSetupMode) == UserLevel.Administrator)
            {
                if (!inSetupMode)
                {
                    MenuSelection menuSelection2 = new MenuSelection();
                    this.BindTextBlock(menuSelection2.title, "userAccountsString");
                    menuSelection2.OnwardArrow.Visibility = Visibility.Visible;
                    menuSelection2.hitButton.Click += new RoutedEventHandler(this.OnUsersButton);
                    menuSelection2.hitButton.Click += new RoutedEventHandler(this.OnStackItemSelected);
                    menu2.scrollerPanel.Children.Add(menuSelection2);
                }
                if (this.pApp.IsEmbeddedSystem())
                {
                    if (!inSetupMode)
                    {
                        MenuSelection menuSelection3 = new MenuSelection();
                        menuSelection3.title.Text = Properties.Resources.FileManagementString;
                        menuSelection3.OnwardArrow.Visibility = Visibility.Visible;
                        menuSelection3.hitButton.Click += new RoutedEventHandler(this.OnStackItemSelected);
                        menuSelection3.hitButton.Click += new RoutedEventHandler(this.OnFileManagement);
                        menu2.scrollerPanel.Children.Add(menuSelection3);
                    }
                    MenuSelection menuSelection4 = new MenuSelection();
                    menuSelection4.title.Text = Properties.Resources.SharedFoldersString;
                    menuSelection4.OnwardArrow.Visibility = Visibility.Visible;
                    menuSelection4.hitButton.Click += new RoutedEventHandler(this.OnStackItemSelected);
                    menuSelection4.hitButton.Click += new RoutedEventHandler(this.OnSharedFolders);
                    menu2.scrollerPanel.Children.Add(menuSelection4);
                }
                MenuSelection menuSelection5 = new MenuSelection();
                this.BindTextBlock(menuSelection5.title, "emailSettingsString");
                menuSelection5.OnwardArrow.Visibility = Visibility.Visible;
                menuSelection5.hitButton.Click += new RoutedEventHandler(this.OnStackItemSelected);
                menuSelection5.hitButton.Click += new RoutedEventHandler(this.OnEmailSettings);
                menu2.scrollerPanel.Children.Add(menuSelection5);
            }
            // Accounting and printer help are added for anyone who reaches this panel; the
            // accounting entry's second title is bound to accountingOn.
            MenuSelection menuSelection7 = new MenuSelection();
            this.BindTextBlock(menuSelection7.title2, "accountingOn");
            menuSelection7.title.Text = Properties.Resources.AccountingString+": ";
            menuSelection7.hitButton.Click += new RoutedEventHandler(this.OnStackItemSelected);
            menuSelection7.hitButton.Click += new RoutedEventHandler(this.OnAccountingSelected);
            menuSelection7.OnwardArrow.Visibility = Visibility.Visible;
            menu2.scrollerPanel.Children.Add(menuSelection7);
            MenuSelectionSwitch menuSelectionSwitch1 = new MenuSelectionSwitch();
            menuSelectionSwitch1.SetTitleText(Properties.Resources.PrinterHelpString+": ", this.MaxSwitchTextSize, true, true);
            menuSelectionSwitch1.hitButton.Click += new RoutedEventHandler(this.OnAllowPrinterHelp);
            menuSelectionSwitch1.SetSwitch(this.pApp.appSettings.allowPrinterHelp);
            menu2.scrollerPanel.Children.Add(menuSelectionSwitch1);
            // The scanner entry appears only outside setup mode and only when a last-used scanner
            // name is recorded.
            if (!inSetupMode && !string.IsNullOrWhiteSpace(this.pApp.appSettings.lastUsedScanner))
            {
                MenuSelection menuSelection1 = new MenuSelection();
                menuSelection1.OnwardArrow.Visibility = Visibility.Visible;
                menuSelection1.title.Text = Properties.Resources.ScannerSettingsString;
                menuSelection1.hitButton.Click += new RoutedEventHandler(this.OnStackItemSelected);
                menuSelection1.hitButton.Click += new RoutedEventHandler(this.OnViewScannerCals);
                menu2.scrollerPanel.Children.Add(menuSelection1);
            }
            if (this.pApp.IsEmbeddedSystem())
            {
                MenuSelection menuSelection1 = new MenuSelection();
                menuSelection1.title.Text = Properties.Resources.SystemSettingsString;
                menuSelection1.OnwardArrow.Visibility = Visibility.Visible;
                menuSelection1.hitButton.Click += new RoutedEventHandler(this.OnStackItemSelected);
                menuSelection1.hitButton.Click += new RoutedEventHandler(this.OnSystemSettings);
                menu2.scrollerPanel.Children.Add(menuSelection1);
            }
            // Installs the new menu2 as menuSlide's first menu, whereas the refused-password path
            // above uses SlideLeft.
            this.menuSlide.SetFirstMenu(this.menu2);
        }

        private void OnTestTwo(object sender, RoutedEventArgs e) => this.pApp.ReinstateSystem();

        /// <summary>
        /// Saves user settings and users before calling PrepareForReinstate, so the saved data is
        /// current when it runs.
        /// </summary>
        private void OnTestOne(object sender, RoutedEventArgs e)
        {
            this.pApp.SaveAllUsersSettings();
            this.pApp.SaveAllUsers();
            this.pApp.PrepareForReinstate();
        }

        /// <summary>
        /// Builds the shared-folders panel as menu3, with a back button wired to
        /// OnBackButtonToMenu2, and slides it in.
        /// </summary>
        private void OnSharedFolders(object sender, RoutedEventArgs e)
        {
            this.menu3 = new ListMenuView("SETTINGS");
            ListMenuView menu3 = this.menu3 as ListMenuView;
            menu3.title.Text = Properties.Resources.SharedFoldersString;
            menu3.BackButton.Visibility = Visibility.Visible;
            menu3.BackButton.hitButton.Click += new RoutedEventHandler(this.OnBackButtonToMenu2);
            // Sharing controls are built only when users are active and Active Directory is off;
            // the HTTP switch below is added in every case.
            if (this.pApp.appSettings.UsersActive && !this.pApp.appSettings.UseActiveDirectory)
            {
                MenuSelectionSwitch menuSelectionSwitch1 = new MenuSelectionSwitch();
                menuSelectionSwitch1.title.Text = Properties.Resources.SharedFoldersString+": ";
                menuSelectionSwitch1.SetSwitch(this.pApp.appSettings.sharingAllowed);
                // Syncs the view data with the stored flag before the sharingAllowedVis bindings
                // below are created, so their visibility starts out matching the switch.
                this.settingsViewData.SetAllowSharing(this.pApp.appSettings.sharingAllowed, false);
                menuSelectionSwitch1.hitButton.Click += new RoutedEventHandler(this.OnSharingAllowed);
                menu3.scrollerPanel.Children.Add(menuSelectionSwitch1);
                this.makeSystemDiscoverySwitch = new MenuSelectionSwitch();
                this.makeSystemDiscoverySwitch.title.Text = Properties.Resources.EnableSystemDiscoveryString+": ";
                // The discovery switch, manage entry and allowed-users entry are bound to
                // sharingAllowedVis; the currently-sharing entry is not bound and is always shown.
                this.BindUserControlVisability(this.makeSystemDiscoverySwitch, "sharingAllowedVis");
                if (pApp.appSettings.sharingDiscovery)
                {
                    makeSystemDiscoverySwitch.SetSwitch(true);
                }
                else
                {
                    makeSystemDiscoverySwitch.SetSwitch(false);
                }
                this.makeSystemDiscoverySwitch.hitButton.Click += new RoutedEventHandler(this.OnSystemDiscoverySwitch);
                menu3.scrollerPanel.Children.Add(this.makeSystemDiscoverySwitch);
                MenuSelection menuSelection1 = new MenuSelection();
                this.BindUserControlVisability(menuSelection1, "sharingAllowedVis");
                menuSelection1.title.Text = Properties.Resources.ManageSharedFoldersString;
                menuSelection1.OnwardArrow.Visibility = Visibility.Visible;
                menuSelection1.hitButton.Click += new RoutedEventHandler(this.OnEditSharedFolders);
                menu3.scrollerPanel.Children.Add(menuSelection1);
                MenuSelection menuSelection2 = new MenuSelection();
                this.BindUserControlVisability(menuSelection2, "sharingAllowedVis");
                menuSelection2.title.Text = Properties.Resources.UsersAllowedtoShareFoldersString;
                menuSelection2.OnwardArrow.Visibility = Visibility.Visible;
                menuSelection2.hitButton.Click += new RoutedEventHandler(this.OnAllowedUsersforFolderSharing);
                menu3.scrollerPanel.Children.Add(menuSelection2);
                MenuSelection menuSelection4 = new MenuSelection();
                menuSelection4.title.Text = Properties.Resources.UsersCurentlySharingFoldersString;
                menuSelection4.hitButton.Click += new RoutedEventHandler(this.OnStackItemSelected);
                menuSelection4.hitButton.Click += new RoutedEventHandler(this.OnUserSharingItem);
                menu3.scrollerPanel.Children.Add(menuSelection4);
            }
            // Recreated each time the panel is built, so its state reflects the current
            // ApachiServerEnabled value.
            this.httpFileAccessSwitch = new MenuSelectionSwitch();
            this.httpFileAccessSwitch.title.Text =Properties.Resources.HttpFileAccessString+": ";
            this.httpFileAccessSwitch.SetSwitch(this.pApp.appSettings.ApachiServerEnabled);
            this.httpFileAccessSwitch.hitButton.Click += new RoutedEventHandler(this.OnHttpFileAccessSwitch);
            menu3.scrollerPanel.Children.Add(this.httpFileAccessSwitch);
            // Slides menu3 in over menu2.
            this.SlideLeft(this.menu3);
        }
    }
}

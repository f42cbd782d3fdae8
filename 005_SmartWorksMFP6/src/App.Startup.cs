using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Threading;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// The start of the kiosk: the state App's other parts use and never create, and the
    /// Startup handler (wired in App.xaml) that loads it and shows the first screen.
    /// </summary>
    public partial class App : Application
    {
        // users of the station (empty until LoadUsers reads them)
        public Users users = new Users();

        // printer
        public PrinterStatus printerStatus = new PrinterStatus();
        public PrinterMacInfo printerMacInfo = new PrinterMacInfo();

        // folders and files, set from the settings folder at the start
        public string SWlogPath;
        public string usersFolder;
        public string printersFolder;
        public string restrictedScanFolder;
        public string backupFolder;
        public string AppSettingPath;
        public string browserTempFolder;

        // start and end
        public bool startupOk;
        private bool endAppCalled;
        public static bool restartRequired;

        // USB drives and scanner connection
        private UsbMonitor usbMon;
        public string usbDriveStr = "";

        // timers (UITimer is in App.cs)
        private DispatcherTimer scannerTimer;
        private DispatcherTimer printerTimer;

        // events
        public event OnChangeUserDelegate ChangeUserEvent;
        public event ChangeLanguageEventDelegate ChangeLanguageEvent;
        public event ChangeAvailableFunctionsEventDelegate ChangeFunctionsEvent;
        public event ChangePresetEvent ChangePresetEvent;
        public event ChengeThemeDelegate ChangeThemeEvent;
        public event PrinterStatusChange OnChangePrinterStatus;
        public event OnChangePrinterMonitoring OnChangePrinterMonitorOn;
        public event OnScannerStatusChanged scannerStatusChangedEvent;
        public event ScannerConnectedEvent scannerConnectedEvent;
        public event ScannerDisconnectedEvent scannerDisconnectedEvent;
        public event USBDriveConnectedDelegate usbDriveConnected;
        public event USBDriveRemovedDelegate usbDriveRemoved;
        public event PrinterHelpVisibilityChangedDelegate printerHelpVisChanged;
        public event PreviewNextPageEvent previewNextPageEvent;
        public event UpdatePreviewEvent updatePreview;
        public event ProfileTargetScanned ProfileTargetScanComplete;

        /// <summary>
        /// Arguments: /embedded runs the kiosk as the embedded station (full screen, restricted
        /// folders); /enablefadgi (embedded only) allows FADGI scanning; /reinstate restores the
        /// settings saved before a system update; /defenderupd (embedded only) offers the security
        /// update. An embedded station whose language was never set runs the setup pages first.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            SetupUnhandledExceptionHandling();

            SetEmbedded(e.Args.Contains("/embedded"));
            CheckForFADGI();

            // folders
            settingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SmartWorks MFP6");
            startuplog = Path.Combine(settingsFolder, "Startup.log");
            SWlogPath = Path.Combine(settingsFolder, "SWLog.log");
            usersFolder = Path.Combine(settingsFolder, "Users");
            printersFolder = Path.Combine(settingsFolder, "Printers");
            backupFolder = Path.Combine(settingsFolder, "usersBackup");
            Directory.CreateDirectory(backupFolder);    // with the settings folder above it
            restrictedScanFolder = "D:\\MFP\\";
            browserTempFolder = Path.Combine(Path.GetTempPath(), "SmartWorks MFP6 Browser");
            appDefaultScanPath = Path.GetTempPath();
            SWLog.WriteEntry(startuplog, "**********Starting App************", true);

            // timers
            UITimer = new DispatcherTimer();
            UITimer.Tick += OnTimerTick;
            scannerTimer = new DispatcherTimer();
            scannerTimer.Tick += OnScannerTick;
            printerTimer = new DispatcherTimer();

            // program settings, then the language and the presets in it
            appSettings = new AllUsersSettings();
            LoadProgamSettings();
            CheckCustomPaperSizes();
            LoadCurrentPrinterInfo();
            UpdateUILanguage(appSettings.lang);
            ResetPresets();

            // the engine (reads the scanner calibration)
            taltaDor = new TaltaDor();
            taltaDor.Init(settingsFolder);
            startupOk = true;

            // users, e-mail directory, a current preset for the scanner poll; without user
            // accounts the Default user is current, a new one until Default.xml is saved
            LoadUsers(true);
            if (!appSettings.UsersActive && currentUser == null)
            {
                currentUser = new User();
            }
            if (appSettings.UseActiveDirectory)
            {
                LoadEmailDirectory();
            }
            // SetCurrentPreset looks among the current user's presets; with user accounts no one is
            // logged on yet, so the default scan preset is taken whoever saved it (ResetCurrentPreset's
            // colour preset when it is gone)
            if (currentUser != null)
            {
                SetCurrentPreset(appSettings.defaultPresetNameSCAN, PresetType.SCAN_PRESET);
            }
            else
            {
                currentPreset = new Preset(GetPresetAdmin(appSettings.defaultPresetNameSCAN, PresetType.SCAN_PRESET)
                    ?? GetPresetAdmin(SmartWorks_MFP6.Properties.Resources.PresetColorMixedString, PresetType.SCAN_PRESET));
            }

            CheckForGhostScript();

            // scanner and USB drives
            usbMon = new UsbMonitor();
            usbMon.UsbChange += OnUsbChange;
            usbMon.Start();
            scannerConnectedEvent += OnScannerConnected;
            scannerDisconnectedEvent += OnScannerDisconected;
            InitialiseScanner();

            LoadPrinter();

            CheckNetworkDiscovery();
            // the station's MAC names it in the logs and in the remote admin folder
            UpdateMacAddress();

            // the usage log e-mail to the administrator, when one is due
            SendAutoLogAdminEmail();

            // remote management: on the LAN the admin service, its URL registered once for each
            // port; off site the admin folder, whose settings are taken in and the station's put back
            if (appSettings.remoteManagementActive && !appSettings.remoteManagerLANOnly)
            {
                GetAdminFilesFromServer();
                SendAdminFilesToServer();
            }
            else if (appSettings.remoteManagementActive)
            {
                string port = appSettings.remoteManagementPortNumber.ToString();
                if (appSettings.lastRemoteManagementPort != appSettings.remoteManagementPortNumber)
                {
                    if (appSettings.lastRemoteManagementPort != 0)
                    {
                        RemoveAdminAddress(appSettings.lastRemoteManagementPort.ToString());
                    }
                    SetAdminServerAddress(port);
                    appSettings.lastRemoteManagementPort = appSettings.remoteManagementPortNumber;
                }
                StartAdminService(port);
            }

            if (appSettings.ApachiServerEnabled)
            {
                StartApachiServer();
            }

            SmartWorks_MFP6.MainWindow mainWindow = new SmartWorks_MFP6.MainWindow();
            MainWindow = mainWindow;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            mainWindow.Show();
            LoadTheme(appSettings.theme, appSettings.themeBackground);
            CheckForUSBDrive();
            SetupUITimer();

            if (e.Args.Contains("/reinstate"))
            {
                Switcher.SwichToSystemSettings(MyViews.VIEW_REINSTATE_SYSTEM_SETTINGS);
            }
            else if (isEmbedded && e.Args.Contains("/defenderupd"))
            {
                Switcher.SwichToSystemSettings(MyViews.VIEW_DEFENDER_UPDATE);
            }
            else if (isEmbedded && !appSettings.langSet)
            {
                Switcher.SwichToSystemSettings(MyViews.VIEW_SYSTEM_SETUP_LANGUAGE);
            }
            else
            {
                Switcher.Switch(MyViews.VIEW_HOME_FORCED);
                ShowLogOn(false, true);
            }
        }
    }

    /// <summary>
    /// The USB monitor (App.usbMon). It watches Windows device changes through WMI; they arrive on
    /// another thread. A drive coming or going raises UsbChange (App.OnUsbChange). Each device
    /// change also looks for an imaging device (the device class of scanners) and tells App when one
    /// came or went, so a scanner switched on after the start is opened too (SetScannerActive tells
    /// it the scanner the start opened).
    /// </summary>
    internal class UsbMonitor
    {
        private const string ImagingDeviceClass = "{6bdd1fc6-810f-11d0-bec7-08002be2092f}";

        public event EventHandler UsbChange;

        private ManagementEventWatcher volumeWatcher;
        private ManagementEventWatcher deviceWatcher;
        private bool scannerPresent;

        public void Start()
        {
            try
            {
                volumeWatcher = new ManagementEventWatcher(new WqlEventQuery("SELECT * FROM Win32_VolumeChangeEvent WHERE EventType = 2 OR EventType = 3"));
                volumeWatcher.EventArrived += (s, e) => UsbChange?.Invoke(this, EventArgs.Empty);
                volumeWatcher.Start();

                deviceWatcher = new ManagementEventWatcher(new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2 OR EventType = 3"));
                deviceWatcher.EventArrived += OnDeviceChange;
                deviceWatcher.Start();
            }
            catch
            {
                // no device notifications without WMI
            }
        }

        public void SetScannerActive(bool on)
        {
            scannerPresent = on && IsImagingDevicePresent();
        }

        private void OnDeviceChange(object sender, EventArrivedEventArgs e)
        {
            bool present = IsImagingDevicePresent();
            if (present != scannerPresent)
            {
                scannerPresent = present;
                App app = (App)Application.Current;
                if (present)
                {
                    app.EnvokeScannerConnected();
                }
                else
                {
                    app.EnvokeScannerDisconnected();
                }
            }
        }

        private static bool IsImagingDevicePresent()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT DeviceID FROM Win32_PnPEntity WHERE ClassGuid = '" + ImagingDeviceClass + "'"))
                using (ManagementObjectCollection found = searcher.Get())
                {
                    return found.Count > 0;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}

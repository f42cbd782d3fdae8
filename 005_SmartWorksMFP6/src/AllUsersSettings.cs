/*
 * Holds the application-wide settings as public fields with their defaults. The areas covered
 * include logon and user mode, UI and paper sizes, scanning and presets, email, per-role
 * permissions, accounting, log email, remote management, update server, LDAP and colour-profiling
 * targets. The class has no methods, so its only behaviour is the field initialisers that run when
 * an instance is created. SaveSettings keeps one instance as its allUsersSettings field. Fields
 * without an initialiser take the language default: false, 0, null or an enum's zero value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace SmartWorks_MFP6
{
    public class AllUsersSettings
    {
        internal bool LogonUsesPin = true;
        internal bool LogonUsesName = true;

        public bool UsersActive = true;
        /// <summary>
        /// TimeOutMins is in minutes, so the default of 5 means five minutes.
        /// </summary>
        public int TimeOutMins = 5;
        public bool UseActiveDirectory;
        public bool slideMenus = true;


        /// <summary>
        /// No initialiser here, so directoryServicesType starts at the enum's zero value, and theme
        /// starts at 0.
        /// </summary>
        public DirecoryServicesType directoryServicesType;

        public int theme;
        public string themeBackground = "";
        public bool paperSizesTypeSetByAdminForPowerUsers = true;
        public bool paperSizesTypeSetByAdminForUsers = true;
        /// <summary>
        /// All five paper-size families are declared on one line as separate flags, and each starts
        /// enabled.
        /// </summary>
        public bool papersizesISOActive = true, papersizesARCHActive = true, papersizesANSIActive = true, papersizesCUSTOMActive = true, papersizesJISBActive = true;

        public bool carouselCopyActive = true;
        public bool carouselScanToPCActive = true;
        public bool carouselScanToUSBActive = true;
        public bool carouselCopyAndArchiveActive = true;
        public bool carouselPrintActive = true;
        public bool carouselEditActive = true;
        public bool carouselHelpActive = true;
        public bool allowPrinterHelp = true;

        /// <summary>
        /// The tolerance is in inches while autoCropSizemm is in millimetres. The default 0.1 inch
        /// is about 2.54 mm, and the crop default is 4 mm.
        /// </summary>
        public double autoToPaperSizeToleranceInches = 0.1;
        public int autoCropSizemm = 4;

        public bool setsOn = true;
        /// <summary>
        /// Each default flag and its matching live flag are independent fields with their own
        /// initial values: batch mode false/true, preview true/true, keep preview false/true.
        /// </summary>
        public bool defaultBatchModeOn;
        public bool batchModeOn = true;
        public bool previewOn = true;
        public bool defaultPreviewModeOn = true;
        public bool defaultKeepPreview;
        public bool keepPreview = true;
        public int scanSpeed = 2;
        public bool scanEjectRear = true;
        public bool useScannerAutoSize = false;
        public bool AllowPresetsSetByAdminForUsers = true;
        public bool useAutoDeskew = true;

        /// <summary>
        /// The default preset names come from Properties.Resources when the instance is
        /// constructed. They therefore follow the resource culture in effect at that moment and are
        /// not updated if the culture changes later.
        /// </summary>
        public string defaultPresetNameCOPY = Properties.Resources.ColorCadString;
        public string defaultPresetNameSCAN = Properties.Resources.ColorCadString;
        public string defaultPresetNameCopyArchive = Properties.Resources.ColorCadString;
        public string defaultPresetNamePrint = Properties.Resources.PresetPrintString;
        public string defaultLongScanPresetName = Properties.Resources.ColorScanLongString;

        public bool usesMM = true;
        public string lang = "en-US";
        /// <summary>
        /// Each of the six custom sizes is its own new object, so changing one never alters
        /// another.
        /// </summary>
        public userPaperSizeMM userSize1 = new userPaperSizeMM();
        public userPaperSizeMM userSize2 = new userPaperSizeMM();
        public userPaperSizeMM userSize3 = new userPaperSizeMM();
        public userPaperSizeMM userSize4 = new userPaperSizeMM();
        public userPaperSizeMM userSize5 = new userPaperSizeMM();
        public userPaperSizeMM userSize6 = new userPaperSizeMM();
        public bool langSet;
        public bool emailDetailsSet;
        public bool useCarousel = true;
        public string defaultScanFolder = "";
        public bool printerStatusMonitoring = true;
        /// <summary>
        /// The polling intervals use different units: printer status every 2 seconds, the job log
        /// every 5 minutes.
        /// </summary>
        public int printerPollingSecs = 2;
        public int jobLogPollingMins = 5;
        public string SMTPSever = "";
        public string DefaultEmailAddress = "";
        public string DefaultEmailSec = "";
        public string DefaultEmailMessageBlock = Properties.Resources.ScanString + " (SmartWorks MFP6)";
        public string DefaultEmailSubject = Properties.Resources.ScanString + " (SmartWorks MFP6)";
        public bool DefaultMaxAttachAutoReduce = true;
        public int DefaultEmailMaxAttachSizeMB = 10;
        public bool DefaultEmailSetForUsers = true;
        public bool DefaultEmailSetForPowerUsers = true;
        public bool DefaultEmailUseSSL = true;
        /// <summary>
        /// 587 is the usual SMTP submission port, and DefaultEmailUseSSL above defaults to true to
        /// match it.
        /// </summary>
        public int SMTPSeverPort = 587;
        public string DefaultEmailDomain = "";
        public string DefaultEmailUser = "";
        public bool DefaultEmailPasswordStored = true;

        /// <summary>
        /// Each of the three quality objects is built from its own QUALITY_SETTING value, giving
        /// separate low, standard and high settings.
        /// </summary>
        public ScanQualtitySettings scanQualitySettingLow = new ScanQualtitySettings(QUALITY_SETTING.QUALITY_LOW);
        public ScanQualtitySettings scanQualitySettingStandard = new ScanQualtitySettings(QUALITY_SETTING.QUALITY_STANDARD);
        public ScanQualtitySettings scanQualitySettingHigh = new ScanQualtitySettings(QUALITY_SETTING.QUALITY_HIGH);

        /// <summary>
        /// Most features carry three flags, one each for Users, PowerUsers and the NoUsers mode.
        /// All default to true, so everything is allowed until a flag is cleared.
        /// </summary>
        public bool allowSavePresetsForUsers = true;
        public bool allowSavePresetsNoUsers = true;
        public bool allowSavePresetsForPowerUsers = true;
        public bool allowFolderSelectionForUsers = true;
        public bool allowFolderSelectionNoUsers = true;
        public bool allowFolderSelectionForPowerUsers = true;
        public bool allowChangeFileNameForUsers = true;
        public bool allowChangeFileNameNoUsers = true;
        public bool allowChangeFileNameForPowerUsers = true;
        public bool allowAutoDectectUSBStickForUsers = true;
        public bool allowAutoDectectUSBStickForPowerUsers = true;
        public bool allowAutoDectectUSBStickNoUsers = true;
        public bool allowEmailForUsers = true;
        public bool allowEmailForPowerUsers = true;
        public bool allowEmailNoUsers = true;
        public bool allowCloudUploadForUsers = true;
        public bool allowCloudUploadForPowerUsers = true;
        public bool allowCloudUploadNoUsers = true;
        public bool allowCloudDownloadForUsers = true;
        public bool allowCloudDownloadForPowerUsers = true;
        public bool allowCloudDownloadNoUsers = true;

        public bool allowDropBoxForNoUsers = true;
        public bool allowDropBoxForUsers = true;
        public bool allowDropBoxForPowerUsers = true;
        public bool allowBoxForNoUsers = true;
        public bool allowBoxForUsers = true;
        public bool allowBoxForPowerUsers = true;

        public bool allowUserFolderListNetworkLocationsForUsers = true;
        public bool allowUsersFolderListNetworkLocationsForNoUsers = true;
        public bool allowUserFolderListNetworkLocationsForPowerUsers = true;
        public bool allowProgramPreferencesForPowerUsers = true;

        /// <summary>
        /// These four allow-flags exist only for power users and have no Users or NoUsers
        /// counterparts.
        /// </summary>
        public bool allowPrinterSettingsForPowerUsers = true;
        public bool allowScannerSettingsForPowerUsers = true;
        public bool allowFileSettingsForPowerUsers = true;
        public bool allowPresetSettingsForPowerUsers = true;
        public string defaultNetworkServer = "";
        public string defaultNetworkScanFolder = "";
        public string defaultUserCredenatialsName = "";
        public string defaultUserCredentialsPasswordSec = "";
        public string defaultUserCredentialsDomain = "";

        public int jobNumber = 0;
        public bool allowLocalFolderBrowsing = true;
        public bool isDefaultScanFolderNetwork;
        public folderShareType defaultFoldershareType;

        public string lastMACAddress = "";

        /// <summary>
        /// Each accounting item pairs an On flag with a string. All On flags start false and all
        /// strings start empty.
        /// </summary>
        public bool accountingOn;
        public bool accountingAccountIDOn;
        public string accountingAccountIDStr = "";
        public bool accountingDepartmentOn;
        public string accountingDepartmentStr = "";
        public bool accountingProjectNumberOn;
        public string accountingProjectNumberStr = "";
        public bool accountingOrderNumberOn;
        public string accountingOrderNumberStr = "";
        public bool accountingCustomerIDOn;
        public string accountingCustomerIDStr = "";
        public bool accountingJobNumberOn;
        public string accountingJobNumberIDStr = "";
        public bool accountingCommentOn;
        public string accountingCommentStr = "";

        public bool noUsersAdminPasswordOn;
        public string noUsersAdminPasswordSec = "";
        /// <summary>
        /// Both byte arrays stay null until assigned, so any code reading them has to handle null.
        /// </summary>
        public byte[] sNoUsersAdminPassword = null;
        public byte[] sNoUsersAdminSalt = null;

        public string psec = "";

        public bool UseLogInfoToEmail;
        public bool AutoEmailLogs;
        public int LogEmailInfoFrequency;
        public string LastLogInfoEmailDate = "";
        public string InfoEmailServer = "";
        public string InfoFromEmailAddress = "";
        /// <summary>
        /// InfoEmailServerPort is a string, unlike SMTPSeverPort, which is an int.
        /// </summary>
        public string InfoEmailServerPort = "";
        public string InfoEmailPasswordSec = "";
        public string InfoEmailDomain = "";
        public string InfoEmailUser = "";
        public bool useSSLInfoEmail = true;
        public bool InfoEmailPrinterWarnings = true;
        public bool InfoPrinterWarningLowInkOn = true;
        public bool InfoPrinterWarningMediaOn;
        public int repeatEmailDays = 5;

        public string lastUsedScanner = "";

        public bool remoteManagementActive = false;
        /// <summary>
        /// The configured port defaults to 44444, while lastRemoteManagementPort starts at 0 until
        /// something records a value.
        /// </summary>
        public int remoteManagementPortNumber = 44444;
        public bool remoteManagerLANOnly = true;
        public int lastRemoteManagementPort = 0;
        public string remoteAdminNetworkFolderServerName = "";
        public string remoteAdminNetworkFolderSubFolderName = "";
        public string remoteAdminFolderCredenatialsName = "";
        public string remoteAdminFolderCredentialsPasswordSec = "";
        public string remoteAdminFolderCredentialsFolderDomain = "";

        public bool sharingAllowed = false;
        public bool sharingDiscovery = false;

        /// <summary>
        /// Both update enums have no initialiser, so they start at their zero values.
        /// </summary>
        public ONLINEUPDATE onlineupdate;
        public ONLINEUPDATE_LOCATION onlineupdateLocation;

        public string updateServerName = "";
        public string updateServerFolder = "";
        public string updateServerCredenatialsName = "";
        public string updateServerCredentialsPasswordSec = "";
        public string updateServerCredentialsDomain = "";


        public bool ApachiServerEnabled;
        public string ldapServer = string.Empty;
        public string ldapdomain = string.Empty;
        /// <summary>
        /// 389 is the standard plain LDAP port. Nothing in this class changes it when ldapUseSSL is
        /// set to true.
        /// </summary>
        public int ldapPort = 389;
        public bool ldapUseSSL;
        public string ldapUserFieldString = string.Empty;
        public string ldapUserSearchFieldsString = string.Empty;
        public string ldapUserClassString = string.Empty;
        public string ldapEmailFieldString = string.Empty;
        public string ldapHomeDirectoryField = string.Empty;
        public string lastUsedRefFile = string.Empty;

        /// <summary>
        /// Each profiling target (dl1, it8, it8_2) has the same group of settings: a scan width,
        /// scan height and y offset, a grey background colour, and luma and colouration tolerances.
        /// </summary>
        public int dl1ScanWidthInmm = 250;
        public int dl1ScanHeightInmm = 280;

        public int dl1yoffset = 90;

        /// <summary>
        /// The dl1 grey background defaults to RGB 90,90,90, with both tolerances at 20.
        /// </summary>
        public int dl1GreyBackgroundR = 90;
        public int dl1GreyBackgroundG = 90;
        public int dl1GreyBackgroundB = 90;
        public int dl1GreyBackgroundLumaTolerance = 20;
        public int dl1GreyBackgroundColourationTolerance = 20;

        public int lastUsedProfilingTarget = 0;

        public int it8ScanWidthInmm = 210;
        public int it8yoffset = 50;
        public int it8ScanHeightInmm = 250;

        /// <summary>
        /// The it8 target defaults to a darker grey, 80,80,80, than the other two targets.
        /// </summary>
        public int it8GreyBackgroundR = 80;
        public int it8GreyBackgroundG = 80;
        public int it8GreyBackgroundB = 80;
        public int it8GreyBackgroundLumaTolerance = 20;
        public int it8GreyBackgroundColourationTolerance = 20;

        /// <summary>
        /// it8_2 uses a square 254 by 254 scan area.
        /// </summary>
        public int it8_2ScanWidthInmm = 254;
        public int it8_2ScanHeightInmm = 254;
        public int it8_2yoffset = 40;

        public int it8_2GreyBackgroundR = 90;
        public int it8_2GreyBackgroundG = 90;
        public int it8_2GreyBackgroundB = 90;
        public int it8_2GreyBackgroundLumaTolerance = 20;
        public int it8_2GreyBackgroundColourationTolerance = 20;

        /// <summary>
        /// lastUsedCalibrationType is internal and starts as UNKNOWN until a calibration type is
        /// recorded.
        /// </summary>
        internal COLOUR_CALIBRATION_TYPE lastUsedCalibrationType = COLOUR_CALIBRATION_TYPE.UNKNOWN;

        public bool saveUserXMLInfo;
    }
}

/*
 * Declares shared value types and enums for paper sizes, presets, colour and file formats, users,
 * shutdown and update options, views and status flags, with no logic or state. Enum members
 * without an explicit value take the previous value plus one, starting at 0, so inserting or
 * reordering a member shifts every later number wherever those numbers are stored or compared.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// A struct, so assignment copies both doubles; a default instance has width and length 0.
    /// </summary>
    public struct userPaperSizeMM
    {
        public double width;
        public double length;
    }

    /// <summary>
    /// Numbered from 0 in order: PVIEW_SET_FILE_TYPE is 0, PVIEW_SET_PRESET 1, and
    /// PVIEW_SET_PRINT_JUSTIFCAION ends at 11.
    /// </summary>
    public enum PARAMETERS_VIEWS
    {
        PVIEW_SET_FILE_TYPE = 0,
        PVIEW_SET_PRESET,
        PVIEW_SET_QUALITY,
        PVIEW_SET_PAPER_SIZE,
        PVEIW_SET_NUM_COPIES,
        PVEIW_SET_PRINT_SCALE,
        PVIEW_SET_SCAN_PRESET_SCAN_RESOLUTION,
        PVIEW_SET_SCAN_PREFIX,
        PVIEW_SET_JPG_QUALITY,
        PVIEW_SET_PROGRAM_TIME_OUT,
        PVIEW_SET_PROGRAM_LANGUAGE,
        PVIEW_SET_PRINT_JUSTIFCAION,
    }

    /// <summary>
    /// FACTORY_PRESET is 0, GLOBAL_PRESET 1 and USER_PRESET 2, so default(PresetLevel) is
    /// FACTORY_PRESET.
    /// </summary>
    public enum PresetLevel
    {
        FACTORY_PRESET,
        GLOBAL_PRESET,
        USER_PRESET
    }

    public struct InkLevel
    {
        /// <summary>
        /// Both fields are strings, so a level must be parsed before any numeric comparison.
        /// </summary>
        public string cartridgeName;
        public string level;
    }

    /// <summary>
    /// Mirrors the Win32 LASTINPUTINFO structure; Sequential keeps cbSize before dwTime, and Win32
    /// requires cbSize to hold the structure size, 8 bytes here, before the call fills dwTime with
    /// a tick count in milliseconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct LASTINPUTINFO
    {
        public uint cbSize;
        public uint dwTime;
    }

    public enum scanToType
    {
        ScanTo_Disc,
        ScanTo_USB
    }

    public enum folderShareType
    {
        Windows_share,
        FTP_share,
        FTP_ssl_share
    }

    /// <summary>
    /// Email setup file defination.
    /// </summary>
    public struct EmailSetup
    {
        /// <summary>
        /// default(EmailSetup) has null strings and lists, Port 0 and SSL false.
        /// </summary>
        public string Host;
        public string Domain;
        public int Port;
        public string User;
        public string Password;
        public bool SSL;
        public string FromAddress;
        public string FromName;
        /// <summary>
        /// The lists are reference fields, so copying the struct shares the same List instances
        /// instead of duplicating them.
        /// </summary>
        public List<string> To;
        public List<string> Cc;
        public List<string> Bcc;
        public string Subject;
        public string Body;
        public List<string> Attachments;
    }

    /// <summary>
    /// COPY_PRESET is fixed at 0 and the rest follow, ending with FADGI_PRESET at 6.
    /// </summary>
    public enum PresetType
    {
        COPY_PRESET=0,
        SCAN_PRESET,
        COPY_AND_ARCHIVE_PRESET,
        PRINT_PRESET,
        EDIT_PRESET,
        LONG_SCAN_PRESET,
        FADGI_PRESET
    }

    public enum ColourMode
    {
        Colour,
        Greyscale,
        BlackAndWhite,
        Auto
    }
    /// <summary>
    /// Numbered from PDF at 0 to MPDFEnc at 9.
    /// </summary>
    public enum InternalFileType
    {
        PDF,
        JPG,
        TIFF,
        MPDF,
        PDFA,
        DWF,
        RAW_TIF,
        MTIFF,
        PDFEnc,
        MPDFEnc
    }

    public enum UserLevel
    {
        Administrator,
        PowerUser,
        User,
        NoLogin,
        restricted
    }

    /// <summary>
    /// Starts at 1, so default(CloudServiceFunction) is 0, which matches no member; the same holds
    /// for CloudServiceName below, where CSN_BOX is 3.
    /// </summary>
    public enum CloudServiceFunction
    {
        CSF_UPLOAD = 1,
        CSF_DOWNLOAD
    }

    public enum CloudServiceName
    {
        CSN_ANY = 1,
        CSN_DROPBOX,
        CSN_BOX,
    }

    public enum UserType
    {
        LocalUserType,
        ActiveDirectoryUserType
    }

    public enum DirecoryServicesType
    {
        AD,
        LDAP
    }

    public enum MonoMode
    {
        Threshold,
        Adaptive
    }

    public enum PrintQuality
    {
        PRINTQUALITY_DEFAULT = 0,
        PRINTQUALITY_FINE,
        PRINTQUALITY_QUICK,
        PRINTQUALITY_CUSTOM
    }

    /// <summary>
    /// All three values are explicit, so reordering the members keeps LEFT 0, CENTER 1 and RIGHT 2.
    /// </summary>
    public enum PrintJustification
    {
        PRINT_JUSTIFY_LEFT=0,
        PRINT_JUSTIFY_CENTER=1,
        PRINT_JUSTIFY_RIGHT=2,
    }

    /// <summary>
    /// Fourteen members, SHUTDOWN_RESET at 0 through SHUTDOWN_RESET_SYSTEM at 13.
    /// </summary>
    public enum EMBEDDED_SHUT_DOWN
    {
        SHUTDOWN_RESET,
        SHUTDOWN_POWER_OFF,
        SHUTDOWN_REBOOT_NORMAL,
        SHUTDOWN_REBOOT_SERVICE,
        SHUTDOWN_STANDBY,
        SHUTDOWN_DO_NOTHING,
        SHUTDOWN_RESTART_PROGRAM,
        SHUTDOWN_CHANGE_LANGUAGE,
        SHUTDOWN_LOGOFF,
        SHUTDOWN_CMD_SHELL,
        SHUTDOWN_WINDOWS_DEFENDER_UPDATE,
        SHUTDOWN_UPDATE_ONLINE,
        SHUTDOWN_ENABLE_FEATURE,
        SHUTDOWN_RESET_SYSTEM,
    }

    /// <summary>
    /// Names are lower case, so ToString gives text such as defenderonly and a case-sensitive
    /// Enum.Parse accepts only that casing.
    /// </summary>
    public enum ONLINEUPDATE
    {
        disabled,
        defenderonly,
        image,
        local,
    }

    public enum ONLINEUPDATE_LOCATION
    {
        WEB_SERVER,
        INTERNAL_SERVER,
    }

    /// <summary>
    /// Runs from PAPER_SIZE_AUTO_SIZE at 0 to PAPER_SIZE_JIS_B5L at 58; most sizes are pairs whose
    /// L-suffixed member directly follows its base, for example PAPER_SIZE_A0 is 3 and
    /// PAPER_SIZE_A0L is 4, while the six custom entries stand alone at 41 to 46.
    /// </summary>
    public enum PAPER_SIZE_REF
    {
        PAPER_SIZE_AUTO_SIZE = 0,
        PAPER_SIZE_FULL_WIDTH,
        PAPER_SIZE_AUTO_TO_PAPER_WIDTH,
        PAPER_SIZE_A0,
        PAPER_SIZE_A0L,
        PAPER_SIZE_A1,
        PAPER_SIZE_A1L,
        PAPER_SIZE_A2,
        PAPER_SIZE_A2L,
        PAPER_SIZE_A3,
        PAPER_SIZE_A3L,
        PAPER_SIZE_A4,
        PAPER_SIZE_A4L,
        PAPER_SIZE_B0,
        PAPER_SIZE_B0L,
        PAPER_SIZE_ANSI_A,
        PAPER_SIZE_ANSI_AL,
        PAPER_SIZE_ANSI_B,
        PAPER_SIZE_ANSI_BL,
        PAPER_SIZE_ANSI_C,
        PAPER_SIZE_ANSI_CL,
        PAPER_SIZE_ANSI_D,
        PAPER_SIZE_ANSI_DL,
        PAPER_SIZE_ANSI_E,
        PAPER_SIZE_ANSI_EL,
        PAPER_SIZE_ANSI_Eplus,
        PAPER_SIZE_ANSI_EplusL,
        PAPER_SIZE_ARCH_A,
        PAPER_SIZE_ARCH_AL,
        PAPER_SIZE_ARCH_B,
        PAPER_SIZE_ARCH_BL,
        PAPER_SIZE_ARCH_C,
        PAPER_SIZE_ARCH_CL,
        PAPER_SIZE_ARCH_D,
        PAPER_SIZE_ARCH_DL,
        PAPER_SIZE_ARCH_E,
        PAPER_SIZE_ARCH_EL,
        PAPER_SIZE_ARCH_E1,
        PAPER_SIZE_ARCH_E1L,
        PAPER_SIZE_ARCH_30X42,
        PAPER_SIZE_ARCH_42X30,
        PAPER_SIZE_CUSTOM1,
        PAPER_SIZE_CUSTOM2,
        PAPER_SIZE_CUSTOM3,
        PAPER_SIZE_CUSTOM4,
        PAPER_SIZE_CUSTOM5,
        PAPER_SIZE_CUSTOM6,
        PAPER_SIZE_JIS_B0,
        PAPER_SIZE_JIS_B0L,
        PAPER_SIZE_JIS_B1,
        PAPER_SIZE_JIS_B1L,
        PAPER_SIZE_JIS_B2,
        PAPER_SIZE_JIS_B2L,
        PAPER_SIZE_JIS_B3,
        PAPER_SIZE_JIS_B3L,
        PAPER_SIZE_JIS_B4,
        PAPER_SIZE_JIS_B4L,
        PAPER_SIZE_JIS_B5,
        PAPER_SIZE_JIS_B5L
    }

    /// <summary>
    /// AUTO_GROUP is 0 and JIS_B is 5; ScalePapersChanged passes a value of this type beside each
    /// PAPER_SIZE_REF.
    /// </summary>
    public enum PAPER_GROUP_REF
    {
        AUTO_GROUP = 0,
        ISO,
        ANSI,
        ARCH,
        CUSTOM_GROUP,
        JIS_B
    }

    /// <summary>
    /// IVEC_PRINT_PURPOSE definition.
    /// </summary>
    public enum IVEC_PRINT_PURPOSE
    {
        /// <summary>
        /// Values are explicit, so they stay fixed if members are reordered; the same holds for
        /// IVEC_PRINT_COLOUR_MODE.
        /// </summary>
        IVEC_PP_AUTO = 0,
        IVEC_PP_PHOTO = 1,
        IVEC_PP_CAD = 2,
        IVEC_PP_FLUORESCENCE = 3,
    }

    /// <summary>
    /// IVEC_PRINT_COLOUR_MODE definition.
    /// </summary>
    public enum IVEC_PRINT_COLOUR_MODE
    {
        IVEC_CM_AUTO = 0,
        IVEC_CM_MONOCHROME = 1,
        IVEC_CM_COLOUR = 2,
    }

    public enum RENDERING_INTENT
    {
        COLORIMETRIC = 0,
        ABSOLUTE,
    }

    public enum APP_STATUS
    {
        APP_STATUS_READY = 0,
        APP_STATUS_BUSY,
    }


    public enum GO_BUTTON_STATUS
    {
        GO_BUTTON_DISABLE,
        GO_BUTTON_READY,
        GO_BUTTON_BUSY,
    }

    /// <summary>
    /// QUALITY_LOW is fixed at 0 and QUALITY_LONG_SCAN_300DPI ends at 4.
    /// </summary>
    public enum QUALITY_SETTING
    {
        QUALITY_LOW=0,
        QUALITY_STANDARD,
        QUALITY_HIGH,
        QUALITY_LONG_SCAN,
        QUALITY_LONG_SCAN_300DPI,
    }

    /// <summary>
    /// UNKNOWN is last, at 4, so default(COLOUR_CALIBRATION_TYPE) is FADGI_SPECIAL_PROFILE_IT8, not
    /// UNKNOWN.
    /// </summary>
    public enum COLOUR_CALIBRATION_TYPE
    {
        FADGI_SPECIAL_PROFILE_IT8 = 0,
        IT8_FADGI_PROFILE,
        IT8_2_FADGI_PROFILE,
        DL1_SCANNER_PROFILE,
        UNKNOWN
    }


    /// <summary>
    /// Thirty-five members numbered 0 to 34; VIEW_NO_VIEW is 0 and so is the default value.
    /// </summary>
    public enum MyViews
    {
        VIEW_NO_VIEW = 0,
        VIEW_HOME,
        VIEW_HOME_FORCED,
        VIEW_SCAN_TO_FILE,
        VIEW_SCAN_TO_FADGI,
        VIEW_SCAN_TO_PRINT,
        VIEW_COPY_AND_ARCHIVE,
        VIEW_PRINT_FILE,
        VIEW_SETTINGS_HOME,
        VIEW_PREVIEW,
        VIEW_HELP,
        VIEW_PRINTER_HELP,
        VIEW_PRINTER_ERROR_HELP,
        VIEW_PRINTERS_UI,
        VIEW_REINSTATE_SYSTEM_SETTINGS,
        VIEW_DEFENDER_UPDATE,
        VIEW_SYSTEM_SETUP_LANGUAGE,
        VIEW_SYSTEM_SETUP_TIME_DATE,
        VIEW_SYSTEM_SETUP_TIME_ZONE,
        VIEW_SYSTEM_SETUP_IP,
        VIEW_SYSTEM_SETUP_PRINTER,
        VIEW_SYSTEM_SETUP_IMPORT_APP_SETTINGS,
        VIEW_SYSTEM_SETUP_IMPORT_PRESETS,
        VIEW_SYSTEM_SETUP_IMPORT_USERS,
        VIEW_SYSTEM_SETUP_IMPORT_ALL,
        VIEW_SCANNER_CALIBRAION_THEN_IT8_PROFILE,
        VIEW_SCANNER_CALIBRAION_THEN_IT8_2_PROFILE,
        VIEW_SCANNER_CALIBRAION_THEN_DL1_PROFILE,
        VIEW_FADGI_CALIBRATION_SELECTION,
        VIEW_DL1_CALIBRATE_INSERT_TARGET,
        VIEW_DL1_CALIBRATE_SCAN,
        VIEW_IT8_CALIBRATE_INSERT_TARGET,
        VIEW_IT8_CALIBRATE_FADGI_SCAN,
        VIEW_IT8_2_CALIBRATE_INSERT_TARGET,
        VIEW_IT8_2_CALIBRATE_FADGI_SCAN,
    }

    public enum MyPageViews
    {
        NO_VIEW = 0,
        HARDWARE_BAR_VIEW,
        PREVIEW_VIEW,
        FADGI_SETUP,
    }

}

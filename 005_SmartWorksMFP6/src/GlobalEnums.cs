namespace SmartWorks_MFP6
{
    /// <summary>
    /// PRINTER_STATUS_DETAIL State of printer.
    /// </summary>
    public enum PRINTERSTATUS_DETAIL
    {
        /// <summary>
        /// PRINTER_STATUS_DETAIL_NONE 
        /// </summary>
        PRINTER_STATUS_DETAIL_NONE = 0,
        /// <summary>
        /// MFP217WPrnStatus_DeviceBusy
        /// </summary>
        PRINTER_DETAIL_STATUS_DEVICE_BUSY,
        /// <summary>
        /// MFP217WPrnStatus_DoorOpen
        /// </summary>
        PRINTER_DETAIL_STATUS_DOOR_OPEN,
        /// <summary>
        /// MFP217WPrnStatus_MediaEmpty
        /// </summary>
        PRINTER_DETAIL_STATUS_MEDIA_EMPTY,
        /// <summary>
        /// MFP217WPrnStatus_MediaJam
        /// </summary>
        PRINTER_DETAIL_STATUS_MEDIA_JAM,
        /// <summary>
        /// MFP217WPrnStatus_MarkSupplyAttention
        /// </summary>
        PRINTER_DETAIL_STATUS_MARK_SUPPLY_ATTENTION,
        /// <summary>
        /// General error
        /// </summary>
        PRINTER_DETAIL_STATUS_ATTENTION_REQUIRED,
        /// <summary>
        /// This value is set to 99 so it stays apart from the sequential detail codes, which run
        /// from zero to six.
        /// </summary>
        PRINTER_DETAIL_STATUS_DRIVER_MISMATCH = 99,
    }

    /// <summary>
    /// PRINTER_MAINTENANCE_TYPE
    /// </summary>
    public enum PRINTER_MAINTENANCE_TYPE
    {
        MAINTENANCE_NOZZLE_CHECK = 0,
        MAINTENANCE_AUTO_REGISTRATION,
        SIMPLE_AUTO_REGISTRATION,
        CALIBRATION,
        AUTO_REGISTRATION_DETAIL,
        LF_ADJUST,
        CLEANING_REGULAR,
        CLEANING_DEEP,
        CLEANING_CHOKE,
    }

    /// <summary>
    /// PRINTER_MAINTENANCE_STATUS.
    /// </summary>
    internal enum PRINTER_MAINTENANCE_STATUS
    {
        /// <summary>
        /// MAINTENANCE_STATUS_FAILED_CONNECTION
        /// </summary>
        MAINTENANCE_STATUS_FAILED_CONNECTION = 1,
        /// <summary>
        /// MAINTENANCE_STATUS_FAILED_JOB_ID
        /// </summary>
        MAINTENANCE_STATUS_FAILED_JOB_ID = 2,
        /// <summary>
        /// MAINTENANCE_STATUS_FAILED_UNSUPPORTED
        /// </summary>
        MAINTENANCE_STATUS_FAILED_UNSUPPORTED = 3,
        /// <summary>
        /// MAINTENANCE_STATUS_BUSY
        /// </summary>
        MAINTENANCE_STATUS_BUSY = 4,
        /// <summary>
        /// MAINTENANCE_STATUS_OPERATION_TEST_PRINT_FAILED
        /// </summary>
        MAINTENANCE_STATUS_OPERATION_TEST_PRINT_FAILED = 5,
        /// <summary>
        /// MAINTENANCE_STATUS_OPERATION_COMPLETE
        /// </summary>
        MAINTENANCE_STATUS_OPERATION_COMPLETE = 6,
        /// <summary>
        /// MAINTENANCE_STATUS_OPERATION_INCOMPLETE
        /// </summary>
        MAINTENANCE_STATUS_OPERATION_INCOMPLETE = 7,
    }

    /// <summary>
    /// Possible statuses about the generic printer used by the application.
    /// </summary>
    public enum PRINTERSTATUS
    {
        /// <summary>
        /// NO_PRINTER_SET is zero, so a status field that was never set reads as no printer.
        /// </summary>
        NO_PRINTER_SET = 0,
        SPOOLER_ONLY,
        SEARCHING_FOR_PRINTER,
        PRINTER_NOT_FOUND,
        PRINTER_FOUND,
        PRINTER_OFF_LINE,
        PRINTER_ON_LINE,
        PRINTER_INITIALISING,
        PRINTER_NEEDS_ATTENTION,
        PRINTER_CRITICAL_FAULT,
    }


    /// <summary>
    /// SCANNERSTATUS
    /// </summary>
    public enum SCANNERSTATUS
    {
        /// <summary>
        /// SCANNER_OPENING is zero and is therefore the default for a status field that was never
        /// set.
        /// </summary>
        SCANNER_OPENING = 0,
        SCANNER_OFF_LINE,
        SCANNER_ON_LINE_HAS_MEDIA,
        SCANNER_ON_LINE_NO_MEDIA,
        SCANNER_SCANNING,
        SCANNER_SCAN_COMPLETE,
        SCANNER_AWAITING_MEDIA,
        SCANNER_IN_CALS,
    }

    /// <summary>
    /// MPDF_STATUS
    /// </summary>
    public enum MPDF_STATUS
    {
        /// <summary>
        /// Scan next is zero; unknown is last and catches unrecognised input.
        /// </summary>
        MPDF_STATUS_SCAN_NEXT = 0,
        MPDF_STATUS_RESCAN,
        MDF_STATUS_COMPLETE,
        MDF_STATUS_CANCEL,
        MPDF_STATUS_UNKNOWN,
    }

    /// <summary>
    /// PRINT COPY_AND_ARCHIVE processing print status.
    /// </summary>
    public enum PRINT_SETS_STATUS
    {
        /// <summary>
        /// Print order modes sit between complete and cancel; unknown stays last.
        /// </summary>
        PRINT_SETS_SCAN_NEXT = 0,
        PRINT_SETS_RESCAN,
        PRINT_SETS_COMPLETE,
        PRINT_SETS_PRINT123,
        PRINT_SETS_PRINT321,
        PRINT_SETS_PRINT111,
        PRINT_SETS_PRINT333,
        PRINT_SETS_CANCEL,
        PRINT_SETS_UNKNOWN,
    }
}

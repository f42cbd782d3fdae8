namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Detail codes the printer's maintenance callback reports with an incomplete status.
    /// </summary>
    public enum PRINTER_MAINTENANCE_INCOMPLETE
    {
        PRINTER_MAINTENANCE_IN_PROGRESS,
        PRINTER_MAINTENANCE_TEST_PRINT_CANCELLED,
        PRINTER_MAINTENANCE_TEST_PRINT_FAILED,
        PRINTER_MAINTENANCE_TEST_PRINT_INCOMPLETE,
    }

    /// <summary>
    /// Errors of the scanner firmware file check; the check returns the value plus one (S1 to S5),
    /// and 0 for success.
    /// </summary>
    public enum FIRMWARE_SEC_ERR
    {
        FIRMWARE_SEC_ERR_OPEN_FAILED,
        FIRMWARE_SEC_ERR_NOT_SEC_FILE,
        FIRMWARE_SEC_ERR_FAILED_TO_GET_CRC,
        FIRMWARE_SEC_ERR_DEVICE_NOT_OPEN,
        FIRMWARE_SEC_ERR_SCANNER_NOT_ENGINEERED,
    }
}

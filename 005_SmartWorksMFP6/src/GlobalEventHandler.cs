/*
 * Declares the delegate types for application events about printer and scanner status, USB drives,
 * language, users, presets, themes and previews; they carry no state.
 */
namespace SmartWorks_MFP6
{
    public delegate void OnChangePrinterMonitoring();
    public delegate void PreviewNextPageEvent();
    public delegate void UpdatePreviewEvent();
    public delegate void ChangeAvailableFunctionsEventDelegate();
    public delegate void ChangePresetEvent();
    public delegate void ChangeLanguageEventDelegate();
    public delegate void OnChangeUserDelegate();
    public delegate void ScannerDisconnectedEvent();
    public delegate void ScannerConnectedEvent();
    public delegate void USBDriveConnectedDelegate();
    public delegate void USBDriveRemovedDelegate();
    public delegate void OnScannerStatusChanged(SCANNERSTATUS status, string autoWidthString);
    /// <summary>
    /// printerErrorCode defaults to 0; the compiler fills in that default at each call site that
    /// invokes the delegate without it.
    /// </summary>
    public delegate void PrinterStatusChange(PRINTERSTATUS status, PRINTERSTATUS_DETAIL detail, int printerErrorCode = 0);
    public delegate void PrinterHelpVisibilityChangedDelegate(bool vis);
    public delegate void CurrentPartialDownLoadComplete();
    public delegate void ChengeThemeDelegate();
    public delegate void ProfileTargetScanned();
    public delegate void ScanCompleteEvent();
}

namespace SmartWorks_MFP6.Views
{
    public delegate void AddUsersChangeDelegate();
    /// <summary>
    /// Gives both the input and the output paper, each with its group, so one call delivers a full
    /// scaling pair.
    /// </summary>
    public delegate void ScalePapersChanged(PAPER_SIZE_REF inPaper, PAPER_GROUP_REF inGroup, PAPER_SIZE_REF outPaper, PAPER_GROUP_REF outGroup);
}

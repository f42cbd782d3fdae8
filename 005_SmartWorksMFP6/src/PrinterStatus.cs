/*
 * Tracks a printer's status, status detail and error code together with the values from the
 * previous update. Each property setter moves the current value into the matching last field
 * before storing the new one. As a result, HasChanged compares the two most recent
 * SetPrinterStatus calls.
 */
namespace SmartWorks_MFP6 {
  public class PrinterStatus {
    public PRINTERSTATUS lastPrinterStatus;
    PRINTERSTATUS _currentPrinterStatus;
    PRINTERSTATUS_DETAIL _currentDetail;
    PRINTERSTATUS_DETAIL lastDetail;
    int _currentPrinterError;
    int lastPrinterError;

    public void SetPrinterStatus(PRINTERSTATUS status, PRINTERSTATUS_DETAIL detail, int printerError = 0) {
      currentPrinterStatus = status;
      currentDetail = detail;
      currentPrinterError = printerError;
    }

    /// <summary>
    /// For example, Set(A) then Set(B) gives last=A and current=B, so this returns true; calling
    /// Set(B) again gives last=B and current=B, so it returns false.
    /// </summary>
    public bool HasChanged() {
      if ((lastPrinterStatus != currentPrinterStatus) ||
          (lastDetail != currentDetail) ||
          (lastPrinterError != currentPrinterError)) {
        return true;
      } else {
        return false;
      }
    }

    public PRINTERSTATUS currentPrinterStatus {
      get { return _currentPrinterStatus; }
      set {
        lastPrinterStatus = _currentPrinterStatus;
        if (value != _currentPrinterStatus) {
          _currentPrinterStatus = value;
        }
      }
    }

    public PRINTERSTATUS_DETAIL currentDetail {
      get { return _currentDetail; }
      set {
        lastDetail = _currentDetail;
        _currentDetail = value;
      }
    }

    public int currentPrinterError {
      get { return _currentPrinterError; }
      set {
        lastPrinterError = _currentPrinterError;
        _currentPrinterError = value;
      }
    }
  }
}

using System.Collections.Generic;

namespace SmartWorks_MFP6 {
  /// <summary>
  /// Settings and last known state for one printer. Numeric and flag fields start with usable
  /// defaults. cartridgeInfo stays null until a list is assigned.
  /// </summary>
  public class PrinterInfo {

    /// <summary>
    /// spooler name and tray select parameters
    /// </summary>
    public string spoolerName = "";
    public bool hasBeenSeen = false;
    public string ipAddress = "";
    public int trayNumber = 1;
    public int numPrinterBins = 100;
    public bool printerHasOutputTrays = false; // OK, now rollfed printers (Toucan, KUP) might have an output bin which we need to expose to users...  TRUE if yes
    /// <summary>
    /// Read only when printerHasOutputTrays is true.
    /// </summary>
    public int outTray = 2;  // as you might guess, if the above "printerHasOutputTrays" is true, which tray number is it?
    public bool isUSB = true;  // if it's usb, no need for IP
    public bool hasMonitor = true;
    public string printerType = "";  // generic, roll, etc
    public bool hasStorage = false;
    public string lastIvecID = "";
    public bool supportsPhoto = false;
    public bool supportsCad = false;
    public bool supportsFluorescence = false;
    public bool selectByMediaType = true;
    public string macAddress = "";
    public string jkey2 = "";
    public bool hasRemoveMediaFunction = false;
    public int lastCriticalError = 0;
    /// <summary>
    /// Times are kept as strings, so any parsing or comparison depends on the format the writer
    /// used.
    /// </summary>
    public string lastCriticalPrinterStatusDetailDateTime = "";
    public string lastInkErrorDateTime = "";
    public string lastPaperLowDateTime = "";
    public List<InkLevel> cartridgeInfo = null;
    public string paperInfo = "";
  }
}

/*
 * Holds per-MAC state: last retrieved job number and password settings.
 */
namespace SmartWorks_MFP6 {
  public class PrinterMacInfo {
    public string macAddress;
    public int lastRetrievedJobNumber = 0;
    public bool passSet = false;
    public string printerPasswordSec = "dummy";
  }
}

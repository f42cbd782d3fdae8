/*
 * Holds a single public colour calibration type value, set and read by callers.
 */
namespace SmartWorks_MFP6
{
    public class FadgiScannerInfo
    {
        public COLOUR_CALIBRATION_TYPE type;
    }
}

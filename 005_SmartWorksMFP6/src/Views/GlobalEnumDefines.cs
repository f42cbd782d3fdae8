/// <summary>
/// Declares scanner calibration, model, FPGA and replace-action enums.
/// </summary>
public enum SCANCALIBRATION_TYPE
{
    NORMALISE,
    STITCH
};

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Values are explicit and not sequential; an int cast to this type that matches none of them
    /// still compiles and has no name.
    /// </summary>
    public enum SCANNER_MODELS
    {
        SCANNER_MODEL_UNKNOWN = -1,
        SCANNER_MODEL_SUMIRE_24 = 95,
        SCANNER_MODEL_SUMIRE_36 = 96,
        SCANNER_MODEL_P107_BOARD_104 = 104,
    };

    public enum FPGA_VERSIONS
    {
        SCANNER_FPGA_UNKNOWN = -1,
        SCANNER_FPGA_P107_DBAD = 42882,
    };

    public enum REPLACEACTION
    {
        REPLACE_UNKNOWN = 0,
        REPLACE_SKIP,
        REPLACE_SKIPALL,
        REPLACE_REPLACE,
        REPLACE_ALL
    }
}

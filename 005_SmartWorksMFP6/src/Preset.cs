using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// Holds the scanner resolutions, print quality and JPEG quality for one quality level. Each
    /// constructor fills the fields in one of three ways: it keeps the defaults, it derives them
    /// from a QUALITY_SETTING, or it copies them from another instance.
    /// </summary>
    public class ScanQualtitySettings
    {
        public PrintQuality printQuality;
        /// <summary>
        /// These initializers run before every constructor body, so they are the values left for
        /// any field a constructor does not assign.
        /// </summary>
        public int dpi = 200;
        public int greydpi = 200;
        public int monodpi = 200;
        public QUALITY_SETTING quality = QUALITY_SETTING.QUALITY_STANDARD;
        public int jpgQuality = 50;
        /// <summary>
        /// Only dpi and printQuality are overwritten here, so the result is dpi 300, greydpi 200,
        /// monodpi 200, quality QUALITY_STANDARD and jpgQuality 50.
        /// </summary>
        public ScanQualtitySettings()
        {
            dpi = 300;
            printQuality = PrintQuality.PRINTQUALITY_DEFAULT;
        }

        /// <summary>
        /// The given setting is stored in quality unchanged, and each listed case sets all five
        /// remaining fields. A value matching no case keeps the initializer values (200/200/200
        /// dpi, jpgQuality 50), and printQuality stays at its enum type's default value.
        /// </summary>
        public ScanQualtitySettings(QUALITY_SETTING setting)
        {
            App app = (App)Application.Current;
            quality = setting;
            switch (setting)
            {
                case QUALITY_SETTING.QUALITY_LOW:
                    {
                        dpi = 200;
                        greydpi = 200;
                        monodpi = 200;
                        printQuality = PrintQuality.PRINTQUALITY_QUICK;
                        jpgQuality = 40;
                        break;
                    }
                case QUALITY_SETTING.QUALITY_STANDARD:
                    {
                        dpi = 300;
                        greydpi = 300;
                        monodpi = 300;
                        printQuality = PrintQuality.PRINTQUALITY_DEFAULT;
                        jpgQuality = 50;
                        break;
                    }
                case QUALITY_SETTING.QUALITY_HIGH:
                    {
                        dpi = 600;
                        greydpi = 600;
                        monodpi = 600;
                        printQuality = PrintQuality.PRINTQUALITY_FINE;
                        jpgQuality = 60;
                        break;
                    }
                // These are the same numbers as QUALITY_LOW, but quality still records
                // QUALITY_LONG_SCAN, so the two remain distinguishable after construction.
                case QUALITY_SETTING.QUALITY_LONG_SCAN:
                    dpi = 200;
                    greydpi = 200;
                    monodpi = 200;
                    printQuality = PrintQuality.PRINTQUALITY_QUICK;
                    jpgQuality = 40;
                    break;
            }
        }

        /// <summary>
        /// Copies all six fields one by one. They are enum and int values, so later changes to
        /// either instance do not affect the other; copyFrom must not be null.
        /// </summary>
        public ScanQualtitySettings(ScanQualtitySettings copyFrom)
        {
            dpi = copyFrom.dpi;
            greydpi = copyFrom.greydpi;
            monodpi = copyFrom.monodpi;
            quality = copyFrom.quality;
            printQuality = copyFrom.printQuality;
            jpgQuality = copyFrom.jpgQuality;
        }
    }


    /// <summary>
    /// Holds one named, per-user set of scan, image-filter and print options as public fields. The
    /// copy constructor duplicates an existing preset field by field, and the two list helpers
    /// maintain the per-user display-off list.
    /// </summary>
    public class Preset
    {
        private App pApp = (App)Application.Current;
        /// <summary>
        /// Evaluated each time a Preset is constructed, including by the copy constructor, which
        /// then replaces it with the source's version.
        /// </summary>
        public string version = App.GetPresetVersion();
        public string PresetName;

        public PresetLevel level;
        public PresetType type;
        public string userName;
        public bool isFavorite;
        public bool isFavoritePowerUser;
        public bool presetDisplayed = true;
        /// <summary>
        /// Holds user names; AddToDisplayOFFList never adds a name that is already present.
        /// </summary>
        public List<string> displayOffUserList = new List<string>();
        public List<string> favouriteList = new List<string>();
        public PAPER_SIZE_REF paperSize;
        public QUALITY_SETTING defaultQuality = QUALITY_SETTING.QUALITY_STANDARD;
        /// <summary>
        /// Starts at 40, the same jpgQuality that ScanQualtitySettings assigns for
        /// QUALITY_LONG_SCAN.
        /// </summary>
        public int longScanJpqQuality = 40;
        public bool folderIsTemporary;
        public bool folderIsNetwork;
        public string scanFolder;
        public bool scanTimeStampOn;
        public string scanFilenamePrefix;
        public InternalFileType scanFileType;

        /// <summary>
        /// Private, yet the copy constructor reads copyFrom.scanTo directly, because C# grants
        /// private access to any instance of the same class.
        /// </summary>
        private scanToType scanTo;
        public bool scanToCloud;
        public bool scanToEmail;
        public bool fineDetail;

        public ColourMode colourMode;
        public bool embedOutputProfile;
        public RENDERING_INTENT renderingIntent;
        public bool paperWhiteAuto;
        public byte iccBlackPt;
        public int scanBrightness = 5;
        public double scanGamma = 1.7;

        public int noOfCopies = 1;
        public double printScale = 100.0;
        public bool printAutoRotate;
        public PrintJustification printJustify;

        public MonoMode monoMode;
        public int adaptiveThresholdLevel;
        public bool greyBalance;


        public bool printFitToRoll;
        public int fineDetailLevel = 1;
        public bool autoCrop = true;
        public bool imageInvert;

        public IVEC_PRINT_COLOUR_MODE ivecColourMode = IVEC_PRINT_COLOUR_MODE.IVEC_CM_COLOUR;
        public IVEC_PRINT_PURPOSE ivecPrintPurpose = IVEC_PRINT_PURPOSE.IVEC_PP_PHOTO;
        public string inputIccProfile = "";
        public string outputProfileToEmbed = "";
        public string outputProfile = "sRGB.icm";

        public bool useAbsoluteThresholdWBPoint;

        /// <summary>
        /// Byte fields hold 0 to 255; paperWhite starts at the top of that range, and the copy
        /// constructor carries it over unchanged.
        /// </summary>
        public byte paperWhite = 255;
        public double paperWhiteGain = 1.0;

        public byte monoThreshold = 126;

        public int filterBlackPoint;
        public int filterWhitePoint = 255;
        public int filterBrightness;
        public int filterContrast;
        public float filterGamma = 1.0f;

        public float RedShift = 1.0f;
        public float BlueShift = 1.0f;
        public float GreenShift = 1.0f;

        // Experimental Blue-Print Filter
        public bool specialBluePrintFilterEnabled = false;
        /// <summary>
        /// Each reference component and threshold is a byte (0 to 255); the copy constructor copies
        /// all five verbatim.
        /// </summary>
        public byte bluePrintFilterReferenceR = 232;
        public byte bluePrintFilterReferenceG = 75;
        public byte bluePrintFilterReferenceB = 75;
        public byte bluePrintTolerance = 34;
        public byte bluePrintBlueThreshold = 206;

        // Sharpening Filter
        public double sharpenIntensity;
        public double sharpenRadius;
        public int sharpenThreshold;

        public byte smoothAmount;
        public byte smoothRadius;

        public Preset()
        {            
        }
        /// <summary>
        /// The Contains check makes repeated calls for the same user harmless: the list keeps a
        /// single entry per name added this way.
        /// </summary>
        public void AddToDisplayOFFList(string thisusername)
        {
            if (!displayOffUserList.Contains(thisusername))
            {
                displayOffUserList.Add(thisusername);
            }
        }

        /// <summary>
        /// List.Remove deletes only the first matching entry; a name not in the list leaves it
        /// unchanged.
        /// </summary>
        public void RemoveFromOFFList(string thisusername)
        {
            if (displayOffUserList.Contains(thisusername))
            {
                displayOffUserList.Remove(thisusername);
            }
        }
        
        /// <summary>
        /// Field initializers run before this body, so fields not assigned below take their initial
        /// values rather than the source's. For example, isFavorite, isFavoritePowerUser and
        /// presetDisplayed come out false, false and true whatever copyFrom holds.
        /// </summary>
        public Preset(Preset copyFrom)
        {
            // The try block covers only this first group of assignments. Any exception thrown here
            // is discarded, and construction continues with the assignments that follow.
            try
            {
                folderIsNetwork = copyFrom.folderIsNetwork;
                folderIsTemporary = copyFrom.folderIsTemporary;
                version = copyFrom.version;
                PresetName = copyFrom.PresetName;
                level = copyFrom.level;
                type = copyFrom.type;
                userName = copyFrom.userName;
                colourMode = copyFrom.colourMode;
                paperSize = copyFrom.paperSize;
                defaultQuality = copyFrom.defaultQuality;
                longScanJpqQuality = copyFrom.longScanJpqQuality;

                scanFolder = copyFrom.scanFolder;
            }
            catch
            { }
            scanTimeStampOn = copyFrom.scanTimeStampOn;
            scanFilenamePrefix = copyFrom.scanFilenamePrefix;
            scanFileType = copyFrom.scanFileType;
            // Copies the private scan destination; see the note on the scanTo field.
            scanTo = copyFrom.scanTo;

            printAutoRotate = copyFrom.printAutoRotate;
            printFitToRoll = copyFrom.printFitToRoll;
            printJustify = copyFrom.printJustify;

            ivecColourMode = copyFrom.ivecColourMode;
            ivecPrintPurpose = copyFrom.ivecPrintPurpose;

            renderingIntent = copyFrom.renderingIntent;
            useAbsoluteThresholdWBPoint = copyFrom.useAbsoluteThresholdWBPoint;

            paperWhiteAuto = copyFrom.paperWhiteAuto;
            paperWhite = copyFrom.paperWhite;
            paperWhiteGain = copyFrom.paperWhiteGain;

            iccBlackPt = copyFrom.iccBlackPt;

            scanToCloud = copyFrom.scanToCloud;
            scanToEmail = copyFrom.scanToEmail;

            inputIccProfile = copyFrom.inputIccProfile;
            outputProfileToEmbed = copyFrom.outputProfileToEmbed;
            embedOutputProfile = copyFrom.embedOutputProfile;
            outputProfile = copyFrom.outputProfile;

            // The copy already owns fresh, empty lists from its initializers, so the source's
            // names are appended to those. Later Add or Remove calls on either preset's lists
            // therefore do not change the other's; the string elements themselves are shared,
            // which is safe to rely on because strings are immutable.
            if (copyFrom.displayOffUserList.Count() != 0)
            {
                for (int iCount = 0; iCount < copyFrom.displayOffUserList.Count(); iCount++)
                {
                    string tmpDisplayOffList = copyFrom.displayOffUserList[iCount];
                    displayOffUserList.Add(tmpDisplayOffList);
                }
            }
            // Copied the same way as displayOffUserList, into this preset's own list, preserving
            // order and any repeated entries.
            if (copyFrom.favouriteList.Count() != 0)
            {
                for (int iCount = 0; iCount < copyFrom.favouriteList.Count(); iCount++)
                {
                    string tmpFavouriteList = copyFrom.favouriteList[iCount];
                    favouriteList.Add(tmpFavouriteList);
                }
            }
            noOfCopies = copyFrom.noOfCopies;
            printScale = copyFrom.printScale;

            fineDetail = copyFrom.fineDetail;
            fineDetailLevel = copyFrom.fineDetailLevel;
            greyBalance = copyFrom.greyBalance;
            autoCrop = copyFrom.autoCrop;
            scanTimeStampOn = copyFrom.scanTimeStampOn;

            // Filter settings are copied as plain values; the new preset starts with exactly the
            // source's black point, white point, brightness, contrast and gamma.
            filterBlackPoint = copyFrom.filterBlackPoint;
            filterWhitePoint = copyFrom.filterWhitePoint;
            filterBrightness = copyFrom.filterBrightness;
            filterContrast = copyFrom.filterContrast;
            filterGamma = copyFrom.filterGamma;

            RedShift = copyFrom.RedShift;
            BlueShift = copyFrom.BlueShift;
            GreenShift = copyFrom.GreenShift;

            imageInvert = copyFrom.imageInvert;

            // The mono conversion fields (mode, fixed threshold and adaptive level) are copied
            // together, so the copy binarises with the same settings as the source.
            monoMode = copyFrom.monoMode;
            monoThreshold = copyFrom.monoThreshold;
            adaptiveThresholdLevel = copyFrom.adaptiveThresholdLevel;

            specialBluePrintFilterEnabled = copyFrom.specialBluePrintFilterEnabled;
            bluePrintFilterReferenceR = copyFrom.bluePrintFilterReferenceR;
            bluePrintFilterReferenceG = copyFrom.bluePrintFilterReferenceG;
            bluePrintFilterReferenceB = copyFrom.bluePrintFilterReferenceB;
            bluePrintTolerance = copyFrom.bluePrintTolerance;
            bluePrintBlueThreshold = copyFrom.bluePrintBlueThreshold;

            // Sharpening and smoothing parameters follow the same by-value copy; a source with the
            // untouched defaults yields zeros here.
            sharpenIntensity = copyFrom.sharpenIntensity;
            sharpenRadius = copyFrom.sharpenRadius;
            sharpenThreshold = copyFrom.sharpenThreshold;
            smoothAmount = copyFrom.smoothAmount;
            smoothRadius = copyFrom.smoothRadius;
            scanBrightness = copyFrom.scanBrightness;
            scanGamma = copyFrom.scanGamma;
            
        }
    }
}

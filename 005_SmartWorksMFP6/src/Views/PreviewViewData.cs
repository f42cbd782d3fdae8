using System.ComponentModel;
using System.Windows;
using TELSALIA.Logic.TaskWrapper.Filter;
using TELSALIA.Logic.TaskWrapper.TaskEngine;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// View model of the preview screen. currentPreset is a copy of the app's current preset, so the
    /// corrections made in the preview change nothing until the view hands the copy back
    /// (SetPresetFromPreview). Every change goes into that copy and is carried into filterOptions,
    /// the filters the viewer and the final transfer run the memory image through; the menus bind
    /// to the caption strings and slider values by name.
    /// </summary>
    public class PreviewViewData : INotifyPropertyChanged
    {
        private App pApp = (App)Application.Current;

        public Preset currentPreset;

        /// <summary>
        /// A field, not a property: the view passes it by ref to the viewer chain and sets the
        /// mirror in it directly.
        /// </summary>
        public FilterCollectionOptions filterOptions;

        /// <summary>
        /// Takes the app's current preset and the printer state the settings menu shows.
        /// </summary>
        public void Init()
        {
            Reset();

            if (currentPreset.type == PresetType.PRINT_PRESET || currentPreset.type == PresetType.COPY_PRESET || currentPreset.type == PresetType.COPY_AND_ARCHIVE_PRESET)
            {
                printerSettingVis = Visibility.Visible;
                string media = "";
                if (pApp.GetCurrentPrintMediaStr(pApp.GetCurrentPrinterInfo().trayNumber, ref media))
                {
                    printerMediaStr = media;
                }
            }
            else
            {
                printerSettingVis = Visibility.Collapsed;
            }
            UpDateOutTrayVis();
        }

        /// <summary>
        /// Drops every correction: the preset is copied again from the app and the filters are
        /// rebuilt from it, starting from the neutral filters, so the mirror is off again too.
        /// </summary>
        public void Reset()
        {
            currentPreset = new Preset(pApp.GetCurrentPreset());
            filterOptions = TransferOptions.Default.filterOptions;

            // The colour profiles are those a scan with this preset uses.
            if (pApp.GetColourManagementActive(currentPreset.scanFileType))
            {
                string inputProfile;
                string outputProfile;
                pApp.GetInputProfile(TaltaDor.GetScanDpi(currentPreset), pApp.GetScanSpeed(), out inputProfile);
                pApp.GetOutputProfile(out outputProfile, currentPreset.type == PresetType.FADGI_PRESET ? currentPreset : null);
                filterOptions.iccOptions.sourcePath = inputProfile;
                filterOptions.iccOptions.targetPath = outputProfile;
                filterOptions.iccOptions.outputIntent = IccRenderingIntentType.MEDIA_RELATIVE_COLORIMETRIC;
            }
            UpdateFilterOptions();

            presetCopiesStr = currentPreset.noOfCopies.ToString();
            OnPropertyChanged(null);
        }

        /// <summary>
        /// Carries the preset copy into the filters, in place, so the mirror the view set stays.
        /// </summary>
        private void UpdateFilterOptions()
        {
            TaltaDor.SetFilterOptionsFromPreset(currentPreset, ref filterOptions);
            if (currentPreset.renderingIntent == RENDERING_INTENT.ABSOLUTE)
            {
                filterOptions.iccOptions.intent = IccRenderingIntentType.ABSOLUTE_COLORIMETRIC;
            }
            else
            {
                filterOptions.iccOptions.intent = IccRenderingIntentType.MEDIA_RELATIVE_COLORIMETRIC;
            }
        }

        private void OnFilterChanged(params string[] names)
        {
            UpdateFilterOptions();
            foreach (string name in names)
            {
                OnPropertyChanged(name);
            }
        }

        #region black and white points

        /// <summary>
        /// The preset's paper-white auto setting: black and white points taken from the scan.
        /// </summary>
        public bool autoBWPt
        {
            get { return currentPreset.paperWhiteAuto; }
            set { currentPreset.paperWhiteAuto = value; }
        }

        /// <summary>
        /// Threshold points are the absolute ICC black point, paper white and gain; standard points
        /// are the LUT black and white points. Only colour uses the threshold points.
        /// </summary>
        private bool ThresholdPoints
        {
            get { return currentPreset.colourMode == ColourMode.Colour && currentPreset.useAbsoluteThresholdWBPoint; }
        }

        /// <summary>
        /// The type's own caption, so the view can compare it with the item that was tapped.
        /// </summary>
        public string blackAndWhitePtType
        {
            get { return currentPreset.useAbsoluteThresholdWBPoint ? Properties.Resources.ThresholdString : Properties.Resources.StandardString; }
        }

        public void SetBlackWhitePointsType(string type)
        {
            currentPreset.useAbsoluteThresholdWBPoint = (type == Properties.Resources.ThresholdString);
            OnFilterChanged("blackAndWhitePtType", "standardBWVis", "thresholdBWPointsVis");
        }

        public Visibility standardBWVis
        {
            get { return ThresholdPoints ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility thresholdBWPointsVis
        {
            get { return ThresholdPoints ? Visibility.Visible : Visibility.Collapsed; }
        }

        public string standardBWPointStr
        {
            get { return Properties.Resources.BWPointsString + ": " + currentPreset.filterBlackPoint + ", " + currentPreset.filterWhitePoint; }
        }

        public string thresholdBWPointStr
        {
            get { return Properties.Resources.BWPointsString + ": " + currentPreset.iccBlackPt + ", " + currentPreset.paperWhite + ", x" + currentPreset.paperWhiteGain.ToString("0.0"); }
        }

        public int standardBp
        {
            get { return currentPreset.filterBlackPoint; }
            set { SetStandardBlackPointValue(value); }
        }

        public int standardWp
        {
            get { return currentPreset.filterWhitePoint; }
            set { SetStandardWhitePointValue(value); }
        }

        public string standardBpString
        {
            get { return Properties.Resources.BlackPointString + ": " + currentPreset.filterBlackPoint; }
        }

        public string standardWpString
        {
            get { return Properties.Resources.WhitePointString + ": " + currentPreset.filterWhitePoint; }
        }

        public void SetStandardBlackPointValue(int value)
        {
            currentPreset.filterBlackPoint = value;
            OnFilterChanged("standardBp", "standardBpString", "standardBWPointStr");
        }

        public void SetStandardWhitePointValue(int value)
        {
            currentPreset.filterWhitePoint = value;
            OnFilterChanged("standardWp", "standardWpString", "standardBWPointStr");
        }

        public void SetStandardBWPointsValues(byte blackPoint, byte whitePoint)
        {
            currentPreset.filterBlackPoint = blackPoint;
            currentPreset.filterWhitePoint = whitePoint;
            OnFilterChanged("standardBp", "standardBpString", "standardWp", "standardWpString", "standardBWPointStr");
        }

        public int thresholdBp
        {
            get { return currentPreset.iccBlackPt; }
            set { SetThresholdBlackPointValue(value); }
        }

        public int thresholdWp
        {
            get { return currentPreset.paperWhite; }
            set { SetThresholdWhitePointValue(value); }
        }

        public double thresholdWpGain
        {
            get { return currentPreset.paperWhiteGain; }
            set { SetThresholdWhiteGain(value); }
        }

        public string thresholdBpString
        {
            get { return Properties.Resources.BlackPointString + ": " + currentPreset.iccBlackPt; }
        }

        public string thresholdWpString
        {
            get { return Properties.Resources.PaperWhiteString + ": " + currentPreset.paperWhite; }
        }

        public string paperWhiteGainString
        {
            get { return Properties.Resources.PaperWhiteString + ": x" + currentPreset.paperWhiteGain.ToString("0.0"); }
        }

        public void SetThresholdBlackPointValue(int value)
        {
            currentPreset.iccBlackPt = (byte)value;
            OnFilterChanged("thresholdBp", "thresholdBpString", "thresholdBWPointStr");
        }

        public void SetThresholdWhitePointValue(int value)
        {
            currentPreset.paperWhite = (byte)value;
            OnFilterChanged("thresholdWp", "thresholdWpString", "thresholdBWPointStr");
        }

        public void SetThresholdWhiteGain(double gain)
        {
            currentPreset.paperWhiteGain = gain;
            OnFilterChanged("thresholdWpGain", "paperWhiteGainString", "thresholdBWPointStr");
        }

        public void SetThresholdBWPoints(byte blackPoint, byte whitePoint, double gain)
        {
            currentPreset.iccBlackPt = blackPoint;
            currentPreset.paperWhite = whitePoint;
            currentPreset.paperWhiteGain = gain;
            OnFilterChanged("thresholdBp", "thresholdBpString", "thresholdWp", "thresholdWpString", "thresholdWpGain", "paperWhiteGainString", "thresholdBWPointStr");
        }

        #endregion

        #region blueprint

        public int bluePrintThresholdValue
        {
            get { return currentPreset.bluePrintBlueThreshold; }
            set
            {
                currentPreset.bluePrintBlueThreshold = (byte)value;
                OnFilterChanged("bluePrintThresholdValue", "bluePrintThresholdString");
            }
        }

        public string bluePrintThresholdString
        {
            get { return Properties.Resources.ThresholdString + ": " + currentPreset.bluePrintBlueThreshold; }
        }

        public int bluePrintRedToleranceValue
        {
            get { return currentPreset.bluePrintTolerance; }
            set
            {
                currentPreset.bluePrintTolerance = (byte)value;
                OnFilterChanged("bluePrintRedToleranceValue", "bluePrintRedToleranceString");
            }
        }

        public string bluePrintRedToleranceString
        {
            get { return Properties.Resources.RedString + ": " + currentPreset.bluePrintTolerance; }
        }

        public string bluePrintRedReferenceString
        {
            get { return Properties.Resources.RedReferenceString + ": " + currentPreset.bluePrintFilterReferenceR + ", " + currentPreset.bluePrintFilterReferenceG + ", " + currentPreset.bluePrintFilterReferenceB; }
        }

        public string redRefString
        {
            get { return Properties.Resources.RedString + ": " + currentPreset.bluePrintFilterReferenceR; }
        }

        public string greenRefString
        {
            get { return Properties.Resources.GreenString + ": " + currentPreset.bluePrintFilterReferenceG; }
        }

        public string blueRefString
        {
            get { return Properties.Resources.BlueString + ": " + currentPreset.bluePrintFilterReferenceB; }
        }

        /// <summary>
        /// The reference colour the blueprint filter passes through, all three channels at once.
        /// </summary>
        public void SetBluePrintRedReference(byte red, byte green, byte blue)
        {
            currentPreset.bluePrintFilterReferenceR = red;
            currentPreset.bluePrintFilterReferenceG = green;
            currentPreset.bluePrintFilterReferenceB = blue;
            OnFilterChanged("bluePrintRedReferenceString", "redRefString", "greenRefString", "blueRefString");
        }

        #endregion

        #region mono threshold

        public string monoThresholdTypeString
        {
            get { return Properties.Resources.ThresholdTypeString + ": " + (currentPreset.monoMode == MonoMode.Adaptive ? Properties.Resources.AdaptiveThresholding : Properties.Resources.SimpleThresholdingString); }
        }

        public void SetMonoThresholdType(string type)
        {
            currentPreset.monoMode = (type == Properties.Resources.AdaptiveThresholding) ? MonoMode.Adaptive : MonoMode.Threshold;
            OnFilterChanged("monoThresholdTypeString", "simpleThresholdVis", "adaptiveThresholdVis");
        }

        public Visibility simpleThresholdVis
        {
            get { return currentPreset.monoMode == MonoMode.Threshold ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility adaptiveThresholdVis
        {
            get { return currentPreset.monoMode == MonoMode.Adaptive ? Visibility.Visible : Visibility.Collapsed; }
        }

        public byte simpleThresholdValue
        {
            get { return currentPreset.monoThreshold; }
            set
            {
                currentPreset.monoThreshold = value;
                OnFilterChanged("simpleThresholdValue", "monoSimpleThresholdString");
            }
        }

        public string monoSimpleThresholdString
        {
            get { return Properties.Resources.SimpleThresholdingString + ": " + currentPreset.monoThreshold; }
        }

        public int adaptiveThresholdValue
        {
            get { return currentPreset.adaptiveThresholdLevel; }
            set
            {
                currentPreset.adaptiveThresholdLevel = value;
                OnFilterChanged("adaptiveThresholdValue", "monoAdaptiveThresholdString");
            }
        }

        public string monoAdaptiveThresholdString
        {
            get { return Properties.Resources.AdaptiveThresholding + ": " + currentPreset.adaptiveThresholdLevel; }
        }

        #endregion

        #region colour corrections

        /// <summary>
        /// The absolute white point caption selects the absolute intent; any other, the relative.
        /// </summary>
        public void SetRenderingIntent(string intent)
        {
            currentPreset.renderingIntent = (intent == Properties.Resources.AbsoluteWhitePointString) ? RENDERING_INTENT.ABSOLUTE : RENDERING_INTENT.COLORIMETRIC;
            OnFilterChanged();
        }

        public void SetInvert(bool invert)
        {
            currentPreset.imageInvert = invert;
            OnFilterChanged();
        }

        public void SetSharpening(double intensity, double radius, int threshold)
        {
            currentPreset.sharpenIntensity = intensity;
            currentPreset.sharpenRadius = radius;
            currentPreset.sharpenThreshold = threshold;
            OnFilterChanged("sharpeningAmountString", "sharpeningRadiusString", "sharpeningThresholdString");
        }

        public string sharpeningAmountString
        {
            get { return Properties.Resources.AmountString + ": " + currentPreset.sharpenIntensity.ToString("0.0"); }
        }

        public string sharpeningRadiusString
        {
            get { return Properties.Resources.RadiusString + ": " + currentPreset.sharpenRadius.ToString("0.0"); }
        }

        public string sharpeningThresholdString
        {
            get { return Properties.Resources.ThresholdString + ": " + currentPreset.sharpenThreshold; }
        }

        public void SetBrightnessContrast(int brightness, int contrast, float gamma)
        {
            currentPreset.filterBrightness = brightness;
            currentPreset.filterContrast = contrast;
            currentPreset.filterGamma = gamma;
            OnFilterChanged("brightnessString", "ContrastString", "GammaString");
        }

        public string brightnessString
        {
            get { return Properties.Resources.BrightnessString + ": " + currentPreset.filterBrightness; }
        }

        public string ContrastString
        {
            get { return Properties.Resources.ContrastString + ": " + currentPreset.filterContrast; }
        }

        public string GammaString
        {
            get { return Properties.Resources.GammaString + ": " + currentPreset.filterGamma.ToString("0.0"); }
        }

        public void SetColourChange(float red, float green, float blue)
        {
            currentPreset.RedShift = red;
            currentPreset.GreenShift = green;
            currentPreset.BlueShift = blue;
            OnFilterChanged("redString", "greenString", "blueString");
        }

        public string redString
        {
            get { return Properties.Resources.RedString + ": " + currentPreset.RedShift.ToString("0.0"); }
        }

        public string greenString
        {
            get { return Properties.Resources.GreenString + ": " + currentPreset.GreenShift.ToString("0.0"); }
        }

        public string blueString
        {
            get { return Properties.Resources.BlueString + ": " + currentPreset.BlueShift.ToString("0.0"); }
        }

        #endregion

        #region layout

        private string _deskewString;
        public string deskewString
        {
            get { return _deskewString; }
            set
            {
                _deskewString = value;
                OnPropertyChanged("deskewString");
            }
        }

        private string _leftCrop;
        public string leftCrop
        {
            get { return _leftCrop; }
            set
            {
                _leftCrop = value;
                OnPropertyChanged("leftCrop");
            }
        }

        private string _rightCrop;
        public string rightCrop
        {
            get { return _rightCrop; }
            set
            {
                _rightCrop = value;
                OnPropertyChanged("rightCrop");
            }
        }

        private string _topCrop;
        public string topCrop
        {
            get { return _topCrop; }
            set
            {
                _topCrop = value;
                OnPropertyChanged("topCrop");
            }
        }

        private string _bottomCrop;
        public string bottomCrop
        {
            get { return _bottomCrop; }
            set
            {
                _bottomCrop = value;
                OnPropertyChanged("bottomCrop");
            }
        }

        #endregion

        #region printer settings

        public int copies
        {
            get { return currentPreset.noOfCopies; }
        }

        private string _presetCopiesStr;
        public string presetCopiesStr
        {
            get { return _presetCopiesStr; }
            set
            {
                _presetCopiesStr = Properties.Resources.CopiesString + ": " + value;
                OnPropertyChanged("presetCopiesStr");
            }
        }

        private string _printerMediaStr;
        public string printerMediaStr
        {
            get { return _printerMediaStr; }
            set
            {
                _printerMediaStr = Properties.Resources.PrinterMediaString + ": " + value;
                OnPropertyChanged("printerMediaStr");
            }
        }

        private Visibility _printerSettingVis = Visibility.Collapsed;
        public Visibility printerSettingVis
        {
            get { return _printerSettingVis; }
            set
            {
                _printerSettingVis = value;
                OnPropertyChanged("printerSettingVis");
            }
        }

        private Visibility _outTrayVis = Visibility.Collapsed;
        public Visibility outTrayVis
        {
            get { return _outTrayVis; }
            set
            {
                _outTrayVis = value;
                OnPropertyChanged("outTrayVis");
            }
        }

        /// <summary>
        /// The output tray can be chosen only when the printer has output trays and the media of
        /// the selected input tray may go to the top tray.
        /// </summary>
        public void UpDateOutTrayVis()
        {
            PrinterInfo printerInfo = pApp.GetCurrentPrinterInfo();
            if (printerInfo.printerHasOutputTrays && TaltaDor.MfpPrinter_GetMediaAllowedToTopTray(printerInfo.trayNumber))
            {
                outTrayVis = Visibility.Visible;
            }
            else
            {
                outTrayVis = Visibility.Collapsed;
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A null name tells the bindings that every property changed.
        /// </summary>
        public void OnPropertyChanged(string info)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}

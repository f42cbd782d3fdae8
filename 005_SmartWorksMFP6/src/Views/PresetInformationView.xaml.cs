/*
 * Builds a read-only, top-to-bottom summary of a Preset as a stack of text lines. The constructor
 * walks the preset's settings in a fixed order (name, scan file settings, quality and compression,
 * image filters, rendering intent, print purpose) and calls AddNewText for each line. AddNewText
 * appends a styled TextBlock to LHSPanel, so the order of the calls is the order on screen. Which
 * sections appear depends on preset type and colour mode, and most filter blocks are listed only
 * when their values differ from neutral defaults or showAll is true. Quality-dependent figures
 * come from the running App's settings and its current scan DPI.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SmartWorks_MFP6.Views
{
    public partial class PresetInformationView : UserControl
    {
        /// <summary>
        /// showAll lists each filter block that fits the colour mode even when its values are
        /// neutral. Every block it forces sets noFilters to false, so with showAll the no-filters
        /// line never appears.
        /// </summary>
        public PresetInformationView( Preset preset, bool showAll = false)
        {
            // The three sizes mark the hierarchy: 24 for section headings, 18 for group labels and
            // 15 for values. Size 5 makes the thin spacer lines between groups.
            int mainFontSize = 24;
            int familyLabelFontSize = 18;
            int detailFontSize = 15;
            int spacerFontSize = 5;

            InitializeComponent();

            // The running application object supplies file type names, the current scan DPI and
            // the per-quality JPEG settings used below.
            App app = (App)System.Windows.Application.Current;

            AddNewText( SmartWorks_MFP6.Properties.Resources.PresetString + ":", preset.PresetName, mainFontSize, true );
            // A title and value of " " give an almost blank line, so these calls act as vertical
            // gaps whose height follows the font size passed.
            AddNewText(" ", " ", detailFontSize);

            // File-related settings are listed only for the three scan-producing preset types;
            // every other type goes straight to the quality section.
            if (preset.type == PresetType.SCAN_PRESET || 
                preset.type == PresetType.LONG_SCAN_PRESET ||
                preset.type == PresetType.COPY_AND_ARCHIVE_PRESET )
            {
                AddNewText(SmartWorks_MFP6.Properties.Resources.ScanSettingsString, " ", mainFontSize, true);
                AddNewText(SmartWorks_MFP6.Properties.Resources.FileNamePrefixString + ":", preset.scanFilenamePrefix, familyLabelFontSize);
                if ( preset.scanTimeStampOn )
                {
                    AddNewText(SmartWorks_MFP6.Properties.Resources.FileNameDateStampString + ":", SmartWorks_MFP6.Properties.Resources.OnString, familyLabelFontSize);
                }
                else
                {
                    AddNewText(SmartWorks_MFP6.Properties.Resources.FileNameDateStampString + ":", SmartWorks_MFP6.Properties.Resources.OffString, familyLabelFontSize);
                }
                // The file type label is looked up through the app from scanFileType rather than
                // printed as the raw enum value.
                AddNewText(SmartWorks_MFP6.Properties.Resources.FileTypeString + ":", app.GetFileTypeString(preset.scanFileType), familyLabelFontSize);
            }

            AddNewText(" ", " ", detailFontSize);

            // Each standard quality case prints the quality heading and the scanner DPI, and takes
            // the compression figure from the matching jpgQuality in the app settings.
            string qualityString = SmartWorks_MFP6.Properties.Resources.QualityLowString;
            string strCompression = "";
            switch (preset.defaultQuality)
            {
                case QUALITY_SETTING.QUALITY_LOW:
                    qualityString = SmartWorks_MFP6.Properties.Resources.QualityLowString;
                    AddNewText(SmartWorks_MFP6.Properties.Resources.QualityString + ":", qualityString, mainFontSize, true);
                    AddNewText(SmartWorks_MFP6.Properties.Resources.ScannerResoltionString + ":", app.GetCurrentScanDpi().ToString() + SmartWorks_MFP6.Properties.Resources.DpiString, familyLabelFontSize);
                    strCompression = app.appSettings.scanQualitySettingLow.jpgQuality.ToString();
                    break;
                case QUALITY_SETTING.QUALITY_STANDARD:
                    qualityString = SmartWorks_MFP6.Properties.Resources.QualityStandardString;
                    AddNewText(SmartWorks_MFP6.Properties.Resources.QualityString + ":", qualityString, mainFontSize, true);
                    AddNewText(SmartWorks_MFP6.Properties.Resources.ScannerResoltionString + ":", app.GetCurrentScanDpi().ToString() + SmartWorks_MFP6.Properties.Resources.DpiString, familyLabelFontSize);
                    strCompression = app.appSettings.scanQualitySettingStandard.jpgQuality.ToString();
                    break;
                case QUALITY_SETTING.QUALITY_HIGH:
                    qualityString = SmartWorks_MFP6.Properties.Resources.QualityHighString;
                    AddNewText(SmartWorks_MFP6.Properties.Resources.QualityString + ":", qualityString, mainFontSize, true);
                    AddNewText(SmartWorks_MFP6.Properties.Resources.ScannerResoltionString + ":", app.GetCurrentScanDpi().ToString() + SmartWorks_MFP6.Properties.Resources.DpiString, familyLabelFontSize);
                    strCompression = app.appSettings.scanQualitySettingHigh.jpgQuality.ToString();
                    break;
                // Both long-scan qualities print no quality heading, only the DPI, and take
                // compression from the preset's own longScanJpqQuality. For a value no case
                // covers, nothing is added here and strCompression stays empty.
                case QUALITY_SETTING.QUALITY_LONG_SCAN:
                case QUALITY_SETTING.QUALITY_LONG_SCAN_300DPI:
                    AddNewText(SmartWorks_MFP6.Properties.Resources.ScannerResoltionString + ":", app.GetCurrentScanDpi().ToString() + SmartWorks_MFP6.Properties.Resources.DpiString, familyLabelFontSize);
                    strCompression = preset.longScanJpqQuality.ToString();
                    break;
            }

            // Compression is listed only for scan-type presets that are not black and white. For
            // black and white, strCompression is computed but not shown.
            if (preset.type == PresetType.COPY_AND_ARCHIVE_PRESET ||
                preset.type == PresetType.SCAN_PRESET ||
                preset.type == PresetType.LONG_SCAN_PRESET )
            {
                if (preset.colourMode != ColourMode.BlackAndWhite)
                {
                    AddNewText(SmartWorks_MFP6.Properties.Resources.FileCompressionString + ":", strCompression, familyLabelFontSize);
                }
            }
            AddNewText(" ", " ", detailFontSize);

            AddNewText(SmartWorks_MFP6.Properties.Resources.FilterSettingsString, " ", mainFontSize, true);

            // Cleared by every filter block that gets listed; if it is still true at the end, a
            // single no-filters line stands in for the section body.
            bool noFilters = true;

            // Brightness, contrast and gamma apply only to modes other than black and white. Zero
            // brightness and contrast, and a gamma of exactly 1.0, count as neutral and are hidden
            // unless showAll is set.
            if( preset.colourMode != ColourMode.BlackAndWhite )
            {
                // Brightness and contrast filter
                if ((preset.filterBrightness != 0 || preset.filterContrast != 0) || showAll)
                {
                    noFilters = false;

                    AddNewText(SmartWorks_MFP6.Properties.Resources.BrightnessContrastString, " ", familyLabelFontSize, true);
                    AddNewText(SmartWorks_MFP6.Properties.Resources.BrightnessString + ":", preset.filterBrightness.ToString(), detailFontSize);
                    AddNewText(SmartWorks_MFP6.Properties.Resources.ContrastString + ":", preset.filterContrast.ToString(), detailFontSize);
                    AddNewText(" ", " ", spacerFontSize);
                }

                // Gamma filter
                if ((preset.filterGamma != (float)1.0) || showAll || showAll)
                {
                    noFilters = false;
                    AddNewText(SmartWorks_MFP6.Properties.Resources.GammaString, "", familyLabelFontSize, true);
                    AddNewText(SmartWorks_MFP6.Properties.Resources.GammaString + ":", preset.filterGamma.ToString("0.0"), detailFontSize );
                    AddNewText(" ", " ", spacerFontSize);
                }
            }

            // RGB levels
            if (preset.colourMode == ColourMode.Colour)
            {
                // A shift of 1 means the channel is unchanged. For example, Red 1, Blue 1 and
                // Green 1.2 shows the block, printed to one decimal as 1.0, 1.0 and 1.2.
                if (((preset.RedShift != 1) || (preset.BlueShift != 1) || (preset.GreenShift != 1)) || showAll)
                {
                    noFilters = false;
                    AddNewText(SmartWorks_MFP6.Properties.Resources.ColourChangeString, "", familyLabelFontSize, true);
                    AddNewText(SmartWorks_MFP6.Properties.Resources.RedString + ":", preset.RedShift.ToString("0.0"), detailFontSize);
                    AddNewText(SmartWorks_MFP6.Properties.Resources.BlueString + ":", preset.BlueShift.ToString("0.0"), detailFontSize);
                    AddNewText(SmartWorks_MFP6.Properties.Resources.GreenString + ":", preset.GreenShift.ToString("0.0"), detailFontSize);
                    AddNewText(" ", " ", spacerFontSize);
                }
            }

            // Sharpening filter
            if (preset.colourMode != ColourMode.BlackAndWhite)
            {
                if ((preset.sharpenIntensity != 0) || showAll)
                {
                    noFilters = false;
                    AddNewText(SmartWorks_MFP6.Properties.Resources.SharpeningString, " ", familyLabelFontSize, true);
                    AddNewText(SmartWorks_MFP6.Properties.Resources.AmountString + ":", preset.sharpenIntensity.ToString(), detailFontSize);
                    AddNewText(SmartWorks_MFP6.Properties.Resources.RadiusString + ":", preset.sharpenRadius.ToString(), detailFontSize );
                    AddNewText(SmartWorks_MFP6.Properties.Resources.ThresholdString + ":", preset.sharpenThreshold.ToString(), detailFontSize );
                    AddNewText(" ", " ", spacerFontSize);
                }
            }
            else
            {   
                noFilters = false;
                AddNewText(SmartWorks_MFP6.Properties.Resources.ThresholdString, " ", familyLabelFontSize, true);
                string thresholdingType = SmartWorks_MFP6.Properties.Resources.SimpleThresholdingString;
                // Adaptive mode shows adaptiveThresholdLevel as the amount; any other mono mode is
                // labelled simple thresholding and shows monoThreshold.
                if (preset.monoMode == MonoMode.Adaptive)
                {
                    thresholdingType = SmartWorks_MFP6.Properties.Resources.AdaptiveThresholding;
                }
                AddNewText(SmartWorks_MFP6.Properties.Resources.TypeString+":", thresholdingType, detailFontSize);

                if (preset.monoMode == MonoMode.Adaptive)
                {
                    AddNewText(SmartWorks_MFP6.Properties.Resources.AmountString+":", preset.adaptiveThresholdLevel.ToString(), detailFontSize);
                }
                else
                {
                    AddNewText(SmartWorks_MFP6.Properties.Resources.ThresholdString+":", preset.monoThreshold.ToString(), detailFontSize );
                }
                AddNewText(" ", " ", spacerFontSize);
                
            }

            // Invert image setting
            if (preset.imageInvert || showAll)
            {
                noFilters = false;
                string invertString = SmartWorks_MFP6.Properties.Resources.OnString;
                AddNewText(SmartWorks_MFP6.Properties.Resources.InvertString, " ", familyLabelFontSize, true);
                if( !preset.imageInvert )
                {
                    invertString = SmartWorks_MFP6.Properties.Resources.OffString;
                }
                AddNewText(SmartWorks_MFP6.Properties.Resources.InvertString + ":", invertString, detailFontSize );
                AddNewText(" ", " ", spacerFontSize);
            }

            // The black/white point block reads one of two field sets: with
            // useAbsoluteThresholdWBPoint it shows iccBlackPt, paperWhite and paperWhiteGain,
            // otherwise filterBlackPoint and filterWhitePoint. Either block is hidden at the full
            // 0 to 255 range unless showAll is set. For example, black 0 with white 250 is shown.
            if (preset.useAbsoluteThresholdWBPoint)
            {
                if (((preset.iccBlackPt != 0) || (preset.paperWhite != 255)) || showAll)
                {
                    noFilters = false;

                    AddNewText(SmartWorks_MFP6.Properties.Resources.BWPointString, " ", familyLabelFontSize, true);
                    AddNewText(SmartWorks_MFP6.Properties.Resources.TypeString + ":", SmartWorks_MFP6.Properties.Resources.ThresholdString, detailFontSize);
                    AddNewText(SmartWorks_MFP6.Properties.Resources.BlackPointString + ":", preset.iccBlackPt.ToString(), detailFontSize);
                    AddNewText(SmartWorks_MFP6.Properties.Resources.WhitePointString + ":", preset.paperWhite.ToString(), detailFontSize );
                    AddNewText(SmartWorks_MFP6.Properties.Resources.AmountString + ":", preset.paperWhiteGain.ToString("0.0"), detailFontSize );
                    AddNewText(" ", " ", spacerFontSize);
                }
            }
            else
            {
                if (((preset.filterBlackPoint != 0) || (preset.filterWhitePoint != 255)) || showAll)
                {
                    noFilters = false;
                    AddNewText(SmartWorks_MFP6.Properties.Resources.BWPointString, " ", familyLabelFontSize, true);
                    AddNewText(SmartWorks_MFP6.Properties.Resources.TypeString, SmartWorks_MFP6.Properties.Resources.StandardString, detailFontSize);
                    AddNewText(SmartWorks_MFP6.Properties.Resources.BlackPointString + ":", preset.filterBlackPoint.ToString(), detailFontSize );
                    AddNewText(SmartWorks_MFP6.Properties.Resources.WhitePointString + ":", preset.filterWhitePoint.ToString(), detailFontSize );
                    AddNewText(" ", " ", spacerFontSize);
                }
            }

            // Fine detail is listed only when the flag is set; a non-zero level alone does not
            // bring it up.
            if (preset.fineDetail || showAll)
            {
                noFilters = false;
                AddNewText(SmartWorks_MFP6.Properties.Resources.FineDetailString, " ", familyLabelFontSize, true);
                AddNewText(SmartWorks_MFP6.Properties.Resources.FineDetailString + ":", preset.fineDetailLevel.ToString(), detailFontSize );
                AddNewText(" ", " ", spacerFontSize);
            }

            if (noFilters)
            {
                AddNewText(SmartWorks_MFP6.Properties.Resources.NoFiltersString, " ", detailFontSize);
            }

            // Rendering intent is shown for colour only and not for RAW_TIF output; any value
            // other than COLORIMETRIC (relative white point) is labelled as absolute.
            if (preset.colourMode == ColourMode.Colour && preset.scanFileType != InternalFileType.RAW_TIF)
            {
                AddNewText(SmartWorks_MFP6.Properties.Resources.RenderingIntentString + ":", " ", familyLabelFontSize, true);
                string renderingIntent = SmartWorks_MFP6.Properties.Resources.AbsoluteWhitePointString;
                if (preset.renderingIntent == RENDERING_INTENT.COLORIMETRIC)
                {
                    renderingIntent = SmartWorks_MFP6.Properties.Resources.RelativeWhitePointString;
                }
                AddNewText(SmartWorks_MFP6.Properties.Resources.RenderingIntentString + ":", renderingIntent, detailFontSize);
                AddNewText(" ", " ", spacerFontSize);
            }
            // The printer section appears for copy-and-archive and scan presets but not for
            // long-scan ones. Any purpose other than CAD is labelled as photo.
            if (preset.type == PresetType.COPY_AND_ARCHIVE_PRESET || preset.type == PresetType.SCAN_PRESET)
            {
                AddNewText(SmartWorks_MFP6.Properties.Resources.PrinterString + ":", " ", mainFontSize, true);
                string purpose = SmartWorks_MFP6.Properties.Resources.PresetPhotoString;
                if (preset.ivecPrintPurpose == IVEC_PRINT_PURPOSE.IVEC_PP_CAD)
                {
                    purpose = SmartWorks_MFP6.Properties.Resources.CADString;
                }
                AddNewText(SmartWorks_MFP6.Properties.Resources.PrintPurposeString + ":", purpose, detailFontSize);
                AddNewText(" ", " ", spacerFontSize);
            }
        }
        /// <summary>
        /// Appends one line to LHSPanel, made of the title and value joined by a space; a null
        /// valueText gives the title alone. Style and colour come from the application resources
        /// LightFontStyle and TextColour. As a local value, the FontSize set here takes precedence
        /// over any size the style sets.
        /// </summary>
        private void AddNewText(
            string titleText,
            string valueText, 
            int fontSize = 10, 
            bool boldTitle = false)
        {
            TextBlock info = new TextBlock();
            info.Text = titleText;

            if (valueText != null)
            {
                info.Text += " " + valueText;
            }

            info.Style = (Style)System.Windows.Application.Current.Resources["LightFontStyle"];
            info.Foreground = (Brush)Application.Current.Resources["TextColour"]; ;

            if (boldTitle)
            {
                info.FontWeight = FontWeights.Normal;
            }
            info.FontSize = fontSize;

            LHSPanel.Children.Add(info);
        }

    }
}

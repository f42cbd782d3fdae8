/*
 * Collects application-level helpers that read and change the shared settings, preset and user
 * state. They write a metadata sidecar file for a scan, decide whether the save destination is on
 * a network and whether output must be staged locally, check characters typed into names and
 * paths, apply colour themes and backgrounds, and manage the paper size list that depends on the
 * scanner width. Cloud availability is checked per user level, and the Dropbox or Box helper
 * executable is launched for downloads or uploads. Timers are stopped around each blocking helper
 * run and restarted afterwards. Calling SetScannerWidth or GetPaperSizeList rebuilds the shared
 * paper list that the size lookups read.
 */
using System;
using System.IO;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Diagnostics;
using System.Windows.Controls;
using System.Reflection;
using TELSALIA.GUI.Viewer;
using System.Windows.Xps.Packaging;
using System.Windows.Markup;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using TELSALIA.Logic.TaskWrapper;
using MFPAdminInterface;
using System.Windows.Media.Imaging;
using Microsoft.Web.WebView2.Core;
using System.Windows.Media;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using QRCoder;
using System.Net.NetworkInformation;
using System.Management;
using System.DirectoryServices.Protocols;
using SmartWorks_MFP6.Controls;


#nullable enable
namespace SmartWorks_MFP6
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Builds a metadata document by string concatenation from the current user and current
        /// preset, then writes it as UTF-8 next to the scan with ".xml" appended. For example,
        /// "C:\Scans\doc001.pdf" gives "C:\Scans\doc001.pdf.xml". It returns that sidecar path, or
        /// "" when the setting is off or the write throws, so callers must treat "" as "no sidecar
        /// written".
        /// </summary>
        internal string SaveXMLScanInfo(string toFile)
        {
            string retXmlfile = String.Empty;

            if (appSettings.saveUserXMLInfo == true)
            {
                // The extension is appended, not substituted, so the scan's own extension stays
                // inside the sidecar name.
                retXmlfile = toFile + ".xml";

                string data = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n";
                data += "\t<resourceMetaData>\n";
                // This line is outside the try block, so a null currentUser throws to the caller
                // instead of returning "". A null name only concatenates as an empty element.
                string us = "\t\t<userIdentifier>" +  currentUser!.name! + "</userIdentifier>\n";
                data += us;
                data += "\t\t<presetInfo>\n";
                data += "\t\t\t<presetName>" + currentPreset.PresetName + "</presetName>\n";
                data += "\t\t\t<colorMode>" + currentPreset.colourMode.ToString() + "</colorMode>\n";
                data += "\t\t\t<filters>\n";
                // Colour and greyscale presets record the tone, sharpening, smoothing,
                // colour-shift and blueprint filter values. Every other colour mode takes the else
                // branch and records only the mono threshold settings.
                if (currentPreset.colourMode == ColourMode.Colour || currentPreset.colourMode == ColourMode.Greyscale)
                {
                    data += "\t\t\t\t<whitePoint>" + currentPreset.filterWhitePoint.ToString() + "</whitePoint>\n";
                    data += "\t\t\t\t<blackPoint>" + currentPreset.filterBlackPoint.ToString() + "</blackPoint>\n";
                    data += "\t\t\t\t<brightness>" + currentPreset.filterBrightness.ToString() + "</brightness>\n";
                    data += "\t\t\t\t<contrast>" + currentPreset.filterContrast.ToString() + "</contrast>\n";
                    data += "\t\t\t\t<gamma>" + currentPreset.filterGamma.ToString() + "</gamma>\n";
                    data += "\t\t\t\t<renderingIntent>" + currentPreset.renderingIntent.ToString() + "</renderingIntent>\n";
                    data += "\t\t\t\t<filterSharpening>\n";
                    data += "\t\t\t\t\t<sharpeningIntensity>" + currentPreset.sharpenIntensity.ToString() + "</sharpeningIntensity>\n";
                    data += "\t\t\t\t\t<sharpeningRadius>" + currentPreset.sharpenRadius.ToString() + "</sharpeningRadius>\n";
                    data += "\t\t\t\t\t<sharpeningThreshold>" + currentPreset.sharpenThreshold.ToString() + "</sharpeningThreshold>\n";
                    data += "\t\t\t\t</filterSharpening>\n"; 
                    data += "\t\t\t\t<filterSmoothing>\n";
                    data += "\t\t\t\t\t<smoothAmount>" + currentPreset.smoothAmount + "</smoothAmount>\n";
                    data += "\t\t\t\t\t<smoothRadius>" + currentPreset.smoothRadius + "</smoothRadius>\n";
                    data += "\t\t\t\t</filterSmoothing>\n";

                    data += "\t\t\t\t<filterColorShift>\n";
                    // The "F2" format writes exactly two decimals using the current culture, so
                    // 0.5 becomes "0.50", or "0,50" where a comma is the decimal separator.
                    data += "\t\t\t\t\t<redColorShift>" + currentPreset.RedShift.ToString("F2") + "</redColorShift>\n";
                    data += "\t\t\t\t\t<greenColorShift>" + currentPreset.GreenShift.ToString("F2") + "</greenColorShift>\n";
                    data += "\t\t\t\t\t<blueColorShift>" + currentPreset.BlueShift.ToString("F2") + "</blueColorShift>\n";
                    data += "\t\t\t\t</filterColorShift>\n";


                    data += "\t\t\t\t<filterBluePrint>\n";
					data += "\t\t\t\t\t<bluePrintFilterEnabled>" + currentPreset.specialBluePrintFilterEnabled.ToString() + "</bluePrintFilterEnabled>\n";
                    data += "\t\t\t\t\t<bluePrintFilterReferenceR>" + currentPreset.bluePrintFilterReferenceR.ToString() + "</bluePrintFilterReferenceR>\n";
                    data += "\t\t\t\t\t<bluePrintFilterReferenceG>" + currentPreset.bluePrintFilterReferenceG.ToString() + "</bluePrintFilterReferenceG>\n";
                    data += "\t\t\t\t\t<bluePrintFilterReferenceB>" + currentPreset.bluePrintFilterReferenceB.ToString() + "</bluePrintFilterReferenceB>\n";
                    data += "\t\t\t\t\t<bluePrintTolerance>" + currentPreset.bluePrintTolerance.ToString() + "</bluePrintTolerance>\n";
                    data += "\t\t\t\t\t<bluePrintBlueThreshold>" + currentPreset.bluePrintBlueThreshold.ToString() + "</bluePrintBlueThreshold>\n";
                    data += "\t\t\t\t</filterBluePrint>\n";
                }
                else
                {
                    // Mono output records the mono mode together with both the simple and the
                    // adaptive threshold, whichever mode is selected.
                    data += "\t\t\t\t<monoMode>" + currentPreset.monoMode.ToString() + "</monoMode>\n";
                    data += "\t\t\t\t<simpleThreshold>" + currentPreset.monoThreshold.ToString() + "</simpleThreshold>\n";
                    data += "\t\t\t\t<adaptiveThreshold>" + currentPreset.adaptiveThresholdLevel.ToString() + "</adaptiveThreshold>\n";
                }

                data += "\t\t\t</filters>\n";
                data += "\t\t</presetInfo>\n";
                data += "\t</resourceMetaData>\n";

                try
                {

                    // File.Create truncates an existing file. Any exception, including
                    // a failure during the write, turns into "".
                    FileStream fs = File.Create(retXmlfile);

                    // The document is encoded once and written in a single call. GetBytes returns
                    // only the character bytes, so the file starts without a UTF-8 byte-order
                    // mark.
                    var dataAsBytes = System.Text.Encoding.UTF8.GetBytes(data);

                    fs.Write(dataAsBytes, 0, dataAsBytes.Length);
                    fs.Close();
                }
                catch
                {
                    return String.Empty;
                }
                return retXmlfile;
			}
			else
				return String.Empty;    

		}

		/// <summary>
		/// Returns true when the current save destination counts as a network location. A USB stick
		/// being available overrides everything and gives false. Otherwise it checks either the
		/// multiple-destination list or the single actualScanPath, never both. A null folderName
		/// checks the whole target; a given folderName only narrows the list case.
		/// </summary>
		internal bool IsSavePathaNetworkFolder(string? folderName = null)
        {
            if (usbStickAvailble == true)
                return false;


			bool bIsNet = false;
			// With multiple destinations, only entries that are folder IDs are checked: the one
			// equal to folderName, or every one for a null folderName (the whole save target).
			if (multipleDestiantionScanToFileList.Count > 0)
			{
				foreach (string pathSt in multipleDestiantionScanToFileList)
				{
					if (String.IsNullOrWhiteSpace(pathSt))
						continue;
					if (IsFolderStringAnID(pathSt))
					{
						if (folderName == null || pathSt == folderName)
						{
							// A match sets the flag but the loop does not break, so the result is
							// true if at least one qualifying entry is a network folder. Plain
							// path entries that are not IDs never count.
							if (GetfolderInfoFromId(pathSt)?.isNetworkFolder == true)
								bIsNet = true;
						}
					}
				}
								
			}
			else if (actualScanPath != null && actualScanPath!.Length > 0)
            {
                // UNC paths beginning with two backslashes and "ftp:" URLs count as network at
                // once, without consulting any folder settings.
                if (actualScanPath!.StartsWith(@"\\") || actualScanPath!.StartsWith("ftp:"))
                {
                    return true;
                }
                else
                {
	                // These checks read the preset folder and the user or default settings, not
	                // the path text. A folder ID takes precedence over user settings, which take
	                // precedence over the default-folder flag. If none of them returns true, the
	                // path's drive root is tested.
	                if (IsFolderStringAnID(currentPreset.scanFolder))
	                {
		                if (GetfolderInfoFromId(currentPreset.scanFolder)?.isNetworkFolder == true)
			                return true;
	                }
	                else if (appSettings.UsersActive == true)
	                {
		                // The user must both use their own scan folder info and have it marked as
		                // a network folder.
		                if (currentUser!.useScanFolderInfo == true && currentUser!.useNetworkFolder == true)
			                return true;
	                }		
	                else
	                {
		                if (appSettings.isDefaultScanFolderNetwork == true)
			                return true;
	                }
					
                    // For "D:\Scans\x" the root is "D:\". A relative path gives an empty root, so
                    // the drive test is skipped and the result stays false.
                    string folderRoot = Path.GetPathRoot(actualScanPath!);

                    if (folderRoot!.Length > 0)
                    {
                        try
                        {
                            // The DriveInfo constructor throws for roots it cannot describe. The
                            // catch below then reports network, so an unrecognised root is handled
                            // the network way rather than as a local disk.
                            DriveInfo dInfo = new DriveInfo(folderRoot);

                            if (dInfo.DriveType == DriveType.Network)
                                bIsNet = true;
                        }
                        catch {
                            bIsNet = true;
						}
                    }
                }
            }


            return bIsNet;
        }


        /// <summary>
        /// Decides whether output must first be written to a local temporary folder before reaching
        /// its destination. Three checks force true before the USB test: scan presets with sets on,
        /// scan or copy-and-archive presets producing encrypted PDF, and scan presets with GS
        /// auto-size. These stay true even when a USB stick is present. After that, it repeats the
        /// network test of IsSavePathaNetworkFolder, but only for the listed preset types.
        /// </summary>
        public bool IsUsingTempLocalDirectory()
        {
            //
            // first check if we are are a basic scan and PDF ocr (PDF OCR saves it to a temp local folder first and then it is moved to the final folder) or PDF encryption set is On
            if ((currentPreset.type == PresetType.SCAN_PRESET) && appSettings.setsOn == true)
                return true;

            if (currentPreset.type == PresetType.SCAN_PRESET || currentPreset.type == PresetType.COPY_AND_ARCHIVE_PRESET)
			{
                // MPDFEnc and PDFEnc are the two encrypted PDF output types that require staging.
                if (currentPreset.scanFileType == InternalFileType.MPDFEnc || currentPreset.scanFileType == InternalFileType.PDFEnc )
					return true; 
                
            }

            if (currentPreset.type == PresetType.SCAN_PRESET && IsGSAutoSizeActive())
                return true;

            bool bIsNet = false;

            bool bUseNetwork = true;

            // For every case not already decided above, a USB stick means output is written
            // directly, with no staging.
            if (usbStickAvailble == true)
                return false;


            if (bUseNetwork == true)
            {
                // check for network folder being used
                // get scan folder info 
                if (currentPreset.type == PresetType.SCAN_PRESET || currentPreset.type == PresetType.FADGI_PRESET || currentPreset.type == PresetType.LONG_SCAN_PRESET || currentPreset.type == PresetType.COPY_AND_ARCHIVE_PRESET
					|| currentPreset.type == PresetType.EDIT_PRESET || currentPreset.type == PresetType.PRINT_PRESET)
                {
	                if (multipleDestiantionScanToFileList.Count > 0)
	                {
		                // There is no folderName filter here, so every ID entry in the destination
		                // list is checked.
		                foreach (string pathSt in multipleDestiantionScanToFileList)
		                {
			                if (String.IsNullOrWhiteSpace(pathSt))
				                continue;
			                if (IsFolderStringAnID(pathSt))
			                {
				                if (GetfolderInfoFromId(pathSt)?.isNetworkFolder == true)
									bIsNet = true;
			                }
		                }
					}

					else if (actualScanPath != null && actualScanPath!.Length > 0)
	                {
						// This uses the same UNC/ftp test and the same folder ID, user and default
						// precedence as IsSavePathaNetworkFolder. Keep the two methods in step
						// when changing either one.
						if (actualScanPath!.StartsWith(@"\\") || actualScanPath!.StartsWith("ftp:"))
						{
							return true;
						}
						else
						{
							if (IsFolderStringAnID(currentPreset.scanFolder))
							{
								if (GetfolderInfoFromId(currentPreset.scanFolder)?.isNetworkFolder == true)
									return true;
							}
							else if (appSettings.UsersActive == true)
							{
								if (currentUser!.useScanFolderInfo == true && currentUser!.useNetworkFolder == true)
									return true;
							}
							else
							{
								if (appSettings.isDefaultScanFolderNetwork == true)
									return true;
							}
													
							string folderRoot = Path.GetPathRoot(actualScanPath);

	                        if (folderRoot!.Length > 0)
	                        {
		                        try
		                        {
			                        // As in the earlier method, a root that DriveInfo rejects is
			                        // treated as network and therefore triggers staging.
			                        DriveInfo dInfo = new DriveInfo(folderRoot);

			                        if (dInfo.DriveType == DriveType.Network)
				                        bIsNet = true;
		                        }
		                        catch
		                        {
									bIsNet=true;
								}
	                        }
						}
	                }	
                }
			}
			
            return bIsNet;
        }


        /// <summary>
        /// Accepts a user-name character only when it passes CheckValidFileChar and is also outside
        /// a second punctuation set. For example, '#' passes the file check but is rejected here,
        /// while '-' and '_' pass both checks.
        /// </summary>
        internal bool CheckForUserNameForBadChars(char ch)
        {
            bool pass = CheckValidFileChar(ch);

            if(pass == false)
            {
                return false;
            }

            // This set adds characters that the file check allows, such as '#', ',', '+', ';',
            // brackets, braces and parentheses. Entries shared with the file list cost nothing
            // extra.
            char[] illegal = { '#', ',', '+', '"', '<', '>', ';', '/', '\\', '[', ']', ':', '|', '=', '*', '?', '(', ')', '{', '}' };
            
            if(illegal.Contains(ch))
            {
                pass = false;
            }

            return pass;
        }


        /// <summary>
        /// Returns false as soon as any listed shell-style character occurs anywhere in the path.
        /// An empty path passes. Backslash, colon and '.' are not listed, so an ordinary path such
        /// as "C:\Scans\Out" passes.
        /// </summary>
        internal bool CheckPathForBadChars(string path)
        {
	        char[] illegal = { '&', '|', ';', '$', '>', '<', '`', '!', '"', '(', ')', '[', ']', '?', '=' };
	        bool pass = true; ;
	        foreach (char ch in illegal)
	        {
				if (path.Contains(ch))
				{
					pass = false;
					break;
				}
	        }

	        return pass;
        }

        /// <summary>
        /// Rejects reserved file-name characters and some extra symbols such as '@', '%', '~', '!'
        /// and '$'. Letters, digits, spaces, '.', '-' and '_' are accepted.
        /// </summary>
        public bool CheckValidFileChar(char ch)
        {
            if (ch == '>' || ch == '<' || ch == '¬' || ch == '`' || ch == '~' || ch == '@' || ch == '|' || ch == '?' || ch == '!'
                || ch == '"' || ch == '$' || ch == '%' || ch == '&' || ch == '?' || ch == '/' || ch == '*' || ch == ':' || ch == '/' || ch == '\\' || ch == '=')
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the stored values as they are, without checking them. The background name may
        /// point to a file that no longer exists; LoadTheme handles that case.
        /// </summary>
        public void GetCurrentTheme(out int selectedTheme, out string bitmapfilename)
        {
			selectedTheme = appSettings.theme;
            bitmapfilename = appSettings.themeBackground!;

		}

		/// <summary>
		/// Returns true for every user; no user level is read.
		/// </summary>
		public bool AreThemesAvaiableForCurrentUser()
		{
			// check user level to see if themes are allowed
			bool available = true;
			return available;
		}

		/// <summary>
		/// Maps a theme number to its colour dictionary: 1 gives Colours2, while 0 and any other
		/// value, including negatives, give Colours1. The returned Uri is therefore never null.
		/// </summary>
		public Uri GetResURI(int num)
        {
            Uri? uri = null;

            switch (num)
            {
	            case 0:
	            default:
		            uri = new Uri("UIColours\\Colours1.xaml", UriKind.Relative);
		            break;
	            case 1:
		            uri = new Uri("UIColours\\Colours2.xaml", UriKind.Relative);
		            break; 
			}

	        return uri!;
        }
        /// <summary>
        /// Rebuilds the application's merged resources for the chosen theme, then sets the main
        /// window background to the image file if it exists, or else to the theme's solid colour.
        /// </summary>
        public void LoadTheme(int theme, string filename)
        {
	        Uri? themeURI = null;
			themeURI = GetResURI(theme);
			
	        if (themeURI != null)
	        {
		        ResourceDictionary? myResourceDictionary1 = System.Windows.Application.LoadComponent(themeURI) as ResourceDictionary;
		        ResourceDictionary myResourceDictionary2 = (System.Windows.Application.LoadComponent(new Uri("UIGraphicTemplates\\Graphics1.xaml", UriKind.Relative)) as ResourceDictionary)!;
		        ResourceDictionary sliderResource = (System.Windows.Application.LoadComponent(new Uri("UIGraphicTemplates\\MenuSlideResource.xaml", UriKind.Relative)) as ResourceDictionary)!;

		        // Clearing first keeps earlier themes from stacking up. WPF searches merged
		        // dictionaries from the last added to the first, so the colour dictionary added
		        // last wins over the graphics and slider templates for any shared key.
		        System.Windows.Application.Current.Resources.MergedDictionaries.Clear();
		        System.Windows.Application.Current.Resources.MergedDictionaries.Add(myResourceDictionary2);
		        System.Windows.Application.Current.Resources.MergedDictionaries.Add(sliderResource);
		        System.Windows.Application.Current.Resources.MergedDictionaries.Add(myResourceDictionary1!);
	        }
			
			bool doSolidBackground = false;

	        // doSolidBackground is set to true once an image has been applied, which skips the
	        // solid brush below. A missing file, a null filename or no main window leaves it
	        // false.
	        if (filename != null && Application.Current.MainWindow != null)
	        {
		        if (File.Exists(filename))
		        {
			        // The file on disk is given by its full path.
			        Application.Current.MainWindow!.Background = new ImageBrush(new BitmapImage(new Uri(Path.GetFullPath(filename))));
			        doSolidBackground = true;
		        }		        
	        }
			
	        if (doSolidBackground == false)
	        {
		        // FindResource throws if the key is missing, and the cast throws if the resource
		        // is not a SolidColorBrush. The colour dictionary must therefore define this
		        // exact, unusually spelled key.
		        SolidColorBrush theMainBackground = (SolidColorBrush)FindResource("ApplicationBackgoundColour");
		        // Before a main window exists only the resources change, and no background is set.
		        if (Application.Current.MainWindow != null)
		        {
			        Application.Current.MainWindow!.Background = theMainBackground;
		        }
	        }
        }
        /// <summary>
        /// Loads the theme before raising ChangeThemeEvent, so subscribers see the new resources.
        /// Only the theme number is stored in appSettings; backgroundFile is applied but not saved
        /// here.
        /// </summary>
        public void ChangeTheme(int theme, string? backgroundFile)
        {
			SWLog.WriteEntry(startuplog!, "*******Change Theme*******", false);

			LoadTheme(theme, backgroundFile!);

			appSettings.theme = theme;

			ChangeThemeEvent?.Invoke();
        }

        /// <summary>
        /// Copies the carousel flags from the settings. The FADGI flag is instead computed by
        /// CheckForFADGI on the running App instance.
        /// </summary>
        public void GetFunctionsAvailable(out bool copyActive, out bool scanActive, out bool printActive
                                        , out bool editActive, out bool archiveActive, out bool scanFADGIActive)
        {
            copyActive = appSettings.carouselCopyActive;
            scanActive = appSettings.carouselScanToPCActive;
            printActive = appSettings.carouselPrintActive;
            editActive = appSettings.carouselEditActive;
            archiveActive = appSettings.carouselCopyAndArchiveActive;
            App pp = (App)Application.Current;
            scanFADGIActive = pp.CheckForFADGI();
            
        }

        public bool AreHomeFunctionsForCurrentUser()
        {
            bool bOk = false;
            // Every level except NoLogin gets the home functions.
            if (GetCurrentUserLevel(false) == UserLevel.NoLogin)
                return bOk;

            bOk = true;
            return bOk;
        }

        public bool ArePaperSettingForCurrentUser()
        {
            bool bOk = false;
            // Every level except NoLogin may change paper settings.
            if (GetCurrentUserLevel(false) == UserLevel.NoLogin)
                return bOk;

            bOk = true;
            return bOk;
        }

        /// <summary>
        /// Calculate what the scale factor would be going from source to destination paper size
        /// </summary>
        public double CalcScaleFromPaperSizes(PAPER_SIZE_REF psFrom, PAPER_SIZE_REF psTo)
        {
            // Uses a fresh list with 200-inch limits and all groups enabled, so the shared
            // paperList and the scanner width do not affect the result. Despite the names,
            // destWidth receives psFrom's width, so the result is psTo's width over psFrom's width
            // as a percentage. For example, going from 8.5 to 11 inches wide gives 11 / 8.5 * 100
            // ≈ 129.4.
            PaperSizesList paperList = new PaperSizesList();

            paperList.maxWidthInches = 200.0;
            paperList.maxHeightInches = 200.0;
            paperList.populatePaperSizeList(false, true, true, true, true, true);

            double destWidth = 0.0;
            double destLength = 0.0;

            paperList.GetPaperSizeInches(psFrom, out destWidth, out destLength);

            double sourceWidth = 0.0; 
            double sourceLength = 0.0;

            paperList.GetPaperSizeInches(psTo, out sourceWidth, out sourceLength);

            return (sourceWidth / destWidth) * 100.0;
        }

		/// <summary>
		/// When auto-size has detected a width, it converts that width and its offset to pixels and
		/// returns true. Otherwise it returns the full scanner width with a zero offset and false.
		/// At 300 dpi, an 8.5 in width with a 0.25 in offset gives 2550 and 75; the casts truncate
		/// any fraction.
		/// </summary>
		public bool GetAutoSizeResult(int dpi, out int paperWidthPixels, out int offsetX)        
        { 
			if (autoWidthInches != 0.0)
			{
				paperWidthPixels = (int)(dpi * autoWidthInches);
				offsetX = (int)(dpi * this.autoWidthOffsetInches);
				return true;
			}

            paperWidthPixels = (int)(dpi * scannerWidth);
			offsetX = 0;

			return false;

		}

		/// <summary>
		/// Both outputs stay 0 when the preset's paper size is not found. For example, 8.5 x 11 in
		/// at 300 dpi gives 2550 x 3300 pixels, truncated by the int casts.
		/// </summary>
		public bool GetCurrentFixedPaperSizePixels(int dpi, out int paperWidthPixels, out int paperLengthPixels)
		{
			paperWidthPixels = 0;
			paperLengthPixels = 0;

			bool ok = GetCurrentFixedPaperSizeInches(out double paperWidthInches, out double paperLengthInches);
			
			if (ok)
			{
				paperWidthPixels = (int)(dpi * paperWidthInches);
				paperLengthPixels = (int)(dpi * paperLengthInches);
			}

            return ok;
		}

		/// <summary>
		/// Replaces any zero or negative width or length in all six custom slots with 200.0.
		/// Positive values are left unchanged.
		/// </summary>
		public void CheckCustomPaperSizes()
        {

			SWLog.WriteEntry(startuplog!, " CheckCustomPaperSizes" , false);

            if (appSettings.userSize1.width <= 0.0)
                appSettings.userSize1.width = 200.0;


            if (appSettings.userSize1.length <= 0.0)
                appSettings.userSize1.length = 200.0;


            if (appSettings.userSize2.width <= 0.0)
                appSettings.userSize2.width = 200.0;


            if (appSettings.userSize2.length <= 0.0)
                appSettings.userSize2.length = 200.0;


            if (appSettings.userSize3.width <= 0.0)
                appSettings.userSize3.width = 200.0;


            if (appSettings.userSize3.length <= 0.0)
                appSettings.userSize3.length = 200.0;

   
			if (appSettings.userSize4.width <= 0.0)
                appSettings.userSize4.width = 200.0;


            if (appSettings.userSize4.length <= 0.0)
                appSettings.userSize4.length = 200.0;

            if (appSettings.userSize5.width <= 0.0)
                appSettings.userSize5.width = 200.0;


            if (appSettings.userSize5.length <= 0.0)
                appSettings.userSize5.length = 200.0;

            if (appSettings.userSize6.width <= 0.0)
                appSettings.userSize6.width = 200.0;


            if (appSettings.userSize6.length <= 0.0)
                appSettings.userSize6.length = 200.0;
		}

        /// <summary>
        /// Indices 0 to 5 map to slots 1 to 6 and return true. Any other index still sets ps to
        /// slot 1 but returns false.
        /// </summary>
        public bool GetUserPaperSize(int num, out userPaperSizeMM ps)
        {

			bool rc = false;

            ps = appSettings.userSize1!;

            switch (num)
            {
                case 0:
                    ps = appSettings.userSize1!;
                    rc = true;
                break;
                case 1:
                    rc = true;
                    ps = appSettings.userSize2!;
                    break;
                case 2:
                    rc = true;
                    ps = appSettings.userSize3!;
                    break;
                case 3:
                    rc = true;
                    ps = appSettings.userSize4!;
                    break;
                case 4:
                    rc = true;
                    ps = appSettings.userSize5!;
                    break;
                case 5:
                    rc = true;
                    ps = appSettings.userSize6!;
                    break;
            }            

            return rc;
		}

        public userPaperSizeMM GetUserPaperSize(int num)
        {
            // Same 0-based mapping, but an out-of-range index silently returns slot 1, with
            // nothing to tell the caller apart from a real slot 1.
            switch (num)
            {
                case 0:
                    return appSettings.userSize1;
                case 1:
                    return appSettings.userSize2;
                case 2:
                    return appSettings.userSize3;
                case 3:
                    return appSettings.userSize4;
                case 4:
                    return appSettings.userSize5;
                case 5:
                    return appSettings.userSize6;
            }

            return appSettings.userSize1;
        }

        /// <summary>
        /// Rebuilding right away makes the shared list's width limit follow the new scanner width,
        /// which is also the fallback width used by GetAutoSizeResult.
        /// </summary>
        public void SetScannerWidth(Double widthInches)
        {
            scannerWidth = widthInches;

            BuildPaperSizeList();
        }

        public Double GetScannerWidthInches()
        {
            return scannerWidth;
        }

        public bool GetCurrentFixedPaperSizeInches(out double paperWidthInches, out double paperLengthInches)
        {
            // Reads the shared list as last populated and needs paperList to be non-null. The
            // result reflects whichever groups were populated most recently.
            return paperList!.GetPaperSizeInches(currentPreset.paperSize, out paperWidthInches, out paperLengthInches);
        }

        /// <summary>
        /// The slots here are 1-based (1 to 6), unlike the 0-based getters, and any other number
        /// returns false. Values are stored without checks, so zero or negative sizes remain until
        /// CheckCustomPaperSizes runs.
        /// </summary>
        public bool SetUserPaperSize(int paperSizeNum, double widthMM, double lengthMM)
        {
            switch(paperSizeNum)
            {
                case 1:
                    appSettings.userSize1.width = widthMM;
                    appSettings.userSize1.length = lengthMM;
                break;
                case 2:
                    appSettings.userSize2.width = widthMM;
                    appSettings.userSize2.length = lengthMM;
                    break;
                case 3:
                    appSettings.userSize3.width = widthMM;
                    appSettings.userSize3.length = lengthMM;
                    break;
                case 4:
                    appSettings.userSize4.width = widthMM;
                    appSettings.userSize4.length = lengthMM;
                    break;
                case 5:
                    appSettings.userSize5.width = widthMM;
                    appSettings.userSize5.length = lengthMM;
                    break;
                case 6:
                    appSettings.userSize6.width = widthMM;
                    appSettings.userSize6.length = lengthMM;
                    break;
                default:
                    return false;
            }

            return true;
        }

        private void BuildPaperSizeList()
        {
            // The width limit comes from the scanner, and the height limit is fixed at 200 inches.
            // Auto is always included, and the groups follow the settings switches.
            paperList!.maxWidthInches = scannerWidth;
            paperList.maxHeightInches = 200.0;

            PaperSizesInfo(out bool iso, out bool ansi, out bool arch, out bool jisb, out bool custom);

            paperList.populatePaperSizeList(true, iso, ansi, arch, jisb, custom);
        }

        public PaperSizesList GetPaperSizeList()
        {
            // Rebuilds on every call, so settings changes are picked up before the list is
            // returned.
            BuildPaperSizeList();

            return paperList!;
        }

        public List<PaperSizesList.PaperSizes>? GetPaperSizeList(bool auto, bool iso, bool ansi, bool arch, bool jisb, bool custom)
        {
            // Populates the shared list with the caller's switches but leaves the width and height
            // limits as the last build set them.
            return paperList!.populatePaperSizeList(auto, iso, ansi, arch, jisb, custom);
        }

        /// <summary>
        /// Looks for an exact, case-sensitive name match in a list with every group and auto
        /// enabled, and the first match wins. An unknown name leaves the defaults, A4 in the ISO
        /// group.
        /// </summary>
        public void GetPaperSizeInfoFromString(string psStr, out PAPER_SIZE_REF paperSizeRef, out PAPER_GROUP_REF paperGroupRef)
        {
			paperSizeRef = PAPER_SIZE_REF.PAPER_SIZE_A4;
			paperGroupRef = PAPER_GROUP_REF.ISO;

			List<PaperSizesList.PaperSizes>? papers = paperList!.populatePaperSizeList(true, true, true, true, true, true);

            int count = papers!.Count();
            for(int i = 0; i < count; ++i)
            {
                if(papers[i].paperName == psStr)
                {
                    paperSizeRef = papers[i].paperRef;
                    paperGroupRef = papers[i].groupRef;
                    break;
                }
            }
        }

        /// <summary>
        /// Copies the five group switches straight from settings, for use by BuildPaperSizeList.
        /// </summary>
        public void PaperSizesInfo(out bool iso, out bool ansi, out bool arch, out bool jisb, out bool custom)
        {
            iso = appSettings.papersizesISOActive;
            ansi = appSettings.papersizesANSIActive;
            arch = appSettings.papersizesARCHActive;
            jisb = appSettings.papersizesJISBActive;
            custom = appSettings.papersizesCUSTOMActive;
        }
		public bool GetUsesMM()
        {
            return appSettings.usesMM;
        }
        public void SetUsesMM(bool usesMM)
        {
	        appSettings.usesMM = usesMM;
        }

		public bool IsAnyCloudServiceAvailable(CloudServiceFunction cloudServiceFunction)
        {
            // CSN_ANY succeeds if either Dropbox or Box passes the checks in
            // IsCloudServiceAvailable.
            return IsCloudServiceAvailable(CloudServiceName.CSN_ANY, cloudServiceFunction);
        }

        /// <summary>
        /// The user must first be allowed to use the cloud function. CSN_ANY then succeeds if
        /// either Dropbox or Box is allowed for the user's level, or with user accounts off by the
        /// no-users switches. Other levels (an Administrator with accounts on) always get false.
        /// </summary>
        public bool IsCloudServiceAvailable(CloudServiceName cloudservice, CloudServiceFunction cloudServiceFunction)
        {
            bool avail = false;
            avail = CanCurrentUserUseCloud(cloudServiceFunction);

            if (avail == true)
            {
                // It is reset to false so that permission for the function alone grants nothing. A
                // service switch below must also match, and an unlisted service value stays false.
                avail = false;
                switch (cloudservice)
                {
                    case CloudServiceName.CSN_ANY:
                        // These three ifs are independent rather than else-if, so any one of them
                        // can set avail. For example, with accounts off, the no-users switches
                        // apply whatever level the current user object holds.
                        if(currentUser!.userLevel == UserLevel.User)
                        {
                            if(appSettings.allowDropBoxForUsers == true || appSettings.allowBoxForUsers == true) 
                                avail = true;                    
                        }
                        if(currentUser.userLevel == UserLevel.PowerUser)
                        {
                            if(appSettings.allowDropBoxForPowerUsers == true || appSettings.allowBoxForPowerUsers == true)
                                avail = true;
                        }
                        if(!appSettings.UsersActive)
                        {
                            if(appSettings.allowDropBoxForNoUsers == true || appSettings.allowBoxForNoUsers == true)
                                avail = true;
                        }
                        break;
                    case CloudServiceName.CSN_DROPBOX:
                        if(currentUser!.userLevel == UserLevel.User)
                        {
                            if(appSettings.allowDropBoxForUsers == true)
                                avail = true;                    
                        }
                        if(currentUser.userLevel == UserLevel.PowerUser)
                        {
                            if(appSettings.allowDropBoxForPowerUsers == true)
                                avail = true;
                        }
                        if(!appSettings.UsersActive)
                        {
                            if(appSettings.allowDropBoxForNoUsers == true)
                                avail = true;
                        }
                    break;
                    case CloudServiceName.CSN_BOX:
                        if(currentUser!.userLevel == UserLevel.User)
                        {
                            if(appSettings.allowBoxForUsers == true)
                                avail = true;                    
                        }
                        if(currentUser.userLevel == UserLevel.PowerUser)
                        {
                            if(appSettings.allowBoxForPowerUsers == true)
                                avail = true;
                        }
                        if(!appSettings.UsersActive)
                        {
                            if(appSettings.allowBoxForNoUsers == true)
                                avail = true;
                        }
                    break;
                }   
            }

            return avail;
        }

		/// <summary>
		/// Stops the timers, runs the cloud helper in download mode, and waits for it to finish. It
		/// then looks in the CloudDownload folder for a file named "downloaded" with any extension.
		/// It returns false only when the helper cannot be started. A true result can still come
		/// with an empty path when no file arrived.
		/// </summary>
		public bool SpawnCloudAppForFileDownload(out string downloadedFilePath, CloudServiceName cloudServiceName)
        {
            // shut down other stuff running. Should clear a lot of memory used!
            TimersStop();

            // get the cloud service app path 
            downloadedFilePath = "";
            // The helper receives this through -r. The search after exit compares names without
            // extension, so "downloaded.pdf" and "downloaded.jpg" both match.
            string retName = "downloaded" ;
            string sSettingsFolder = GetSettingsFolder()!;
            // The helpers sit beside this assembly. A service other than Dropbox or Box leaves
            // only the directory as the file name, so Start throws and the catch reports it.
            String cloudAppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +"\\";

            switch(cloudServiceName)
            {
                case CloudServiceName.CSN_DROPBOX:
                cloudAppPath += "GarbeLia.exe";
                break;
                case CloudServiceName.CSN_BOX:
                cloudAppPath += "GalvoDex.exe";
                break;
            }

            string tempDLFolder = sSettingsFolder + "\\CloudDownload";
            // Emptying the folder first keeps a leftover file from an earlier run from being taken
            // as this download. Delete errors are ignored, so a locked old file can remain and
            // still match.
            if(Directory.Exists(tempDLFolder) == false)
            {
                Directory.CreateDirectory(tempDLFolder);
            }
            else
            {
                // try and delete any files in there!
                try
                {
                    string[] files = Directory.GetFiles(tempDLFolder);
                    if(files != null) 
                    {
                        foreach(string file in files)
                        {
                            File.Delete(file);
                        }
                    }
                }
                catch { }
            }
                
            // The slots are positional: index 3 holds the theme, and 7 and 8 hold the web view
            // folders on embedded systems only. Unused slots stay "", and String.Join still places
            // spaces around them, so the command line can contain runs of spaces. The user
            // argument is empty when accounts are off.
            string[] paramsToPass = {"-d", "\"-f:" + tempDLFolder + "\"", appSettings.UsersActive ? "\"-user:" + currentUser!.name + "\"" : "",
                                     "-theme:dark", "\"-s:" + settingsFolder + "\"", "-l:" + appSettings.lang, "-r:" + retName, "", ""};

            // Theme 1 is the light theme, matching GetResURI's use of the second colour set for 1.
            if (appSettings.theme == 1)
            {
               paramsToPass[3] = "-theme:light";
            }

            if (IsEmbeddedSystem() == true)
            {
                // the cloudapp requires the directory that contains all the os folders for webview 
                // however in the kiosk we launched this from the bios temp folder.
                string sysDir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule!.FileName) + "\\webView2";
                paramsToPass[7] = "\"-wv:" + sysDir + "\"";
                paramsToPass[8] = "\"-tempWV" + browserTempFolder + "\"";
            }
            
            String paramsJoined = String.Join(" ", paramsToPass);

            System.Diagnostics.Process extProc = new System.Diagnostics.Process();
            extProc.StartInfo.FileName = cloudAppPath;
            extProc.StartInfo.Arguments = paramsJoined;
            extProc.StartInfo.CreateNoWindow = true;
            extProc.StartInfo.UseShellExecute = false;
            extProc.StartInfo.RedirectStandardError = false;
            // Standard output lines go asynchronously to ProcOutputHandler once
            // BeginOutputReadLine is called. procMessage is cleared before the start.
            extProc.StartInfo.RedirectStandardOutput = true;
			extProc.StartInfo.Verb = "runas";
            extProc.OutputDataReceived += new DataReceivedEventHandler(ProcOutputHandler);
            procMessage = "";
            try
            {

                extProc.Start();
                extProc.BeginOutputReadLine();
                // WaitForExit blocks the calling thread until the helper exits, so the timers stay
                // stopped for the whole session.
                extProc.WaitForExit();
                // the cloud application returns an exit value of 1 if it was due to a power down setting
                if (extProc.ExitCode == 1)
                {
                    EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_RESTART_PROGRAM, true);
                }

            }
            catch (Exception exp)
            {
                // Start failures end up here. The timers are restarted before returning false, so
                // the timer state matches the normal path.
                BaseMessageDialog.ShowDialog(exp.Message, false, true);

                // ok we are done restart what we closed
                TimersStart();

                return false;
            }

            // search the download folder looking for the one we are interested in
            try
            {
                string[] files = Directory.GetFiles(tempDLFolder);
                if (files != null)
                {
                    foreach (string filePath in files)
                    {
                        string fileName = Path.GetFileName(filePath);

                        // If several files match, the last one in enumeration order wins. If none
                        // match, downloadedFilePath stays "" even though the method returns true.
                        if (Path.GetFileNameWithoutExtension(filePath) == retName)
                        {
                            downloadedFilePath = filePath;
                        }
                    }
                }
            }
            catch 
            { 
            
            }
            
            // ok we are done restart what we closed
            TimersStart();

            return true;
        }

		/// <summary>
		/// Uploads filePath through a cloud helper chosen from the user's last used service and
		/// waits for it to exit. Errors are only shown in a dialog; nothing is returned.
		/// </summary>
		public void SpawnCloudAppForfileSend(string filePath)
        {
            // shut down other stuff running. Should clear a lot of memory used!
            TimersStop();

            // find out what is the last cloud service the user used, otherwise use dropbox
            CloudServiceName dfltCloudDis = CloudServiceName.CSN_DROPBOX;
            // CSN_ANY means that no service has been recorded yet, so Dropbox stays the default.
            if (currentUser!.lastUsedCloudService != CloudServiceName.CSN_ANY)
            {
                dfltCloudDis = currentUser.lastUsedCloudService;
            }
            // as the scan view shows it: the other service when this one may not upload
            CloudServiceName other = dfltCloudDis == CloudServiceName.CSN_DROPBOX ? CloudServiceName.CSN_BOX : CloudServiceName.CSN_DROPBOX;
            // For example, if the last service was Dropbox, Dropbox may not upload, and Box may,
            // then Box is used. If neither may upload, the default is kept and the helper is still
            // launched.
            if (!IsCloudServiceAvailable(dfltCloudDis, CloudServiceFunction.CSF_UPLOAD) && IsCloudServiceAvailable(other, CloudServiceFunction.CSF_UPLOAD))
            {
                dfltCloudDis = other;
            }

            // get the cloud service app path 
            String cloudAppPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";

            switch (dfltCloudDis)
            {
                case CloudServiceName.CSN_DROPBOX:
                cloudAppPath += "GarbeLia.exe";
                break;
                case CloudServiceName.CSN_BOX:
                cloudAppPath += "GalvoDex.exe";
                break;
            }

            // The slots are positional: index 3 holds the theme, and 6 and 7 hold the web view
            // folders. Unlike the download path, these folders are passed on every system, not
            // only on embedded ones. Output is not redirected.
            string[] paramsToPass = {"-u", "-f:\"" + filePath + "\"", appSettings.UsersActive ? "\"-user:" + currentUser!.name + "\"" : "", "", "\"-s:" + settingsFolder + "\"", "-l:" + appSettings.lang, "", "" };

            if (((App)Application.Current).appSettings.theme == 1)
            {
                paramsToPass[3] = "-theme:light";
            }
            else
            {
                paramsToPass[3] = "-theme:dark";
            }

            // the cloudapp requires the directory that contains all the os folders for webview 
            // however in the kiosk we launched this from the bios temp folder.
            string sysDir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule!.FileName) + "\\webView2";
            paramsToPass[6] = "\"-wv:" + sysDir + "\"";
            paramsToPass[7] = "\"-tempWV" + browserTempFolder + "\"";


			String paramsJoined = String.Join(" ", paramsToPass);

            System.Diagnostics.Process extProc = new System.Diagnostics.Process();
            extProc.StartInfo.FileName = cloudAppPath;
            extProc.StartInfo.Arguments = paramsJoined;
            extProc.StartInfo.UseShellExecute = false;
            extProc.StartInfo.RedirectStandardError = false;
            extProc.StartInfo.RedirectStandardOutput = false;
            procMessage = "";
            try
            {
                // Blocks until the helper exits. Whether it fails or not, TimersStart after the
                // catch always runs.
                extProc.Start();
                extProc.WaitForExit();

                // the cloud application returns an exit value of 1 if it was due to a power down setting
                if (extProc.ExitCode == 1)
                {
                    EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_RESTART_PROGRAM, true);
                }

            }
            catch(Exception exp)
            {
                BaseMessageDialog.ShowDialog(exp.Message, false, true);
            }

            
            // ok we are done restart what we closed
            TimersStart();
        }

        /// <summary>
        /// Reports that the PC should shut down only on an embedded system.
        /// </summary>
        public bool GetShutDownPC()
        {
            if (IsEmbeddedSystem() == true)
            {
                return true;
            }

            return false;
        }
    }
}

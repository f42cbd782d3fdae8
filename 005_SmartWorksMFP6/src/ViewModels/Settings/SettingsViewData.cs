using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace SmartWorks_MFP6.ViewModels.Settings
{
	/// <summary>
	/// View model of the settings screen. The settings menus bind their labels, visibilities and
	/// selection brushes to these properties by name. Each label setter prefixes the value with its
	/// resource caption; the setters and Set methods that stand for a preset value also write it into
	/// currentEditPreset, the preset being edited, and those that stand for a program setting write
	/// it into the app settings.
	/// </summary>
	public class SettingsViewData : System.ComponentModel.INotifyPropertyChanged
	{
		private App pApp = (App)Application.Current;

		/// <summary>
		/// The preset the preset menus edit; set through OnChangePreset.
		/// </summary>
		public Preset currentEditPreset;

		public SolidColorBrush on;
		public SolidColorBrush off;

		#region menu titles

		private string _progPrefsString;
		public string progPrefsString
		{
			get { return _progPrefsString; }
			set { _progPrefsString = value; OnPropertyChanged("progPrefsString"); }
		}
		private string _printerSettingString;
		public string printerSettingString
		{
			get { return _printerSettingString; }
			set { _printerSettingString = value; OnPropertyChanged("printerSettingString"); }
		}
		private string _scannerSettingString;
		public string scannerSettingString
		{
			get { return _scannerSettingString; }
			set { _scannerSettingString = value; OnPropertyChanged("scannerSettingString"); }
		}
		private string _fileSettingsStr;
		public string fileSettingsStr
		{
			get { return _fileSettingsStr; }
			set { _fileSettingsStr = value; OnPropertyChanged("fileSettingsStr"); }
		}
		private string _presetStr;
		public string presetStr
		{
			get { return _presetStr; }
			set { _presetStr = value; OnPropertyChanged("presetStr"); }
		}
		private string _systemAdminString;
		public string systemAdminString
		{
			get { return _systemAdminString; }
			set { _systemAdminString = value; OnPropertyChanged("systemAdminString"); }
		}
		private string _userAccountsString;
		public string userAccountsString
		{
			get { return _userAccountsString; }
			set { _userAccountsString = value; OnPropertyChanged("userAccountsString"); }
		}
		private string _emailSettingsString;
		public string emailSettingsString
		{
			get { return _emailSettingsString; }
			set { _emailSettingsString = value; OnPropertyChanged("emailSettingsString"); }
		}
		private string _prefsString;
		public string prefsString
		{
			get { return _prefsString; }
			set { _prefsString = value; OnPropertyChanged("prefsString"); }
		}
		private string _slideMenuString;
		public string slideMenuString
		{
			get { return _slideMenuString; }
			set { _slideMenuString = value; OnPropertyChanged("slideMenuString"); }
		}
		/// <summary>
		/// On or Off, shown beside the Accounting entry of the administration menu.
		/// </summary>
		private string _accountingOn;
		public string accountingOn
		{
			get { return _accountingOn; }
			set { _accountingOn = value; OnPropertyChanged("accountingOn"); }
		}
		private Visibility _ScannerSettingVis;
		public Visibility ScannerSettingVis
		{
			get { return _ScannerSettingVis; }
			set { _ScannerSettingVis = value; OnPropertyChanged("ScannerSettingVis"); }
		}

		#endregion

		#region program preferences

		private string _unitsString;
		public string unitsString
		{
			get { return _unitsString; }
			set { _unitsString = Properties.Resources.UnitsString + ": " + value; OnPropertyChanged("unitsString"); }
		}
		private string _langString;
		public string langString
		{
			get { return _langString; }
			set { _langString = Properties.Resources.LanguageString + ": " + value; OnPropertyChanged("langString"); }
		}
		private string _progTimeOutMins;
		public string progTimeOutMins
		{
			get { return _progTimeOutMins; }
			set { _progTimeOutMins = value + " " + Properties.Resources.minsString; OnPropertyChanged("progTimeOutMins"); }
		}
		private string _themeString;
		public string themeString
		{
			get { return _themeString; }
			set { _themeString = Properties.Resources.ThemeString + ": " + value; OnPropertyChanged("themeString"); }
		}
		private string _functionsDisplayedString;
		public string functionsDisplayedString
		{
			get { return _functionsDisplayedString; }
			set { _functionsDisplayedString = value; OnPropertyChanged("functionsDisplayedString"); }
		}
		private string _papersDisplayedString;
		public string papersDisplayedString
		{
			get { return _papersDisplayedString; }
			set { _papersDisplayedString = value; OnPropertyChanged("papersDisplayedString"); }
		}
		/// <summary>
		/// The value is in the display unit; the unit is appended here.
		/// </summary>
		private string _autoToPaperSizeToleranceString;
		public string autoToPaperSizeToleranceString
		{
			get { return _autoToPaperSizeToleranceString; }
			set { _autoToPaperSizeToleranceString = Properties.Resources.AutotonearestStandardToleranceString + ": " + value + " " + UnitStr(); OnPropertyChanged("autoToPaperSizeToleranceString"); }
		}
		private string _autoCropSizeString;
		public string autoCropSizeString
		{
			get { return _autoCropSizeString; }
			set { _autoCropSizeString = Properties.Resources.AutoCropSizeString + ": " + value + " " + UnitStr(); OnPropertyChanged("autoCropSizeString"); }
		}

		private string _paperSize1Str;
		public string paperSize1Str
		{
			get { return _paperSize1Str; }
			set { _paperSize1Str = value; OnPropertyChanged("paperSize1Str"); }
		}
		private string _paperSize2Str;
		public string paperSize2Str
		{
			get { return _paperSize2Str; }
			set { _paperSize2Str = value; OnPropertyChanged("paperSize2Str"); }
		}
		private string _paperSize3Str;
		public string paperSize3Str
		{
			get { return _paperSize3Str; }
			set { _paperSize3Str = value; OnPropertyChanged("paperSize3Str"); }
		}
		private string _paperSize4Str;
		public string paperSize4Str
		{
			get { return _paperSize4Str; }
			set { _paperSize4Str = value; OnPropertyChanged("paperSize4Str"); }
		}
		private string _paperSize5Str;
		public string paperSize5Str
		{
			get { return _paperSize5Str; }
			set { _paperSize5Str = value; OnPropertyChanged("paperSize5Str"); }
		}
		private string _paperSize6Str;
		public string paperSize6Str
		{
			get { return _paperSize6Str; }
			set { _paperSize6Str = value; OnPropertyChanged("paperSize6Str"); }
		}

		private string UnitStr()
		{
			return pApp.appSettings.usesMM ? Properties.Resources.mmString : Properties.Resources.InchesString;
		}

		/// <summary>
		/// Lists the home functions that are switched on, e.g. "Functions Displayed: Copy, Scan".
		/// </summary>
		public void UpdateFunctionsDisplayedSting()
		{
			bool copy, scan, print, edit, archive, fadgi;
			pApp.GetFunctionsAvailable(out copy, out scan, out print, out edit, out archive, out fadgi);
			string list = "";
			list = AddToList(list, copy, Properties.Resources.CopyString);
			list = AddToList(list, scan, Properties.Resources.ScanString);
			list = AddToList(list, archive, Properties.Resources.CopyAndArchiveString);
			list = AddToList(list, print, Properties.Resources.PrintString);
			list = AddToList(list, edit, Properties.Resources.EditString);
			functionsDisplayedString = Properties.Resources.FunctionsDisplayedString + ": " + list;
		}

		/// <summary>
		/// Lists the paper families that are switched on, e.g. "Papers Displayed: ISO, ANSI".
		/// </summary>
		public void UpdatePapersDisplayedSting()
		{
			bool iso, ansi, arch, jisb, custom;
			pApp.PaperSizesInfo(out iso, out ansi, out arch, out jisb, out custom);
			string list = "";
			list = AddToList(list, iso, "ISO");
			list = AddToList(list, ansi, "ANSI");
			list = AddToList(list, arch, "ARCH");
			list = AddToList(list, jisb, "JIS");
			list = AddToList(list, custom, Properties.Resources.CustomString);
			papersDisplayedString = Properties.Resources.PapersDisplayedString + ": " + list;
		}

		private static string AddToList(string list, bool add, string item)
		{
			if (!add)
			{
				return list;
			}
			return list == "" ? item : list + ", " + item;
		}

		/// <summary>
		/// index is the custom slot 0..5 and the sizes are in millimetres. When setSize is true the
		/// size is stored in the app settings, whose slots are numbered 1..6, before the label of the
		/// slot is rebuilt.
		/// </summary>
		public void OnChangePaperSize(int index, double widthMM, double lengthMM, bool setSize)
		{
			if (setSize)
			{
				pApp.SetUserPaperSize(index + 1, widthMM, lengthMM);
			}
			string str = UserPaperSizeString(index, widthMM, lengthMM);
			switch (index)
			{
				case 0: paperSize1Str = str; break;
				case 1: paperSize2Str = str; break;
				case 2: paperSize3Str = str; break;
				case 3: paperSize4Str = str; break;
				case 4: paperSize5Str = str; break;
				case 5: paperSize6Str = str; break;
			}
		}

		/// <summary>
		/// "Custom 1: 210 x 297 mm", in the display unit.
		/// </summary>
		private string UserPaperSizeString(int index, double widthMM, double lengthMM)
		{
			string format = "0";
			double divisor = 1.0;
			if (!pApp.appSettings.usesMM)
			{
				format = "0.00";
				divisor = 25.4;
			}
			return Properties.Resources.CustomString + " " + (index + 1).ToString() + ": " + (widthMM / divisor).ToString(format) + " x " + (lengthMM / divisor).ToString(format) + " " + UnitStr();
		}

		/// <summary>
		/// Full name of a UI language code, in that language, e.g. "fr-FR" gives "français (France)".
		/// An unknown code is shown as it is.
		/// </summary>
		public string GetFullLanguageNameFromLanguageCode(string languageCode)
		{
			try
			{
				return new CultureInfo(languageCode).NativeName;
			}
			catch (ArgumentException)
			{
				return languageCode;
			}
		}

		#endregion

		#region users and sharing

		private Visibility _userAccountsOnVis = Visibility.Collapsed;
		/// <summary>
		/// Rows shown only while user accounts are on. Setting it also works out the rows that
		/// depend on the logon type, which show only while accounts are on.
		/// </summary>
		public Visibility userAccountsOnVis
		{
			get { return _userAccountsOnVis; }
			set
			{
				_userAccountsOnVis = value;
				OnPropertyChanged("userAccountsOnVis");
				UpdateLogonTypeVis();
			}
		}
		private Visibility _userAccountsLocalLogonVis = Visibility.Collapsed;
		public Visibility userAccountsLocalLogonVis
		{
			get { return _userAccountsLocalLogonVis; }
			set { _userAccountsLocalLogonVis = value; OnPropertyChanged("userAccountsLocalLogonVis"); }
		}
		private Visibility _LDAPVis = Visibility.Collapsed;
		public Visibility LDAPVis
		{
			get { return _LDAPVis; }
			set { _LDAPVis = value; OnPropertyChanged("LDAPVis"); }
		}
		private string _usersAccountsType;
		public string usersAccountsType
		{
			get { return _usersAccountsType; }
			set { _usersAccountsType = Properties.Resources.UserLogonString + ": " + value; OnPropertyChanged("usersAccountsType"); }
		}

		/// <summary>
		/// Chooses the logon type: local users (useDirectory false) or a directory of the given type.
		/// </summary>
		public void SetUserAccountsType(bool useDirectory, DirecoryServicesType directoryType)
		{
			pApp.appSettings.UseActiveDirectory = useDirectory;
			if (useDirectory)
			{
				pApp.appSettings.directoryServicesType = directoryType;
			}
			UpdateUserAccountsTypeString();
			UpdateLogonTypeVis();
		}

		private void UpdateUserAccountsTypeString()
		{
			if (!pApp.appSettings.UseActiveDirectory)
			{
				usersAccountsType = Properties.Resources.LocalUsersString;
			}
			else if (pApp.appSettings.directoryServicesType == DirecoryServicesType.AD)
			{
				usersAccountsType = Properties.Resources.ActiveDirectoryString;
			}
			else
			{
				usersAccountsType = Properties.Resources.LDAPString;
			}
		}

		/// <summary>
		/// Adding, exporting and importing users is for local users; the LDAP settings are for an
		/// LDAP logon. Both show only while user accounts are on.
		/// </summary>
		private void UpdateLogonTypeVis()
		{
			bool accountsOn = _userAccountsOnVis == Visibility.Visible;
			bool local = !pApp.appSettings.UseActiveDirectory;
			bool ldap = pApp.appSettings.UseActiveDirectory && pApp.appSettings.directoryServicesType == DirecoryServicesType.LDAP;
			userAccountsLocalLogonVis = (accountsOn && local) ? Visibility.Visible : Visibility.Collapsed;
			LDAPVis = (accountsOn && ldap) ? Visibility.Visible : Visibility.Collapsed;
		}

		private Visibility _sharingAllowedVis = Visibility.Collapsed;
		public Visibility sharingAllowedVis
		{
			get { return _sharingAllowedVis; }
			set { _sharingAllowedVis = value; OnPropertyChanged("sharingAllowedVis"); }
		}

		/// <summary>
		/// Shows or hides the sharing rows. With apply true the sharing is also switched on or off
		/// in Windows.
		/// </summary>
		public void SetAllowSharing(bool allowed, bool apply)
		{
			sharingAllowedVis = allowed ? Visibility.Visible : Visibility.Collapsed;
			if (apply)
			{
				if (allowed)
				{
					pApp.EnableSharing();
				}
				else
				{
					pApp.DisableSharing();
				}
			}
		}

		private Visibility _emailPrinterWarningOptionsVis = Visibility.Collapsed;
		public Visibility emailPrinterWarningOptionsVis
		{
			get { return _emailPrinterWarningOptionsVis; }
			set { _emailPrinterWarningOptionsVis = value; OnPropertyChanged("emailPrinterWarningOptionsVis"); }
		}

		#endregion

		#region remote management

		private string _remoteManagementLocation;
		public string remoteManagementLocation
		{
			get { return _remoteManagementLocation; }
			set { _remoteManagementLocation = Properties.Resources.RemoteManagementLocationString + ": " + value; OnPropertyChanged("remoteManagementLocation"); }
		}
		private string _remoteManagementPortTitle;
		public string remoteManagementPortTitle
		{
			get { return _remoteManagementPortTitle; }
			set { _remoteManagementPortTitle = value; OnPropertyChanged("remoteManagementPortTitle"); }
		}
		private Visibility _remoteManagementLocationVis = Visibility.Collapsed;
		public Visibility remoteManagementLocationVis
		{
			get { return _remoteManagementLocationVis; }
			set { _remoteManagementLocationVis = value; OnPropertyChanged("remoteManagementLocationVis"); }
		}
		private Visibility _remoteManagmentFolderConfigSettingsVis = Visibility.Collapsed;
		public Visibility remoteManagmentFolderConfigSettingsVis
		{
			get { return _remoteManagmentFolderConfigSettingsVis; }
			set { _remoteManagmentFolderConfigSettingsVis = value; OnPropertyChanged("remoteManagmentFolderConfigSettingsVis"); }
		}
		private Visibility _remoteMangementPortVis = Visibility.Collapsed;
		public Visibility remoteMangementPortVis
		{
			get { return _remoteMangementPortVis; }
			set { _remoteMangementPortVis = value; OnPropertyChanged("remoteMangementPortVis"); }
		}

		public void SetRemoteManagementLocationToLAN()
		{
			pApp.appSettings.remoteManagerLANOnly = true;
			remoteManagementLocation = Properties.Resources.LANString;
			SetRemoteManagementUI(pApp.appSettings.remoteManagementActive);
		}

		public void SetRemoteManagementLocationToOffsite()
		{
			pApp.appSettings.remoteManagerLANOnly = false;
			remoteManagementLocation = Properties.Resources.OffsiteString;
			SetRemoteManagementUI(pApp.appSettings.remoteManagementActive);
		}

		public void SetRemoteManagementPortUI(int port)
		{
			remoteManagementPortTitle = Properties.Resources.PortNumberString + ": " + port.ToString();
		}

		/// <summary>
		/// While remote management is on, the location is shown, and with it the port for the LAN
		/// or the folder settings for offsite.
		/// </summary>
		public void SetRemoteManagementUI(bool active)
		{
			bool lan = pApp.appSettings.remoteManagerLANOnly;
			remoteManagementLocationVis = active ? Visibility.Visible : Visibility.Collapsed;
			remoteMangementPortVis = (active && lan) ? Visibility.Visible : Visibility.Collapsed;
			remoteManagmentFolderConfigSettingsVis = (active && !lan) ? Visibility.Visible : Visibility.Collapsed;
		}

		#endregion

		#region scanner and file settings

		private string _scanDpiString;
		public string scanDpiString
		{
			get { return _scanDpiString; }
			set { _scanDpiString = value; OnPropertyChanged("scanDpiString"); }
		}
		private string _draftScanDpiString;
		public string draftScanDpiString
		{
			get { return _draftScanDpiString; }
			set { _draftScanDpiString = value; OnPropertyChanged("draftScanDpiString"); }
		}
		private string _standardScanDpiString;
		public string standardScanDpiString
		{
			get { return _standardScanDpiString; }
			set { _standardScanDpiString = value; OnPropertyChanged("standardScanDpiString"); }
		}
		private string _highScanDpiString;
		public string highScanDpiString
		{
			get { return _highScanDpiString; }
			set { _highScanDpiString = value; OnPropertyChanged("highScanDpiString"); }
		}

		/// <summary>
		/// Labels of the three quality levels' resolutions of one colour mode.
		/// </summary>
		public void SetScanDpiStrings(int lowDpi, int standardDpi, int highDpi)
		{
			scanDpiString = Properties.Resources.ScannerResoltionString + ": " + lowDpi.ToString() + "/" + standardDpi.ToString() + "/" + highDpi.ToString() + " " + Properties.Resources.DpiString;
			draftScanDpiString = Properties.Resources.QualityLowString + ": " + lowDpi.ToString() + " " + Properties.Resources.DpiString;
			standardScanDpiString = Properties.Resources.QualityStandardString + ": " + standardDpi.ToString() + " " + Properties.Resources.DpiString;
			highScanDpiString = Properties.Resources.QualityHighString + ": " + highDpi.ToString() + " " + Properties.Resources.DpiString;
		}

		/// <summary>
		/// title is the keypad's title, DpiString + " [" + colour mode + " " + quality + "]", which
		/// names the setting to change. A title that names none changes nothing.
		/// </summary>
		public void SetScanDpi(int dpi, string title)
		{
			string[] modes = { Properties.Resources.ColourString, Properties.Resources.GreyScaleString, Properties.Resources.BlackAndWhiteString };
			string[] qualityNames = { Properties.Resources.QualityLowString, Properties.Resources.QualityStandardString, Properties.Resources.QualityHighString };
			ScanQualtitySettings[] qualities = { pApp.appSettings.scanQualitySettingLow, pApp.appSettings.scanQualitySettingStandard, pApp.appSettings.scanQualitySettingHigh };

			for (int m = 0; m < modes.Length; m++)
			{
				for (int q = 0; q < qualities.Length; q++)
				{
					if (title == Properties.Resources.DpiString + " [" + modes[m] + " " + qualityNames[q] + "]")
					{
						if (m == 0)
							qualities[q].dpi = dpi;
						else if (m == 1)
							qualities[q].greydpi = dpi;
						else
							qualities[q].monodpi = dpi;

						if (m == 0)
							SetScanDpiStrings(qualities[0].dpi, qualities[1].dpi, qualities[2].dpi);
						else if (m == 1)
							SetScanDpiStrings(qualities[0].greydpi, qualities[1].greydpi, qualities[2].greydpi);
						else
							SetScanDpiStrings(qualities[0].monodpi, qualities[1].monodpi, qualities[2].monodpi);
						return;
					}
				}
			}
		}

		private string _scanSpeedString;
		public string scanSpeedString
		{
			get { return _scanSpeedString; }
			set { _scanSpeedString = Properties.Resources.ScanSpeedString + ": " + value; OnPropertyChanged("scanSpeedString"); }
		}
		private string _postScanMediaHandling;
		/// <summary>
		/// Hold or eject after the scan; the choice is also stored through the app.
		/// </summary>
		public string postScanMediaHandling
		{
			get { return _postScanMediaHandling; }
			set
			{
				_postScanMediaHandling = Properties.Resources.PostScanString + ": " + value;
				pApp.SetPostScanMediaHandling(value);
				OnPropertyChanged("postScanMediaHandling");
			}
		}
		private string _autoSizeType;
		/// <summary>
		/// Standard (the scanner's own auto size) or very high; the choice is also stored through
		/// the app.
		/// </summary>
		public string autoSizeType
		{
			get { return _autoSizeType; }
			set
			{
				_autoSizeType = Properties.Resources.MediaWidthString + ": " + value;
				pApp.SetAutoSizeType(value);
				OnPropertyChanged("autoSizeType");
			}
		}
		private string _powerSaverTimerStr;
		public string powerSaverTimerStr
		{
			get { return _powerSaverTimerStr; }
			set { _powerSaverTimerStr = Properties.Resources.PowerSaveTimeString + ": " + value + " " + Properties.Resources.minsString; OnPropertyChanged("powerSaverTimerStr"); }
		}

		private string _draftQualityFileCompression;
		public string draftQualityFileCompression
		{
			get { return _draftQualityFileCompression; }
			set { _draftQualityFileCompression = Properties.Resources.QualityLowString + ": " + value; OnPropertyChanged("draftQualityFileCompression"); }
		}
		private string _standardQualityFileCompression;
		public string standardQualityFileCompression
		{
			get { return _standardQualityFileCompression; }
			set { _standardQualityFileCompression = Properties.Resources.QualityStandardString + ": " + value; OnPropertyChanged("standardQualityFileCompression"); }
		}
		private string _highQualityFileCompression;
		public string highQualityFileCompression
		{
			get { return _highQualityFileCompression; }
			set { _highQualityFileCompression = Properties.Resources.QualityHighString + ": " + value; OnPropertyChanged("highQualityFileCompression"); }
		}

		#endregion

		#region preset being edited

		/// <summary>
		/// Makes preset the one the preset menus edit and refills every preset label from it.
		/// </summary>
		public void OnChangePreset(Preset preset)
		{
			currentEditPreset = preset;
			if (currentEditPreset != null)
			{
				UpdatePresetStrings();
			}
		}

		/// <summary>
		/// Each value comes from the preset itself, so the setters that write into the preset
		/// store what is already there.
		/// </summary>
		private void UpdatePresetStrings()
		{
			Preset p = currentEditPreset;
			editPresetName = p.PresetName;
			UpdateGlobalUser();
			presetQualityString = pApp.GetQualityStr(p.defaultQuality);
			PaperSizesList.PaperSizes pss = pApp.GetPaperSizeList().getPaperSizes(p.paperSize);
			_paperSizeString = Properties.Resources.PaperSizeString + ": " + pss.paperName;
			OnPropertyChanged("paperSizeString");
			ShowPaperSize(pss.paperName, false);
			presetfileTypeStr = pApp.GetFileTypeString(p.scanFileType);
			filePrefixStr = p.scanFilenamePrefix;
			presetCopiesStr = p.noOfCopies.ToString();
			switch (p.printJustify)
			{
				case PrintJustification.PRINT_JUSTIFY_LEFT:
					printpositionStr = Properties.Resources.LeftString;
					break;
				case PrintJustification.PRINT_JUSTIFY_CENTER:
					printpositionStr = Properties.Resources.CentreString;
					break;
				case PrintJustification.PRINT_JUSTIFY_RIGHT:
					printpositionStr = Properties.Resources.RightString;
					break;
			}

			// The scale rows are only shown here; nothing is written back into the preset.
			SetScaleGroup("");
			if (p.printFitToRoll)
			{
				AutoScaleRollActive = on;
				printScaleString = Properties.Resources.PrintAutoScaletoRollString;
			}
			else
			{
				_PercentageScaleString = p.printScale.ToString("0") + "%";
				OnPropertyChanged("PercentageScaleString");
				PercentageScaleActive = on;
				printScaleString = p.printScale.ToString("0") + "%";
			}

			switch (pApp.CheckPrinterSupportForPrintPurpose(p.ivecPrintPurpose))
			{
				case IVEC_PRINT_PURPOSE.IVEC_PP_CAD:
					printPurposeString = Properties.Resources.CADString;
					break;
				case IVEC_PRINT_PURPOSE.IVEC_PP_FLUORESCENCE:
					printPurposeString = Properties.Resources.FluorescenceString;
					break;
				default:
					printPurposeString = Properties.Resources.PhotoString;
					break;
			}

			renderingIntentStr = p.renderingIntent == RENDERING_INTENT.ABSOLUTE ? Properties.Resources.AbsoluteWhitePointString : Properties.Resources.RelativeWhitePointString;
			SetThresholdType(p.monoMode == MonoMode.Adaptive ? Properties.Resources.AdaptiveThresholding : Properties.Resources.SimpleThresholdingString);
			UpdateThresholdLevelStrings();
			UpdateBrightnessContrastStrings();
			UpdateSharpeningStrings();
			UpdateColourChangeStrings();
			SetBlackWhitePointsType(p.useAbsoluteThresholdWBPoint ? Properties.Resources.ThresholdString : Properties.Resources.StandardString);
			UpdateBWPointStrings();
			UpdateBluePrintStrings();
		}

		private string _editPresetName;
		public string editPresetName
		{
			get { return _editPresetName; }
			set { _editPresetName = value; OnPropertyChanged("editPresetName"); }
		}

		private string _globalUserString;
		public string globalUserString
		{
			get { return _globalUserString; }
			set { _globalUserString = Properties.Resources.UserGlobalString + ": " + value; OnPropertyChanged("globalUserString"); }
		}
		private Visibility _globalUserVis = Visibility.Collapsed;
		/// <summary>
		/// Only an administrator moves a preset between user and global level, and never a
		/// factory preset.
		/// </summary>
		public Visibility globalUserVis
		{
			get { return _globalUserVis; }
			set { _globalUserVis = value; OnPropertyChanged("globalUserVis"); }
		}

		public void ChangePresetLevel(PresetLevel level)
		{
			currentEditPreset.level = level;
			UpdateGlobalUser();
		}

		private void UpdateGlobalUser()
		{
			globalUserString = currentEditPreset.level == PresetLevel.USER_PRESET ? Properties.Resources.UserString : Properties.Resources.GlobalString;
			bool show = pApp.GetCurrentUserLevel(false) == UserLevel.Administrator && currentEditPreset.level != PresetLevel.FACTORY_PRESET;
			globalUserVis = show ? Visibility.Visible : Visibility.Collapsed;
		}

		private string _presetQualityString;
		public string presetQualityString
		{
			get { return _presetQualityString; }
			set { _presetQualityString = value; OnPropertyChanged("presetQualityString"); }
		}

		/// <summary>
		/// quality is the title of the chosen row: low, standard or high.
		/// </summary>
		public void OnChangeDefaultPresetQuality(string quality)
		{
			if (quality == Properties.Resources.QualityLowString)
				currentEditPreset.defaultQuality = QUALITY_SETTING.QUALITY_LOW;
			else if (quality == Properties.Resources.QualityStandardString)
				currentEditPreset.defaultQuality = QUALITY_SETTING.QUALITY_STANDARD;
			else if (quality == Properties.Resources.QualityHighString)
				currentEditPreset.defaultQuality = QUALITY_SETTING.QUALITY_HIGH;
			else
				return;
			presetQualityString = quality;
		}

		private string _presetfileTypeStr;
		public string presetfileTypeStr
		{
			get { return _presetfileTypeStr; }
			set { _presetfileTypeStr = Properties.Resources.FileTypeString + ": " + value; OnPropertyChanged("presetfileTypeStr"); }
		}
		private string _filePrefixStr;
		/// <summary>
		/// The file name prefix; it is also stored in the preset.
		/// </summary>
		public string filePrefixStr
		{
			get { return _filePrefixStr; }
			set
			{
				_filePrefixStr = Properties.Resources.FileNamePrefixString + ": " + value;
				currentEditPreset.scanFilenamePrefix = value;
				OnPropertyChanged("filePrefixStr");
			}
		}
		private string _presetCopiesStr;
		public string presetCopiesStr
		{
			get { return _presetCopiesStr; }
			set { _presetCopiesStr = Properties.Resources.CopiesString + ": " + value; OnPropertyChanged("presetCopiesStr"); }
		}
		private string _printpositionStr;
		/// <summary>
		/// Left, centre or right; the justification is also stored in the preset. Text that names
		/// none of them leaves the preset unchanged.
		/// </summary>
		public string printpositionStr
		{
			get { return _printpositionStr; }
			set
			{
				_printpositionStr = Properties.Resources.PrintPostionString + ": " + value;
				if (value == Properties.Resources.LeftString)
					currentEditPreset.printJustify = PrintJustification.PRINT_JUSTIFY_LEFT;
				else if (value == Properties.Resources.CentreString)
					currentEditPreset.printJustify = PrintJustification.PRINT_JUSTIFY_CENTER;
				else if (value == Properties.Resources.RightString)
					currentEditPreset.printJustify = PrintJustification.PRINT_JUSTIFY_RIGHT;
				OnPropertyChanged("printpositionStr");
			}
		}
		private string _printPurposeString;
		public string printPurposeString
		{
			get { return _printPurposeString; }
			set { _printPurposeString = Properties.Resources.PrintPurposeString + ": " + value; OnPropertyChanged("printPurposeString"); }
		}
		private string _renderingIntentStr;
		public string renderingIntentStr
		{
			get { return _renderingIntentStr; }
			set { _renderingIntentStr = Properties.Resources.RenderingIntentString + ": " + value; OnPropertyChanged("renderingIntentStr"); }
		}

		/// <summary>
		/// Everything except the absolute white point string is colorimetric.
		/// </summary>
		public void SetRenderingIntent(string intent)
		{
			currentEditPreset.renderingIntent = intent == Properties.Resources.AbsoluteWhitePointString ? RENDERING_INTENT.ABSOLUTE : RENDERING_INTENT.COLORIMETRIC;
			renderingIntentStr = intent;
		}

		public bool GetFineDetail()
		{
			return currentEditPreset.fineDetail;
		}

		public void SetFineDetail(bool fineDetail)
		{
			currentEditPreset.fineDetail = fineDetail;
		}

		public bool GetInvert()
		{
			return currentEditPreset.imageInvert;
		}

		public void SetInvert(bool invert)
		{
			currentEditPreset.imageInvert = invert;
		}

		#endregion

		#region print scale

		private string _printScaleString;
		public string printScaleString
		{
			get { return _printScaleString; }
			set { _printScaleString = Properties.Resources.ScaleString + ": " + value; OnPropertyChanged("printScaleString"); }
		}

		/// <summary>
		/// A percentage from a scale group: the preset prints at that scale instead of fitting the
		/// roll. Text that is not a number leaves the preset unchanged.
		/// </summary>
		private void SetPresetPrintScale(string scaleStr)
		{
			double scale;
			if (double.TryParse(scaleStr, out scale))
			{
				currentEditPreset.printFitToRoll = false;
				currentEditPreset.printScale = scale;
				printScaleString = scaleStr + "%";
			}
		}

		public void OnScaleToRoll()
		{
			AutoScaleRollActive = on;
			currentEditPreset.printFitToRoll = true;
			printScaleString = Properties.Resources.PrintAutoScaletoRollString;
			SetScaleGroup("ROLL");
		}

		/// <summary>
		/// Puts back the bare captions of every scale group except group. Setting a group's scale
		/// to a number makes that group the active one; setting it to "" restores its bare caption.
		/// </summary>
		private void SetScaleGroup(string group)
		{
			if (group != "%") { _PercentageScaleString = "%"; OnPropertyChanged("PercentageScaleString"); }
			if (group != "ISO") { _ISOScaleString = "ISO"; OnPropertyChanged("ISOScaleString"); }
			if (group != "ANSI") { _ANSIScaleString = "ANSI"; OnPropertyChanged("ANSIScaleString"); }
			if (group != "ARCH") { _ARCHScaleString = "ARCH"; OnPropertyChanged("ARCHScaleString"); }
			if (group != "JIS") { _JISBScaleString = "JIS"; OnPropertyChanged("JISBScaleString"); }
			if (group != "ANY") { _ANYScaleString = Properties.Resources.PaperSizeString; OnPropertyChanged("ANYScaleString"); }
		}

		private string _PercentageScaleString;
		public string PercentageScaleString
		{
			get { return _PercentageScaleString; }
			set
			{
				if (value == "")
				{
					_PercentageScaleString = "%";
				}
				else
				{
					_PercentageScaleString = value + "%";
					SetScaleGroup("%");
					PercentageScaleActive = on;
					SetPresetPrintScale(value);
				}
				OnPropertyChanged("PercentageScaleString");
			}
		}
		private string _ISOScaleString;
		public string ISOScaleString
		{
			get { return _ISOScaleString; }
			set
			{
				if (value == "")
				{
					_ISOScaleString = "ISO";
				}
				else
				{
					_ISOScaleString = "ISO: " + value + "%";
					SetScaleGroup("ISO");
					ISOScaleActive = on;
					SetPresetPrintScale(value);
				}
				OnPropertyChanged("ISOScaleString");
			}
		}
		private string _ANSIScaleString;
		public string ANSIScaleString
		{
			get { return _ANSIScaleString; }
			set
			{
				if (value == "")
				{
					_ANSIScaleString = "ANSI";
				}
				else
				{
					_ANSIScaleString = "ANSI: " + value + "%";
					SetScaleGroup("ANSI");
					ANSIScaleActive = on;
					SetPresetPrintScale(value);
				}
				OnPropertyChanged("ANSIScaleString");
			}
		}
		private string _ARCHScaleString;
		public string ARCHScaleString
		{
			get { return _ARCHScaleString; }
			set
			{
				if (value == "")
				{
					_ARCHScaleString = "ARCH";
				}
				else
				{
					_ARCHScaleString = "ARCH: " + value + "%";
					SetScaleGroup("ARCH");
					ARCHScaleActive = on;
					SetPresetPrintScale(value);
				}
				OnPropertyChanged("ARCHScaleString");
			}
		}
		private string _JISBScaleString;
		public string JISBScaleString
		{
			get { return _JISBScaleString; }
			set
			{
				if (value == "")
				{
					_JISBScaleString = "JIS";
				}
				else
				{
					_JISBScaleString = "JIS: " + value + "%";
					SetScaleGroup("JIS");
					JISBScaleActive = on;
					SetPresetPrintScale(value);
				}
				OnPropertyChanged("JISBScaleString");
			}
		}
		private string _ANYScaleString;
		/// <summary>
		/// Scale worked out from any two paper sizes.
		/// </summary>
		public string ANYScaleString
		{
			get { return _ANYScaleString; }
			set
			{
				if (value == "")
				{
					_ANYScaleString = Properties.Resources.PaperSizeString;
				}
				else
				{
					_ANYScaleString = Properties.Resources.PaperSizeString + ": " + value + "%";
					SetScaleGroup("ANY");
					ANYScaleActive = on;
					SetPresetPrintScale(value);
				}
				OnPropertyChanged("ANYScaleString");
			}
		}

		/// <summary>
		/// The scale brushes: setting one to on sets the others to off, so one scale row is lit.
		/// Setting one to off does not cascade.
		/// </summary>
		private Brush _PercentageScaleActive;
		public Brush PercentageScaleActive
		{
			get { return _PercentageScaleActive; }
			set { _PercentageScaleActive = value; if (on != null && value == on) ScaleActiveOff("%"); OnPropertyChanged("PercentageScaleActive"); }
		}
		private Brush _ISOScaleActive;
		public Brush ISOScaleActive
		{
			get { return _ISOScaleActive; }
			set { _ISOScaleActive = value; if (on != null && value == on) ScaleActiveOff("ISO"); OnPropertyChanged("ISOScaleActive"); }
		}
		private Brush _ANSIScaleActive;
		public Brush ANSIScaleActive
		{
			get { return _ANSIScaleActive; }
			set { _ANSIScaleActive = value; if (on != null && value == on) ScaleActiveOff("ANSI"); OnPropertyChanged("ANSIScaleActive"); }
		}
		private Brush _ARCHScaleActive;
		public Brush ARCHScaleActive
		{
			get { return _ARCHScaleActive; }
			set { _ARCHScaleActive = value; if (on != null && value == on) ScaleActiveOff("ARCH"); OnPropertyChanged("ARCHScaleActive"); }
		}
		private Brush _JISBScaleActive;
		public Brush JISBScaleActive
		{
			get { return _JISBScaleActive; }
			set { _JISBScaleActive = value; if (on != null && value == on) ScaleActiveOff("JIS"); OnPropertyChanged("JISBScaleActive"); }
		}
		private Brush _ANYScaleActive;
		public Brush ANYScaleActive
		{
			get { return _ANYScaleActive; }
			set { _ANYScaleActive = value; if (on != null && value == on) ScaleActiveOff("ANY"); OnPropertyChanged("ANYScaleActive"); }
		}
		private Brush _AutoScaleRollActive;
		public Brush AutoScaleRollActive
		{
			get { return _AutoScaleRollActive; }
			set { _AutoScaleRollActive = value; if (on != null && value == on) ScaleActiveOff("ROLL"); OnPropertyChanged("AutoScaleRollActive"); }
		}

		private void ScaleActiveOff(string except)
		{
			if (except != "%") PercentageScaleActive = off;
			if (except != "ISO") ISOScaleActive = off;
			if (except != "ANSI") ANSIScaleActive = off;
			if (except != "ARCH") ARCHScaleActive = off;
			if (except != "JIS") JISBScaleActive = off;
			if (except != "ANY") ANYScaleActive = off;
			if (except != "ROLL") AutoScaleRollActive = off;
		}

		#endregion

		#region paper size

		private string _paperSizeString;
		/// <summary>
		/// The paper size's name; the size is also stored in the preset, and its group's row is lit.
		/// </summary>
		public string paperSizeString
		{
			get { return _paperSizeString; }
			set
			{
				_paperSizeString = Properties.Resources.PaperSizeString + ": " + value;
				ShowPaperSize(value, true);
				OnPropertyChanged("paperSizeString");
			}
		}

		/// <summary>
		/// Lights the row of the paper's group and names the paper there; with store true the size
		/// is also written into the preset.
		/// </summary>
		private void ShowPaperSize(string psStr, bool store)
		{
			PAPER_SIZE_REF paperSizeVal;
			PAPER_GROUP_REF paperGroup;
			pApp.GetPaperSizeInfoFromString(psStr, out paperSizeVal, out paperGroup);
			if (store)
			{
				currentEditPreset.paperSize = paperSizeVal;
			}

			ISOPaperName = paperGroup == PAPER_GROUP_REF.ISO ? psStr : "";
			ANSIPaperName = paperGroup == PAPER_GROUP_REF.ANSI ? psStr : "";
			ARCHPaperName = paperGroup == PAPER_GROUP_REF.ARCH ? psStr : "";
			JISBPaperName = paperGroup == PAPER_GROUP_REF.JIS_B ? psStr : "";
			bool isFixed = paperGroup == PAPER_GROUP_REF.ISO || paperGroup == PAPER_GROUP_REF.ANSI || paperGroup == PAPER_GROUP_REF.ARCH || paperGroup == PAPER_GROUP_REF.JIS_B;
			fixedPaperString = isFixed ? psStr : "";
			userPaperString = paperGroup == PAPER_GROUP_REF.CUSTOM_GROUP ? psStr : "";

			switch (paperGroup)
			{
				case PAPER_GROUP_REF.AUTO_GROUP:
					if (paperSizeVal == PAPER_SIZE_REF.PAPER_SIZE_FULL_WIDTH)
						PaperActive("FULL");
					else if (paperSizeVal == PAPER_SIZE_REF.PAPER_SIZE_AUTO_TO_PAPER_WIDTH)
						PaperActive("AUTO_FIX");
					else
						PaperActive("AUTO");
					break;
				case PAPER_GROUP_REF.ISO:
					PaperActive("ISO");
					break;
				case PAPER_GROUP_REF.ANSI:
					PaperActive("ANSI");
					break;
				case PAPER_GROUP_REF.ARCH:
					PaperActive("ARCH");
					break;
				case PAPER_GROUP_REF.JIS_B:
					PaperActive("JIS");
					break;
				case PAPER_GROUP_REF.CUSTOM_GROUP:
					PaperActive("USER");
					break;
			}
		}

		/// <summary>
		/// Lights the row of one paper choice; a fixed family also lights the Fixed row.
		/// </summary>
		private void PaperActive(string which)
		{
			AutoActive = which == "AUTO" ? on : off;
			AutoSizeToFixActive = which == "AUTO_FIX" ? on : off;
			FullWidthActive = which == "FULL" ? on : off;
			UserSizeActive = which == "USER" ? on : off;
			ISOActive = which == "ISO" ? on : off;
			ANSIActive = which == "ANSI" ? on : off;
			ARCHActive = which == "ARCH" ? on : off;
			JISActive = which == "JIS" ? on : off;
			FixedActive = (which == "ISO" || which == "ANSI" || which == "ARCH" || which == "JIS") ? on : off;
		}

		private Brush _AutoActive;
		public Brush AutoActive
		{
			get { return _AutoActive; }
			set { _AutoActive = value; OnPropertyChanged("AutoActive"); }
		}
		private Brush _AutoSizeToFixActive;
		public Brush AutoSizeToFixActive
		{
			get { return _AutoSizeToFixActive; }
			set { _AutoSizeToFixActive = value; OnPropertyChanged("AutoSizeToFixActive"); }
		}
		private Brush _FullWidthActive;
		public Brush FullWidthActive
		{
			get { return _FullWidthActive; }
			set { _FullWidthActive = value; OnPropertyChanged("FullWidthActive"); }
		}
		private Brush _FixedActive;
		public Brush FixedActive
		{
			get { return _FixedActive; }
			set { _FixedActive = value; OnPropertyChanged("FixedActive"); }
		}
		private Brush _UserSizeActive;
		public Brush UserSizeActive
		{
			get { return _UserSizeActive; }
			set { _UserSizeActive = value; OnPropertyChanged("UserSizeActive"); }
		}
		private Brush _ISOActive;
		public Brush ISOActive
		{
			get { return _ISOActive; }
			set { _ISOActive = value; OnPropertyChanged("ISOActive"); }
		}
		private Brush _ANSIActive;
		public Brush ANSIActive
		{
			get { return _ANSIActive; }
			set { _ANSIActive = value; OnPropertyChanged("ANSIActive"); }
		}
		private Brush _ARCHActive;
		public Brush ARCHActive
		{
			get { return _ARCHActive; }
			set { _ARCHActive = value; OnPropertyChanged("ARCHActive"); }
		}
		private Brush _JISActive;
		public Brush JISActive
		{
			get { return _JISActive; }
			set { _JISActive = value; OnPropertyChanged("JISActive"); }
		}

		private string _fixedPaperString;
		public string fixedPaperString
		{
			get { return _fixedPaperString; }
			set { _fixedPaperString = value != "" ? Properties.Resources.FixedString + ": " + value : Properties.Resources.FixedString; OnPropertyChanged("fixedPaperString"); }
		}
		private string _userPaperString;
		public string userPaperString
		{
			get { return _userPaperString; }
			set { _userPaperString = value != "" ? Properties.Resources.CustomString + ": " + value : Properties.Resources.CustomString; OnPropertyChanged("userPaperString"); }
		}
		private string _ISOPaperName;
		public string ISOPaperName
		{
			get { return _ISOPaperName; }
			set { _ISOPaperName = value != "" ? "ISO: " + value : "ISO"; OnPropertyChanged("ISOPaperName"); }
		}
		private string _ANSIPaperName;
		public string ANSIPaperName
		{
			get { return _ANSIPaperName; }
			set { _ANSIPaperName = value != "" ? "ANSI: " + value : "ANSI"; OnPropertyChanged("ANSIPaperName"); }
		}
		private string _ARCHPaperName;
		public string ARCHPaperName
		{
			get { return _ARCHPaperName; }
			set { _ARCHPaperName = value != "" ? "ARCH: " + value : "ARCH"; OnPropertyChanged("ARCHPaperName"); }
		}
		private string _JISBPaperName;
		public string JISBPaperName
		{
			get { return _JISBPaperName; }
			set { _JISBPaperName = value != "" ? "JIS: " + value : "JIS"; OnPropertyChanged("JISBPaperName"); }
		}

		#endregion

		#region filters

		private string _thresholdType;
		public string thresholdType
		{
			get { return _thresholdType; }
			set { _thresholdType = Properties.Resources.ThresholdTypeString + ": " + value; OnPropertyChanged("thresholdType"); }
		}
		private Visibility _advancedThresholdVis = Visibility.Collapsed;
		public Visibility advancedThresholdVis
		{
			get { return _advancedThresholdVis; }
			set { _advancedThresholdVis = value; OnPropertyChanged("advancedThresholdVis"); }
		}
		private Visibility _simpleThresholdVisibility = Visibility.Collapsed;
		public Visibility simpleThresholdVisibility
		{
			get { return _simpleThresholdVisibility; }
			set { _simpleThresholdVisibility = value; OnPropertyChanged("simpleThresholdVisibility"); }
		}
		private string _advancedThresholdLevel;
		public string advancedThresholdLevel
		{
			get { return _advancedThresholdLevel; }
			set { _advancedThresholdLevel = value; OnPropertyChanged("advancedThresholdLevel"); }
		}
		private string _simpleThresholdLevel;
		public string simpleThresholdLevel
		{
			get { return _simpleThresholdLevel; }
			set { _simpleThresholdLevel = value; OnPropertyChanged("simpleThresholdLevel"); }
		}

		/// <summary>
		/// typeStr is the title of the chosen row; adaptive thresholding or, for any other text,
		/// simple thresholding. Only the level row of the chosen type is shown.
		/// </summary>
		public void SetThresholdType(string typeStr)
		{
			bool adaptive = typeStr == Properties.Resources.AdaptiveThresholding;
			currentEditPreset.monoMode = adaptive ? MonoMode.Adaptive : MonoMode.Threshold;
			thresholdType = adaptive ? Properties.Resources.AdaptiveThresholding : Properties.Resources.SimpleThresholdingString;
			advancedThresholdVis = adaptive ? Visibility.Visible : Visibility.Collapsed;
			simpleThresholdVisibility = adaptive ? Visibility.Collapsed : Visibility.Visible;
		}

		public void SetAdavancedThresholdLevel(int level)
		{
			currentEditPreset.adaptiveThresholdLevel = level;
			UpdateThresholdLevelStrings();
		}

		public void SetSimpleThresholdLevel(byte level)
		{
			currentEditPreset.monoThreshold = level;
			UpdateThresholdLevelStrings();
		}

		private void UpdateThresholdLevelStrings()
		{
			advancedThresholdLevel = Properties.Resources.AdaptiveThresholding + ": " + currentEditPreset.adaptiveThresholdLevel.ToString();
			simpleThresholdLevel = Properties.Resources.SimpleThresholdingString + ": " + currentEditPreset.monoThreshold.ToString();
		}

		private string _brightnessContrastString;
		public string brightnessContrastString
		{
			get { return _brightnessContrastString; }
			set { _brightnessContrastString = value; OnPropertyChanged("brightnessContrastString"); }
		}
		private string _brightnessString;
		public string brightnessString
		{
			get { return _brightnessString; }
			set { _brightnessString = value; OnPropertyChanged("brightnessString"); }
		}
		private string _ContrastString;
		public string ContrastString
		{
			get { return _ContrastString; }
			set { _ContrastString = value; OnPropertyChanged("ContrastString"); }
		}
		private string _GammaString;
		public string GammaString
		{
			get { return _GammaString; }
			set { _GammaString = value; OnPropertyChanged("GammaString"); }
		}

		public void SetBrightnessContrast(int brightness, int contrast, float gamma)
		{
			currentEditPreset.filterBrightness = brightness;
			currentEditPreset.filterContrast = contrast;
			currentEditPreset.filterGamma = gamma;
			UpdateBrightnessContrastStrings();
		}

		private void UpdateBrightnessContrastStrings()
		{
			Preset p = currentEditPreset;
			brightnessString = Properties.Resources.BrightnessString + ": " + p.filterBrightness.ToString();
			ContrastString = Properties.Resources.ContrastString + ": " + p.filterContrast.ToString();
			GammaString = Properties.Resources.GammaString + ": " + p.filterGamma.ToString("0.0");
			brightnessContrastString = Properties.Resources.BrightnessContrastString + ": " + p.filterBrightness.ToString() + ", " + p.filterContrast.ToString() + ", " + p.filterGamma.ToString("0.0");
		}

		private string _sharpeningString;
		public string sharpeningString
		{
			get { return _sharpeningString; }
			set { _sharpeningString = value; OnPropertyChanged("sharpeningString"); }
		}
		private string _sharpeningAmountString;
		public string sharpeningAmountString
		{
			get { return _sharpeningAmountString; }
			set { _sharpeningAmountString = value; OnPropertyChanged("sharpeningAmountString"); }
		}
		private string _sharpeningRadiusString;
		public string sharpeningRadiusString
		{
			get { return _sharpeningRadiusString; }
			set { _sharpeningRadiusString = value; OnPropertyChanged("sharpeningRadiusString"); }
		}
		private string _sharpeningThresholdString;
		public string sharpeningThresholdString
		{
			get { return _sharpeningThresholdString; }
			set { _sharpeningThresholdString = value; OnPropertyChanged("sharpeningThresholdString"); }
		}

		public void SetSharpening(double amount, double radius, int threshold)
		{
			currentEditPreset.sharpenIntensity = amount;
			currentEditPreset.sharpenRadius = radius;
			currentEditPreset.sharpenThreshold = threshold;
			UpdateSharpeningStrings();
		}

		private void UpdateSharpeningStrings()
		{
			Preset p = currentEditPreset;
			sharpeningAmountString = Properties.Resources.AmountString + ": " + p.sharpenIntensity.ToString("0.0");
			sharpeningRadiusString = Properties.Resources.RadiusString + ": " + p.sharpenRadius.ToString("0.0");
			sharpeningThresholdString = Properties.Resources.ThresholdString + ": " + p.sharpenThreshold.ToString();
			sharpeningString = Properties.Resources.SharpeningString + ": " + p.sharpenIntensity.ToString("0.0") + ", " + p.sharpenRadius.ToString("0.0") + ", " + p.sharpenThreshold.ToString();
		}

		private string _colourChangeString;
		public string colourChangeString
		{
			get { return _colourChangeString; }
			set { _colourChangeString = value; OnPropertyChanged("colourChangeString"); }
		}
		private string _redString;
		public string redString
		{
			get { return _redString; }
			set { _redString = value; OnPropertyChanged("redString"); }
		}
		private string _greenString;
		public string greenString
		{
			get { return _greenString; }
			set { _greenString = value; OnPropertyChanged("greenString"); }
		}
		private string _blueString;
		public string blueString
		{
			get { return _blueString; }
			set { _blueString = value; OnPropertyChanged("blueString"); }
		}

		public void SetColourChange(float red, float green, float blue)
		{
			currentEditPreset.RedShift = red;
			currentEditPreset.GreenShift = green;
			currentEditPreset.BlueShift = blue;
			UpdateColourChangeStrings();
		}

		private void UpdateColourChangeStrings()
		{
			Preset p = currentEditPreset;
			redString = Properties.Resources.RedString + ": " + p.RedShift.ToString("0.0");
			greenString = Properties.Resources.GreenString + ": " + p.GreenShift.ToString("0.0");
			blueString = Properties.Resources.BlueString + ": " + p.BlueShift.ToString("0.0");
			colourChangeString = Properties.Resources.ColourChangeString + ": " + p.RedShift.ToString("0.0") + ", " + p.GreenShift.ToString("0.0") + ", " + p.BlueShift.ToString("0.0");
		}

		#endregion

		#region black and white points

		private string _blackAndWhitePtType;
		public string blackAndWhitePtType
		{
			get { return _blackAndWhitePtType; }
			set { _blackAndWhitePtType = Properties.Resources.BWPointString + ": " + value; OnPropertyChanged("blackAndWhitePtType"); }
		}
		private Visibility _standardBWVis = Visibility.Collapsed;
		public Visibility standardBWVis
		{
			get { return _standardBWVis; }
			set { _standardBWVis = value; OnPropertyChanged("standardBWVis"); }
		}
		private Visibility _thresholdBWPointsVis = Visibility.Collapsed;
		public Visibility thresholdBWPointsVis
		{
			get { return _thresholdBWPointsVis; }
			set { _thresholdBWPointsVis = value; OnPropertyChanged("thresholdBWPointsVis"); }
		}

		/// <summary>
		/// typeStr is the title of the chosen row. Threshold uses the absolute points (iccBlackPt,
		/// paperWhite and its gain); any other text the standard filter points.
		/// </summary>
		public void SetBlackWhitePointsType(string typeStr)
		{
			bool threshold = typeStr == Properties.Resources.ThresholdString;
			currentEditPreset.useAbsoluteThresholdWBPoint = threshold;
			blackAndWhitePtType = threshold ? Properties.Resources.ThresholdString : Properties.Resources.StandardString;
			standardBWVis = threshold ? Visibility.Collapsed : Visibility.Visible;
			thresholdBWPointsVis = threshold ? Visibility.Visible : Visibility.Collapsed;
		}

		private string _standardBWPointStr;
		public string standardBWPointStr
		{
			get { return _standardBWPointStr; }
			set { _standardBWPointStr = value; OnPropertyChanged("standardBWPointStr"); }
		}
		private string _thresholdBWPointStr;
		public string thresholdBWPointStr
		{
			get { return _thresholdBWPointStr; }
			set { _thresholdBWPointStr = value; OnPropertyChanged("thresholdBWPointStr"); }
		}
		private double _standardBp;
		public double standardBp
		{
			get { return _standardBp; }
			set { _standardBp = value; OnPropertyChanged("standardBp"); }
		}
		private double _standardWp;
		public double standardWp
		{
			get { return _standardWp; }
			set { _standardWp = value; OnPropertyChanged("standardWp"); }
		}
		private double _thresholdBp;
		public double thresholdBp
		{
			get { return _thresholdBp; }
			set { _thresholdBp = value; OnPropertyChanged("thresholdBp"); }
		}
		private double _thresholdWp;
		public double thresholdWp
		{
			get { return _thresholdWp; }
			set { _thresholdWp = value; OnPropertyChanged("thresholdWp"); }
		}
		private string _standardBpString;
		public string standardBpString
		{
			get { return _standardBpString; }
			set { _standardBpString = value; OnPropertyChanged("standardBpString"); }
		}
		private string _standardWpString;
		public string standardWpString
		{
			get { return _standardWpString; }
			set { _standardWpString = value; OnPropertyChanged("standardWpString"); }
		}
		private string _thresholdBpString;
		public string thresholdBpString
		{
			get { return _thresholdBpString; }
			set { _thresholdBpString = value; OnPropertyChanged("thresholdBpString"); }
		}
		private string _thresholdWpString;
		public string thresholdWpString
		{
			get { return _thresholdWpString; }
			set { _thresholdWpString = value; OnPropertyChanged("thresholdWpString"); }
		}
		private string _paperWhiteGainString;
		public string paperWhiteGainString
		{
			get { return _paperWhiteGainString; }
			set { _paperWhiteGainString = value; OnPropertyChanged("paperWhiteGainString"); }
		}

		public void SetStandardBlackPointValue(int value)
		{
			currentEditPreset.filterBlackPoint = value;
			UpdateBWPointStrings();
		}

		public void SetStandardWhitePointValue(int value)
		{
			currentEditPreset.filterWhitePoint = value;
			UpdateBWPointStrings();
		}

		public void SetThresholdBlackPointValue(int value)
		{
			currentEditPreset.iccBlackPt = (byte)value;
			UpdateBWPointStrings();
		}

		public void SetThresholdWhitePointValue(int value)
		{
			currentEditPreset.paperWhite = (byte)value;
			UpdateBWPointStrings();
		}

		public void SetThresholdWhiteGain(double gain)
		{
			currentEditPreset.paperWhiteGain = gain;
			UpdateBWPointStrings();
		}

		private void UpdateBWPointStrings()
		{
			Preset p = currentEditPreset;
			standardBp = p.filterBlackPoint;
			standardWp = p.filterWhitePoint;
			thresholdBp = p.iccBlackPt;
			thresholdWp = p.paperWhite;
			standardBpString = Properties.Resources.BlackPointString + ": " + p.filterBlackPoint.ToString();
			standardWpString = Properties.Resources.WhitePointString + ": " + p.filterWhitePoint.ToString();
			thresholdBpString = Properties.Resources.BlackPointString + ": " + p.iccBlackPt.ToString();
			thresholdWpString = Properties.Resources.WhitePointString + ": " + p.paperWhite.ToString();
			paperWhiteGainString = Properties.Resources.PaperWhiteString + ": " + p.paperWhiteGain.ToString("0.0");
			standardBWPointStr = Properties.Resources.BWPointsString + ": " + p.filterBlackPoint.ToString() + "/" + p.filterWhitePoint.ToString();
			thresholdBWPointStr = Properties.Resources.BWPointsString + ": " + p.iccBlackPt.ToString() + "/" + p.paperWhite.ToString();
		}

		#endregion

		#region blueprint filter

		private string _bluePrintBluesString;
		public string bluePrintBluesString
		{
			get { return _bluePrintBluesString; }
			set { _bluePrintBluesString = value; OnPropertyChanged("bluePrintBluesString"); }
		}
		private string _bluePrintRedString;
		public string bluePrintRedString
		{
			get { return _bluePrintRedString; }
			set { _bluePrintRedString = value; OnPropertyChanged("bluePrintRedString"); }
		}
		private string _bluePrintReferenceString;
		public string bluePrintReferenceString
		{
			get { return _bluePrintReferenceString; }
			set { _bluePrintReferenceString = value; OnPropertyChanged("bluePrintReferenceString"); }
		}
		private string _bluePrintRedRefString;
		public string bluePrintRedRefString
		{
			get { return _bluePrintRedRefString; }
			set { _bluePrintRedRefString = value; OnPropertyChanged("bluePrintRedRefString"); }
		}
		private string _bluePrintGreenRefString;
		public string bluePrintGreenRefString
		{
			get { return _bluePrintGreenRefString; }
			set { _bluePrintGreenRefString = value; OnPropertyChanged("bluePrintGreenRefString"); }
		}
		private string _bluePrintBlueRefString;
		public string bluePrintBlueRefString
		{
			get { return _bluePrintBlueRefString; }
			set { _bluePrintBlueRefString = value; OnPropertyChanged("bluePrintBlueRefString"); }
		}

		public void SetBluePrintBlueValue(int value)
		{
			currentEditPreset.bluePrintBlueThreshold = (byte)value;
			UpdateBluePrintStrings();
		}

		/// <summary>
		/// The red slider holds the filter's tolerance.
		/// </summary>
		public void SetBluePrintRedValue(int value)
		{
			currentEditPreset.bluePrintTolerance = (byte)value;
			UpdateBluePrintStrings();
		}

		public void SetBluePrintRedReference(int value)
		{
			currentEditPreset.bluePrintFilterReferenceR = (byte)value;
			UpdateBluePrintStrings();
		}

		public void SetBluePrintGreenReference(int value)
		{
			currentEditPreset.bluePrintFilterReferenceG = (byte)value;
			UpdateBluePrintStrings();
		}

		public void SetBluePrintBlueReference(int value)
		{
			currentEditPreset.bluePrintFilterReferenceB = (byte)value;
			UpdateBluePrintStrings();
		}

		private void UpdateBluePrintStrings()
		{
			Preset p = currentEditPreset;
			bluePrintBluesString = Properties.Resources.BlueString + ": " + p.bluePrintBlueThreshold.ToString();
			bluePrintRedString = Properties.Resources.RedString + ": " + p.bluePrintTolerance.ToString();
			bluePrintReferenceString = Properties.Resources.ColourString;
			bluePrintRedRefString = Properties.Resources.RedString + ": " + p.bluePrintFilterReferenceR.ToString();
			bluePrintGreenRefString = Properties.Resources.GreenString + ": " + p.bluePrintFilterReferenceG.ToString();
			bluePrintBlueRefString = Properties.Resources.BlueString + ": " + p.bluePrintFilterReferenceB.ToString();
		}

		#endregion

		/// <summary>
		/// Fills the labels from the resources and the settings; it runs again after a language
		/// change. firstTime also sets the visibilities and selection brushes, which a language
		/// change leaves as they are.
		/// </summary>
		public void Init(bool firstTime)
		{
			AllUsersSettings s = pApp.appSettings;

			progPrefsString = Properties.Resources.ProgramPreferencesString1;
			printerSettingString = Properties.Resources.PrinterSettingsString;
			scannerSettingString = Properties.Resources.ScannerSettingsString;
			fileSettingsStr = Properties.Resources.FileSettingsString;
			presetStr = Properties.Resources.PresetsString;
			systemAdminString = Properties.Resources.SystemAdministrationString;
			userAccountsString = Properties.Resources.UserAccountsSrting;
			emailSettingsString = Properties.Resources.EmailSettingsString;
			prefsString = Properties.Resources.PreferencesString;
			slideMenuString = Properties.Resources.SlideMenusString + ": ";
			accountingOn = pApp.BooltoOnOffStr(s.accountingOn);

			unitsString = s.usesMM ? Properties.Resources.mmString : Properties.Resources.InchesString;
			langString = GetFullLanguageNameFromLanguageCode(pApp.GetUILang());
			progTimeOutMins = s.TimeOutMins.ToString();
			int theme;
			string themeBackground;
			pApp.GetCurrentTheme(out theme, out themeBackground);
			themeString = theme == 1 ? Properties.Resources.LightString : Properties.Resources.DarkString;
			UpdateFunctionsDisplayedSting();
			UpdatePapersDisplayedSting();
			double conversion = s.usesMM ? 25.4 : 1.0;
			autoToPaperSizeToleranceString = (s.autoToPaperSizeToleranceInches * conversion).ToString("0.00");
			autoCropSizeString = s.usesMM ? s.autoCropSizemm.ToString() : (s.autoCropSizemm / 25.4).ToString("0.00");
			for (int i = 0; i < 6; i++)
			{
				userPaperSizeMM ps = pApp.GetUserPaperSize(i);
				OnChangePaperSize(i, ps.width, ps.length, false);
			}

			UpdateUserAccountsTypeString();
			remoteManagementLocation = s.remoteManagerLANOnly ? Properties.Resources.LANString : Properties.Resources.OffsiteString;
			SetRemoteManagementPortUI(s.remoteManagementPortNumber);

			SetScanDpiStrings(s.scanQualitySettingLow.dpi, s.scanQualitySettingStandard.dpi, s.scanQualitySettingHigh.dpi);
			draftQualityFileCompression = s.scanQualitySettingLow.jpgQuality.ToString();
			standardQualityFileCompression = s.scanQualitySettingStandard.jpgQuality.ToString();
			highQualityFileCompression = s.scanQualitySettingHigh.jpgQuality.ToString();
			autoSizeType = s.useScannerAutoSize ? Properties.Resources.StandardString : Properties.Resources.QualityVHighString;
			postScanMediaHandling = s.scanEjectRear ? Properties.Resources.EjectMediaString : Properties.Resources.HoldMediaString;

			if (firstTime)
			{
				userAccountsOnVis = s.UsersActive ? Visibility.Visible : Visibility.Collapsed;
				SetAllowSharing(s.sharingAllowed, false);
				emailPrinterWarningOptionsVis = s.InfoEmailPrinterWarnings ? Visibility.Visible : Visibility.Collapsed;
				SetRemoteManagementUI(s.remoteManagementActive);
				ScannerSettingVis = string.IsNullOrWhiteSpace(s.lastUsedScanner) ? Visibility.Collapsed : Visibility.Visible;
				PaperActive("");
				ScaleActiveOff("");
			}

			if (currentEditPreset != null)
			{
				UpdatePresetStrings();
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		public void OnPropertyChanged(string info)
		{
			System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(info));
			}
		}
	}
}

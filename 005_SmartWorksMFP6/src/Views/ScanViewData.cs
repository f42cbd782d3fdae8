/*
 * Presents the current scan, copy or print preset as labelled strings and highlight brushes for
 * WPF data binding, and writes the user's edits back into that preset. Most string setters prefix
 * a localized label and pass the raw value to a SetPreset helper. The helper compares it with
 * currentPreset and, only on a difference, calls ChangePresetToCustom, writes the field and calls
 * OnPresetChanged to reload every display property from the preset. Brush properties act as radio
 * groups: setting one to the shared on brush sets its siblings to off. Init must run once the
 * preset and the on/off brushes exist, because it wires the app events and does the first load.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace SmartWorks_MFP6.Views
{
	public class ScanViewData : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Captured when the object is built, so Application.Current must already be the App
		/// instance at that point; several methods also cast it again locally.
		/// </summary>
		private App pApp = (App)Application.Current;
		private string _scanPreferencesString;

		/// <summary>
		/// Replaced by the app's current preset in ChangePresetToCustom and OnPresetChanged, so
		/// code that writes a field must do so after those calls.
		/// </summary>
		public Preset currentPreset;

		private bool _batchOn;
		private bool _setsOn;
		private bool _previewOn;

		private Visibility _batchOnVis;

		public bool previewOn
		{
			get
			{ return _previewOn; }

			set
			{
				_previewOn = value;
				// Only scanPreferencesString raises a change notification here; previewOn itself
				// is not announced, and the summary also writes the value into app settings.
				UpdateScanPreferencesString(_previewOn, _batchOn, _setsOn);
			}
		}
		public bool setsOn
		{
			get
			{ return _setsOn; }

			set
			{
				_setsOn = value;
				// Turning sets on forces batch and preview on through the fields, so their setters
				// and the app-setting defaults are bypassed before the single summary update
				// below.
				if (_setsOn)
				{
					_batchOn = true;
					_previewOn = true;
				}
				else
				{
					// Turning sets off restores the machine defaults for preview and batch, not
					// the values in force before sets were enabled.
					var a = (App)App.Current;
					_previewOn = a.appSettings.defaultPreviewModeOn;
					_batchOn = a.appSettings.defaultBatchModeOn;
				}
				UpdateScanPreferencesString(_previewOn, _batchOn, _setsOn);
			}
		}
		public bool batchOn
		{
			get
			{ return _batchOn; }

			set
			{
				_batchOn = value;
				UpdateScanPreferencesString(_previewOn, _batchOn, _setsOn);
			}
		}

		public Visibility batchOnVis
		{
			get
			{ return _batchOnVis; }
			set
			{
				_batchOnVis = value;
				OnPropertyChanged("batchOnVis");
			}
		}
		private bool _longScanOn;
		private Visibility _longScanItemsVisable = Visibility.Hidden;
		private Visibility _longScanItemsHidden;
		public bool longScanOn
		{
			get { return _longScanOn; }
			set
			{
				_longScanOn = value;
				// Long-scan mode hides the normal scan items and the cloud selector and forces
				// preview and batch off through the fields, so neither setter writes app settings
				// until the summary update below.
				if (_longScanOn)
				{
					longScanItemsHidden = Visibility.Collapsed;
					cloudSelectVis = Visibility.Collapsed;
					//disable preview and batch
					_previewOn = false;
					_batchOn = false;
				}
				else
				{
					// Leaving long-scan mode reloads preview and batch from the defaults,
					// collapses the long-scan items and shows the normal ones again.
					var a = (App)App.Current;
					_previewOn = a.appSettings.defaultPreviewModeOn;
					_batchOn = a.appSettings.defaultBatchModeOn;
					longScanItemsVisable = Visibility.Collapsed;
					longScanItemsHidden = Visibility.Visible;
				}

				UpdateScanPreferencesString(_previewOn, _batchOn, _setsOn);
			}
		}
		public Visibility longScanItemsVisable
		{
			get { return _longScanItemsVisable; }
			set
			{
				_longScanItemsVisable = value;
				OnPropertyChanged("longScanItemsVisable");
			}
		}
		public Visibility longScanItemsHidden
		{
			get { return _longScanItemsHidden; }
			set
			{
				_longScanItemsHidden = value;
				OnPropertyChanged("longScanItemsHidden");
			}
		}
		private string _printFileNameString;
		public string printFileNameString
		{
			get { return _printFileNameString; }
			set
			{
				// Stores the label-prefixed text; for example "name.pdf" becomes the FileString
				// resource, then ": name.pdf". The preset is not touched.
				_printFileNameString = Properties.Resources.FileString + ": " + value;
				OnPropertyChanged("printFileNameString");
			}
		}
		private bool _timeStampOn;//should only have get, as no reason for set, but this is required for the toggle
		public bool timeStampOn
		{
			get { return _timeStampOn; }
			set
			{
				_timeStampOn = value;
				SetTimeStampOn(_timeStampOn);
			}
		}

		private void SetTimeStampOn(bool timeStampOn)
		{
			// Only a real difference moves the preset to custom, so re-applying the preset's own
			// value from OnPresetChanged leaves the preset unchanged.
			if (timeStampOn != currentPreset.scanTimeStampOn)
			{
				ChangePresetToCustom();
				currentPreset.scanTimeStampOn = timeStampOn;
				OnPresetChanged();
			}

		}

		private string _scanFolderStr;
		private string _fileTypeStr;
		public bool multiSaveLocationActive;
		/// <summary>
		/// Sentinel folder value meaning several save locations; scanFolderStr shows a label for it
		/// and does not change the preset.
		/// </summary>
		public const string multiString = "***MULTI***";
		public string fileTypeStr
		{
			get { return _fileTypeStr; }
			set
			{
				// The display keeps the label prefix, while the raw value goes to
				// SetPresetFileType, which maps it to an InternalFileType.
				_fileTypeStr = Properties.Resources.FileTypeString + ": " + value;
				SetPresetFileType(value);

				// A multi-page PDF needs batch mode, so batch is forced on and its toggle hidden.
				// Other types restore the stored batch setting, which UpdateScanPreferencesString
				// keeps in step with the last batch state.
				if (value == Properties.Resources.MultiPagePDFString)
                {
					batchOn = true;
					batchOnVis = Visibility.Hidden;
				}
				else
                {
					var a = (App)App.Current;
					batchOn = (a.appSettings.batchModeOn);
					batchOnVis = Visibility.Visible;
                }

				OnPropertyChanged("fileTypeStr");
			}
		}

		private void SetPresetFileType(string fts)
		{
			var pApp = (App)App.Current;
			InternalFileType fileType = pApp.GetInternalFileTypeFromString(fts);

			// The string for RAW_TIF can map back to plain TIFF; keeping RAW_TIF here stops a
			// reload of a RAW_TIF preset from being seen as a change to custom.
			if ((currentPreset.scanFileType == InternalFileType.RAW_TIF) && (fileType == InternalFileType.TIFF))
			{
				fileType = InternalFileType.RAW_TIF;
			}

			if (fileType != currentPreset.scanFileType)
			{
				ChangePresetToCustom();

				currentPreset.scanFileType = fileType;

				OnPresetChanged();
			}
		}

		private string oringinalScanFolder;
		public string scanFolderStr
		{
			get { return _scanFolderStr; }
			set
			{
				// The multi-location sentinel only changes the label and the flag; the preset's
				// folder stays as it is.
				if (value == multiString)
				{
					_scanFolderStr = Properties.Resources.MultipleScanFoldersString;
					multiSaveLocationActive = true;
				}
				else
				{
					multiSaveLocationActive = false;
					// An ID is resolved to a full name and a shorter name. The short name is shown
					// and falls back to the full name when blank; an ID that cannot be resolved is
					// treated as a plain path.
					bool isID = pApp.IsFolderStringAnID(value);
					string fullName = "";
					string isoName = "";

					if (isID)
					{
						if (pApp.GetfolderNameInfoFromId(value, out fullName, out isoName))
						{
							FolderID = value;

							if (String.IsNullOrWhiteSpace(isoName))
								isoName = fullName;
						}
						else
						{
							isID = false;
						}
					}
					// Plain paths clear FolderID and are shown as given, so FolderID is non-empty
					// only while a resolved ID folder is active.
					if (!isID)
					{
						FolderID = "";
						isoName = value;
						fullName = value;
					}

					_scanFolderStr = Properties.Resources.FolderString + ": " + isoName;
					// The raw value goes to SetScanFolder, not the display name, so the preset
					// stores the path or the ID itself.
					SetScanFolder(value, FolderID);
				}

				OnPropertyChanged("scanFolderStr");
			}
		}
		public string FolderID = "";
		/// <summary>
		/// Restores the last recorded folder and pushes it back through the scanFolderStr setter,
		/// so the label and FolderID are recomputed. Because the preset already holds that folder,
		/// SetScanFolder does not re-record it.
		/// </summary>
		private void ResetScanFolder()
		{
			currentPreset.scanFolder = oringinalScanFolder;
			scanFolderStr = currentPreset.scanFolder;
		}
		private void SetScanFolder(string scanFolder, string id)
		{
			// An empty folder string is ignored and the preset keeps its folder.
			if (scanFolder != "")
			{
				var pApp = (App)App.Current;
				// While a removable drive is available, any folder is stored as temporary and
				// returns early, so the recorded original folder and the network flag are left
				// alone.
				if (pApp.GetRemovableDriveAvailable())
				{
					currentPreset.scanFolder = scanFolder;
					currentPreset.folderIsTemporary = true;
					return;
				}

				// ID folders store the resolved FolderID passed in rather than the raw string and
				// also skip the network logic.
				if (pApp.IsFolderStringAnID(scanFolder))
				{
					currentPreset.scanFolder = id;
					currentPreset.folderIsTemporary = true;
					return;
				}

				// Only a genuinely new path is recorded as the original folder used by
				// ResetScanFolder and the USB handlers.
				if (scanFolder != currentPreset.scanFolder)
				{
					var currentUser = pApp.GetCurrentUser();

					currentPreset.scanFolder = scanFolder;
					oringinalScanFolder = scanFolder;
					currentPreset.folderIsTemporary = true;

					// Network flag precedence: a user with folder info set decides alone, and the
					// machine default counts only when the user has none. For example, a user with
					// folder info but no network folder stays local even if the machine default is
					// network.
					currentPreset.folderIsNetwork = false; // default to local folder

					//in addition to custom folders
					if (currentUser.useScanFolderInfo)
					{
						//current user overides whats in the preset.
						if (currentUser.useNetworkFolder)
						{
							currentPreset.folderIsNetwork = true;
						}
					}
					//The current user has not assigned any special scan folder attributes,
					//so use current machine settings, which can override what is in the preset.
					else if (pApp.appSettings.isDefaultScanFolderNetwork)
					{
						currentPreset.folderIsNetwork = true;
					}
				}
			}
		}

		private string _filePrefixStr;
		public string filePrefixStr
		{
			get { return _filePrefixStr; }
			set
			{
				// An empty prefix shows the bare label and raises no notification, and the
				// preset's prefix is never cleared from here.
				if (value != "")
				{
					_filePrefixStr = Properties.Resources.FileNamePrefixString + ": " + value;
					SetfilePrefix(value);
					OnPropertyChanged("filePrefixStr");
				}
				else
				{
					_filePrefixStr = Properties.Resources.FileNamePrefixString;
				}
			}
		}

		private void SetfilePrefix(string prefix)
		{
			// An empty prefix never reaches the preset, matching the setter's guard.
			if (prefix != "" && prefix != currentPreset.scanFilenamePrefix)
			{
				ChangePresetToCustom();
				currentPreset.scanFilenamePrefix = prefix;
				OnPresetChanged();
			}
		}

		private bool _autoRotateOn;
		public bool autoRotateOn
		{
			get { return _autoRotateOn; }
			set
			{
				_autoRotateOn = value;
				SetAutoRotateOn(_autoRotateOn);
			}
		}

		private void SetAutoRotateOn(bool autoRotate)
		{
			// Compares the property, which the setter has already set to the same value as the
			// argument.
			if (autoRotateOn != currentPreset.printAutoRotate)
			{
				ChangePresetToCustom();
				currentPreset.printAutoRotate = autoRotate;
				OnPresetChanged();
			}
		}

		private bool _autoCropOn;
		public bool autoCropOn
		{
			get { return _autoCropOn; }
			set
			{
				_autoCropOn = value;
				SetAutoCropOn(_autoCropOn);
			}
		}

		private void SetAutoCropOn(bool autoCropOn)
		{
			if (autoCropOn != currentPreset.autoCrop)
			{
				ChangePresetToCustom();
				currentPreset.autoCrop = autoCropOn;
				OnPresetChanged();
			}
		}

		private bool _emailOn;
		public bool emailOn
		{
			get { return _emailOn; }
			set
			{
				_emailOn = value;
				SetEmailOn(_emailOn);
			}
		}

		private bool _cloudOn;
		public bool cloudOn
		{
			get { return _cloudOn; }
			set
			{
				_cloudOn = value;
				SetCloudOn(_cloudOn);

			}
		}
		private void SetCloudOn(bool cloudOn)
		{
			// The visibility request can be refused: cloudSelectVis ignores Visible unless Init
			// allowed the cloud section.
			if (cloudOn)
			{
				cloudSelectVis = Visibility.Visible;
			}
			else
			{
				cloudSelectVis = Visibility.Collapsed;
			}

			// The selector's visibility is updated even when the preset already matches, so
			// switching presets still shows or hides it.
			if (cloudOn != currentPreset.scanToCloud)
			{
				ChangePresetToCustom();
				currentPreset.scanToCloud = cloudOn;

				OnPresetChanged();
			}
		}
		private string _cloudServiceString;
		public string cloudServiceString
		{
			get { return _cloudServiceString; }
			set
			{
				_cloudServiceString = Properties.Resources.CloudServiceString + ": " + value;
				OnPropertyChanged("cloudServiceString");
			}
		}

		internal void SetCloudServiceString(CloudServiceName cloudServiceName)
		{
			// Only the two services checked here change the label; any other service name leaves
			// the previous text in place.
			if (cloudServiceName == CloudServiceName.CSN_BOX)
			{
				cloudServiceString = "Box";
			}
			if (cloudServiceName == CloudServiceName.CSN_DROPBOX)
			{
				cloudServiceString = "DropBox";
			}
		}



		private Visibility _cloudSelectVis = Visibility.Hidden;
		public Visibility cloudSelectVis
		{
			set
			{
				// A request to show the cloud selector is dropped, with no notification, unless
				// allowShowCloudSection was set by Init. Hiding or collapsing always goes through.
				if (value == Visibility.Visible)
				{
					if (allowShowCloudSection == true)
					{
						_cloudSelectVis = value;
						OnPropertyChanged("cloudSelectVis");
					}
				}
				else
				{
					_cloudSelectVis = value;
					OnPropertyChanged("cloudSelectVis");
				}
			}
			get { return _cloudSelectVis; }
		}

		private void SetEmailOn(bool emailOn)
		{
			if (emailOn != currentPreset.scanToEmail)
			{
				ChangePresetToCustom();
				currentPreset.scanToEmail = emailOn;
				OnPresetChanged();
			}
		}

		private string _presetName;
		public string PresetName
		{
			get { return _presetName; }
			set
			{
				// A custom preset is shown together with the name it came from, for example
				// "Preset: Custom (Photos)" after editing a preset named Photos, using resource
				// text for the labels.
				if (value == Properties.Resources.CustomPresetString)
				{
					_presetName = Properties.Resources.PresetString + ": " + value + " (" + lastSelectedPresetName + ")";
				}
				else
				{
					_presetName = Properties.Resources.PresetString + ": " + value;
				}
				OnPropertyChanged("PresetName");
			}
		}

		string lastSelectedPresetName;
		/// <summary>
		/// Runs before any preset field is written. On the first edit of a named preset it
		/// remembers that name, has the app switch to its custom preset, reloads currentPreset and
		/// shows the reset button. While already custom it does nothing, so further edits build on
		/// the same custom preset.
		/// </summary>
		private void ChangePresetToCustom()
		{
			if (currentPreset.PresetName != Properties.Resources.CustomPresetString)
			{
				lastSelectedPresetName = currentPreset.PresetName;
				App pApp = (App)Application.Current;
				pApp.OnPresetParameterChanged();
				// The reference is re-read, so callers write the field after this call so that it
				// lands on the preset the app now reports as current.
				currentPreset = pApp.GetCurrentPreset();
				resetVis = Visibility.Visible;
			}
		}

		private string _longFileCompression;

		/// <summary>
		/// Writes the long-scan quality value, switching to custom first if it differs. This path
		/// does not call OnPresetChanged.
		/// </summary>
		public void SetLongScanFileCompression(int comp)
		{
			if (currentPreset.longScanJpqQuality != comp)
			{
				ChangePresetToCustom();
				currentPreset.longScanJpqQuality = comp;
			}
		}
		public string longFileCompression
		{
			get { return _longFileCompression; }
			set
			{
				_longFileCompression = Properties.Resources.FileCompressionString + ": " + value;
				OnPropertyChanged("longFileCompression");
			}
		}

		private string _qualityTypeStr;
		public string qualityTypeStr
		{
			get { return _qualityTypeStr; }
			set
			{
				_qualityTypeStr = Properties.Resources.QualityString + ": " + value;
				SetPresetQuality(value);
				OnPropertyChanged("qualityTypeStr");
			}
		}

		private void SetPresetQuality(string qualityStr)
		{
			bool valueChanged = false;

			QUALITY_SETTING qualitySetting = QUALITY_SETTING.QUALITY_STANDARD;

			// Maps the three localized quality labels to settings; any other text leaves
			// valueChanged false, so nothing is written.
			if (qualityStr == Properties.Resources.QualityStandardString)
			{
				if (currentPreset.defaultQuality != QUALITY_SETTING.QUALITY_STANDARD) valueChanged = true;
				qualitySetting = QUALITY_SETTING.QUALITY_STANDARD;
			}
			else if (qualityStr == Properties.Resources.QualityHighString)
			{
				if (currentPreset.defaultQuality != QUALITY_SETTING.QUALITY_HIGH) valueChanged = true;
				qualitySetting = QUALITY_SETTING.QUALITY_HIGH;
			}
			else if (qualityStr == Properties.Resources.QualityLowString)
			{
				if (currentPreset.defaultQuality != QUALITY_SETTING.QUALITY_LOW) valueChanged = true;
				qualitySetting = QUALITY_SETTING.QUALITY_LOW;
			}

			// Long-scan quality levels are never overwritten from here. For example, with
			// QUALITY_LONG_SCAN set, choosing the high label still leaves the preset unchanged.
			if(currentPreset.defaultQuality == QUALITY_SETTING.QUALITY_LONG_SCAN || currentPreset.defaultQuality == QUALITY_SETTING.QUALITY_LONG_SCAN_300DPI)
            {
				valueChanged = false;
			}

			if (valueChanged)
			{
				ChangePresetToCustom();
				currentPreset.defaultQuality = qualitySetting;
				OnPresetChanged();
			}
		}

		private string _printScaleString;
		public string printScaleString
		{
			get { return _printScaleString; }
			set
			{
				_printScaleString = Properties.Resources.ScaleString + ": " + value;
				SetPresetprintScale(value);
				OnPropertyChanged("printScaleString");
			}
		}

		private void SetPresetprintScale(string scaleStr)
		{
			// The auto-scale label switches the preset to fit-to-roll, and any other text is
			// treated as a percentage number.
			if (scaleStr != Properties.Resources.PrintAutoScaletoRollString)
			{
				double useValue;
				// Parsing uses the current culture. Text that does not parse, such as "100%",
				// leaves the preset alone and keeps the plain label set by the setter.
				if (double.TryParse(scaleStr, out useValue))
				{
					// A numeric scale also cancels fit-to-roll, even when the number matches the
					// stored scale.
					if (currentPreset.printScale != useValue || currentPreset.printFitToRoll == true)
					{
						ChangePresetToCustom();
						currentPreset.printFitToRoll = false;
						currentPreset.printScale = useValue;
						OnPresetChanged();
					}

					// Replaces the setter's label with one ending in "%". For example "50" becomes
					// the ScaleString resource, then ": 50%", and the setter then raises the
					// notification.
					if (currentPreset.printScale == useValue)
					{
						_printScaleString = Properties.Resources.ScaleString + ": " + scaleStr + "%";
						return;
					}
				}
			}
			else
			{
				if (currentPreset.printFitToRoll != true)
				{
					ChangePresetToCustom();
					currentPreset.printFitToRoll = true;
					OnPresetChanged();
				}
			}
		}
		private string _PercentageScaleString;
		public string PercentageScaleString
		{
			get { return _PercentageScaleString; }
			set
			{
				// Empty text only resets the label to "%". It does not clear the other groups,
				// which keeps the clearing below from cascading back and forth.
				if (value == "")
				{
					_PercentageScaleString = "%";
				}
				else
				{
					// Choosing a percentage clears the named standard-size labels, highlights this
					// group and sends the number through printScaleString to update the preset.
					_PercentageScaleString = value + "%";
					ARCHScaleString = "";
					ANSIScaleString = "";
					ISOScaleString = "";
					JISBScalingString = "";
					PercentageScaleActive = on;
					printScaleString = value;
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
					// Same pattern for the other scale groups: show "GROUP: n%", blank the other
					// group labels, highlight this group and pass the bare number to
					// printScaleString.
					_ISOScaleString = "ISO: " + value + "%";
					ARCHScaleString = "";
					ANSIScaleString = "";
					JISBScalingString = "";
					PercentageScaleString = "";
					ISOScaleActive = on;
					printScaleString = value;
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
					ARCHScaleString = "";
					ISOScaleString = "";
					PercentageScaleString = "";
					ANSIScaleActive = on;
					printScaleString = value;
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
					ANSIScaleString = "";
					ISOScaleString = "";
					PercentageScaleString = "";
					JISBScalingString = "";
					ARCHScaleActive = on;
					printScaleString = value;
				}
				OnPropertyChanged("ARCHScaleString");
			}
		}

		private String _JISBScalingString;
		public string JISBScalingString
		{
			get { return _JISBScalingString; }
			set
			{
				if (value == "")
				{
					_JISBScalingString = "JIS";
				}
				else
				{
					_JISBScalingString = "JIS: " + value + "%";
					ARCHScaleString = "";
					ANSIScaleString = "";
					ISOScaleString = "";
					PercentageScaleString = "";
					printScaleString = value;
				}
				OnPropertyChanged("JISBScalingString");
			}
		}
		private Brush _PercentageScaleActive;
		public Brush PercentageScaleActive
		{
			get { return _PercentageScaleActive; }
			set
			{
				_PercentageScaleActive = value;
				// Exclusivity is keyed on reference equality with the on brush. Passing a
				// different brush object of the same colour sets only this property and does not
				// switch the others off.
				if (value == on)
				{
					AutoScaleRollActive = off;
					ISOScaleActive = off;
					ANSIScaleActive = off;
					ARCHScaleActive = off;

				}
				OnPropertyChanged("PercentageScaleActive");
			}
		}
		private Brush _ISOScaleActive;
		public Brush ISOScaleActive
		{
			get { return _ISOScaleActive; }
			set
			{
				_ISOScaleActive = value;
				if (value == on)
				{
					AutoScaleRollActive = off;
					ANSIScaleActive = off;
					ARCHScaleActive = off;
					PercentageScaleActive = off;
					ANYScaleActive = off;
				}
				OnPropertyChanged("ISOScaleActive");
			}
		}
		//Added for job ticket type
		private Brush _ANYScaleActive;
		public Brush ANYScaleActive
		{
			get { return _ANYScaleActive; }
			set
			{
				_ANYScaleActive = value;
				if (value == on)
				{
					AutoScaleRollActive = off;
					ISOScaleActive = off;
					ARCHScaleActive = off;
					PercentageScaleActive = off;
					ANSIScaleActive = off;
				}
				OnPropertyChanged("ANYScaleActive");
			}
		}

		private Brush _ANSIScaleActive;
		public Brush ANSIScaleActive
		{
			get { return _ANSIScaleActive; }
			set
			{
				_ANSIScaleActive = value;
				if (value == on)
				{
					AutoScaleRollActive = off;
					ISOScaleActive = off;
					ARCHScaleActive = off;
					PercentageScaleActive = off;
					ANYScaleActive = off;
				}
				OnPropertyChanged("ANSIScaleActive");
			}
		}
		private Brush _ARCHScaleActive;
		public Brush ARCHScaleActive
		{
			get { return _ARCHScaleActive; }
			set
			{
				_ARCHScaleActive = value;
				if (value == on)
				{
					AutoScaleRollActive = off;
					ISOScaleActive = off;
					ANSIScaleActive = off;
					PercentageScaleActive = off;
					ANYScaleActive = off;
				}
				OnPropertyChanged("ARCHScaleActive");
			}
		}
		private Brush _AutoScaleRollActive;
		public Brush AutoScaleRollActive
		{
			get { return _AutoScaleRollActive; }
			set
			{
				_AutoScaleRollActive = value;
				if (value == on)
				{
					ARCHScaleActive = off;
					ISOScaleActive = off;
					ANSIScaleActive = off;
					PercentageScaleActive = off;
					ANYScaleActive = off;
				}
				OnPropertyChanged("AutoScaleRollActive");
			}
		}
		internal void OnScaleToRoll()
		{
			AutoScaleRollActive = on;

			//scale

			printScaleString = Properties.Resources.PrintAutoScaletoRollString;

			ANSIScaleString = "";
			ARCHScaleString = "";
			ISOScaleString = "";
			JISBScalingString = "";
			PercentageScaleString = "";
		}

		private string _paperSizeString;
		public string paperSizeString
		{
			get { return _paperSizeString; }
			set
			{
				_paperSizeString = Properties.Resources.PaperSizeString + ": " + value;
				SetPresetPaperSize(value);
				OnPropertyChanged("paperSizeString");
			}
		}
		private string _userPaperString;
		public string userPaperString
		{
			get { return _userPaperString; }
			set
			{
				if (value != "")
				{
					_userPaperString = Properties.Resources.CustomString + ": " + value;
				}
				else
				{
					_userPaperString = Properties.Resources.CustomString;
				}
				OnPropertyChanged("userPaperString");
			}
		}
		private string _fixedPaperString;
		public string fixedPaperString
		{
			get { return _fixedPaperString; }
			set
			{
				if (value != "")
				{
					_fixedPaperString = Properties.Resources.FixedString + ": " + value;
				}
				else
				{
					_fixedPaperString = Properties.Resources.FixedString;
				}
				OnPropertyChanged("fixedPaperString");
			}
		}
		/// <summary>
		/// Shared highlight brushes that other code must assign, as two different objects, before
		/// Init or any *Active setter runs. Each setter compares against on, so if off were the
		/// same object, switching a sibling off would keep cascading.
		/// </summary>
		public SolidColorBrush on;
		public SolidColorBrush off;
		private Brush _bANSIActive;
		private Brush _bARCHActive;
		private Brush _bISOActive;
		private Brush _bAutoActive;
		private Brush _bFullWidthActive;
		private Brush _bUserSizeActive;
		private Brush _bAutoSizeToFixActive;
		private Brush _bFixedActive;
		public Brush FixedActive
		{
			get { return _bFixedActive; }
			set
			{
				_bFixedActive = value;
				OnPropertyChanged("FixedActive");
			}
		}
		public Brush AutoSizeToFixActive
		{
			get { return _bAutoSizeToFixActive; }
			set
			{
				_bAutoSizeToFixActive = value;
				if (value == on)
				{
					// Chained assignment runs right to left, so FixedActive is switched off first,
					// and each property receives off through its own setter.
					ANSIActive =
					ARCHActive =
					ISOActive =
					AutoActive =
					FullWidthActive =
					UserSizeActive =
					FixedActive =
					off;
				}
				OnPropertyChanged("AutoSizeToFixActive");
			}
		}
		public Brush UserSizeActive
		{
			get { return _bUserSizeActive; }
			set
			{
				_bUserSizeActive = value;
				if (value == on)
				{
					ANSIActive =
						ARCHActive =
						ISOActive =
						AutoActive =
						FullWidthActive =
						AutoSizeToFixActive =
						FixedActive =
						off;
				}
				OnPropertyChanged("UserSizeActive");
			}
		}
		public Brush FullWidthActive
		{
			get { return _bFullWidthActive; }
			set
			{
				_bFullWidthActive = value;
				if (value == on)
				{
					ANSIActive =
						ARCHActive =
						ISOActive =
						AutoActive =
						UserSizeActive =
						AutoSizeToFixActive =
						FixedActive =
						off;
				}
				OnPropertyChanged("FullWidthActive");
			}
		}
		public Brush AutoActive
		{
			get { return _bAutoActive; }
			set
			{
				_bAutoActive = value;
				if (value == on)
				{
					ANSIActive =
						ARCHActive =
						ISOActive =
						FullWidthActive =
						UserSizeActive =
						AutoSizeToFixActive =
						FixedActive =
						off;
				}
				OnPropertyChanged("AutoActive");
			}
		}
		public Brush ISOActive
		{
			get { return _bISOActive; }
			set
			{
				_bISOActive = value;
				if (value == on)
				{
					ANSIActive =
						ARCHActive =
						AutoActive =
						FullWidthActive =
						UserSizeActive =
						AutoSizeToFixActive =
						off;
					// A standard fixed size (ISO, ARCH, ANSI) also highlights the Fixed group
					// entry alongside its own group.
					FixedActive = on;
				}
				OnPropertyChanged("ISOActive");
			}
		}
		public Brush ARCHActive
		{
			get { return _bARCHActive; }
			set
			{
				_bARCHActive = value;
				if (value == on)
				{
					ANSIActive =
						ISOActive =
						AutoActive =
						FullWidthActive =
						UserSizeActive =
						AutoSizeToFixActive =
						off;
					FixedActive = on;
				}
				OnPropertyChanged("ARCHActive");
			}
		}
		public Brush ANSIActive
		{
			get { return _bANSIActive; }
			set
			{
				_bANSIActive = value;
				if (value == on)
				{
					ARCHActive =
						ISOActive =
						AutoActive =
						FullWidthActive =
						UserSizeActive =
						AutoSizeToFixActive =
						off;
					FixedActive = on;
				}
				OnPropertyChanged("ANSIActive");
			}
		}
		private void SetPresetPaperSize(string psStr)
		{
			var a = (App)App.Current;
			PAPER_SIZE_REF paperSizeVal;
			PAPER_GROUP_REF paperGroup;
			// Resolves the display string into a size value and a group; the size updates the
			// preset and the group decides which labels and brushes change.
			a.GetPaperSizeInfoFromString(psStr, out paperSizeVal, out paperGroup);
			if (paperSizeVal != currentPreset.paperSize)
			{
				ChangePresetToCustom();
				currentPreset.paperSize = paperSizeVal;
				OnPresetChanged();
			}
			// Each group puts the chosen name into its own label and resets the others to their
			// bare group names.
			switch (paperGroup)
			{
				case PAPER_GROUP_REF.AUTO_GROUP:
					{
						// Within the auto group, only the three sizes listed get a highlight; any
						// other size leaves the brushes as they were.
						switch (paperSizeVal)
						{
							case PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE:
								{ AutoActive = on; break; }
							case PAPER_SIZE_REF.PAPER_SIZE_FULL_WIDTH:
								{ FullWidthActive = on; break; }
							case PAPER_SIZE_REF.PAPER_SIZE_AUTO_TO_PAPER_WIDTH:
								{ AutoSizeToFixActive = on; break; }
						}

						ISOPaperName = "";
						ANSIPaperName = "";
						ARCHPaperName = "";
						JISBPaperName = "";
						fixedPaperString = "";
						userPaperString = "";
					}
					break;
				case PAPER_GROUP_REF.ISO:
					{
						ISOPaperName = psStr;
						ANSIPaperName = "";
						ARCHPaperName = "";
						JISBPaperName = "";
						fixedPaperString = psStr;
						userPaperString = "";
						ISOActive = on;
						break;
					}
				case PAPER_GROUP_REF.ANSI:
					{
						ISOPaperName = "";
						ANSIPaperName = psStr;
						ARCHPaperName = "";
						JISBPaperName = "";
						fixedPaperString = psStr;
						userPaperString = "";
						ANSIActive = on;
						break;
					}
				case PAPER_GROUP_REF.ARCH:
					{
						ISOPaperName = "";
						ANSIPaperName = "";
						JISBPaperName = "";
						ARCHPaperName = psStr;
						fixedPaperString = psStr;
						userPaperString = "";
						ARCHActive = on;
						break;
					}
				case PAPER_GROUP_REF.JIS_B:
					{
						fixedPaperString = psStr;
						JISBPaperName = psStr;
						ISOPaperName = "";
						ANSIPaperName = "";
						ARCHPaperName = "";
						break;
					}
				// Custom sizes show the name under the Custom label and clear the fixed-size
				// label.
				case PAPER_GROUP_REF.CUSTOM_GROUP:
					{
						ISOPaperName = "";
						ANSIPaperName = "";
						ARCHPaperName = "";
						JISBPaperName = "";
						fixedPaperString = "";
						userPaperString = psStr;
						UserSizeActive = on;
						break;
					}

			}

		}

		private string _ISOPaperName;
		public string ISOPaperName
		{
			get { return _ISOPaperName; }
			set
			{
				// Empty text resets the label to the bare group name; otherwise the name is
				// appended, for example "ISO: A3".
				if (value == "")
				{
					_ISOPaperName = "ISO";
				}
				else
				{
					_ISOPaperName = "ISO: " + value;
				}
				OnPropertyChanged("ISOPaperName");
			}
		}
		private string _ARCHPaperName;
		public string ARCHPaperName
		{
			get { return _ARCHPaperName; }
			set
			{
				if (value == "")
				{
					_ARCHPaperName = "ARCH";
				}
				else
				{
					_ARCHPaperName = "ARCH: " + value;
				}
				OnPropertyChanged("ARCHPaperName");
			}
		}
		private string _ANSIPaperName;
		public string ANSIPaperName
		{
			get { return _ANSIPaperName; }
			set
			{
				if (value == "")
				{
					_ANSIPaperName = "ANSI";
				}
				else
				{
					_ANSIPaperName = "ANSI: " + value;
				}
				OnPropertyChanged("ANSIPaperName");
			}
		}
		private string _JISBPaperName = "JIS";
		public string JISBPaperName
		{
			get { return _JISBPaperName; }
			set
			{
				if (value == "")
				{
					_JISBPaperName = "JIS";
				}
				else
				{
					_JISBPaperName = "JIS: " + value;
				}
				OnPropertyChanged("JISBPaperName");
			}
		}
		public string scanPreferencesString
		{
			get
			{ return _scanPreferencesString; }
			set
			{
				_scanPreferencesString = value;
				OnPropertyChanged("scanPreferencesString");
			}
		}
		private string _copies;
		public string copies
		{
			get
			{ return _copies; }
			set
			{
				_copies = Properties.Resources.CopiesString + ": " + value;
				SetPresetCopies(value);
				OnPropertyChanged("copies");
			}
		}
		private void SetPresetCopies(string valstr)
		{
			int valint = 0;
			// Text that is not an integer, or is zero, leaves the preset's copy count unchanged,
			// although the label still shows the text.
			if (int.TryParse(valstr, out valint))
			{
				if (valint != 0)
				{
					if (valint != currentPreset.noOfCopies)
					{
						ChangePresetToCustom();
						currentPreset.noOfCopies = valint;
						OnPresetChanged();
					}
				}
			}
		}
		private string _printpositionStr;
		public string printpositionStr
		{
			get { return _printpositionStr; }
			set
			{
				_printpositionStr = Properties.Resources.PrintPostionString + ": " + value;
				SetPrintPostion(value);
				OnPropertyChanged("printpositionStr");
			}
		}

		private void SetPrintPostion(string pp)
		{
			// Any string other than the three position labels falls back to left justification and
			// can change the preset to left.
			PrintJustification printJustification = PrintJustification.PRINT_JUSTIFY_LEFT;

			if (pp == Properties.Resources.LeftString)
			{
				printJustification = PrintJustification.PRINT_JUSTIFY_LEFT;
			}
			else if (pp == Properties.Resources.CentreString)
			{
				printJustification = PrintJustification.PRINT_JUSTIFY_CENTER;
			}
			else if (pp == Properties.Resources.RightString)
			{
				printJustification = PrintJustification.PRINT_JUSTIFY_RIGHT;
			}

			if (printJustification != currentPreset.printJustify)
			{
				ChangePresetToCustom();
				currentPreset.printJustify = printJustification;
				OnPresetChanged();
			}
		}

		private string _renderingIntentStr;
		public string renderingIntentStr
		{
			get { return _renderingIntentStr; }
			set
			{
				_renderingIntentStr = Properties.Resources.RenderingIntentString + ": " + value;
				SetPresetRenderingIntent(value);
				OnPropertyChanged("renderingIntentStr");
			}
		}

		private void SetPresetRenderingIntent(string str)
		{
			// Only the absolute white-point label selects ABSOLUTE; every other string means
			// colorimetric, which OnPresetChanged shows with the relative white-point label.
			RENDERING_INTENT intent = RENDERING_INTENT.COLORIMETRIC;

			if (str == Properties.Resources.AbsoluteWhitePointString)
			{
				intent = RENDERING_INTENT.ABSOLUTE;
			}

			if (intent != currentPreset.renderingIntent)
			{
				ChangePresetToCustom();
				currentPreset.renderingIntent = intent;
				OnPresetChanged();
			}
		}

		/// <summary>
		/// Recomputed on every preset load; true only for scan presets.
		/// </summary>
		public bool multiPdfValid { get; private set; }


		private bool _fineDetail;
		public bool fineDetail
		{
			get { return _fineDetail; }
			set
			{
				_fineDetail = value;
				SetFineDetail(value);
			}
		}

		private void SetFineDetail(bool fd)
		{
			if (fd != currentPreset.fineDetail)
			{
				ChangePresetToCustom();
				currentPreset.fineDetail = fd;
				OnPresetChanged();
			}
		}

		private Visibility _removeUSBVis;
		private Visibility _resetVis = Visibility.Hidden;

		/// <summary>
		/// Handler for the app's USB-removed event. The app restores the preset's folder settings
		/// first, then the folder now in the preset is recorded and re-applied through
		/// ResetScanFolder, and the remove button is hidden.
		/// </summary>
		private void OnRemoveUsbDrive()
		{
			//set application, so we don't save to the usb drive
			pApp.OverrideCurrentPresetFolderSettings();
			oringinalScanFolder = currentPreset.scanFolder;
			ResetScanFolder();
			removeUSBVis = Visibility.Collapsed;
		}
		private void OnConnectUsbDrive()
		{
			App pApp = (App)Application.Current;
			// Handler for the app's USB-connected event. Routes the USB folder through
			// scanFolderStr so the label, FolderID and preset folder all follow it.
			scanFolderStr = pApp.GetUsbFolder();
			removeUSBVis = Visibility.Visible;
		}
		public Visibility removeUSBVis
		{
			get { return _removeUSBVis; }
			set
			{
				_removeUSBVis = value;
				OnPropertyChanged("removeUSBVis");
			}
		}
		private bool usbInit;
		/// <summary>
		/// Prepares the view for a fresh session: leaves long-scan mode, wires the USB handlers,
		/// clears every scale label and highlight, loads the preset, then restores the preview,
		/// batch and sets state and the cloud permission.
		/// </summary>
		public void Init()
		{
			var pApp = (App)App.Current;

			// Runs before the preset is loaded; UpdateScanPreferencesString tolerates a null
			// currentPreset and skips the summary text in that case.
			longScanOn = false;

			if (pApp.usbStickAvailble)
			{
				removeUSBVis = Visibility.Visible;
			}
			else
			{
				removeUSBVis = Visibility.Collapsed;
			}

			// The usbInit flag keeps the USB handlers from being attached again when Init runs
			// more than once.
			if (usbInit == false)
			{
				pApp.usbDriveConnected += OnConnectUsbDrive;
				pApp.usbDriveRemoved += OnRemoveUsbDrive;
				usbInit = true;
			}

			ISOScaleString = "";
			ANSIScaleString = "";
			ARCHScaleString = "";
			JISBScalingString = "";
			PercentageScaleString = "";

			ISOScaleActive = off;
			ANSIScaleActive = off;
			ARCHScaleActive = off;
			PercentageScaleActive = off;
			AutoScaleRollActive = off;
			ANYScaleActive = off;

			// Called only after every scale label and brush is cleared, so the fit-to-roll or
			// percentage state from the preset is the only highlight left.
			OnPresetChanged();

			//if not override (i.e if standard default preset update the default scan folder
			if (!pApp.usbStickAvailble)
			{
				// With no USB stick, the preset's own folder becomes the one ResetScanFolder
				// returns to; with a stick, OnPresetChanged records it instead.
				oringinalScanFolder = currentPreset.scanFolder;
			}

			// Takes the stored preview and batch states rather than the defaults, while sets
			// always starts off and is written back to settings as off.
			_batchOn = pApp.appSettings.batchModeOn;
			_previewOn = pApp.appSettings.previewOn;
			pApp.appSettings.setsOn = false;
			_setsOn = pApp.appSettings.setsOn;
			UpdateScanPreferencesString(_previewOn, _batchOn, _setsOn);

			// Runs the folder through the setter so the label and FolderID match the loaded
			// preset.
			scanFolderStr = currentPreset.scanFolder;

			pApp.ChangePresetEvent += OnPresetSelected;

			//init cloud
			if((pApp.IsAnyCloudServiceAvailable(CloudServiceFunction.CSF_UPLOAD))&&
				(pApp.IsCloudServiceAvailable(CloudServiceName.CSN_DROPBOX, CloudServiceFunction.CSF_UPLOAD))&&
				(pApp.IsCloudServiceAvailable(CloudServiceName.CSN_BOX, CloudServiceFunction.CSF_UPLOAD)))
            {
				// The cloud section may be shown only when upload is available overall and for
				// both listed services; otherwise cloudSelectVis refuses Visible.
				allowShowCloudSection = true;
            }
		}
		private bool allowShowCloudSection;
		/// <summary>
		/// Handler for the app's preset-change event. Clears the scale labels and highlights, then
		/// reloads the preset, which restores the percentage label or fit-to-roll highlight to
		/// match it.
		/// </summary>
		void OnPresetSelected()
		{
			ISOScaleString = "";
			ANSIScaleString = "";
			ARCHScaleString = "";
			JISBScalingString = "";

			ISOScaleActive = off;
			ANSIScaleActive = off;
			ARCHScaleActive = off;
			PercentageScaleActive = off;
			AutoScaleRollActive = off;

			OnPresetChanged();
		}

		public void ResetCustomPreset()
		{
			var pApp = (App)Application.Current;
			var type = currentPreset.type;
			// Goes back to the named preset the custom one was made from, keeping the current
			// preset type.
			SetCurrentPreset(lastSelectedPresetName, type);
			OnPresetChanged();
		}

		public void SetCurrentPreset(string presetName, PresetType type)
		{
			// Taken before the app switches presets, so an ID folder chosen earlier is re-applied
			// afterwards; with no ID, the app restores the preset's folder settings instead.
			string folderID = FolderID;
			pApp.SetCurrentPreset(presetName, type);
			if (!String.IsNullOrWhiteSpace(folderID))
			{
				scanFolderStr = folderID;
			}
			else
			{
				pApp.OverrideCurrentPresetFolderSettings();
			}

		}

		public Visibility resetVis
		{
			get { return _resetVis; }
			set
			{
				_resetVis = value;
				OnPropertyChanged("resetVis");
			}
		}

		/// <summary>
		/// Central refresh: re-reads the current preset and pushes each of its values through the
		/// bound setters. Because those values come from the preset, each SetPreset helper normally
		/// sees no difference and does not switch to custom again.
		/// </summary>
		private void OnPresetChanged()
		{
			App pApp = (App)Application.Current;
			currentPreset = pApp.GetCurrentPreset();
			// A named preset becomes the remembered name for the custom label and hides the reset
			// button; a custom preset shows it.
			if (currentPreset.PresetName != Properties.Resources.CustomPresetString)
			{
				lastSelectedPresetName = currentPreset.PresetName;
				resetVis = Visibility.Hidden;
			}
			else
			{
				resetVis = Visibility.Visible;
			}
			// While a USB stick is present, the preset's folder is recorded so that removing the
			// stick can return to it.
			if (pApp.usbStickAvailble)
			{
				oringinalScanFolder = currentPreset.scanFolder;
			}
			PresetName = currentPreset.PresetName;
			// Going through fileTypeStr also re-applies the batch rule, forcing batch on for
			// multi-page PDF or restoring the stored setting otherwise.
			fileTypeStr = pApp.GetFileTypeString(currentPreset.scanFileType);
			multiPdfValid = false;
			//pdf/multi must only be shown if the device supports m3 multi-pdf and in scan presets only.
			if (currentPreset.type == PresetType.SCAN_PRESET)
			{
				multiPdfValid = true;
			}
			qualityTypeStr = pApp.GetQualityStr(currentPreset.defaultQuality);
			var tr = pApp.GetPaperSizeList();
			PaperSizesList.PaperSizes pss = tr.getPaperSizes(currentPreset.paperSize);
			paperSizeString = pss.paperName;

			// A removable drive overrides the preset folder on screen and in the preset, and shows
			// the remove-USB button.
			if (pApp.GetRemovableDriveAvailable())
			{
				scanFolderStr = pApp.GetUsbFolder();
				removeUSBVis = Visibility.Visible;
			}
			filePrefixStr = currentPreset.scanFilenamePrefix;

			copies = currentPreset.noOfCopies.ToString();
			switch (currentPreset.printJustify)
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

			longFileCompression = currentPreset.longScanJpqQuality.ToString();

			if (currentPreset.type == PresetType.LONG_SCAN_PRESET)
			{
				// Long-scan presets show the long-scan items only in colour; black and white
				// collapses them.
				if (currentPreset.colourMode == ColourMode.BlackAndWhite)
				{
					longScanItemsVisable = Visibility.Collapsed;
				}
				else
				{
					longScanItemsVisable = Visibility.Visible;
				}
			}

			if (!currentPreset.printFitToRoll)
			{
				// Printed with no decimals. For example 100.0 gives "100%", which fails to parse
				// in SetPresetprintScale, so only the label is set. The next line passes "100",
				// which parses, matches the preset and gives the final "Scale: 100%" label.
				printScaleString = currentPreset.printScale.ToString("0") + "%";
				PercentageScaleString = currentPreset.printScale.ToString("0");
			}
			else
			{
				printScaleString = Properties.Resources.PrintAutoScaletoRollString;
				AutoScaleRollActive = on;
			}

			if(currentPreset.renderingIntent == RENDERING_INTENT.ABSOLUTE)
            {
				renderingIntentStr = Properties.Resources.AbsoluteWhitePointString;
			}
            else
            {
				renderingIntentStr = Properties.Resources.RelativeWhitePointString;//Colorimetric
			}
		}
		/// <summary>
		/// Builds the one-line preferences summary for the current preset type and writes preview,
		/// batch and sets back into app settings. Every preview, batch or sets change therefore
		/// persists through here.
		/// </summary>
		public void UpdateScanPreferencesString(bool PreviewOn, bool BatchOn, bool SetsOn)
		{
			var a = (App)App.Current;
			string setStr,
				previewStr,
				batchStr;

			string longScanStr;

			setStr = a.BooltoOnOffStr(SetsOn);
			previewStr = a.BooltoOnOffStr(PreviewOn);
			batchStr = a.BooltoOnOffStr(BatchOn);
			longScanStr = a.BooltoOnOffStr(_longScanOn);

			// With no preset loaded, the summary text is left as it was, but the settings below
			// are still written.
			if (currentPreset != null)
			{
				switch (currentPreset.type)
				{
					// Copy presets also show sets; long-scan presets show only the long-scan flag;
					// all other types show preview and batch, each using BooltoOnOffStr for the
					// on/off text.
					case PresetType.COPY_PRESET:
						{
							//show sets
							scanPreferencesString = Properties.Resources.PreferencesString + ": " +
								Properties.Resources.PreviewString + "=" + previewStr + " " +
								Properties.Resources.BatchModeString + "=" + batchStr + " " +
								Properties.Resources.SetsString + "=" + setStr + " ";
							break;
						}
					case PresetType.LONG_SCAN_PRESET:
						{
							//show long scan
							scanPreferencesString = Properties.Resources.LongScanModeString + ": " +
								longScanStr;
							break;
						}
					default:
						{
							//hide sets

							scanPreferencesString = Properties.Resources.PreferencesString + ": " +
								Properties.Resources.PreviewString + "=" + previewStr + " " +
								Properties.Resources.BatchModeString + "=" + batchStr + " ";
							break;
						}

				}
			}

			a.appSettings.batchModeOn = BatchOn;
			a.appSettings.previewOn = PreviewOn;
			a.appSettings.setsOn = SetsOn;
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		public void OnPropertyChanged(string info)
		{
			// The handler is copied to a local first, so a subscriber removed between the null
			// check and the call cannot cause a null invocation.
			System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(info));
			}
		}
	}
}

using Ctx.Errors;
using TELSALIA.Logic.TaskWrapper;
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceProcess;
using System.Drawing;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Management;

using Application = System.Windows.Application;
using Message = System.Windows.MessageBox;
using Keyboard = System.Windows.Input.Keyboard;
using Microsoft.Win32;
using System.Security.Permissions;
using MFPAdminInterface;
using Page = System.Windows.Controls.Page;
using System.Dynamic;
using System.Windows.Media;
using System.Drawing.Printing;
using Microsoft.Web.WebView2.Wpf;
using System.DirectoryServices.Protocols;
using System.Runtime.CompilerServices;
using TELSALIA.GUI.Viewer;
using System.Runtime.ConstrainedExecution;

namespace SmartWorks_MFP6
{
	public partial class App : Application
	{
		public bool EndApp(EMBEDDED_SHUT_DOWN shutDown, bool saveSettings = true)
		{
			restartRequired = false;
			oktoContinueDownload = false;

			if (appSettings.onlineupdate == ONLINEUPDATE.local)
			{
				StartLocalUpdateCheck();
			}
			if (!currentDownloadComplete)
			{
				SWLog.WriteEntry(startuplog, "DELAYED SHUT DOWN DUE TO DOWNLOAD " + shutDown.ToString() + " (" + (int)shutDown + ")", true);
				shutDownDelayValue = shutDown;
				shutDownDelayTimer = new System.Windows.Threading.DispatcherTimer();
				shutDownDelayTimer.Interval = new TimeSpan(0, 0, 2);
				shutDownDelayTimer.Tick += new EventHandler(OnShutDownDelayTimer);
				shutDownDelayTimer.Start();
				return false;
			}

			SWLog.WriteEntry(startuplog, "EMBEDDED_SHUT_DOWN " + shutDown.ToString() + " (" + (int)shutDown + ")", true);

			SWLog.WriteEntry(startuplog, "**********Ending App************", true);
			try
			{
				if (taltaDor.isGettingPrinterStatus)
				{
					Thread.Sleep(500);
				}
				TaltaDor.MfpPrinter_CloseConnections();
				CloseAdminService();

				SaveAppParamsForClose(saveSettings);

				endAppCalled = true;
			}
			catch
			{
				SWLog.WriteEntry(startuplog, "****Ending App FAILED*****", true);
			}

#if !DEBUG
			if (GetShutDownPC())
			{
				if (shutDown != EMBEDDED_SHUT_DOWN.SHUTDOWN_CHANGE_LANGUAGE)
				{
					SWLog.WriteEntry(startuplog, "*************Calling ShutDown**********" + ((int)shutDown).ToString(), true);
					Application.Current.Shutdown((int)shutDown);
				}
				else
				{
					int lang_code = 1;
					switch (appSettings.lang)
					{
						case "en-US":
							lang_code = 1;
							break;
						case "fr-FR":
							lang_code = 2;
							break;
						case "de-DE":
							lang_code = 3;
							break;
						case "it-IT":
							lang_code = 4;
							break;
						case "nl-NL":
							lang_code = 5;
							break;
						case "pt-BR":
							lang_code = 6;
							break;
						case "es-ES":
							lang_code = 7;
							break;
						case "zh-CHS":
							lang_code = 8;
							break;
						case "zh-CHT":
							lang_code = 9;
							break;
						case "ja-JP":
							lang_code = 10;
							break;
						case "ko-KR":
							lang_code = 11;
							break;
						case "fi-FI":
							lang_code = 12;
							break;
						case "sv-SE":
							lang_code = 13;
							break;
						case "pl-PL":
							lang_code = 14;
							break;
						case "cs":
							lang_code = 15;
							break;
						case "ru-RU":
							lang_code = 16;
							break;
						case "da-DK":
							lang_code = 17;
							break;
					}

					Application.Current.Shutdown((lang_code << 8) | 7);
				}
			}
			else
#endif
				ShutDownApp();
			return false;
		}

		private void OnShutDownDelayTimer(object sender, EventArgs e)
		{
			if (!currentDownloadAllowShutDown)
			{
				delayTimerCount = 0;
				if (shutDownWait == null)
				{
					shutDownWait = new Controls.WaitWindow();
					shutDownWait.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitSystemIsBusyString);
					shutDownWait.Show();
				}
			}
			else
			{
				if (currentDownloadComplete || delayTimerCount >= 15)
				{
					if (shutDownWait != null)
					{
						try
						{
							shutDownWait.Close();
						}
						catch
						{

						}
					}
					shutDownDelayTimer.Stop();
					EndApp(shutDownDelayValue);
				}
				else
				{
					delayTimerCount++;
				}
			}
		}

		void SaveAppParamsForClose(bool saveSettings)
		{
			TimersStop();
			taltaDor.CloseScanner();
			taltaDor.OnClosing();

			if (saveSettings)
			{
				SaveCurrentPrinterInfo();
				SavePresets();
				SaveProgramSettings();
				SaveCurrentUser();
			}
		}
		void ShutDownApp()
		{
			Application.Current.Shutdown();
		}

		public void SetCurrentPreset(string presetName, PresetType type)
		{
			Preset oldPreset = presets.GetPreset(presetName, currentUser, type);

			if (oldPreset == null)
			{
				List<Preset> presetList = new List<Preset>();
				presets.GetPresets(presetList, currentUser, type);
				if (presetList.Count > 0)
				{
					oldPreset = presetList[0];
				}
			}

			if (oldPreset != null)
			{
				currentPreset = new Preset(oldPreset);
			}

			ChangePresetEvent?.Invoke();
		}

		public void SetPresetFromPreview(Preset previewPreset, string name, bool savePreset = false)
		{
			Preset newPreset = new Preset(previewPreset);
			newPreset.PresetName = name;

			currentPreset = newPreset;
			if (savePreset)
			{
				AddNewPreset(currentPreset);
			}

			currentPreset.scanFolder = previewPreset.scanFolder;
		}
		public void OnPresetParameterChanged()
		{
			if (currentPreset.PresetName != SmartWorks_MFP6.Properties.Resources.CustomPresetString)
			{
				Preset newPreset = new Preset(currentPreset);
				newPreset.PresetName = SmartWorks_MFP6.Properties.Resources.CustomPresetString;
				currentPreset = newPreset;
			}
		}

		public void DeletePreset(Preset preset)
		{
			string fname = System.IO.Path.Combine(settingsFolder, preset.PresetName + "_" + preset.type.ToString() + ".pst" + GetPresetVersion());
			if (File.Exists(fname))
			{
				File.Delete(fname);
			}
			presets.RemovePresetFromList(preset);
		}
		public string GetNewPresetName(string presetName, PresetType type)
		{
			List<Preset> presetList = new List<Preset>();
			presets.GetPresetsAdmin(presetList, type);

			int index = 0;
			string newPresetName = "";
			bool ok = false;
			presets.GetPresetsAdmin(presetList, type);
			do
			{
				index++;
				newPresetName = NextPresetName(presetName, index);
				ok = true;
				for (int i = 0; i < presetList.Count; i++)
				{
					if (newPresetName == presetList[i].PresetName)
					{
						ok = false;
						break;
					}
				}
			}
			while (!ok);

			return newPresetName;
		}

		public void SaveCurrentPreset()
		{
			string nam = currentPreset.PresetName;
			string nc = " *";
			if (nam.Contains(nc))
			{
				nam = nam.Replace(nc, string.Empty);
			}
			string newName = GetNewPresetName(nam, currentPreset.type);
			if (newName != "")
			{
				Preset newPreset = new Preset(currentPreset);
				newPreset.PresetName = newName;
				AddNewPreset(newPreset);
			}
		}

		public string BooltoOnOffStr(bool v)
		{
			if (v)
			{
				return SmartWorks_MFP6.Properties.Resources.OnString;
			}
			else
			{
				return SmartWorks_MFP6.Properties.Resources.OffString;
			}
		}
		public void OnDuplicatePreset(string presetName, PresetType type)
		{
			List<Preset> presetList = new List<Preset>();
			presets.GetPresetsAdmin(presetList, type);

			int index = 0;
			string newPresetName;
			bool ok = false;
			presets.GetPresetsAdmin(presetList, type);
			do
			{
				index++;
				newPresetName = NextPresetName(presetName, index);
				ok = true;
				for (int i = 0; i < presetList.Count; i++)
				{
					if (newPresetName == presetList[i].PresetName)
					{
						ok = false;
						break;
					}
				}
			}
			while (!ok);
		}
		public string NextPresetName(string presetName, int num)
		{
			string chName = " (" + num.ToString() + ")";
			string str = presetName;
			bool gotit = false;
			if (presetName.Contains(" (") && presetName.Contains(")"))
			{
				int w1 = presetName.IndexOf(" (");
				str = presetName.Substring(0, w1);
				str += chName;
				gotit = true;
			}
			if (!gotit)
			{
				str = presetName + " (" + num.ToString() + ")";
			}
			return str;
		}
		public void AddNewPreset(Preset newPreset)
		{
			if (GetCurrentUserLevel() == UserLevel.Administrator)
			{
				newPreset.level = PresetLevel.GLOBAL_PRESET;
			}
			else
			{
				newPreset.level = PresetLevel.USER_PRESET;
			}

			newPreset.userName = currentUser.name;

			presets.PresetsList.Insert(0, newPreset);
			presets.SavePreset(newPreset, settingsFolder);
		}

		public static string GetPresetVersion()
		{
			string ver = "V7";
			return ver;
		}

		internal void ImportPresets(List<Preset> newPresetsList)
		{
			if (newPresetsList == null)
			{
				return;
			}

			if (newPresetsList.Count != 0)
			{
				for (int colloop = 0; colloop < newPresetsList.Count; colloop++)
				{
					Preset presetn = newPresetsList[colloop];
					if (presetn != null)
					{
						presetn.level = PresetLevel.GLOBAL_PRESET;
						if (GetPresetAdmin(presetn.PresetName, presetn.type) != null)
						{
							int index = 0;
							string thisPresetName = presetn.PresetName;
							bool ok = false;
							do
							{
								index++;
								thisPresetName = NextPresetName(thisPresetName, index);
								ok = true;
								if (GetPresetAdmin(thisPresetName, presetn.type) != null)
								{
									ok = false;
								}
							}
							while (!ok);
							presetn.PresetName = thisPresetName;
							AddNewPreset(presetn);
						}
						else
						{
							AddNewPreset(presetn);
						}
					}
				}
				SavePresets();
			}
		}




		void LoadPresets()
		{
			XmlSerializer xmlSer = new XmlSerializer(typeof(Preset));

			var files = Directory.GetFiles(settingsFolder, "*.pst" + GetPresetVersion());
			foreach (var fil in files)
			{
				if (!string.IsNullOrEmpty(fil))
				{
					try
					{
						using (var saveFile = File.Open(fil, FileMode.Open))
						{
							var thispreset = (Preset)xmlSer.Deserialize(saveFile);
							if (thispreset != null)
							{
								if (thispreset.version == GetPresetVersion())
								{
									presets.PresetsList.Add(thispreset);
								}

								if (thispreset.printScale > 500)
								{
									thispreset.printScale = 500;
								}
							}
						}
					}
					catch
					{
					}
				}
			}
		}




		public void SavePresets()
		{
			//Don't save the custom preset
			if (presets.PresetsList != null)
			{
				for (int i = 0; i < presets.PresetsList.Count; i++)
				{
					if (presets.PresetsList[i].level != PresetLevel.FACTORY_PRESET)
					{
						if (presets.PresetsList[i].PresetName != SmartWorks_MFP6.Properties.Resources.CustomPresetString)
						{
							presets.SavePreset(presets.PresetsList[i], settingsFolder);
						}
					}
					else
					{
						presets.SaveUserListForFactoryPreset(presets.PresetsList[i], settingsFolder);
					}
				}
			}
		}

		public void SetDefaultPreset(PresetType presetType, string name)
		{
			if (currentUser.userLevel == UserLevel.Administrator)
			{
				switch (presetType)
				{
					case PresetType.EDIT_PRESET:
						break;
					case PresetType.COPY_PRESET:
						appSettings.defaultPresetNameCOPY = name;
						break;
					case PresetType.SCAN_PRESET:
						appSettings.defaultPresetNameSCAN = name;
						break;
					case PresetType.COPY_AND_ARCHIVE_PRESET:
						appSettings.defaultPresetNameCopyArchive = name;
						break;
					case PresetType.PRINT_PRESET:
						appSettings.defaultPresetNamePrint = name;
						break;
					case PresetType.LONG_SCAN_PRESET:
						appSettings.defaultLongScanPresetName = name;
						break;
				}
			}
		}

		public Preset GetPresetAdmin(string presetName, PresetType presetType)
		{
			return presets.GetPresetAdmin(presetName, presetType);
		}

		public Preset GetPresetUser(string presetName, PresetType presetType)
		{
			return presets.GetPreset(presetName, currentUser, presetType);
		}

		public void GetPresetsCurrentUser(List<Preset> presetList, PresetType presetType)
		{
			presets.GetPresetsDisplay(presetList, presetType, currentUser.name);
		}
		public void GetPresets(List<Preset> presetList, PresetType presetType, string userName)
		{
			presets.GetPresetsDisplay(presetList, presetType, userName);
		}

		public Preset GetCurrentPreset()
		{
			return currentPreset;
		}
		public PresetType GetCurrentPresetType()
		{
			return currentPreset.type;
		}

		public string GetCurrentPresetName()
		{
			if (currentPreset != null)
			{
				return currentPreset.PresetName;
			}
			else
			{
				return "-";
			}
		}
		public void ResetCurrentPreset(PresetType mode)
		{
			fileOpenEdit = false;
			fileOpenForPrint = false;
			fileopenForPrintIsMultipage= false;

			if (currentPreset != null && currentPreset.PresetName.IndexOf("*") != -1)
			{
				currentPreset = null;
			}
			List<Preset> presetList = new List<Preset>();
			presets.GetPresetsAdmin(presetList, mode);

			string presetName = null;
			switch (mode)
			{
				case PresetType.COPY_PRESET:
					presetName = appSettings.defaultPresetNameCOPY;
					break;
				case PresetType.SCAN_PRESET:
					presetName = appSettings.defaultPresetNameSCAN;
					break;
				case PresetType.FADGI_PRESET:
					presetName = defaultFadgiPresetName;
					break;
				case PresetType.COPY_AND_ARCHIVE_PRESET:
					presetName = appSettings.defaultPresetNameCopyArchive;
					break;
				case PresetType.PRINT_PRESET:
					presetName = appSettings.defaultPresetNamePrint;
					break;
				case PresetType.LONG_SCAN_PRESET:
					presetName = appSettings.defaultLongScanPresetName;
					break;
				case PresetType.EDIT_PRESET:
					presetName = "EDIT";
					break;
			}

			Preset oldPreset = null;

			oldPreset = presets.GetPreset(presetName, currentUser, mode);
			if (oldPreset != null)
			{
				currentPreset = new Preset(oldPreset);
				OverrideCurrentPresetFolderSettings();
				return;
			}
			if (mode == PresetType.SCAN_PRESET || mode == PresetType.LONG_SCAN_PRESET ||
				mode == PresetType.COPY_PRESET || mode == PresetType.COPY_AND_ARCHIVE_PRESET)
			{
				oldPreset = presets.GetPreset(SmartWorks_MFP6.Properties.Resources.PresetColorMixedString, currentUser, mode);

				currentPreset = new Preset(oldPreset);
				OverrideCurrentPresetFolderSettings();
				SetDefaultPreset(mode, SmartWorks_MFP6.Properties.Resources.PresetColorMixedString);
			
			}
			if (mode == PresetType.PRINT_PRESET)
			{
				oldPreset = presets.GetPreset(SmartWorks_MFP6.Properties.Resources.PresetPrintString, currentUser, mode);

				currentPreset = new Preset(oldPreset);
				OverrideCurrentPresetFolderSettings();
				SetDefaultPreset(mode, SmartWorks_MFP6.Properties.Resources.PresetPrintString);
			}
		}

		public void OverrideCurrentPresetFolderSettings()
		{
			if (currentUser.useScanFolderInfo)
			{
				if (currentUser.useNetworkFolder)
				{
					string sharedNetworkFolder = GetServerPath(currentUser.networkServer, currentUser.networkScanFolder);


					if(!currentPreset.scanFolder.Contains(sharedNetworkFolder))
					currentPreset.scanFolder = sharedNetworkFolder;
				}
				else
				{
					if (appSettings.allowLocalFolderBrowsing == false)
					{
						if (currentUser.scanFolder.Contains(restrictedScanFolder))
						{
							currentPreset.scanFolder = currentUser.scanFolder;
						}
						else if (appSettings.defaultScanFolder.Contains(restrictedScanFolder))
						{
							currentPreset.scanFolder = appSettings.defaultScanFolder;
						}
						else
						{
							currentPreset.scanFolder = restrictedScanFolder + SmartWorks_MFP6.Properties.Resources.ScanString;

						}
						currentPreset.folderIsNetwork = false;
					}
					else
					{
						// this is for local folder
						currentPreset.scanFolder = currentUser.scanFolder;
						currentPreset.folderIsNetwork = false;
					}
				}
			}
			else
			{
				if (appSettings.isDefaultScanFolderNetwork)
				{
					currentPreset.scanFolder = GetServerPath(appSettings.defaultNetworkServer, appSettings.defaultNetworkScanFolder);
					currentPreset.folderIsNetwork = true;
				}
				else
				{
					if (appSettings.allowLocalFolderBrowsing == false)
					{
						if (appSettings.defaultScanFolder.Contains(restrictedScanFolder))
						{
							currentPreset.scanFolder = appSettings.defaultScanFolder;
						}
						else
						{
							currentPreset.scanFolder = restrictedScanFolder + SmartWorks_MFP6.Properties.Resources.ScanString;

						}

					}
					else
					{
						// this is for local folder
						currentPreset.scanFolder = appSettings.defaultScanFolder;
						currentPreset.folderIsNetwork = false;
					}
				}
			}
		}
		public string GetServerPath(string server, string folder)
		{
			string serverPath = "";
			if (server.EndsWith("/") || server.EndsWith("\\"))
			{
				if (folder.StartsWith("/") || folder.StartsWith("\\"))
				{
					string newFolder = folder.Remove(0, 1);
					return GetServerPath(server, newFolder);
				}
				else
				{
					serverPath = server + folder;
				}
			}
			else
			{
				if (folder.StartsWith("/") || folder.StartsWith("\\"))
				{
					serverPath = server + folder;
				}
				else
				{
					if (folder != "")
					{
						server += "\\";
						serverPath = server + folder;
					}
					else
					{
						serverPath = server;
					}
				}
			}
			return serverPath;
		}

		internal void LoadProgamSettings(ref AllUsersSettings ausSettings)
		{
			string fnameopen = System.IO.Path.Combine(settingsFolder, "MFP6_Settings.xml");
			System.IO.Directory.CreateDirectory(settingsFolder);
			AppSettingPath = fnameopen;
			FileStream saveFile = null;
			if (File.Exists(fnameopen))
			{
				try
				{
					XmlSerializer xmlSer = new XmlSerializer(typeof(AllUsersSettings));
					using (saveFile = File.Open(fnameopen, FileMode.Open))
					{
						ausSettings = (AllUsersSettings)xmlSer.Deserialize(saveFile);
						ausSettings.batchModeOn = appSettings.defaultBatchModeOn;
						ausSettings.previewOn = appSettings.defaultPreviewModeOn;
						ausSettings.keepPreview = appSettings.defaultKeepPreview;
						ausSettings.setsOn = false;
						if (isEmbedded == false)
						{
							ausSettings.allowLocalFolderBrowsing = true;
						}
						else
						{
							ausSettings.allowLocalFolderBrowsing = false;
						}
                        // backward compatibility
                        if (!string.IsNullOrWhiteSpace(ausSettings.noUsersAdminPasswordSec))
                        {
                            Hash hash = new Hash();
                            ausSettings.sNoUsersAdminPassword = hash.HashPassword(SecString.Decrypt(ausSettings.noUsersAdminPasswordSec), out byte[] salt);
                            ausSettings.sNoUsersAdminSalt = salt;
                        }                        
                    }
				}
				catch // if reading settings file fail use defaults
				{

				}
			}
		}
		internal void LoadProgamSettings()
		{
			SWLog.WriteEntry(startuplog, "LoadProgamSettings");
			string fnameopen = System.IO.Path.Combine(settingsFolder, "MFP6_Settings.xml");
			string fnameback = System.IO.Path.Combine(backupFolder, "MFP6_Settings.xml");

			try
			{
				SWLog.WriteEntry(startuplog, "**********Settings Folder Create*********");
				System.IO.Directory.CreateDirectory(settingsFolder);
				SWLog.WriteEntry(startuplog, "Ok");
			}
			catch
			{
				SWLog.WriteEntry(startuplog, "Failed");
			}
			AppSettingPath = fnameopen;
			if (File.Exists(fnameopen))
			{
				try
				{
					bool restoreSettings = ReadAppSettings(fnameopen);

					if (restoreSettings)
					{
						try
						{
							File.Copy(fnameopen, fnameback, true);
						}
						catch
						{
							SWLog.WriteEntry(startuplog, "Back Up Settings Failed");
						}
					}
					else
					{
						SWLog.WriteEntry(startuplog, "******Reading Back up Settings******");
						if (File.Exists(fnameback))
						{
							bool read = ReadAppSettings(fnameback);
							if (read == false)
							{
								try
								{
									OnMFPInitFail(fnameback, true, true);
								}
								catch
								{
								}
							}
						}
					}
					SWLog.WriteEntry(startuplog, "******Set defaults appSettings******");
					if (appSettings != null)
					{
						appSettings.batchModeOn = appSettings.defaultBatchModeOn;
						SWLog.WriteEntry(startuplog, "Batch Set");
						appSettings.previewOn = appSettings.defaultPreviewModeOn;
						SWLog.WriteEntry(startuplog, "Preview on Set");
						appSettings.keepPreview = appSettings.defaultKeepPreview;
						SWLog.WriteEntry(startuplog, "Keep Preview");

						appSettings.setsOn = false;
						SWLog.WriteEntry(startuplog, "sets");

						if (isEmbedded == false)
						{
							appSettings.allowLocalFolderBrowsing = true;
						}
						else
						{
							appSettings.allowLocalFolderBrowsing = false;
						}
					}
				}
				catch
				{
					SWLog.WriteEntry(startuplog, "******Settings File Does Not exist ok******");
					if (isEmbedded == false)
					{
						appSettings.allowLocalFolderBrowsing = true;
					}
					else
					{
						appSettings.allowLocalFolderBrowsing = false;
					}

					OnMFPInitFail(fnameopen, true, true);
				}

				CheckPrinterLockAllowance();
			}
			else
			{
				try
				{
					SaveProgramSettings();
				}
				catch
				{
				}
			}
		}
		internal bool ReadAppSettings(string settingFile)
		{
			SWLog.WriteEntry(startuplog, "************Read AppSettings***********");
			FileStream saveFile = null;
			try
			{
				XmlSerializer xmlSer = new XmlSerializer(typeof(AllUsersSettings));
				using (saveFile = File.Open(settingFile, FileMode.Open))
				{
					appSettings = (AllUsersSettings)xmlSer.Deserialize(saveFile);
					if (!CheckInfoEmailSettings(false))
					{
						appSettings.InfoEmailPrinterWarnings = false;
					}
					if (appSettings.InfoEmailPrinterWarnings == false)
					{
						appSettings.InfoPrinterWarningLowInkOn = false;
						appSettings.InfoPrinterWarningMediaOn = false;
					}
					if (isEmbedded == true)
					{ // fix for embedded this is another check
						if (appSettings.isDefaultScanFolderNetwork == false)
						{
							if (appSettings.defaultScanFolder.Contains("D:\\MFP\\") == false)
							{
								appSettings.defaultScanFolder = "D:\\MFP\\" + SmartWorks_MFP6.Properties.Resources.ScanString;
							}
						}
					}
				}
				SWLog.WriteEntry(startuplog, "ok");
			}
			catch
			{
				SWLog.WriteEntry(startuplog, "Failed");
				return false;
			}
			return true;
		}

		private void OnMFPInitFail(string fname, bool resetSettings, bool deleteFile)
		{
			SWLog.WriteEntry(startuplog, "Keep Preview");
			try
			{
				Window w = new Window();
				w.AllowsTransparency = true;
				w.Background = System.Windows.Media.Brushes.Transparent;
				w.WindowStyle = WindowStyle.None;
				w.Top = 0;
				w.Left = 0;
				w.Width = 1;
				w.Height = 1;
				w.ShowInTaskbar = false;
				w.Show();

				BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ErrorFileString + " " + fname, false, true);
				w.Close();
				if (deleteFile)
				{
					try
					{
						if (File.Exists(fname))
						{
							File.Delete(fname);
						}
					}
					catch
					{

					}
				}
				if (resetSettings)
				{
					SWLog.WriteEntry(startuplog, "resetSettings");
					appSettings = new AllUsersSettings();
					string msg1 = SmartWorks_MFP6.Properties.Resources.InitErrorString;
					BaseMessageDialog.ShowDialog(msg1, false, true);
					SaveAllUsersSettings();
				}
			}
			catch
			{
				SWLog.WriteEntry(startuplog, "Failed End App");
				EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_POWER_OFF, false); // don't save settings
			}
		}

		public bool GetFullScreenMode()
		{
			return fullScreenMode;
		}

		public void SetFullScreenMode(bool fullScreenOn)
		{
			fullScreenMode = fullScreenOn;
		}

		public void SetEmbedded(bool on)
		{
			if (on)
			{
				isEmbedded = true;
				SetFullScreenMode(true);
			}
			else
			{
				isEmbedded = false;
				SetFullScreenMode(false);
			}
		}
		public bool IsEmbeddedSystem()
		{
			return isEmbedded;
		}
		public void SaveProgramSettings()
		{
			SWLog.WriteEntry(startuplog, "******************SaveProgramSettings********************");
			FileStream saveFile = null;
			try
			{

				XmlSerializer xmlSer = new XmlSerializer(typeof(AllUsersSettings));

				using (saveFile = File.Open(AppSettingPath, FileMode.Create))
				{
					xmlSer.Serialize(saveFile, appSettings);
					saveFile.Flush();
				}
				SWLog.WriteEntry(startuplog, "ok");
			}
			catch
			{
				SWLog.WriteEntry(startuplog, "failed");
			}

		}

		/// <summary>
		/// Show login dialog if users are active
		/// </summary>
		/// <returns>Dialog result</returns>
		public bool? ShowLogOn(bool allowCancel = false, bool allowShutDown = false, bool forceAdmin = false)
		{
			bool? retVal = null;
			bool isClosing = false;

			if (appSettings.UsersActive)
			{
				LogonDialog ld = new LogonDialog(allowCancel, allowShutDown, forceAdmin);

				TimersStop();

				retVal = ld.ShowDialog();

				isClosing = ld.IsClosing();

				if (isClosing)
				{
					retVal = true;
				}
			}
			else
			{
				retVal = true;
			}

			if (!isClosing)
			{
				TimersStart();
			}
			else
			{
				startupOk = false;
			}
			return retVal;
		}

		public void SaveAllUsersSettings()
		{
			SWLog.WriteEntry(startuplog, "*******Save app Settings**********");
			FileStream saveFile = null;
			try
			{

				XmlSerializer xmlSer = new XmlSerializer(typeof(AllUsersSettings));

				using (saveFile = File.Open(AppSettingPath, FileMode.Create))
				{
					xmlSer.Serialize(saveFile, appSettings);
					saveFile.Flush();
				}
			}
			catch
			{
				SWLog.WriteEntry(startuplog, "*Save App Settings Failed ");
			}
		}

		public User GetCurrentUser()
		{
			return currentUser;
		}

		public UserLevel GetCurrentUserLevel(bool inSetupMode = false)
		{
			if (inSetupMode)
				return UserLevel.Administrator;

			if (appSettings.UsersActive)
			{
				if (currentUser != null)
				{
					return currentUser.userLevel;
				}
				else
				{
					return UserLevel.Administrator;
				}
			}
			else
			{
				return UserLevel.Administrator;
			}
		}

		public NetworkCredential GetUserNetworkCredentials(string folderNameStr = null)
		{
			NetworkCredential credentials = null;
			try
			{
				bool useScanFolderInfo = false;
				string credenatialsName = "";
				string credentialsPasswordSec = "";
				string credentialsDomain;

				var app = (App)System.Windows.Application.Current;

				if (String.IsNullOrWhiteSpace(folderNameStr))
					folderNameStr = currentPreset.scanFolder;

				if (IsFolderStringAnID(folderNameStr))
				{
					// selected folder is defined in MFPAdmin so get credentials from there
					UsersFolderItem folderInfo = GetfolderInfoFromId(folderNameStr);
					useScanFolderInfo = true;
					credenatialsName = folderInfo.userCredenatialsName;
					credentialsPasswordSec = folderInfo.userCredentialsPasswordSec;
					credentialsDomain = folderInfo.userCredentialsDomain;
				}
				else if (app.appSettings.UsersActive && currentUser.useNetworkFolder && currentUser.useScanFolderInfo)
				{
					useScanFolderInfo = currentUser.useScanFolderInfo;
					credenatialsName = currentUser.userCredenatialsName;
					credentialsPasswordSec = currentUser.userCredentialsPasswordSec;
					credentialsDomain = currentUser.userCredentialsDomain;
				}
				else
				{
					useScanFolderInfo = true;
					credenatialsName = app.appSettings.defaultUserCredenatialsName;
					credentialsPasswordSec = app.appSettings.defaultUserCredentialsPasswordSec;
					credentialsDomain = app.appSettings.defaultUserCredentialsDomain;
				}

				if (useScanFolderInfo == false)
				{
					return null;
				}
				if (credenatialsName == "")
				{
					return null;
				}
				if (credentialsPasswordSec == "")
				{
					return null;
				}

				if (credentialsDomain != "")
					credentials = new NetworkCredential(credenatialsName, SecString.Decrypt(credentialsPasswordSec), credentialsDomain);
				else
					credentials = new NetworkCredential(credenatialsName, SecString.Decrypt(credentialsPasswordSec));
			}
			catch (Exception exp)
			{
				BaseMessageDialog.ShowDialog(exp.Message, false, true);
			}
			return credentials;
		}
		public bool CanDeleteUser(string userName)
		{
			User userInfo = users.GetUserInfo(userName);
			if (userInfo == null)
			{
				return false;
			}

			if (userInfo == currentUser)
			{
				BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.DeleteLoggedOnUserError, false, true);
				return false;
			}
			if (userInfo.userLevel == UserLevel.Administrator)
			{
				int numAdmin = GetNumberOfAdmin();
				if (numAdmin <= 1)
				{
					BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.DeleteAdminErrorString, false, true);
					return false;
				}
			}
			return true;
		}
		public int GetNumberOfAdmin()
		{
			int num = 0;

			for (int i = 0; i < users.usersList.Count; i++)
			{
				if (users.usersList[i].userLevel == UserLevel.Administrator)
				{
					num++;
				}
			}
			return num;
		}
	}
}

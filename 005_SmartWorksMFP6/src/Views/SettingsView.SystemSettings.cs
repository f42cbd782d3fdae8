/*
 * Handles the system part of a settings screen: the online update modes, export of settings and
 * logs to a USB drive, remote management, an administrator password and the network menu. Menu
 * builders create a ListMenuView, add MenuSelection rows whose click handlers are chained (usually
 * OnStackItemSelected first, then the action) and slide the view in as menu4 or menu5. Handlers
 * write straight into pApp.appSettings. Several handlers share one admin flow: check for
 * administrator rights, and if they are missing, stop timers, show NewAdminDia, then restart
 * timers. Each USB export first asks pApp for a drive path and stops with a dialog if none is
 * found.
 */
using TELSALIA.Logic.TaskWrapper;
using Microsoft.Win32;
using QRCoder;
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.Protocols;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceProcess;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace SmartWorks_MFP6.Views
{
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// Flips the stored mode rather than reading the switch: disabled becomes defenderonly, and
        /// any mode counted as on (defenderonly or local) becomes disabled. Image mode counts as on
        /// in IsAutoSecurityUpdatesOn, so it is refused up front with a dialog and the setting is
        /// left unchanged.
        /// </summary>
        private void OnAutoSecurityUpdatesSwitch(object sender, RoutedEventArgs e)
        {
            if (IsAutoImageUpdateOn())
            {
                BaseMessageDialog.ShowDialog("error",false,true);
                return;
            }

            if (IsAutoSecurityUpdatesOn())
            {
                pApp.appSettings.onlineupdate = ONLINEUPDATE.disabled;
            }
            else
            {
                pApp.appSettings.onlineupdate = ONLINEUPDATE.defenderonly;
            }
        }
        /// <summary>
        /// Only disabled maps to off; defenderonly, image and local all count as security updates
        /// on. A value outside these four cases falls through and gives false.
        /// </summary>
        private bool IsAutoSecurityUpdatesOn()
        {
            bool switchIsOn = false;
            switch (pApp.appSettings.onlineupdate)
            {
                case ONLINEUPDATE.disabled:
                    switchIsOn = false;
                    break;
                case ONLINEUPDATE.defenderonly:
                    switchIsOn = true;
                    break;
                case ONLINEUPDATE.image:
                    switchIsOn = true;
                    break;
                case ONLINEUPDATE.local:
                    switchIsOn = true;
                    break;
            }
            return switchIsOn;
        }

        /// <summary>
        /// True only for image; disabled, defenderonly, local and any other value give false, so
        /// local mode leaves the security switch usable.
        /// </summary>
        private bool IsAutoImageUpdateOn()
        {
            bool isOn = false;

            switch (pApp.appSettings.onlineupdate)
            {
                case ONLINEUPDATE.disabled:
                    isOn = false;
                    break;
                case ONLINEUPDATE.defenderonly:
                    isOn = false;
                    break;
                case ONLINEUPDATE.image:
                    isOn = true;
                    break;
            }
            return isOn;
        }

        /// <summary>
        /// Chooses by the stored mode, not the switch visual: if image mode is off, this is a
        /// request to turn it on, otherwise a request to turn it off.
        /// </summary>
        private void OnAutoUpdateSwitch(object sender, RoutedEventArgs e)
        {
            if (!IsAutoImageUpdateOn())
            {
                // Turning image updates on needs admin rights: either the system check passes or
                // the admin dialog returns true.
                bool isAdmin = pApp.CheckSystemForAdministrator();

                if (!isAdmin)
                {
                    NewAdminDia dia = new NewAdminDia(null, false);

                    // we need to stop timers so it has exclusive scanner usage
                    pApp.TimersStop();

                    bool? dr = dia.ShowDialog();

                    // Timers restart straight after the dialog whatever its result, so a cancelled
                    // dialog does not leave them stopped.
                    pApp.TimersStart();

                    // A null dialog result leaves isAdmin false from the check above, the same as
                    // a refusal.
                    if (dr != null)
                    {
                        if ((bool)dr)
                        {
                            isAdmin = true;
                        }
                        else
                        {
                            isAdmin = false;
                        }
                    }
                }

                if (isAdmin)
                {
                    // In image mode the security switch is forced on, disabled and its on-visual
                    // hidden, because image mode already counts as security updates on.
                    pApp.appSettings.onlineupdate = ONLINEUPDATE.image;

                    if (autoSecurityUpdatesSwitch != null)
                    {
                        autoSecurityUpdatesSwitch.SetSwitch(true);
                        autoSecurityUpdatesSwitch.IsEnabled = false;
                        autoSecurityUpdatesSwitch.onSwitchVB.Visibility = Visibility.Hidden;
                    }
                }
                else if (!isAdmin)
                {
                    // Without admin rights the image switch is reset to off, the update setting is
                    // kept and the security switch shows it and stays usable.
                    autoUpdateSwitch.SetSwitch(false);
                    autoSecurityUpdatesSwitch.SetSwitch(IsAutoSecurityUpdatesOn());

                    if (autoSecurityUpdatesSwitch != null)
                    {
                        autoSecurityUpdatesSwitch.onSwitchVB.Visibility = Visibility.Visible;
                        autoSecurityUpdatesSwitch.IsEnabled = true;
                    }
                }
            }
            else
            {
                // Leaving image mode drops to defenderonly rather than disabled, so security
                // updates stay on; the security switch and its button are re-enabled so the user
                // can turn them off separately.
                pApp.appSettings.onlineupdate = ONLINEUPDATE.defenderonly;

                if (autoSecurityUpdatesSwitch != null)
                {
                    autoSecurityUpdatesSwitch.onSwitchVB.Visibility = Visibility.Visible;
                    autoSecurityUpdatesSwitch.IsEnabled = true;
                    autoSecurityUpdatesSwitch.hitButton.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Builds the export submenu with four rows. Each row subscribes OnStackItemSelected and
        /// then its own export handler, so one click runs both in that order. The back button
        /// returns to menu3.
        /// </summary>
        private void OnExportSystemSettings(object sender, RoutedEventArgs e)
        {
            menu4 = new ListMenuView("SETTINGS");

            ListMenuView lmv = menu4 as ListMenuView;

            lmv.title.Text = Properties.Resources.SystemSettingsString;

            lmv.BackButton.hitButton.Click += OnBackButtonToMenu3;

            lmv.BackButton.Visibility = Visibility.Visible;

            {
                var msUsers = new MenuSelection();

                msUsers.title.Text = Properties.Resources.ExportUsersString;

                msUsers.hitButton.Click += OnStackItemSelected;

                msUsers.hitButton.Click += OnExportUsers;

                lmv.scrollerPanel.Children.Add(msUsers);
            }

            {
                var msPresets = new MenuSelection();

                msPresets.title.Text = Properties.Resources.ExportPresetString;

                msPresets.hitButton.Click += OnStackItemSelected;

                msPresets.hitButton.Click += OnExportPresetsSelected;


                lmv.scrollerPanel.Children.Add(msPresets);
            }

            {
                var msSettings = new MenuSelection();

                msSettings.title.Text = Properties.Resources.ExportProgramSettingsString;

                msSettings.hitButton.Click += OnStackItemSelected;

                msSettings.hitButton.Click += OnExportProgramSettings;

                lmv.scrollerPanel.Children.Add(msSettings);
            }

            {
                var msAllSettings = new MenuSelection();

                msAllSettings.title.Text = Properties.Resources.ExportAllSettingsString;

                msAllSettings.hitButton.Click += OnStackItemSelected;

                msAllSettings.hitButton.Click += OnExportAllSettings;

                lmv.scrollerPanel.Children.Add(msAllSettings);
            }

            SlideLeft(menu4);
        }

        /// <summary>
        /// Collects everything into one SaveSettingsEn: program settings are saved first, then all
        /// users' program settings, key operator info, the user list and the presets are gathered.
        /// All of this happens before the USB drive check, so without a drive the collected data is
        /// dropped. Any exception in collecting or writing ends in the generic error dialog.
        /// </summary>
        private void OnExportAllSettings(object sender, RoutedEventArgs e)
        {
            try
            {
                this.pApp.SaveProgramSettings();

                SaveSettingsEn settingsForExportEn = new SaveSettingsEn();

                ExportUsers exportUsers = new ExportUsers();

                // get all users settings and store them in users
                settingsForExportEn.allUsersSettingsBytes = exportUsers.ExportAllUserProgramSettings("");

                settingsForExportEn.keyOperator = this.pApp.LoadKeyOperatorInfo();

                // get users to export
                {
                    Users users = new Users();

                    this.pApp.LoadUsersFromDisk(users, false, false);

                    settingsForExportEn.userListBytes = exportUsers.Export(users, "");

                    // Stays 0 when Export returns null; otherwise it is the list count, e.g. 12
                    // exported entries give noOfUsers 12.
                    settingsForExportEn.noOfUsers = 0;

                    if (settingsForExportEn.userListBytes != null)
                    {
                        settingsForExportEn.noOfUsers = settingsForExportEn.userListBytes.Count;
                    }
                }

                // format presets to only users presets
                {
                    List<Preset> copyPresets = new List<Preset>();

                    List<Preset> copyAndArchivePresets = new List<Preset>();

                    List<Preset> scanPresets = new List<Preset>();

                    List<Preset> scanLongPresets = new List<Preset>();

                    List<Preset> allPresetsForExport = new List<Preset>();

                    // Admin-level presets of each of the four types are fetched into separate
                    // lists, then merged into one list in the order copy, copy-and-archive, scan,
                    // long scan.
                    pApp.presets.GetPresetsAdmin(copyPresets, PresetType.COPY_PRESET);

                    pApp.presets.GetPresetsAdmin(scanPresets, PresetType.SCAN_PRESET);

                    pApp.presets.GetPresetsAdmin(copyAndArchivePresets, PresetType.COPY_AND_ARCHIVE_PRESET);

                    pApp.presets.GetPresetsAdmin(scanLongPresets, PresetType.LONG_SCAN_PRESET);

                    this.AddToUsersPresetsToAllList(allPresetsForExport, copyPresets);

                    this.AddToUsersPresetsToAllList(allPresetsForExport, copyAndArchivePresets);

                    this.AddToUsersPresetsToAllList(allPresetsForExport, scanPresets);

                    this.AddToUsersPresetsToAllList(allPresetsForExport, scanLongPresets);

                    settingsForExportEn.numberOfPresets = 0;

                    settingsForExportEn.presetList = allPresetsForExport;

                    // presetList was just set to a non-null list, so the count is always taken
                    // here, and it is 0 when no presets were added.
                    if (settingsForExportEn.presetList != null)
                    {
                        settingsForExportEn.numberOfPresets = settingsForExportEn.presetList.Count;
                    }
                }

                string usbDriveStr = "";
                if (!this.pApp.CheckForUSBDriveForExportOfData(out usbDriveStr))
                {
                    MessageDialog dialog = new MessageDialog(Properties.Resources.PleaseInsertUSBMemoryStickString, false, true);

                    dialog.ShowDialog();

                    return;
                }

                // The file name is chosen in UsbFileSave with the .mfpall extension; only a true
                // dialog result writes anything.
                UsbFileSave usbSave = new UsbFileSave(usbDriveStr, ".mfpall", Properties.Resources.SettingsString);

                var dr = usbSave.ShowDialog();

                if (dr != null && (bool)dr == true)
                {
                    string filepath = usbSave.GetSelectedFilePath();

                    var xmlSerializer = new XmlSerializer(typeof(SaveSettingsEn));

                    // FileMode.Create replaces any existing file with the chosen name.
                    using (var stream = File.Open(filepath, FileMode.Create))
                    {
                        xmlSerializer.Serialize(stream, settingsForExportEn);

                        stream.Flush();
                    }
                }
            }
            catch
            {
                MessageDialog dialog = new MessageDialog(Properties.Resources.ErrorString, false, true);

                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Saves program settings, then serializes pApp.appSettings to an .xml file picked on the
        /// USB drive. A missing drive stops with a dialog; a cancelled or null save dialog writes
        /// nothing; any exception shows the generic error dialog.
        /// </summary>
        private void OnExportProgramSettings(object sender, RoutedEventArgs e)
        {
            try
            {
                this.pApp.SaveProgramSettings();

                string usbDriveStr = "";// check for a USB memory and return with the path if found
                if (!this.pApp.CheckForUSBDriveForExportOfData(out usbDriveStr))
                {
                    MessageDialog dialog = new MessageDialog(Properties.Resources.PleaseInsertUSBMemoryStickString, false, true);

                    dialog.ShowDialog();

                    return;
                }

                    UsbFileSave usbSave = new UsbFileSave(usbDriveStr, ".xml", Properties.Resources.SettingsString);

                    var dr = usbSave.ShowDialog();

                    if (dr != null && (bool)dr == true)
                    {
                        string filepath = usbSave.GetSelectedFilePath();

                    var xmlSerializer = new XmlSerializer(typeof(AllUsersSettings));

                        using (var stream = File.Open(filepath, FileMode.Create))
                        {
                            xmlSerializer.Serialize(stream, this.pApp.appSettings);

                            stream.Flush();
                        }
                    }
            }
            catch
            {
                MessageDialog dialog = new MessageDialog(Properties.Resources.ErrorString, false, true);

                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// The dialog is modal and its result is not used here.
        /// </summary>
        private void OnKeyOperativeSettings(object sender, RoutedEventArgs e)
        {
            KeyOperatorDialog dialog = new KeyOperatorDialog(false);

            dialog.ShowDialog();
        }

        /// <summary>
        /// Builds the remote management submenu: an active switch, a location row, an offsite
        /// configuration row and a port row. The location and port titles and the rows' visibility
        /// are tied by name to settingsViewData members, so they change when the settingsViewData
        /// setters below are called.
        /// </summary>
        private void OnRemoteManagementSelected(object sender, RoutedEventArgs e)
        {
            menu4 = new ListMenuView("SETTINGS");

            ListMenuView lmv = menu4 as ListMenuView;

            lmv.title.Text = Properties.Resources.RemoteManagementString;
            lmv.BackButton.Visibility = Visibility.Visible;
            lmv.BackButton.hitButton.Click += OnBackButtonToMenu3;

            {
                var switchMS = new MenuSelectionSwitch();

                switchMS.SetTitleText(Properties.Resources.RemoteManagementString + ": ", MaxSwitchTextSize, true, false);

                switchMS.SetSwitch(this.pApp.appSettings.remoteManagementActive);

                switchMS.hitButton.Click += OnRemoteManageActiveSwitch;

                lmv.scrollerPanel.Children.Add(switchMS);
            }
            {
                var managementLocation = new MenuSelection();

                managementLocation.OnwardArrow.Visibility = Visibility.Visible;

                BindTextBlock(managementLocation.title, "remoteManagementLocation");

                BindUserControlVisability(managementLocation, "remoteManagementLocationVis");

                managementLocation.hitButton.Click += OnStackItemSelected;

                managementLocation.hitButton.Click += OnRemoteManagerLocation;

                // Seeds the location text from the stored flag: true shows LAN, false shows
                // offsite.
                if (this.pApp.appSettings.remoteManagerLANOnly)
                {
                    settingsViewData.SetRemoteManagementLocationToLAN();
                }
                else
                {
                    settingsViewData.SetRemoteManagementLocationToOffsite();
                }

                lmv.scrollerPanel.Children.Add(managementLocation);
            }
            {
                var remoteConfSettings = new MenuSelection();

                remoteConfSettings.title.Text = Properties.Resources.RemoteManagementSettingsString;

                remoteConfSettings.OnwardArrow.Visibility = Visibility.Visible;

                remoteConfSettings.hitButton.Click += OnStackItemSelected;

                remoteConfSettings.hitButton.Click += OnRemoteAdminFolder;

                BindUserControlVisability(remoteConfSettings, "remoteManagmentFolderConfigSettingsVis");

                lmv.scrollerPanel.Children.Add(remoteConfSettings);
            }
            {
                var port = new MenuSelection();

                port.title.Text = " ";
              
                // The port text is set from the stored port before the title is bound, so the row
                // starts with the current value; the single space is only an initial title.
                settingsViewData.SetRemoteManagementPortUI(this.pApp.appSettings.remoteManagementPortNumber);

                BindTextBlock(port.title, "remoteManagementPortTitle");

                BindUserControlVisability(port, "remoteMangementPortVis");

                port.hitButton.Click += OnRemoteManagementPortSelected;

                lmv.scrollerPanel.Children.Add(port);
            }

            SlideLeft(menu4);
        }

        private void OnRemoteAdminFolder(object sender, RoutedEventArgs e)
        {
            ShowRemoteManagementOffsiteDialog();
        }

        /// <summary>
        /// Builds the location chooser with a LAN row and an offsite row, then marks the row that
        /// matches the stored remoteManagerLANOnly flag.
        /// </summary>
        private void OnRemoteManagerLocation(object sender, System.Windows.RoutedEventArgs e)
        {
            menu5 = new ListMenuView("SETTINGS");

            ListMenuView lmv = menu5 as ListMenuView;

            lmv.title.Text = Properties.Resources.RemoteManagementLocationString;
            lmv.BackButton.Visibility = Visibility.Visible;
            lmv.BackButton.hitButton.Click += OnBackButtonToMenu4;

            {
                var msLan = new MenuSelection();

                msLan.title.Text = Properties.Resources.LANString;

                msLan.hitButton.Click += OnStackItemSelected;

                msLan.hitButton.Click += OnRemoteManagerLAN;

                lmv.scrollerPanel.Children.Add(msLan);
            }
            {
                var msOffSite = new MenuSelection();

                msOffSite.title.Text = Properties.Resources.OffsiteString;

                msOffSite.hitButton.Click += OnStackItemSelected;

                msOffSite.hitButton.Click += OnRemoteManagerOffSite;

                lmv.scrollerPanel.Children.Add(msOffSite);
            }

            // Index 0 is LAN and index 1 is offsite only because of the order the rows were added
            // above; reordering the rows means changing these indexes.
            if (this.pApp.appSettings.remoteManagerLANOnly)
            {
                ((MenuSelection)lmv.scrollerPanel.Children[0]).selected = true;
            }
            else
            {
                ((MenuSelection)lmv.scrollerPanel.Children[1]).selected = true;
            }

            SlideLeft(menu5);
        }

        /// <summary>
        /// Offsite needs admin rights, through the same check and timer-stop dialog flow as the
        /// image update switch. Only when the admin step passes and the offsite configuration
        /// dialog returns true is the location shown as offsite; only settingsViewData is updated
        /// here.
        /// </summary>
        private void OnRemoteManagerOffSite(object sender, RoutedEventArgs e)
        {
            bool isAdmin = pApp.CheckSystemForAdministrator();

            if (!isAdmin)
            {
                NewAdminDia dia = new NewAdminDia(null, false);

                // we need to stop timers so it has exclusive scanner usage
                pApp.TimersStop();

                bool? dr = dia.ShowDialog();

                pApp.TimersStart();

                if (dr != null && (bool)dr)
                {
                    isAdmin = true;
                }
            }

            if (isAdmin)
            {
                if (ShowRemoteManagementOffsiteDialog())
                {
                    settingsViewData.SetRemoteManagementLocationToOffsite();
                }
            }
        }
        /// <summary>
        /// Returns true only for a true dialog result; false and null both give false.
        /// </summary>
        private bool ShowRemoteManagementOffsiteDialog()
        {
            RemoteAdminConfigFolderDia dia = new RemoteAdminConfigFolderDia("remote admin");

            bool? dr = dia.ShowDialog();

            if (dr != null && (bool)dr)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Switching to LAN needs no admin check and no configuration dialog.
        /// </summary>
        private void OnRemoteManagerLAN(object sender, RoutedEventArgs e)
        {
            settingsViewData.SetRemoteManagementLocationToLAN();
        }
        /// <summary>
        /// Asks for a port on a numpad limited to 5 characters with no decimal point, prefilled
        /// with the current port. Cancel or a null result leaves the port unchanged.
        /// </summary>
        private void OnRemoteManagementPortSelected(object sender, RoutedEventArgs e)
        {
            NumDialog dialog = new NumDialog();

            dialog.numpad.SetMaxCharacters(5);

            dialog.numpad.HideDecimalPoint();

            dialog.numpad.SetInitDisplay(pApp.appSettings.remoteManagementPortNumber.ToString());

            dialog.title.Text = Properties.Resources.PortNumberString;

            bool? dr = dialog.ShowDialog();

            if (dr != null)
            {
                if ((bool)dr == true)
                {
                    long correctValue;

                    // Parsing as long means 5 digits can never overflow; empty or non-numeric text
                    // fails the parse and shows the invalid-port dialog.
                    if (long.TryParse(dialog.numpad.valLabel.Text, out correctValue))
                    {
                        // Only 1 to 65535 are accepted: 0 is rejected, and 70000 fits in five
                        // digits but is 65536 or more, so it is rejected too.
                        if(correctValue<=0 || correctValue >= 65536)
                        {
                            BaseMessageDialog.ShowDialog(Properties.Resources.InvalidPortString, false, true);
                            return;
                        }

                        // The cast cannot lose data because the value is at most 65535 after the
                        // range check.
                        pApp.appSettings.remoteManagementPortNumber = (int)correctValue;
                        settingsViewData.SetRemoteManagementPortUI(pApp.appSettings.remoteManagementPortNumber);
                    }
                    else
                    {
                        BaseMessageDialog.ShowDialog(Properties.Resources.InvalidPortString, false, true);
                    }
                }
            }
        }
        /// <summary>
        /// The new state is read from the switch after the click. Turning it on outside setup mode
        /// shows a reboot message and sets App.restartRequired; turning it off does not. Either way
        /// the setting is written from the switch and the dependent rows are updated.
        /// </summary>
        private void OnRemoteManageActiveSwitch(object sender, RoutedEventArgs e)
        {
            MenuSelectionSwitch aux = GetMenuSwitchFromButton(sender);

            if (aux != null)
            {
                if (aux.onSwitch.on == true)
                {
                    if (!inSetupMode)
                    {
                        BaseMessageDialog.ShowDialog(Properties.Resources.PleaseRebootthesystemreteManagerString, false, true);

                        App.restartRequired = true;
                    }
                }

                this.pApp.appSettings.remoteManagementActive = aux.onSwitch.on;

                settingsViewData.SetRemoteManagementUI(pApp.appSettings.remoteManagementActive);
            }
        }

        /// <summary>
        /// Runs the log export through WaitWindow2 on this view's dispatcher with a please-wait
        /// title, then clears the clicked row's selected state.
        /// </summary>
        private void OnExportSystemLogs(object sender, RoutedEventArgs e)
        {
            WaitWindow2 ww2 = new WaitWindow2();

            ww2.SetTitleMessage(Properties.Resources.PleaseWaitString);

            ww2.Show(() =>
            {
                ExportSystemLogs();
            },
            this.Dispatcher
            );

            MenuSelection selectedMenu = GetMenuSelectionFromButton(sender);

            if (selectedMenu != null)
            {
                selectedMenu.selected = false;
            }
        }
        /// <summary>
        /// Static, so it reaches the app through App.Current. It creates a fresh folder on the USB
        /// drive and copies into it the files at the top of the settings folder and of each
        /// immediate subfolder except one named temp. Deeper subfolders are not walked. Errors
        /// while creating or copying the folders are swallowed here.
        /// </summary>
        public static void ExportSystemLogs()
        {
            string usbDriveStr = "";

            App app = (App)(App.Current);

            if (app.CheckForUSBDriveForExportOfData(out usbDriveStr))
            {
                string destBaseDir = Path.Combine(usbDriveStr + "\\", "MFP System Log");

                bool isCreated = true;

                string destDir = destBaseDir;

                int count = 0;

                // Picks the first free folder name: the first pass tests the base name, later
                // passes append the counter. If "MFP System Log" and "MFP System Log 1" exist, the
                // loop stops at "MFP System Log 2".
                do
                {
                    if (count > 0)
                    {
                        destDir = destBaseDir + " " + count.ToString();
                    }
                    count++;
                    isCreated = Directory.Exists(destDir);
                }
                while (isCreated == true);

                destBaseDir = destDir;

                try
                {
                    Directory.CreateDirectory(destBaseDir);

                    if (Directory.Exists(destBaseDir))
                    {
                        string scrFolder = app.GetSettingsFolder();

                        string usbSubFolder = GetUsbSettingsFolderName(scrFolder, destBaseDir);

                        CopyAllFilesToUsbStick(scrFolder, usbSubFolder);

                        string[] subDirs = Directory.GetDirectories(scrFolder);

                        if (subDirs != null)
                        {
                            foreach (string dir in subDirs)
                            {
                                bool copyIT = true;

                                // The last backslash-separated segment is compared with "temp" by
                                // exact, case-sensitive equality, so a folder named Temp is still
                                // copied.
                                var lastDir = dir.Split('\\');
                                if (lastDir != null)
                                {
                                    try
                                    {
                                        int size = lastDir.Count();

                                        if (size >= 1)
                                        {
                                            if (lastDir[size - 1] == "temp")
                                            {
                                                copyIT = false;
                                            }
                                        }
                                    }
                                    catch { }
                                }

                                if (copyIT == true)
                                {
                                    usbSubFolder = GetUsbSettingsFolderName(dir, destBaseDir);

                                    CopyAllFilesToUsbStick(dir, usbSubFolder);
                                }
                            }
                        }
                    }
                }
                catch { }
            }
            else
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.PleaseInsertUSBMemoryStickString, false, false);
            }
        }

        /// <summary>
        /// Copies only the files directly in scrFolder, overwriting same-named files. destFolder
        /// must end with a backslash because the file name is appended by concatenation;
        /// GetUsbSettingsFolderName returns paths that do. Any exception stops the remaining copies
        /// for that folder and shows two dialogs: the generic file error, then the exception
        /// message.
        /// </summary>
        private static void CopyAllFilesToUsbStick(string scrFolder, string destFolder)
        {
            try
            {
                if (!Directory.Exists(destFolder))
                {
                    Directory.CreateDirectory(destFolder);
                }

                // copy files
                string[] fileNames = Directory.GetFiles(scrFolder);
                if (fileNames != null)
                {
                    foreach (string fullFileName in fileNames)
                    {
                        string dest = destFolder + Path.GetFileName(fullFileName);

                        File.Copy(fullFileName, dest, true);
                    }
                }
            }
            catch (Exception ERR)
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.ErrorFileString, false, true);
                BaseMessageDialog.ShowDialog(ERR.Message, false, true);
            }
        }

        /// <summary>
        /// Rebuilds the source path under the destination by dropping the first two
        /// backslash-separated segments. "C:\ProgramData\App\Settings" splits into C:, ProgramData,
        /// App and Settings, giving destination\App\Settings\. With two or fewer segments the
        /// result is just the destination plus a backslash. Despite the parameter name, callers
        /// pass the export folder, not the drive.
        /// </summary>
        private static string GetUsbSettingsFolderName(string sourceFolder, string usbDriveStr)
        {
            string[] folderParts = sourceFolder.Split('\\');

            string usbFolder = usbDriveStr + "\\";

            if (folderParts.Length > 2)
            {
                for (int i = 2; i < folderParts.Length; i++)
                {
                    usbFolder = usbFolder + folderParts[i] + "\\";
                }
            }

            return usbFolder;
        }

        /// <summary>
        /// Looks for .cal files in the settings subfolder named after the last used scanner. If
        /// either folder is missing or no files are found, nothing is shown.
        /// </summary>
        private void OnViewScannerCals(object sender, RoutedEventArgs e)
        {
            string scrFolder = this.pApp.GetSettingsFolder();
            bool useFiles = true;
            if (!Directory.Exists(scrFolder))
            {
                useFiles = false;
            }

            if (useFiles)
            {
                scrFolder = Path.Combine(scrFolder, this.pApp.appSettings.lastUsedScanner);

                if (!Directory.Exists(scrFolder))
                {
                    useFiles = false;
                }
            }

            if (useFiles)
            {
                DirectoryInfo dir = new DirectoryInfo(scrFolder);

                FileInfo[] bkFiles = dir.GetFiles("*.cal");
                if (bkFiles.Length > 0)
                {
                    RestoreScannerDialog dialog = new RestoreScannerDialog(Properties.Resources.ScannerSettingsString, false);

                    dialog.SetRestorePointList(bkFiles, scrFolder);

                    dialog.ShowDialog();
                }
            }
        }


        /// <summary>
        /// Lets the user pick a .uwd file on the USB drive. A path that passes CheckPathForBadChars
        /// is written as UTF-8 bytes into a fixed temp file, and then the app ends with the Windows
        /// Defender update shutdown code.
        /// </summary>
        private void OnUpdateWindowsDefender(object sender, RoutedEventArgs e)
        {
            string usbDriveStr = "";
            if (this.pApp.CheckForUSBDriveForExportOfData(out usbDriveStr))
            {
                USBFileOpen dialog = new USBFileOpen(usbDriveStr, ".uwd");

                bool? dr = dialog.ShowDialog();

                if (dr != null && (bool)dr == true)
                {
                    string path = dialog.GetSelectedFilePath();

                    if (this.pApp.CheckPathForBadChars(path) == true)
                    {
                        // File.OpenWrite does not truncate an existing file, so deleting first
                        // keeps a longer earlier path from leaving trailing bytes; File.Delete
                        // does not throw when the file is absent.
                        File.Delete("C:\\Windows\\temp\\_gs_uwd_filepath_");
                        using (FileStream aFile = File.OpenWrite("C:\\Windows\\temp\\_gs_uwd_filepath_"))
                        {
                            var bytes = Encoding.UTF8.GetBytes(path);

                            aFile.Write(bytes, 0, bytes.Length);

                            aFile.Close();
                        }

                        this.pApp.EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_WINDOWS_DEFENDER_UPDATE, true);
                    }
                    else
                    {
                        BaseMessageDialog.ShowDialog(Properties.Resources.ErrorFileString, false, true);
                    }
                }
            }
            else
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.PleaseInsertUSBMemoryStickString, false, true);

                // Only the no-drive branch clears the row's selected state.
                MenuSelection selectedMenu = GetMenuSelectionFromButton(sender);

                if (selectedMenu != null)
                {
                    selectedMenu.selected = false;
                }
            }
        }

        /// <summary>
        /// Flips noUsersAdminPasswordOn before asking anything. When it is now on, a non-blank
        /// password must be entered: on success the older noUsersAdminPasswordSec value is cleared
        /// and a salted hash and its salt are stored. Cancel, a null result or a blank or
        /// whitespace password all turn the flag and the switch back off. Turning the feature off
        /// only flips the flag; the stored hash and salt stay.
        /// </summary>
        private void OnAdminPasswordProtectSwitch(object sender, RoutedEventArgs e)
        {
            MenuSelectionSwitch aux = GetMenuSwitchFromButton(sender);

            this.pApp.appSettings.noUsersAdminPasswordOn = !this.pApp.appSettings.noUsersAdminPasswordOn;

            if (this.pApp.appSettings.noUsersAdminPasswordOn)
            {
                NewPasswordDialog dialog = new NewPasswordDialog(true, null, null);

                dialog.title.Text = Properties.Resources.AdministartorProgramSettingsString;

                bool? dr = dialog.ShowDialog();

                if (dr != null)
                {
                    if ((bool)dr == true)
                    {
                        if (!String.IsNullOrWhiteSpace(dialog.AdminPasswordControl.tBox.Password))
                        {
                            this.pApp.appSettings.noUsersAdminPasswordSec = null;

                            Hash hash = new Hash();
                            byte[] salt;
                            this.pApp.appSettings.sNoUsersAdminPassword = hash.HashPassword(dialog.AdminPasswordControl.tBox.Password, out salt);
                            this.pApp.appSettings.sNoUsersAdminSalt = salt;
                        }
                        else
                        {
                            if (aux != null)
                            {
                                aux.SetSwitch(false);
                            }
                            this.pApp.appSettings.noUsersAdminPasswordOn = false;
                        }
                    }
                    else
                    {
                        if (aux != null)
                        {
                            aux.SetSwitch(false);
                        }
                        this.pApp.appSettings.noUsersAdminPasswordOn = false;
                    }
                }
                else
                {
                    if (aux != null)
                    {
                        aux.SetSwitch(false);
                    }
                    this.pApp.appSettings.noUsersAdminPasswordOn = false;
                }
            }
        }

        /// <summary>
        /// Builds the network submenu. System IP and remove-from-domain are left out in setup mode,
        /// the PC name row appears only when GetDomainName returns false, and join domain and proxy
        /// server are always shown. The proxy row subscribes its action before OnStackItemSelected,
        /// so on a click those two run in the reverse of the other rows' order.
        /// </summary>
        private void OnNetworkSettings(object sender, RoutedEventArgs e)
        {
            menu4 = new ListMenuView("SETTINGS");

            ListMenuView lmv = menu4 as ListMenuView;

            lmv.title.Text = Properties.Resources.NetworkSettingsString;
            lmv.BackButton.hitButton.Click += OnBackButtonToMenu3;
            lmv.BackButton.Visibility = Visibility.Visible;

            if (!inSetupMode)
            {
              MenuSelection ipMenuSelection = new MenuSelection();

              ipMenuSelection.title.Text = Properties.Resources.SystemIPString;

              ipMenuSelection.hitButton.Click += OnStackItemSelected;

              ipMenuSelection.hitButton.Click += OnSystemIP;

              lmv.scrollerPanel.Children.Add(ipMenuSelection);
            }


            string domainName;

            if (!this.pApp.GetDomainName(out domainName))
            {
                MenuSelection setMachineMenuSelection = new MenuSelection();

                setMachineMenuSelection.title.Text = Properties.Resources.PCNameString;

                setMachineMenuSelection.hitButton.Click += OnStackItemSelected;

                setMachineMenuSelection.hitButton.Click += OnChangePCName;

                lmv.scrollerPanel.Children.Add(setMachineMenuSelection);
            }

            MenuSelection setDomain = new MenuSelection();

            setDomain.title.Text = Properties.Resources.JoinDomainString;

            setDomain.hitButton.Click += OnStackItemSelected;

            setDomain.hitButton.Click += OnJoinDomain;

            lmv.scrollerPanel.Children.Add(setDomain);

            if (!inSetupMode)
            {
                MenuSelection removeDomain = new MenuSelection();

                removeDomain.title.Text = Properties.Resources.RemoveFromDomainString;

                removeDomain.hitButton.Click += OnStackItemSelected;

                removeDomain.hitButton.Click += OnRemoveFromDomain;

                lmv.scrollerPanel.Children.Add(removeDomain);
            }
           
            MenuSelection proxyServer = new MenuSelection();

            proxyServer.title.Text = Properties.Resources.ProxyServerString;

            proxyServer.hitButton.Click += OnProxyServer;

            proxyServer.hitButton.Click += OnStackItemSelected;

            lmv.scrollerPanel.Children.Add(proxyServer);

            SlideLeft(menu4);
        }

        /// <summary>
        /// Disables the whole view, then opens ProxyDialog with Show rather than ShowDialog, so
        /// this method returns at once and the view stays disabled after it returns.
        /// </summary>
        void OnProxyServer(Object sender, RoutedEventArgs e)
        {
            this.IsEnabled = false;

            ProxyDialog pDia = new ProxyDialog(this);

            pDia.Show();
        }
    }
}

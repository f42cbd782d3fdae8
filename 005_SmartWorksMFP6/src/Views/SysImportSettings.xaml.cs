/*
 * One step of a settings-import wizard: the user chooses Import or Skip, and Next either imports a
 * file picked from a USB stick or moves straight on. The ImportType given to the constructor sets
 * the title, the file extension offered, the import routine and the next view. The steps chain
 * users → presets → app settings → settings home, and the all-settings step moves on to the users
 * step unless its backup loads without error. The two menu entries form a toggle stored in
 * importSettings, which OnNextButton reads. When users end up active, AddAdmin makes sure an
 * administrator exists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using SmartWorks_MFP6.Controls;
using System.Drawing.Printing;
using System.Windows.Media.Animation;

using System.Xml.Serialization;
using System.IO;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for SysImportSettings.xaml
    /// </summary>
    public partial class SysImportSettings : UserControl
    {
        #region Initalisation /Loading /Unloading
        /// <summary>
        /// Each value selects the title, the USB file extension, the import routine and the next
        /// wizard view.
        /// </summary>
        internal enum ImportType
        {
            IMPORT_APP_SETTINGS = 0,
            IMPORT_USER_SETTINGS = 1,
            IMPORT_PRESET_SETINGS = 2,
            IMPORT_ALL_SETTINGS = 3
        };


        MenuSelection skipMs = new MenuSelection();
        MenuSelection importMS = new MenuSelection();
        /// <summary>
        /// False by default, matching skipMs being shown as selected, so pressing Next without a
        /// choice skips the import.
        /// </summary>
        bool importSettings = false;
        ImportType importType;

        App pApp = (App)App.Current;
        internal SysImportSettings(ImportType eImportType)
        {
            this.InitializeComponent();
            importType = eImportType;
            switch (importType)
            {
                case ImportType.IMPORT_ALL_SETTINGS:
                    this.sysImportTitle.Text = SmartWorks_MFP6.Properties.Resources.ImportAllSettingsString;
                    break;
                case ImportType.IMPORT_APP_SETTINGS:
                    this.sysImportTitle.Text = SmartWorks_MFP6.Properties.Resources.ImportSystemSettingsString;
                    break;
                case ImportType.IMPORT_PRESET_SETINGS:
                    this.sysImportTitle.Text = SmartWorks_MFP6.Properties.Resources.ImportPresetsSting;
                    break;
                case ImportType.IMPORT_USER_SETTINGS:
                    this.sysImportTitle.Text = SmartWorks_MFP6.Properties.Resources.ImportUsersString;
                    break;
            }
            // Only the Next button is used on this page.
            this.CancelButton.Visibility = Visibility.Collapsed;

            this.NextButton.title.Text = SmartWorks_MFP6.Properties.Resources.NextString;
            this.NextButton.hitButton.Click += OnNextButton;


			// The import entry reuses the page title, so its text follows the ImportType.
			importMS.title.Text = this.sysImportTitle.Text;
            importMS.hitButton.Click += OnImportClicked;
            this.ActionList.scrollerPanel.Children.Add(importMS);

            skipMs.title.Text = SmartWorks_MFP6.Properties.Resources.SkipString;
            skipMs.selected = true;
            skipMs.hitButton.Click += OnSkipClicked; 
            this.ActionList.scrollerPanel.Children.Add(skipMs);

        }

        #endregion


        #region Callbacks
        /// <summary>
        /// This handler and OnImportClicked keep the two entries mutually exclusive and record the
        /// choice for OnNextButton.
        /// </summary>
        void OnSkipClicked(Object sender, RoutedEventArgs e)
        {
            skipMs.selected = true;
            importMS.selected = false ;
            importSettings = false;
        }

        void OnImportClicked(Object sender, RoutedEventArgs e)
        {
            skipMs.selected = false;
            importMS.selected = true;
            importSettings = true;
        }

        void OnNextButton(Object sender, RoutedEventArgs e)
        {
            bool skipToAllSettings = false;
            // Each ImportType case below replaces this default before the picker uses it.
            string extension = "users";
            if (importSettings)
            {
                #region Check USB Drive For File Import
                string drive;
                // Without a USB drive the page stays put after the prompt, so the user can insert
                // a stick and press Next again.
                if (!pApp.CheckForUSBDriveForExportOfData(out drive))
                {
                    MessageDialog pwdDialog = new MessageDialog(SmartWorks_MFP6.Properties.Resources.PleaseInsertUSBMemoryStickString, false, true);
                    pwdDialog.ShowDialog();
                    return;
                }


                switch (importType)
                {
                    case ImportType.IMPORT_APP_SETTINGS:
                        extension = ".xml";
                        break;
                    case ImportType.IMPORT_PRESET_SETINGS:
                        extension = ".presets";
                        break;
                    case ImportType.IMPORT_USER_SETTINGS:
                        extension = ".users";
                        break;
                    case ImportType.IMPORT_ALL_SETTINGS:
                        extension = ".mfpall";
                        break;
                }
                #endregion

                USBFileOpen usbFileOpen = new USBFileOpen(drive, extension);
                bool? result = usbFileOpen.ShowDialog();
                // Cancelling the picker skips the import but still moves on through the chain
                // below.
                if (result.HasValue && result.Value == true)
                {
                    string importPath = usbFileOpen.GetSelectedFilePath();
                    switch (importType)
                    {

                        case ImportType.IMPORT_USER_SETTINGS:
                            {
                                ExportUsers exporter = new ExportUsers();
                                // Passes the file path and the live user collection to the
                                // importer; afterwards the chain moves to the presets step.
                                exporter.Import(usbFileOpen.GetSelectedFilePath(), pApp.users);
                                break;
                            }

                        case ImportType.IMPORT_PRESET_SETINGS:
                            {
                                try
                                {
                                    // The file must hold an XML-serialised List<Preset>; any
                                    // failure opening or parsing it is swallowed, and nothing is
                                    // imported.
                                    XmlSerializer xs = new XmlSerializer(typeof(List<Preset>));
                                    List<Preset> impPresets = new List<Preset>();
                                    using (System.IO.FileStream fileStream = System.IO.File.Open(importPath, System.IO.FileMode.Open))
                                    {
                                        impPresets = (List<Preset>)xs.Deserialize(fileStream);
                                    }
                                    pApp.ImportPresets(impPresets);

                                    // Reached only when the presets were imported without an
                                    // exception.
                                    this.pApp.TimersStop();
                                }
                                catch { }
                                // Moves to the app-settings step here; the chain after the switch
                                // then requests the same view again.
                                Switcher.SwichToSystemSettings(MyViews.VIEW_SYSTEM_SETUP_IMPORT_APP_SETTINGS);
                                break;
                            }

                        case ImportType.IMPORT_APP_SETTINGS:
                            {

                                try
                                {
                                    // A file that fails to read is ignored, and the steps below
                                    // run on whatever settings the app then holds.
                                    pApp.ReadAppSettings(importPath);
                                }
                                catch
                                {

                                }

                                if (pApp.appSettings.UsersActive)
                                {
                                    AddAdmin();
                                }
                                // Users are saved and the view goes home whether or not the read
                                // succeeded.
                                pApp.SaveAllUsersSettings();
                                Switcher.SwichToSystemSettings(MyViews.VIEW_SETTINGS_HOME);
                                
                                break;
                            }

                        case ImportType.IMPORT_ALL_SETTINGS:
                            {
                                try
                                {
                                    using (FileStream myStream = new FileStream(importPath, FileMode.Open))
                                    {
                                        System.IO.Stream writer = myStream;
                                        // This is set before the file is parsed. If the backup
                                        // fails to load, the catch clears it again so the wizard
                                        // goes on to the users step.
                                        skipToAllSettings = true;
                                        XmlSerializer serializer = new XmlSerializer(typeof(SaveSettingsEn));
                                        // The backup stores the settings and the user list as byte
                                        // arrays that ExportUsers turns back into objects; preset
                                        // and key-operator data are copied as they are.
                                        SaveSettingsEn loadingSaveSettings = (SaveSettingsEn)serializer.Deserialize(writer);
                                        SaveSettings saveSettings = new SaveSettings();
                                        ExportUsers getDencOut = new ExportUsers();
                                        saveSettings.allUsersSettings = getDencOut.ImportAllUserProgramSettings(loadingSaveSettings.allUsersSettingsBytes);
                                        saveSettings.noOfUsers = loadingSaveSettings.noOfUsers;
                                        saveSettings.userList = getDencOut.ImportUserList(loadingSaveSettings.userListBytes);
                                        saveSettings.numberOfPresets = loadingSaveSettings.numberOfPresets;
                                        saveSettings.presetList = loadingSaveSettings.presetList;
                                        saveSettings.keyOperator = loadingSaveSettings.keyOperator;
                                        if (saveSettings != null)
                                        {
                                            // The imported settings replace the current ones
                                            // wholesale, and the fields below are then reset
                                            // instead of taken from the backup.
                                            pApp.appSettings = saveSettings.allUsersSettings;
                                            // These are admin specific settings don't overwrite
                                            pApp.appSettings.jobNumber = 0;
                                            // Ensure Discovery settings is now set to false
                                            pApp.appSettings.sharingDiscovery = false;

                                            // Import User settings here
                                            pApp.users = new Users();
                                            // The user list is replaced, not merged: each imported
                                            // user's security strings are blanked and
                                            // administrators are left out, so with users active an
                                            // administrator has to come from AddAdmin.
                                            if (saveSettings.userList != null)
                                            {
                                                foreach (User usr in saveSettings.userList)
                                                {
                                                    usr.adminSecString = "";
                                                    usr.userSecDesSecString = "";
                                                    if (usr.userLevel != UserLevel.Administrator)
                                                    {
                                                        pApp.users.AddUser(usr);
                                                    }

                                                }
                                                pApp.SaveAllUsers();
                                            }

                                            // Import Presets here
                                            if (saveSettings.presetList != null)
                                            {
                                                // Presets are appended to the existing list, so
                                                // importing the same backup twice duplicates them.
                                                foreach (Preset p in saveSettings.presetList)
                                                {
                                                    pApp.presets.PresetsList.Add(p);
                                                }
                                                pApp.SavePresets();
                                            }

                                            // Key Operator mode here
                                            pApp.SaveKeyOperatorInformation(saveSettings.keyOperator);

                                            // An administrator is checked for, and possibly
                                            // created, only when the imported settings have users
                                            // active.
                                            if (pApp.appSettings.UsersActive)
                                            {
                                                AddAdmin();
                                            }

                                        }
                                    }
                                }
                                catch
                                {
                                    // Changes applied before the exception stay in place; only the
                                    // navigation falls back to the users step.
                                    skipToAllSettings = false;
                                }
                                break;
                            }
                    }
                }
            }
            // Only a backup that imported without an error leaves the wizard here. Otherwise the
            // chain below decides the next step.
            if (skipToAllSettings)
            {
                Switcher.SwichToSystemSettings(MyViews.VIEW_SETTINGS_HOME);
                return;
            }
            // Mapping for every path that did not finish a backup import: users → presets, presets
            // → app settings, app settings → home, and a failed or skipped backup → users.
            switch (importType)
            {
                case ImportType.IMPORT_USER_SETTINGS:
                    Switcher.SwichToSystemSettings(MyViews.VIEW_SYSTEM_SETUP_IMPORT_PRESETS);
                    break;

                case ImportType.IMPORT_PRESET_SETINGS:
                    Switcher.SwichToSystemSettings(MyViews.VIEW_SYSTEM_SETUP_IMPORT_APP_SETTINGS);
                    break;

                case ImportType.IMPORT_APP_SETTINGS:
                    Switcher.SwichToSystemSettings(MyViews.VIEW_SETTINGS_HOME);
                    break;

                case ImportType.IMPORT_ALL_SETTINGS:
					Switcher.SwichToSystemSettings(MyViews.VIEW_SYSTEM_SETUP_IMPORT_USERS);
					break;
            }
            
        }

        /// <summary>
        /// Returns at once if an administrator is already stored; otherwise, with users active,
        /// prompts the user to create one and turns users off if that is declined.
        /// </summary>
        void AddAdmin()
        {
            // create admin user because onlt loads from all users
            Users newUser = new Users();
            // Reads the stored users into a fresh collection, so the check does not depend on
            // pApp.users.
            pApp.LoadUsersFromDisk(newUser, false, false);

            #region Check if admin levle exists

            bool found = false;
            if (newUser.usersList != null)
            {
                foreach (User user in newUser.usersList)
                {
                    // One administrator is enough; the loop keeps scanning, but the result is the
                    // same.
                    if (user.userLevel == UserLevel.Administrator)
                    {
                        found = true;
                    }
                }
            }

            if (found)
            {
                // Admin user already exist skip 
                return;
            }
            #endregion

            if (pApp.appSettings.UsersActive)
            {
                MessageDialog pwdDialog = new MessageDialog(SmartWorks_MFP6.Properties.Resources.UsersOnMessageString, true, true);
                pwdDialog.message.Text = SmartWorks_MFP6.Properties.Resources.PressOkToaddanAdministartorString;


                // The timers are stopped before the modal prompts appear.
                this.pApp.TimersStop();
                pwdDialog.ShowDialog();
                NewAdminDia adDia = new NewAdminDia(null, true);
                bool? result = adDia.ShowDialog();
                // Only an explicit false result turns users off and saves that; true or no result
                // leaves UsersActive on.
                if (result.HasValue && result.Value == false)
                {
                    pApp.appSettings.UsersActive = false;
                    pApp.SaveProgramSettings();
                }
                    
            }
        }
        #endregion
    }
}

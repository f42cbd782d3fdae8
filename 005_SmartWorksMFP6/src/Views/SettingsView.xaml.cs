/*
 * Builds the settings menus of a kiosk-style UI and handles their clicks, reading and writing
 * flags on the shared pApp.appSettings object. Each "On..." list builder creates a fresh
 * ListMenuView, stores it in one of the menu3, menu4 or menu5 fields according to its depth, wires
 * its back button to the handler for the level above, fills its scroller panel and then calls
 * SlideLeft to show it. Most switch handlers simply invert one setting flag. Some screens share
 * controls through fields: the update screen creates autoUpdateSwitch and
 * autoSecurityUpdatesSwitch before SetAutomticLocationText reads them, and the update-location
 * screen creates localServerDetails before its item handlers use it. The web server toggle does
 * its work on a background thread and uses appachiChangeActive as a busy flag that blocks repeated
 * clicks.
 */
using System.IO;
using System.Management;
using System.ServiceModel;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;

using Ctx.Errors;
using TELSALIA.Logic.TaskWrapper;

using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;

namespace SmartWorks_MFP6.Views
{
    public partial class SettingsView : System.Windows.Controls.UserControl
    {
        /// <summary>
        ///  Attempt to turn on appachi web server
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnHttpFileAccessSwitch(object sender, RoutedEventArgs e)
        {
            // While a previous start or stop is still running, the click is refused. The switch is
            // set back to the stored setting, so what is shown matches the state that is really in
            // effect.
            if (appachiChangeActive)
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.PleaseWaitSystemIsBusyString, false, true);
                httpFileAccessSwitch.SetSwitch(pApp.appSettings.ApachiServerEnabled);
                return;
            }

            // The setting is flipped at once on the UI thread. The worker thread then reads the
            // new value to decide whether to start or stop the server.
            pApp.appSettings.ApachiServerEnabled = !pApp.appSettings.ApachiServerEnabled;

            // The server start and stop calls and the waits run off the UI thread, so the
            // interface stays responsive while they run.
            System.Threading.Thread thr = new System.Threading.Thread(()=>
            {
                
                // The busy flag stays set through the call and the 10 second pause. For example, a
                // click at t=0 refuses any further clicks until about 10 s plus the time the start
                // or stop call took.
                appachiChangeActive = true;

                if (pApp.appSettings.ApachiServerEnabled)
                {
                    pApp.StartApachiServer();
                    // The pause is 10 * 1000 ms, which is 10 seconds. It keeps the busy flag
                    // raised for that long after the call returns.
                    System.Threading.Thread.Sleep(10 * 1000);
                }
                else
                {
                    pApp.EndApachiServer();
                    System.Threading.Thread.Sleep(10 * 1000);
                }

                // Clearing the flag here, after the pause, is what allows the switch to be used
                // again.
                appachiChangeActive = false;
            });
            thr.Start();
}

        void OnUserSharingItem(object sender, RoutedEventArgs e)
        {
                // Opens the user sharing dialog modally. No setting is changed here.
                UsersFileSharingDialog dialog = new UsersFileSharingDialog();
                dialog.ShowDialog();
        }

        void OnSharingAllowed(object sender, RoutedEventArgs e)
        {
            // Turning sharing on or off also forces discovery to the same value. The discovery
            // switch is updated only if it has been built, because the field can still be null
            // when that screen has not been shown yet.
            pApp.appSettings.sharingAllowed = !pApp.appSettings.sharingAllowed;
            // Pushes the new sharing value to the view data. The meaning of the second argument is
            // defined by SetAllowSharing.
            settingsViewData.SetAllowSharing(pApp.appSettings.sharingAllowed, true);
            pApp.appSettings.sharingDiscovery = pApp.appSettings.sharingAllowed;
            if (makeSystemDiscoverySwitch != null)
                makeSystemDiscoverySwitch.SetSwitch(pApp.appSettings.sharingAllowed);
        }

        /// <summary>
        ///  Make discoverable onthe network tooglle - bound to XML saved value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnSystemDiscoverySwitch(object sender, RoutedEventArgs e)
        {
            // The switch is found from the clicked button. If no MenuSelectionSwitch is found,
            // nothing changes.
            MenuSelectionSwitch mswitch = GetMenuSwitchFromButton(sender);
            if (mswitch != null)
            {
                // The switch state read here is the one after the click. Discovery is enabled or
                // disabled to match it, and the stored setting is then set from that same state.
                if (mswitch.onSwitch.on)
                    pApp.EnableSharingDiscovery(false, false);
                else
                    pApp.DisableSharingDiscovery(false, false);

                pApp.appSettings.sharingDiscovery = mswitch.onSwitch.on;
            }
        }

        /// <summary>
        ///  Change users allowed to share.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnAllowedUsersforFolderSharing(object sender, RoutedEventArgs e)
        {
            // Opens the dialog for choosing which users may share folders. It is modal, so it
            // blocks until closed.
            UsersAllowedtoShareFoldersDialog dialog = new UsersAllowedtoShareFoldersDialog();
            dialog.ShowDialog();
        }

        void OnEditSharedFolders(object sender, RoutedEventArgs e)
        {
            EditSharedFolders folders;
            // When the restricted scan folder does not exist on disk, the editor opens on a fixed
            // fallback folder instead.
            if (Directory.Exists(pApp.restrictedScanFolder))
                folders = new EditSharedFolders(pApp.restrictedScanFolder);
            else
                folders = new EditSharedFolders(@"C:\MFP_TEST_FOLDER");
            folders.ShowDialog();
        }

        void OnFileManagement(object sender, RoutedEventArgs e)
        {
            // Opens the file manager on a fixed drive path. It is shown non-modally, so the
            // settings view stays active behind it.
            FileManageView fmKiosk = new FileManageView(@"D:\MFP",true,true,null);
            fmKiosk.Show();

        }

        /// <summary>
        /// No users list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnNoUsersPrivileges(object sender, RoutedEventArgs e)
        {
            // Builds the privilege list used when there are no users. Each switch shows the
            // current flag, and its handler inverts that flag when clicked. All rows share the
            // same title height of 310.
            menu3 = new ListMenuView("SETTINGS");
            int height = 310;
            ListMenuView list = (ListMenuView)menu3;
            list.title.Text = Properties.Resources.PrivilegesSting;
            list.BackButton.hitButton.Click += OnBackButtonToMenu2;
            list.BackButton.Visibility = Visibility.Visible;

            var menu1 = new MenuSelectionSwitch();
            menu1.SetTitleText(Properties.Resources.AllowSavePresetString+": ", height, true, true);
            // Every switch below follows the same pattern: it is initialised from its setting and
            // wired to a handler that flips that same setting. To add a privilege, add a setting,
            // a switch and a matching handler.
            menu1.SetSwitch(pApp.appSettings.allowSavePresetsNoUsers);
            menu1.hitButton.Click += OnNoUsersAllowSavePresets;
            list.scrollerPanel.Children.Add(menu1);

            var menu2 = new MenuSelectionSwitch();
            menu2.SetTitleText(Properties.Resources.AllowFolderSelectionString+": ", height, true, true);
            menu2.SetSwitch(pApp.appSettings.allowFolderSelectionNoUsers);
            menu2.hitButton.Click += OnNoUsersAllowFolderSelection;
            list.scrollerPanel.Children.Add(menu2);
            
            MenuSelectionSwitch menu6 = new MenuSelectionSwitch();
            menu6.SetTitleText(Properties.Resources.AllowNetworkFolderSelectionString+": ", height, true, true);
            menu6.SetSwitch(pApp.appSettings.allowUsersFolderListNetworkLocationsForNoUsers);
            menu6.hitButton.Click += OnNoUsersAllowFOlderListNetworkLoaction;
            list.scrollerPanel.Children.Add(menu6);

            MenuSelectionSwitch menu3a = new MenuSelectionSwitch();
            menu3a.SetTitleText(Properties.Resources.AllowChangeFileNameString+": ", height, true, true);
            menu3a.SetSwitch(pApp.appSettings.allowChangeFileNameNoUsers);
            menu3a.hitButton.Click += OnNoUserAllowChangeFileName;
            list.scrollerPanel.Children.Add(menu3a);
            
            var menu5 = new MenuSelectionSwitch();
            menu5.SetTitleText(Properties.Resources.AutoDetectionUSBDriveString+": ", height, true, true);
            menu5.SetSwitch(pApp.appSettings.allowAutoDectectUSBStickNoUsers);
            menu5.hitButton.Click += OnNoUsersAllowUSBStick;
            list.scrollerPanel.Children.Add(menu5);

            var menu7 = new MenuSelectionSwitch();
            menu7.SetTitleText(Properties.Resources.AllowUsingEmailString+": ", height, true, true);
            menu7.SetSwitch(pApp.appSettings.allowEmailNoUsers);
            menu7.hitButton.Click += OnNoUsersAllowEmail;
            list.scrollerPanel.Children.Add(menu7);


            var menu7_1 = new MenuSelectionSwitch();
            menu7_1.SetTitleText(Properties.Resources.AllowDropboxCloudAccessString+": ", height, true, true);
            menu7_1.SetSwitch(pApp.appSettings.allowDropBoxForNoUsers);
            menu7_1.hitButton.Click += OnNoUsersAllowDropBox;
            list.scrollerPanel.Children.Add(menu7_1);

            var menu7_2 = new MenuSelectionSwitch();
            menu7_2.SetTitleText(Properties.Resources.AllowBoxCloudAccessString+": ", height, true, true);
            menu7_2.SetSwitch(pApp.appSettings.allowBoxForNoUsers);
            menu7_2.hitButton.Click += OnNoUsersAllowBox;
            list.scrollerPanel.Children.Add(menu7_2);

            var menu4 = new MenuSelectionSwitch();
            menu4.SetTitleText(Properties.Resources.AllowScantoCloudString+": ", height, true, true);
            menu4.SetSwitch(pApp.appSettings.allowCloudUploadNoUsers);
            menu4.hitButton.Click += OnNoUsersAllowScanToCloud;
            list.scrollerPanel.Children.Add(menu4);

            var menu2a = new MenuSelectionSwitch();
            menu2a.SetTitleText(Properties.Resources.AllowPrintFromCloudString + ": ", height, true, true);
            menu2a.SetSwitch(pApp.appSettings.allowCloudDownloadNoUsers);
            menu2a.hitButton.Click += OnNoUsersPrintFromCloud;
            list.scrollerPanel.Children.Add(menu2a);

            // The list is kept in menu3, and its back button returns to the level-2 menu.
            SlideLeft(menu3);
        }

        void OnNoUsersAllowBox(object sender, RoutedEventArgs e)
        {
            // Each of these handlers inverts its flag without reading the switch. The flag and the
            // switch therefore stay in step only as long as every click reaches the handler once.
            pApp.appSettings.allowBoxForNoUsers = !pApp.appSettings.allowBoxForNoUsers;
        }
        void OnNoUsersAllowDropBox(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowDropBoxForNoUsers = !pApp.appSettings.allowDropBoxForNoUsers;
        }
        void OnNoUsersPrintFromCloud(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowCloudDownloadNoUsers = !pApp.appSettings.allowCloudDownloadNoUsers;
        }
        void OnNoUsersAllowScanToCloud(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowCloudUploadNoUsers = !pApp.appSettings.allowCloudUploadNoUsers;
    
        }
        void OnNoUsersAllowEmail(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowEmailNoUsers = !pApp.appSettings.allowEmailNoUsers;
        }
        
        void OnNoUsersAllowUSBStick(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowAutoDectectUSBStickNoUsers = !pApp.appSettings.allowAutoDectectUSBStickNoUsers;
        }
        void OnNoUserAllowChangeFileName(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowChangeFileNameNoUsers = !pApp.appSettings.allowChangeFileNameNoUsers;
        }
        void OnNoUsersAllowFOlderListNetworkLoaction(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowUsersFolderListNetworkLocationsForNoUsers = !pApp.appSettings.allowUsersFolderListNetworkLocationsForNoUsers;
        }
        void OnNoUsersAllowFolderSelection(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowFolderSelectionNoUsers = !pApp.appSettings.allowFolderSelectionNoUsers;
        }
        void OnNoUsersAllowSavePresets(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowSavePresetsNoUsers = !pApp.appSettings.allowSavePresetsNoUsers;
        }

        /// <summary>
        /// System settings list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnSystemSettings(object sender, RoutedEventArgs e)
        {
            // Builds the system settings list. Every item first runs OnStackItemSelected and then
            // its own handler, because event handlers are invoked in the order they were added.
            menu3 = new ListMenuView("SETTINGS");
            ListMenuView list = (ListMenuView)menu3;
            list.title.Text = Properties.Resources.SystemSettingsString;
            list.BackButton.hitButton.Click += OnBackButtonToMenu2;
            list.BackButton.Visibility = Visibility.Visible;

            var menu1 = new MenuSelection();
            menu1.title.Text = Properties.Resources.SystemUpdatesString;
            menu1.OnwardArrow.Visibility = System.Windows.Visibility.Visible;
            menu1.hitButton.Click += OnStackItemSelected;
            menu1.hitButton.Click += OnSystemUpdateSettings;
            list.scrollerPanel.Children.Add(menu1);

            // In setup mode the factory reset, date/time and time zone items are left out.
            if (inSetupMode == false)
            {
                var menu2 = new MenuSelection();
                menu2.title.Text = Properties.Resources.FactoryDefaultsString;
                menu2.hitButton.Click += OnStackItemSelected;
                menu2.hitButton.Click += OnFactoryResetButton;
                list.scrollerPanel.Children.Add(menu2);

                var menu6 = new MenuSelection();
                menu6.title.Text = Properties.Resources.SetDateTimeString;
                menu6.hitButton.Click += OnStackItemSelected;
                menu6.hitButton.Click += OnDateTime;
                list.scrollerPanel.Children.Add(menu6);

                var menu7 = new MenuSelection();
                menu7.title.Text = Properties.Resources.TimeZoneString;
                menu7.hitButton.Click += OnStackItemSelected;
                menu7.hitButton.Click += OnTimeZone;
                list.scrollerPanel.Children.Add(menu7);
            }

            var menu2a = new MenuSelection();
            menu2a.title.Text = Properties.Resources.NetworkSettingsString;
            menu2a.hitButton.Click += OnStackItemSelected;
            menu2a.hitButton.Click += OnNetworkSettings;
            menu2a.OnwardArrow.Visibility = System.Windows.Visibility.Visible;
            list.scrollerPanel.Children.Add(menu2a);

            var menu2b = new MenuSelection();
            menu2b.title.Text = Properties.Resources.RemoteManagementString;
            menu2b.OnwardArrow.Visibility = System.Windows.Visibility.Visible;
            menu2b.hitButton.Click += OnStackItemSelected;
            menu2b.hitButton.Click += OnRemoteManagementSelected;
            list.scrollerPanel.Children.Add(menu2b);

            var menu4 = new MenuSelection();
            menu4.title.Text = Properties.Resources.KeyOperativeSettingsString;
            menu4.hitButton.Click += OnStackItemSelected;
            menu4.hitButton.Click += OnKeyOperativeSettings;
            menu4.OnwardArrow.Visibility = System.Windows.Visibility.Visible;
            list.scrollerPanel.Children.Add(menu4);

            // The export, optional features and FADGI items also appear only outside setup mode.
            // The FADGI item additionally needs pApp.allowFADGI.
            if (inSetupMode == false)
            {
                var menu8 = new MenuSelection();
                menu8.title.Text = Properties.Resources.ExportSystemLogsString;
                menu8.hitButton.Click += OnStackItemSelected;
                menu8.hitButton.Click += OnExportSystemLogs;
                list.scrollerPanel.Children.Add(menu8);

                var menuES = new MenuSelection();
                menuES.title.Text = Properties.Resources.ExportSystemSettingsString;
                menuES.hitButton.Click += OnStackItemSelected;
                menuES.hitButton.Click += OnExportSystemSettings;
                menuES.OnwardArrow.Visibility = Visibility.Visible;
                list.scrollerPanel.Children.Add(menuES);

                var menu10 = new MenuSelection();
                menu10.title.Text = Properties.Resources.OptionalFeaturesString;
                menu10.hitButton.Click += OnStackItemSelected;
                menu10.hitButton.Click += OnOptionalFeatures;
                menu10.OnwardArrow.Visibility = Visibility.Visible;
                list.scrollerPanel.Children.Add(menu10);

                if (pApp.allowFADGI)
                {
                    var menu11 = new MenuSelection();
                    menu11.title.Text = Properties.Resources.FADGITargetSettingsString;
                    menu11.hitButton.Click += OnStackItemSelected;
                    menu11.hitButton.Click += OnFADGI;
                    menu11.OnwardArrow.Visibility = Visibility.Visible;
                    list.scrollerPanel.Children.Add(menu11);

                }
            }
            // This list is stored in menu3, so its children use menu4 and go back through
            // OnBackButtonToMenu3.
            SlideLeft(menu3);
        }

        void OnFADGI(object sender, RoutedEventArgs e)
        {
            // The FADGI target list offers one entry, IT8, which leads to target index 0 through
            // OnTargetSettingsIT8.
            menu4 = new ListMenuView("SETTINGS");
            ListMenuView list = (ListMenuView)menu4;
            list.title.Text = Properties.Resources.FADGITargetSettingsString;
            list.BackButton.hitButton.Click += OnBackButtonToMenu3;
            list.BackButton.Visibility = Visibility.Visible;

            var menu1 = new MenuSelection();
            menu1.title.Text = "IT8";
            menu1.hitButton.Click += OnTargetSettingsIT8;
            list.scrollerPanel.Children.Add(menu1);

            SlideLeft(menu4);
        }

        void OnTargetSettingsDia(string targetName)
        {
            // Maps a target name to the index passed to It8Parameters: "IT8_FADGI" becomes 0,
            // "IT8_2_FADGI" becomes 1 and "DL1_FADGI" becomes 2. Any other name keeps the starting
            // value of 2.
            int target = 2;
            switch (targetName)
            {
                case "IT8_FADGI":
                    target = 0;
                    break;
                case "IT8_2_FADGI":
                    target = 1;
                    break;
                case "DL1_FADGI":
                    target = 2;
                    break;
            }

            // Opens the parameter dialog for the chosen target modally.
            var dia = new It8Parameters(target);
            dia.ShowDialog();
        }

        void OnTargetSettingsDL1(object sender, RoutedEventArgs e)
        {
            // Opens the parameter dialog for target index 2.
            OnTargetSettingsDia("DL1_FADGI");
        }

        void OnTargetSettingsIT8_2(object sender, RoutedEventArgs e)
        {
            // Opens the parameter dialog for target index 1.
            OnTargetSettingsDia("IT8_2_FADGI");
        }

        void OnTargetSettingsIT8(object sender, RoutedEventArgs e)
        {
            // Opens the parameter dialog for target index 0.
            OnTargetSettingsDia("IT8_FADGI");
        }

        void OnOptionalFeatures(object sender, RoutedEventArgs e)
        {
            // Lists the installed optional features under an "install feature" button.
            menu4 = new ListMenuView("SETTINGS");
            ListMenuView list = (ListMenuView)menu4;
            list.title.Text = Properties.Resources.InstalledFeaturesString;
            list.BackButton.hitButton.Click += OnBackButtonToMenu3;
            list.BackButton.Visibility = Visibility.Visible;

            // menu_num counts the feature rows that have been added. When it stays 0, a "no
            // features installed" row is shown instead.
            int menu_num = 0;
            
            // This local menu3 is a DialogButton. It hides the menu3 field only inside this
            // method.
            var menu3 = new DialogButton();
            menu3.title.Text = Properties.Resources.InstallFeatureString;
            menu3.MinHeight = 90;
            menu3.Margin = new Thickness(0, 10, 0, 10);
            menu3.FontSize = 30;
            menu3.hitButton.Click += OnInstallFeature;
            list.scrollerPanel.Children.Add(menu3);

            // FADGI is the only feature checked. Its row has no click handler and is shown for
            // information.
            if (pApp.allowFADGI){
                menu_num++;
                var menu1 = new MenuSelection();
                menu1.title.Text = Properties.Resources.FADGIScanningString;
                list.scrollerPanel.Children.Add(menu1);               
            }

            if (menu_num == 0)
            {
                var menu_no_features = new MenuSelection();
                menu_no_features.title.Text = Properties.Resources.NoFeaturesInstalledString;
                list.scrollerPanel.Children.Add(menu_no_features);
            }

            SlideLeft(menu4);
        }

        /// <summary>
        /// Inverts the flag that controls saving user XML info. Nothing else is updated.
        /// </summary>
        void OnSaveUserXMLInfoSwitch(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.saveUserXMLInfo = !pApp.appSettings.saveUserXMLInfo;
        }

        void OnInstallFeature(object sender, RoutedEventArgs e)
        {
            bool gsfeaturesFileFound = false;
            string usbPathFoundx = string.Empty;

            // A feature can be installed only when a USB drive is found and has gsfeatures.bin at
            // the path returned for it. A missing drive, a blank path or a missing file all lead
            // to the same "insert USB stick" message.
            bool bUSBStick = pApp.CheckForUSBDriveForExportOfData(out usbPathFoundx);
            if (bUSBStick == true && string.IsNullOrWhiteSpace(usbPathFoundx) == false)
            {
                string fileToCopy1 = Path.Combine(@usbPathFoundx, "gsfeatures.bin");

                if (File.Exists(fileToCopy1))
                    gsfeaturesFileFound = true;
            }

            if (gsfeaturesFileFound == false)
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.PleaseInsertUSBMemoryStickString, false, true);
                return;
            }

            MessageDialog dialog = new MessageDialog(Properties.Resources.ContinueString, true, true);
            // ShowDialog returns a nullable bool. Only an explicit true continues, so closing the
            // dialog without a result does nothing.
            bool? rv = dialog.ShowDialog();

            if (rv.HasValue == true && rv.Value == true)
            {
                // Installing the feature ends the application with the enable-feature shutdown
                // reason. Everything after this depends on that shutdown path.
                pApp.EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_ENABLE_FEATURE, true);
            }
        }

        void OnSystemUpdateSettings(object sender, RoutedEventArgs e)
        {
            // Builds the system update list. Its header menu button is reused to start Windows
            // re-registration.
            menu4 = new ListMenuView("SETTINGS");          
            ListMenuView list = (ListMenuView)menu4;
            list.title.Text = Properties.Resources.SystemUpdateString;
            list.BackButton.hitButton.Click += OnBackButtonToMenu3;
            list.BackButton.Visibility = Visibility.Visible;

            list.MenuButton.Visibility = Visibility.Visible;
            list.MenuButton.Click += OnUpdateMSLicence;

            // The manual recovery and manual security update items are left out in setup mode.
            if (inSetupMode == false)
            {
                var menu1 = new MenuSelection();
                menu1.title.Text = Properties.Resources.ManualUpdateRecorveryString;
                menu1.hitButton.Click += OnStackItemSelected;
                menu1.hitButton.Click += OnSystemRecovery;
                list.scrollerPanel.Children.Add(menu1);
            }

            if (inSetupMode == false)
            {
                var menu3 = new MenuSelection()
                {
                    title = { Text = Properties.Resources.ManualSecurityUpdateString}
                };
                menu3.hitButton.Click += OnStackItemSelected;
                menu3.hitButton.Click += OnUpdateWindowsDefender;
                list.scrollerPanel.Children.Add(menu3);
            }

            // Both automatic switches must be created before SetAutomticLocationText is called
            // below, because that method reads and changes them.
            autoUpdateSwitch = new MenuSelectionSwitch();
            autoUpdateSwitch.title.Text = Properties.Resources.AutoSystemUpdatesString + ": " ;
            bool bIsAutoImageUpdateOn = false;
            bIsAutoImageUpdateOn = IsAutoImageUpdateOn();            
            autoUpdateSwitch.SetSwitch(bIsAutoImageUpdateOn);
            autoUpdateSwitch.hitButton.Click += OnAutoUpdateSwitch;
            list.scrollerPanel.Children.Add(autoUpdateSwitch);

            autoSecurityUpdatesSwitch = new MenuSelectionSwitch();
            autoSecurityUpdatesSwitch.title.Text = Properties.Resources.AutomaticSecurityUpdatesString + ": " ;
            bool bIsAutoSecurityUpdatesOn;
            bIsAutoSecurityUpdatesOn = IsAutoSecurityUpdatesOn();            
            autoSecurityUpdatesSwitch.SetSwitch(bIsAutoSecurityUpdatesOn);
            autoSecurityUpdatesSwitch.hitButton.Click += OnAutoSecurityUpdatesSwitch;
            list.scrollerPanel.Children.Add(autoSecurityUpdatesSwitch);
            // While automatic image updates are on, the security update switch is disabled and its
            // toggle graphic is hidden. In that case security updates are governed by the image
            // update setting.
            if (bIsAutoImageUpdateOn == true)
            {
                autoSecurityUpdatesSwitch.IsEnabled = false;
                autoSecurityUpdatesSwitch.onSwitchVB.Visibility = Visibility.Hidden;
                autoSecurityUpdatesSwitch.hitButton.IsEnabled = false;
            }

            // The location item is stored in a field so that SetAutomticLocationText can rewrite
            // its title whenever the location changes.
            automaticUpdatesLocation = new MenuSelection();
            SetAutomticLocationText();
            automaticUpdatesLocation.OnwardArrow.Visibility = System.Windows.Visibility.Visible;
            automaticUpdatesLocation.hitButton.Click += OnStackItemSelected;
            automaticUpdatesLocation.hitButton.Click += OnAutomaticUpdateLocaction;
            list.scrollerPanel.Children.Add(automaticUpdatesLocation);

            // This list is stored in menu4, and its back button returns to the level-3 menu.
            SlideLeft(menu4);
        }

        void OnUpdateMSLicence(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation before calling pApp.ReregisterWindows. The call runs only when
            // the dialog returns true.
            AreYouSureDialog ays = new AreYouSureDialog() { title = { Text = "Re-register Windows?" } };
            if (ays.ShowDialog().Value == true)
            {
                pApp.ReregisterWindows();
            }
        }

        /// <summary>
        /// Rewrites the location title and sets the visibility of the two automatic switches from
        /// the current update location. It requires automaticUpdatesLocation,
        /// autoSecurityUpdatesSwitch and autoUpdateSwitch to have been created already.
        /// </summary>
        void SetAutomticLocationText()
        {
            automaticUpdatesLocation.title.Text = Properties.Resources.AutomaticUpdatesLocationString + ": ";

            // For the online location, both switches are shown. If image updates are on, both
            // switches are forced on and the security switch is locked. Otherwise, if security
            // updates are on, the security switch is unlocked. If neither is on, the enabled state
            // is left as it was.
            if (pApp.appSettings.onlineupdateLocation == ONLINEUPDATE_LOCATION.WEB_SERVER)
            {
                automaticUpdatesLocation.title.Text = Properties.Resources.AutomaticUpdatesLocationString + ": " + Properties.Resources.OnlineString;
                autoSecurityUpdatesSwitch.Visibility = Visibility.Visible; ;
                autoUpdateSwitch.Visibility = Visibility.Visible;
                if (IsAutoImageUpdateOn())
                {
                    autoSecurityUpdatesSwitch.SetSwitch( true);
                    autoUpdateSwitch.SetSwitch(true);
                    autoSecurityUpdatesSwitch.IsEnabled = false;
                    autoSecurityUpdatesSwitch.hitButton.IsEnabled = false;
                    autoSecurityUpdatesSwitch.onSwitchVB.Visibility = Visibility.Hidden;
                }
                else if (IsAutoSecurityUpdatesOn()== true)
                {
                    autoSecurityUpdatesSwitch.hitButton.IsEnabled = true;
                    autoSecurityUpdatesSwitch.IsEnabled = true;
                    autoSecurityUpdatesSwitch.onSwitchVB.Visibility = Visibility.Visible;
                }
            }
            // For the internal server, the update kind is forced to local and both automatic
            // switches are hidden. Any other location value keeps the bare title ending in ": ".
            if (pApp.appSettings.onlineupdateLocation == ONLINEUPDATE_LOCATION.INTERNAL_SERVER)
            {
                automaticUpdatesLocation.title.Text = Properties.Resources.AutomaticUpdatesLocationString + ": " + Properties.Resources.InternalServerString;
                pApp.appSettings.onlineupdate = ONLINEUPDATE.local;
                autoSecurityUpdatesSwitch.Visibility = Visibility.Hidden;
                autoUpdateSwitch.Visibility = Visibility.Hidden;
            }
        }

        void OnAutomaticUpdateLocaction(object sender, RoutedEventArgs e)
        {
            // Builds the location chooser as the fifth menu level. It marks the currently stored
            // choice as selected.
            menu5 = new ListMenuView("SETTINGS");
            ListMenuView list = (ListMenuView)menu5;
            list.title.Text = Properties.Resources.AutomaticUpdatesLocationString;
            list.BackButton.Visibility = Visibility.Visible;
            list.BackButton.hitButton.Click += OnBackButtonToMenu4;

            var menu1a = new MenuSelection();
            menu1a.title.Text = Properties.Resources.OnlineString;
            menu1a.hitButton.Click += OnStackItemSelected;
            menu1a.hitButton.Click += OnAutoUpdatesWebServer;
            list.scrollerPanel.Children.Add(menu1a);

            var menu1b = new MenuSelection();
            menu1b.title.Text = Properties.Resources.InternalServerString;
            menu1b.hitButton.Click += OnStackItemSelected;
            menu1b.hitButton.Click += OnInternalServer;
            list.scrollerPanel.Children.Add(menu1b);

            // The server settings row is kept in a field so that the two location handlers can
            // show or hide it. It is visible only while the internal server is chosen.
            localServerDetails = new MenuSelection();
            localServerDetails.title.Text = Properties.Resources.InternalServerSettingsString;
            localServerDetails.OnwardArrow.Visibility = Visibility.Visible;
            localServerDetails.hitButton.Click += OnAutoUpdateServerSettings;
            list.scrollerPanel.Children.Add(localServerDetails);

            if (pApp.appSettings.onlineupdateLocation == ONLINEUPDATE_LOCATION.WEB_SERVER)
            {
                menu1a.selected = true;
                localServerDetails.Visibility = Visibility.Hidden;
            }
            if (pApp.appSettings.onlineupdateLocation == ONLINEUPDATE_LOCATION.INTERNAL_SERVER)
            {
                menu1b.selected = true;
                localServerDetails.Visibility = Visibility.Visible;
            }

            SlideLeft(menu5);
        }

        void OnAutoUpdateServerSettings(object sender, RoutedEventArgs e)
        {
            // Opens the folder configuration dialog with the fixed "auto updates" argument.
            string bridge = "auto updates";
            RemoteAdminConfigFolderDia conFolder = new RemoteAdminConfigFolderDia(bridge);
            conFolder.ShowDialog();
        }

        void OnInternalServer(object sender, RoutedEventArgs e)
        {
            // Stores the internal server as the location and reveals the server settings row.
            // SetAutomticLocationText then sets the update kind to local and hides the automatic
            // switches.
            pApp.appSettings.onlineupdateLocation = ONLINEUPDATE_LOCATION.INTERNAL_SERVER;
            localServerDetails.Visibility = Visibility.Visible;
            SetAutomticLocationText();
        }

        void OnAutoUpdatesWebServer(object sender, RoutedEventArgs e)
        {
            // Stores the online location and hides the server settings row. The update kind is set
            // to image here, because SetAutomticLocationText sets the kind only for the internal
            // server.
            pApp.appSettings.onlineupdateLocation = ONLINEUPDATE_LOCATION.WEB_SERVER;
            localServerDetails.Visibility = Visibility.Hidden;
            pApp.appSettings.onlineupdate = ONLINEUPDATE.image;       // ... OnlineUpdate = image
            SetAutomticLocationText();
        }
    }
}

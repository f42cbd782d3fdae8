/*
 * Builds and drives the user-management part of the settings screen. OnUserSettings fills a
 * sliding list menu with on/off switches for one privilege level. Each switch takes its starting
 * state from pApp.appSettings and gets a handler that flips the matching flag on every click. The
 * delete and edit lists filter pApp.users.usersList by name, level and whether Active Directory
 * mode is on, and their click handlers open modal dialogs with pApp's timers stopped around each
 * ShowDialog call. OnUsersAccountsSwitch turns user accounts on or off and falls back to off when
 * no administrator is created or the forced administrator logon is refused, while menu fields and
 * allowNetworkFolderSelection are shared between builders and handlers.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;
using System.Windows.Threading;
using MFPAdminInterface;
using System.Windows.Media.Effects;
using System.Windows.Forms;
using Application = System.Windows.Application;
using System.IO;
using System.Printing;
using System.ServiceProcess;
using System.Drawing.Printing;
using System.Security.Policy;
using UserControl = System.Windows.Controls.UserControl;
using System.Net.Sockets;
using System.Security.Cryptography;
using Path = System.IO.Path;
using Microsoft.Web.WebView2.Wpf;




namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// Builds menu5, the permissions list for one privilege level, from the clicked menu entry,
        /// then slides it in. Each switch gets its initial state from that level's appSettings flag
        /// and a Click handler that inverts the same flag. The handlers never read the switch, so
        /// switch and flag stay in step only because each starts from the stored value and each
        /// click flips both once.
        /// </summary>
        private void OnUserSettings(object sender, RoutedEventArgs e)
        {
            // menu5 is replaced on every call, so an earlier instance held in this field is
            // dropped.
            menu5 = new ListMenuView("USERS");

            (menu5 as ListMenuView).BackButton.Visibility = Visibility.Visible;

            (menu5 as ListMenuView).BackButton.hitButton.Click += OnBackButtonToMenu4;

            // The clicked button's MenuSelection supplies both the title shown on the new menu and
            // the text used to pick the privilege level.
            MenuSelection selectedMenuSelection = GetMenuSelectionFromButton(sender as System.Windows.Controls.Button);

            (menu5 as ListMenuView).title.Text = selectedMenuSelection.title.Text;

            // Level is picked by comparing title text. A title equal to UserPrivilegesString1
            // yields User, and any other title, including an unexpected one, yields PowerUser.
            UserLevel userLevelForSettings;

            if (selectedMenuSelection.title.Text == SmartWorks_MFP6.Properties.Resources.UserPrivilegesString1)
                userLevelForSettings = UserLevel.User;
            else
                userLevelForSettings = UserLevel.PowerUser;


            // Each switch below follows the same sequence: title, starting value, level-specific
            // Click handler, SetSwitch, then add to the scroller panel.
            MenuSelectionSwitch allowSavePresetOnOff = new MenuSelectionSwitch();

            allowSavePresetOnOff.SetTitleText(Properties.Resources.AllowSavePresetString + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);

            // allowValue is reused by every switch below, and each block assigns it before its own
            // SetSwitch call.
            bool allowValue;

            if (userLevelForSettings == UserLevel.User)
            {
                allowValue = pApp.appSettings.allowSavePresetsForUsers;
                allowSavePresetOnOff.hitButton.Click += OnChangeAllowSavePresetForUsers;
            }
            else
            {
                allowValue = pApp.appSettings.allowSavePresetsForPowerUsers;
                allowSavePresetOnOff.hitButton.Click += OnChangeAllowSavePresetForPowerUsers;
            }

            allowSavePresetOnOff.SetSwitch(allowValue);

            (menu5 as ListMenuView).scrollerPanel.Children.Add(allowSavePresetOnOff);

            MenuSelectionSwitch allowFolderSelectionOnOff = new MenuSelectionSwitch();

            allowFolderSelectionOnOff.SetTitleText(Properties.Resources.AllowFolderSelectionString + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);

            if (userLevelForSettings == UserLevel.User)
            {
                allowValue = pApp.appSettings.allowFolderSelectionForUsers;
                allowFolderSelectionOnOff.hitButton.Click += OnChangeAllowFolderForUsers;
            }
            else
            {
                allowValue = pApp.appSettings.allowFolderSelectionForPowerUsers;
                allowFolderSelectionOnOff.hitButton.Click += OnChangeAllowFolderForPowerUsers;
            }

            allowFolderSelectionOnOff.SetSwitch(allowValue);

            // Copied here because the next block overwrites allowValue. This copy decides whether
            // the network folder switch starts hidden.
            bool allowFolderEnable = allowValue;

            (menu5 as ListMenuView).scrollerPanel.Children.Add(allowFolderSelectionOnOff);

            // Stored in a field rather than a local, so the two folder-selection handlers can
            // later show or collapse it.
            allowNetworkFolderSelection = new MenuSelectionSwitch();

            if (userLevelForSettings == UserLevel.User)
            {
                allowValue = pApp.appSettings.allowUserFolderListNetworkLocationsForUsers;
                allowNetworkFolderSelection.hitButton.Click += OnUserAllowedUserListNetworkLocation;
            }
            else
            {
                allowValue = pApp.appSettings.allowUserFolderListNetworkLocationsForPowerUsers;
                allowNetworkFolderSelection.hitButton.Click += OnPowerUserAllowedUserListNetworkLocation;
            }

            allowNetworkFolderSelection.SetTitleText(Properties.Resources.AllowNetworkFolderSelectionString + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);
            allowNetworkFolderSelection.SetSwitch(allowValue);

            // The network folder option only applies while folder selection is allowed. For
            // example, if allowFolderSelectionForUsers is false at build time, the switch stays
            // collapsed until the folder switch is clicked on.
            if (!allowFolderEnable)
                allowNetworkFolderSelection.Visibility = Visibility.Collapsed;

            (menu5 as ListMenuView).scrollerPanel.Children.Add(allowNetworkFolderSelection);

            MenuSelectionSwitch allowFileNameChange = new MenuSelectionSwitch();
            allowFileNameChange.SetTitleText(Properties.Resources.AllowChangeFileNameString + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);

            if (userLevelForSettings == UserLevel.User)
            {
                allowValue = pApp.appSettings.allowChangeFileNameForUsers;
                allowFileNameChange.hitButton.Click += OnAllowChangeFileNameUsers;
            }
            else
            {
                allowValue = pApp.appSettings.allowChangeFileNameForPowerUsers;
                allowFileNameChange.hitButton.Click += OnAllowChangeFileNamePowerUsers;
            }

            (menu5 as ListMenuView).scrollerPanel.Children.Add(allowFileNameChange);
            allowFileNameChange.SetSwitch(allowValue);

            MenuSelectionSwitch allowAutoDetectUSBDrive = new MenuSelectionSwitch();
            allowAutoDetectUSBDrive.SetTitleText(Properties.Resources.AutoDetectionUSBDriveString + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);

            if (userLevelForSettings == UserLevel.User)
            {
                allowValue = pApp.appSettings.allowAutoDectectUSBStickForUsers;
                allowAutoDetectUSBDrive.hitButton.Click += OnChangeUSBDStickDetectionForUsers;
            }
            else
            {
                allowValue = pApp.appSettings.allowAutoDectectUSBStickForPowerUsers;
                allowAutoDetectUSBDrive.hitButton.Click += OnChangeUSBDStickDetectionForPowerUsers;
            }

            allowAutoDetectUSBDrive.SetSwitch(allowValue);
            (menu5 as ListMenuView).scrollerPanel.Children.Add(allowAutoDetectUSBDrive);

            MenuSelectionSwitch allowEmailOnOff = new MenuSelectionSwitch();
            allowEmailOnOff.SetTitleText(Properties.Resources.AllowUsingEmailString + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);

            if (userLevelForSettings == UserLevel.User)
            {
                allowValue = pApp.appSettings.allowEmailForUsers;
                allowEmailOnOff.hitButton.Click += OnChangeAllowEmailUsers;
            }
            else
            {
                allowValue = pApp.appSettings.allowEmailForPowerUsers;
                allowEmailOnOff.hitButton.Click += OnChangeAllowEmailPowerUsers;
            }

            allowEmailOnOff.SetSwitch(allowValue);

            (menu5 as ListMenuView).scrollerPanel.Children.Add(allowEmailOnOff);

            // The Dropbox and Box switches are added to the panel first. Their handlers and
            // starting values are attached in the level branch once both exist.
            MenuSelectionSwitch dropBox = new MenuSelectionSwitch();
            dropBox.SetTitleText(Properties.Resources.AllowDropboxCloudAccessString + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);

            (menu5 as ListMenuView).scrollerPanel.Children.Add(dropBox);


            MenuSelectionSwitch box = new MenuSelectionSwitch();
            box.SetTitleText(Properties.Resources.AllowBoxCloudAccessString + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);

            (menu5 as ListMenuView).scrollerPanel.Children.Add(box);

            // With the level limited to User or PowerUser, the outer test sends User to the inner
            // branch and PowerUser to the else branch.
            if (userLevelForSettings != UserLevel.PowerUser)
            {
                if (userLevelForSettings == UserLevel.User)
                {
                    dropBox.hitButton.Click += OnUserDropBoxSwitch;
                    // Here the starting values come straight from the flags rather than through
                    // allowValue.
                    dropBox.SetSwitch(pApp.appSettings.allowDropBoxForUsers);
                    box.hitButton.Click += OnUserBoxSwitch;
                    box.SetSwitch(pApp.appSettings.allowBoxForUsers);
                }
            }
            else
            {
                dropBox.hitButton.Click += OnPowerUserDropBoxSwitch;
                dropBox.SetSwitch(pApp.appSettings.allowDropBoxForPowerUsers);
                box.hitButton.Click += OnPowerUserBoxSwitch;
                box.SetSwitch(pApp.appSettings.allowBoxForPowerUsers);
            }


            MenuSelectionSwitch allowScanToCloudOnOFF = new MenuSelectionSwitch();
            allowScanToCloudOnOFF.SetTitleText(Properties.Resources.AllowScantoCloudString + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);

            // allowValue still holds the email value until a branch below assigns it. For the two
            // possible levels, one branch always does.
            if (userLevelForSettings != UserLevel.PowerUser)
            {
                if (userLevelForSettings == UserLevel.User)
                {
                    allowValue = pApp.appSettings.allowCloudUploadForUsers;
                    allowScanToCloudOnOFF.hitButton.Click += OnChangeAllowCloudForUsers;
                }
            }
            else
            {
                allowValue = pApp.appSettings.allowCloudUploadForPowerUsers;
                allowScanToCloudOnOFF.hitButton.Click += OnChangeAllowCloudForPowerUsers;
            }

            // The switch shows whichever cloud upload flag the level branch read.
            allowScanToCloudOnOFF.SetSwitch(allowValue);

            (menu5 as ListMenuView).scrollerPanel.Children.Add(allowScanToCloudOnOFF);

            MenuSelectionSwitch allowPrintFromCloudOnOFF = new MenuSelectionSwitch();
            allowPrintFromCloudOnOFF.SetTitleText(Properties.Resources.AllowPrintFromCloudString + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);

            if (userLevelForSettings != UserLevel.PowerUser)
            {
                if (userLevelForSettings == UserLevel.User)
                {
                    allowValue = pApp.appSettings.allowCloudDownloadForUsers;
                    allowPrintFromCloudOnOFF.hitButton.Click += OnAllowPrintFromCloudForUsers;
                }
            }
            else
            {
                allowValue = pApp.appSettings.allowCloudDownloadForPowerUsers;
                allowPrintFromCloudOnOFF.hitButton.Click += OnAllowPrintFromCloudForPowerUsers;
            }

            allowPrintFromCloudOnOFF.SetSwitch(allowValue);

            (menu5 as ListMenuView).scrollerPanel.Children.Add(allowPrintFromCloudOnOFF);


            // The five access switches below appear only on the PowerUser menu. Each binds
            // directly to a ForPowerUsers flag that has no User counterpart.
            if (userLevelForSettings == UserLevel.PowerUser)
            {
                MenuSelectionSwitch allowProgramPreferancesOnOff = new MenuSelectionSwitch();
                allowProgramPreferancesOnOff.SetTitleText(Properties.Resources.AllowAcessToProgPreferencesString + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);
                allowProgramPreferancesOnOff.SetSwitch(pApp.appSettings.allowProgramPreferencesForPowerUsers);
                allowProgramPreferancesOnOff.hitButton.Click += OnChangeAllowAccessToProgramPreferences;
                (menu5 as ListMenuView).scrollerPanel.Children.Add(allowProgramPreferancesOnOff);

                MenuSelectionSwitch allowPrinterSettingsOnOff = new MenuSelectionSwitch();
                allowPrinterSettingsOnOff.SetTitleText(Properties.Resources.AllowAcresstoPrinterSettingsString + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);
                allowPrinterSettingsOnOff.SetSwitch(pApp.appSettings.allowPrinterSettingsForPowerUsers);
                allowPrinterSettingsOnOff.hitButton.Click += OnChangeAllowAccesstoPriterSettings;
                (menu5 as ListMenuView).scrollerPanel.Children.Add(allowPrinterSettingsOnOff);

                MenuSelectionSwitch allowScannerSettingsOnOff = new MenuSelectionSwitch();
                allowScannerSettingsOnOff.SetTitleText(Properties.Resources.AllowAccessToScanerSettingsString + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);
                allowScannerSettingsOnOff.SetSwitch(pApp.appSettings.allowScannerSettingsForPowerUsers);
                allowScannerSettingsOnOff.hitButton.Click += OnChangeAllowAccessToScannerSettings;
                (menu5 as ListMenuView).scrollerPanel.Children.Add(allowScannerSettingsOnOff);

                MenuSelectionSwitch allowFileSettingsOnOff = new MenuSelectionSwitch();
                allowFileSettingsOnOff.SetTitleText(Properties.Resources.AllowAccessToFileSettings + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);
                allowFileSettingsOnOff.SetSwitch(pApp.appSettings.allowFileSettingsForPowerUsers);
                allowFileSettingsOnOff.hitButton.Click += OnChangeAccessToFileSettings;
                (menu5 as ListMenuView).scrollerPanel.Children.Add(allowFileSettingsOnOff);

                MenuSelectionSwitch allowPreferencesOnOff = new MenuSelectionSwitch();
                allowPreferencesOnOff.SetTitleText(Properties.Resources.AllowAccesstoPresetSettings + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);
                allowPreferencesOnOff.hitButton.Click += OnChangeAllowAccesToPresetSettings;
                allowPreferencesOnOff.SetSwitch(pApp.appSettings.allowPresetSettingsForPowerUsers);
                (menu5 as ListMenuView).scrollerPanel.Children.Add(allowPreferencesOnOff);
            }
            // The menu is animated into view only after every switch has been added.
            SlideLeft(menu5);
        }

        /// <summary>
        /// Like the other toggle handlers in this file, inverts one appSettings flag per click; for
        /// example, allowDropBoxForPowerUsers true becomes false. Nothing here saves the settings
        /// or updates the switch visual.
        /// </summary>
        private void OnPowerUserDropBoxSwitch(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowDropBoxForPowerUsers = !pApp.appSettings.allowDropBoxForPowerUsers;
        }
        private void OnPowerUserBoxSwitch(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowBoxForPowerUsers = !pApp.appSettings.allowBoxForPowerUsers;
        }

        private void OnUserBoxSwitch(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowBoxForUsers = !pApp.appSettings.allowBoxForUsers;
        }

        private void OnUserDropBoxSwitch(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowDropBoxForUsers = !pApp.appSettings.allowDropBoxForUsers;
        }

        /// <summary>
        /// Backs the print-from-cloud switch on the PowerUser menu by flipping the cloud download
        /// flag that the switch was initialised from.
        /// </summary>
        private void OnAllowPrintFromCloudForPowerUsers(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowCloudDownloadForPowerUsers = !pApp.appSettings.allowCloudDownloadForPowerUsers;
        }

        /// <summary>
        /// User-level counterpart of the handler above, bound only when the menu was built for
        /// User.
        /// </summary>
        private void OnAllowPrintFromCloudForUsers(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowCloudDownloadForUsers = !pApp.appSettings.allowCloudDownloadForUsers;
        }

        /// <summary>
        /// Flips the network location flag. The switch it serves is collapsed whenever power-user
        /// folder selection is off, but the flag keeps its value while hidden.
        /// </summary>
        private void OnPowerUserAllowedUserListNetworkLocation(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowUserFolderListNetworkLocationsForPowerUsers = !pApp.appSettings.allowUserFolderListNetworkLocationsForPowerUsers;
        }
        private void OnUserAllowedUserListNetworkLocation(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowUserFolderListNetworkLocationsForUsers = !pApp.appSettings.allowUserFolderListNetworkLocationsForUsers;
        }

        /// <summary>
        /// The five access handlers from here down are wired only on the PowerUser menu and flip
        /// only ForPowerUsers flags.
        /// </summary>
        private void OnChangeAllowAccesToPresetSettings(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowPresetSettingsForPowerUsers = !pApp.appSettings.allowPresetSettingsForPowerUsers;
        }

        private void OnChangeAccessToFileSettings(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowFileSettingsForPowerUsers = !pApp.appSettings.allowFileSettingsForPowerUsers;
        }

        private void OnChangeAllowAccessToScannerSettings(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowScannerSettingsForPowerUsers = !pApp.appSettings.allowScannerSettingsForPowerUsers;
        }

        private void OnChangeAllowAccesstoPriterSettings(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowPrinterSettingsForPowerUsers = !pApp.appSettings.allowPrinterSettingsForPowerUsers;
        }

        private void OnChangeAllowAccessToProgramPreferences(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowProgramPreferencesForPowerUsers = !pApp.appSettings.allowProgramPreferencesForPowerUsers;
        }

        /// <summary>
        /// Flips the upload flag behind the scan-to-cloud switch. Download permission is handled
        /// separately by the print-from-cloud handlers.
        /// </summary>
        private void OnChangeAllowCloudForPowerUsers(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowCloudUploadForPowerUsers = !pApp.appSettings.allowCloudUploadForPowerUsers;
        }

        private void OnChangeAllowCloudForUsers(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowCloudUploadForUsers = !pApp.appSettings.allowCloudUploadForUsers;
        }

        private void OnChangeAllowEmailPowerUsers(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowEmailForPowerUsers = !pApp.appSettings.allowEmailForPowerUsers;
        }

        private void OnChangeAllowEmailUsers(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowEmailForUsers = !pApp.appSettings.allowEmailForUsers;
        }
        /// <summary>
        /// Backs the USB drive auto-detection switch on the PowerUser menu.
        /// </summary>
        private void OnChangeUSBDStickDetectionForPowerUsers(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowAutoDectectUSBStickForPowerUsers = !pApp.appSettings.allowAutoDectectUSBStickForPowerUsers;
        }

        private void OnChangeUSBDStickDetectionForUsers(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowAutoDectectUSBStickForUsers = !pApp.appSettings.allowAutoDectectUSBStickForUsers;
        }
        private void OnAllowChangeFileNamePowerUsers(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowChangeFileNameForPowerUsers = !pApp.appSettings.allowChangeFileNameForPowerUsers;
        }
        private void OnAllowChangeFileNameUsers(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowChangeFileNameForUsers = !pApp.appSettings.allowChangeFileNameForUsers;
        }
        /// <summary>
        /// Besides flipping the flag, keeps the network folder switch in line with it: collapsed
        /// when folder selection turns off, visible when it turns on. It acts on whatever is stored
        /// in allowNetworkFolderSelection, which is the switch built by the most recent
        /// OnUserSettings call.
        /// </summary>
        private void OnChangeAllowFolderForPowerUsers(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowFolderSelectionForPowerUsers = !pApp.appSettings.allowFolderSelectionForPowerUsers;

            if (!pApp.appSettings.allowFolderSelectionForPowerUsers)
                allowNetworkFolderSelection.Visibility = Visibility.Collapsed;
            else
                allowNetworkFolderSelection.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Same logic as the power-user version, driven by the User flag.
        /// </summary>
        private void OnChangeAllowFolderForUsers(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowFolderSelectionForUsers = !pApp.appSettings.allowFolderSelectionForUsers;

            if (!pApp.appSettings.allowFolderSelectionForUsers)
                allowNetworkFolderSelection.Visibility = Visibility.Collapsed;
            else
                allowNetworkFolderSelection.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Bound only on the User menu, where its switch was initialised from
        /// allowSavePresetsForUsers.
        /// </summary>
        private void OnChangeAllowSavePresetForUsers(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowSavePresetsForUsers = !pApp.appSettings.allowSavePresetsForUsers;
        }

        private void OnChangeAllowSavePresetForPowerUsers(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowSavePresetsForPowerUsers = !pApp.appSettings.allowSavePresetsForPowerUsers;
        }

        /// <summary>
        /// Opens the usage log window through Dispatcher.Invoke at Normal priority, which runs the
        /// delegate synchronously on the view's dispatcher thread. Timers are stopped before Show,
        /// and because Show returns at once, nothing in this method restarts them.
        /// </summary>
        private void OnShowUsageLogs(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
            delegate ()
            {
                LogView log = new LogView();

                pApp.TimersStop();
                log.Show();

            }
            ));
        }


        /// <summary>
        /// Rebuilds menu4 with one entry per deletable user. A user is skipped if named "Default",
        /// if at Administrator level, or if its type does not match the directory mode: local users
        /// appear only while UseActiveDirectory is false, and Active Directory users only while it
        /// is true.
        /// </summary>
        private void OnShowDeleteUserList(object sender, RoutedEventArgs e)
        {
            menu4 = new ListMenuView("");

            (menu4 as ListMenuView).BackButton.Visibility = Visibility.Visible;
            (menu4 as ListMenuView).BackButton.hitButton.Click += OnBackButtonToMenu3;
            (menu4 as ListMenuView).title.Text = Properties.Resources.DeleteUserString;

            for (int i = 0; i < pApp.users.usersList.Count; i++)
            {
                if (pApp.users.usersList[i].name != "Default")
                {
                    if ((pApp.users.usersList[i].userLevel != UserLevel.Administrator) )
                    {
                        // For example, with UseActiveDirectory true, a LocalUserType user at User
                        // level is left out, while an ActiveDirectoryUserType user is listed.
                        if ((pApp.users.usersList[i].userType == UserType.LocalUserType && pApp.appSettings.UseActiveDirectory == false) ||
                       (pApp.users.usersList[i].userType == UserType.ActiveDirectoryUserType && pApp.appSettings.UseActiveDirectory == true))
                        {
                            MenuSelection gps = new MenuSelection();
                            gps.title.Text = pApp.users.usersList[i].name;
                            (menu4 as ListMenuView).scrollerPanel.Children.Add(gps);


                            gps.hitButton.Click += OnUserToDeleteSelected;
                        }
                    }
                }
            }

            // A null sender marks a programmatic rebuild, which places the menu directly with
            // SetRight; a real click slides it in instead.
            if (sender != null)
                SlideLeft(menu4);
            else
                menuSlide.SetRight(menu4);
        }

        /// <summary>
        /// Asks for confirmation in a modal dialog with timers paused, then deletes the user named
        /// by the clicked entry's title. Only a true result proceeds; false or null leave
        /// everything unchanged.
        /// </summary>
        private void OnUserToDeleteSelected(object sender, RoutedEventArgs e)
        {
            AreYouSureDialog dia = new AreYouSureDialog();

            pApp.TimersStop();
            // ShowDialog blocks until the confirmation closes, and TimersStart runs right after,
            // whichever button was pressed.
            bool? result = dia.ShowDialog();
            pApp.TimersStart();

            if (result == true)
            {
                MenuSelection GMS = GetMenuSelectionFromButton(sender);

                // pApp.CanDeleteUser decides whether deletion goes ahead. When it refuses, the
                // entry stays visible and nothing is deleted.
                if (pApp.CanDeleteUser(GMS.title.Text))
                {
                    if (GMS != null)
                        GMS.Visibility = System.Windows.Visibility.Collapsed;

                    // The entry has already been collapsed in place instead of rebuilding the
                    // list. Here the user file is removed first, then LoadUsers reloads pApp.users
                    // so the deleted name is missing from later lists.
                    pApp.DeleteUserFile(GMS.title.Text);
                    pApp.LoadUsers();
                }

            }
        }

        /// <summary>
        /// Rebuilds menu4 with the users open for editing. Unlike the delete list, Administrators
        /// are included whatever their type. Other users appear only when their type matches the
        /// Active Directory setting, and "Default" is always left out.
        /// </summary>
        private void OnShowEditUsersList(object sender, RoutedEventArgs e)
        {
            menu4 = new ListMenuView("");

            (menu4 as ListMenuView).BackButton.Visibility = Visibility.Visible;
            (menu4 as ListMenuView).BackButton.hitButton.Click += OnBackButtonToMenu3;
            (menu4 as ListMenuView).title.Text = Properties.Resources.EditUserString;

            for (int i = 0; i < pApp.users.usersList.Count; i++)
            {
                if (pApp.users.usersList[i].name != "Default")
                {
                    // For example, with UseActiveDirectory false, a LocalUserType User and an
                    // ActiveDirectoryUserType Administrator are both listed, while an
                    // ActiveDirectoryUserType PowerUser is not.
                    if ((pApp.users.usersList[i].userLevel == UserLevel.Administrator || (pApp.users.usersList[i].userType == UserType.LocalUserType && pApp.appSettings.UseActiveDirectory == false ||
                       pApp.users.usersList[i].userType == UserType.ActiveDirectoryUserType && pApp.appSettings.UseActiveDirectory == true)))
                    {

                        MenuSelection gps = new MenuSelection();
                        gps.title.Text = pApp.users.usersList[i].name;
                        (menu4 as ListMenuView).scrollerPanel.Children.Add(gps);

                        // Handlers on one event run in subscription order, so OnStackItemSelected
                        // runs before OnUserToEditSelected opens its dialog.
                        gps.hitButton.Click += OnStackItemSelected;
                        gps.hitButton.Click += OnUserToEditSelected;

                    }

                }
            }

            if (sender != null)
                SlideLeft(menu4);
            else
                menuSlide.SetRight(menu4);
        }

        /// <summary>
        /// Looks up the clicked user's level through pApp.users.GetUserInfo and opens the matching
        /// modal editor with timers paused: NewAdminDia for Administrators, NewUserDialog for
        /// everyone else.
        /// </summary>
        private void OnUserToEditSelected(object sender, RoutedEventArgs e)
        {
            MenuSelection GMS = GetMenuSelectionFromButton(sender as System.Windows.Controls.Button);


            if (pApp.users.GetUserInfo(GMS.title.Text).userLevel == UserLevel.Administrator)
            {
                NewAdminDia newAdminDia = new NewAdminDia(GMS.title.Text, true);

                pApp.TimersStop();
                newAdminDia.ShowDialog();
                pApp.TimersStart();
            }
            else
            {
                // User
                NewUserDialog newUserDialog = new NewUserDialog(GMS.title.Text);

                pApp.TimersStop();
                bool? result = newUserDialog.ShowDialog();
                pApp.TimersStart();

                // After a successful non-admin edit, the list is rebuilt with a null sender, so
                // OnShowEditUsersList swaps it in with SetRight instead of sliding again. The
                // admin branch ignores its dialog result and does not rebuild.
                if (result != null && result == true)
                {
                    OnShowEditUsersList(null, null);
                }
            }
        }


        /// <summary>
        /// Opens NewUserDialog with null where the edit path passes a user name, with timers
        /// paused. The result is ignored and no list is refreshed here.
        /// </summary>
        private void OnAddNewUser(object sender, RoutedEventArgs e)
        {
            NewUserDialog newUserDialog = new NewUserDialog(null);

            pApp.TimersStop();
            newUserDialog.ShowDialog();
            pApp.TimersStart();
        }


        /// <summary>
        /// Turns user accounts on or off. Turning them on requires either a newly created
        /// administrator, when none exists, or a successful logon forced to administrator.
        /// Otherwise the flag and the switch are set back to off.
        /// </summary>
        private void OnUsersAccountsSwitch(object sender, RoutedEventArgs e)
        {
            MenuSelectionSwitch GMS = GetMenuSwitchFromButton(sender);

            // The flag is flipped first, so the branches below see the new value.
            pApp.appSettings.UsersActive = !pApp.appSettings.UsersActive;

            if (pApp.appSettings.UsersActive == true)
            {
                settingsViewData.userAccountsOnVis = Visibility.Visible;

                pApp.LoadUsers();
                pApp.appSettings.UsersActive = true;

                // When no administrator exists yet, the new-admin dialog must return true.
                // Otherwise accounts are turned back off and the switch is reset; for example,
                // cancelling the dialog leaves UsersActive false.
                if (pApp.users.CheckForAdministrator() == false)
                {
                    NewAdminDia newAdminDia = new NewAdminDia(null, true);
                    pApp.TimersStop();
                    bool? result = newAdminDia.ShowDialog();
                    pApp.TimersStart();
                    bool CreatedNewAdmin = false;

                    if (result != null && result == true)
                        CreatedNewAdmin = true;

                    if (CreatedNewAdmin == false)
                    {
                        pApp.appSettings.UsersActive = false;
                        GMS.SetSwitch(false);
                    }
                    else
                    {
                        pApp.appSettings.UsersActive = true;
                    }
                }
                else
                {
                    // An administrator exists, so a logon forced to administrator is required. A
                    // true result with a non-administrator current user switches to the forced
                    // home view; false turns accounts back off; a null result leaves them on.
                    bool? result = pApp.ShowLogOn(forceAdmin: true);

                    if (result != null)
                    {
                        if (result == true)
                        {
                            if (pApp.currentUser.userLevel != UserLevel.Administrator)
                                Switcher.Switch(MyViews.VIEW_HOME_FORCED);
                        }
                        else
                        {
                            pApp.appSettings.UsersActive = false;
                            GMS.SetSwitch(false);
                        }
                    }
                }

                // Reloads users after any dialog in the on branch, since one of them may have
                // created an administrator.
                pApp.LoadUsers();

            }
            else
            {
                // Turning accounts off hides both the user-accounts part and the local-logon part
                // of the settings view data.
                settingsViewData.userAccountsOnVis = Visibility.Collapsed;
                settingsViewData.userAccountsLocalLogonVis = Visibility.Collapsed;
                pApp.LoadUsers();
            }

            // Visibility is set from the final flag because the on branch may have reverted
            // UsersActive after first marking the view data visible.
            if (pApp.appSettings.UsersActive == true)
                settingsViewData.userAccountsOnVis = Visibility.Visible;
            else
                settingsViewData.userAccountsOnVis = Visibility.Collapsed;
        }


        /// <summary>
        /// Reapplies localized titles after a language change. menu1 and menu3 may not exist yet,
        /// hence the null checks, and the remaining view data is reinitialised through
        /// settingsViewData.Init(false).
        /// </summary>
        private void OnChangeLanguage()
        {
            title.Text = SmartWorks_MFP6.Properties.Resources.SettingsString;

            if (menu1 != null)
                (menu1).title.Text = SmartWorks_MFP6.Properties.Resources.SettingsString;

            if (menu3 != null)
                (menu3 as ListMenuView).title.Text = SmartWorks_MFP6.Properties.Resources.LanguageString;

            settingsViewData.Init(false);
        }
    }
}

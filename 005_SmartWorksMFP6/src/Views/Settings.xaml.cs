/*
 * Handlers for the settings view that build the nested menu pages for editing presets and managing
 * user accounts. One group covers a preset's print purpose, copies, global or user level,
 * duplication, visibility and favourite state. The other covers the user-accounts switch, logon
 * type, privileges and user import and export. A page handler creates a ListMenuView or
 * Calculator, stores it in the numbered menu field for its depth, and fills its scrollerPanel with
 * rows. It wires the Back button to the handler for the level above and slides the page in with
 * SlideLeft. Row handlers write straight into settingsViewData.currentEditPreset or the settings
 * data, so a preset must be chosen before the preset pages are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;

using System.Net.NetworkInformation;
using System.Windows.Markup;

using System.Windows.Media.Animation;

namespace SmartWorks_MFP6.Views
{
    public partial class SettingsView : UserControl,IComponentConnector
    {   
        /// <summary>
        /// Builds the print-purpose page at depth seven. Photo is always listed, while CAD and
        /// Fluorescence appear only when the current printer reports support for them. The row that
        /// starts selected comes from the purpose returned by CheckPrinterSupportForPrintPurpose,
        /// not from the preset's stored value directly. If that returned purpose names a row that
        /// was never added, no row is selected.
        /// </summary>
        void OnPrintPurpose(object sender, RoutedEventArgs e)
        {
            // menu7 is replaced on every visit, so each visit builds a fresh page.
            menu7 = new ListMenuView("PRESETS");   
            // The preset's stored purpose is passed through the printer check, and only the
            // returned value is compared below.
            IVEC_PRINT_PURPOSE ivecPrintPurpose = pApp.CheckPrinterSupportForPrintPurpose(settingsViewData.currentEditPreset.ivecPrintPurpose);
            ListMenuView listMenuView = menu7 as ListMenuView; 
            listMenuView.BackButton.hitButton.Click += OnBackButtonToMenu6;
            listMenuView.BackButton.Visibility = Visibility.Visible;
            listMenuView.title.Text = Properties.Resources.PrintPurposeString;
            MenuSelection printPurposeSelectionPhoto = new MenuSelection();
            printPurposeSelectionPhoto.title.Text = Properties.Resources.PhotoString;    
            // Each row gets two Click handlers, and they run in the order added:
            // OnStackItemSelected first, then the handler that writes the purpose into the preset.
            printPurposeSelectionPhoto.hitButton.Click += OnStackItemSelected;
            printPurposeSelectionPhoto.hitButton.Click += OnPhotoPrintPurpose;
            if (ivecPrintPurpose == IVEC_PRINT_PURPOSE.IVEC_PP_PHOTO)
            {
                printPurposeSelectionPhoto.selected = true;
            }          
            listMenuView.scrollerPanel.Children.Add(printPurposeSelectionPhoto);
            // The CAD row is created and added only inside this check, so printers without CAD
            // support show no CAD row.
            if(pApp.currentPrinterInfo.supportsCad)
            {
                MenuSelection printPurposeSelectionCAD = new MenuSelection();             
                printPurposeSelectionCAD.title.Text = Properties.Resources.CADString;   
                printPurposeSelectionCAD.hitButton.Click += OnStackItemSelected;
                printPurposeSelectionCAD.hitButton.Click += OncadPrintPurpose;
                listMenuView.scrollerPanel.Children.Add(printPurposeSelectionCAD);
                if (ivecPrintPurpose == IVEC_PRINT_PURPOSE.IVEC_PP_CAD)
                {
                    printPurposeSelectionCAD.selected = true; 
                }
            }         
            if (pApp.currentPrinterInfo.supportsFluorescence)
            {
                MenuSelection printPurposeSelectionFluorescence = new MenuSelection();        
                printPurposeSelectionFluorescence.title.Text = Properties.Resources.FluorescenceString;
                printPurposeSelectionFluorescence.hitButton.Click += OnStackItemSelected;
                printPurposeSelectionFluorescence.hitButton.Click += OnfluorescencePrintPurpose;
                listMenuView.scrollerPanel.Children.Add(printPurposeSelectionFluorescence);
                if (ivecPrintPurpose == IVEC_PRINT_PURPOSE.IVEC_PP_FLUORESCENCE)
                {
                    printPurposeSelectionFluorescence.selected = true;
                }
            }
            // SlideLeft runs only after all rows are added, so the page is complete before it
            // comes into view.
            SlideLeft(menu7); 
        }
        /// <summary>
        /// The three purpose handlers each set the enum on the edited preset and the matching
        /// localized display string together, which keeps the value and its label in step.
        /// </summary>
        void OnfluorescencePrintPurpose(object sender, RoutedEventArgs e)
        {
            settingsViewData.currentEditPreset.ivecPrintPurpose = IVEC_PRINT_PURPOSE.IVEC_PP_FLUORESCENCE;    
            settingsViewData.printPurposeString = Properties.Resources.FluorescenceString;
        }
        void OncadPrintPurpose(object sender, RoutedEventArgs e)
        {
            settingsViewData.currentEditPreset.ivecPrintPurpose = IVEC_PRINT_PURPOSE.IVEC_PP_CAD;
            settingsViewData.printPurposeString = Properties.Resources.CADString;
        }
        void OnPhotoPrintPurpose(object sender, RoutedEventArgs e)
        {
            settingsViewData.currentEditPreset.ivecPrintPurpose = IVEC_PRINT_PURPOSE.IVEC_PP_PHOTO;
            settingsViewData.printPurposeString = Properties.Resources.PhotoString;
        }
        /// <summary>
        /// This is a plain toggle, so each click flips the flag. Two clicks in a row restore the
        /// original value.
        /// </summary>
        void OnPresetAutoRotate(object sender, RoutedEventArgs e)
        {          
            settingsViewData.currentEditPreset.printAutoRotate = !settingsViewData.currentEditPreset.printAutoRotate;  
        }
        /// <summary>
        /// This toggles autoCrop on the edited preset in the same way as auto rotate.
        /// </summary>
        void OnAutoCrop(object sender, RoutedEventArgs e)
        {
            settingsViewData.currentEditPreset.autoCrop = !settingsViewData.currentEditPreset.autoCrop; 
        }
        /// <summary>
        /// Opens a numeric keypad for the copy count. The calculator holds at most two characters
        /// and has no decimal point, so whole numbers from 0 to 99 can be entered. The current
        /// count is formatted with "0", so 3 shows as "3". Changes are not read on close but
        /// through a value-changed hook on the display label.
        /// </summary>
        void OnChangePresetCopies(object sender, RoutedEventArgs e)
        {

            menu7 = new Calculator("COPIES");
            Calculator calc = menu7 as Calculator;
            calc.BackButton.Visibility = Visibility.Visible;
            calc.BackButton.hitButton.Click += OnBackButtonToMenu6;
            calc.title.Text = Properties.Resources.CopiesString;
            calc.SetMaxCharacters(2);
            calc.HideDecimalPoint();
            calc.SetInitDisplay(settingsViewData.currentEditPreset.noOfCopies.ToString("0"));
            // The descriptor watches TextBlock.Text on calc.valLabel, and
            // OnCalculatorCopiesChanged then runs each time the display text changes, keystroke by
            // keystroke.
            DependencyPropertyDescriptor textSizePropertyDescriptor = DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));
            textSizePropertyDescriptor.AddValueChanged(calc.valLabel, OnCalculatorCopiesChanged);
            SlideLeft(menu7); 
        }
        /// <summary>
        /// Runs on every change to the calculator display and reads it back through menu7. This
        /// relies on menu7 still being the Calculator created in OnChangePresetCopies.
        /// </summary>
        void OnCalculatorCopiesChanged(object sender, EventArgs e)
        {
            Calculator calc = menu7 as Calculator;
            int copies;
            // Empty or non-numeric text leaves the preset unchanged. For example, a display
            // cleared to "" is ignored, and "12" parses to 12.
            if (calc.valLabel.Text != null && calc.valLabel.Text != "" && int.TryParse(calc.valLabel.Text, out copies))
            {
                // Writing only when the value differs avoids redundant updates. The display string
                // and the numeric count are stored together.
                if (copies != settingsViewData.currentEditPreset.noOfCopies)
                {
                    settingsViewData.presetCopiesStr = calc.valLabel.Text;
                    settingsViewData.currentEditPreset.noOfCopies = copies;
                }
            }
        }

        /// <summary>
        /// Builds the page at depth six that chooses between Global and User level for the edited
        /// preset. Each row first changes the level through settingsViewData and then runs
        /// OnStackItemSelected.
        /// </summary>
        void OnGlobalUser(object sender, RoutedEventArgs e)
        {  
            menu6 = new ListMenuView("PRESETS");
            ListMenuView listMenuView = menu6 as ListMenuView;
            listMenuView.BackButton.Visibility = Visibility.Visible;
            listMenuView.BackButton.hitButton.Click += OnBackButtonToMenu5;
            listMenuView.title.Text = Properties.Resources.UserGlobalString;
            MenuSelection globalSelected = new MenuSelection();
            globalSelected.title.Text = Properties.Resources.GlobalString;
            globalSelected.hitButton.Click += OnGlobalUserLevel;
            globalSelected.hitButton.Click += OnStackItemSelected;
            listMenuView.scrollerPanel.Children.Add(globalSelected);
            MenuSelection Usersleveled = new MenuSelection();
            Usersleveled.title.Text = Properties.Resources.UserString;
            Usersleveled.hitButton.Click += OnUserPresetLevel;
            Usersleveled.hitButton.Click += OnStackItemSelected;
            listMenuView.scrollerPanel.Children.Add(Usersleveled);
            // With no preset being edited, neither row is marked. Otherwise User is marked for
            // USER_PRESET and Global for any other level.
            if (settingsViewData.currentEditPreset != null)
            {
                if (settingsViewData.currentEditPreset.level == PresetLevel.USER_PRESET)
                {
                    Usersleveled.selected = true;
                    globalSelected.selected = false;
                }
                else
                {
                    Usersleveled.selected = false;
                    globalSelected.selected = true;
                }
            }
            SlideLeft(menu6);
        }

        /// <summary>
        /// Both level handlers hand the change to settingsViewData.ChangePresetLevel instead of
        /// setting the field directly.
        /// </summary>
        void OnUserPresetLevel(object sender, RoutedEventArgs e)
        {
            settingsViewData.ChangePresetLevel(PresetLevel.USER_PRESET);
        }

        void OnGlobalUserLevel(object sender, RoutedEventArgs e)
        {
            settingsViewData.ChangePresetLevel(PresetLevel.GLOBAL_PRESET);
        }

        /// <summary>
        /// Copies the edited preset under a new name that no other preset of the same type uses. It
        /// returns true only when the user confirms the name dialog. The copy is always stored at
        /// user level and then becomes the preset being edited.
        /// </summary>
        bool  OnDuplicatePreset(object sender)
        {
            bool retVal = false;
            List<Preset>presetsToCheck = new List<Preset>();
            // Power users are checked only against the presets returned for their own account.
            // Other levels are checked against the full admin list for the type.
            if (pApp.currentUser.userLevel == UserLevel.PowerUser)
            {
                pApp.presets.GetPresets(presetsToCheck, pApp.currentUser, settingsViewData.currentEditPreset.type);
            }
            else
            {
                pApp.presets.GetPresetsAdmin(presetsToCheck, settingsViewData.currentEditPreset.type);
            }

            int suffix = 0;
            string newName;
            bool unique = false;
            if (settingsViewData.currentEditPreset != null)
            {
                // This tries suffixes 1, 2, 3 and so on until a name matches no preset. For
                // example, "Poster" with "Poster (1)" already taken yields "Poster (2)".
                do
                {
                    suffix++;
                    newName = NextName(settingsViewData.currentEditPreset.PresetName, suffix);
                    
                    unique = true;
                    for (int i = 0; i < presetsToCheck.Count; i++)
                    {
                        if(newName == presetsToCheck[i].PresetName)
                        {
                            unique = false;
                        }

                    }
                }
                while (unique == false);
                    
                 // Timers are stopped while the modal dialog is open and restarted after it
                 // closes, whether the user confirms or cancels.
                 NewPresetNameDialog dlg = new NewPresetNameDialog(newName);
                 pApp.TimersStop();
                 bool? result = dlg.ShowDialog();
                 pApp.TimersStart();

                if (result == true)
                {
                    retVal = true;
                    newName = dlg.GetPresetName();                 
                    // If the typed name already exists in the admin list, it gets the same suffix
                    // search as above. A name with an existing " (n)" has that part replaced, so
                    // "Poster (1)" can become "Poster (2)".
                    if (pApp.GetPresetAdmin(newName,settingsViewData.currentEditPreset.type) != null)
                    {
                        suffix = 0;
                        unique = false;
                        do
                        {
                            suffix++;
                            newName = NextName(newName, suffix);
                            
                            unique = true;
                            for (int i = 0; i < presetsToCheck.Count; i++)
                            {
                                if (newName == presetsToCheck[i].PresetName)
                                {
                                    unique = false;
                                }
                            }
                        }
                        while (unique == false);
                    }
                    // The new preset is built from the one being edited, then renamed and set to
                    // user level before it is added and made current.
                    Preset pPreset = new Preset(settingsViewData.currentEditPreset);
                    pPreset.PresetName = newName;
                    pPreset.level = PresetLevel.USER_PRESET;
                    pApp.AddNewPreset(pPreset);
                    settingsViewData.OnChangePreset(pPreset);   
                }               
            }
            return retVal;
        }

        /// <summary>
        /// Builds a numbered variant of a name. If the name contains both " (" and ")", everything
        /// from the first " (" onwards is replaced. For example, "Poster (1)" with num 2 gives
        /// "Poster (2)" and "A (b) c" with num 1 gives "A (1)". Otherwise " (num)" is appended, so
        /// "Poster" with num 1 gives "Poster (1)".
        /// </summary>
        string NextName(string presetName, int num)
        {
            string append = " (" + num.ToString() + ")";
            string retVal = presetName;
            bool sufficsFound = false;
            if((presetName.Contains(" ("))&&(presetName.Contains(")")))
            {
                int suffixPos = presetName.IndexOf(" (");
                retVal =  presetName.Substring(0,suffixPos);
                retVal += append;
                sufficsFound = true;
               
            }

            if(!sufficsFound)
            {
                retVal = presetName + " (" + num.ToString() + ")";
            }
            return retVal;
        }
        /// <summary>
        /// Administrators toggle the shared (general) presetDisplayed flag. Every other level keeps
        /// visibility per user instead, by adding or removing their name in the preset's
        /// display-off list.
        /// </summary>
        void OnSetPresetDisplayed(object sender, RoutedEventArgs e)
        {
            if (pApp.GetCurrentUserLevel(inSetupMode) == UserLevel.Administrator)
            {
                settingsViewData.currentEditPreset.presetDisplayed = !settingsViewData.currentEditPreset.presetDisplayed;
            }
            else
            {
                // This walks up the logical tree from the clicked button until it reaches the
                // enclosing MenuSelectionSwitch, whose switch state decides the change below.
                DependencyObject parent = (sender as Button).Parent;      
                while (!(parent is MenuSelectionSwitch))
                {
                    parent = LogicalTreeHelper.GetParent(parent);
                }
                MenuSelectionSwitch parentAsSwitch = parent as MenuSelectionSwitch;
                if (parentAsSwitch != null)
                {
                    // A switch that is on removes the current user from the preset's off list. A
                    // switch that is off adds them to it.
                    if (parentAsSwitch.onSwitch.on)
                    {
                        settingsViewData.currentEditPreset.RemoveFromOFFList(pApp.currentUser.name);
                    }
                    else
                    {
                        settingsViewData.currentEditPreset.AddToDisplayOFFList(pApp.currentUser.name);
                    }
                }
            }
        }
        /// <summary>
        /// Power users have their own favourite flag. Toggling it also removes their name from
        /// favouriteList if it is there. Every other level toggles the shared isFavorite flag.
        /// </summary>
        void OnIsFavourite(object sender, RoutedEventArgs e)
        {
            if (pApp.GetCurrentUserLevel(inSetupMode) == UserLevel.PowerUser)
            {
                settingsViewData.currentEditPreset.isFavoritePowerUser = !settingsViewData.currentEditPreset.isFavoritePowerUser;
                if(settingsViewData.currentEditPreset.favouriteList.Contains(pApp.currentUser.name))
                {
                    settingsViewData.currentEditPreset.favouriteList.Remove(pApp.currentUser.name);
                }
            }
            else
            {
                settingsViewData.currentEditPreset.isFavorite = !settingsViewData.currentEditPreset.isFavorite;
            }
        }

        /// <summary>
        /// Builds the user-accounts page at depth three. Most rows bind their visibility to
        /// properties on the settings data by name, so they show or hide without the page being
        /// rebuilt. userAccountsOnVis is set from UsersActive only after all rows are bound.
        /// </summary>
        void OnUsersButton(object sender, RoutedEventArgs e)
        {
            menu3 = new ListMenuView("USERS");
   
            ListMenuView listMenuView = menu3 as ListMenuView;
            listMenuView.title.Text = Properties.Resources.UserAccountsSrting;
            bool usersAccounts = pApp.appSettings.UsersActive;
            listMenuView.BackButton.Visibility = Visibility.Visible;
            listMenuView.BackButton.hitButton.Click += OnBackButtonToMenu2; 
          
            MenuSelectionSwitch userAccountsSwitch = new MenuSelectionSwitch();
            // The switch starts in the stored UsersActive state. The rows below follow it through
            // the bound visibility properties.
            userAccountsSwitch.SetTitleText((string)Properties.Resources.UserAccountsSrting + ": ", MaxSwitchTextSize, true, true);
            userAccountsSwitch.SetSwitch(usersAccounts);
            userAccountsSwitch.hitButton.Click += OnUsersAccountsSwitch;
            listMenuView.scrollerPanel.Children.Add(userAccountsSwitch);
            MenuSelection logonType = new MenuSelection();
            // The logon-type title is bound to usersAccountsType, so it shows the current type and
            // updates when SetUserAccountsType changes it.
            BindTextBlock(logonType.title, "usersAccountsType");
            BindUserControlVisability(logonType, "userAccountsOnVis");    
          
            logonType.OnwardArrow.Visibility = Visibility.Visible;
            logonType.hitButton.Click += OnStackItemSelected;
            logonType.hitButton.Click += OnUsersLogonTypeSelected;
            listMenuView.scrollerPanel.Children.Add(logonType);

            // LDAP settings visibility follows LDAPVis rather than the general accounts switch.
            MenuSelection ldapSettings = new MenuSelection();
            BindUserControlVisability(ldapSettings, "LDAPVis");
            ldapSettings.title.Text = Properties.Resources.LDAPSettingsString;
            ldapSettings.OnwardArrow.Visibility = Visibility.Visible;
            ldapSettings.hitButton.Click += OnStackItemSelected;
            ldapSettings.hitButton.Click += OnLDAPSettings;
            listMenuView.scrollerPanel.Children.Add(ldapSettings);


            MenuSelection editUsers = new MenuSelection();
            editUsers.title.Text = Properties.Resources.EditUserString;
            editUsers.hitButton.Click += OnShowEditUsersList;
            editUsers.hitButton.Click += OnStackItemSelected;
            editUsers.OnwardArrow.Visibility = Visibility.Visible;
            BindUserControlVisability(editUsers, "userAccountsOnVis");
            listMenuView.scrollerPanel.Children.Add(editUsers);

            MenuSelection addUsers = new MenuSelection();
            addUsers.title.Text = Properties.Resources.AddUserString;
            addUsers.hitButton.Click += OnAddNewUser;
            addUsers.hitButton.Click += OnStackItemSelected;
            addUsers.OnwardArrow.Visibility = Visibility.Visible;
            BindUserControlVisability(addUsers, "userAccountsLocalLogonVis");
            listMenuView.scrollerPanel.Children.Add(addUsers);

            MenuSelection delUsers = new MenuSelection();
            delUsers.title.Text = Properties.Resources.DeleteUserString;
            delUsers.hitButton.Click += OnShowDeleteUserList;
            delUsers.hitButton.Click += OnStackItemSelected;
            delUsers.OnwardArrow.Visibility = Visibility.Visible;
            BindUserControlVisability(delUsers, "userAccountsOnVis");
            listMenuView.scrollerPanel.Children.Add(delUsers);

            MenuSelection userPrivileges = new MenuSelection();
            userPrivileges.title.Text = Properties.Resources.PrivilegesSting;
            userPrivileges.hitButton.Click += OnStackItemSelected;
            userPrivileges.hitButton.Click += OnPrivileges;
            userPrivileges.OnwardArrow.Visibility = Visibility.Visible;
            BindUserControlVisability(userPrivileges, "userAccountsOnVis");
            listMenuView.scrollerPanel.Children.Add(userPrivileges);


            MenuSelection exportUsers = new MenuSelection();
            exportUsers.title.Text = Properties.Resources.ExportUsersString;
            exportUsers.hitButton.Click += OnStackItemSelected;
            exportUsers.hitButton.Click += OnExportUsers;
            BindUserControlVisability(exportUsers, "userAccountsLocalLogonVis");
            listMenuView.scrollerPanel.Children.Add(exportUsers);

            MenuSelection importUsers = new MenuSelection();
            importUsers.title.Text = Properties.Resources.ImportUsersString;
            importUsers.hitButton.Click += OnStackItemSelected;
            importUsers.hitButton.Click += OnImportUsers;
             BindUserControlVisability(importUsers, "userAccountsLocalLogonVis");
            listMenuView.scrollerPanel.Children.Add(importUsers);

            // The usage log row has no visibility binding, so it stays shown whether accounts are
            // on or off.
            MenuSelection usageLogView = new MenuSelection();
            usageLogView.title.Text = Properties.Resources.UsageLogString;
            usageLogView.hitButton.Click += OnStackItemSelected;
            usageLogView.hitButton.Click += OnShowUsageLogs;    
            usageLogView.OnwardArrow.Visibility = Visibility.Visible;
            listMenuView.scrollerPanel.Children.Add(usageLogView);
            
            // This sets userAccountsOnVis, which the bound rows follow. Rows bound to LDAPVis or
            // userAccountsLocalLogonVis are not set here.
            if (usersAccounts)
            {
                settingsViewData.userAccountsOnVis = Visibility.Visible;
            }
            else
            {
                settingsViewData.userAccountsOnVis = Visibility.Collapsed;
            }
            SlideLeft(menu3);
        }

        /// <summary>
        /// The view is disabled and the LDAP dialog is then shown modelessly. Show does not block,
        /// and the dialog is given a reference to this view.
        /// </summary>
        void OnLDAPSettings(object sender, RoutedEventArgs e)
        {
            this.IsEnabled = false;
            LDAPSettingsDialog settingsDlg = new LDAPSettingsDialog(this);
            settingsDlg.Show();
        }

        /// <summary>
        /// Builds the privileges page at depth four. Both rows route to the same OnUserSettings
        /// handler after OnStackItemSelected.
        /// </summary>
        void OnPrivileges(object sender, RoutedEventArgs e)
        {
            menu4 = new ListMenuView("USERS"); 
            ListMenuView listMenuView = menu4 as ListMenuView;
            listMenuView.BackButton.Visibility = Visibility.Visible;
            listMenuView.BackButton.hitButton.Click += OnBackButtonToMenu3;

            MenuSelection usersPrivilages = new MenuSelection();
            usersPrivilages.title.Text = Properties.Resources.UserPrivilegesString1;
            usersPrivilages.hitButton.Click += OnStackItemSelected;
            usersPrivilages.hitButton.Click += OnUserSettings;
            usersPrivilages.OnwardArrow.Visibility = Visibility.Visible;
            BindUserControlVisability(usersPrivilages, "userAccountsOnVis");
            listMenuView.scrollerPanel.Children.Add(usersPrivilages);

            MenuSelection powerUserPrivilages = new MenuSelection();
            powerUserPrivilages.title.Text = Properties.Resources.PowerUserPrivilegesString;
            powerUserPrivilages.hitButton.Click += OnStackItemSelected;
            powerUserPrivilages.hitButton.Click += OnUserSettings;
            powerUserPrivilages.OnwardArrow.Visibility = Visibility.Visible;
            BindUserControlVisability(powerUserPrivilages, "userAccountsOnVis");
            listMenuView.scrollerPanel.Children.Add(powerUserPrivilages);
            SlideLeft(menu4);
        }
        /// <summary>
        /// Builds the logon-type page at depth four with Local, Active Directory and LDAP options.
        /// </summary>
        void OnUsersLogonTypeSelected(object sender, RoutedEventArgs e)
        {
            menu4 = new ListMenuView("USERS"); 
            ListMenuView listMenuView = menu4 as ListMenuView;
            listMenuView.title.Text = Properties.Resources.UserAccountsSrting;
            listMenuView.BackButton.Visibility = Visibility.Visible;
            listMenuView.BackButton.hitButton.Click += OnBackButtonToMenu3;

            MenuSelection localUsers = new MenuSelection();
            localUsers.title.Text = Properties.Resources.LocalUsersString;     
            localUsers.hitButton.Click += OnStackItemSelected;
            localUsers.hitButton.Click += OnLocalUsersLogonSelected;
            listMenuView.scrollerPanel.Children.Add(localUsers);      
            MenuSelection adLogon = new MenuSelection();
            adLogon.title.Text = Properties.Resources.ActiveDirectoryString;
            adLogon.hitButton.Click += OnActiveDirectoryLogonSelected;
            adLogon.hitButton.Click += OnStackItemSelected;
            listMenuView.scrollerPanel.Children.Add(adLogon);

            MenuSelection ldapLogon = new MenuSelection();
            ldapLogon.title.Text = ldapLogon.title.Text = Properties.Resources.LDAPString;
            ldapLogon.hitButton.Click += OnLDAPLogonSelected;
            ldapLogon.hitButton.Click += OnStackItemSelected;
            listMenuView.scrollerPanel.Children.Add(ldapLogon);

            // When directory services are off, Local is marked. When they are on, AD is marked for
            // the AD type and LDAP is marked for any other type.
            if (pApp.appSettings.UseActiveDirectory)
            {
                if (pApp.appSettings.directoryServicesType == DirecoryServicesType.AD)
                {
                    adLogon.selected = true;
                }
                else
                {
                    ldapLogon.selected = true;
                }
            }
            else
            {
                localUsers.selected = true;
            }
            SlideLeft(menu4);
        }
        void OnLDAPLogonSelected(object sender, RoutedEventArgs e)
        {  
            settingsViewData.SetUserAccountsType(true,DirecoryServicesType.LDAP);
        }
        void OnActiveDirectoryLogonSelected(object sender, RoutedEventArgs e)
        {  
            settingsViewData.SetUserAccountsType(true,DirecoryServicesType.AD);
        }
         /// <summary>
         /// Local logon turns directory services off. The AD type passed alongside is only the type
         /// value stored with it.
         /// </summary>
         void  OnLocalUsersLogonSelected(object sender, RoutedEventArgs e)
        {
            settingsViewData.SetUserAccountsType(false, DirecoryServicesType.AD);
        }
        /// <summary>
        /// Chooses a .users file and imports it. A normal file dialog is used when local folder
        /// browsing is allowed. Otherwise a USB drive must be present and the USB picker is used.
        /// </summary>
        void OnImportUsers(object sender, RoutedEventArgs e)
         {
            string filePath = "";
            // filePath stays "" when the user cancels either dialog, and the check at the end then
            // skips the import.
            if (pApp.appSettings.allowLocalFolderBrowsing)
            {
                System.Windows.Forms.OpenFileDialog openFileDlg = new System.Windows.Forms.OpenFileDialog();
                openFileDlg.Filter = Properties.Resources.UserString + "(*.users)|";
                openFileDlg.FilterIndex = 0;
                openFileDlg.DefaultExt = "users";
                openFileDlg.FileName = "*.users";

                if (openFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    filePath = openFileDlg.FileName;
                }
            }
            else
            {
                string driveLabel;
                // Without a USB drive, a message is shown and the handler returns before any
                // dialog opens.
                if (pApp.CheckForUSBDriveForExportOfData(out driveLabel) == false)
                {
                    BaseMessageDialog.ShowDialog(Properties.Resources.PleaseInsertUSBMemoryStickString, false, true);
                    return;
                }
                USBFileOpen  openFileDlg = new USBFileOpen (driveLabel,".users");
                bool? result = openFileDlg.ShowDialog();

                if (result == true)
                { 
                    filePath = openFileDlg.GetSelectedFilePath();
                }
            }

            // The import runs only when a path was actually chosen.
            if (filePath != "")
            {
                pApp.ImportUsers(filePath);
            }
           
         }
         /// <summary>
         /// Mirrors the import handler. It picks a save path through the file dialog or the USB
         /// save dialog, then exports users to it.
         /// </summary>
         void OnExportUsers(object sender, RoutedEventArgs e)
         {
            string filePath = "";
            if (pApp.appSettings.allowLocalFolderBrowsing)
            {
                System.Windows.Forms.SaveFileDialog saveFileDlg = new System.Windows.Forms.SaveFileDialog();
                saveFileDlg.Filter = Properties.Resources.PresetsString + "(*.users)|";
                saveFileDlg.FilterIndex = 0;
                saveFileDlg.DefaultExt = "users";
                saveFileDlg.FileName = "*.users";

                if (saveFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    filePath = saveFileDlg.FileName;
                }
            }
            else
            {
                string driveLabel;
               
                // Without a USB drive, a message dialog is shown and the handler returns without
                // exporting.
                if (pApp.CheckForUSBDriveForExportOfData(out driveLabel) == false)
                {
                    MessageDialog massageBox = new MessageDialog( Properties.Resources.PleaseInsertUSBMemoryStickString, false, true);
                    massageBox.ShowDialog();
                    return;
                }
                // The USB save dialog is limited to the .users extension and gets null for its
                // third argument.
                UsbFileSave saveFileDlg = new UsbFileSave(driveLabel, ".users", null); 
                bool? result = saveFileDlg.ShowDialog();

                if (result == true)
                {
                    filePath = saveFileDlg.GetSelectedFilePath();
                }
            }

            // An empty path means the user cancelled, so no export is written.
            if (filePath != "")
            {
                pApp.ExportUsers(filePath);
            }

        }

    }
}

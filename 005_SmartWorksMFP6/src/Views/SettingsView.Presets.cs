/*
 * Builds the preset part of the settings screen and exports user presets to an XML file. The menus
 * form a chain of slide-in levels: an action (new, edit, delete, set default), then a preset
 * group, then a preset, then the editing pages. Each level is kept in menu3 to menu6 and shown
 * with SlideLeft, and its back button returns to the level before. The action and group codes
 * travel as the dataTextStr2 and dataTextStr strings of each MenuSelection row, copied from one
 * level to the next, and a preset's name is its row title, used later to look the preset up. The
 * editing pages read settingsViewData.currentEditPreset, so OnChangePreset must run before
 * OnPresetToEditSelected builds them.
 */
using TELSALIA.Logic.TaskWrapper;
using Microsoft.Win32;
using SmartWorks_MFP6.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// Exports every non-admin preset from all four groups into one XML list. Timers are
        /// stopped for the export and restarted before the method returns.
        /// </summary>
        private void OnExportPresetsSelected(object sender, RoutedEventArgs e)
        {
            // Five lists are filled and merged in a fixed order: copy, copy-and-archive, scan,
            // long scan. The fetch below uses a different order, but only the merge order decides
            // the order in the exported file.
            List<Preset> allUsersPresetsList = new List<Preset>();
            List<Preset> copyPresetsList = new List<Preset>();
            List<Preset> scanPresetsList = new List<Preset>();
            List<Preset> longScanPresetsList = new List<Preset>();
            List<Preset> archivePresetsList = new List<Preset>();
        

            // Each group is fetched through the admin call, whatever the current user's level, so
            // the export sees the same presets an administrator would.
            pApp.presets.GetPresetsAdmin(copyPresetsList, PresetType.COPY_PRESET);
            pApp.presets.GetPresetsAdmin(scanPresetsList, PresetType.SCAN_PRESET);
            pApp.presets.GetPresetsAdmin(archivePresetsList, PresetType.COPY_AND_ARCHIVE_PRESET);
            pApp.presets.GetPresetsAdmin(longScanPresetsList, PresetType.LONG_SCAN_PRESET);

            // Serializes the merged List<Preset> as one XML document, so an import must read the
            // same list type.
            XmlSerializer objSerializer = new XmlSerializer(typeof(List<Preset>));


            // Factory presets are dropped here, so the file holds only presets created on the
            // device.
            AddToUsersPresetsToAllList(allUsersPresetsList, copyPresetsList);
            AddToUsersPresetsToAllList(allUsersPresetsList, archivePresetsList);
            AddToUsersPresetsToAllList(allUsersPresetsList, scanPresetsList);
            AddToUsersPresetsToAllList(allUsersPresetsList, longScanPresetsList);

            // The dialog is created on every call but shown only when there is nothing to export.
            MessageDialog MsgDialog = new MessageDialog(SmartWorks_MFP6.Properties.Resources.ErrorNoPresetToExport,false,true);
            MsgDialog.okButton.title.Text = SmartWorks_MFP6.Properties.Resources.OkString;

            // An empty list returns before the timers are stopped, so nothing needs to be
            // restarted on this path.
            if (allUsersPresetsList.Count == 0)
            {
                MsgDialog.ShowDialog();
                return;

            }

            // Timers stop here. Every path below restarts them before returning.
            pApp.TimersStop();
            new WaitWindow();

            string fName = "";
            // With local browsing allowed, a standard save dialog picks any path. Otherwise the
            // file can only go to a USB memory drive that the app finds.
            if (pApp.appSettings.allowLocalFolderBrowsing == true)
            {
                System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
                dlg.Filter = SmartWorks_MFP6.Properties.Resources.PresetsString + "(*.presets)|";
                dlg.FilterIndex = 0;
                dlg.DefaultExt = "presets";
                dlg.FileName = "*.presets";


                System.Windows.Forms.DialogResult hRet = dlg.ShowDialog();
                // Cancel leaves fName empty, which skips the write below but still reaches the
                // timer restart.
                if (hRet == System.Windows.Forms.DialogResult.OK)
                {
                    fName = dlg.FileName;
                }
            }
            else
            {
                //find first usb memory drive
                string selectedUsbMemoryDrive = "";
                // Returning here skips the restart at the end of the method, so the timers are
                // restarted before this return.
                if (pApp.CheckForUSBDriveForExportOfData(out selectedUsbMemoryDrive) == false)
                {
                    MessageDialog MDialog = new MessageDialog(SmartWorks_MFP6.Properties.Resources.PleaseInsertUSBMemoryStickString, false, true);
                    MDialog.ShowDialog();
                    pApp.TimersStart();
                    return;
                }

                {
                    // Lists files on the chosen USB drive with the ".presets" extension and
                    // returns the chosen full path.
                    UsbFileSave UsbAffDialog = new UsbFileSave(selectedUsbMemoryDrive, ".presets", SmartWorks_MFP6.Properties.Resources.PresetsString);


                    bool? b3 = UsbAffDialog.ShowDialog();

                    //null = close non dialog
                    //false = cancel
                    //true = ok
                    if (b3 == true)
                    {
                        fName = UsbAffDialog.GetSelectedFilePath();
                    }
                }
            }
            // An empty name means no file was chosen by either dialog, so nothing is written.
            if (fName != "")
            {
                // Any I/O or serialization error is shown to the user, and a partly written file
                // may remain.
                try
                {
                    // FileMode.Create replaces any existing file of the same name instead of
                    // appending to it.
                    using (FileStream fs = File.Open(fName, FileMode.Create))
                    {
                        objSerializer.Serialize(fs, allUsersPresetsList);

                        fs.Flush();

                    }

                }
                catch (Exception ex)
                {
                    BaseMessageDialog.ShowDialog(ex.Message, false, true);
                }
            }

            // Blocks the calling thread for two seconds on every path that reaches here, including
            // a cancelled save, before the timers restart.
            System.Threading.Thread.Sleep(2000);
            pApp.TimersStart();

        }

        /// <summary>
        /// Appends to allUsersPresetsList, in their existing order, the entries of typeList whose
        /// level is not FACTORY_PRESET. The target list is shared across calls, so each call adds
        /// after the rows the earlier calls added. For example, a copy list holding one factory and
        /// two user presets adds those two user presets.
        /// </summary>
        private void AddToUsersPresetsToAllList(List<Preset> allUsersPresetsList, List<Preset> typeList)
        {
            if (typeList.Count == 0)
            {
                return;
            }
            for (int ii = 0; ii < typeList.Count; ii++)
            {
                Preset pp = typeList[ii];
                if (pp.level != PresetLevel.FACTORY_PRESET)
                {
                    allUsersPresetsList.Add(pp);
                }
            }

        }
        /// <summary>
        /// The four action handlers below differ only in the code they store. They write the action
        /// into the clicked row's dataTextStr2, then open the group menu, which copies it onto each
        /// group row. The codes "SET_DEFAULT", "DELETE", "EDIT" and "NEW" must match the strings
        /// tested in OnEditPresetTypeSelected.
        /// </summary>
        private void OnSetDefaultPresetsSelected(object sender, RoutedEventArgs e)
        {
            GetMenuSelectionFromButton(sender).dataTextStr2 = "SET_DEFAULT";
            OnPresetFunctionTypeSelected(sender, null);

        }

        private void OnDeletePresetSelected(object sender, RoutedEventArgs e)
        {
            GetMenuSelectionFromButton(sender).dataTextStr2 = "DELETE";
            OnPresetFunctionTypeSelected(sender, null);

        }

        private void OnEditPresetSelected(object sender, RoutedEventArgs e)
        {
            GetMenuSelectionFromButton(sender).dataTextStr2 = "EDIT";
            OnPresetFunctionTypeSelected(sender, null);

        }

        private void OnNewPresetSelected(object sender, RoutedEventArgs e)
        {
            GetMenuSelectionFromButton(sender).dataTextStr2 = "NEW";
            OnPresetFunctionTypeSelected(sender, null);

        }

        /// <summary>
        /// Builds the group menu (menu3) with one row per preset group. Every row carries a group
        /// code in dataTextStr and the incoming action code in dataTextStr2, so the next level
        /// knows both. The row that was clicked is read only for its action code.
        /// </summary>
        private void OnPresetFunctionTypeSelected(object sender, RoutedEventArgs e)
        {

            menu3 = new ListMenuView("PRESETS");
            MenuSelection aa = GetMenuSelectionFromButton(sender);
            ListMenuView menuView = menu3 as ListMenuView;
            menuView.BackButton.Visibility = Visibility.Visible;
            // The back button returns to the previous level through OnBackButtonToMenu2.
            menuView.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu2);
            menuView.title.Text = SmartWorks_MFP6.Properties.Resources.SelectPresetGroupString;

            MenuSelection ms;

            ms = new MenuSelection();
            ms.title.Text = SmartWorks_MFP6.Properties.Resources.CopyPresetsString;
            ms.OnwardArrow.Visibility = Visibility.Visible;
            ms.hitButton.Click += new RoutedEventHandler(OnEditPresetTypeSelected);
            ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            // The group codes "COPY", "SCAN", "ARCHIVE" and "LONGSCAN" are matched by the switch
            // statements in the handlers further down. A new group needs a row here and a case in
            // each of those switches.
            ms.dataTextStr = "COPY";
            ms.dataTextStr2 = aa.dataTextStr2;
            menuView.scrollerPanel.Children.Add(ms);

            ms = new MenuSelection();
            ms.title.Text = SmartWorks_MFP6.Properties.Resources.ScanPresetsString;
            ms.OnwardArrow.Visibility = Visibility.Visible;
            ms.dataTextStr = "SCAN";
            ms.dataTextStr2 = aa.dataTextStr2;
            ms.hitButton.Click += new RoutedEventHandler(OnEditPresetTypeSelected);
            ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            menuView.scrollerPanel.Children.Add(ms);

            ms = new MenuSelection();
            ms.title.Text = SmartWorks_MFP6.Properties.Resources.CopyandArchivePresetsString;
            ms.OnwardArrow.Visibility = Visibility.Visible;
            ms.dataTextStr = "ARCHIVE";
            ms.dataTextStr2 = aa.dataTextStr2;
            ms.hitButton.Click += new RoutedEventHandler(OnEditPresetTypeSelected);
            ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            menuView.scrollerPanel.Children.Add(ms);

            ms = new MenuSelection();
            ms.title.Text = SmartWorks_MFP6.Properties.Resources.LongScanPresetsString;
            ms.OnwardArrow.Visibility = Visibility.Visible;
            ms.dataTextStr = "LONGSCAN";
            ms.dataTextStr2 = aa.dataTextStr2;
            ms.hitButton.Click += new RoutedEventHandler(OnEditPresetTypeSelected);
            ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            menuView.scrollerPanel.Children.Add(ms);



            SlideLeft(menu3);

        }

        /// <summary>
        /// Builds the preset list (menu4) for the group and action carried by the clicked group
        /// row. Each preset becomes a row titled with its name, and the handler chosen by the
        /// action code is attached to it.
        /// </summary>
        private void OnEditPresetTypeSelected(object sender, RoutedEventArgs e)
        {

            menu4 = new ListMenuView("PRESETS");
            ListMenuView menuView = menu4 as ListMenuView;
            menuView.BackButton.Visibility = Visibility.Visible;
            menuView.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu3);
            List<Preset> presetList = new List<Preset>();

            MenuSelection cc = GetMenuSelectionFromButton(sender);
            // If the group code matches no case, the copy group is used.
            PresetType currentPresetGroup = PresetType.COPY_PRESET;
            string groupTitle = SmartWorks_MFP6.Properties.Resources.CopyPresetsString;
            bool isDelete = false;
            // In delete mode, factory presets are left out of the list so they cannot be chosen
            // for deletion. In every other mode all presets are listed.
            if (cc.dataTextStr2 == "DELETE")
            {
                isDelete = true;
            }

            switch ((string)cc?.dataTextStr)
            {
                case "COPY":
                    {
                        currentPresetGroup = PresetType.COPY_PRESET;
                        groupTitle = SmartWorks_MFP6.Properties.Resources.CopyPresetsString;
                        break;
                    }
                case "SCAN":
                    {
                        currentPresetGroup = PresetType.SCAN_PRESET;
                        groupTitle = SmartWorks_MFP6.Properties.Resources.ScanPresetsString;
                        break;
                    }
                case "ARCHIVE":
                    {
                        currentPresetGroup = PresetType.COPY_AND_ARCHIVE_PRESET;
                        groupTitle = SmartWorks_MFP6.Properties.Resources.CopyandArchivePresetsString;
                        break;
                    }
                case "LONGSCAN":
                    {
                        currentPresetGroup = PresetType.LONG_SCAN_PRESET;
                        groupTitle = SmartWorks_MFP6.Properties.Resources.LongScanPresetsString;
                        break;
                    }
            }


            // The placeholder " " stays in place unless the action is SET_DEFAULT, so outside that
            // mode no row is marked as the default.
            string defaultPresetName = " ";
            UserLevel myLevel = pApp.GetCurrentUserLevel(inSetupMode);

            switch ((string)cc.dataTextStr2)
            {
                case "NEW":
                    menuView.title.Text = SmartWorks_MFP6.Properties.Resources.CreateNewPresetFromString;
                    break;
                case "EDIT":
                    menuView.title.Text = SmartWorks_MFP6.Properties.Resources.EditPresetString;
                    break;
                case "DELETE":
                    menuView.title.Text = SmartWorks_MFP6.Properties.Resources.DeleteUserPresetString;
                    break;
                case "SET_DEFAULT":
                    menuView.title.Text = SmartWorks_MFP6.Properties.Resources.SetDefaultPresetString;
                    // Reads the stored default name for the chosen group. The row whose title
                    // equals it is marked selected below.
                    switch (currentPresetGroup)
                    {
                        case PresetType.SCAN_PRESET:
                            defaultPresetName = pApp.appSettings.defaultPresetNameSCAN;
                            break;

                        case PresetType.COPY_PRESET:
                            defaultPresetName = pApp.appSettings.defaultPresetNameCOPY;
                            break;

                        case PresetType.COPY_AND_ARCHIVE_PRESET:
                            defaultPresetName = pApp.appSettings.defaultPresetNameCopyArchive;
                            break;
                        case PresetType.LONG_SCAN_PRESET:
                            defaultPresetName = pApp.appSettings.defaultLongScanPresetName;
                            break;
                    }

                    break;
            }

            // The choice between the admin and per-user lists is made on
            // pApp.currentUser.userLevel, not on the setup-mode level read above.
            if (pApp.currentUser.userLevel == UserLevel.Administrator)
            {
                pApp.presets.GetPresetsAdmin(presetList, currentPresetGroup);
            }
            else
            {
                pApp.GetPresetsCurrentUser(presetList, currentPresetGroup);
            }
            // Rows keep the order of presetList. Each row copies both codes so its click handler
            // can resolve the group and action without the parent row.
            foreach (Preset pp in presetList)
            {
                if ((pp.level != PresetLevel.FACTORY_PRESET) || (isDelete == false))
                {
                    MenuSelection ms = new MenuSelection();
                    ms.title.Text = pp.PresetName;
                    ms.dataTextStr = cc.dataTextStr;
                    ms.dataTextStr2 = cc.dataTextStr2;
                    ms.OnwardArrow.Visibility = Visibility.Visible;
                    ms.dataTextStr = cc.dataTextStr;
                    ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);

                    if (cc.dataTextStr2 == "DELETE")
                    {
                        ms.hitButton.Click += OnDeletePreset;
                    }
                    if (cc.dataTextStr2 == "NEW")
                    {
                        ms.hitButton.Click += OnNewPreset;
                    }
                    if (cc.dataTextStr2 == "EDIT")
                    {
                        ms.hitButton.Click += OnEditPreset;
                    }
                    if (cc.dataTextStr2 == "SET_DEFAULT")
                    {
                        // Only an exact, case-sensitive name match marks the row as the current
                        // default.
                        if (defaultPresetName == pp.PresetName)
                        {
                            ms.selected = true;
                        }
                        // In set-default mode a tap changes the default in place rather than
                        // opening a new level, so the onward arrow is hidden.
                        ms.OnwardArrow.Visibility = Visibility.Hidden;
                        ms.hitButton.Click += OnChangeDefaultPreset;
                    }
                    menuView.scrollerPanel.Children.Add(ms);
                }
            }

            // The new menu starts empty, so a count of zero means no preset passed the filter. A
            // text block then takes the place of the list.
            if (menuView.scrollerPanel.Children.Count == 0)
            {
                MenuTextBlock mtb = new MenuTextBlock();
                mtb.TBlock.Text = SmartWorks_MFP6.Properties.Resources.NoPresetsString;
                menuView.scrollerPanel.Children.Add(mtb);
            }
            SlideLeft(menu4);
        }

        /// <summary>
        /// Stores the tapped row's title as the default preset name of the group named by its
        /// dataTextStr. An unknown group code changes nothing.
        /// </summary>
        private void OnChangeDefaultPreset(object sender, RoutedEventArgs e)
        {
            MenuSelection aa = GetMenuSelectionFromButton(sender);
            UserLevel myLevel = pApp.GetCurrentUserLevel(inSetupMode);

            switch (aa.dataTextStr)
            {
                case "SCAN":
                    pApp.appSettings.defaultPresetNameSCAN = aa.title.Text;
                    break;

                case "COPY":
                    pApp.appSettings.defaultPresetNameCOPY = aa.title.Text;
                    break;

                case "ARCHIVE":
                    pApp.appSettings.defaultPresetNameCopyArchive = aa.title.Text;
                    break;
                case "LONGSCAN":
                    pApp.appSettings.defaultLongScanPresetName = aa.title.Text;
                    break;

            }

        }

        /// <summary>
        /// Resolves the tapped preset by group and name and hands it to settingsViewData before
        /// opening the editor. The editor builds itself from settingsViewData.currentEditPreset.
        /// </summary>
        private void OnEditPreset(object sender, RoutedEventArgs e)
        {


            PresetType currentPresetGroup = PresetType.COPY_PRESET;

            MenuSelection cc = GetMenuSelectionFromButton(sender);
            string groupTitle = SmartWorks_MFP6.Properties.Resources.CopyPresetsString;

            switch ((string)cc?.dataTextStr)
            {
                case "COPY":
                    {
                        currentPresetGroup = PresetType.COPY_PRESET;
                        groupTitle = SmartWorks_MFP6.Properties.Resources.CopyPresetsString;
                        break;
                    }
                case "SCAN":
                    {
                        currentPresetGroup = PresetType.SCAN_PRESET;
                        groupTitle = SmartWorks_MFP6.Properties.Resources.ScanPresetsString;
                        break;
                    }
                case "ARCHIVE":
                    {
                        currentPresetGroup = PresetType.COPY_AND_ARCHIVE_PRESET;
                        groupTitle = SmartWorks_MFP6.Properties.Resources.CopyandArchivePresetsString;
                        break;
                    }
                case "LONGSCAN":
                    {
                        currentPresetGroup = PresetType.LONG_SCAN_PRESET;
                        groupTitle = SmartWorks_MFP6.Properties.Resources.LongScanPresetsString;
                        break;
                    }
            }

            // The admin lookup is chosen by the setup-mode user level here, while the list was
            // built using pApp.currentUser.userLevel.
            UserLevel myLevel = pApp.GetCurrentUserLevel(inSetupMode);
            if (myLevel == UserLevel.Administrator)
            {
                settingsViewData.OnChangePreset(pApp.GetPresetAdmin(cc.title.Text, currentPresetGroup));
            }
            else
            {
                settingsViewData.OnChangePreset(pApp.GetPresetUser(cc.title.Text, currentPresetGroup));
            }
            OnPresetToEditSelected(sender, null);
        }


        /// <summary>
        /// Loads the tapped preset as the source for a new one through the user lookup, for any
        /// user level. The editor opens only when OnDuplicatePreset reports success.
        /// </summary>
        private void OnNewPreset(object sender, RoutedEventArgs e)
        {

            MenuSelection cc = GetMenuSelectionFromButton(sender);
            PresetType currentPresetGroup = PresetType.COPY_PRESET;
            switch (cc?.dataTextStr)
            {
                case "COPY":
                    {
                        currentPresetGroup = PresetType.COPY_PRESET;
                        break;
                    }
                case "SCAN":
                    {
                        currentPresetGroup = PresetType.SCAN_PRESET;
                        break;
                    }
                case "ARCHIVE":
                    {
                        currentPresetGroup = PresetType.COPY_AND_ARCHIVE_PRESET;
                        break;
                    }
                case "LONGSCAN":
                    {
                        currentPresetGroup = PresetType.LONG_SCAN_PRESET;
                        break;
                    }
            }

            settingsViewData.OnChangePreset(pApp.GetPresetUser(cc.title.Text, currentPresetGroup));


            if (OnDuplicatePreset(sender))
            {
                OnPresetToEditSelected(sender, null);
            }

        }

        /// <summary>
        /// Asks for confirmation with the timers stopped. Both the confirm and cancel paths restart
        /// them.
        /// </summary>
        private void OnDeletePreset(object sender, RoutedEventArgs e)
        {
            AreYouSureDialog bb = new AreYouSureDialog();
            pApp.TimersStop();

            bool? b3 = bb.ShowDialog();
            if (b3 == true)
            {
                MenuSelection cc = GetMenuSelectionFromButton(sender);
                if (cc != null)
                {
                    // The row is collapsed before the preset is removed, so it disappears from the
                    // open list at once, without rebuilding the menu.
                    cc.Visibility = Visibility.Collapsed;
                }
                PresetType currentPresetGroup = PresetType.COPY_PRESET;
                switch (cc.dataTextStr)
                {
                    case "COPY":
                        {
                            currentPresetGroup = PresetType.COPY_PRESET;
                            break;
                        }
                    case "SCAN":
                        {
                            currentPresetGroup = PresetType.SCAN_PRESET;
                            break;
                        }
                    case "ARCHIVE":
                        {
                            currentPresetGroup = PresetType.COPY_AND_ARCHIVE_PRESET;
                            break;
                        }
                    case "LONGSCAN":
                        {
                            currentPresetGroup = PresetType.LONG_SCAN_PRESET;
                            break;
                        }
                }
                // The preset is looked up through the admin call whatever the user level. Deletion
                // happens only if a preset with that exact name exists in the group.
                Preset p = pApp.GetPresetAdmin(cc.title.Text, currentPresetGroup);
                if (p != null)
                {
                    pApp.DeletePreset(p);
                }

            }
            pApp.TimersStart();
            return;
        }

        /// <summary>
        /// Builds the editing page (menu5) for settingsViewData.currentEditPreset. Favourite,
        /// display and global-user rows appear for every preset. The detailed setting pages appear
        /// only for non-factory presets, and a default marker is shown to administrators and power
        /// users.
        /// </summary>
        private void OnPresetToEditSelected(object sender, RoutedEventArgs e)
        {
            menu5 = new ListMenyViewEditPreset("PRESETS");
            ListMenyViewEditPreset menuView = menu5 as ListMenyViewEditPreset;
            MenuSelection scc = GetMenuSelectionFromButton(sender);
            menuView.BackButton.Visibility = Visibility.Visible;
            menuView.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu4);

            // The title tells whether a factory or a user preset is being edited, and the same
            // level decides below whether detailed settings are offered.
            if (settingsViewData.currentEditPreset.level == PresetLevel.FACTORY_PRESET)
            {
                menuView.title.Text = SmartWorks_MFP6.Properties.Resources.EditFactoryPresetString;
            }
            else
            {
                menuView.title.Text = SmartWorks_MFP6.Properties.Resources.EditUserPresetString;
            }

            MenuSelectionSwitch mss = new MenuSelectionSwitch();
            mss.SetTitleText(SmartWorks_MFP6.Properties.Resources.FavouritesString + ": ", MaxSwitchTextSize, true, true);
            mss.hitButton.Click += new RoutedEventHandler(OnIsFavourite);
            //iterate through favourites list and see if current user is on it.

            if (pApp.GetCurrentUserLevel(inSetupMode) == UserLevel.PowerUser)
            {
                if (settingsViewData.currentEditPreset.favouriteList.Contains(pApp.currentUser.name) == true)
                {
                    mss.SetSwitch(true);
                }
                else
                {
                    mss.SetSwitch(false);
                }
            }
            else
            {
                if (settingsViewData.currentEditPreset.isFavorite == true)
                {
                    mss.SetSwitch(true);
                }
                else
                {
                    mss.SetSwitch(false);
                }
            }

            menuView.scrollerPanel.Children.Add(mss);

            mss = new MenuSelectionSwitch();
            mss.SetTitleText(SmartWorks_MFP6.Properties.Resources.DisplayString + ": ", MaxSwitchTextSize, true, true);
            mss.hitButton.Click += new RoutedEventHandler(OnSetPresetDisplayed);

            // Display is on only when presetDisplayed is true and, for a power user, their name is
            // not in displayOffUserList. For example, with presetDisplayed true and the power user
            // listed, the switch shows off.
            bool b = false;
            if (settingsViewData.currentEditPreset.presetDisplayed == true)
            {
                b = true;
                if (pApp.GetCurrentUserLevel(inSetupMode) == UserLevel.PowerUser)
                {
                    if (settingsViewData.currentEditPreset.displayOffUserList.Contains(pApp.currentUser.name) == true)
                    {
                        b = false;
                    }
                }
            }

            mss.SetSwitch(b);

            menuView.scrollerPanel.Children.Add(mss);
           
            MenuSelection ms = new MenuSelection();
            ms.OnwardArrow.Visibility = Visibility.Visible;
            ms.hitButton.Click += new RoutedEventHandler(OnGlobalUser);
            ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            // This row's visibility and text come from bindings to the globalUserVis and
            // globalUserString properties, not from values set here.
            BindUserControlVisability(ms, "globalUserVis");
            BindTextBlock(ms.title, "globalUserString");
            menuView.scrollerPanel.Children.Add(ms);

            //if not an admin preset, the detailed settings can be edited here.
            if (settingsViewData.currentEditPreset.level != PresetLevel.FACTORY_PRESET)
            {
                // Long scan presets get no quality row. All non-factory presets get scan and
                // filter settings, and copy and copy-and-archive presets also get copy settings.
                if (settingsViewData.currentEditPreset.type != PresetType.LONG_SCAN_PRESET)
                {
                    ms = new MenuSelection();
                    ms.title.Text = SmartWorks_MFP6.Properties.Resources.QualityString + ": ";
                    BindTextBlock(ms.title2, "presetQualityString");
                    ms.hitButton.Click += new RoutedEventHandler(OnPresetDefaultQuality);
                    ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                    ms.OnwardArrow.Visibility = Visibility.Visible;
                    menuView.scrollerPanel.Children.Add(ms);
                }

                ms = new MenuSelection();
                ms.title.Text = SmartWorks_MFP6.Properties.Resources.ScanSettingsString;
                ms.hitButton.Click += new RoutedEventHandler(OnPresetScanSettings);
                ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                ms.OnwardArrow.Visibility = Visibility.Visible;
                menuView.scrollerPanel.Children.Add(ms);

                if (settingsViewData.currentEditPreset.type == PresetType.COPY_PRESET ||
                    settingsViewData.currentEditPreset.type == PresetType.COPY_AND_ARCHIVE_PRESET)
                {
                    ms = new MenuSelection();
                    ms.title.Text = SmartWorks_MFP6.Properties.Resources.CopySettingsString;
                    ms.OnwardArrow.Visibility = Visibility.Visible;
                    ms.hitButton.Click += new RoutedEventHandler(OnPresetPrintSettings);
                    ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                    menuView.scrollerPanel.Children.Add(ms);
                }

                ms = new MenuSelection();
                ms.hitButton.Click += new RoutedEventHandler(OnPresetFilterSettings);
                ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                ms.title.Text = SmartWorks_MFP6.Properties.Resources.FilterSettingsString;
                ms.OnwardArrow.Visibility = Visibility.Visible;
                menuView.scrollerPanel.Children.Add(ms);
            }

            // The heading is bound to editPresetName, so it follows that property rather than
            // being set once here.
            BindTextBlock(menuView.ScrollerTitle.title, "editPresetName");

            UserLevel myLevel = pApp.GetCurrentUserLevel(inSetupMode);
            // The default note is shown only to administrators and power users, and only when the
            // preset's name equals the stored default name for its type.
            if ((myLevel == UserLevel.Administrator) || (myLevel == UserLevel.PowerUser))
            {
                string defaultPresetName = " ";
                switch (settingsViewData.currentEditPreset.type)
                {
                    case PresetType.SCAN_PRESET:
                        defaultPresetName = pApp.appSettings.defaultPresetNameSCAN;
                        break;

                    case PresetType.COPY_PRESET:
                        defaultPresetName = pApp.appSettings.defaultPresetNameCOPY;
                        break;

                    case PresetType.COPY_AND_ARCHIVE_PRESET:
                        defaultPresetName = pApp.appSettings.defaultPresetNameCopyArchive;
                        break;

                    case PresetType.LONG_SCAN_PRESET:
                        defaultPresetName = pApp.appSettings.defaultLongScanPresetName;
                        break;
                }

                if (defaultPresetName == settingsViewData.currentEditPreset.PresetName)
                {
                    MenuTextBlock mtb = new MenuTextBlock();
                    mtb.TBlock.FontSize = 18;
                    mtb.TBlock.Text = SmartWorks_MFP6.Properties.Resources.ThisisthedefaultPresetString;
                    menuView.scrollerPanel.Children.Add(mtb);
                }
            }

            SlideLeft(menu5);
        }

        /// <summary>
        /// Builds the scan settings page (menu6). Paper size is always listed, and copy presets get
        /// nothing more. Long scan presets add a file name prefix and a date stamp switch. Scan and
        /// copy-and-archive presets also get file type, and may get email and cloud switches.
        /// </summary>
        private void OnPresetScanSettings(object sender, RoutedEventArgs e)
        {

            menu6 = new ListMenuView("PRESETS");
            ListMenuView menuView = menu6 as ListMenuView;
            menuView.title.Text = SmartWorks_MFP6.Properties.Resources.ScanSettingsString;
            menuView.BackButton.Visibility = Visibility.Visible;
            menuView.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu5);

            MenuSelection ms = new MenuSelection();
            BindTextBlock(ms.title, "paperSizeString");
            ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            ms.hitButton.Click += new RoutedEventHandler(OnShowScanPaperSizeTypeList);
            ms.OnwardArrow.Visibility = Visibility.Visible;
            menuView.scrollerPanel.Children.Add(ms);

            if (settingsViewData.currentEditPreset.type != PresetType.COPY_PRESET)
            {
                if (settingsViewData.currentEditPreset.type != PresetType.LONG_SCAN_PRESET)
                {
                    ms = new MenuSelection();
                    BindTextBlock(ms.title, "presetfileTypeStr");
                    ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                    ms.hitButton.Click += new RoutedEventHandler(OnPresetFileType);
                    ms.OnwardArrow.Visibility = Visibility.Visible;
                    menuView.scrollerPanel.Children.Add(ms);
                }

                ms = new MenuSelection();
                ms.title.Text = SmartWorks_MFP6.Properties.Resources.FileNamePrefixString;
                // The fixed prefix label set above is followed by a binding to filePrefixStr on
                // the same text block.
                BindTextBlock(ms.title, "filePrefixStr");
                ms.OnwardArrow.Visibility = Visibility.Visible;
                ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                ms.hitButton.Click += new RoutedEventHandler(OnPresetScanPrefix);
                menuView.scrollerPanel.Children.Add(ms);



                MenuSelectionSwitch mss = new MenuSelectionSwitch();
                mss.SetTitleText(SmartWorks_MFP6.Properties.Resources.FileNameDateStampString + ": ", MaxSwitchTextSize, true, true);
                // Each switch starts from the preset's current value. Its click handler applies
                // the change.
                mss.SetSwitch(settingsViewData.currentEditPreset.scanTimeStampOn);
                mss.hitButton.Click += new RoutedEventHandler(OnChangePresetFilenameTimeStamp);
                menuView.scrollerPanel.Children.Add(mss);


                UserLevel myLevel = pApp.GetCurrentUserLevel(inSetupMode);

                if (settingsViewData.currentEditPreset.type != PresetType.LONG_SCAN_PRESET)
                {

                    // Email is offered by default, for example to administrators. For the User and
                    // PowerUser levels it is offered only when their own allow setting is on.
                    bool b = true;
                    if (myLevel == UserLevel.User)
                    {
                        b = pApp.appSettings.allowEmailForUsers;
                    }
                    if (myLevel == UserLevel.PowerUser)
                    {
                        b = pApp.appSettings.allowEmailForPowerUsers;
                    }
                    if (b)
                    {

                        mss = new MenuSelectionSwitch();
                        mss.SetTitleText(SmartWorks_MFP6.Properties.Resources.EmailString + ": ", MaxSwitchTextSize, true, true);
                        mss.SetSwitch(settingsViewData.currentEditPreset.scanToEmail);
                        mss.hitButton.Click += new RoutedEventHandler(OnPresetEmailChanged);
                        menuView.scrollerPanel.Children.Add(mss);

                    }


                        // The cloud switch appears only if at least one cloud service offers
                        // upload, whatever the user's level.
                        b = pApp.IsAnyCloudServiceAvailable(CloudServiceFunction.CSF_UPLOAD);
                        if (b)
                        {
                            mss = new MenuSelectionSwitch();
                            mss.SetTitleText(SmartWorks_MFP6.Properties.Resources.CloudString + ": ", MaxSwitchTextSize, true, true);
                            mss.SetSwitch(settingsViewData.currentEditPreset.scanToCloud);
                            mss.hitButton.Click += new RoutedEventHandler(OnPresetCloudChanged);
                            menuView.scrollerPanel.Children.Add(mss);
                        }
                }

            }

            SlideLeft(menu6);
        }


    }
}

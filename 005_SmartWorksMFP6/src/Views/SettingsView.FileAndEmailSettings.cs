/*
 * Builds several pages of the settings view and handles the clicks on their rows: file settings,
 * JPEG compression, email settings, administration email options and presets. Each page is a
 * ListMenuView filled with MenuSelection or MenuSelectionSwitch rows, and each row's hitButton
 * Click is usually wired to OnStackItemSelected plus a handler for that row. Root pages are
 * installed with menuSlide.SetFirstMenu, sub-pages slide in with SlideLeft, and back buttons
 * return to menu2 or menu3. Handlers write straight into pApp.appSettings or the current User and
 * mirror values into settingsViewData for bound labels and visibility. Modal dialogs are mostly
 * bracketed by pApp.TimersStop and pApp.TimersStart.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using System.IO;
using SmartWorks_MFP6.Controls;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Threading;
using System.Windows.Controls.Primitives;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// Rebuilds the file settings root page into menu2 on every call, so rows always reflect
        /// the current settings. The rows depend on user level and on the users feature. An
        /// administrator whose current user uses scan folder info gets four rows: default scan
        /// folder, home folder, compression and the save-XML switch. A non-administrator with users
        /// inactive gets only the last two.
        /// </summary>
        private void OnFileSettings(object sender, RoutedEventArgs e)
        {
            menu2 = new ListMenuView("FILE_SETTINGS");
            UserLevel level = pApp.GetCurrentUserLevel(inSetupMode);
            ListMenuView listView = menu2 as ListMenuView;
            listView.title.Text = Properties.Resources.FileSettingsString;

            // Only the Administrator level gets the default scan folder row; other levels have no
            // entry point to that setting on this page.
            if (level == UserLevel.Administrator) //for now only the admin can be allowed to select a default scan folder
            {
                var myMenuSelection = new MenuSelection();
                // With local browsing allowed, a network default is shown through GetServerPath
                // and a local default is shown exactly as stored.
                if (pApp.appSettings.allowLocalFolderBrowsing)
                {
                    if (pApp.appSettings.isDefaultScanFolderNetwork)
                        myMenuSelection.title.Text = Properties.Resources.ScanToFolderString + "["+Properties.Resources.DefaultString+"]: " + pApp.GetServerPath(pApp.appSettings.defaultNetworkServer, pApp.appSettings.defaultNetworkScanFolder);
                    else
                        myMenuSelection.title.Text = Properties.Resources.ScanToFolderString + "[" + Properties.Resources.DefaultString + "]: " + pApp.appSettings.defaultScanFolder;
                }
                else
                {
                    // Without local browsing, a local default is shown only if it contains
                    // restrictedScanFolder as a substring. Otherwise the title shows
                    // restrictedScanFolder followed by the ScanString resource. For example, with
                    // a restricted folder of D:\Scans, a stored C:\Temp is displayed as the
                    // restricted path instead.
                    if (pApp.appSettings.isDefaultScanFolderNetwork)                                                                                
                        myMenuSelection.title.Text = Properties.Resources.ScanToFolderString + "[" + Properties.Resources.DefaultString + "]: " + pApp.GetServerPath(pApp.appSettings.defaultNetworkServer, pApp.appSettings.defaultNetworkScanFolder);
                    else
                        if(pApp.appSettings.defaultScanFolder.Contains( pApp.restrictedScanFolder))
                            myMenuSelection.title.Text = Properties.Resources.ScanToFolderString + "[" + Properties.Resources.DefaultString + "]: " + pApp.appSettings.defaultScanFolder;
                        else
                        myMenuSelection.title.Text = Properties.Resources.ScanToFolderString + "[" + Properties.Resources.DefaultString + "]: " + pApp.restrictedScanFolder + Properties.Resources.ScanString;
                }

                myMenuSelection.OnwardArrow.Visibility = Visibility.Visible;

                // Both handlers run on one click in the order they were added: OnStackItemSelected
                // first, then OnDefaultScanFolder.
                myMenuSelection.hitButton.Click += OnStackItemSelected;
                myMenuSelection.hitButton.Click += OnDefaultScanFolder;


                listView.scrollerPanel.Children.Add(myMenuSelection);
            }

            // The home folder row appears only when users are active and the current user has
            // useScanFolderInfo set.
            if (pApp.appSettings.UsersActive)
            {
                User user = pApp.GetCurrentUser();
                if (user.useScanFolderInfo)
                {
                    var myMenuSelection = new MenuSelection();
                    bool home = false;
                    bool isftp = false;
                    if (user.useNetworkFolder)
                    {
                        // FTP and FTP-over-SSL shares show the raw server and folder joined with a
                        // backslash instead of going through GetServerPath. They set isftp, which
                        // leaves the row without an arrow or click handlers, so it is display
                        // only.
                        if (user.userfoldershareType == folderShareType.FTP_share || user.userfoldershareType == folderShareType.FTP_ssl_share)
                        { 
                           myMenuSelection.title.Text = Properties.Resources.HomeFolderString + ": " + user.networkServer + "\\" + user.networkScanFolder;
                           isftp = true;
                        } else
                           myMenuSelection.title.Text = Properties.Resources.HomeFolderString + ": " + pApp.GetServerPath(user.networkServer, user.networkScanFolder);
                    }
                    else
                    {
                        // A local home folder marks the row as home, so its click goes to
                        // OnHomeFolder rather than the network browser.
                        myMenuSelection.title.Text = Properties.Resources.HomeFolderString + ": " + user.scanFolder;
                        home = true;
                    }

                    var showarrow = true;
                    if (isftp)
                        showarrow = false;

                    // Only non-FTP home rows become clickable. A local folder routes to
                    // OnHomeFolder and a network folder routes to OnNetowrkHomeFolder.
                    if(showarrow)
                    { 
                       myMenuSelection.OnwardArrow.Visibility = Visibility.Visible;

                       if (home)
                       {
                          myMenuSelection.hitButton.Click += OnStackItemSelected;
                          myMenuSelection.hitButton.Click += OnHomeFolder;
                       }
                       else
                       {
                          myMenuSelection.hitButton.Click += OnStackItemSelected;
                          myMenuSelection.hitButton.Click += OnNetowrkHomeFolder;
                       }
                    }

                    listView.scrollerPanel.Children.Add(myMenuSelection);
                }
            }

            // The compression row and the save-XML switch are added for every user level.
            var myMenuSelection2 = new MenuSelection();
            myMenuSelection2.title.Text = Properties.Resources.CompressionString;
            myMenuSelection2.OnwardArrow.Visibility = Visibility.Visible;
            myMenuSelection2.hitButton.Click += OnStackItemSelected;
            myMenuSelection2.hitButton.Click += OnFileCompression;
            listView.scrollerPanel.Children.Add(myMenuSelection2);

            var myMenuSelectionSwitch = new MenuSelectionSwitch();
            myMenuSelectionSwitch.title.Text = Properties.Resources.SaveScanXMLInfoToServerString + ": ";
            // The switch starts in the state of appSettings.saveUserXMLInfo.
            myMenuSelectionSwitch.onSwitch.SetSwitch(pApp.appSettings.saveUserXMLInfo);
            myMenuSelectionSwitch.hitButton.Click += OnSaveUserXMLInfoSwitch;
            listView.scrollerPanel.Children.Add(myMenuSelectionSwitch);

            // Installs this page as the root; the compression sub-page returns to it through
            // OnBackButtonToMenu2.
            menuSlide.SetFirstMenu(menu2);
        }

        /// <summary>
        /// Opens a server folder browser rooted at the user's networkServer plus baseNetworkFolder.
        /// Its credentials come from the user's stored name and domain, with the stored password
        /// passed through SecString.Decrypt. On confirmation, only the part of the selected path
        /// after the server name is written to networkScanFolder. Timers are stopped before the
        /// dialog and restarted whether or not it was confirmed.
        /// </summary>
        private void OnNetowrkHomeFolder(object sender, RoutedEventArgs e)
        {
            User user = pApp.GetCurrentUser();

            ServerFolderSelection serverFolderSelection = new ServerFolderSelection(user.networkServer + user.baseNetworkFolder, App.MakeNetworkCredentials(user.userCredenatialsName, SecString.Decrypt(user.userCredentialsPasswordSec), user.userCredentialsDomain));
            pApp.TimersStop();
            var result = serverFolderSelection.ShowDialog();
            if (result.HasValue && result.Value)
            {
                var folderPath = serverFolderSelection.GetSelectedPath();
                var baseServerName = user.networkServer;
                // Removes the first occurrence of the server name from the selected path. For
                // example, a server of \\srv and a selection of \\srv\scans\bob give index 0, so 5
                // characters are removed, leaving \scans\bob. If the server name is not found, the
                // whole path is kept. A blank result, such as when the server root itself is
                // selected, leaves networkScanFolder unchanged.
                var index = folderPath.IndexOf(baseServerName);
                var actualpath = index < 0 ? folderPath : folderPath.Remove(index, baseServerName.Length);
                if (!string.IsNullOrWhiteSpace(actualpath))
                {
                    user.networkScanFolder = actualpath;

                    var menuselection = GetMenuSelectionFromButton(sender);
                    // The row title shows the full selected path, while networkScanFolder holds
                    // the path with the server part removed.
                    menuselection.title.Text = Properties.Resources.HomeFolderString + ": " + folderPath;
                }
            }

            pApp.TimersStart();
        }

        /// <summary>
        /// Lets the current user pick a local home folder. With local browsing allowed, it uses the
        /// Windows Forms folder browser. Otherwise it uses UsbFolderSelection starting at the
        /// user's current scanFolder. On confirmation it writes scanFolder, then calls SaveAllUsers
        /// and LoadUsers(true). The row title is rewritten only in the folder-browser branch.
        /// </summary>
        private void OnHomeFolder(object sender, RoutedEventArgs e)
        {
            User user = pApp.GetCurrentUser();

            if (pApp.appSettings.allowLocalFolderBrowsing)
            {
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();

                // The row is looked up from the sender before the dialog opens, so its title can
                // be updated once a folder is chosen.
                var myMenuSelection = GetMenuSelectionFromButton(sender);

                pApp.TimersStop();

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    user.scanFolder = dialog.SelectedPath;
                    myMenuSelection.title.Text = Properties.Resources.HomeFolderString + ": " + user.scanFolder;
                    // Users are saved before they are reloaded, so the reload sees the new
                    // scanFolder.
                    pApp.SaveAllUsers();
                    pApp.LoadUsers(true);
                }
            }
            else
            {
                UsbFolderSelection fldrDialog = new UsbFolderSelection(true, user.scanFolder, null);
                var result = fldrDialog.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    var path = fldrDialog.GetSelectedPath();
                    user.scanFolder = path;
                    pApp.SaveAllUsers();
                    pApp.LoadUsers(true);
                }
            }

            pApp.TimersStart();
        }

        /// <summary>
        /// Builds the compression sub-page in menu3 with three label and slider pairs. These cover
        /// the jpgQuality of scanQualitySettingLow (draft), scanQualitySettingStandard and
        /// scanQualitySettingHigh, each limited to 1 to 100 in steps of 1. Each label is bound to a
        /// settingsViewData string, and each slider's change handler writes the new quality into
        /// appSettings and refreshes that string, so the label follows the slider.
        /// </summary>
        private void OnFileCompression(object sender, RoutedEventArgs e)
        {
            menu3 = new ListMenuView("FILE_SETTINGS");
            ListMenuView listView = menu3 as ListMenuView;
            listView.title.Text = Properties.Resources.CompressionString;
            listView.BackButton.Visibility = Visibility.Visible;
            listView.BackButton.hitButton.Click += OnBackButtonToMenu2;

            var textTitle1 = new MenuTextBlock();
            // The binding names its property with nameof, so the binding path follows a rename of
            // the property.
            BindTextBlock(textTitle1.TBlock, nameof(settingsViewData.draftQualityFileCompression));

            listView.scrollerPanel.Children.Add(textTitle1);

            Controls.SliderControl mySlider = new Controls.SliderControl();
            // The handler is attached before Value is set, so loading the stored quality may raise
            // OnDefaultFileDraftQualityChanged, which writes the same number back. The label
            // string is then set directly, so it is correct even when no change event fires.
            mySlider.SetMaxMinStep(1.0, 100.0, 1.0);
            mySlider.mainSlider.ValueChanged += OnDefaultFileDraftQualityChanged;
            mySlider.mainSlider.Value = (double)pApp.appSettings.scanQualitySettingLow.jpgQuality;
            settingsViewData.draftQualityFileCompression = pApp.appSettings.scanQualitySettingLow.jpgQuality.ToString();

            listView.scrollerPanel.Children.Add(mySlider);

            var textTitle2 = new MenuTextBlock();
            BindTextBlock(textTitle2.TBlock, nameof(settingsViewData.standardQualityFileCompression));
            listView.scrollerPanel.Children.Add(textTitle2);

            Controls.SliderControl mySlider2 = new Controls.SliderControl();
            mySlider2.SetMaxMinStep(1.0, 100.0, 1.0);
            // The value of 50 is assigned before the handler is attached, so it never reaches
            // appSettings; the stored standard quality is applied next, with the handler attached.
            mySlider2.mainSlider.Value = 50.0;
            mySlider2.mainSlider.ValueChanged += OnDefaultFileStandardQualityChanged;
            mySlider2.mainSlider.Value = (double)pApp.appSettings.scanQualitySettingStandard.jpgQuality;
            settingsViewData.standardQualityFileCompression = pApp.appSettings.scanQualitySettingStandard.jpgQuality.ToString();

            listView.scrollerPanel.Children.Add(mySlider2);

            var textTitle3 = new MenuTextBlock();
            BindTextBlock(textTitle3.TBlock, nameof(settingsViewData.highQualityFileCompression));

            listView.scrollerPanel.Children.Add(textTitle3);

            Controls.SliderControl mySlider3 = new Controls.SliderControl();
            mySlider3.SetMaxMinStep(1.0, 100.0, 1.0);
            // Here Value is set before the handler is attached, so loading the high quality never
            // raises OnDefaultFileHighQualityChanged; the label is filled explicitly instead.
            mySlider3.mainSlider.Value = (double)pApp.appSettings.scanQualitySettingHigh.jpgQuality;
            mySlider3.mainSlider.ValueChanged += OnDefaultFileHighQualityChanged;
            settingsViewData.highQualityFileCompression = pApp.appSettings.scanQualitySettingHigh.jpgQuality.ToString();
            listView.scrollerPanel.Children.Add(mySlider3);

            SlideLeft(menu3);

        }

        /// <summary>
        /// The cast truncates toward zero, so a slider value such as 74.6 is stored as 74.
        /// </summary>
        private void OnDefaultFileHighQualityChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            pApp.appSettings.scanQualitySettingHigh.jpgQuality = (int)e.NewValue;
            settingsViewData.highQualityFileCompression = pApp.appSettings.scanQualitySettingHigh.jpgQuality.ToString();
        }

        private void OnDefaultFileStandardQualityChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            pApp.appSettings.scanQualitySettingStandard.jpgQuality = (int)e.NewValue;
            settingsViewData.standardQualityFileCompression = pApp.appSettings.scanQualitySettingStandard.jpgQuality.ToString();
        }

        private void OnDefaultFileDraftQualityChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            pApp.appSettings.scanQualitySettingLow.jpgQuality = (int)e.NewValue;
            settingsViewData.draftQualityFileCompression = pApp.appSettings.scanQualitySettingLow.jpgQuality.ToString();
        }

        /// <summary>
        /// Filters text input down to valid file name characters. Only the first character of the
        /// composed text is checked with CheckValidFileChar; if it fails, the whole input is
        /// rejected. Empty text is also rejected. Setting Handled stops the text from reaching the
        /// control, so a composed string with a valid first character passes in full.
        /// </summary>
        private void OnCharacterCheckKeyDown(object sender, TextCompositionEventArgs e)
        {
            //this checks for valid filename characters
            var text = e.Text;

            if (text != "")
            {
                if (!pApp.CheckValidFileChar(text[0]))
                {
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Opens DefaultScanFolderDialog with timers stopped, then restarts them before looking at
        /// the result. On confirmation the row title is rebuilt from appSettings, showing a network
        /// default through GetServerPath or the local defaultScanFolder as stored. Any change the
        /// dialog made to those settings is therefore what appears.
        /// </summary>
        private void OnDefaultScanFolder(object sender, RoutedEventArgs e)
        {
            var myMenuSelection = GetMenuSelectionFromButton(sender as Button);
            var defaultScanfolderSelect = new DefaultScanFolderDialog();
            pApp.TimersStop();
            var result = defaultScanfolderSelect.ShowDialog();
            pApp.TimersStart();
            if (result.HasValue && result.Value)
            {
                if(pApp.appSettings.isDefaultScanFolderNetwork)
                    myMenuSelection.title.Text = Properties.Resources.ScanToFolderString + "[" + Properties.Resources.DefaultString + "]: " + pApp.GetServerPath(pApp.appSettings.defaultNetworkServer, pApp.appSettings.defaultNetworkScanFolder);
                else
                   myMenuSelection.title.Text = Properties.Resources.ScanToFolderString + "[" + Properties.Resources.DefaultString + "]: " + pApp.appSettings.defaultScanFolder;

            }
        }

        /// <summary>
        /// Chooses a local default scan folder and stores it in appSettings.defaultScanFolder. With
        /// local browsing it uses the Windows Forms folder browser. Otherwise it uses
        /// UsbFolderSelection rooted at restrictedScanFolder. It does not change
        /// isDefaultScanFolderNetwork, and the title it writes always shows the local path.
        /// </summary>
        private void OnSelectDefaultScanFolder(object sender)
        {
            var myMenuSelection = GetMenuSelectionFromButton(sender);
            if (pApp.appSettings.allowLocalFolderBrowsing)
            {
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();

                pApp.TimersStop();

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    pApp.appSettings.defaultScanFolder = dialog.SelectedPath;
                    myMenuSelection.title.Text = Properties.Resources.ScanToFolderString + "[" + Properties.Resources.DefaultString + "]: " + pApp.appSettings.defaultScanFolder;

                }
                // In this branch, timers restart whether or not a folder was chosen.
                pApp.TimersStart();
            }
            else
            {
                UsbFolderSelection defaultscanDialog = new UsbFolderSelection(true, pApp.restrictedScanFolder, null);
                pApp.TimersStop();
                var result = defaultscanDialog.ShowDialog();
                pApp.TimersStart();
                if (result.HasValue && result.Value)
                {
                    pApp.appSettings.defaultScanFolder = defaultscanDialog.GetSelectedPath();
                    myMenuSelection.title.Text = Properties.Resources.ScanToFolderString + "[" + Properties.Resources.DefaultString + "]: " + pApp.appSettings.defaultScanFolder;
                }
            }
        }
        
        /// <summary>
        /// Builds the email settings sub-page in menu3, with a back button to menu2. The
        /// scan-to-email row opens a dialog and has no onward arrow. The administration row slides
        /// in a further page and does show the arrow.
        /// </summary>
        private void OnEmailSettings(object sender, RoutedEventArgs e)
        {
            menu3 = new ListMenuView("EMAIL_SETTINGS");
            ListMenuView listView = menu3 as ListMenuView;
            listView.title.Text = Properties.Resources.EmailSettingsString;
            listView.BackButton.Visibility = Visibility.Visible;
            listView.BackButton.hitButton.Click += OnBackButtonToMenu2;

            var myMenuSelection3 = new MenuSelection();
            myMenuSelection3.title.Text = Properties.Resources.ScanToEmailDefaultSettingsString;
            myMenuSelection3.hitButton.Click += OnStackItemSelected;
            myMenuSelection3.hitButton.Click += OnScanToEmailSettings;
            listView.scrollerPanel.Children.Add(myMenuSelection3);
            MenuSelection MyMenu = new MenuSelection();
            MyMenu.OnwardArrow.Visibility = Visibility.Visible;
            MyMenu.title.Text = Properties.Resources.AdministrationEmailSettingsString;
            MyMenu.hitButton.Click += OnStackItemSelected;
            MyMenu.hitButton.Click += OnAdminEmailSettings;
            listView.scrollerPanel.Children.Add(MyMenu);

            SlideLeft(menu3);
        }

        /// <summary>
        /// Builds the administration email page in menu4, with a back button to menu3. It holds the
        /// admin email setup row and switches for log emails, printer warnings, low ink and media
        /// out. The last two are kept in the fields emailLowInkSwitch and mediaOutSwitch so that
        /// OnInfoEmailPrinterWarning, OnEmailLowInkButton and OnEmailMediaOut can read or reset
        /// them. That means this page must be built before those handlers run.
        /// </summary>
        private void OnAdminEmailSettings(object sender, RoutedEventArgs e)
        {
            menu4 = new ListMenuView("EMAIL_SETTINGS");
            ListMenuView listView = menu4 as ListMenuView;
            listView.title.Text = Properties.Resources.AdministrationEmailSettingsString;
            listView.BackButton.Visibility = Visibility.Visible;
            listView.BackButton.hitButton.Click += OnBackButtonToMenu3;

            var myMenuSelection3 = new MenuSelection();
            myMenuSelection3.title.Text = Properties.Resources.AdminEmailSetupString;
            myMenuSelection3.hitButton.Click += OnStackItemSelected;
            myMenuSelection3.hitButton.Click += OnSetupAdminEmail;
            listView.scrollerPanel.Children.Add(myMenuSelection3);

            MenuSelectionSwitch myMenuSelectionSwitch2 = new MenuSelectionSwitch();
            myMenuSelectionSwitch2.title.Text = Properties.Resources.EmailUserLogDataString + ": ";
            myMenuSelectionSwitch2.SetSwitch(pApp.appSettings.AutoEmailLogs);
            myMenuSelectionSwitch2.hitButton.Click += OnUserLogEmailSwitch;
            listView.scrollerPanel.Children.Add(myMenuSelectionSwitch2);

            MenuSelectionSwitch myMenuSelectionSwitch3 = new MenuSelectionSwitch();
            myMenuSelectionSwitch3.title.Text = Properties.Resources.EmailPrinterWarningString + ": ";
            myMenuSelectionSwitch3.SetSwitch(pApp.appSettings.InfoEmailPrinterWarnings);
            myMenuSelectionSwitch3.hitButton.Click += OnInfoEmailPrinterWarning;
            listView.scrollerPanel.Children.Add(myMenuSelectionSwitch3);

            emailLowInkSwitch = new MenuSelectionSwitch();
            emailLowInkSwitch.title.Text = Properties.Resources.EmailLowInkWarningsString + ": ";
            // Visibility is bound to settingsViewData.emailPrinterWarningOptionsVis, which
            // OnInfoEmailPrinterWarning switches between Visible and Collapsed.
            BindUserControlVisability(emailLowInkSwitch, nameof(settingsViewData.emailPrinterWarningOptionsVis));
            // A sub-option is shown as on only while printer warnings are enabled. The stored
            // InfoPrinterWarningLowInkOn value is not changed here.
            if (pApp.appSettings.InfoEmailPrinterWarnings)
                emailLowInkSwitch.SetSwitch(pApp.appSettings.InfoPrinterWarningLowInkOn);
            else
                emailLowInkSwitch.SetSwitch(false);
            emailLowInkSwitch.hitButton.Click += OnEmailLowInkButton;
            listView.scrollerPanel.Children.Add(emailLowInkSwitch);

            mediaOutSwitch = new MenuSelectionSwitch();
            mediaOutSwitch.title.Text = Properties.Resources.EmailMediaOutString + ": ";
            if (pApp.appSettings.InfoEmailPrinterWarnings)
                mediaOutSwitch.SetSwitch(pApp.appSettings.InfoPrinterWarningMediaOn);
            else
                mediaOutSwitch.SetSwitch(false);
            BindUserControlVisability(mediaOutSwitch, nameof(settingsViewData.emailPrinterWarningOptionsVis));
            mediaOutSwitch.hitButton.Click += OnEmailMediaOut;
            listView.scrollerPanel.Children.Add(mediaOutSwitch);
            SlideLeft(menu4);
        }

        /// <summary>
        /// Copies the switch's current on state into appSettings rather than toggling the stored
        /// value.
        /// </summary>
        private void OnEmailMediaOut(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.InfoPrinterWarningMediaOn = mediaOutSwitch.onSwitch.on;
        }

        /// <summary>
        /// Like OnEmailMediaOut, this copies the low ink switch's on state into the setting.
        /// </summary>
        private void OnEmailLowInkButton(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.InfoPrinterWarningLowInkOn = emailLowInkSwitch.onSwitch.on;
        }

        /// <summary>
        /// Toggles AutoEmailLogs first, then validates only when the setting has just been turned
        /// on. If the admin email settings fail the check, or EmailLogsDialog's GetResult returns
        /// false, the setting goes back to false and the switch is reset to match. Turning it off
        /// needs no checks. For example, enabling it with no admin email configured leaves
        /// AutoEmailLogs false and the switch off.
        /// </summary>
        private void OnUserLogEmailSwitch(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.AutoEmailLogs = !pApp.appSettings.AutoEmailLogs;
            if (pApp.appSettings.AutoEmailLogs)
            {
                if (!CheckAdminEmailSettings())
                {
                    pApp.appSettings.AutoEmailLogs = false;
                    GetMenuSwitchFromButton(sender).SetSwitch(pApp.appSettings.AutoEmailLogs);
                    return;
                }
                var emailLogDialog = new EmailLogsDialog();
                emailLogDialog.ShowDialog();
                if (!emailLogDialog.GetResult())
                {
                    pApp.appSettings.AutoEmailLogs = false;
                    GetMenuSwitchFromButton(sender).SetSwitch(pApp.appSettings.AutoEmailLogs);
                }
            }
        }


        /// <summary>
        /// Toggles InfoEmailPrinterWarnings, and when turning it on, reverts it if
        /// CheckAdminEmailSettings fails. The final state decides the sub-options. When off, low
        /// ink and media out are cleared in settings and on their switches, and their rows are
        /// collapsed. When on, they are made visible, keeping their current switch states.
        /// </summary>
        private void OnInfoEmailPrinterWarning(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.InfoEmailPrinterWarnings = !pApp.appSettings.InfoEmailPrinterWarnings;
            if (pApp.appSettings.InfoEmailPrinterWarnings)
            {
                if (!CheckAdminEmailSettings())
                {
                    pApp.appSettings.InfoEmailPrinterWarnings = false;
                    // The switch is null-checked before it is reset.
                    var switchs = GetMenuSwitchFromButton(sender);
                    if(switchs!=null)
                      switchs.SetSwitch(pApp.appSettings.InfoEmailPrinterWarnings);
                }
            }
            if (!pApp.appSettings.InfoEmailPrinterWarnings)
            {
                pApp.appSettings.InfoPrinterWarningLowInkOn = false;
                pApp.appSettings.InfoPrinterWarningMediaOn = false;
                emailLowInkSwitch.SetSwitch(false);
                mediaOutSwitch.SetSwitch(false);
                settingsViewData.emailPrinterWarningOptionsVis = Visibility.Collapsed;
            }
            else
            {
                settingsViewData.emailPrinterWarningOptionsVis = Visibility.Visible;
            }
        }

        /// <summary>
        /// Returns whether pApp.CheckInfoEmailSettings(false) passes. On failure it opens a warning
        /// MessageDialog with Show, not ShowDialog, so the caller goes on without waiting for the
        /// user to close it.
        /// </summary>
        private bool CheckAdminEmailSettings()
        {
            if (!pApp.CheckInfoEmailSettings(false))
            {
                var dialog = new MessageDialog(Properties.Resources.WarningAdminEmailString, false, true);
                dialog.Show();
                return false;

            }
            return true;
        }

        /// <summary>
        /// Opens the admin email setup dialog modally, with timers stopped for as long as it is
        /// open.
        /// </summary>
        private void OnSetupAdminEmail(object sender, RoutedEventArgs e)
        {
            pApp.TimersStop();
            InfoEmailSettingsDialog infoEmailSettings = new InfoEmailSettingsDialog();
            infoEmailSettings.ShowDialog();
            pApp.TimersStart();
        }

        /// <summary>
        /// Opens the scan-to-email defaults dialog modally, with timers paused around it.
        /// </summary>
        private void OnScanToEmailSettings(object sender, RoutedEventArgs e)
        {
            EmailSettingsDialog dialog = new EmailSettingsDialog();
            pApp.TimersStop();
            dialog.ShowDialog();
            pApp.TimersStart();
        }
        /// <summary>
        /// Builds the presets root page in menu2. The clicked row's dataTextStr is copied onto the
        /// new, edit, delete, export and import rows, so their handlers can read it from their own
        /// row. On these rows the specific handler is added before OnStackItemSelected, so it runs
        /// first.
        /// </summary>
        private void OnPresetsButton(object sender, RoutedEventArgs e)
        {
            menu2 = new ListMenuView("PRESETS");
            ListMenuView listView = menu2 as ListMenuView;
            listView.title.Text = Properties.Resources.PresetsString;
            var mySelect2 = GetMenuSelectionFromButton(sender);

            MenuSelection MyMenu = new MenuSelection();
            MyMenu.dataTextStr = mySelect2.dataTextStr;
            MyMenu.title.Text = Properties.Resources.NewPresetString;
            MyMenu.hitButton.Click += OnNewPresetSelected;
            MyMenu.hitButton.Click += OnStackItemSelected;
            MyMenu.OnwardArrow.Visibility = Visibility.Visible;
            listView.scrollerPanel.Children.Add(MyMenu);
            MenuSelection MyMenu2 = new MenuSelection();
            MyMenu2.dataTextStr = mySelect2.dataTextStr;
            MyMenu2.title.Text = Properties.Resources.EditPresetString;
            MyMenu2.hitButton.Click += OnEditPresetSelected;
            MyMenu2.hitButton.Click += OnStackItemSelected;
            MyMenu2.OnwardArrow.Visibility = Visibility.Visible;
            listView.scrollerPanel.Children.Add(MyMenu2);
            MenuSelection MyMenu3 = new MenuSelection();
            MyMenu3.dataTextStr = mySelect2.dataTextStr;
            MyMenu3.title.Text = Properties.Resources.DeleteUserPresetString;
            MyMenu3.hitButton.Click += OnDeletePresetSelected;
            MyMenu3.hitButton.Click += OnStackItemSelected;
            MyMenu3.OnwardArrow.Visibility = Visibility.Visible;
            listView.scrollerPanel.Children.Add(MyMenu3);

            // Administrators and power users also get the set-default-presets row, which carries
            // no dataTextStr.
            if (pApp.GetCurrentUserLevel(inSetupMode) == UserLevel.Administrator || pApp.GetCurrentUserLevel(inSetupMode) == UserLevel.PowerUser)
            {
                MenuSelection MyMenu4 = new MenuSelection();
                MyMenu4.title.Text = Properties.Resources.SetDefaultPresetsString;
                MyMenu4.OnwardArrow.Visibility = Visibility.Visible;
                MyMenu4.hitButton.Click += OnStackItemSelected;
                MyMenu4.hitButton.Click += OnSetDefaultPresetsSelected;
                listView.scrollerPanel.Children.Add(MyMenu4);
            }
            // Export and import rows are added only for the Administrator level.
            if (pApp.GetCurrentUserLevel(inSetupMode) == UserLevel.Administrator)
            {
                MenuSelection MyMenu5 = new MenuSelection();
                MyMenu5.dataTextStr = mySelect2.dataTextStr;
                MyMenu5.title.Text = Properties.Resources.ExportPresetString;
                MyMenu5.hitButton.Click += OnStackItemSelected;
                MyMenu5.hitButton.Click += OnExportPresetsSelected;
                MyMenu5.OnwardArrow.Visibility = Visibility.Visible;
                listView.scrollerPanel.Children.Add(MyMenu5);

                MenuSelection MyMenu6 = new MenuSelection();
                MyMenu6.dataTextStr = mySelect2.dataTextStr;
                MyMenu6.title.Text = Properties.Resources.ImportPresetsSting;
                MyMenu6.hitButton.Click += OnStackItemSelected;
                MyMenu6.hitButton.Click += OnImportPresetsSelected;
                MyMenu6.OnwardArrow.Visibility = Visibility.Visible;
                listView.scrollerPanel.Children.Add(MyMenu6);
            }
            menuSlide.SetFirstMenu(menu2);
        }
        /// <summary>
        /// Imports presets from a .presets file chosen either with a local OpenFileDialog or,
        /// without local browsing, with USBFileOpen on a detected USB drive. The file is read as an
        /// XML-serialized List&lt;Preset&gt; and passed to pApp.ImportPresets. A read or
        /// deserialize failure skips the import, and exceptions from ImportPresets are caught
        /// without any message. The wait window is shown only once a file has been chosen.
        /// </summary>
        private void OnImportPresetsSelected(object sender, RoutedEventArgs e)
        {
            List<Preset> presetList = new List<Preset>();
            XmlSerializer s = new XmlSerializer(typeof(List<Preset>));
            WaitWindow wait = new WaitWindow();
            wait.SetTitleMessage(Properties.Resources.PleaseWaitString);
            pApp.TimersStop();
            bool gotFile = false;
            string selectedFile = "";
            if (pApp.appSettings.allowLocalFolderBrowsing)
            {
                System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
                dlg.Filter = Properties.Resources.PresetsString + "(*.presets)|";
                dlg.FilterIndex = 0;
                dlg.DefaultExt = "presets";
                dlg.FileName = "*.presets";
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    selectedFile = dlg.FileName;
                    gotFile = true;
                }
            }
            else
            {
                var USBPath = "";
                // With no USB drive found, a prompt is shown, timers are restarted and the method
                // returns before the wait window is shown.
                if (!pApp.CheckForUSBDriveForExportOfData(out USBPath))
                {
                    BaseMessageDialog.ShowDialog(Properties.Resources.PleaseInsertUSBMemoryStickString, false, true);
                    gotFile = false;
                    pApp.TimersStart();
                    return;
                }
                USBFileOpen fOpen = new USBFileOpen(USBPath, ".presets");
                var result = fOpen.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    gotFile = true;
                    selectedFile = fOpen.GetSelectedFilePath();
                }
            }
            if (gotFile)
            {
                wait.Show();
                bool error = false;
                Stream reader = null;
                try
                {
                    // File.Open with FileMode.Open throws if the file is missing. The using block
                    // closes the stream even when Deserialize throws, and the catch below turns
                    // any such failure into the error flag.
                    using (reader = File.Open(selectedFile, FileMode.Open))
                    {
                        presetList = (List<Preset>)s.Deserialize(reader);
                    }
                }
                catch
                {
                    error = true;
                }

                if (!error)
                {
                    try
                    {
                        pApp.ImportPresets(presetList);
                    }
                    catch
                    {

                    }
                }
            }
            // Blocks the calling thread for 2000 ms on every path that reaches here, including a
            // cancelled file dialog, before restarting timers and closing the wait window.
            Thread.Sleep(2000);
            pApp.TimersStart();
            wait.Close();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Threading;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// The helpers every SettingsView part uses: bindings to settingsViewData, finding the menu
    /// item of a pressed button, the slide menu and its back buttons; and the menu handlers that
    /// open the printer, accounting, preferences, network, time and reset entries.
    /// </summary>
    public partial class SettingsView : UserControl
    {
        #region bindings

        /// <summary>
        /// Every binding has settingsViewData as its source, so the control follows the property
        /// named.
        /// </summary>
        private void BindTextBlock(TextBlock textBlock, string propertyName)
        {
            Binding binding = new Binding(propertyName);
            binding.Source = settingsViewData;
            textBlock.SetBinding(TextBlock.TextProperty, binding);
        }

        private void BindSelectRect(Rectangle rec, string propertyName)
        {
            Binding binding = new Binding(propertyName);
            binding.Source = settingsViewData;
            rec.SetBinding(Rectangle.FillProperty, binding);
        }

        private void BindUserControlVisability(UserControl uc, string propertyName)
        {
            Binding binding = new Binding(propertyName);
            binding.Source = settingsViewData;
            BindingOperations.SetBinding(uc, UserControl.VisibilityProperty, binding);
        }

        #endregion

        #region menu items

        /// <summary>
        /// Walks up the logical tree from the pressed button to the item of type T that holds it;
        /// null when there is none.
        /// </summary>
        private static T GetParentOfButton<T>(object sender) where T : DependencyObject
        {
            Button button = sender as Button;
            DependencyObject parent = button != null ? button.Parent : null;
            while (parent != null && !(parent is T))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        private MenuSelection GetMenuSelectionFromButton(object sender)
        {
            return GetParentOfButton<MenuSelection>(sender);
        }

        private MenuSelection2 GetMenuSelectionFromButton2(object sender)
        {
            return GetParentOfButton<MenuSelection2>(sender);
        }

        private MenuSelectionSwitch GetMenuSwitchFromButton(object sender)
        {
            return GetParentOfButton<MenuSelectionSwitch>(sender);
        }

        /// <summary>
        /// Single selection within one list: every MenuSelection of the panel holding the pressed
        /// item is cleared, then the pressed one is selected.
        /// </summary>
        private void OnStackItemSelected(object sender, RoutedEventArgs e)
        {
            MenuSelection selected = GetMenuSelectionFromButton(sender);
            StackPanel panel = GetParentOfButton<StackPanel>(sender);
            if (panel != null)
            {
                foreach (UIElement child in panel.Children)
                {
                    MenuSelection ms = child as MenuSelection;
                    if (ms != null)
                    {
                        ms.selected = false;
                    }
                }
            }
            if (selected != null)
            {
                selected.selected = true;
            }
        }

        #endregion

        #region slide menu

        /// <summary>
        /// The menus are disabled while a slide runs, so a second tap cannot start another slide;
        /// they are enabled again when the slide completes.
        /// </summary>
        private void EnableMenus(bool enable)
        {
            UserControl[] menus = { menu1, menu2, menu3, menu4, menu5, menu6, menu7, menu8, menu9 };
            foreach (UserControl menu in menus)
            {
                if (menu != null)
                {
                    menu.IsEnabled = enable;
                }
            }
        }

        private void OnStoryBoardComplete(object sender, EventArgs e)
        {
            EnableMenus(true);
        }

        /// <summary>
        /// Slides a sub-menu in from the right, over the one shown.
        /// </summary>
        private void SlideLeft(UserControl menu)
        {
            EnableMenus(false);
            storyBoardComplete = OnStoryBoardComplete;
            menuSlide.SlideLeft(menu, storyBoardComplete);
        }

        /// <summary>
        /// Slides back to a menu of a lower level.
        /// </summary>
        private void SlideRight(UserControl menu)
        {
            EnableMenus(false);
            storyBoardComplete = OnStoryBoardComplete;
            menuSlide.SlideRight(menu, storyBoardComplete);
        }

        private void OnBackButtonToMenu2(object sender, RoutedEventArgs e)
        {
            SlideRight(menu2);
        }

        private void OnBackButtonToMenu3(object sender, RoutedEventArgs e)
        {
            SlideRight(menu3);
        }

        private void OnBackButtonToMenu4(object sender, RoutedEventArgs e)
        {
            SlideRight(menu4);
        }

        private void OnBackButtonToMenu5(object sender, RoutedEventArgs e)
        {
            SlideRight(menu5);
        }

        private void OnBackButtonToMenu6(object sender, RoutedEventArgs e)
        {
            SlideRight(menu6);
        }

        private void OnBackButtonToMenu7(object sender, RoutedEventArgs e)
        {
            SlideRight(menu7);
        }

        private void OnBackButtonToMenu8(object sender, RoutedEventArgs e)
        {
            SlideRight(menu8);
        }

        #endregion

        private void HomeButton_Click(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(MyViews.VIEW_HOME);
        }

        /// <summary>
        /// Leaving the screen takes the language handler off the App event, so the App no longer
        /// holds this view.
        /// </summary>
        private void OnSettingsViewUnloaded(object sender, RoutedEventArgs e)
        {
            pApp.ChangeLanguageEvent -= changeLanguageEvent;
        }

        #region printer settings

        private void OnPrinterSettings(object sender, RoutedEventArgs e)
        {
            menu2 = new ListMenuView("PRINTER_SETTINGS");
            ListMenuView lmv = menu2 as ListMenuView;
            BindTextBlock(lmv.title, "printerSettingString");

            MenuSelection printerSetup = new MenuSelection();
            printerSetup.title.Text = Properties.Resources.PrinterSetupString;
            printerSetup.hitButton.Click += OnStackItemSelected;
            printerSetup.hitButton.Click += OnSelectPrinter;
            lmv.scrollerPanel.Children.Add(printerSetup);

            MenuSelection installPrinter = new MenuSelection();
            installPrinter.title.Text = Properties.Resources.InstallNewPrinterString;
            installPrinter.OnwardArrow.Visibility = Visibility.Visible;
            installPrinter.hitButton.Click += OnStackItemSelected;
            installPrinter.hitButton.Click += OnInstallNewPrinter;
            lmv.scrollerPanel.Children.Add(installPrinter);

            MenuSelectionSwitch monitoring = new MenuSelectionSwitch();
            monitoring.SetTitleText(Properties.Resources.PrinterMonitoringString + ": ", MaxSwitchTextSize, true, true);
            monitoring.SetSwitch(pApp.appSettings.printerStatusMonitoring);
            monitoring.hitButton.Click += OnPrinterMonitoringSwitch;
            lmv.scrollerPanel.Children.Add(monitoring);

            MenuSelection maintenance = new MenuSelection();
            maintenance.title.Text = Properties.Resources.PrinterMaintenanceString;
            maintenance.OnwardArrow.Visibility = Visibility.Visible;
            maintenance.hitButton.Click += OnStackItemSelected;
            maintenance.hitButton.Click += OnPrinterMaintenance;
            lmv.scrollerPanel.Children.Add(maintenance);

            menuSlide.SetFirstMenu(menu2);
        }

        /// <summary>
        /// The timers are stopped while the printer list is open. A printer chosen there becomes
        /// the app's printer and the search for it starts; its maintenance functions are read
        /// again.
        /// </summary>
        private void OnSelectPrinter(object sender, RoutedEventArgs e)
        {
            SelectPrinterDialog dialog = new SelectPrinterDialog(true);
            pApp.TimersStop();
            dialog.ShowDialog();
            pApp.TimersStart();

            if (dialog.GetDiaRes())
            {
                lastSelectedPrinter = dialog.GetSelected();
                printerMaintenanceSupportSet = false;
                pApp.SetPrinterSpooler(lastSelectedPrinter, true);
            }
        }

        /// <summary>
        /// The printer models the program has drivers for. A model picked there is installed on a
        /// port chosen in InstallPrinterSelectPort: a USB port or a network one (which may be new).
        /// </summary>
        private void OnInstallNewPrinter(object sender, RoutedEventArgs e)
        {
            List<string> models = new List<string>();
            List<string> drivers = new List<string>();
            pApp.GetPrinterDriverList(models, drivers);

            menu3 = new ListMenuView("PRINTER_SETTINGS");
            ListMenuView lmv = menu3 as ListMenuView;
            lmv.title.Text = Properties.Resources.InstallNewPrinterString;
            lmv.BackButton.Visibility = Visibility.Visible;
            lmv.BackButton.hitButton.Click += OnBackButtonToMenu2;

            for (int i = 0; i < models.Count; i++)
            {
                MenuSelection model = new MenuSelection();
                model.title.Text = models[i];
                model.dataTextStr = models[i];
                model.dataTextStr2 = drivers[i];
                model.OnwardArrow.Visibility = Visibility.Visible;
                model.hitButton.Click += OnStackItemSelected;
                model.hitButton.Click += OnInstallPrinterModel;
                lmv.scrollerPanel.Children.Add(model);
            }
            SlideLeft(menu3);
        }

        /// <summary>
        /// The kind of port for the model picked; each item carries the model and its driver.
        /// </summary>
        private void OnInstallPrinterModel(object sender, RoutedEventArgs e)
        {
            MenuSelection model = GetMenuSelectionFromButton(sender);

            menu4 = new ListMenuView("PRINTER_SETTINGS");
            ListMenuView lmv = menu4 as ListMenuView;
            lmv.title.Text = model.dataTextStr + ": " + Properties.Resources.PortString;
            lmv.BackButton.Visibility = Visibility.Visible;
            lmv.BackButton.hitButton.Click += OnBackButtonToMenu3;

            foreach (bool usb in new[] { true, false })
            {
                MenuSelection portType = new MenuSelection();
                portType.title.Text = usb ? Properties.Resources.UsbString : Properties.Resources.NetworkString;
                portType.dataTextStr = model.dataTextStr;
                portType.dataTextStr2 = model.dataTextStr2;
                portType.Tag = usb;
                portType.hitButton.Click += OnStackItemSelected;
                portType.hitButton.Click += OnInstallPrinterOnPort;
                lmv.scrollerPanel.Children.Add(portType);
            }
            SlideLeft(menu4);
        }

        private void OnInstallPrinterOnPort(object sender, RoutedEventArgs e)
        {
            MenuSelection portType = GetMenuSelectionFromButton(sender);
            InstallPrinterSelectPort dialog = new InstallPrinterSelectPort((bool)portType.Tag);
            pApp.TimersStop();
            dialog.ShowDialog();
            pApp.TimersStart();

            if (dialog.GetDiaRes() && !string.IsNullOrEmpty(dialog.currentPortName))
            {
                pApp.InstallPrinter(portType.dataTextStr, dialog.currentPortName, portType.dataTextStr2);
            }
        }

        private void OnPrinterMonitoringSwitch(object sender, RoutedEventArgs e)
        {
            MenuSelectionSwitch monitoring = GetMenuSwitchFromButton(sender);
            if (monitoring != null)
            {
                pApp.SetPrinterStatusMonitoring(monitoring.onSwitch.on);
            }
        }

        /// <summary>
        /// The maintenance functions are read from the printer, so a printer status query still
        /// running is waited for first, checking once a second with the timers halted.
        /// </summary>
        private void OnPrinterMaintenance(object sender, RoutedEventArgs e)
        {
            if (pApp.HaltTimers())
            {
                waitForPrinterTimer = new DispatcherTimer();
                waitForPrinterTimer.Interval = new TimeSpan(0, 0, 1);
                waitForPrinterTimer.Tick += OnWaitForPrinter;
                waitForPrinterTimer.Start();
            }
            else
            {
                ShowPrinterMaintenanceMenu();
            }
        }

        private void OnWaitForPrinter(object sender, EventArgs e)
        {
            if (pApp.IsGettingPrinterStatus())
            {
                return;
            }
            waitForPrinterTimer.Stop();
            waitForPrinterTimer.Tick -= OnWaitForPrinter;
            ShowPrinterMaintenanceMenu();
        }

        /// <summary>
        /// Lists the maintenance jobs the printer supports; each opens the maintenance dialog for
        /// its job.
        /// </summary>
        private void ShowPrinterMaintenanceMenu()
        {
            if (!printerMaintenanceSupportSet)
            {
                printerMaintenanceSupportSet = TaltaDor.MfpPrinter_AquireIvecMaintenanceInfo(out supportsRegular, out supportsDeep, out supportsChoke, out supportsNozzleCheck, out supportsAutoRegistration, out supportsimpleAutoRegistration, out supportsCalibration, out supportsAutoRegistrationDetail, out supportsLFAdjust);
            }
            pApp.TimersStart();

            menu3 = new ListMenuView("PRINTER_SETTINGS");
            ListMenuView lmv = menu3 as ListMenuView;
            lmv.title.Text = Properties.Resources.PrinterMaintenanceString;
            lmv.BackButton.Visibility = Visibility.Visible;
            lmv.BackButton.hitButton.Click += OnBackButtonToMenu2;

            if (printerMaintenanceSupportSet)
            {
                AddPrinterMaintenanceItem(lmv, supportsRegular, Properties.Resources.RegularCleaningString, PRINTER_MAINTENANCE_TYPE.CLEANING_REGULAR);
                AddPrinterMaintenanceItem(lmv, supportsDeep, Properties.Resources.DeepCleaningString, PRINTER_MAINTENANCE_TYPE.CLEANING_DEEP);
                AddPrinterMaintenanceItem(lmv, supportsChoke, Properties.Resources.SystemCleaningString, PRINTER_MAINTENANCE_TYPE.CLEANING_CHOKE);
                AddPrinterMaintenanceItem(lmv, supportsNozzleCheck, Properties.Resources.NozzleCheckPatternString, PRINTER_MAINTENANCE_TYPE.MAINTENANCE_NOZZLE_CHECK);
                AddPrinterMaintenanceItem(lmv, supportsAutoRegistration, Properties.Resources.autoRegistrationAdjustmentString, PRINTER_MAINTENANCE_TYPE.MAINTENANCE_AUTO_REGISTRATION);
                AddPrinterMaintenanceItem(lmv, supportsimpleAutoRegistration, Properties.Resources.simpleAutoRegistrationAdjustmentString, PRINTER_MAINTENANCE_TYPE.SIMPLE_AUTO_REGISTRATION);
                AddPrinterMaintenanceItem(lmv, supportsAutoRegistrationDetail, Properties.Resources.autoRegistrationDetailString, PRINTER_MAINTENANCE_TYPE.AUTO_REGISTRATION_DETAIL);
                AddPrinterMaintenanceItem(lmv, supportsCalibration, Properties.Resources.CalibrateString, PRINTER_MAINTENANCE_TYPE.CALIBRATION);
                AddPrinterMaintenanceItem(lmv, supportsLFAdjust, Properties.Resources.LineFeedAdjustString, PRINTER_MAINTENANCE_TYPE.LF_ADJUST);
            }
            else
            {
                MenuTextBlock mtb = new MenuTextBlock();
                mtb.TBlock.Text = Properties.Resources.FailedToConnectToPrinterString;
                lmv.scrollerPanel.Children.Add(mtb);
            }

            SlideLeft(menu3);
        }

        /// <summary>
        /// dataTextStr carries the job's PRINTER_MAINTENANCE_TYPE value.
        /// </summary>
        private void AddPrinterMaintenanceItem(ListMenuView lmv, bool supported, string title, PRINTER_MAINTENANCE_TYPE type)
        {
            if (supported)
            {
                MenuSelection ms = new MenuSelection();
                ms.title.Text = title;
                ms.dataTextStr = ((int)type).ToString();
                ms.hitButton.Click += OnStackItemSelected;
                ms.hitButton.Click += OnPrinterMaintenanceSelected;
                lmv.scrollerPanel.Children.Add(ms);
            }
        }

        private void OnPrinterMaintenanceSelected(object sender, RoutedEventArgs e)
        {
            MenuSelection ms = GetMenuSelectionFromButton(sender);
            int type;
            if (ms != null && int.TryParse(ms.dataTextStr, out type))
            {
                PrinterSettingsIvecMaintenanceActive dialog = new PrinterSettingsIvecMaintenanceActive((PRINTER_MAINTENANCE_TYPE)type);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Switches the printer help entries of the home screen on or off.
        /// </summary>
        private void OnAllowPrinterHelp(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.allowPrinterHelp = !pApp.appSettings.allowPrinterHelp;
            pApp.ShowPrinterHelpAllowedChanged();
        }

        #endregion

        #region accounting

        /// <summary>
        /// The accounting switch and, for each accounting field, whether the user is asked for it
        /// before a job.
        /// </summary>
        private void OnAccountingSelected(object sender, RoutedEventArgs e)
        {
            menu3 = new ListMenuView("SETTINGS");
            ListMenuView lmv = menu3 as ListMenuView;
            lmv.title.Text = Properties.Resources.AccountingString;
            lmv.BackButton.Visibility = Visibility.Visible;
            lmv.BackButton.hitButton.Click += OnBackButtonToMenu2;

            MenuSelectionSwitch accounting = new MenuSelectionSwitch();
            accounting.SetTitleText(Properties.Resources.AccountingString + ": ", MaxSwitchTextSize, true, true);
            accounting.SetSwitch(pApp.appSettings.accountingOn);
            accounting.hitButton.Click += OnAccountingSwitch;
            lmv.scrollerPanel.Children.Add(accounting);

            AddAccountingFieldSwitch(lmv, Properties.Resources.AccountIDString, pApp.appSettings.accountingAccountIDOn, "ACCOUNT_ID");
            AddAccountingFieldSwitch(lmv, Properties.Resources.DepartmentString, pApp.appSettings.accountingDepartmentOn, "DEPARTMENT");
            AddAccountingFieldSwitch(lmv, Properties.Resources.ProjectNumberString, pApp.appSettings.accountingProjectNumberOn, "PROJECT_NUMBER");
            AddAccountingFieldSwitch(lmv, Properties.Resources.OrderNumberString, pApp.appSettings.accountingOrderNumberOn, "ORDER_NUMBER");
            AddAccountingFieldSwitch(lmv, Properties.Resources.CustomerIDString, pApp.appSettings.accountingCustomerIDOn, "CUSTOMER_ID");
            AddAccountingFieldSwitch(lmv, Properties.Resources.JobNumberString, pApp.appSettings.accountingJobNumberOn, "JOB_NUMBER");
            AddAccountingFieldSwitch(lmv, Properties.Resources.CommentString, pApp.appSettings.accountingCommentOn, "COMMENT");

            SlideLeft(menu3);
        }

        /// <summary>
        /// dataTextStr names the field the switch stands for.
        /// </summary>
        private void AddAccountingFieldSwitch(ListMenuView lmv, string title, bool on, string field)
        {
            MenuSelectionSwitch fieldSwitch = new MenuSelectionSwitch();
            fieldSwitch.SetTitleText(title + ": ", MaxSwitchTextSize, true, true);
            fieldSwitch.SetSwitch(on);
            fieldSwitch.dataTextStr = field;
            fieldSwitch.hitButton.Click += OnAccountingFieldSwitch;
            lmv.scrollerPanel.Children.Add(fieldSwitch);
        }

        private void OnAccountingSwitch(object sender, RoutedEventArgs e)
        {
            MenuSelectionSwitch accounting = GetMenuSwitchFromButton(sender);
            if (accounting != null)
            {
                pApp.appSettings.accountingOn = accounting.onSwitch.on;
                settingsViewData.accountingOn = pApp.BooltoOnOffStr(pApp.appSettings.accountingOn);
            }
        }

        private void OnAccountingFieldSwitch(object sender, RoutedEventArgs e)
        {
            MenuSelectionSwitch fieldSwitch = GetMenuSwitchFromButton(sender);
            if (fieldSwitch == null)
            {
                return;
            }
            bool on = fieldSwitch.onSwitch.on;
            switch (fieldSwitch.dataTextStr)
            {
                case "ACCOUNT_ID":
                    pApp.appSettings.accountingAccountIDOn = on;
                    break;
                case "DEPARTMENT":
                    pApp.appSettings.accountingDepartmentOn = on;
                    break;
                case "PROJECT_NUMBER":
                    pApp.appSettings.accountingProjectNumberOn = on;
                    break;
                case "ORDER_NUMBER":
                    pApp.appSettings.accountingOrderNumberOn = on;
                    break;
                case "CUSTOMER_ID":
                    pApp.appSettings.accountingCustomerIDOn = on;
                    break;
                case "JOB_NUMBER":
                    pApp.appSettings.accountingJobNumberOn = on;
                    break;
                case "COMMENT":
                    pApp.appSettings.accountingCommentOn = on;
                    break;
            }
        }

        #endregion

        #region general preferences

        /// <summary>
        /// The preview, batch mode and keep-preview defaults that each new job starts from.
        /// </summary>
        private void OnGeneralPreferences(object sender, RoutedEventArgs e)
        {
            menu3 = new ListMenuView("PROGRAM_SETTINGS");
            ListMenuView lmv = menu3 as ListMenuView;
            BindTextBlock(lmv.title, "prefsString");
            lmv.BackButton.Visibility = Visibility.Visible;
            lmv.BackButton.hitButton.Click += OnBackButtonToMenu2;

            previewOn = new MenuSelectionSwitch();
            previewOn.SetTitleText(Properties.Resources.PreviewString + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);
            previewOn.SetSwitch(pApp.appSettings.defaultPreviewModeOn);
            previewOn.hitButton.Click += OnDefaultPreviewSwitch;
            lmv.scrollerPanel.Children.Add(previewOn);

            batchOn = new MenuSelectionSwitch();
            batchOn.SetTitleText(Properties.Resources.BatchModeString + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);
            batchOn.SetSwitch(pApp.appSettings.defaultBatchModeOn);
            batchOn.hitButton.Click += OnDefaultBatchSwitch;
            lmv.scrollerPanel.Children.Add(batchOn);

            MenuSelectionSwitch keepPreview = new MenuSelectionSwitch();
            keepPreview.SetTitleText(Properties.Resources.KeepPreviewString + ": ", MaxSwitchTextSize, preferencesUSeOnOFFText, true);
            keepPreview.SetSwitch(pApp.appSettings.defaultKeepPreview);
            keepPreview.hitButton.Click += OnDefaultKeepPreviewSwitch;
            lmv.scrollerPanel.Children.Add(keepPreview);

            SlideLeft(menu3);
        }

        private void OnDefaultPreviewSwitch(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.defaultPreviewModeOn = previewOn.onSwitch.on;
        }

        private void OnDefaultBatchSwitch(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.defaultBatchModeOn = batchOn.onSwitch.on;
        }

        private void OnDefaultKeepPreviewSwitch(object sender, RoutedEventArgs e)
        {
            MenuSelectionSwitch keepPreview = GetMenuSwitchFromButton(sender);
            if (keepPreview != null)
            {
                pApp.appSettings.defaultKeepPreview = keepPreview.onSwitch.on;
            }
        }

        #endregion

        #region network, time and system

        /// <summary>
        /// Like the proxy and LDAP dialogs, the IP dialog is not modal: this view is disabled
        /// until the dialog enables it again on OK or Cancel.
        /// </summary>
        private void OnSystemIP(object sender, RoutedEventArgs e)
        {
            this.IsEnabled = false;
            SystemIPDialog dialog = new SystemIPDialog(this);
            dialog.Show();
        }

        private void OnChangePCName(object sender, RoutedEventArgs e)
        {
            ChangePCNameDia dialog = new ChangePCNameDia();
            pApp.TimersStop();
            dialog.ShowDialog();
            pApp.TimersStart();
        }

        private void OnJoinDomain(object sender, RoutedEventArgs e)
        {
            ShowJoinDomainDialog(true);
        }

        private void OnRemoveFromDomain(object sender, RoutedEventArgs e)
        {
            ShowJoinDomainDialog(false);
        }

        /// <summary>
        /// join true joins a domain, false leaves it; the dialog offers the reboot itself.
        /// </summary>
        private void ShowJoinDomainDialog(bool join)
        {
            JoinDomainDia dialog = new JoinDomainDia(join);
            pApp.TimersStop();
            dialog.ShowDialog();
            pApp.TimersStart();
        }

        private void OnDateTime(object sender, RoutedEventArgs e)
        {
            DateTimeDialogxaml dialog = new DateTimeDialogxaml();
            pApp.TimersStop();
            dialog.ShowDialog();
            pApp.TimersStart();
        }

        private void OnTimeZone(object sender, RoutedEventArgs e)
        {
            TimeZoneDialog dialog = new TimeZoneDialog();
            pApp.TimersStop();
            dialog.ShowDialog();
            pApp.TimersStart();
        }

        /// <summary>
        /// After a confirmation the app ends with the reset-system code, without saving the
        /// settings, and the system is put back to its factory state.
        /// </summary>
        private void OnFactoryResetButton(object sender, RoutedEventArgs e)
        {
            MessageDialog dialog = new MessageDialog(Properties.Resources.DoYouWishtorestoreSettingsString, true, true);
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                pApp.EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_RESET_SYSTEM, false);
            }
            else
            {
                MenuSelection selectedMenu = GetMenuSelectionFromButton(sender);
                if (selectedMenu != null)
                {
                    selectedMenu.selected = false;
                }
            }
        }

        /// <summary>
        /// After a confirmation the users and settings are saved for the reinstall and the app ends
        /// for the system update, as OnTestOne does; ReinstateSystem restores them afterwards.
        /// </summary>
        private void OnSystemRecovery(object sender, RoutedEventArgs e)
        {
            MessageDialog dialog = new MessageDialog(Properties.Resources.SystemUpdateRecoveryString, true, true);
            dialog.message.Text = Properties.Resources.TakesUpto20MinuatesString;
            dialog.message.Visibility = Visibility.Visible;
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                OnTestOne(sender, e);
            }
            else
            {
                MenuSelection selectedMenu = GetMenuSelectionFromButton(sender);
                if (selectedMenu != null)
                {
                    selectedMenu.selected = false;
                }
            }
        }

        #endregion
    }
}

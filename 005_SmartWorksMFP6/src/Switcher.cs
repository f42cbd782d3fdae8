/*
 * Routes the main window between pages using static state. One shared hardware bar page hosts the
 * mode views, while system settings screens and the preview page are created fresh and navigated
 * to directly. lastView and lastPageView record where the app is, so Switch(MyViews) can skip
 * navigation when the hardware bar is already shown and ReturnToLastView can go back. App timers
 * are stopped when settings or the preview open and restarted when a listed mode view is shown.
 * pageSwitcher must be set before any navigation, since every page change ends in its Navigate
 * call.
 */
using TELSALIA.Logic.TaskWrapper;
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Views;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6
{
    class Switcher 
    {
        /// <summary>
        /// Performs all navigation; Switch(UserControl) uses it without a null check.
        /// </summary>
        public static MainWindow pageSwitcher;

        public static void DisableGoButton()
        {
            if (hview != null) hview.DisableGoButton();
        }

        /// <summary>
        /// Maps a preset type to the function name the hardware bar takes; SCAN, LONG_SCAN and
        /// FADGI presets share "SCAN_TO_PC", and a type not listed leaves the button unchanged.
        /// </summary>
        public static void SetGoButtonStatus(PresetType func)
        {
            switch (func)
            {
                case PresetType.COPY_AND_ARCHIVE_PRESET:
                    SetGoButtonStatus("COPY_AND_ARCHIVE"); 
                    break;
                case PresetType.COPY_PRESET:
                    SetGoButtonStatus("COPY"); 
                    break;
                case PresetType.SCAN_PRESET:
                case PresetType.LONG_SCAN_PRESET:
                case PresetType.FADGI_PRESET:
                    SetGoButtonStatus("SCAN_TO_PC");
                    break;
                case PresetType.EDIT_PRESET:
                    SetGoButtonStatus("EDIT");
                    break;
                case PresetType.PRINT_PRESET:
                    SetGoButtonStatus("PRINT"); 
                    break;
            }
        }

        public static void SetGoButtonStatus(string func)
        {
            if (hview != null) hview.SetGoButtonStatus(func);
        }
        /// <summary>
        /// At most one preview page exists; it is non-null between SwichToPreview and ClosePreview.
        /// </summary>
        static PreviewView preview = null;
        /// <summary>
        /// Created once with the class and reused, so the hardware bar keeps its state across page
        /// changes.
        /// </summary>
        static HardwareBarView hview = new HardwareBarView();
        /// <summary>
        /// The last value passed to Switch(MyViews), used by ReturnToLastView and handed to the
        /// insert-target calibration screens; settings screens do not change it.
        /// </summary>
        static MyViews lastView = MyViews.VIEW_NO_VIEW;
        /// <summary>
        /// Set just before a return navigation so hview.SetCurrentView receives true;
        /// Switch(MyViews) clears it after each call.
        /// </summary>
        public static bool returning = false;
        /// <summary>
        /// Any value other than HARDWARE_BAR_VIEW makes the next Switch(MyViews) with a listed view
        /// navigate back to the hardware bar page.
        /// </summary>
        private static MyPageViews lastPageView = MyPageViews.NO_VIEW;

        public static void SwichToSystemSettings(MyViews newView)
        {
            ((App)Application.Current).TimersStop();
            // Resetting this makes the next Switch(MyViews) with a listed view navigate back to
            // the hardware bar, even when it repeats lastView.
            lastPageView = MyPageViews.NO_VIEW;
            // Each case builds a new screen; for an unlisted value the timers are still stopped
            // and lastPageView reset, but the page stays as it is.
            switch (newView)
            {
                case MyViews.VIEW_SYSTEM_SETUP_LANGUAGE:
                    sytsemSetupView = new Views.SysSetupLanguage();
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_SYSTEM_SETUP_TIME_DATE:
                    sytsemSetupView = new Views.SysSetupDatTime();
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_SYSTEM_SETUP_TIME_ZONE:
                    sytsemSetupView = new Views.SysSetupTime();
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_SYSTEM_SETUP_IP:
                    sytsemSetupView = new Views.SysSetSytemIP();
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_SYSTEM_SETUP_PRINTER:
                    sytsemSetupView = new SysSetPrinter();
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_SYSTEM_SETUP_IMPORT_APP_SETTINGS:
                    sytsemSetupView = new Views.SysImportSettings(Views.SysImportSettings.ImportType.IMPORT_APP_SETTINGS);
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_SYSTEM_SETUP_IMPORT_USERS:
                    sytsemSetupView = new Views.SysImportSettings(Views.SysImportSettings.ImportType.IMPORT_USER_SETTINGS);
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_SYSTEM_SETUP_IMPORT_PRESETS:
                    sytsemSetupView = new Views.SysImportSettings(Views.SysImportSettings.ImportType.IMPORT_PRESET_SETINGS);
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_SYSTEM_SETUP_IMPORT_ALL:
                    sytsemSetupView = new Views.SysImportSettings(Views.SysImportSettings.ImportType.IMPORT_ALL_SETTINGS);
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_SETTINGS_HOME:
                    sytsemSetupView = new Views.SettingsView(true);
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_REINSTATE_SYSTEM_SETTINGS:
                    sytsemSetupView = new Views.ReinstateSettingsView();
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_DEFENDER_UPDATE:
                    sytsemSetupView = new Views.UpdateDefenderView();
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_SCANNER_CALIBRAION_THEN_IT8_PROFILE:
                    // FADGI_SETUP is treated by Switch(MyViews) like any other page that is not
                    // the hardware bar.
                    lastPageView = MyPageViews.FADGI_SETUP;
                    sytsemSetupView = new Views.ScannerCalibrationScreen("IT8_FADGI");
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_SCANNER_CALIBRAION_THEN_IT8_2_PROFILE:
                    lastPageView = MyPageViews.FADGI_SETUP;
                    sytsemSetupView = new Views.ScannerCalibrationScreen("IT8_2_FADGI");
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_SCANNER_CALIBRAION_THEN_DL1_PROFILE:
                    lastPageView = MyPageViews.FADGI_SETUP;
                    sytsemSetupView = new Views.ScannerCalibrationScreen("DL1_FADGI");
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_FADGI_CALIBRATION_SELECTION:
                    lastPageView = MyPageViews.FADGI_SETUP;
                    sytsemSetupView = new Views.FADGICalibationTypeSelection();
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_DL1_CALIBRATE_INSERT_TARGET:
                    lastPageView = MyPageViews.FADGI_SETUP;
                    // The insert-target screens get lastView, the last value passed to
                    // Switch(MyViews), while the scan screens below are given VIEW_SETTINGS_HOME
                    // instead.
                    sytsemSetupView = new Views.FADGICalibrateScreen1(lastView, "DL1_FADGI");
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_IT8_CALIBRATE_INSERT_TARGET:
                    lastPageView = MyPageViews.FADGI_SETUP;
                    sytsemSetupView = new Views.FADGICalibrateScreen1(lastView, "IT8_FADGI"); ;
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_IT8_2_CALIBRATE_INSERT_TARGET:
                    lastPageView = MyPageViews.FADGI_SETUP;
                    sytsemSetupView = new Views.FADGICalibrateScreen1(lastView, "IT8_2_FADGI"); ;
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_IT8_2_CALIBRATE_FADGI_SCAN:
                    lastPageView = MyPageViews.FADGI_SETUP;
                    sytsemSetupView = new Views.FADGICalibrateScreen2Scan(MyViews.VIEW_SETTINGS_HOME, "IT8_2_FADGI");
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_DL1_CALIBRATE_SCAN:
                    lastPageView = MyPageViews.FADGI_SETUP;
                    sytsemSetupView = new Views.FADGICalibrateScreen2Scan(MyViews.VIEW_SETTINGS_HOME, "DL1_FADGI");
                    Switch(sytsemSetupView);
                    break;
                case MyViews.VIEW_IT8_CALIBRATE_FADGI_SCAN:
                    lastPageView = MyPageViews.FADGI_SETUP;
                    sytsemSetupView = new Views.FADGICalibrateScreen2Scan(MyViews.VIEW_SETTINGS_HOME, "IT8_FADGI");
                    Switch(sytsemSetupView);
                    break;
            }
        }

        public static void SwichToPreview(ManagedTask managedTask, bool scanned)
        {
            lastPageView = MyPageViews.PREVIEW_VIEW;
            App app = (App)Application.Current;
            app.TimersStop();

            // Closing the old preview first removes its handlers from the App events, so the new
            // page's handlers are not added next to stale ones.
            if (preview != null)
            {
                ClosePreview();
            }

            preview = new PreviewView();
            app.SetPrinterTimerActive(false);

            Switch(preview);

            // Handlers are attached after navigation; ClosePreview detaches these same two, so
            // each attach here needs a matching detach there.
            app.previewNextPageEvent += preview.PreviewNextPage;
            app.updatePreview += preview.UpdatePreview;
            preview.SetMagagedTask(managedTask, scanned);

            preview.filterSettingsChange = false;           // Don't allow filter settings until image has been changed

            preview.imageChanged = false;

        }

        /// <summary>
        /// Runs at the start of every Switch(MyViews), so leaving the preview by switching views
        /// also unsubscribes it; with no preview open it does nothing.
        /// </summary>
        public static void ClosePreview()
        {
            if (preview != null)
            {
                App app = (App)Application.Current;
                app.updatePreview -= preview.UpdatePreview;
                app.previewNextPageEvent -= preview.PreviewNextPage;
                preview.ClosePreview();
                preview = null;
            }
        }

        public static void SetPrinterErrorHelpPage(String address)
        {
            hview.SetPrinterErrorHelpPage(address);
        }

        public static void SetPrinterName(string printerName)
        {
            if (hview != null) hview.SetPrinterName(printerName);
        }

        public static void SetScannerName(string name)
        {
            if (hview != null) hview.SetScannerName(name);
        }

        public static void Switch(UserControl newPage)
        {
            // Throws if pageSwitcher has not been assigned yet.
            pageSwitcher.Navigate(newPage);
        }

        public static HardwareBarView GetHardwareBarView()
        {
            return hview;
        }

        /// <summary>
        /// The next Switch(MyViews) then compares against VIEW_NO_VIEW, so the same-view skip
        /// cannot apply to any real view.
        /// </summary>
        public static void ResetLastView()
        {
            lastView = MyViews.VIEW_NO_VIEW;
        }

        public static void ReturnToLastView()
        {
            // If lastView is still VIEW_NO_VIEW, the switch below only closes the preview, because
            // that value is not in the listed cases.
            returning = true;
            Switch(lastView);
        }

        public static void ReturnToHome()
        {
            returning = true;
            Switch(MyViews.VIEW_HOME);
        }

        private static UserControl sytsemSetupView;

        /// <summary>
        /// Any preview is closed first. Only the listed views restart the timers and update the
        /// hardware bar; other values just record lastView. A repeat of the same view is skipped
        /// unless the previous page was not the hardware bar.
        /// </summary>
        public static void Switch(MyViews view)
        {
            // Example: with HOME shown on the hardware bar, Switch(HOME) finds lastView equal to
            // view and lastPageView equal to HARDWARE_BAR_VIEW, so only this close runs; after a
            // preview, lastPageView is PREVIEW_VIEW and the same call restarts timers and
            // navigates to hview.
            ClosePreview();

            if (lastView != view || lastPageView != MyPageViews.HARDWARE_BAR_VIEW)                // Only switch if going back to previous hardware bar view if we were at another page
            {
                switch (view)
                {
                    case MyViews.VIEW_HOME:
                    case MyViews.VIEW_HOME_FORCED:
                    case MyViews.VIEW_SCAN_TO_FILE:
                    case MyViews.VIEW_SCAN_TO_FADGI:
                    case MyViews.VIEW_SCAN_TO_PRINT:
                    case MyViews.VIEW_COPY_AND_ARCHIVE:
                    case MyViews.VIEW_PRINT_FILE:
                    case MyViews.VIEW_SETTINGS_HOME:
                    case MyViews.VIEW_HELP:
                    case MyViews.VIEW_PRINTERS_UI:
                    case MyViews.VIEW_PRINTER_ERROR_HELP:
                    case MyViews.VIEW_PRINTER_HELP:
                        ((App)Application.Current).TimersStart();
                        hview.SetCurrentView(view, returning);
                        // Navigation happens only when another page is on screen; moving between
                        // mode views just updates the hardware bar in place.
                        if (lastPageView != MyPageViews.HARDWARE_BAR_VIEW) Switch(hview);
                        lastPageView = MyPageViews.HARDWARE_BAR_VIEW;
                        break;
                }
            }
            // Recorded even when the switch was skipped or the view is not listed, so
            // ReturnToLastView targets whatever was asked for last.
            lastView = view;
            returning = false;
        }
    }
}

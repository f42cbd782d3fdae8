/*
 * Shows a window for exporting usage logs and setting up automatic log emails. The constructor
 * fills the user list, the time-span list and the frequency list, then wires the buttons.
 * `startDate` and `endDate` are set by `UpdateStartEnd` (preset spans) or by `OnCustomDate`
 * (picked dates). `OnExportLogs` passes them to a new `LogFiles`, which writes the logs to a file
 * or sends them by email. OK stores the auto-email switch and frequency in `app.appSettings`. OK
 * and Cancel both restart the app timers before closing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for LogView.xaml
    /// </summary>
    public partial class LogView : Window
    {
        /// <summary>
        /// Index 0 holds the all-users entry, so a later index i names `app.users.usersList[i -
        /// 1]`.
        /// </summary>
        List<string> UsersList = new List<string>();
        /// <summary>
        /// Read once when the window is built, so every preset range is measured from the moment
        /// the window opened, not from when the user clicks.
        /// </summary>
        DateTime now = DateTime.Now;
        DateTime startDate;
        DateTime endDate;
        /// <summary>
        /// Zero-based day-of-year of the range ends, kept in ascending order by `UpdateStartEnd`.
        /// </summary>
        int startDayIndex;
        int endDayIndex;
        LogFiles logfile = new LogFiles();

        public LogView()
        {
            InitializeComponent();

            logfile.Init();

            App app = (App)Application.Current;

            // `OnExportLogs` relies on the all-users entry being at index 0.
            UsersList.Add(SmartWorks_MFP6.Properties.Resources.AllUsersString);
            for (int i = 0; i < app.users.usersList.Count; i++)
            {
                UsersList.Add(app.users.usersList[i].name);
            }
            UserCombo.ItemsSource = UsersList;
            UserCombo.SelectedIndex = 0;
            // The handler is attached after `SelectedIndex` is set, so the initial selection does
            // not fire it.
            UserCombo.SelectionChanged += OnSelectionChanged;

            List<string> timeSpanList = new List<string>();
            timeSpanList.Add(SmartWorks_MFP6.Properties.Resources.TodayString);
            timeSpanList.Add(SmartWorks_MFP6.Properties.Resources.ThisWeekString);
            timeSpanList.Add(SmartWorks_MFP6.Properties.Resources.ThisMonthString);
            timeSpanList.Add(SmartWorks_MFP6.Properties.Resources.ThisYearString);
            timeSpanList.Add(SmartWorks_MFP6.Properties.Resources.CustomSting);
            TimeCombo.ItemsSource = timeSpanList;
            TimeCombo.SelectedIndex = 0;
            TimeCombo.SelectionChanged += OnTimeSpanChange;
         
            // Needs `TimeCombo` to have a selected item, which the line setting `SelectedIndex =
            // 0` above guarantees; this starts the dates as today.
            UpdateStartEnd();


            okButton.hitButton.Click += OnOk;
            okButton.title.Text = SmartWorks_MFP6.Properties.Resources.OkString;
            cancelButton.hitButton.Click += OnCancelButton;
            cancelButton.title.Text = SmartWorks_MFP6.Properties.Resources.CancelString;
            exportButton.hitButton.Click += OnSendLogsToFile;
            exportButton.title.Text = SmartWorks_MFP6.Properties.Resources.ExportString;
            sendButton.hitButton.Click += OnSendToEmailLogs;
            sendButton.title.Text = SmartWorks_MFP6.Properties.Resources.EmailString;
            CustomDateButton.hitButton.Click += OnCustomDate;
            CustomDateButton.title.Text = SmartWorks_MFP6.Properties.Resources.SelectDatesString;
            // Shown only while the custom time span is selected; see `OnTimeSpanChange`.
            CustomDateButton.Visibility = Visibility.Hidden;

            EmailSettingsButton.title.Text = SmartWorks_MFP6.Properties.Resources.EmailSettingsString;

            AutoEmailSwitch.title.Text = SmartWorks_MFP6.Properties.Resources.AutoSendEmailString +": ";
            List<string> frequencyList = new List<string>();
            frequencyList.Add(SmartWorks_MFP6.Properties.Resources.DailyString);
            frequencyList.Add(SmartWorks_MFP6.Properties.Resources.WeeklyString);
            frequencyList.Add(SmartWorks_MFP6.Properties.Resources.MonthlyString);
            FrequencyCombo.ItemsSource = frequencyList;
            // The stored frequency is a list index: 0 daily, 1 weekly, 2 monthly, matching the
            // order of `frequencyList`.
            FrequencyCombo.SelectedIndex = app.appSettings.LogEmailInfoFrequency;
            AutoEmailSwitch.SetSwitch(app.appSettings.AutoEmailLogs);
            EmailSettingsButton.hitButton.Click += OnEmailSettings;
        }

        private void OnSendLogsToFile(object sender, RoutedEventArgs e)
        {
            OnExportLogs(false);
        }

        private void OnSendToEmailLogs(object sender, RoutedEventArgs e)
        {
            OnExportLogs(true);
        }
        
        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            // OnShowUsageLogs stopped the timers; they run again however the window is left.
            ((App)Application.Current).TimersStart();
            this.Close();
        }

        private void OnEmailSettings(object sender, RoutedEventArgs e)
        {
            InfoEmailSettingsDialog dialog = new InfoEmailSettingsDialog();
            // The window is hidden while the modal settings dialog runs and shown again once it
            // returns.
            this.Hide();
            dialog.ShowDialog();
            this.Visibility = Visibility.Visible;
        }

        bool CheckEmailSettings()
        {
            App app = (App)Application.Current;
            return app.CheckInfoEmailSettings(true);
        }

        void OnExportLogs(bool useEmail)
        {
            App app = (App)Application.Current;
            // The email check runs first, so a failed check returns before the window is disabled
            // or the wait window is shown.
            if (useEmail && !app.CheckInfoEmailSettings(true))
            {
                return;
            }
            // The window is disabled during the synchronous export and enabled again after `wait`
            // closes.
            this.IsEnabled = false;
            WaitWindow wait = new WaitWindow();
            wait.Label1.Content = SmartWorks_MFP6.Properties.Resources.PleaseWaitString;
            wait.Show();
            
            app.UpdatePrinterAccountingInfo();

            LogFiles sendLogs = new LogFiles();
            // Index 0 is the all-users entry, which is sent with `true` and an empty name; any
            // other index sends the selected user name.
            if (UserCombo.SelectedIndex == 0)
            {
                sendLogs.ExportLogDataForUser(true, "", startDate, endDate, useEmail, true);
            }
            else
            {
                sendLogs.ExportLogDataForUser(false, UserCombo.SelectedItem.ToString(), startDate, endDate, useEmail, true);
            }

            wait.Close();
            this.IsEnabled = true;
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            bool closeWindow = true;

            App app = (App)Application.Current;
            // With auto-email off, the email settings are not checked and the window always
            // closes.
            if (AutoEmailSwitch.onSwitch.on)
            {
                // A failed check leaves the window open and the stored settings unchanged.
                closeWindow = CheckEmailSettings();
            }

            if (closeWindow)
            {
                app.appSettings.UseLogInfoToEmail = AutoEmailSwitch.onSwitch.on;
                app.appSettings.AutoEmailLogs = AutoEmailSwitch.onSwitch.on;
                app.appSettings.LogEmailInfoFrequency = FrequencyCombo.SelectedIndex;
                app.TimersStart();
                this.Close();
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void OnCustomDate(object sender, RoutedEventArgs e)
        {
            // The timers are stopped only while the modal date picker is open.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                delegate ()
                {
                    SelectDates dialog = new SelectDates();
                    dialog.Init(startDate, endDate);
                    App app = (App)Application.Current;
                    app.TimersStop();
                    dialog.ShowDialog();
                    app.TimersStart();
                    DateTime start, end;

                    if (dialog.GetDataInfo(out start, out end))
                    {
                        // Setting index 4 (custom) fires `OnTimeSpanChange`, which shows the date
                        // button and returns without touching the dates.
                        TimeCombo.SelectedIndex = 4;
                        startDate = start;
                        endDate = end;
                        // Pushes the end to 23:59 of the picked day, so that day's entries fall
                        // inside the range.
                        endDate = endDate.AddHours(23);
                        endDate = endDate.AddMinutes(59);
                        // With custom selected, none of the preset branches match, so only the day
                        // indexes and the text are recomputed from the picked dates.
                        UpdateStartEnd();
                    }
                }));
        }

        private void PreviewMouseDownTimeCombo(object sender, MouseButtonEventArgs e)
        {
            // Clicking the custom item while it is already selected raises no `SelectionChanged`,
            // so `OnTimeSpanChange` is called directly to show the date button again.
            ComboBoxItem item = sender as ComboBoxItem;
            if ((item.Content.ToString() == SmartWorks_MFP6.Properties.Resources.CustomSting && (TimeCombo.SelectedItem.ToString() == SmartWorks_MFP6.Properties.Resources.CustomSting)))
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                       delegate ()
                       {
                           OnTimeSpanChange(TimeCombo, null);
                       }));
            }

        }
        private void OnTimeSpanChange(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            if (combo != null)
            {
                // The custom span only reveals the date button; the dates change once
                // `OnCustomDate` gets dates from the picker.
                if (combo.SelectedItem.ToString() == SmartWorks_MFP6.Properties.Resources.CustomSting)
                {
                    CustomDateButton.Visibility = Visibility.Visible;
                    return;
                }
                CustomDateButton.Visibility = Visibility.Hidden;
                UpdateStartEnd();
            }
        }

        void UpdateStartEnd()
        {
            #region Update Date
            // Each preset branch compares the selected text with a resource string; if none
            // matches, as with custom, the dates are left as they are.
            if (TimeCombo.SelectedItem.ToString() == SmartWorks_MFP6.Properties.Resources.TodayString)
            {
                startDate = new DateTime(now.Year, now.Month, now.Day);
                endDate = new DateTime(now.Year, now.Month, now.Day);
                endDate = endDate.AddHours(23);
                endDate = endDate.AddMinutes(59);
            }

            if (TimeCombo.SelectedItem.ToString() == SmartWorks_MFP6.Properties.Resources.ThisWeekString)
            {

                int dayOfWeek = (int)now.DayOfWeek - 1; //returns 0 for Sunday, 1 for Monday, ..
                // Shifts the count so Monday is 0 and Sunday is 6. On a Wednesday, `dayOfWeek` is
                // 2: the start is Monday and the end is Sunday at 23:59. On a Sunday, `dayOfWeek`
                // is 6, so the start is six days back.
                if (dayOfWeek < 0) dayOfWeek = 6;

                startDate = new DateTime(now.Year, now.Month, now.Day);
                endDate = new DateTime(now.Year, now.Month, now.Day);
                startDate = startDate.AddDays(0 - dayOfWeek);
                endDate = endDate.AddDays(6 - dayOfWeek);
                endDate = endDate.AddHours(23);
                endDate = endDate.AddMinutes(59);
            }

            if (TimeCombo.SelectedItem.ToString() == SmartWorks_MFP6.Properties.Resources.ThisMonthString)
            {
                startDate = new DateTime(now.Year, now.Month, 1);
                // The month and year ranges end at `now`, not at the end of the period.
                endDate = now;
            }

            if (TimeCombo.SelectedItem.ToString() == SmartWorks_MFP6.Properties.Resources.ThisYearString)
            {
                startDate = new DateTime(now.Year, 1, 1);
                endDate = now;
            }

            startDayIndex = startDate.DayOfYear - 1;
            endDayIndex = endDate.DayOfYear-1;
            // A range crossing a year end gives the earlier date a higher day index. For example,
            // Dec 30 gives 363 in a non-leap year and Jan 5 gives 4, so the two are swapped to 4
            // and 363.
            if (startDayIndex > endDayIndex)
            {
                int temp = endDayIndex;
                endDayIndex = startDayIndex;
                startDayIndex = temp;
            }
            
            startEndText.Text = SmartWorks_MFP6.Properties.Resources.StartDateString + " " + startDate.ToString("dd-MM-yy");
            startEndText.Text += " " + SmartWorks_MFP6.Properties.Resources.EndDateString + " " + endDate.ToString("dd-MM-yy");
            startEndText.Text += " (" + SmartWorks_MFP6.Properties.Resources.DayString + "/" + SmartWorks_MFP6.Properties.Resources.MonthString + "/" + SmartWorks_MFP6.Properties.Resources.YearString+")";

            #endregion
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            double windowWidth = this.Width;
            // Centres the window only horizontally on the primary screen. For example, width 800
            // on a 1920 screen gives `Left` 560.
            this.Left = SystemParameters.PrimaryScreenWidth / 2 - windowWidth / 2;
        }
    }
}

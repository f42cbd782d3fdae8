/*
 * A WPF user control that lets the user either set the date and time by hand or switch on
 * automatic time. The constructor fills the year, month, hour and minute lists from the current
 * time plus the App's currentTimeOffset. The selection handlers keep the five date fields in step
 * with the lists, and year or month changes rebuild the day list. Loaded records the
 * automatic-time state twice: once as the starting value and once as the value the switch toggles.
 * SetSystemTimeDate acts only on the difference between the two. In manual mode it converts the
 * chosen time back to UTC and passes it to an elevated helper executable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Views;

public partial class DateTimeMenu : UserControl
{
    /// <summary>
    /// Holds the calendar year; its position in yearCombo is year - startyear, so 2025 is index 5.
    /// </summary>
    int year;

    int month;

    int day;

    int hour;

    int minute;

    /// <summary>
    /// Auto-time state captured at load, used to detect whether the user changed it.
    /// </summary>
    bool initialW32TimeActive;

    bool currentW32TimeActive;

    int startyear = 2020;

    DateTime now = DateTime.Now;

    App pApp = (App)Application.Current;

    public DateTimeMenu()
    {
        this.InitializeComponent();
        this.AutoTimeSwitch.title.Text = SmartWorks_MFP6.Properties.Resources.SetTimeAndDateAutomaticallyString + ": ";
        // Shifts machine time by the app-wide offset, so the lists show the time the app displays
        // rather than the raw clock.
        this.now += this.pApp.currentTimeOffset;
        this.year = this.now.Year;
        if (this.year < this.startyear)
        {
            this.year = this.startyear;
        }
        // All date fields are set before any SelectedIndex assignment, so BuildDayCombo, if
        // reached from a selection handler, sees a valid year and month.
        this.month = this.now.Month;
        this.day = this.now.Day;
        this.hour = this.now.Hour;
        this.minute = this.now.Minute;
        for (int y = this.startyear; y <= this.startyear + 50; y++)
        {
            this.yearCombo.Items.Add(y.ToString());
        }
        // Index 0 is startyear; the list covers 51 years, 2020 through 2070.
        this.yearCombo.SelectedIndex = this.year - this.startyear;
        for (int mo = 1; mo < 13; mo++)
        {
            this.monthCombo.Items.Add(mo.ToString());
        }
        this.monthCombo.SelectedIndex = this.month - 1;
        for (int h = 0; h <= 23; h++)
        {
            this.hourCombo.Items.Add(h.ToString());
        }
        // Hour and minute lists start at 0, so the index is the value itself.
        this.hourCombo.SelectedIndex = this.hour;
        for (int mi = 0; mi <= 59; mi++)
        {
            this.minuteCombo.Items.Add(mi.ToString());
        }
        this.minuteCombo.SelectedIndex = this.minute;
    }

    private void OnAutoSwitchClick(object sender, RoutedEventArgs e)
    {
        // Only the pending flag is flipped; nothing changes on the system until SetSystemTimeDate
        // runs.
        this.currentW32TimeActive = !this.currentW32TimeActive;
        this.SetDialogToAuto(this.currentW32TimeActive);
    }

    private void SetDialogToAuto(bool w32TimeActive)
    {
        if (!w32TimeActive)
        {
            this.dayCombo.IsEnabled = true;
            this.monthCombo.IsEnabled = true;
            this.yearCombo.IsEnabled = true;
            this.minuteCombo.IsEnabled = true;
            this.hourCombo.IsEnabled = true;
        }
        else
        {
            this.dayCombo.IsEnabled = false;
            this.monthCombo.IsEnabled = false;
            this.yearCombo.IsEnabled = false;
            this.minuteCombo.IsEnabled = false;
            this.hourCombo.IsEnabled = false;
        }
    }

    public void SetSystemTimeDate()
    {
        App pApp = (App)Application.Current;
        // Registration calls happen only on a transition, for example initial on and current off
        // unregisters, and on to on does nothing.
        if (this.currentW32TimeActive)
        {
            if (!this.initialW32TimeActive)
            {
                pApp.SetSystemtoGetTimeAutomatically();
            }
        }
        else
        {
            if (this.initialW32TimeActive)
            {
                pApp.UnregisterGetTimeAutomatically();
            }
            if (!this.currentW32TimeActive)
            {
                String inpath = Path.GetDirectoryName((Assembly.GetExecutingAssembly().Location)) + "\\MFPSystemSetup.exe";
                String[] argList = new string[6];
                DateTime dLocal = new DateTime(this.year, this.month, this.day, this.hour, this.minute, 0);
                // The offset added for display is removed again, for example 14:30 shown with a +1
                // h offset becomes 13:30, which is then converted to UTC with the machine time
                // zone.
                dLocal -= pApp.currentTimeOffset;
                DateTime dUTC = TimeZone.CurrentTimeZone.ToUniversalTime(dLocal);
                this.year = dUTC.Year;
                this.month = dUTC.Month;
                this.day = dUTC.Day;
                this.hour = dUTC.Hour;
                this.minute = dUTC.Minute;
                argList[0] = "-t";
                argList[1] = this.year.ToString();
                argList[2] = this.month.ToString();
                argList[3] = this.day.ToString();
                argList[4] = this.hour.ToString();
                argList[5] = this.minute.ToString();
                string argStr = String.Join(" ", argList);
                Process itemFiles = new Process();
                itemFiles.StartInfo.FileName = inpath;
                itemFiles.StartInfo.Arguments = argStr;
                itemFiles.StartInfo.CreateNoWindow = true;
                // Shell execute is required for the "runas" verb, which requests elevation for the
                // helper.
                itemFiles.StartInfo.UseShellExecute = true;
                itemFiles.StartInfo.RedirectStandardError = false;
                itemFiles.StartInfo.RedirectStandardOutput = false;
                itemFiles.StartInfo.Verb = "runas";
                try
                {
                    itemFiles.Start();
                    // Waits at most ten seconds; the helper's result is not checked.
                    itemFiles.WaitForExit(10000);
                }
                catch
                {
                    // Reached only if Start throws, such as when the executable is missing or
                    // elevation is refused.
                    SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog("Sys Time Failed", false, true);
                }
            }
        }
    }

    private void BuildDayCombo()
    {
        // Example: February 2024 gives 29 days; a day of 31 is clamped to 29 and selected at index
        // 28.
        int numdays = DateTime.DaysInMonth(year, month);
        dayCombo.Items.Clear();
        for (int i = 1; i <= numdays; i++)
        {
            dayCombo.Items.Add(i.ToString());
        }
        if (day > numdays)
        {
            day = numdays;
        }
        dayCombo.SelectedIndex = day - 1;
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // Both flags start equal, so SetSystemTimeDate does nothing to the auto setting unless the
        // switch is toggled.
        initialW32TimeActive = (currentW32TimeActive = pApp.IsAutoTimeOn());
        // The click handler is attached here, so toggling works only after Loaded has run.
        AutoTimeSwitch.hitButton.Click += new RoutedEventHandler(OnAutoSwitchClick);
        this.AutoTimeSwitch.SetSwitch(this.currentW32TimeActive);
        this.SetDialogToAuto(this.currentW32TimeActive);
    }

    private void yearCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        year = yearCombo.SelectedIndex + startyear;
        BuildDayCombo();
    }

    private void monthCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        month = monthCombo.SelectedIndex + 1;
        BuildDayCombo();
    }

    private void dayCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Clearing the items in BuildDayCombo leaves no selection (index -1); this guard keeps day
        // from becoming 0.
        if (dayCombo.SelectedIndex != -1)
        {
            day = dayCombo.SelectedIndex + 1;
        }
    }

    private void minuteCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        minute = minuteCombo.SelectedIndex;
    }

    private void hourCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        hour = hourCombo.SelectedIndex;
    }
}

/*
 * Builds the time-zone step of the system setup sequence. On load it asks tzutil.exe for the
 * current zone ID and for the full zone list. Each listed zone becomes a MenuSelection whose
 * stored ID is compared with the current one so the active zone starts highlighted. Clicking an
 * entry records its ID in newZone and moves the highlight to it. Next applies a changed zone with
 * tzutil /s, passes that zone's UTC offset to the application and opens the date and time view;
 * Back returns to the language view without applying anything.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for SysSetupTime.xaml
    /// </summary>
    public partial class SysSetupTime : UserControl
    {
        /// <summary>
        /// Captured once when the control is built, so OnNext computes the new zone's UTC offset
        /// for this moment rather than for the time Next is pressed.
        /// </summary>
        private DateTime now = DateTime.Now;
        /// <summary>
        /// Zone ID reported by tzutil /g at load time; it is used both to pre-select the matching
        /// entry and to decide in OnNext whether anything changed.
        /// </summary>
        private string originalZone;
        /// <summary>
        /// Starts equal to originalZone and is overwritten only by OnSelectTimeZone, so an
        /// untouched list leaves the two equal and OnNext applies nothing.
        /// </summary>
        private string newZone;

        public SysSetupTime()
        {
            InitializeComponent();

            systimeTitle.Text = Properties.Resources.SytemSetupString;
            TimeZoneMenu.title.Text = Properties.Resources.TimeZoneString;
            NextButton.title.Text = Properties.Resources.NextString;
            BackButton.title.Text = Properties.Resources.BackString;
        }

        //-------------------------------------------------------------
        // UserControl_Loaded
        //
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            string cmd = "tzutil.exe";
            string args = String.Join(" ", "/g");

            Process findZone = new Process();

            findZone.StartInfo.FileName = cmd;
            findZone.StartInfo.Arguments = args;
            findZone.StartInfo.CreateNoWindow = true;
            findZone.StartInfo.UseShellExecute = false;
            findZone.StartInfo.RedirectStandardError = true;
            findZone.StartInfo.RedirectStandardOutput = true;
            findZone.Start();

            // The output is read to the end before WaitForExit so the redirected pipe is drained
            // while tzutil is still writing, and the child cannot block on a full pipe.
            string zone = findZone.StandardOutput.ReadToEnd();
            originalZone = zone;
            newZone = zone;

            findZone.WaitForExit();

            args = String.Join(" ", "/l");

            Process zoneReader = new Process();

            zoneReader.StartInfo.FileName = cmd;
            zoneReader.StartInfo.Arguments = args;
            zoneReader.StartInfo.CreateNoWindow = true;
            zoneReader.StartInfo.UseShellExecute = false;
            zoneReader.StartInfo.RedirectStandardError = true;
            zoneReader.StartInfo.RedirectStandardOutput = true;

            zoneReader.Start();

            // tzutil /l prints each zone as a display-name line, an ID line and a blank separator.
            // Each pass consumes those three lines, and the end-of-stream check comes after the
            // separator so the last zone is still added.
            while (true)
            {
                var sel = new MenuSelection();
                var line = zoneReader.StandardOutput.ReadLine();
                sel.title.Text = line;
                line = zoneReader.StandardOutput.ReadLine();
                sel.dataTextStr = line;

                // This is an exact string match, so the current zone is highlighted only when the
                // /g output equals the ID line with nothing extra around it.
                if (sel.dataTextStr == originalZone)
                {
                    sel.selected = true;
                }

                // Handlers run in subscription order, so the ID is recorded before the highlight
                // moves.
                sel.hitButton.Click += OnSelectTimeZone;
                sel.hitButton.Click += OnStackItemSelected;

                TimeZoneMenu.scrollerPanel.Children.Add(sel);

                line = zoneReader.StandardOutput.ReadLine();
                if (zoneReader.StandardOutput.EndOfStream)
                {
                    break;
                }
            }

            zoneReader.WaitForExit();

            NextButton.hitButton.Click += OnNext;
            BackButton.hitButton.Click += OnBack;
        }

        private void OnBack(object sender, RoutedEventArgs e)
        {
            Switcher.SwichToSystemSettings(MyViews.VIEW_SYSTEM_SETUP_LANGUAGE);
        }

        private void OnNext(object sender, RoutedEventArgs e)
        {
            // If there is a change then update
            if ((newZone != originalZone) && (newZone != ""))
            {
                App MyApp;
                MyApp = (App)App.Current;
                string cmd = "tzutil.exe";
                // Quotes are stripped and the ID is wrapped in one pair so a name with spaces
                // stays a single argument; for example, Pacific Standard Time becomes /s "Pacific
                // Standard Time".
                string args = String.Join(" ", "/s", "\"" + newZone.Replace("\"", "") + "\"");

                Process zoneSetter = new Process
                {
                    StartInfo =
                    {
                        FileName = cmd,
                        Arguments = args,
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        RedirectStandardError = true,
                        RedirectStandardOutput = true
                    }
                };

                zoneSetter.Start();
                zoneSetter.WaitForExit();

                DateTime localTime = now.ToLocalTime();

                // GetUtcOffset accounts for daylight saving at that instant, so the same zone can
                // yield different offsets in summer and in winter.
                TimeSpan offset = TimeZoneInfo.FindSystemTimeZoneById(newZone).GetUtcOffset(localTime);

                MyApp.SetAppTimeZone(offset);
            }
            Switcher.SwichToSystemSettings(MyViews.VIEW_SYSTEM_SETUP_TIME_DATE);

        }

        //-------------------------------------------------------------
        // OnSelectTimeZone
        //
        private void OnSelectTimeZone(object sender, RoutedEventArgs e)
        {
            var theSelection = GetMenuSelectionFromButton(sender);
            if (theSelection != null)
            {
                newZone = theSelection.dataTextStr;
            }
        }

        private MenuSelection GetMenuSelectionFromButton(Object sender)
        {
            DependencyObject parent = (sender as Button).Parent;
            while (!(parent is MenuSelection))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }
            return parent as MenuSelection;
        }

        //-------------------------------------------------------------
        // OnStackItemSelected
        //
        private void OnStackItemSelected(Object sender, RoutedEventArgs e)
        {
            var element = sender as Button;

            DependencyObject ourParent = element.Parent;
            // Climbs the logical tree to the nearest StackPanel ancestor and clears every
            // MenuSelection in it so only one entry stays highlighted; the button is expected to
            // sit below such a panel.
            while (!(ourParent is StackPanel))
            {
                ourParent = LogicalTreeHelper.GetParent(ourParent);
            }

            StackPanel AreaPanel = ourParent as StackPanel;

            if (AreaPanel != null)
            {
                for (int idx = 0; idx < AreaPanel.Children.Count; idx++)
                {
                    MenuSelection sel = AreaPanel.Children[idx] as MenuSelection;

                    if (sel != null)
                    {
                        sel.selected = false;
                    }
                }
            }

            // A second climb from the same button finds the clicked entry and marks it, after all
            // the others were cleared.
            DependencyObject parent = element.Parent;
            while (!(parent is MenuSelection))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }

            (parent as MenuSelection).selected = true;
        }
    }
}

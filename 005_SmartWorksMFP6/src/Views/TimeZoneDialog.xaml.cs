/*
 * Stand-alone window for picking the system time zone. tzutil /g supplies the current zone ID and
 * tzutil /l supplies the list, which becomes MenuSelection entries with the current zone
 * pre-selected. Clicking an entry records its ID and moves the highlight. OK applies a changed
 * zone through tzutil /s, gives the application that zone's UTC offset for the moment the window
 * was created, and closes; an unchanged choice just closes the window.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Authentication;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Management;
using System.Windows.Threading;
using SmartWorks_MFP6.Controls;
using System.Linq.Expressions;

namespace SmartWorks_MFP6.Views
{
    public partial class TimeZoneDialog : Window
    {
        private DateTime now = DateTime.Now;
        private string originalZone;
        private string newZone;

        public TimeZoneDialog()
        {
            InitializeComponent();
            title.Text = Properties.Resources.TimeZoneString;
            okStack.okButton.hitButton.Click += OnOkButton;
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            // When newZone differs but is empty, neither branch calls Close, so the window stays
            // open.
            if (newZone != originalZone)
            {
                if (newZone != "")
                {
                    App MyApp;
                    MyApp = (App)App.Current;
                    string cmd = "tzutil.exe";
                    // Quotes are stripped and the ID is wrapped in one pair so a name containing
                    // spaces reaches tzutil as one argument.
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

                    // now has local kind because it comes from DateTime.Now, so ToLocalTime
                    // returns it unchanged. The offset is therefore taken for the time the window
                    // was constructed, including any daylight saving in effect then.
                    DateTime localTime = now.ToLocalTime();

                    TimeSpan offset = TimeZoneInfo.FindSystemTimeZoneById(newZone).GetUtcOffset(localTime);

                    MyApp.SetAppTimeZone(offset);

                    this.Close();
                }
            }
            else
            {
                this.Close();
            }

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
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
            // while tzutil is still writing.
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

            // Each pass reads a display-name line, an ID line and a blank separator, and the
            // end-of-stream check follows the separator so the final zone is still added.
            while (true)
            {
                var sel = new MenuSelection();
                var line = zoneReader.StandardOutput.ReadLine();
                sel.title.Text = line;
                line = zoneReader.StandardOutput.ReadLine();
                sel.dataTextStr = line;

                // This is an exact string match, so pre-selection depends on the /g output
                // equalling the ID line exactly.
                if (sel.dataTextStr == originalZone)
                {
                    sel.selected = true;
                }

                // Handlers run in subscription order, so newZone is updated before the highlight
                // moves.
                sel.hitButton.Click += OnSelectTimeZone;
                sel.hitButton.Click += OnStackItemSelected;
                TimeZoneMenu.Children.Add(sel);

                line = zoneReader.StandardOutput.ReadLine();
                if (zoneReader.StandardOutput.EndOfStream)
                {
                    break;
                }
            }

            zoneReader.WaitForExit();

        }
        
        //-------------------------------------------------------------
        // OnStackItemSelected
        //
        private void OnStackItemSelected(Object sender, RoutedEventArgs e)
        {
            var element = sender as Button;

            DependencyObject ourParent = element.Parent;
            // Climbs to the nearest StackPanel ancestor and clears every MenuSelection in it,
            // leaving at most one entry highlighted once the clicked one is set below.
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

            DependencyObject parent = element.Parent;
            // A second climb from the same button reaches the clicked entry, which is marked after
            // the others were cleared.
            while (!(parent is MenuSelection))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }

            (parent as MenuSelection).selected = true;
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
            // Climbs from the button's parent until a MenuSelection is found; the loop only ends
            // on a match, so whatever it returns is a MenuSelection.
            DependencyObject parent = (sender as Button).Parent;
            while (!(parent is MenuSelection))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }
            return parent as MenuSelection;
        }
    }
}

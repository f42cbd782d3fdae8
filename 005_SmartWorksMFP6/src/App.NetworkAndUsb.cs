/*
 * Bridges the GUI to the printer, the PC's network and sharing configuration, and removable USB
 * drives, as part of the App class. Printer availability is checked on demand and polled by a
 * timer that also refreshes accounting for printers without storage, with changes reported through
 * status events. Network, sharing, domain and printer-install changes are each handed to a helper
 * executable beside the assembly. Each helper is launched synchronously with arguments built by
 * QuoteArgument, and most launches gather standard output into the shared static procMessage for
 * error dialogs. USB insert and remove notifications are marshalled onto the UI thread, where
 * CheckForUSBDrive updates usbStickAvailble, usbFolder and usbDriveStr and raises the connected or
 * removed events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Reflection;
using System.Text;
using System.Windows;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// Primary GUI Application Class that handles initialization and exit stuff, as well as presenting top level GUI windows.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Gates a printer function: returns true only when the printer has been seen and a fresh
        /// status query reports it online. Otherwise it shows the not-found dialog and returns
        /// false. When the fresh status differs from the cached printerStatus value,
        /// OnPrinterStatusChange is invoked so the rest of the app picks up the new state.
        /// </summary>
        bool CheckPrinterStatusBeforeFunction()
        {
            if (currentPrinterInfo.hasBeenSeen)
            {
                // The query waits for its answer, so the calling thread is held for the full round
                // trip.
                var stats = taltaDor.GetPrinterOnlineStatusAndWait();
                if(stats != PRINTERSTATUS.PRINTER_ON_LINE)
                {
                    BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.PrinterNotFound, false, true);
                    // Only a changed status is forwarded, so repeated checks against an
                    // already-known offline state raise no duplicate change notifications.
                    if (stats != printerStatus.currentPrinterStatus)
                    {
                        OnPrinterStatusChange(stats, PRINTERSTATUS_DETAIL.PRINTER_STATUS_DETAIL_NONE, 0);
                    }

                    return false;
                }

            }
            else
            {
                BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.PrinterNotFound, false, true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Matches the saved spooler name against the installed printer list and, on an exact
        /// match, selects that entry by index through SetPrinterSpooler. If the list is empty, the
        /// saved printer info is replaced by a fresh PrinterInfo. If the saved name is empty or
        /// absent from the list, the status becomes not-found and OnChangePrinterStatus is raised.
        /// Finally the tick handler and interval are set up; the timer itself is not started here.
        /// </summary>
        public void LoadPrinter()
        {
            bool printerFound = false;
            List<string> printers = new List<string>();

            taltaDor.GetPrinterList(printers);
            if (printers.Count > 0)
            {
                // An empty saved name skips the search, leaving printerFound false and so
                // reporting not-found below.
                if (currentPrinterInfo.spoolerName != "")
                {
                    // see if printer settings has the correct printer spooler name
                    for (int i = 0; i < printers.Count; i++)
                    {
                        // The comparison is exact and case-sensitive, and the first matching index
                        // wins.
                        if (currentPrinterInfo.spoolerName == printers[i])
                        {
                            SetPrinterSpooler(i, true);
                            printerFound = true;
                            break;
                        }
                    }

                }

            }
            else
            {
                // With no printers installed at all, the saved info is discarded, so a previously
                // chosen spooler name is forgotten.
                currentPrinterInfo = new PrinterInfo();
            }

            // nothing found, then reset printer info
            if (!printerFound)
            {
                printerStatus.currentPrinterStatus = PRINTERSTATUS.PRINTER_NOT_FOUND;

                // Subscribers are notified with no detail code and a zero value, matching what
                // CheckPrinterStatusBeforeFunction passes.
                OnChangePrinterStatus?.Invoke(printerStatus.currentPrinterStatus, PRINTERSTATUS_DETAIL.PRINTER_STATUS_DETAIL_NONE, 0);
            }


            printerTimer.Tick += new EventHandler(OnPrinterTimer);
            // The interval is whole seconds taken from settings; for example, printerPollingSecs =
            // 30 gives TimeSpan(0, 0, 30).
            printerTimer.Interval = new TimeSpan(0, 0, appSettings.printerPollingSecs);
        }

        /// <summary>
        /// Tick handler: does nothing unless taltaDor exists, status monitoring is enabled in
        /// settings and printerTimerActive is set. For a seen printer without storage, it refreshes
        /// accounting once more than jobLogPollingMins minutes have passed since
        /// lastAcountingUpdate. It then re-checks the online state.
        /// </summary>
        private void OnPrinterTimer(object sender, EventArgs e)
        {
            if (taltaDor != null && appSettings.printerStatusMonitoring && printerTimerActive)
            {
                // Update printer accounting when we are polling the printer and the printer has no storage
                if (currentPrinterInfo.hasBeenSeen && (currentPrinterInfo.hasStorage == false))
                {
                    //update printer accounting after every "jobLogPollingMins" number of minutes has passed.
                    if ((DateTime.Now - lastAcountingUpdate).TotalMinutes > appSettings.jobLogPollingMins)
                    {
                        PrinterTimerStop(); // stop the timer while the function is called. Accounting query can take some time!
                        UpdatePrinterAccountingInfo();
                        PrinterTimerStart(); // resume the timer
                    }
                }
                // Runs on every qualifying tick, including right after an accounting refresh.
                IsPrinterOnline();
            }
        }

        /// <summary>
        /// Only sets the flag the tick handler checks; the timer keeps ticking, and ticks are
        /// ignored while the flag is false.
        /// </summary>
        public void SetPrinterTimerActive(bool on)
        {
            printerTimerActive = on;
        }
        /// <summary>
        /// Writes the setting and raises OnChangePrinterMonitorOn only when the value actually
        /// changes, so setting the same value twice fires no event.
        /// </summary>
        public void SetPrinterStatusMonitoring(bool on)
        {
            if (on != appSettings.printerStatusMonitoring)
            {
                appSettings.printerStatusMonitoring = on;
                OnChangePrinterMonitorOn?.Invoke();


            }
        }
        public void LaunchWebViewer(MyViews myview)
        {
            Switcher.Switch(myview);
        }


        /// <summary>
        /// Queries WMI for the Win32_Service entry named LanmanServer and returns true when its
        /// State is Running, compared case-insensitively. The first returned service decides the
        /// result. No match, or any exception from the query or property access, yields false.
        /// </summary>
        internal bool QueryPrinterAndFileSharing()
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_Service WHERE Name='LanmanServer'");
                foreach (ManagementObject service in searcher.Get())
                {
                    string name = service["Name"].ToString();
                    string status = service["State"].ToString();

                    // The name and state are written to the console for diagnostics only; they do
                    // not affect the result.
                    Console.WriteLine("Service: " + name);
                    Console.WriteLine("State: " + status);

                    if (status.Equals("Running", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Applies saved sharing and discovery preferences once per App instance; the flag is set
        /// before any work, so neither a failure nor a later call retries. It acts only on embedded
        /// systems with UsersActive set, enabling or disabling discovery and then sharing to match
        /// appSettings. Exceptions are swallowed.
        /// </summary>
        internal void CheckNetworkDiscovery()
        {
            try
            {

                if (networkDiscoveryChecked == false)
                {
                    networkDiscoveryChecked = true;
                    if (isEmbedded)
                    {
                        if (appSettings.UsersActive)
                        {
                            if (appSettings.sharingDiscovery)
                            {
                                // Passing false suppresses error dialogs, and the wait window
                                // follows each method's default, so the enable paths show it and
                                // the disable paths do not.
                                EnableSharingDiscovery(false);
                            }
                            else
                            {
                                DisableSharingDiscovery(false);
                            }

                            if (appSettings.sharingAllowed)
                            {
                                EnableSharing(false);
                            }
                            else
                            {
                                // Here true is passed, so a failure to disable sharing is reported
                                // to the user, unlike the other three calls.
                                DisableSharing(true);
                            }
                        }
                    }

                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Runs the setup helper beside the assembly with -enableShares and waits for it to finish.
        /// Standard output is collected into procMessage. When showError is true, a nonzero exit
        /// code shows that output, and a launch exception shows its message plus a fixed failure
        /// line. The optional wait window is shown before the launch and closed afterwards, and the
        /// caller is blocked throughout.
        /// </summary>
        internal void EnableSharing(bool showError = true, bool showWait = true)
        {

            // The window is created in every case but is shown and closed only when showWait is
            // true.
            WaitWindow ww = new WaitWindow();
            if (showWait)
            {
                ww.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
                ww.Show();
            }

            string exePath;


            // The helper is located next to this assembly rather than through the working
            // directory, so the path holds wherever the app is started from.
            exePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            exePath += "\\MFPSystemSetup.exe";


            string[] parms1 = { "-enableShares" };
            var arg = String.Join(" ", parms1);

            Process proc = new Process();

            proc.StartInfo.FileName = exePath;
            proc.StartInfo.Arguments = arg;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardError = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.Verb = "runas";

            // The handler is attached before BeginOutputReadLine and appends each non-empty line
            // to the static procMessage.
            proc.OutputDataReceived += new DataReceivedEventHandler(ProcOutputHandler);
            // Cleared before each launch so the dialog shows only this run's output; because
            // procMessage is static, these launches must not overlap.
            procMessage = "";
            try
            {
                proc.Start();
                // Asynchronous reading starts right after Start, so the helper cannot stall on a
                // full output pipe while this thread waits.
                proc.BeginOutputReadLine();
                // The parameterless wait also waits for redirected output to be drained, so
                // procMessage is complete when it is read below.
                proc.WaitForExit();
                // Zero is treated as success; any other value counts as failure.
                int ret = proc.ExitCode;
                if (showError)
                {
                    if (ret != 0)
                    {
                        BaseMessageDialog.ShowDialog(procMessage, false, true);
                    }
                }

            }
            catch (Exception ex)
            {
                if (showError)
                {
                    BaseMessageDialog.ShowDialog(ex.Message, false, true);
                    BaseMessageDialog.ShowDialog("Enable Sharing failed", false, true);
                }

            }
            if (showWait)
            {
                ww.Close();
            }
        }

        /// <summary>
        /// Uses the same launch sequence as EnableSharing with -disableShares; here the wait window
        /// defaults to hidden.
        /// </summary>
        internal void DisableSharing(bool showError = true, bool showWait = false)
        {
            // Disable PC File sharing

            WaitWindow ww = new WaitWindow();
            if (showWait)
            {
                ww.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
                ww.Show();
            }

            string exePath;


            exePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            exePath += "\\MFPSystemSetup.exe";


            string[] parms1 = { "-disableShares" };
            var arg = String.Join(" ", parms1);

            Process proc = new Process();

            proc.StartInfo.FileName = exePath;
            proc.StartInfo.Arguments = arg;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardError = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.Verb = "runas";

            proc.OutputDataReceived += new DataReceivedEventHandler(ProcOutputHandler);
            procMessage = "";
            try
            {
                proc.Start();
                proc.BeginOutputReadLine();
                proc.WaitForExit();
                int ret = proc.ExitCode;
                if (showError)
                {
                    if (ret != 0)
                    {
                        BaseMessageDialog.ShowDialog(procMessage, false, true);
                    }
                }

            }
            catch (Exception ex)
            {
                if (showError)
                {
                    BaseMessageDialog.ShowDialog(ex.Message, false, true);
                    BaseMessageDialog.ShowDialog("Disable Sharing failed", false, true);
                }

            }
            if (showWait)
            {
                ww.Close();
            }
        }


        /// <summary>
        /// Uses the same launch sequence with -enableSharingDiscovery; the wait window is shown by
        /// default.
        /// </summary>
        internal void EnableSharingDiscovery(bool showError = true, bool showWait = true)
        {


            WaitWindow ww = new WaitWindow();
            if (showWait)
            {
                ww.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
                ww.Show();
            }

            string exePath;


            exePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            exePath += "\\MFPSystemSetup.exe";


            string[] parms1 = { "-enableSharingDiscovery" };
            var arg = String.Join(" ", parms1);

            Process proc = new Process();

            proc.StartInfo.FileName = exePath;
            proc.StartInfo.Arguments = arg;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardError = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.Verb = "runas";

            proc.OutputDataReceived += new DataReceivedEventHandler(ProcOutputHandler);
            procMessage = "";
            try
            {
                proc.Start();
                proc.BeginOutputReadLine();
                proc.WaitForExit();
                int ret = proc.ExitCode;
                if (showError)
                {
                    if (ret != 0)
                    {
                        BaseMessageDialog.ShowDialog(procMessage, false, true);
                    }
                }

            }
            catch (Exception ex)
            {
                if (showError)
                {
                    BaseMessageDialog.ShowDialog(ex.Message, false, true);
                    BaseMessageDialog.ShowDialog("Enable System Network Discovery failed", false, true);
                }

            }
            if (showWait)
            {
                ww.Close();
            }
        }

        /// <summary>
        /// Uses the same launch sequence with -disableSharingDiscovery; the wait window is hidden
        /// by default.
        /// </summary>
        internal void DisableSharingDiscovery(bool showError = true, bool showWait = false)
        {

            // Disable PC File sharing Discovery

            WaitWindow ww = new WaitWindow();
            if (showWait)
            {
                ww.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
                ww.Show();
            }

            string exePath;


            exePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            exePath += "\\MFPSystemSetup.exe";


            string[] parms1 = { "-disableSharingDiscovery" };
            var arg = String.Join(" ", parms1);

            Process proc = new Process();

            proc.StartInfo.FileName = exePath;
            proc.StartInfo.Arguments = arg;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardError = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.Verb = "runas";

            proc.OutputDataReceived += new DataReceivedEventHandler(ProcOutputHandler);
            procMessage = "";
            try
            {
                proc.Start();
                proc.BeginOutputReadLine();
                proc.WaitForExit();
                int ret = proc.ExitCode;
                if (showError)
                {
                    if (ret != 0)
                    {
                        BaseMessageDialog.ShowDialog(procMessage, false, true);
                    }
                }

            }
            catch (Exception ex)
            {
                if (showError)
                {
                    BaseMessageDialog.ShowDialog(ex.Message, false, true);
                    BaseMessageDialog.ShowDialog("Disable Discovery failed", false, true);
                }

            }
            if (showWait)
            {
                ww.Close();
            }
        }



        /// <summary>
        /// Switches the named adapter to DHCP through the setup helper. It always shows the wait
        /// window and always reports failures, since there are no flags to suppress them.
        /// </summary>
        public void SetSystemIPtoDHCP(string name)
        {

            WaitWindow ww = new WaitWindow();
            ww.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
            ww.Show();

            string exePath;
            string quotedName;


            exePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            exePath += "\\MFPSystemSetup.exe";

            quotedName = QuoteArgument(name);

            // For example, the name Local Area Connection yields the argument string -dhcp "Local
            // Area Connection", so the spaces stay inside one argument.
            string[] parms1 = { "-dhcp", quotedName };
            var arg = String.Join(" ", parms1);

            Process proc = new Process();

            proc.StartInfo.FileName = exePath;
            proc.StartInfo.Arguments = arg;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardError = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.Verb = "runas";

            proc.OutputDataReceived += new DataReceivedEventHandler(ProcOutputHandler);
            procMessage = "";
            try
            {
                proc.Start();
                proc.BeginOutputReadLine();
                proc.WaitForExit();
                int ret = proc.ExitCode;
                if (ret != 0)
                {
                    BaseMessageDialog.ShowDialog(procMessage, false, true);
                }

            }
            catch (Exception ex)
            {
                BaseMessageDialog.ShowDialog(ex.Message, false, true);
                BaseMessageDialog.ShowDialog("set DHCP failed", false, true);
            }

            ww.Close();

        }

        /// <summary>
        /// Sets the adapter's DNS to automatic via -autodns without a wait window; a nonzero exit
        /// shows the helper's collected output.
        /// </summary>
        public void SetDNSAuto(string name)
        {

            string exePath;
            string quotedName;


            exePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            exePath += "\\MFPSystemSetup.exe";

            quotedName = QuoteArgument(name);

            string[] parms1 = { "-autodns", quotedName };
            var arg = String.Join(" ", parms1);

            Process proc = new Process();

            proc.StartInfo.FileName = exePath;
            proc.StartInfo.Arguments = arg;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardError = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.Verb = "runas";

            proc.OutputDataReceived += new DataReceivedEventHandler(ProcOutputHandler);
            

            try
            {
                procMessage = "";
                proc.Start();
                proc.BeginOutputReadLine();
                proc.WaitForExit();
                int ret = proc.ExitCode;
                if (ret != 0)
                {
                    BaseMessageDialog.ShowDialog(procMessage, false, true);
                }

            }
            catch (Exception ex)
            {
                BaseMessageDialog.ShowDialog(ex.Message, false, true);
                BaseMessageDialog.ShowDialog("set auto dns failed", false, true);
            }


        }
        /// <summary>
        /// Sends -dns with only the quoted adapter name and no address or index, using the same
        /// launch and error handling as SetDNS.
        /// </summary>
        public void RemoveDns(string name)
        {
            string exePath;
            string quotedName;


            exePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            exePath += "\\MFPSystemSetup.exe";

            quotedName = QuoteArgument(name);

            string[] parms1 = { "-dns", quotedName };
            var arg = String.Join(" ", parms1);

            Process proc = new Process();

            proc.StartInfo.FileName = exePath;
            proc.StartInfo.Arguments = arg;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardError = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.Verb = "runas";

            proc.OutputDataReceived += new DataReceivedEventHandler(ProcOutputHandler);
            try
            {
                procMessage = "";
                proc.Start();
                proc.BeginOutputReadLine();
                proc.WaitForExit();
                int ret = proc.ExitCode;
                if (ret != 0)
                {
                    BaseMessageDialog.ShowDialog(procMessage, false, true);
                }

            }
            catch (Exception ex)
            {
                BaseMessageDialog.ShowDialog(ex.Message, false, true);
                BaseMessageDialog.ShowDialog("clear dns failed", false, true);
            }


        }

        /// <summary>
        /// Sends -dns with the quoted adapter name, the quoted address and the index. Each quoted
        /// value stays one argument even if it contains spaces, while dnsIndex is appended unquoted
        /// via ToString; for example, 2 becomes 2.
        /// </summary>
        public void SetDNS(string name, string ip, int dnsIndex)
        {

            string exePath;
            string quotedName;


            exePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            exePath += "\\MFPSystemSetup.exe";

            quotedName = QuoteArgument(name);

            string[] parms1 = { "-dns", quotedName, QuoteArgument(ip), dnsIndex.ToString() };
            var arg = String.Join(" ", parms1);

            Process proc = new Process();

            proc.StartInfo.FileName = exePath;
            proc.StartInfo.Arguments = arg;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardError = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.Verb = "runas";

            proc.OutputDataReceived += new DataReceivedEventHandler(ProcOutputHandler);
            try
            {
                procMessage = "";
                proc.Start();
                proc.BeginOutputReadLine();
                proc.WaitForExit();
                int ret = proc.ExitCode;
                if (ret != 0)
                {
                    BaseMessageDialog.ShowDialog(procMessage, false, true);
                }

            }
            catch (Exception ex)
            {
                BaseMessageDialog.ShowDialog(ex.Message, false, true);
                BaseMessageDialog.ShowDialog("set dns failed", false, true);
            }


        }

        /// <summary>
        /// Sets a static address, mask and gateway on the named adapter in one helper call. Returns
        /// true when the exit code is zero; a nonzero exit shows the helper's output and returns
        /// false.
        /// </summary>
        public bool SetSystemIP(string adapterName, string ip, string subnetmask, string gateway)
        {

            int ret = 0;

            WaitWindow ww = new WaitWindow();
            ww.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
            ww.Show();

            string exePath;
            string quotedName;

            exePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            exePath += "\\MFPSystemSetup.exe";

            quotedName = QuoteArgument(adapterName);

            // Each value is quoted separately, so an empty gateway becomes "" and the helper still
            // receives four values after -i.
            string[] parms1 = { "-i", quotedName, QuoteArgument(ip), QuoteArgument(subnetmask), QuoteArgument(gateway) };
            var arg = String.Join(" ", parms1);

            Process proc = new Process();

            proc.StartInfo.FileName = exePath;
            proc.StartInfo.Arguments = arg;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardError = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.Verb = "runas";

            proc.OutputDataReceived += new DataReceivedEventHandler(ProcOutputHandler);
            try
            {
                procMessage = "";
                proc.Start();
                proc.BeginOutputReadLine();
                proc.WaitForExit();
                ret = proc.ExitCode;
                if (ret != 0)
                {
                    BaseMessageDialog.ShowDialog(procMessage, false, true);
                }

            }
            catch (Exception ex)
            {
                BaseMessageDialog.ShowDialog(ex.Message, false, true);
                BaseMessageDialog.ShowDialog("set IP failed", false, true);
            }

            ww.Close();

            if (ret == 0)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Renames the PC through the network helper executable, a different file from the setup
        /// helper. On a nonzero exit it shows the localised error string followed by the numeric
        /// code instead of the collected output. Returns true when the exit code is zero.
        /// </summary>
        public bool ChangePCName(string name)
        {

            int ret = 0;

            WaitWindow ww = new WaitWindow();
            ww.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
            ww.Show();

            string exePath;

            exePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            exePath += "\\MFP6NetworkSys.exe";


            string[] parms1 = { "-pcname", QuoteArgument(name) };
            var arg = String.Join(" ", parms1);

            Process proc = new Process();

            proc.StartInfo.FileName = exePath;
            proc.StartInfo.Arguments = arg;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardError = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.Verb = "runas";

            proc.OutputDataReceived += new DataReceivedEventHandler(ProcOutputHandler);
            try
            {
                procMessage = "";
                proc.Start();
                proc.BeginOutputReadLine();
                proc.WaitForExit();
                ret = proc.ExitCode;
                if (ret != 0)
                {
                    // For example, exit code 5 is shown as the error string, a space, then 5.
                    BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ErrorString + " " + ret.ToString(), false, true);
                }

            }
            catch (Exception ex)
            {
                BaseMessageDialog.ShowDialog(ex.Message, false, true);
            }

            ww.Close();

            if (ret == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Leaves the domain via -unjoindomain with the admin name and password each quoted; error
        /// reporting and the return value follow ChangePCName.
        /// </summary>
        public bool UnJoinADDomain(string adAdmin, string adPassword)
        {
            int ret = 0;

            WaitWindow ww = new WaitWindow();
            ww.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
            ww.Show();

            string exePath;

            exePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            exePath += "\\MFP6NetworkSys.exe";


            string[] parms1 = { "-unjoindomain", QuoteArgument(adAdmin), QuoteArgument(adPassword) };
            var arg = String.Join(" ", parms1);

            Process proc = new Process();

            proc.StartInfo.FileName = exePath;
            proc.StartInfo.Arguments = arg;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardError = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.Verb = "runas";

            proc.OutputDataReceived += new DataReceivedEventHandler(ProcOutputHandler);
            try
            {
                procMessage = "";
                proc.Start();
                proc.BeginOutputReadLine();
                proc.WaitForExit();
                ret = proc.ExitCode;
                if (ret != 0)
                {
                    BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ErrorString + " " + ret.ToString(), false, true);
                }

            }
            catch (Exception ex)
            {
                BaseMessageDialog.ShowDialog(ex.Message, false, true);
            }

            ww.Close();


            if (ret == 0)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Joins the domain on the given server with -joindomain followed by the server, admin and
        /// password, each quoted. Returns true when the helper exits with zero.
        /// </summary>
        public bool JoinADDomain(string server, string adAdmin, string adPassword)
        {
            int ret = 0;

            WaitWindow ww = new WaitWindow();
            ww.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
            ww.Show();

            string exePath;

            exePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            exePath += "\\MFP6NetworkSys.exe";


            string[] parms1 = { "-joindomain", QuoteArgument(server), QuoteArgument(adAdmin), QuoteArgument(adPassword) };
            var arg = String.Join(" ", parms1);

            Process proc = new Process();

            proc.StartInfo.FileName = exePath;
            proc.StartInfo.Arguments = arg;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardError = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.Verb = "runas";

            proc.OutputDataReceived += new DataReceivedEventHandler(ProcOutputHandler);
            try
            {
                procMessage = "";
                proc.Start();
                proc.BeginOutputReadLine();
                proc.WaitForExit();
                ret = proc.ExitCode;
                if (ret != 0)
                {
                    BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ErrorString + " " + ret.ToString(), false, true);
                }

            }
            catch (Exception ex)
            {
                BaseMessageDialog.ShowDialog(ex.Message, false, true);
            }

            ww.Close();


            if (ret == 0)
            {
                return true;
            }

            return false;
        }
        private void ProcErrorReceived(object sender, DataReceivedEventArgs e)
        {
        }

        /// <summary>
        /// Output callback shared by every redirected launch here. It is raised on a background
        /// thread and appends each non-empty line plus a newline to the static procMessage. The
        /// null line that marks end of stream is skipped by the emptiness check.
        /// </summary>
        private static void ProcOutputHandler(object sendingProcess,
            DataReceivedEventArgs outLine)
        {
            if (!String.IsNullOrEmpty(outLine.Data))
            {
                procMessage += outLine.Data + "\n";
            }
        }

        // Wraps a value in quotes so that it reaches the called tool as a single argument.
        private static string QuoteArgument(string value)
        {
            // A null value is quoted as an empty argument instead of failing.
            if (value == null)
            {
                value = "";
            }

            // The result always starts and ends with a double quote, so even an empty value
            // becomes "" and still counts as one argument.
            StringBuilder sb = new StringBuilder("\"");
            // Backslashes are held back until the next character shows whether they precede a
            // quote, because under Windows command-line parsing their meaning depends on it.
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }

                if (ch == '"')
                {
                    // Before a quote, each pending backslash is doubled and one more escapes the
                    // quote; for example, a"b becomes "a\"b", and one backslash before a quote
                    // becomes three backslashes then the quote.
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    // Backslashes not followed by a quote are literal and are copied unchanged.
                    sb.Append('\\', backslashes);
                }
                sb.Append(ch);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so they do not escape the closing quote; for
            // example, C:\dir\ becomes "C:\dir\\".
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }


        /// <summary>
        /// Installs a printer by running the setup helper with -p, a prefixed printer name, the
        /// driver INF path and the port. It runs through the shell with no output capture, and the
        /// exit code is not read. After the helper exits, it selects the new spooler by name,
        /// adding the vendor prefix unless the name already contains it. Only exceptions are
        /// reported, with any inner exception message shown as well.
        /// </summary>
        public void InstallPrinter(string name, string port, string infPath)
        {
            // set a wait message box since installation of printer can take a while.

            WaitWindow ww = new WaitWindow();
            ww.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
            ww.Show();

            string exePath;

            exePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            exePath += "\\MFPSystemSetup.exe";
            // The name always gets the vendor prefix and a space before quoting, and each value is
            // quoted separately.
            string[] parms = { "-p", QuoteArgument("Canon " + name), QuoteArgument(infPath), QuoteArgument(port) };
            var arg = String.Join(" ", parms);

            Process proc = new Process();

            proc.StartInfo.FileName = exePath;
            proc.StartInfo.Arguments = arg;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = true;
            proc.StartInfo.RedirectStandardError = false;
            proc.StartInfo.RedirectStandardOutput = false;
            proc.StartInfo.Verb = "runas";

            try
            {
                proc.Start();
                proc.WaitForExit();

                // Contains is case-sensitive, so only an exact-case prefix is detected.
                if (name.Contains("Canon"))
                {
                    SetPrinterSpooler(name, false);
                }
                else
                {
                    SetPrinterSpooler("Canon " + name, false);
                }
            }
            catch (Exception ex)
            {
                BaseMessageDialog.ShowDialog(ex.Message, false, true);
                if (ex.InnerException != null)
                {
                    BaseMessageDialog.ShowDialog(ex.InnerException.Message, false, true);
                }
                BaseMessageDialog.ShowDialog("Install Failed", false, true);
            }

            ww.Close();

        }

        #region app exit


        /// <summary>
        /// Exit handler: saves application parameters only when startupOk is set and endAppCalled
        /// is not.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {

            if (!endAppCalled && startupOk)
            {

                SaveAppParamsForClose(true);
            }


        }

        /// <summary>
        /// Asks with a Yes/No dialog before ejecting the drive recorded in usbDriveStr. On success
        /// it raises usbDriveRemoved and clears the folder, drive string and availability flag. If
        /// removal throws, an error dialog is shown and that state is left as it was.
        /// </summary>
        public void OnRemoveUsbDrive()
        {
            var dlg = new MessageDialog(SmartWorks_MFP6.Properties.Resources.SafelyRemoveUSB, true, true);
            dlg.okButton.title.Text = SmartWorks_MFP6.Properties.Resources.YesString;
            dlg.cancelButton.title.Text = SmartWorks_MFP6.Properties.Resources.NoString1;
            var result = dlg.ShowDialog() == true;
            if (result)
            {
                try
                {
                    RemoveUSB.RemoveDrive(usbDriveStr);
                    // usbDriveRemoved is raised before the fields are cleared, so handlers still
                    // see the old folder and drive string.
                    usbDriveRemoved?.Invoke();
                    usbFolder = "";
                    usbDriveStr = "";
                    usbStickAvailble = false;
                }
                catch
                {
                    BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ErrorFailedUSBRemoveString2, false, true);
                }
            }
        }

        /// <summary>
        /// Reports the flag set by CheckForUSBDrive, which is true only when a drive the current
        /// user may use was found.
        /// </summary>
        public bool GetRemovableDriveAvailable()
        {
            return usbStickAvailble;
        }

        /// <summary>
        /// BeginInvoke queues CheckForUSBDrive and returns at once; the check runs later on the UI
        /// thread.
        /// </summary>
        public void OnUsbChange(object ob, EventArgs e)
        {
            // when USB insert or remove events occur, need to call on correct Dispatcher since we are on another thread.
            this.Dispatcher.BeginInvoke(new USBChangeDelegate(CheckForUSBDrive));
        }

        public void SetUsbFolder(string folder)
        {
            usbFolder = folder;
        }

        public string GetUsbFolder()
        {
            return usbFolder;
        }

        // non-embedded systems: when export personalised, the export path needs to be set accurately.
        public bool CheckForUSBDriveForExportOfData(out string usbPath)
        {

            // usbPath is always assigned, even when false is returned.
            usbPath = "";
            char usbChar = ' ';

            bool usbFound = false;
            int count = 0;
            // Only the first ready removable drive in enumeration order is used.
            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                if (d.DriveType == DriveType.Removable && d.IsReady == true)
                {
                    if (count == 0)
                    {
                        usbChar = d.RootDirectory.Name[0];
                        usbFound = true;
                    }
                    count++;
                }
            }

            // With no drive found, usbChar stays a space, so usbPath is a space followed by a
            // colon and the method returns false; callers must check the return value.
            usbPath = usbChar + ":";

            return usbFound;

        }

        // This will get the current USB drive and update the USB drive state
        public void CheckForUSBDrive()
        {
            SWLog.WriteEntry(startuplog, "********Check USB Drive*****", false);

            int count = 0;
            char usbChar = ' ';

            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                if (d.DriveType == DriveType.Removable && d.IsReady == true)
                {


                    // On an embedded system a removable drive lettered D is skipped; the rest are
                    // counted, and the first in enumeration order is kept.
                    if (!(d.RootDirectory.Name[0] == 'D' && this.IsEmbeddedSystem() == true))
                    {
                        if (count == 0)
                        {
                            usbChar = d.RootDirectory.Name[0];
                        }
                        count++;
                    }
                }
            }

            // For example, a first qualifying drive E gives usbPath E: and later usbFolder E:\.
            string usbPath = usbChar + ":";

            // No qualifying drive clears the folder and raises usbDriveRemoved; usbDriveStr keeps
            // its previous value in this branch.
            if (count == 0)
            {
                usbStickAvailble = false;
                usbFolder = "";
                usbDriveRemoved?.Invoke();

            }
            else
            {
                // A present drive is published only if the current user is allowed to use it;
                // otherwise it is reported as removed, just like the no-drive case.
                if (CanCurrentUserUseUSBDrive())
                {
                    usbDriveStr = usbPath;
                    usbFolder = usbPath + "\\";
                    usbStickAvailble = true;
                    usbDriveConnected?.Invoke();
                }
                else
                {
                    usbStickAvailble = false;
                    usbFolder = "";
                    usbDriveRemoved?.Invoke();
                }

            }
            SWLog.WriteEntry(startuplog, "Check USB Drive End", false);
        }

        public string GetDefaultScanFolder()
        {
            return appSettings.defaultScanFolder;
        }

        /// <summary>
        /// Returns actualScanPath, the final destination used by SaveFromTempToLocal.
        /// </summary>
        public string GetActualFileName()
        {
            return actualScanPath;
        }

        public void SetActualFileName(string newName)
        {
            actualScanPath = newName;
        }
        /// <summary>
        /// Returns the same field as GetActualFileName, actualScanPath, not lastScanFilePath.
        /// </summary>
        public string GetActualLastScanName()
        {
            return actualScanPath;
        }

        /// <summary>
        /// Stores the temporary path that SaveFromTempToLocal copies from.
        /// </summary>
        public void SetScanLastFileName(string newLastFileName)
        {
            lastScanFilePath = newLastFileName;
        }

        public string GetScanLastFileName()
        {
            return lastScanFilePath;
        }

        /// <summary>
        /// Copies the temporary scan at lastScanFilePath to the final path from GetActualFileName,
        /// and does nothing if the temporary file is absent. When doEncryption is true and the
        /// current preset's file type is an encrypted PDF type, taltaDor.EncryptPDF runs before the
        /// copy.
        /// </summary>
        internal void SaveFromTempToLocal(bool doEncryption = true)
        {

            string tempFileFullPath = lastScanFilePath;
            string finalFileFullPath = GetActualFileName();
            if (System.IO.File.Exists(tempFileFullPath))
            {
                if (doEncryption)
                {
                    if (IsEncryptedPDF(currentPreset.scanFileType))
                    {
                        taltaDor.EncryptPDF();
                    }
                }

                // File.Copy without the overwrite flag throws if the final file already exists,
                // and the temporary file is left in place either way.
                System.IO.File.Copy(tempFileFullPath, finalFileFullPath);

            }
        }
        #endregion
    }
}

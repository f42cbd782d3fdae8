using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        // Output of the helper tool that ran last (ProcOutputHandler), shown when the tool fails.
        private static string procMessage = "";

        // printer
        public string canonLang = "EN";
        public int numPrinterBins;
        public bool printerLockAllowance;
        private bool printerTimerActive = true;
        private bool banTimerStart;
        private bool restartTimer;
        private DateTime lastAcountingUpdate;
        private bool inLogFileProcessing;

        // scanner
        private string scannerName = "";
        private string scannerFirmware = "";
        private int scannerTimeout;
        private string lastAutoWidth;
        private bool scannerConnectAllowed = true;
        // Inches; until the scanner names its model, the width TaltaDor gives a model it doesn't list.
        public double scannerWidth = 50;
        private PaperSizesList paperList = new PaperSizesList();
        private int previewDpi = 100;

        // scan destinations, e-mail, files
        public List<string> multipleDestiantionScanToFileList = new List<string>();
        public List<string> emailDirectoryList = new List<string>();
        public bool fileOpenForPrint;
        public int fileopenForPrintNumPages;
        // The FADGI preset Presets builds.
        private string defaultFadgiPresetName = "FADGI";

        // system
        private string macAddress = "";
        private bool networkDiscoveryChecked;
        private bool fullScreenMode;
        private ServiceHost adminHost;
        private bool adminLogOn;
        private ConnectToSharedFolder connectToSharedFolder;

        // Local update download: EndApp waits while one runs (see OnShutDownDelayTimer).
        private bool oktoContinueDownload = true;
        private bool currentDownloadComplete = true;
        private bool currentDownloadAllowShutDown = true;
        private DispatcherTimer shutDownDelayTimer;
        private EMBEDDED_SHUT_DOWN shutDownDelayValue;
        private WaitWindow shutDownWait;
        private int delayTimerCount;

        // Where the embedded system keeps its update images; updateversion names the one applied last.
        private const string updateImagesFolder = @"U:\Users\mfpuser\gssystem\images";

        #region Time

        /// <summary>
        /// The time is taken automatically while the Windows time service runs.
        /// </summary>
        public bool IsAutoTimeOn()
        {
            try
            {
                using (ServiceController sc = new ServiceController("W32Time"))
                {
                    return sc.Status == ServiceControllerStatus.Running;
                }
            }
            catch
            {
                // not registered
                return false;
            }
        }

        public void SetSystemtoGetTimeAutomatically()
        {
            RunSystemCommand("w32tm", "/register");
            RunSystemCommand("sc", "config w32time start= auto");
            RunSystemCommand("net", "start w32time");
            RunSystemCommand("w32tm", "/resync /force");
        }

        public void UnregisterGetTimeAutomatically()
        {
            RunSystemCommand("net", "stop w32time");
            RunSystemCommand("w32tm", "/unregister");
        }

        /// <summary>
        /// offset is the UTC offset of the zone just set. This process keeps the zone it started
        /// with, so the app's clock (DateTime.Now + currentTimeOffset) is moved by the difference.
        /// </summary>
        public void SetAppTimeZone(TimeSpan offset)
        {
            currentTimeOffset = offset - TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
        }

        /// <summary>
        /// Idle time-out in minutes, after which the user is logged off (OnTimerTick).
        /// </summary>
        public void SetAppTimer(int mins)
        {
            appSettings.TimeOutMins = mins;
            timeOutSpan = new TimeSpan(0, mins, 0);
        }

        /// <summary>
        /// Runs a Windows command elevated and hidden and waits for it; returns its exit code, or -1
        /// when it can't be started.
        /// </summary>
        private int RunSystemCommand(string cmd, string arg)
        {
            Process myProcess = new Process();
            ProcessStartInfo processInfo = new ProcessStartInfo(cmd, arg);

            processInfo.Verb = "runas";
            processInfo.RedirectStandardOutput = true;
            processInfo.CreateNoWindow = true;
            processInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processInfo.UseShellExecute = false;
            myProcess.StartInfo = processInfo;
            myProcess.OutputDataReceived += new DataReceivedEventHandler(ProcOutputHandler);

            try
            {
                procMessage = "";
                myProcess.Start();
                myProcess.BeginOutputReadLine();
                myProcess.WaitForExit();
                SWLog.WriteEntry(startuplog, cmd + " " + arg + " = " + myProcess.ExitCode + "\n" + procMessage, true);
                return myProcess.ExitCode;
            }
            catch (Exception ex)
            {
                SWLog.WriteEntry(startuplog, cmd + " " + arg + " failed: " + ex.Message, true);
                return -1;
            }
        }

        #endregion

        #region Windows

        /// <summary>
        /// Activates Windows again with the product key it has.
        /// </summary>
        public void ReregisterWindows()
        {
            WaitWindow ww = new WaitWindow();
            ww.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
            ww.Show();

            string slmgr = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "slmgr.vbs");
            int ret = RunSystemCommand("cscript", "//nologo \"" + slmgr + "\" /ato");

            ww.Close();

            if (ret != 0)
            {
                BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ErrorString + " " + ret.ToString() + "\n" + procMessage, false, true);
            }
        }

        #endregion

        #region Local update

        /// <summary>
        /// Updates from the internal server (ONLINEUPDATE.local): the newest update image in the
        /// server folder that is newer than the one applied last is copied into the update images
        /// folder, for the embedded system to apply when the program ends. The copy runs on its own
        /// thread and goes on from where an earlier one stopped; while it runs
        /// currentDownloadComplete is false and EndApp waits. Clearing oktoContinueDownload stops it
        /// after the current block. One check a shutdown: once EndApp has been held up
        /// (shutDownDelayTimer), its calls that follow start none.
        /// </summary>
        internal void StartLocalUpdateCheck()
        {
            if (!currentDownloadComplete || shutDownDelayTimer != null || string.IsNullOrWhiteSpace(appSettings.updateServerName))
            {
                return;
            }

            string serverPath = GetServerPath(appSettings.updateServerName, appSettings.updateServerFolder);
            NetworkCredential creds = MakeNetworkCredentials(appSettings.updateServerCredenatialsName, SecString.Decrypt(appSettings.updateServerCredentialsPasswordSec), appSettings.updateServerCredentialsDomain);

            currentDownloadComplete = false;
            currentDownloadAllowShutDown = true;
            oktoContinueDownload = true;

            Thread t = new Thread(() => DownloadLocalUpdate(serverPath, creds));
            t.IsBackground = true;
            t.Start();
        }

        private void DownloadLocalUpdate(string serverPath, NetworkCredential creds)
        {
            ConnectToSharedFolder connect = new ConnectToSharedFolder();
            try
            {
                if (!connect.Connect(serverPath, creds, false))
                {
                    SWLog.WriteEntry(startuplog, "Local update: no connection to " + serverPath, true);
                    return;
                }

                string versionFile = Path.Combine(updateImagesFolder, "updateversion");
                Version installed = File.Exists(versionFile) ? GetUpdateVersion(File.ReadLines(versionFile).FirstOrDefault() ?? "") : null;

                string newest = null;
                Version newestVersion = installed;
                foreach (string file in Directory.GetFiles(serverPath, "*.cif"))
                {
                    Version v = GetUpdateVersion(Path.GetFileName(file));
                    if (v != null && (newestVersion == null || v > newestVersion))
                    {
                        newest = file;
                        newestVersion = v;
                    }
                }

                if (newest == null)
                {
                    return;
                }

                string target = Path.Combine(updateImagesFolder, Path.GetFileName(newest));
                if (File.Exists(target))
                {
                    return;
                }

                string part = target + ".part";
                using (FileStream source = File.OpenRead(newest))
                using (FileStream dest = new FileStream(part, FileMode.Append, FileAccess.Write))
                {
                    source.Seek(Math.Min(dest.Length, source.Length), SeekOrigin.Begin);
                    byte[] block = new byte[1024 * 1024];
                    int read;
                    while (oktoContinueDownload && (read = source.Read(block, 0, block.Length)) > 0)
                    {
                        dest.Write(block, 0, read);
                    }
                    if (dest.Length < source.Length)
                    {
                        SWLog.WriteEntry(startuplog, "Local update: download of " + newest + " stopped", true);
                        return;
                    }
                }

                currentDownloadAllowShutDown = false;
                File.Move(part, target);
                SWLog.WriteEntry(startuplog, "Local update: downloaded " + target, true);
            }
            catch (Exception ex)
            {
                SWLog.WriteEntry(startuplog, "Local update failed: " + ex.Message, true);
            }
            finally
            {
                connect.Close();
                currentDownloadAllowShutDown = true;
                currentDownloadComplete = true;
            }
        }

        /// <summary>
        /// The version in an update image's name, e.g. 1.0.6 in "GSC7152W_update_1.0.6.cif"; null
        /// when there is none.
        /// </summary>
        private static Version GetUpdateVersion(string fileName)
        {
            string name = Path.GetFileNameWithoutExtension(fileName.Trim());
            Version v;
            return Version.TryParse(name.Substring(name.LastIndexOf('_') + 1), out v) ? v : null;
        }

        #endregion

        #region FADGI profiler

        // The profiler that makes a scanner's ICC profile from a scan of its target: ArgyllCMS's
        // scanin (reads the patches, given the target's chart recognition file) and colprof (builds
        // the profile), in the folder "profiler" beside the program, with the targets' .cht files.
        private static string ProfilerFolder
        {
            get { return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "profiler"); }
        }

        public bool CheckForProfiler()
        {
            return File.Exists(Path.Combine(ProfilerFolder, "scanin.exe")) && File.Exists(Path.Combine(ProfilerFolder, "colprof.exe"));
        }

        /// <summary>
        /// Makes the FADGI input profile of the scanner last used from tiffFile, the scan of the
        /// target that targetName names ("IT8_FADGI", "IT8_2_FADGI", "DL1_FADGI"), and refFile, the
        /// target's reference values. The profile becomes the scanner's fadgi.icm and the FADGI
        /// presets use it.
        /// </summary>
        public bool CreateScannerProfile(string refFile, string tiffFile, string targetName)
        {
            string scannerId = appSettings.lastUsedScanner;
            // the target's chart recognition file: it8.cht, it8_2.cht, dl1.cht
            string chart = Path.Combine(ProfilerFolder, targetName.Replace("_FADGI", "").ToLowerInvariant() + ".cht");

            if (!CheckForProfiler() || !File.Exists(chart) || !File.Exists(refFile) || !File.Exists(tiffFile) || string.IsNullOrWhiteSpace(scannerId))
            {
                SWLog.WriteEntry(startuplog, "CreateScannerProfile: profiler, chart, reference, scan or scanner missing", true);
                return false;
            }

            // scanin writes <scan>.ti3 beside the scan, colprof makes <scan>.icm from it
            string basePath = Path.Combine(Path.GetDirectoryName(tiffFile), Path.GetFileNameWithoutExtension(tiffFile));
            if (RunProfiler("scanin.exe", "\"" + tiffFile + "\" \"" + chart + "\" \"" + refFile + "\"") != 0 ||
                RunProfiler("colprof.exe", "-qm -as -D \"FADGI " + targetName + " " + scannerId + "\" \"" + basePath + "\"") != 0)
            {
                return false;
            }

            try
            {
                File.Copy(basePath + ".icm", Path.Combine(GetFadgiFolder(scannerId), "fadgi.icm"), true);
                WriteScannerIccInfo(scannerId, targetName);
                SetFadgiProfile(Int64.Parse(scannerId));
            }
            catch (Exception ex)
            {
                SWLog.WriteEntry(startuplog, "CreateScannerProfile: " + ex.Message, true);
                return false;
            }
            return true;
        }

        private int RunProfiler(string exe, string arg)
        {
            Process proc = new Process();
            proc.StartInfo.FileName = Path.Combine(ProfilerFolder, exe);
            proc.StartInfo.Arguments = arg;
            proc.StartInfo.WorkingDirectory = ProfilerFolder;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            try
            {
                proc.Start();
                proc.WaitForExit();
                SWLog.WriteEntry(startuplog, exe + " " + arg + " = " + proc.ExitCode, true);
                return proc.ExitCode;
            }
            catch (Exception ex)
            {
                SWLog.WriteEntry(startuplog, exe + " failed: " + ex.Message, true);
                return -1;
            }
        }

        #endregion
    }
}

/*
 * A WPF window lets the user sign in to a cloud folder store through a DBox object, browse its
 * folders and files, and then upload one local file or download one remote file, depending on the
 * App's cfunction mode. Signing in runs Authenticate, which reuses a saved access token or asks
 * DBox for a new one, and then GetFolderDisplay fills the folder tree. Selecting in the tree and
 * the list updates the shared fields lastUsedDirectory and downloadFileName, which GoButton_Click
 * and CreateFolderButton_Click then read. When a transfer succeeds, or the user cancels, the whole
 * application shuts down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using GalvoDex;

namespace GarbeLia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created fresh by each Authenticate call. Logout closes it and sets it to null, so every
        /// DBox call in this window assumes a sign-in has succeeded since then.
        /// </summary>
        private DBox dropB;
        /// <summary>
        /// Holds the token read from the saved file, or the one GenerateAccessToken returned.
        /// Authenticate treats an empty or whitespace value as a failed sign-in.
        /// </summary>
        private string strAccessToken;


        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter,
           int x, int y, int cx, int cy, uint uFlags);

        /// <summary>
        /// Bit values for the uFlags argument of SetWindowPos, matching the Win32 flags that hide
        /// or show a window.
        /// </summary>
        [Flags()]
        private enum SetWindowPosFlags : uint
        {
            HideWindow = 0x0080,
            ShowWindow = 0x0040,
        }

        [DllImport("User32.dll")]
        internal static extern IntPtr SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Static, so it is created once for the process, before any MainWindow exists, and is
        /// shared by the timer handlers.
        /// </summary>
        private static WaitWindow timerWaitWindow = new WaitWindow();

        bool _loggedIn;
        /// <summary>
        /// Setting this enables or disables LogoutButton. Setting it to false also tears the
        /// session down through Logout, while setting it to true does no more than enable the
        /// button.
        /// </summary>
        private bool loggedIn
        {
            get => _loggedIn;
            set
            {
                _loggedIn = value;
                if (_loggedIn)
                {
                    LogoutButton.IsEnabled = true;
                }
                else
                {
                    LogoutButton.IsEnabled = false;
                }
                if (!_loggedIn)
                {
                    Logout();
                }
            }
        }
        /// <summary>
        /// Filled from App.GetAccessTokenPath on each Connect click and passed to Authenticate.
        /// </summary>
        string accessTokenFilePath = "";
        /// <summary>
        /// The remote folder path in "/" form, such as "/Docs/Work", or "" for the top level.
        /// Uploads, downloads and new folders all use it.
        /// </summary>
        string lastUsedDirectory = "";
        string downloadFileName = "";
        /// <summary>
        /// Set by Logout so that the next GenerateAccessToken call is asked to approve again.
        /// Cleared after a successful Authenticate.
        /// </summary>
        bool reapprove = false;
        DispatcherTimer waitForExploreTimer = new DispatcherTimer();
        /// <summary>
        /// Cleared by GetFolderDisplay in upload mode, and nothing sets it back, so the file list
        /// is never filled while uploading.
        /// </summary>
        bool showFiles = true;
        private App pApp;

        public MainWindow()
        {
            InitializeComponent();
            // The hidden static timerWaitWindow stays open, so closing this window ends the program.
            Closed += (s, e) => Application.Current.Shutdown(0);

            pApp = (App)App.Current;
            LogoutButton.IsEnabled = false;
            this.LogoutButton.Content = Properties.Resources.LogOffString;
            // The dark theme uses a dark gray (64, 64, 64) background with white text and
            // outlines.
            if(pApp.useDarkTheme)
            {
                this.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 64, 64, 64));
                System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
                this.FoldersTitle.Foreground = brush;
                this.FilesTitle.Foreground = brush;
                this.TitleRect.Stroke = brush;
                this.FolderText.Foreground = brush;
                this.Rect2.Stroke = brush;
                this.Rect3.Stroke = brush;
                this.title.Foreground = brush;
                this.FileText.Foreground = brush; 
            }
            CreateFolderButton.Visibility = Visibility.Hidden;
            this.FoldersTitle.Text = Properties.Resources.FoldersString + ":";
            this.FilesTitle.Text = Properties.Resources.FilesString + ":";
            this.LoginButton.Content = Properties.Resources.ConnectString;
            this.CreateFolderButton.Content = Properties.Resources.NewFolderString;
            // Upload mode names the local file at once and hides the file column by giving it zero
            // width. New Folder is shown but stays disabled until sign-in.
            if (pApp.cfunction == App.CloudFunction.UploadToCloud)
            {
                FileText.Text = Properties.Resources.FileString + ": " +  pApp.GetUploadFileName();
                this.GoButton.Content = Properties.Resources.UploadString;
                this.FilesTitle.Visibility = Visibility.Hidden;
                this.FilePanel.Visibility = Visibility.Collapsed;
                SetFolderString();
                this.CreateFolderButton.Visibility = Visibility.Visible;
                this.CreateFolderButton.IsEnabled = false;
                this.fileColumn.Width = new GridLength(0);
            }
            else
            {
                this.CreateFolderButton.Visibility = Visibility.Collapsed;
                FileText.Text = Properties.Resources.FilesString + ": ";
                SetFolderString();
                this.GoButton.Content = Properties.Resources.DownloadString;
            }
            this.CancelButton.Content = Properties.Resources.CancelString;

            // The handlers are hooked only after all text is set. GetFolderDisplay unhooks and
            // rehooks them around each refresh.
            fileListBox.SelectionChanged += OnFileSelected;
            folderTreeView.SelectedItemChanged += OnFolderSelected;
        }


        /// <summary>
        /// Closes the DBox session and clears the tree, the list and the selection state. All of
        /// this sits in one try with an empty catch, so an exception from any step leaves the later
        /// steps undone.
        /// </summary>
        void Logout()
        {
            try
            {
                dropB.Close();
                dropB = null;
                CreateFolderButton.IsEnabled = false;
                GoButton.IsEnabled = false;
                folderTreeView.Items.Clear();
                fileListBox.Items.Clear();
                downloadFileName = "";
                lastUsedDirectory = "";
                reapprove = true;
                if (pApp.cfunction != App.CloudFunction.UploadToCloud)
                {
                    FileText.Text = Properties.Resources.SelectedFileString + ": " + downloadFileName;
                }
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Returns true once a usable token exists. The first line of the token file is tried
        /// first. It counts only if DBox opens with it and FolderExists("") then succeeds against
        /// the top level. Otherwise GenerateAccessToken is called with the same path and the
        /// reapprove flag. Any exception gives false.
        /// </summary>
        internal async Task<bool> Authenticate(string userAccessTokenPath)
        {
            try
            {
                bool bWeHaveAnAccessTokenAndDBidFromThePast = false;
                dropB = new DBox();

                if (!String.IsNullOrWhiteSpace(userAccessTokenPath))
                {
                    if (File.Exists(userAccessTokenPath))
                    {
                        using (StreamReader sr = new StreamReader(userAccessTokenPath))
                        {
                            strAccessToken = sr.ReadLine();
                            if (!String.IsNullOrWhiteSpace(strAccessToken))
                            {
                                if (dropB.OpenDBFromAccessToken(strAccessToken))
                                {
                                    bWeHaveAnAccessTokenAndDBidFromThePast = true;
                                }
                            }
                        }
                    }
                }

                if (bWeHaveAnAccessTokenAndDBidFromThePast)
                {
                   // A token that opened the session can still be rejected by the service, so a
                   // check on the top-level folder decides whether the saved token is kept.
                   bWeHaveAnAccessTokenAndDBidFromThePast = await dropB.FolderExists("");
                }


                if (!bWeHaveAnAccessTokenAndDBidFromThePast)
                {
                    this.strAccessToken = dropB.GenerateAccessToken(userAccessTokenPath, reapprove);
                }

                if (String.IsNullOrWhiteSpace(this.strAccessToken))
                {
                    return false;
                }
                reapprove = false;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }

        /// <summary>
        /// On success it lists the user's last used folder, or the top level when none is stored.
        /// Go is enabled here only for upload, because in download mode it waits for a file
        /// selection.
        /// </summary>
        private async void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            pApp = (App)App.Current;
            accessTokenFilePath = pApp.GetAccessTokenPath();


            if (await Authenticate(accessTokenFilePath))
            {
                loggedIn = true;

                string userLastDBFolderPath = pApp.GetUsersLastUsedDBFolder();
                if (String.IsNullOrWhiteSpace(userLastDBFolderPath))
                {
                    userLastDBFolderPath = "";
                }
                await GetFolderDisplay(userLastDBFolderPath);
                if (pApp.cfunction == App.CloudFunction.UploadToCloud)
                {
                    this.GoButton.IsEnabled = true;
                }
                CreateFolderButton.IsEnabled = true;
            }
            else
            {
                this.GoButton.IsEnabled = false;
                this.CreateFolderButton.IsEnabled = false;
            }
        }
        /// <summary>
        /// The window is disabled and a wait window is shown for the whole transfer. Every exit
        /// path closes the wait window. A failed transfer re-enables this window, while a
        /// successful one shows the completion dialog and then shuts the application down.
        /// </summary>
        private async void GoButton_Click(object sender, RoutedEventArgs e)
        {

            WaitWindow ww = new WaitWindow();
            this.IsEnabled = false;
            bool ok = false;
            ww.Show();
            pApp = (App)App.Current;
            String completeStr = Properties.Resources.UploadCompleteString;
            if (pApp.cfunction == App.CloudFunction.UploadToCloud)
            {
                try
                {
                    // Files below 150,000,000 bytes take the single-call Upload. For example, a
                    // 100,000,000-byte file uses Upload, while a 200,000,000-byte file goes to
                    // UploadLargeFile along with its length.
                    const long length65Mb = 150000000;
                    String uPload = pApp.GetUploadFileName();
                    FileInfo fileIn = new FileInfo(pApp.filePath);
               
                    if (fileIn.Length < length65Mb)
                    {
                        ok = await dropB.Upload(lastUsedDirectory, uPload, pApp.filePath);
                    }
                    else 
                    {
                        ok = await dropB.UploadLargeFile(lastUsedDirectory, uPload, pApp.filePath, fileIn.Length);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Properties.Resources.UploadFailedString + " \n" + ex.Message);
                }
            }
            if (pApp.cfunction == App.CloudFunction.DownloadFromCloud)
            {
                completeStr = Properties.Resources.DownloadComplete;
                if (String.IsNullOrWhiteSpace(downloadFileName))
                {
                    ww.Close();
                    MessageBox.Show(Properties.Resources.NoFileSelectedString);
                    this.IsEnabled = true;
                    return;
                }
                try
                {
                    String downloadFolderName = pApp.GetDownloadFolder();
                    String downLoadFilePathName = Path.Combine(downloadFolderName, downloadFileName);
                    // Any local file of the same name is deleted before the download starts, so
                    // the result never mixes with an older copy.
                    if (File.Exists(downLoadFilePathName))
                    {
                        File.Delete(downLoadFilePathName);
                    }

                    ok = await dropB.DownloadFile(lastUsedDirectory, downloadFileName, downloadFolderName);
                    if (ok)
                    {
                        String rename = pApp.GetRenameFileName();
                        // The rename keeps the original extension. For example, "report.pdf" with
                        // the rename "q3" becomes "q3.pdf". An older file of that name is replaced.
                        if ((!String.IsNullOrWhiteSpace(rename)) && (File.Exists(downLoadFilePathName)))
                        {
                            String newFileName = Path.Combine(downloadFolderName, rename + Path.GetExtension(downloadFileName));
                            if (File.Exists(newFileName))
                            {
                                File.Delete(newFileName);
                            }
                            File.Move(downLoadFilePathName, newFileName);
                        }
                    }

                }
                catch (Exception ex)
                {
                    ok = false;
                    ww.Close();
                    System.Windows.MessageBox.Show(Properties.Resources.DownloadFailedString + " \n" + ex.Message);
                    this.IsEnabled = true;
                }

            }


            // In download mode, when the catch above has run, ok is false, so this path closes the
            // wait window a second time and re-enables the window.
            if (ok)
            {
                ww.Close();
                ExitDialog uriD = new ExitDialog(completeStr);

                uriD.ShowDialog();

                CloseExplorer();
            }
            else
            {
                ww.Close();
                this.IsEnabled = true;
            }

        }

        /// <summary>
        /// Rebuilds the tree with the given folder as its single root item and records that folder
        /// as lastUsedDirectory only after ListFolders succeeds. The handlers are detached while
        /// clearing, because clearing would otherwise raise OnFolderSelected and OnFileSelected and
        /// reset the selection fields. Returns false on any exception.
        /// </summary>
        private async Task<bool> GetFolderDisplay(string folder)
        {
            try
            {
                if (((App)App.Current).cfunction == App.CloudFunction.UploadToCloud)
                {
                    showFiles = false;
                }

                fileListBox.SelectionChanged -= OnFileSelected;
                folderTreeView.SelectedItemChanged -= OnFolderSelected;
                folderTreeView.Items.Clear();
                fileListBox.Items.Clear();
                fileListBox.SelectionChanged += OnFileSelected;
                folderTreeView.SelectedItemChanged += OnFolderSelected;

                var tvi  = await dropB.ListFolders(folder);
                lastUsedDirectory = folder;

                folderTreeView.Items.Add(tvi);

                SetFolderString();
                if (showFiles)
                {
                    // UpdateFilesView is async void, so this returns before the file list has been
                    // filled.
                    UpdateFilesView(folder);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The label's prefix depends on the mode. A null folder adds nothing after the prefix, and
        /// "" shows the prefix alone.
        /// </summary>
        private void SetFolderString()
        {
            if (pApp.cfunction == App.CloudFunction.UploadToCloud)
            {
                FolderText.Text = Properties.Resources.ToSelectedFolderString + ": ";
            }
            else 
            {
                FolderText.Text = Properties.Resources.FromSelectedFolderString + ": ";
            }
            if (lastUsedDirectory != null)
            {
                FolderText.Text += lastUsedDirectory;
            }
        }

        /// <summary>
        /// Clears the list and then adds each name GetFileList returns. A null result leaves the
        /// list empty.
        /// </summary>
        private async void UpdateFilesView(string folder)
        {
            fileListBox.Items.Clear();
            List<string> lString = await dropB.GetFileList(folder);
            if (lString != null)
            {
                foreach (var item in lString)
                {
                    fileListBox.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// The selection is cleared first, so a deselection, for example when the list is emptied,
        /// leaves no stale file name and keeps the label in step.
        /// </summary>
        private void OnFileSelected(object sender, SelectionChangedEventArgs e)
        {
            downloadFileName = "";
            FileText.Text = Properties.Resources.SelectedFileString + ": " + downloadFileName;
            if (fileListBox.SelectedItem != null)
            {
                var item = fileListBox.SelectedItem;
                if (item != null)
                {
                    downloadFileName = item.ToString();
                    FileText.Text = Properties.Resources.SelectedFileString + ": " + downloadFileName;
                    GoButton.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Builds lastUsedDirectory by climbing from the selected item through its TreeViewItem
        /// parents. Each header is put in front of the list until GetFolderViewParentText returns
        /// "", which happens at an item whose header is "DropBox" or at an item with no parent.
        /// Example: selecting "Work" under "Docs" gives ["Docs", "Work"], then Path.Combine gives
        /// "/Docs\Work", and the Replace turns that into "/Docs/Work".
        /// </summary>
        private void OnFolderSelected(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            lastUsedDirectory = "";
            downloadFileName = "";
            if (((App)App.Current).cfunction == App.CloudFunction.DownloadFromCloud)
            {
                // In download mode, Go stays disabled until a file is picked again in the new
                // folder.
                this.GoButton.IsEnabled = false;
            }

            // The root node has no parent in the tree, so picking it does nothing and the folder
            // stays cleared. An empty selection, or one that is not a TreeViewItem, also does
            // nothing.
            if (sender is TreeView && ((TreeView)sender).SelectedItem is TreeViewItem && ((TreeViewItem)((TreeView)sender).SelectedItem).Parent != null)
            {

                TreeViewItem item = (TreeViewItem)((TreeView)sender).SelectedItem;
                List<String> wholePathList = new List<string>();
                wholePathList.Add(((TreeViewItem)item).Header.ToString());
                String parentFolder = GetFolderViewParentText(item);

                do
                {
                    item = item.Parent as TreeViewItem;
                    if (item != null)
                    {
                        parentFolder = GetFolderViewParentText(item);
                    }
                    else
                    {
                        parentFolder = "";
                    }
                    if (!String.IsNullOrWhiteSpace(parentFolder))
                    {
                        wholePathList.Insert(0, parentFolder);
                    }
                } while (!String.IsNullOrWhiteSpace(parentFolder)) ;

                lastUsedDirectory = "/";
                foreach (var item2 in wholePathList)
                {
                    if (item2 != "DropBox")
                    {
                        lastUsedDirectory = Path.Combine(lastUsedDirectory, item2);
                    }
                }
                // A selection that adds no path parts leaves just "/", which is stored as "" for
                // the top level.
                if (lastUsedDirectory == "/")
                {
                    lastUsedDirectory = "";
                }
                lastUsedDirectory = lastUsedDirectory.Replace(@"\", "/");
                SetFolderString();
                if (showFiles)
                {
                    UpdateFilesView(lastUsedDirectory);
                }
            }            
        }

        /// <summary>
        /// Gives the header text of an item, or "" when the item has no parent or its header is
        /// exactly "DropBox". The climb in OnFolderSelected stops at that "".
        /// </summary>
        private string GetFolderViewParentText(TreeViewItem item)
        {
            if (item.Parent != null)
            {
                String text = item.Header.ToString();
                if (text != "DropBox")
                    return text;
                else
                    return "";
            }
            return "";
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CloseExplorer();
        }
        void CloseExplorer()
        {
            App.Current.Shutdown(0);

        }
        /// <summary>
        /// Looks for an "explorer" process in the same session as the first process whose name
        /// starts with "GarbeLia". It checks up to 40 times, 500 ms apart, blocking the UI thread
        /// for about 20 seconds at most. It exits with code 1 once the count reaches 40 and with 0
        /// otherwise. If no such process exists, myProc is null and the lookup throws.
        /// </summary>
        void OnCloseTimerTick(object sender, EventArgs e)
        {
            waitForExploreTimer.Stop();

            Process myProc = Process.GetProcesses().FirstOrDefault(pp => pp.ProcessName.StartsWith("GarbeLia"));


            Process explorerProc = null;
            Process[] ppP = Process.GetProcesses();
 
            int count = 0; // about 20 seconds
            do
            {
                explorerProc = Process.GetProcesses().FirstOrDefault(pp => pp.ProcessName == "explorer" && pp.SessionId == myProc.SessionId);

                count++;
                if (explorerProc != null)
                {
                    System.Threading.Thread.Sleep(500);
                }

            }
            while (explorerProc != null && count < 40);



            if ((timerWaitWindow != null))
            {
                timerWaitWindow.Close();
            }
            int wtimeOut = 0;
            if (count == 40)
            {
                wtimeOut = 1;
            }

            App.Current.Shutdown(wtimeOut);
 
        }



        /// <summary>
        /// The new path is the current folder plus "/" plus the typed name. For example, "/Docs"
        /// and "New" give "/Docs/New", and at the top level "" and "New" give "/New". A blank name,
        /// or a path containing any character from Path.GetInvalidPathChars, is rejected before
        /// DBox is called.
        /// </summary>
        private async void CreateFolderButton_Click(object sender, RoutedEventArgs e)
        {

            String newFolderName = "";
            String newFolderPath = "";
            NewFolderDialogxaml newFolderDialog = new NewFolderDialogxaml();
            
            bool? dResult = newFolderDialog.ShowDialog();
            bool invalidName = false;

            if ((dResult.HasValue) && (dResult.Value))
            {
                newFolderName = newFolderDialog.GetNewFolderName();

                if (!String.IsNullOrWhiteSpace(newFolderName))
                {
                    newFolderPath = lastUsedDirectory + @"/" + newFolderName;
                    char[] invalidPath = Path.GetInvalidPathChars();
                    foreach (char charInvalid in invalidPath)
                    {
                        if (newFolderPath.Contains(charInvalid))
                        {
                            invalidName = true;
                        }
                    }
                }
                else
                {
                    invalidName = true;
                }

                if (!invalidName)
                {
                    if (await dropB.CreateDBFolder(newFolderPath))
                    {
                        // On success the tree is rebuilt with the new folder as its root, which
                        // also makes it the current folder.
                        await GetFolderDisplay(newFolderPath);
                    }

                    else
                    {
                        System.Windows.MessageBox.Show(Properties.Resources.CreateFolderFailedString);
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show(Properties.Resources.InvalidathString);
                }

            }            
        }

        public void OpenExplorer()
        {
        }
        /// <summary>
        /// Stops the timer, closes the shared wait window and re-enables this window.
        /// </summary>
        void OnTimerTick(object sender, EventArgs e)
        {
            waitForExploreTimer.Stop();

            if ( (timerWaitWindow!=null) )
            {
                timerWaitWindow.Close();
            }
            this.IsEnabled = true;

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            OpenExplorer();
        }

        /// <summary>
        /// Deleting the saved token file means the next Connect cannot reuse the token and falls
        /// through to GenerateAccessToken. Delete errors are ignored, and setting loggedIn to false
        /// then runs Logout.
        /// </summary>
        private void LogoutButton_Click(object sender, RoutedEventArgs e)
        {
            String path = pApp.GetAccessTokenPath();
            if (!String.IsNullOrWhiteSpace(path))
            {
                try
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }
                catch
                {
                }
            }

            loggedIn = false;
        }
    }
}

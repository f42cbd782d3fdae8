/*
 * Moves one file between the local machine and a Box account, in upload or download mode depending
 * on the App's cloud function. Connecting goes through MyBoxClass, which first tries tokens saved
 * on disk and otherwise shows a login dialog. It then walks the Box folder tree recursively to
 * fill the tree view and a list pairing each folder id with its slash-joined path from "Box".
 * Selecting a tree node rebuilds that path from the node's ancestors and looks up its id. In
 * download mode, selecting a node also fetches the folder's files with their own id list. The Go
 * button uploads the App's file into the selected folder id, or downloads the selected file's id
 * into the App's download folder and optionally renames it, then shows an exit dialog and shuts
 * the application down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Box.V2;
using Box.V2.Auth;
using Box.V2.Config;
using Box.V2.Models;
using GalvoDex.Properties;

namespace GalvoDex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The running App supplies the mode, the token, upload and download paths, the rename
        /// target and the theme flag.
        /// </summary>
        private App pApp = (App)Application.Current;
        private bool _loggedIn = false;
        private MyBoxClass mybox = null;
        /// <summary>
        /// Slash-joined path of the selected folder, such as "Box/Reports/Q1", in the same form
        /// AddFolders stores in folderIdList. It is "" after logout and can become null when
        /// GetFolderPathFromId finds no match.
        /// </summary>
        private string lastUsedDirectory = "";
        /// <summary>
        /// Box id of the selected folder, where "0" is the root. It is the upload destination and
        /// the parent for new folders.
        /// </summary>
        private string lastUsedDirectoryId = null;
        /// <summary>
        /// Name as shown in the file list. GoButton_Click matches it against fileIdList to find the
        /// id to download.
        /// </summary>
        private string downloadFileName = "";
        /// <summary>
        /// Id and path pairs from the last ListAllFolders call. The first entry is always the root,
        /// "0" and "Box".
        /// </summary>
        private List<IdStruct> folderIdList = null;
        /// <summary>
        /// Id and name pairs for the files of the folder last shown by UpdateFilesView.
        /// </summary>
        private List<IdStruct> fileIdList = null;
        private DispatcherTimer waitForExploreTimer = new DispatcherTimer();
        /// <summary>
        /// GetFolderDisplay clears this in upload mode, and nothing here sets it back, so
        /// OnFolderSelected never lists files while uploading.
        /// </summary>
        private bool showFiles = true;
        /// <summary>
        /// Static wait window shared by the two timer handlers, which close it.
        /// </summary>
        private static WaitWindow timerWaitWindow = new WaitWindow();

        public MainWindow()
        {
            InitializeComponent();
            // The hidden static timerWaitWindow stays open, so closing this window ends the program.
            Closed += (s, e) => Application.Current.Shutdown(0);

            // Logout stays disabled until a successful connect sets loggedIn, whose setter enables
            // it.
            LogoutButton.IsEnabled = false;
            LogoutButton.Content = Properties.Resources.LogOffString;

            // The dark theme uses a fixed dark grey background and white text and outlines.
            if (pApp.useDarkTheme)
            {
                SolidColorBrush background = new SolidColorBrush(Color.FromArgb(255, 64, 64, 64));
                this.Background = background;
                var foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                FoldersTitle.Foreground = foreground;
                FilesTitle.Foreground = foreground;
                TitleRect.Stroke = foreground;
                FolderText.Foreground = foreground;
                Rect2.Stroke = foreground;
                Rect3.Stroke = foreground;
                title.Foreground = foreground;
                FileText.Foreground = foreground;
            }

            CreateFolderButton.Visibility = Visibility.Collapsed;

            FoldersTitle.Text = Properties.Resources.FoldersString + ":";
            FilesTitle.Text = Properties.Resources.FilesString + ":";
            LoginButton.Content = Properties.Resources.ConnectString;

            // Upload only needs a destination folder, so the file column is collapsed to zero
            // width and the file name comes from the App instead of a selection.
            if (pApp.cfunction == App.CloudFunction.UploadToCloud) {
                FileText.Text = Properties.Resources.FileString + ": " + pApp.GetUploadFileName();
                GoButton.Content = Properties.Resources.UploadString;
                FilesTitle.Visibility = Visibility.Collapsed;
                FilePanel.Visibility = Visibility.Hidden;
                SetFolderString();
                CreateFolderButton.Visibility = Visibility.Visible;
                fileColumn.Width = new GridLength(0);
            } else {
                CreateFolderButton.Visibility = Visibility.Hidden;
                FileText.Text = Properties.Resources.FilesString + ": ";
                SetFolderString();
                GoButton.Content = Properties.Resources.DownloadString;
            }

            CancelButton.Content = Properties.Resources.CancelString;

            // register a SelectionChanged event handler for the ListBox control
            fileListBox.SelectionChanged += OnFileSelected;

            // register a SelectedItemChanged event handler for the TreeView control
            folderTreeView.SelectedItemChanged += OnFolderSelected;
        }

        /// <summary>
        /// Win32 declarations for bringing a window forward, finding a window by class or title,
        /// and moving or showing it.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [Flags]
        private enum SetWindowPosFlags : uint
        {
            /// <summary>
            /// These match the SetWindowPos flags for hiding and showing a window.
            /// </summary>
            HideWindow = 0x80,
            ShowWindow = 0x40,
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter
            , int x, int y, int cx, int cy, uint uFlags);
 
        /// <summary>
        /// Builds the folder label from the mode's prefix plus the current path. A null path leaves
        /// only the prefix.
        /// </summary>
        private void SetFolderString() {
            if (pApp.cfunction == App.CloudFunction.UploadToCloud) {
                FolderText.Text = Properties.Resources.ToSelectedFolderString + ": ";
            } else {
                FolderText.Text = Properties.Resources.FromSelectedFolderString + ": ";
            }

            if (lastUsedDirectory != null) {
                FolderText.Text += lastUsedDirectory;
            }
        }

        /// <summary>
        /// After authenticating, the tree is loaded from the root "0". In download mode Go stays
        /// disabled until OnFileSelected enables it.
        /// </summary>
        private async void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            string userAccessTokenPath = pApp.GetAccessTokenPath();
            bool success = await Authenticate(userAccessTokenPath);

            if (mybox != null & success == true)
            {
                // Assigning true enables the Logout button through the setter.
                loggedIn = true;
                await GetFolderDisplay("0");
                if (pApp.cfunction == App.CloudFunction.UploadToCloud) {
                    GoButton.IsEnabled = true;                
                }
                CreateFolderButton.IsEnabled = true;
            }
            else
            {
                GoButton.IsEnabled = false;
                CreateFolderButton.IsEnabled = false;
                MessageBox.Show(Properties.Resources.FailedString);
            }
        }

        private void Logout() {
            // Any exception here is swallowed, and the steps after the one that threw are left
            // undone.
            try {
                mybox.Close();
                mybox = null;
                // OpenBoxFromAccessToken needs both token files to exist, so deleting the access
                // token file forces the login dialog on the next connect.
                string userAccessTokenPath = pApp.GetAccessTokenPath();
                if (!String.IsNullOrWhiteSpace(userAccessTokenPath)) {
                    try {
                        File.Delete(userAccessTokenPath);
                    } catch {
                    }
                }
                CreateFolderButton.IsEnabled = false;
                GoButton.IsEnabled = false;
                folderTreeView.Items.Clear();
                fileListBox.Items.Clear();
                downloadFileName = "";
                lastUsedDirectory = "";
                if (pApp.cfunction != App.CloudFunction.UploadToCloud) {
                    FileText.Text = Properties.Resources.SelectedFileString + ": " + downloadFileName;
                }
            } catch {

            }
        }

        /// <summary>
        /// Each call replaces mybox with a fresh MyBoxClass. Saved tokens are tried first, and the
        /// login dialog only if they fail. Exceptions outside the inner try show their message and
        /// yield false.
        /// </summary>
        internal async Task<bool> Authenticate(string userAccessTokenPath)
        {
            try
            {
                bool tokenFound = false;
                mybox = new MyBoxClass();

                // First try to open Box with the tokens saved on the user profile
                try
                {
                    // Errors while reading the token files or checking them are caught here, so
                    // control falls through to the login dialog.
                    if (await mybox.OpenBoxFromAccessToken()) {
                        tokenFound = true;
                        return true;
                    }
                }
                catch
                {
                    tokenFound = false;
                }

                // Otherwise generate an access token through the login dialog
                if (!tokenFound)
                {
                    // GenerateAccessToken only reports whether the dialog produced a client.
                    // CheckConnection then makes a real request to confirm it works.
                    bool success = mybox.GenerateAccessToken();
                    if (success) {
                        success = await mybox.CheckConnection();
                    }
                    return success;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return false;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CloseExplorer();
        }

        /// <summary>
        /// Exit code 0 means a normal close, whether cancelled or finished.
        /// </summary>
        private void CloseExplorer() {
            Application.Current.Shutdown(0);
        }

        /// <summary>
        /// One-shot handler: stops the timer, closes the shared wait window and re-enables this
        /// window.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e) {
            waitForExploreTimer.Stop();
            if (timerWaitWindow != null) {
                timerWaitWindow.Close();
            }
            this.IsEnabled = true;
        }

        /// <summary>
        /// Finds this program's process by name prefix. It then polls every 500 ms for an explorer
        /// process in the same session, for at most 40 checks. If explorer is absent on the first
        /// check, i is 1 and the exit code is 0. If explorer is still present after all 40 checks,
        /// roughly 20 seconds, the exit code is 1. If no own process is found, the loop is skipped
        /// and i stays 0. The sleeps run on the UI thread.
        /// </summary>
        private void OnCloseTimerTick(object sender, EventArgs e) {
            waitForExploreTimer.Stop();
            var myProc = Process.GetProcesses().FirstOrDefault(pp => pp.ProcessName.StartsWith("GalvoDex"));

            Process explorerProc = null;
            var pp2 = Process.GetProcesses();
            int i = 0;
            if (myProc != null) {
                do {
                    // Look for an Explorer process in the same user session
                    explorerProc = Process.GetProcesses().FirstOrDefault(pp => (pp.ProcessName == "explorer") && (pp.SessionId == myProc.SessionId));
                    i++;
                    if (explorerProc != null) {
                        Thread.Sleep(500);
                    }
                } while ((explorerProc != null) && (i < 40));
            }

            if (timerWaitWindow != null) timerWaitWindow.Close();

            int retVal = 0;
            if (i == 40) {
                retVal = 1;
            }
            System.Windows.Application.Current.Shutdown(retVal);
        }

        /// <summary>
        /// The window is disabled while a wait window shows. Every path either re-enables it or
        /// shuts the application down.
        /// </summary>
        internal async void GoButton_Click(object sender, RoutedEventArgs e)
        {
            WaitWindow ww = new WaitWindow();
            this.IsEnabled = false;
            bool success = false;
            ww.Show();
            // The upload message is the default, and the download branch replaces it.
            string completeStr = Properties.Resources.UploadCompleteString;
            if (pApp.cfunction == App.CloudFunction.UploadToCloud) {
                string fileName = pApp.GetUploadFileName();
                string localFolder = pApp.GetUploadFolderName();
                // Uploads into lastUsedDirectoryId. UploadFile returns false without a message
                // when the local file is missing.
                success = await mybox.UploadFile(fileName, localFolder, lastUsedDirectoryId);
            }

            if (pApp.cfunction == App.CloudFunction.DownloadFromCloud) {
                completeStr = Properties.Resources.DownloadComplete;
                // Returns early when no file is selected, re-enabling the window so the user can
                // pick one.
                if (String.IsNullOrWhiteSpace(downloadFileName)) {
                    ww.Close();
                    MessageBox.Show(Properties.Resources.NoFileSelectedString);
                    this.IsEnabled = true;
                    return;
                }
                try {
                    string downloadFolderName = pApp.GetDownloadFolder();
                    string downLoadFilePathName = System.IO.Path.Combine(downloadFolderName, downloadFileName);
                    // Removes any earlier local copy before downloading under the same name.
                    if (File.Exists(downLoadFilePathName)) {
                        File.Delete(downLoadFilePathName);
                    }
                    // GetFileIdFromName returns null for an empty list and "" for no match. Both
                    // count as failure here.
                    string fileId = GetFileIdFromName(downloadFileName);
                    if (!String.IsNullOrWhiteSpace(fileId)) {
                        success = await mybox.DownloadFile(fileId, downLoadFilePathName);
                    } else {
                        success = false;
                    }
                    if (success) {
                        string newFileName = pApp.GetRenameFileName();
                        if (!String.IsNullOrWhiteSpace(newFileName)) {
                            // Rename the downloaded file
                            if (File.Exists(downLoadFilePathName)) {
                                // For example, "report.pdf" with rename target "final" becomes
                                // "final.pdf" in the same download folder.
                                string localFilePathName = System.IO.Path.Combine(downloadFolderName, newFileName + System.IO.Path.GetExtension(downloadFileName));
                                // An older file of the new name is replaced.
                                if (File.Exists(localFilePathName)) {
                                    File.Delete(localFilePathName);
                                }
                                System.IO.File.Move(downLoadFilePathName, localFilePathName);
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    success = false;
                    ww.Close();
                    MessageBox.Show(Properties.Resources.DownloadFailedString + " \n" + ex.Message);
                    this.IsEnabled = true;
                }
            }

            // On success the exit dialog is modal, and the application shuts down only after it
            // closes. On failure the window stays open for another try.
            if (success) {
                ww.Close();
                ExitDialog eDialog = new ExitDialog(completeStr);
                eDialog.ShowDialog();
                CloseExplorer();
            } else {
                ww.Close();
                this.IsEnabled = true;
            }
        }

        /// <summary>
        /// The name is rejected when it is blank or contains any character from
        /// Path.GetInvalidPathChars. A cancelled dialog does nothing.
        /// </summary>
        private async void CreateFolderButton_Click(object sender, RoutedEventArgs e) {
            string newFolderName = "";
            NewFolderDialog nfdialog = new NewFolderDialog();
            bool? result = nfdialog.ShowDialog();
            bool notValid = false;
            if ((result != null) && (result == true)) {
                newFolderName = nfdialog.GetNewFolderName();
                if (!String.IsNullOrWhiteSpace(newFolderName)) {
                    var invalidPath = Path.GetInvalidPathChars();
                    foreach (var invalidChar in invalidPath) {
                        if (newFolderName.Contains(invalidChar)) {
                            notValid = true;
                        }
                    }
                } else {
                    notValid = true;
                }
                if (!notValid) {
                    // The new folder goes under the selected folder, and the tree is then reloaded
                    // starting from that folder's id.
                    if (await mybox.CreateFolder(newFolderName, lastUsedDirectoryId)) {
                        await GetFolderDisplay(lastUsedDirectoryId);
                    }
                    else {
                        MessageBox.Show(Properties.Resources.CreateFolderFailedString);
                    }
                } else {
                    MessageBox.Show(Properties.Resources.InvalidathString);
                }
            }
        }

        /// <summary>
        /// Handlers are detached while clearing so that the emptied selection does not run
        /// OnFolderSelected or OnFileSelected. They are reattached before the new tree is added.
        /// Any exception, including a null tuple when there is no client, yields false.
        /// </summary>
        private async Task<bool> GetFolderDisplay(string folderId) {                           
            try {
                if (pApp.cfunction == App.CloudFunction.UploadToCloud) {
                    // Don't get the folders files
                    showFiles = false;
                }
                fileListBox.SelectionChanged -= OnFileSelected;
                folderTreeView.SelectedItemChanged -= OnFolderSelected;
                folderTreeView.Items.Clear();
                fileListBox.Items.Clear();
                fileListBox.SelectionChanged += OnFileSelected;
                folderTreeView.SelectedItemChanged += OnFolderSelected;

                var tviTuple = await mybox.ListAllFolders(folderId);
                // The id and folderIdList must be set before GetFolderPathFromId, which searches
                // that list.
                lastUsedDirectoryId = folderId;
                folderIdList = tviTuple.Item2;
                lastUsedDirectory = GetFolderPathFromId(folderId);
                folderTreeView.Items.Add(tviTuple.Item1);
                SetFolderString();
                fileListBox.Items.Clear();

            } catch (Exception) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Linear search that returns the first matching path. It returns null when the list is not
        /// loaded or has no match.
        /// </summary>
        private string GetFolderPathFromId(string id) {
            if (folderIdList == null) {
                return null;
            }
            foreach (IdStruct ids in folderIdList) {
                if (ids.id == id) {
                    return ids.path;
                }
            }
            return null;
        }

        /// <summary>
        /// Reverse of GetFolderPathFromId. Paths must be in the slash form "Box/..." to match.
        /// </summary>
        private string GetFolderIdFromPath(string path) {
            if (folderIdList == null) {
                return null;
            }
            foreach (IdStruct ids in folderIdList) {
                if (ids.path == path) {
                    return ids.id;
                }
            }
            return null;
        }

        /// <summary>
        /// A null or empty id falls back to the root "0". The field fileIdList is replaced with the
        /// new folder's files, which a later download looks up.
        /// </summary>
        private async Task UpdateFilesView(string folderId) {
            if (String.IsNullOrEmpty(folderId)) {
                folderId = "0";
            }
            fileListBox.Items.Clear();
            if (mybox != null) {
                var fileIdList = await mybox.GetFileList(folderId);
                this.fileIdList = fileIdList;
                foreach (IdStruct idp in fileIdList) {
                    fileListBox.Items.Add(idp.path);
                }
            }
        }

        /// <summary>
        /// On duplicate names the first id wins.
        /// </summary>
        internal string GetFileIdFromName(string fileName) {
            if (fileIdList == null) return null;
            if (fileIdList.Count <= 0) return null;

            string id = "";
            foreach (IdStruct ids in fileIdList) {
                if (ids.path == fileName) {
                    id = ids.id;
                    break;
                }
            }

            return id;
        }

        /// <summary>
        /// Clearing the path and file name first means any early return leaves nothing selected.
        /// </summary>
        private async void OnFolderSelected(object sender, RoutedPropertyChangedEventArgs<object> e) {
            // Get the selected item
            lastUsedDirectory = "";
            downloadFileName = "";

            if (sender is TreeView) {
                if (((TreeView)sender).SelectedItem == null) {
                    return;
                }

                if (((TreeViewItem)((TreeView)sender).SelectedItem).Parent == null) {
                    // Box selected
                    return;
                }

                TreeViewItem item = (TreeViewItem)((TreeView)sender).SelectedItem;

                // Put together the selected folder path
                List<string> itemList = new List<string>();
                // Walks up the ancestors, inserting each name at the front, until a node yields ""
                // (the Box node or a parentless one). For "Q1" under "Reports" under Box, itemList
                // becomes ["Reports","Q1"], and the path becomes "Box\Reports\Q1", then
                // "Box/Reports/Q1".
                itemList.Add(item.Header.ToString());
                string upperText = GetFolderViewParentText(item);
                do {
                    item = item.Parent as TreeViewItem;
                    if (item != null) {
                        upperText = GetFolderViewParentText(item);
                    } else {
                        upperText = "";
                    }
                    if (!String.IsNullOrWhiteSpace(upperText)) itemList.Insert(0, upperText);
                }
                while (!String.IsNullOrWhiteSpace(upperText));

                lastUsedDirectory = "Box";
                foreach (var str in itemList) {
                    if (str != "Box") {
                        lastUsedDirectory = System.IO.Path.Combine(lastUsedDirectory, str);
                    }
                }

                // Path.Combine uses backslashes on Windows. Converting them gives the same form
                // AddFolders stores.
                lastUsedDirectory = lastUsedDirectory.Replace("\\", "/");
                string folderId = GetFolderIdFromPath(lastUsedDirectory);
                // If the path is not in the list, lastUsedDirectoryId keeps its previous value.
                if (!String.IsNullOrWhiteSpace(folderId)) {
                    lastUsedDirectoryId = folderId;
                }
                SetFolderString();
                fileListBox.Items.Clear();

                // files are not listed in upload mode
                if (showFiles)
                    await UpdateFilesView(lastUsedDirectoryId);
            }
        }

        /// <summary>
        /// Returns the header text, or "" for the node labeled Box or a node without a parent. The
        /// empty result ends the ancestor walk in OnFolderSelected.
        /// </summary>
        private string GetFolderViewParentText(TreeViewItem item) {
            if (item.Parent != null) {
                string itemName = item.Header.ToString();
                if (itemName != "Box") {
                    return itemName;
                } else {
                    return "";
                }
            } else {
                return "";
            }
        }

        /// <summary>
        /// The name is cleared first so a cleared selection, such as after Items.Clear, leaves no
        /// stale file name.
        /// </summary>
        private void OnFileSelected(object sender, SelectionChangedEventArgs e)
        {
            downloadFileName = "";
            FileText.Text = Properties.Resources.SelectedFileString + ": " + downloadFileName;
            // get the selected file name
            if (fileListBox.SelectedItem != null) {
                object selectedFile = fileListBox.SelectedItem;
                if (selectedFile != null) {
                    downloadFileName = selectedFile.ToString();
                    FileText.Text = Properties.Resources.SelectedFileString + ": " + downloadFileName;
                    GoButton.IsEnabled = true;
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            OpenExplorer();
        }

        /// <summary>
        /// Only clears the App's explorerOpen flag, and only when useFixedWV2 is set.
        /// </summary>
        private void OpenExplorer() {
            var app = (App)Application.Current;

            if (app.useFixedWV2) {
                app.explorerOpen = false;
            }
        }

        private void LogoutButton_Click(object sender, RoutedEventArgs e)
        {
            Logout();
        }

        /// <summary>
        /// Assigning false also runs Logout, so it tears down the session and resets the view.
        /// </summary>
        private bool loggedIn { 
            get { 
                return _loggedIn;
            }
            set {
                _loggedIn = value;
                if (_loggedIn) {
                    LogoutButton.IsEnabled = true;
                } else {
                    LogoutButton.IsEnabled = false;
                }

                if (!_loggedIn) {
                    Logout();
                }
            }
        }
    }

    /// <summary>
    /// Wraps a BoxClient. Every Box call needs boxClient to have been set by GenerateAccessToken or
    /// OpenBoxFromAccessToken.
    /// </summary>
    internal class MyBoxClass
    {
        private BoxClient boxClient = null;
        private App pApp = (App)Application.Current;
        
        /// <summary>
        /// Shows the modal BoxLogin dialog and takes whatever client it leaves. The result is true
        /// only if that client is not null.
        /// </summary>
        internal bool GenerateAccessToken()
        {
            BoxLogin bl = new BoxLogin();
            bl.ShowDialog();
            boxClient = bl.boxClient;
            if (boxClient != null) return true;

            return false;
        }

        /// <summary>
        /// Reads the first line of each token file and builds a session with a 3600 second lifetime
        /// and the bearer type. It accepts the session only after CheckConnection succeeds, then
        /// saves the session's current tokens back through the App.
        /// </summary>
        internal async Task<bool> OpenBoxFromAccessToken()
        {
            string accessTokenPath = pApp.GetAccessTokenPath();
            string refreshTokenPath = pApp.GetRefreshTokenPath();
            if (String.IsNullOrWhiteSpace(accessTokenPath) || (String.IsNullOrWhiteSpace(refreshTokenPath))) return false;
            if (!File.Exists(accessTokenPath)) return false;
            if (!File.Exists(refreshTokenPath)) return false;

            string savedAccessToken = null;
            string savedRefreshToken = null;
            using (StreamReader sr = new StreamReader(accessTokenPath)) {
                savedAccessToken = sr.ReadLine();
            }
            using (StreamReader sr = new StreamReader(refreshTokenPath)) {
                savedRefreshToken = sr.ReadLine();
            }
            var auth = new OAuthSession(savedAccessToken, savedRefreshToken, 3600, "bearer");
            IBoxConfig config = new BoxConfigBuilder(App.BoxClientId, App.BoxSecret, new Uri("http://boxsdk")).Build();

            boxClient = new BoxClient(config, auth);
            if (await CheckConnection()) {
                pApp.SaveTokens(auth.AccessToken, auth.RefreshToken);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lists up to 50 items of the root folder "0" as a cheap test call. Any exception is shown
        /// and gives false.
        /// </summary>
        internal async Task<bool> CheckConnection() {
            try {
                // Immediately try to make a call to see if the access token is valid
                await boxClient.FoldersManager.GetFolderItemsAsync("0", 50);
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a root node labeled Box plus the id list seeded with "0"/"Box", or null when
        /// there is no client. With an id other than "0", that folder's subfolders appear under the
        /// Box node with paths relative to it.
        /// </summary>
        internal async Task<Tuple<TreeViewItem, List<IdStruct>>> ListAllFolders(string lastUsedFolderId)
        {
            TreeViewItem tvi = new TreeViewItem();

            tvi.Header = "Box";
            tvi.IsExpanded = true;

            if (lastUsedFolderId == "0") {
                tvi.IsSelected = true;
            }

            List<IdStruct> idPathList = new List<IdStruct>();
            IdStruct ids = new IdStruct();
            ids.id = "0"; ids.path = "Box";
            idPathList.Add(ids);

            Tuple<TreeViewItem, List<IdStruct>> ret = new Tuple<TreeViewItem, List<IdStruct>>(tvi, idPathList);

            if (boxClient != null) {
                await AddFolders(lastUsedFolderId, "Box", tvi, idPathList);
                return ret;
            }

            return null;
        }

        /// <summary>
        /// Depth-first recursion with one request per folder, reading up to 500 entries without
        /// pagination. Each child's path is the parent path plus "/" and its name, so "Reports"
        /// under the root becomes "Box/Reports". Errors are shown and stop only that folder's
        /// level. The result is always true.
        /// </summary>
        private async Task<bool> AddFolders(string lastFolderId, string parentolderPath, TreeViewItem tvi, List<IdStruct> idPathList)
        {
            try {
                var items = await boxClient.FoldersManager.GetFolderItemsAsync(lastFolderId, 500, autoPaginate: false);
                int n = items.Entries.Count;
                for (int i = 0; i < n; i++) {
                    var item = items.Entries[i];
                    // The combined test passes only entries whose type is "folder".
                    if (item.Type != "file" && item.Type == "folder") {
                        TreeViewItem tviNew = new TreeViewItem();
                        tviNew.Header = item.Name;
                        tvi.Items.Add(tviNew);
                        if (item.Id == lastFolderId) {
                            tviNew.IsSelected = true;
                        }

                        IdStruct ids = new IdStruct();
                        ids.id = item.Id;
                        ids.path = parentolderPath + "/" + item.Name;
                        idPathList.Add(ids);
                        await AddFolders(item.Id, ids.path, tviNew, idPathList);
                    }
                }
            } catch (Exception e) {
                MessageBox.Show(e.Message);
            }

            return true;
        }

        /// <summary>
        /// Collects only file entries, storing the bare name as the path, from the first 500
        /// entries. On error the message is shown and whatever was collected is returned.
        /// </summary>
        internal async Task<List<IdStruct>> GetFileList(string folderIdStr) {
            List<IdStruct> idPathList = new List<IdStruct>();
            try {
                var items = await boxClient.FoldersManager.GetFolderItemsAsync(folderIdStr, 500, autoPaginate: false);
                int n = items.Entries.Count;
                for (int i = 0; i < n; i++) {
                    var item = items.Entries[i];
                    if (item.Type == "file") {
                        IdStruct ids = new IdStruct();
                        ids.id = item.Id;
                        ids.path = item.Name;
                        idPathList.Add(ids);
                    }
                }
            } catch (Exception e) {
                MessageBox.Show(e.Message);
            }
            return idPathList;
        }

        /// <summary>
        /// Empty body. Logout calls it before dropping the instance.
        /// </summary>
        internal void Close()
        {
        }

        /// <summary>
        /// Upload a local file and saves it as a specified file name into the specified folder of Box.
        /// </summary>
        /// <param name="fileName">Example: "MyDocument.docx"</param>
        public async Task<bool> UploadFile(string fileName, string localFolder, string destinationFolderId) {
            // The file is stored in Box under fileName within destinationFolderId. The stream is
            // disposed once the upload call returns or throws.
            string uploadFilePath = System.IO.Path.Combine(localFolder, fileName);
            try { 
                // Create a request
                if (File.Exists(uploadFilePath)) {
                    using (FileStream fs = File.OpenRead(uploadFilePath))
                    {
                        BoxFileRequest req = new BoxFileRequest
                        {
                            Name = fileName,
                            Parent = new BoxFolderRequest()
                            {
                                Id = destinationFolderId
                            }
                        };

                        var file = await boxClient.FilesManager.UploadAsync(req, fs);
                        return true;
                    }
                } else {
                    return false;
                }
            } catch (Exception e) {
                MessageBox.Show(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Download a file from Box and save it to the given local path.
        /// </summary>
        /// <param name="fileId">Example: 1234567</param>
        public async Task<bool> DownloadFile(string fileId, string localFilePath)
        {
            try {
                // FileMode.Create creates or truncates the local file before the download starts,
                // so a failed download can leave an empty or partial file at localFilePath.
                using (FileStream outputStream = new FileStream(localFilePath, FileMode.Create, FileAccess.Write))
                {
                    using (var stream = await boxClient.FilesManager.DownloadAsync(id: fileId))
                    {
                        await stream.CopyToAsync(outputStream);
                    }
                }
            } catch (Exception e) {
                MessageBox.Show(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates a folder inside a given parent folder.
        /// </summary>
        /// <param name="name">The name of the new folder.</param>
        /// <param name="parentId">The ID of the parent folder.</param>
        public async Task<bool> CreateFolder(string name, string parentId)
        {
            // Unlike the other calls, any failure returns false without a message.
            // CreateFolderButton_Click shows its own message instead.
            var requestParams = new BoxFolderRequest()
            {
                Name = name,
                Parent = new BoxRequestEntity() { Id = parentId }
            };

            try {
                var folder = await boxClient.FoldersManager.CreateAsync(requestParams);
            } catch {
                return false;
            }
            return true;
        }
    }
}

/*
 * Lets the user browse a network folder with given credentials and pick a file, with folders shown
 * in a tree and the selected folder's files in a list. On load, a background thread connects
 * through ConnectToSharedFolder, then fills the file list and the first level of subfolders and
 * enables the controls on the UI thread. The tree loads lazily: expanding a node fetches the
 * subfolders of each of its children, one level ahead of what is shown. Selecting a folder
 * rebuilds its path from the tree and refreshes the list. Selecting a file records its path, which
 * the caller reads after OK through GetSelectedFilePath and GetSelectedFileName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.IO;
using System.Threading;
using System.Net;
using SmartWorks_MFP6.Views;


namespace SmartWorks_MFP6.Controls 
{
    public partial class ServerFileSelection : BaseDia
    {
        private string serverPath;
        private NetworkCredential credentials;

        private string currentFolderSelection;
        private string currentFilePath;
        private string currentFileName;
        /// <summary>
        /// Root node whose header is the server path, so every path built by GetSelectedPath starts
        /// with it.
        /// </summary>
        private TreeViewItem topItem = new TreeViewItem();
        /// <summary>
        /// Nodes whose children have already had their subfolders loaded. It stops OnItemExpanded
        /// from adding duplicate entries when a node is expanded again.
        /// </summary>
        private List<TreeViewItem> hasBeenExpandedList = new List<TreeViewItem>();
        /// <summary>
        /// Index of the selected entry in the file list, or -1 when no file is selected;
        /// okButton_Click falls back on it.
        /// </summary>
        int lastIndex = -1;
        private ConnectToSharedFolder shared = new ConnectToSharedFolder();

        /// <summary>
        /// No connection is opened here; Window_Loaded opens it on a background thread.
        /// </summary>
        public ServerFileSelection(string serverPathIn, NetworkCredential credentialsIn)
        {
            InitializeComponent();
            this.okButton.hitButton.Click += this.okButton_Click;
            this.okButton.title.Text = Properties.Resources.OkString;
            this.cancelButton.title.Text = Properties.Resources.CancelString;
            this.cancelButton.hitButton.Click += this.cancelButton_Click;
            serverPath = serverPathIn;
            credentials = credentialsIn;
            currentFolderSelection = serverPathIn;
            Title = Properties.Resources.ServerString;
        }
        //Called when user have hit a cancel button
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Errors from closing the connection are ignored so that the dialog always closes.
                shared.Close();
            }
            catch { }
            this.DialogResult = false;
            this.Close();
        }
        private void AddAllSubItems(string folder, TreeViewItem folderItem)
        {
            // The whole body, including the directory listing, runs on the UI thread through the
            // dispatcher, and the caller waits until it finishes. Each new node gets the Expanded
            // handler so it can load its own children later.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {
                List<string> subFolders = new List<string>();
                int numFolders = this.GetSubFolders(folder, ref subFolders);
                if (numFolders == 0)
                {
                    return;
                }
                else
                {
                    foreach (string subFolder in subFolders)
                    {
                        TreeViewItem item = new TreeViewItem();
                        item.Expanded += this.OnItemExpanded;
                        item.Header = subFolder;
                        folderItem.Items.Add(item);
                    }
                }
            }));
        }

        private void OnItemExpanded(object sender, RoutedEventArgs e)
        {
            // Expanded is a routed event that bubbles, so expanding a child also calls this
            // handler for each ancestor. Those ancestors are already in hasBeenExpandedList, so
            // the check makes those calls do nothing.
            TreeViewItem folder = sender as TreeViewItem;
            if (this.hasBeenExpandedList.Contains(folder) == false)
            {
                if (folder.Items.Count != 0)
                {
                    for (int i = 0; i < folder.Items.Count; i++)
                    {
                        TreeViewItem item = folder.Items[i] as TreeViewItem;
                        if (item != null)
                        {
                            // Example: expanding node R\A with child B loads the subfolders of
                            // R\A\B under B, so B shows an expander before it is opened.
                            string fullPath = GetSelectedPath(folder);
                            fullPath = fullPath + "\\" + item.Header.ToString();
                            AddAllSubItems(fullPath, item);
                        }
                    }
                }
                this.hasBeenExpandedList.Add(folder);
            }
        }
        private void UpdateFileList(string folder)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {
                this.folderfileList.Items.Clear();
                // The using block disposes the shared connection object when the listing ends, and
                // GetSubFolders does the same.
                using (this.shared)
                {
                    try
                    {
                        DirectoryInfo d = new DirectoryInfo(folder);
                        FileInfo[] Files = d.GetFiles();
                        if (Files != null)
                        {
                            foreach (FileInfo file in Files)
                            {
                                // Only files accepted by USBFileOpen.HasDefaultExtension are
                                // listed, and only by name; the full path is rebuilt from
                                // currentFolderSelection when a file is selected.
                                if (USBFileOpen.HasDefaultExtension(file))
                                {
                                    this.folderfileList.Items.Add(file.Name);
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // Any error while reading the folder is shown to the user, and the list
                        // stays empty.
                        BaseMessageDialog.ShowDialog(exc.Message, false, true);
                    }
                }
            }));
        }
        //Called when window is being initialized
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            topItem.Name = "top";
            topItem.Header = this.serverPath;
            topItem.Expanded += this.OnItemExpanded;
            this.folderList.Items.Add(topItem);
            // The controls stay disabled until the connection succeeds. On failure only a message
            // is shown, and they remain disabled.
            this.okButton.IsEnabled = false;
            this.folderfileList.IsEnabled = false;
            this.folderList.IsEnabled = false;
            Thread threadAll = new Thread(() =>
            {
                bool ret = this.shared.Connect(this.serverPath, this.credentials, true);
                if (ret == true)
                {
                    // UpdateFileList and AddAllSubItems each marshal to the UI thread themselves,
                    // so this worker thread can call them.
                    this.UpdateFileList(serverPath);
                    this.AddAllSubItems(this.serverPath, this.topItem);
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                    {
                        this.okButton.IsEnabled = true;
                        this.folderfileList.IsEnabled = true;
                        this.folderList.IsEnabled = true;
                        title.Text = Properties.Resources.ServerString;
                    }));
                }
                else
                {
                    BaseMessageDialog.ShowDialog(Properties.Resources.ErrorFailedToContactServerString, false, true);
                }
            });
            try
            {
                threadAll.Start();
            }
            catch 
            {
            }

        }
        /// <summary>
        /// //This function will get all the direct sub folders for a specified folder.
        /// </summary>
        /// <param name="folder">The folder which we are going to get sub folders to</param>
        /// <param name="subFolders">A reference that into which the list of sub folders will be put into.</param>
        /// <returns>The count of the number of folders that were extracted into the subFolders reference</returns>
        private int GetSubFolders(string folder, ref List<string> subFolders)
        {
            // Any error while listing, such as a missing or inaccessible folder, is swallowed, and
            // the method returns 0. Names are appended rather than full paths, the list is not
            // cleared first, and hidden folders are skipped.
            int numFolders = 0;
            using (this.shared)
            {
                DirectoryInfo [] subFolderArray = null;
                try
                {
                    DirectoryInfo info = new DirectoryInfo(folder);
                    subFolderArray = info.GetDirectories();

                }
                catch
                {
                }
                if (subFolderArray != null)
                {
                    foreach (DirectoryInfo subFolderEnum in subFolderArray)
                    {
                        DirectoryInfo subFolder = subFolderEnum;
                        //It is not hidden and it is a directory
                        if (
                            ((subFolder.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden) &&
                            ((subFolder.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                           )
                        {
                            subFolders.Add(subFolder.Name);
                            numFolders++;
                        }
                    }
                }
            }
            return numFolders;
        }

        //This event is called when a new selection of a folder has been chosen by the user
        private void folderList_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            //if a selection is made, get the full path to that folder and list the contents of the folder in the second list box
            TreeView list = sender as TreeView;
            if (list != null)
            {
                //Gets the selected tree item
                TreeViewItem item = list.SelectedItem as TreeViewItem;
                if (item != null) 
                {
                    // The previous file choice is cleared before the list is refreshed, so a file
                    // picked in another folder is never returned.
                    this.currentFilePath = "";
                    this.currentFileName = "";
                    this.lastIndex = -1;
                    this.currentFolderSelection = this.GetSelectedPath(item);
                    this.UpdateFileList(this.currentFolderSelection);
                }
            }
        }

        public string GetSelectedFileName()
        {
            return this.currentFileName;
        }
        public string GetSelectedFilePath()
        {
            return this.currentFilePath;
        }
        /// <summary>
        /// //This function gets the full path of the selected element by the user from the folder tree list box
        /// </summary>
        /// <returns>The full path to the selected folder by the user</returns>
        private string GetSelectedPath(UIElement element)
        {
            //This stack will be used to store all the folders above the selected item
            Stack<TreeViewItem> s = new Stack<TreeViewItem>();
            // Walks up the visual tree from the item and pushes every TreeViewItem ancestor, and
            // the stack then enumerates from the topmost one down. Example: with root R, child A
            // and selected B, A and then R are pushed, enumeration gives R then A, and the result
            // is R\A\B. The element must be a TreeViewItem, since its own header ends the path.
            TreeViewItem vi = element as TreeViewItem;
            TreeViewItem folderName = element as TreeViewItem;
            while (element != null)
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
                vi = element as TreeViewItem;
                if (vi != null)
                {
                    s.Push(vi);
                }
            }
            string path = "";
            foreach (TreeViewItem item in s)
            {
                path += item.Header?.ToString() + "\\";
            }
            path += folderName.Header?.ToString();
            return path;
        }

        //Called when user have hit an OK push button
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The connection is closed before the selection is checked, even when the dialog
                // then stays open.
                this.shared.Close();
            }
            catch { }
            if (!string.IsNullOrEmpty(this.currentFilePath))
            {
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                // Neither a path nor an index was recorded, so the user is told and the dialog
                // stays open.
                if (lastIndex == -1)
                {
                    BaseMessageDialog.ShowDialog(Properties.Resources.NoFileSelectedString, false, true);
                }
                else
                {
                    // Rebuilds the path from the remembered index, but currentFileName is not
                    // updated on this path. An index past the end of the list leaves the dialog
                    // open with no message.
                    if (lastIndex < this.folderfileList.Items.Count)
                    {
                        this.currentFilePath = this.currentFolderSelection + "\\" + this.folderfileList.Items[lastIndex].ToString();
                        this.DialogResult = true;
                        this.Close();
                    }
                }
            }
        }

        //Called when selection has changed 
        private void folderfileList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ListBox list = sender as ListBox;
            if (list != null)
            {
                string file = list.SelectedItem as string;
                // When nothing is selected, for example after the list is cleared, the path
                // becomes empty, the name null and lastIndex -1.
                this.currentFilePath = file == null ? "" : this.currentFolderSelection + "\\" + file;
                this.currentFileName = file;
                this.lastIndex = this.folderfileList.SelectedIndex;
            }
        }
    }
}

/*
 * Lets the user pick a file from the folder passed in as the USB stick path, using a folder tree
 * on one side and a filtered file list on the other. On load the root node gets the stick's
 * first-level subfolders. Expanding any node loads the subfolders of its children, so the tree
 * stays one level ahead of what is shown and nodes with subfolders show an expander. Selecting a
 * folder rebuilds its full path from the tree and refills the file list. Selecting a file records
 * its path, and OK closes with DialogResult true. Callers then read GetSelectedFilePath and
 * GetSelectedFileName.
 */
using SmartWorks_MFP6.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// Interaction logic for USBFileOpen.xaml
    /// </summary>
    public partial class USBFileOpen : Views.BaseDia
    {
        /// <summary>
        /// Shown as the root node's header, so every path GetSelectedPath builds starts with this
        /// text.
        /// </summary>
        string usbStickPath;
        TreeViewItem topItem = new TreeViewItem();
        /// <summary>
        /// When empty, the default extension set applies; otherwise the value is compared exactly
        /// with FileInfo.Extension, so it needs the leading dot and matching case (".pdf" does not
        /// match "A.PDF").
        /// </summary>
        string extensionStr = "";

        /// <summary>
        /// The files the kiosk's open and save lists show when no extension is asked for: .jpg,
        /// .jpeg, .tif, .tiff and .pdf, in any case.
        /// </summary>
        internal static bool HasDefaultExtension(FileInfo file)
        {
            string ext = file.Extension.ToLowerInvariant();
            return ext == ".jpg" || ext == ".jpeg" || ext == ".tif" || ext == ".tiff" || ext == ".pdf";
        }
        /// <summary>
        /// Nodes whose children already had their own subfolders loaded, so expanding them again
        /// adds no duplicate nodes.
        /// </summary>
        List<TreeViewItem> hasBeenExpandedList = new List<TreeViewItem>();
        string currentFolderSelection;
        string currentFilePath;
        string currentFileName;
        /// <summary>
        /// Index of the selected row in the file list, or -1 when none; reset on every folder
        /// change.
        /// </summary>
        int lastIndex = -1;

        /// <summary>
        /// A null extStr keeps the empty filter, meaning the default extensions.
        /// </summary>
        public USBFileOpen(string usbPath, string extStr=null)
        {
            InitializeComponent();
            usbStickPath = usbPath;
            okButton.hitButton.Click += okButton_Click;
            okButton.title.Text = Properties.Resources.OkString;
            cancelButton.hitButton.Click += cancelButton_Click;
            cancelButton.title.Text = Properties.Resources.CancelString;
            if(extStr != null)
            {
                extensionStr = extStr;
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Adds one unexpanded child node per visible subfolder, each wired to OnItemExpanded; an
        /// unreadable or empty folder adds nothing.
        /// </summary>
        private void AddAllSubItems(string folder, TreeViewItem folderItem)
        {
            List<string> subNames = new List<string>();
            int res = GetSubFolders(folder, out subNames);
            if (res != 0)
            {
                foreach (string name in subNames)
                {
                    TreeViewItem sub = new TreeViewItem();
                    sub.Expanded += OnItemExpanded;
                    sub.Header = name;
                    folderItem.Items.Add(sub);
                }
            }
        }

        /// <summary>
        /// Expanded is a bubbling routed event, so expanding a child also runs this handler for
        /// each ancestor with that ancestor as sender; the list check makes those repeat calls do
        /// nothing.
        /// </summary>
        private void OnItemExpanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            if (!hasBeenExpandedList.Contains(item))
            {
                if (item.Items.Count > 0)
                {
                    for (int i = 0; i < item.Items.Count; i++)
                    {
                        TreeViewItem itemNext = item.Items[i] as TreeViewItem;
                        if (itemNext != null)
                        {
                            // The path is rebuilt from the tree each time, which works here
                            // because an expanded item is already in the visual tree.
                            string path = GetSelectedPath(item);
                            path = path + "\\" + itemNext.Header.ToString();
                            AddAllSubItems(path, itemNext);
                        }
                    }
                }
                hasBeenExpandedList.Add(item);
            }
        }

        private void UpdateFileList(string folder)
        {
            // Invoke runs synchronously on the UI thread, so the list is filled before this method
            // returns.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
            {
                // Cleared first so the list only ever shows the current folder's files.
                this.folderfileList.Items.Clear();
                try
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(folder);
                    FileInfo[] files = dirInfo.GetFiles();
                    if (files != null)
                    {
                        foreach (var f in files)
                        {
                            // An empty extension means the default set of .jpg, .jpeg, .tif,
                            // .tiff and .pdf, in any case.
                            if (extensionStr == "")
                            {
                                if (HasDefaultExtension(f))
                                {
                                    this.folderfileList.Items.Add(f.Name);
                                }
                            }
                            else
                            {
                                // Plain string equality, so this filter is case-sensitive, unlike
                                // the default set.
                                if (f.Extension == extensionStr)
                                {
                                    this.folderfileList.Items.Add(f.Name);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors such as a removed stick or a denied folder are shown in a message
                    // dialog; the list stays empty.
                    BaseMessageDialog.ShowDialog(e.Message, false, true);
                }
            }));
        }

        /// <summary>
        /// Returns how many non-hidden subfolders were found and their names. Any exception from
        /// reading the folder is swallowed and gives 0 with an empty list.
        /// </summary>
        private int GetSubFolders(string folder, out List<string> subFolders)
        {
            int count = 0;
            subFolders = new List<string>();
            DirectoryInfo[] infos = null;
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(folder);
                infos = dirInfo.GetDirectories();
            }
            catch
            {

            }
            if (infos != null)
            {
                foreach (var dir in infos)
                {
                    // Hidden folders, such as system folders on the stick, are left out of the
                    // tree.
                    if ((dir.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                        continue;
                    if ((dir.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        subFolders.Add(dir.Name);
                        count++;
                    }
                }
            }
            return count;
        }

        private void folderList_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView view = sender as TreeView;
            if (view != null)
            {
                TreeViewItem item = view.SelectedItem as TreeViewItem;
                if (item != null)
                {
                    // Cleared so OK cannot return a file from the previously selected folder.
                    currentFilePath = "";
                    currentFileName = "";
                    lastIndex = -1;
                    currentFolderSelection = GetSelectedPath(item);
                    UpdateFileList(currentFolderSelection);
                }
            }
        }

        public string GetSelectedFileName()
        {
            return currentFileName;
        }

        public string GetSelectedFilePath()
        {
            return currentFilePath;
        }

        /// <summary>
        /// Walks up the visual tree, pushing every TreeViewItem ancestor. Enumerating the stack
        /// yields the root first, so for a root "R", a child "Docs" and a selected "Scans" the
        /// result is "R\Docs\Scans".
        /// </summary>
        private string GetSelectedPath(UIElement element)
        {
            Stack<TreeViewItem> itemParents = new Stack<TreeViewItem>();
            TreeViewItem curItem = element as TreeViewItem;
            TreeViewItem newItem = element as TreeViewItem;
            while (element != null)
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
                curItem = element as TreeViewItem;
                if (curItem != null)
                {
                    itemParents.Push(curItem);
                }
            }

            string path = "";

            foreach (TreeViewItem item in itemParents)
            {
                // A null header adds nothing but the separator.
                path = path + item.Header?.ToString() + "\\";
            }

            path = path + newItem.Header?.ToString();

            return path;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // The path set by a list selection is checked against the disk, so a file removed
            // since it was listed is rejected with a message.
            if (!String.IsNullOrEmpty(currentFilePath) == true)
            {
                if (File.Exists(currentFilePath) == true)
                {
                    this.DialogResult = true;
                    this.Close();
                }
                else
                {
                    BaseMessageDialog.ShowDialog(Properties.Resources.NoFileSelectedString, false, true);
                }
            }
            else
            {
                // No path and no remembered row means nothing was chosen.
                if (lastIndex == -1)
                {
                    BaseMessageDialog.ShowDialog(Properties.Resources.NoFileSelectedString, false, true);
                    return;
                }
                // The remembered row is used only if it is still inside the list; otherwise the
                // dialog stays open without a message.
                if (lastIndex < this.folderfileList.Items.Count)
                {
                    currentFilePath = currentFolderSelection + "\\" + this.folderfileList.Items[lastIndex].ToString();
                    this.DialogResult = true;
                    this.Close();
                }
            }
        }

        private void folderfileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox view = sender as ListBox;
            if (view != null)
            {
                // When the list is cleared while a row is selected, SelectedItem is null, so the
                // path ends in a backslash and lastIndex becomes -1; File.Exists then rejects that
                // path at OK.
                string selectedFileName = view.SelectedItem as string;
                currentFilePath = currentFolderSelection + "\\" + selectedFileName;
                currentFileName = selectedFileName;
                lastIndex = folderfileList.SelectedIndex;
            }
        }

        /// <summary>
        /// Builds the root node from the stick path and shows its files before any folder is
        /// selected. It also loads the root's subfolders so it can be expanded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            topItem.Name = "top";
            topItem.Header = usbStickPath;
            topItem.Expanded += OnItemExpanded;
            this.folderList.Items.Add(topItem);
            currentFolderSelection = usbStickPath;
            UpdateFileList(usbStickPath);
            AddAllSubItems(usbStickPath, topItem);
        }
    }
}

/*
 * Runs a save-file dialog rooted at a USB path, with a folder tree, a list of matching files and a
 * text box for the file name. The folder tree is filled lazily: a node's children get their own
 * subfolders only when that node is first expanded, so visible nodes can show an expand arrow
 * without walking the whole drive. Picking a folder, picking a file or typing keeps
 * currentFolderSelection, currentFileName and currentFilePath in step, and OK closes with
 * DialogResult true. The caller then reads GetSelectedFilePath, which adds the required extension
 * if it is missing, or GetSelectedFileName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;
using SmartWorks_MFP6.Views;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// Interaction logic for UsbFileSave.xaml
    /// </summary>
    public partial class UsbFileSave : BaseDia
    {
        /// <summary>
        /// Root node whose header is the USB path itself, so every path that GetSelectedPath builds
        /// starts with it.
        /// </summary>
        TreeViewItem topItem = new TreeViewItem();

        string usbStickPath = null;
        string currentFolderSelection = null;
        string currentFilePath = null;
        string currentFileName = null;
        string extensionStr = "";
        string initStartName = "";

        /// <summary>
        /// Nodes whose children have already been given their subfolders; stops them being added
        /// twice on later expansions.
        /// </summary>
        List<TreeViewItem> hasBeenExpandedList = new List<TreeViewItem>();

        /// <summary>
        /// Index in the file list of the last picked file; -1 means none. It is reset whenever the
        /// folder changes, because the list is then rebuilt.
        /// </summary>
        int lastIndex = -1;

        public UsbFileSave(string usbPath, string extStr = null, string fname = null)
        {
            InitializeComponent();
            usbStickPath = usbPath;
            okButton.hitButton.Click += okButton_Click;
            okButton.title.Text = Properties.Resources.OkString;
            cancelButton.hitButton.Click += cancelButton_Click;
            cancelButton.title.Text = Properties.Resources.CancelString;

            // extensionStr stays "" unless a non-blank value is given. It is compared with
            // FileInfo.Extension, so it needs its leading dot, as in ".pdf".
            if (!string.IsNullOrWhiteSpace(extStr))
            {
                this.extensionStr = extStr;
            }

            if (!string.IsNullOrWhiteSpace(fname))
            {
                this.initStartName = fname;
            }

            this.fileNameEdit.PreviewTextInput += this.OnPreviewSaveAsEdit;
        }

        void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Only the first character of each text input is checked against the App's rule, and empty
        /// input is swallowed too; Handled = true keeps the text out of the box.
        /// </summary>
        void OnPreviewSaveAsEdit(object sender, TextCompositionEventArgs e)
        {
            var curApp = (App)Application.Current;
            string userEntry = e.Text;
            if (userEntry != "")
            {
                if (!curApp.CheckValidFileChar(userEntry[0]))
                {
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Adds one level only: a child node for each visible subfolder, each listening for its own
        /// first expansion. Deeper levels come from OnItemExpanded.
        /// </summary>
        void AddAllSubItems(string folder, TreeViewItem folderItem)
        {
            List<string> subFoldersOfFolder = new List<string>();
            if (GetSubFolders(folder, ref subFoldersOfFolder) != 0)
            {
                foreach (string subFolderName in subFoldersOfFolder)
                {
                    TreeViewItem item = new TreeViewItem();
                    item.Expanded += OnItemExpanded;
                    item.Header = subFolderName;
                    folderItem.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// The expanded node's children already exist, so each of them is given its own subfolders
        /// here, which lets it show an expand arrow before it is opened. Expanded is a bubbling
        /// routed event, so ancestors' handlers run again as well; hasBeenExpandedList turns those
        /// runs into no-ops.
        /// </summary>
        void OnItemExpanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvItem = sender as TreeViewItem;
            if (!this.hasBeenExpandedList.Contains(tvItem))
            {
                if (tvItem.Items.Count > 0)
                {
                    for (int i = 0; i < tvItem.Items.Count; i++)
                    {
                        TreeViewItem childTvItem = tvItem.Items[i] as TreeViewItem;
                        if (childTvItem != null)
                        {
                            // For example, expanded node path "E:\Scans" plus child header "Work"
                            // gives "E:\Scans\Work".
                            string newPath = this.GetSelectedPath(tvItem);
                            newPath = newPath + "\\" + childTvItem.Header.ToString();
                            this.AddAllSubItems(newPath, childTvItem);
                        }
                    }
                }
                this.hasBeenExpandedList.Add(tvItem);
            }
        }

        void UpdateFileList(string folder)
        {
            // Invoke runs the refresh synchronously on the UI thread, so the list is complete when
            // this method returns.
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // Clearing drops the current selection, which fires
                // folderfileList_SelectionChanged with no selected item; that handler returns
                // early.
                this.folderfileList.Items.Clear();
                try
                {
                    DirectoryInfo di = new DirectoryInfo(folder);
                    FileInfo[] rgFiles = di.GetFiles();
                    if (rgFiles != null)
                    {
                        foreach (FileInfo fi in rgFiles)
                        {
                            // A required extension is matched case-sensitively. Without one,
                            // jpg, jpeg, tif, tiff and pdf files are shown, in any case.
                            if (extensionStr == "")
                            {
                                if (USBFileOpen.HasDefaultExtension(fi))
                                {
                                    this.folderfileList.Items.Add(fi.Name);
                                }
                            }
                            else
                            {
                                if (fi.Extension == extensionStr)
                                    this.folderfileList.Items.Add(fi.Name);
                            }
                        }
                    }
                }
                catch (Exception excp)
                {
                    BaseMessageDialog.ShowDialog(excp.Message, false, true);
                }
            }));
        }

        /// <summary>
        /// Appends to subFolders rather than replacing it, and returns how many names it added. An
        /// unreadable folder yields 0 and adds nothing.
        /// </summary>
        int GetSubFolders(string folder, ref List<string> subFolders)
        {
            int iCount = 0;
            DirectoryInfo[] rgDirs = null;
            try
            {
                DirectoryInfo di = new DirectoryInfo(folder);
                rgDirs = di.GetDirectories();
            }
            catch
            {
                //no access or something wrong, ignore this issue!
            }

            if (rgDirs != null)
            {
                foreach (DirectoryInfo dirInfo in rgDirs)
                {
                    // Hidden folders are left out of the tree.
                    if ((dirInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                        continue;

                    //only list directory
                    if ((dirInfo.Attributes & FileAttributes.Directory) != FileAttributes.Directory)
                        continue;

                    subFolders.Add(dirInfo.Name);
                    ++iCount;
                }
            }
            return iCount;
        }

        /// <summary>
        /// A new folder makes lastIndex meaningless. The typed name is kept and moved into the new
        /// folder.
        /// </summary>
        void folderList_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView tree = sender as TreeView;
            if (tree != null)
            {
                TreeViewItem tvsItem = tree.SelectedItem as TreeViewItem;
                if (tvsItem != null)
                {
                    this.currentFilePath = "";
                    this.lastIndex = -1;
                    this.currentFolderSelection = GetSelectedPath(tvsItem);
                    this.currentFilePath = currentFolderSelection + "\\" + currentFileName;
                    UpdateFileList(this.currentFolderSelection);
                }
            }
        }

        public string GetSelectedFileName()
        {
            return this.currentFileName;
        }

        /// <summary>
        /// Example: name "User", folder "E:", extension ".pdf" gives "E:\User.pdf", while a name
        /// already ending in ".pdf" is left as it is. With no extension, EndsWith("") is true, so
        /// nothing is added.
        /// </summary>
        public string GetSelectedFilePath()
        {
            if (this.extensionStr != null)
            {
                if (!currentFilePath.EndsWith(this.extensionStr))
                {
                    currentFilePath += this.extensionStr;
                }
            }
            return this.currentFilePath;
        }

        /// <summary>
        /// Walks up the visual tree and collects each TreeViewItem ancestor. A stack enumerates
        /// from its last push, which is the outermost ancestor, so headers come out root first. If
        /// no TreeViewItem ancestor is found, only the item's own header is returned.
        /// </summary>
        string GetSelectedPath(UIElement element)
        {
            Stack<TreeViewItem> itemStack = new Stack<TreeViewItem>();
            TreeViewItem aTvi = element as TreeViewItem;
            TreeViewItem curAtvi = element as TreeViewItem;
            while (element != null)
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
                aTvi = element as TreeViewItem;
                if (aTvi != null)
                {
                    itemStack.Push(aTvi);
                }
            }

            string selectedPath = "";
            foreach (TreeViewItem item in itemStack)
            {
                selectedPath += item.Header?.ToString() + "\\";
            }
            selectedPath += curAtvi.Header?.ToString();
            return selectedPath;
        }

        void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Any non-blank file name, typed or picked, closes the dialog at once.
            if (!string.IsNullOrWhiteSpace(currentFileName))
            {
                DialogResult = true;
                Close();
                return;
            }
            // With a blank name, falls back to the last picked file in the list. If there is
            // neither, the click does nothing and the dialog stays open.
            if (this.lastIndex >= 0 && this.lastIndex < this.folderfileList.Items.Count)
            {
                currentFilePath = currentFolderSelection + "\\" + folderfileList.Items[lastIndex].ToString();
                DialogResult = true;
                Close();
            }
        }

        void folderfileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox tree = sender as ListBox;
            if (tree != null)
            {
                var selectedFileName = tree.SelectedItem as string;
                if (selectedFileName == null)
                {
                    return;
                }
                // Setting the text box below also fires fileNameEdit_TextChanged, which rebuilds
                // this same path.
                currentFilePath = currentFolderSelection + "\\" + selectedFileName;
                currentFileName = selectedFileName;
                this.fileNameEdit.Text = currentFileName;
                this.lastIndex = folderfileList.SelectedIndex;
            }
        }

        /// <summary>
        /// Order matters here. currentFolderSelection is set before anything builds a path from it,
        /// and the path is built last, once the start name is known (otherwise the resource
        /// UserString). So the result does not depend on whatever the selection handler computed
        /// while the name was still unset.
        /// </summary>
        void BaseDia_Loaded(object sender, RoutedEventArgs e)
        {
            topItem.Name = "top";
            topItem.Header = this.usbStickPath;
            topItem.Expanded += OnItemExpanded;

            folderList.Items.Add(topItem);
            this.currentFolderSelection = this.usbStickPath;
            UpdateFileList(usbStickPath);
            AddAllSubItems(usbStickPath, topItem);
            topItem.IsSelected = true;
            if (string.IsNullOrEmpty(initStartName))
            {
                currentFileName = Properties.Resources.UserString;
            }
            else
            {
                currentFileName = initStartName;
            }
            this.fileNameEdit.Text = this.currentFileName;
            this.currentFilePath = currentFolderSelection + "\\" + currentFileName;
        }

        void fileNameEdit_TextChanged(object sender, TextChangedEventArgs e)
        {
            // No extension is added here; only GetSelectedFilePath adds it.
            this.currentFileName = this.fileNameEdit.Text;
            this.currentFilePath = currentFolderSelection + "\\" + currentFileName;
        }
    }
}

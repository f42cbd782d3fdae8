using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media;
using System.Windows.Threading;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for FileManageView.xaml
    /// </summary>
    public partial class FileManageView : Window
    {
        /// <summary>
        /// Application.Current is cast to App once per window; the USB, restricted-folder and
        /// file-char helpers all come through this reference.
        /// </summary>
        App             pApp            =   (App)Application.Current;
        /// <summary>
        /// Full path of the folder picked in the tree; null until Window_Loaded runs, so SavetoUSB
        /// and OnDeleteClick do nothing before then.
        /// </summary>
        string                              currentFolderSelection;
        TreeViewItem                        currentFolderTviSelection;
        /// <summary>
        /// Bare file names (no folder) of the files ticked in fileList; it is rebuilt from the
        /// ListBox on every selection change and cleared whenever the folder list is refreshed.
        /// </summary>
        List<string>                        selectedfileList        =   new List<string>();
        TreeViewItem                        topItem                 =   new TreeViewItem();
        /// <summary>
        /// Guards OnItemExpanded so each tree item gets its grandchildren added only once, even if
        /// Expanded fires more than once.
        /// </summary>
        List<TreeViewItem>                  hasBeenExpandedList     =   new List<TreeViewItem>();
        string startPathStr;
        string extensionStr;

        /// <summary>
        /// startPath is the root of the tree and is stripped from every path copied to USB, so all
        /// browsed paths must begin with it. extStr, when given, must match FileInfo.Extension
        /// exactly, dot included and case-sensitive.
        /// </summary>
        public FileManageView(string startPath, bool showDeleteButton = true, bool showCopyButton = true, string extStr = null)
        {
            InitializeComponent();

            startPathStr    =  startPath;
            extensionStr    =  extStr;

            selectAllFilesButton.title.Text                     =   Properties.Resources.SelectAllString;
            selectAllFilesButton.hitButton.Click                +=  OnSelectAllFiles;
            deselectAllFilesButton.title.Text                   =   Properties.Resources.DeselectAllString;
            deselectAllFilesButton.hitButton.Click              +=  OnDeselectAllFiles;
            deleteButton.hitButton.Click                        +=  OnDeleteClick;
            savetoUSBButton.hitButton.Click                     +=  OnSavetoUSB;
            savetoUSBButton.title.Text                          =   Properties.Resources.SaveToUSBDriveString;
            deleteButton.title.Text                             =   Properties.Resources.DeleteString;
            BackButton.contentControl1.Content                  =   "BACK";
            BackButton.hitButton.Click                          +=  OnBackButton;

            if(showDeleteButton == true)
                deleteButton.Visibility             =   Visibility.Visible;
            else
                deleteButton.Visibility             =   Visibility.Collapsed;

            if(showCopyButton == true)
                savetoUSBButton.Visibility              =   Visibility.Visible;
            else
                savetoUSBButton.Visibility              =   Visibility.Collapsed;
        }
        private void OnDeselectAllFiles(object sender, RoutedEventArgs e)
        {
            selectedfileList.Clear();
            UpdateFileList(currentFolderSelection);
            folderList.Focus();
        }

        /// <summary>
        /// Clears the list first and then selects each item; every selection change raises
        /// fileList_SelectionChanged, which rebuilds selectedfileList from SelectedItems.
        /// </summary>
        void OnSelectAllFiles(object sender, RoutedEventArgs e)
        {
            // change the selection to be all selected
            selectedfileList.Clear();

            if (fileList.Items.Count > 0)
            {
                for (int i = 0; i < fileList.Items.Count; i++)
                {
                    // Items are selected through SelectedItems, so rows without a generated
                    // container are selected as well.
                    object item = fileList.Items[i];
                    if (!fileList.SelectedItems.Contains(item))
                        fileList.SelectedItems.Add(item);
                }
                fileList.Focus();
            }
        }

        private void OnBackButton(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnSavetoUSB(object sender, RoutedEventArgs e)
        {
            // Stops before the wait window opens, so the copy never starts without a removable
            // drive.
            if(pApp.GetRemovableDriveAvailable() == false)
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.PleaseInsertUSBMemoryStickString, false, true);
                return;
            }

            WaitWindow2 waitWindow = new WaitWindow2();

            waitWindow.SetTitleMessage(Properties.Resources.PleaseWaitString);
            // The copy runs through WaitWindow2 with this window's Dispatcher passed in, so the UI
            // updates inside the work go through Dispatcher.Invoke.
            waitWindow.Show(() => SavetoUSB(), this.Dispatcher);
        }

        /// <summary>
        /// With files ticked, only those files are copied from the current folder; otherwise the
        /// whole folder tree is copied. Any exception ends the copy silently.
        /// </summary>
        void SavetoUSB()
        {
            try
            {
                bool anyFilesSelected = false;
                if (selectedfileList != null && selectedfileList.Count > 0)
                    anyFilesSelected = true;

                // this is a selected path
                if (currentFolderSelection != null)
                {
                    // Builds the matching folder chain on the stick and returns the part of the
                    // path below startPathStr, for example "\A\B" for startPathStr "D:\Scan" and
                    // folder "D:\Scan\A\B".
                    string remainingPath    =   CreateFolderOnUsb(currentFolderSelection);
                    bool overWrite = true;
                    string sourcePath = currentFolderSelection;
                    if (sourcePath.EndsWith("\\") == false)
                        sourcePath += "\\";
                    if (anyFilesSelected == true)
                    {
                        if (selectedfileList.Count > 0)
                        {
                            // if there is selected files then we are only copying the selected files
                            foreach (string fileStr in selectedfileList)
                            {
                                string sourceFileStr = sourcePath + fileStr;
                                // This uses usbDriveStr plus the relative path, while
                                // CopyFileToUsb uses GetUsbFolder(), so both must point at the
                                // same root for files and folders to line up.
                                string destFileStr = pApp.usbDriveStr + remainingPath+"\\"+fileStr;

                                System.IO.File.Copy(sourceFileStr, destFileStr, overWrite);
                            }
                        }
                    }
                    else
                    {

                        // no files selected so we are going for the whole folder
                        // 1. we need to create all the folders
                        List<string> directoryList  =   new List<string>();
                        // All folders are created before any file is copied, because File.Copy
                        // does not create a missing destination folder.
                        GetAllPaths(ref directoryList, currentFolderSelection, true);      // true indicates directories only

                        foreach (string path in directoryList)
                        {
                            CreateFolderOnUsb(path);
                        }
                        // 2. add all the files to all directories
                        List<string> filePathList   =   new List<string>();
                        GetAllPaths(ref filePathList, currentFolderSelection, false);      // false indicates files only
                        foreach (string path in filePathList)
                        {
                            CopyFileToUsb(path);
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Copies one file to the same relative place under the USB folder. There is no overwrite
        /// flag, so a file that already exists is skipped, and the failure is swallowed.
        /// </summary>
        void CopyFileToUsb(string fileStr)
        {
            try
            {
                // we don't need the startPathStr part
                string newFolderStr =   fileStr.Substring(startPathStr.Length);

                // on the usb stick we need to add that to the end
                string usbStr       =   pApp.GetUsbFolder();
                usbStr              +=  newFolderStr;

                System.IO.File.Copy(fileStr, usbStr);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates each level of the relative path under the USB folder in turn. Empty segments
        /// from leading or doubled backslashes are skipped. The result is usbFolder + "A\" + "B\",
        /// so GetUsbFolder() is expected to end in a backslash.
        /// </summary>
        string CreateFolderOnUsb(string foldertoCopy)
        {
            // we don't need the startPathStr part

            string newFolderStr = foldertoCopy.Substring(startPathStr.Length);

            string[]    folders     =    newFolderStr.Split('\\');

            string usbStr = pApp.GetUsbFolder();

            foreach (string folder in folders)
            {
                if (!string.IsNullOrWhiteSpace(folder))
                {
                    usbStr += folder;

                    if (Directory.Exists(usbStr) == false)
                    {
                        Directory.CreateDirectory(usbStr);
                    }

                    usbStr += "\\";
                }
            }

            return newFolderStr;
        }

        /// <summary>
        /// Depth-first walk below directoryStr: files only, or folders only, with each parent
        /// listed before its children. The start folder itself is never added. A folder that cannot
        /// be read is skipped along with everything below it.
        /// </summary>
        void GetAllPaths(ref List<string> pathList, string directoryStr, bool directoriesOnly)
        {
            if(Directory.Exists(directoryStr))
            {
                if (directoriesOnly == false)
                {
                    AddDirectoriesFilesToList(ref pathList, directoryStr);
                }

                string[] directories = null;
                try
                {
                    directories = Directory.GetDirectories(directoryStr);
                }
                catch
                {
                }
                if (directories != null)
                {
                    foreach(string directory in directories)
                    {
                        if (directoriesOnly == true)
                        {
                            pathList.Add(directory);
                        }

                        GetAllPaths(ref pathList, directory, directoriesOnly);
                    }
                }
            }
        }

        void AddDirectoriesFilesToList(ref List<string> pathList, string directory)
        {
            if (Directory.Exists(directory))
            {
                string[] files = null;
                try
                {
                    files = Directory.GetFiles(directory);
                }
                catch
                {

                }
                if(files != null)
                {
                    foreach(string file in files)
                    {
                        pathList.Add(file);
                    }
                }
            }
        }

        /// <summary>
        /// The restricted scan folder may have only its selected files deleted, never the folder
        /// itself.
        /// </summary>
        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(currentFolderSelection))
                return;

            // restrictedScanFolder is compared with a trailing backslash added here, but without
            // one in OnDelete step 3.
            if (currentFolderSelection + "\\" == pApp.restrictedScanFolder)
            {
                if (selectedfileList.Count == 0)
                    return;
            }


            AreYouSureDialog confirmDialog = new AreYouSureDialog();

            if (selectedfileList.Count == 0)
                confirmDialog.title.Text = Properties.Resources.DeleteFilesAndFoldersString;
            else
                confirmDialog.title.Text = Properties.Resources.DeleteFilesString;

            bool? confirmationResult = confirmDialog.ShowDialog();

            if (confirmationResult.HasValue && confirmationResult.Value)
            {
                WaitWindow2 waitWindow = new WaitWindow2();
                waitWindow.SetTitleMessage(Properties.Resources.PleaseWaitString);
                waitWindow.Show(() => OnDelete(), this.Dispatcher);
            }
        }

        /// <summary>
        /// Runs in the wait window. Each error code is 1 for a file from the selection, 2 for a
        /// file in the tree, 3 for a folder; only the last failure is kept, and it is reported only
        /// in the whole-folder branch.
        /// </summary>
        void OnDelete()
        {
            int errorCode = 0;
            string errorMsgStr = "";
            try
            {
                // this is a selected path

                // if there are files selected then we only wan to remove the selected files
                bool anyFilesSelected = false;
                if (selectedfileList != null && selectedfileList.Count > 0)
                    anyFilesSelected = true;

                if (anyFilesSelected == true)
                {
                    // 1. first delete the selected files
                    foreach (string file in selectedfileList)
                    {
                        // Path.Combine works with or without a trailing separator on the folder,
                        // unlike the string joins in SavetoUSB.
                        string filePath     =   System.IO.Path.Combine(   currentFolderSelection, file );

                        try
                        {
                            if (System.IO.File.Exists(filePath))
                                System.IO.File.Delete(filePath);
                        }
                        catch (Exception exc)
                        {
                            errorCode = 1;
                            errorMsgStr = exc.Message;
                        }
                    }
                    // 2.  then re-update the directory list as files would have changed
                    // This is quicker than doing a scan of the whole strucutre and can be used for just the one update
                    UpdateFileList(currentFolderSelection);
                }
                else
                {
                    // 1. delete all the files first
                    List<string> filepathList = new List<string>();
                    // get all files in all sub directories
                    GetAllPaths(ref filepathList, currentFolderSelection, false);

                    // remove all the files
                    foreach (string filePath in filepathList)
                    {
                        try
                        {
                            System.IO.File.Delete(filePath);
                        }
                        catch (Exception exc)
                        {
                            errorCode = 2;
                            errorMsgStr = exc.Message;
                        }
                    }

                    // 2. remove the empty folders
                    List<string> folderPathList = new List<string>();
                    // get all directories
                    GetAllPaths(ref folderPathList, currentFolderSelection, true);
                    // Folders are deleted in reverse of the parent-first order from GetAllPaths,
                    // so children go before parents; Directory.Delete without recursion fails on a
                    // folder that is not empty.
                    if (folderPathList.Count > 0)
                    {
                        // remove all the folders
                        for (int index = folderPathList.Count - 1; index >= 0; index--)
                        {
                            try
                            {
                                // be careful not to remove things that we shouldn't like
                                // the start folder itself
                                if (folderPathList[index] != startPathStr)
                                {
                                    // also check if it is a hidden or system folder
                                    bool canBeDeleted = true;
                                    DirectoryInfo dInfo = new DirectoryInfo(folderPathList[index]);
                                    if ((dInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                                        canBeDeleted = false;

                                    if ((dInfo.Attributes & FileAttributes.System) == FileAttributes.System)
                                        canBeDeleted = false;

                                    if(canBeDeleted)
                                        System.IO.Directory.Delete(folderPathList[index]);
                                }
                            }
                            catch (Exception exc)
                            {
                                errorCode = 3;
                                errorMsgStr = exc.Message;
                            }
                        }
                    }

                    // 3. remove the selected folder but only if it isn't the restrictedscan folder
                    if (currentFolderSelection != pApp.restrictedScanFolder && currentFolderSelection != startPathStr)
                    {
                        try
                        {
                            // GetParent is null only for a root path, so a drive root is never
                            // deleted.
                            if (System.IO.Directory.GetParent(currentFolderSelection) != null)
                                System.IO.Directory.Delete(currentFolderSelection);
                        }
                        catch
                        {
                        }

                        // now to remove from the folder list
                        // this is always going to be done on the the UI thread so can be done inside the Dispatcher
                        if (currentFolderTviSelection != null)
                        {
                            // Tree items may only be changed on the UI thread, and this method
                            // runs from the wait window.
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                            {
                                // remove from the parent list
                                // and select the top item
                                currentFolderTviSelection.IsSelected = false;
                                ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(currentFolderTviSelection);
                                if (itemsControl != null)
                                {
                                    // remove it
                                    itemsControl.Items.Remove(currentFolderTviSelection);
                                    // set the top item as the selected
                                    topItem.IsSelected = true;

                                    // reset the member variables
                                    currentFolderTviSelection = null;
                                    // After the folder is removed the view falls back to the root;
                                    // without this reset, later actions would target a path that
                                    // no longer exists.
                                    currentFolderSelection = startPathStr;
                                    // update the list
                                    UpdateFileList(currentFolderSelection);

                                    folderList.Items.Refresh();
                                    folderList.Focus();
                                }

                            });
                        }
                    }

                    if (errorCode != 0)
                        BaseMessageDialog.ShowDialog(Properties.Resources.ErrorString + "(" + errorCode.ToString() + ")\n" + errorMsgStr, false, true);
                }
            }
            catch (Exception exc)
            {
                string str = exc.Message;
            }
        }

        /// <summary>
        /// Adds one child item per visible subfolder but does not go deeper. Grandchildren are
        /// added when the parent is expanded, so every visible item that has subfolders already
        /// shows an expander.
        /// </summary>
        void AddAllSubItems(string folder, TreeViewItem folderItem)
        {
            // need to make a determination if there are any sub folders
            // if there are then we need to add a place holder which can be updated to the real sub folders
            // when it is expanded

            List<string>    folderList  =   new List<string>();

            // get all the folders in the directory
            if (GetSubFolders(folder, ref folderList) == 0)
                return;

            foreach ( string subFolder in folderList )
            {
                // make a placeholder TreeViewItem to indicate to the user that there are more items below
                TreeViewItem    tviItem =   new TreeViewItem();
                tviItem.Expanded        +=  OnItemExpanded;
                tviItem.Header          =   subFolder;
                folderItem.Items.Add(tviItem);
            }
        }

        private void OnItemExpanded(object sender, RoutedEventArgs e)
        {
            // now we can update the list
            var focusedElement  =   sender as TreeViewItem;

            // The hasBeenExpanded list is required because for some reason TreeViewItem_Expanded gets called multiple times.
            // It needs to be processed just first be expansion

            // we need to check whether this has been expanded before as occaionally this function gets
            // called more than once which creates duplicates sub-folder items
            if (!hasBeenExpandedList.Contains(focusedElement))
            {
                // check its children first and they have some children
                // update them with the subfolders from this actual directory
                // because they will have contain a blank item
                // otherwise we would loose a level when using the treeview
                if (focusedElement.Items.Count != 0)
                {
                    // loop through all the items and add all the sub items to them
                    for ( int index = 0; index < focusedElement.Items.Count; index++)
                    {
                        TreeViewItem treeItem   =   focusedElement.Items[index] as TreeViewItem;
                        if(treeItem != null)
                        {
                            // this is the new directory to update
                            string directoryStr = GetSelectedPath(focusedElement);
                            // The path comes from the visual tree, so the expanded item must
                            // already be realised under folderList for GetSelectedPath to rebuild
                            // the full path.
                            directoryStr += "\\" + treeItem.Header.ToString();
                            AddAllSubItems(directoryStr, treeItem);
                        }
                    }
                }
                // add it to the list of items that have been expanded
                hasBeenExpandedList.Add(focusedElement);
            }
        }

        /// <summary>
        /// Returns the number of visible subfolder names added. An unreadable folder counts as 0,
        /// which means the caller treats it as having no children.
        /// </summary>
        int GetSubFolders(string folder, ref List<string> subFolders)
        {
            int folderCount = 0;
            DirectoryInfo[] folderArray = null;
            try
            {
                DirectoryInfo dir               =   new DirectoryInfo(folder);
                folderArray                     =   dir.GetDirectories();
            }
            catch
            {
            }
            // get all this directories sub folders
            if (folderArray != null)
            {
                foreach (DirectoryInfo folderInfo in folderArray)
                {
                    // don't care about the hidden folders or the file folders
                    if ( ((folderInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden) &&
                         ((folderInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory) )
                    {
                        subFolders.Add(folderInfo.Name);
                        folderCount++;
                    }
                }
            }
            return folderCount;
        }

        /// <summary>
        /// The selection is cleared before the items are rebuilt, because the old names do not
        /// belong to the new folder.
        /// </summary>
        void UpdateFileList(string folder)
        {
            // make sure we clear the selected list before the Dispatcher 
            // runs
            if(selectedfileList != null)
            {
                selectedfileList.Clear();
            }

            // the list is updated on the UI thread
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate 
            {

                fileList.Items.Clear();
                try
                {
                    DirectoryInfo folderInfo      =   new DirectoryInfo(folder);
                    FileInfo[] fileInfoArray      =   folderInfo.GetFiles();
                    if (fileInfoArray != null)
                    {
                        foreach (FileInfo file in fileInfoArray)
                        {
                            // Check the extensions of the file names here, if we have an extension to check
                            if(string.IsNullOrWhiteSpace(extensionStr))
                            {
                                fileList.Items.Add(file.Name);
                            }
                            else
                            {
                                // needs to match exacty
                                if(file.Extension == extensionStr)
                                    fileList.Items.Add(file.Name);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    BaseMessageDialog.ShowDialog(e.Message, false, true);
                }
            });
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // set up the top directory for this path
            topItem.Name                =   "top";
            topItem.Header              =   startPathStr;
            // this is an expand which only is called once until the window is closed
            topItem.Expanded            +=  OnItemExpanded;

            // add it to the a list
            folderList.Items.Add(topItem);

            currentFolderSelection      =   startPathStr;

            // populate the file list using the base folder
            UpdateFileList(startPathStr);

            // need these lines to be added and called once so the folder list that is opened up
            // and all the subfolders are correctly populated
            AddAllSubItems(startPathStr, topItem);
        }

        /// <summary>
        /// Joins headers from the outermost TreeViewItem down to element. The root header is
        /// startPathStr, so "D:\Scan" and "A", "B" give "D:\Scan\A\B". A root header that ends in a
        /// backslash would produce a doubled one.
        /// </summary>
        string GetSelectedPath(UIElement element)
        {
            // need to go trace back up to the parents to see how far down we are
            Stack<TreeViewItem> treeViewItemsStack = new Stack<TreeViewItem>();

            TreeViewItem currentItem           =   element as TreeViewItem;
            TreeViewItem firstItem             =   element as TreeViewItem;

            while (element != null)
            {
                element         = VisualTreeHelper.GetParent(element) as UIElement;
                currentItem     = element as TreeViewItem;

                if (currentItem != null)
                {
                    treeViewItemsStack.Push(currentItem);
                }

            }

            string fullPath = "";

            foreach (TreeViewItem tvi in treeViewItemsStack)
            {
                // A Stack enumerates most-recently-pushed first, and the walk pushes the nearest
                // parent first, so this loop runs from the root downward.
                fullPath += tvi.Header?.ToString() + "\\";
            }

            fullPath += firstItem.Header?.ToString();

            return fullPath;
        }

        private void folderList_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var focusedElement  =   sender as TreeView;

            if(focusedElement != null)
            {
                // if we can get the actual item then we can try to select or unselect it
                TreeViewItem currentItem    =   focusedElement.SelectedItem as TreeViewItem;

                if( currentItem != null )
                {
                    // make sure we de select all the previously selected files
                    if (selectedfileList != null)
                    {
                        selectedfileList.Clear();
                    }

                    currentFolderSelection      =   GetSelectedPath(currentItem);
                    currentFolderTviSelection   =   currentItem;

                    // if this folder was selected then update the potential list of files
                    UpdateFileList(currentFolderSelection);
                }
            }
        }

        /// <summary>
        /// The list is rebuilt from SelectedItems rather than from e.AddedItems, so it always
        /// matches what is shown as selected.
        /// </summary>
        private void fileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lbox = sender as ListBox;

            // The idea is to build the selected file list based on what is actually selected
            // in this box each time.  This way we don't need event handlers for each item that is clicked
            selectedfileList.Clear();

            if (lbox != null && lbox.Items.Count > 0)
            {
                for (int i = 0; i < lbox.Items.Count; i++)
                {
                    object item = lbox.Items.GetItemAt(i);
                    if (item != null)
                    {
                        if(lbox.SelectedItems.Contains(item))
                        {
                            string filename = item.ToString();
                            selectedfileList.Add(filename);
                        }
                    }
                }
            }
        }
    }
}

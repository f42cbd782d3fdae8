using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Views;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for UsbFolderSelection.xaml. Picks a folder under a root folder (the USB
    /// stick or the local scan folder); the picked path is read with GetSelectedPath after OK.
    /// </summary>
    public partial class UsbFolderSelection : BaseDia
    {
        string rootPath;
        string startPath;
        string currentSelection;
        TreeViewItem topItem = new TreeViewItem();

        /// <summary>
        /// allowNewFolder offers a button that makes a folder under the selected one; startFolder,
        /// when it lies under rootFolder, is selected when the dialog opens.
        /// </summary>
        public UsbFolderSelection(bool allowNewFolder, string rootFolder, string startFolder = null)
        {
            InitializeComponent();
            rootPath = rootFolder.TrimEnd('\\');
            // a drive's root keeps its backslash: "E:" alone is the drive's current folder
            if (rootPath.EndsWith(":"))
            {
                rootPath += "\\";
            }
            startPath = startFolder;
            currentSelection = rootPath;

            title.Text = Properties.Resources.FolderString;
            okButton.title.Text = Properties.Resources.OkString;
            okButton.hitButton.Click += OnOkButton;
            okButton.hitButton.IsDefault = true;
            cancelButton.title.Text = Properties.Resources.CancelString;
            cancelButton.hitButton.IsCancel = true;
            newFolderButton.title.Text = Properties.Resources.NewFolderString;
            newFolderButton.hitButton.Click += OnNewFolderButton;
            if (!allowNewFolder)
            {
                newFolderButton.Visibility = Visibility.Collapsed;
            }
        }

        public string GetSelectedPath()
        {
            return currentSelection;
        }

        void BaseDia_Loaded(object sender, RoutedEventArgs e)
        {
            InitItem(topItem, rootPath, rootPath);
            folderList.Items.Add(topItem);
            topItem.IsExpanded = true;

            // Opens the tree down to the start folder, one level at a time, and selects the
            // deepest folder of it that exists.
            TreeViewItem selectItem = topItem;
            if (!string.IsNullOrWhiteSpace(startPath) && startPath.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
            {
                foreach (string part in startPath.Substring(rootPath.Length).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    TreeViewItem child = FindChild(selectItem, part);
                    if (child == null)
                    {
                        break;
                    }
                    selectItem.IsExpanded = true;
                    selectItem = child;
                }
            }
            selectItem.IsSelected = true;
        }

        void InitItem(TreeViewItem item, string path, string header)
        {
            item.Header = header;
            item.Tag = path;
            item.Expanded += OnItemExpanded;
            AddSubItems(item);
        }

        /// <summary>
        /// Adds one level of visible subfolders; deeper levels are added when an item is expanded.
        /// A folder that cannot be read gets no children.
        /// </summary>
        void AddSubItems(TreeViewItem item)
        {
            if (item.Items.Count > 0)
            {
                return;
            }
            DirectoryInfo[] dirs;
            try
            {
                dirs = new DirectoryInfo((string)item.Tag).GetDirectories();
            }
            catch
            {
                return;
            }
            foreach (DirectoryInfo dir in dirs)
            {
                if ((dir.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    continue;
                }
                TreeViewItem sub = new TreeViewItem();
                sub.Header = dir.Name;
                sub.Tag = dir.FullName;
                sub.Expanded += OnItemExpanded;
                item.Items.Add(sub);
            }
        }

        /// <summary>
        /// Fills the children's children, so each child shows an expander when it has subfolders.
        /// </summary>
        void OnItemExpanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            foreach (object child in item.Items)
            {
                AddSubItems(child as TreeViewItem);
            }
        }

        TreeViewItem FindChild(TreeViewItem item, string name)
        {
            foreach (object child in item.Items)
            {
                TreeViewItem childItem = child as TreeViewItem;
                if (string.Equals(childItem.Header as string, name, StringComparison.OrdinalIgnoreCase))
                {
                    AddSubItems(childItem);
                    return childItem;
                }
            }
            return null;
        }

        void folderList_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem item = folderList.SelectedItem as TreeViewItem;
            if (item != null)
            {
                currentSelection = (string)item.Tag;
            }
        }

        /// <summary>
        /// Makes the new folder under the selected one and selects it; a failure is shown and
        /// leaves the tree as it was.
        /// </summary>
        void OnNewFolderButton(object sender, RoutedEventArgs e)
        {
            TreeViewItem parent = folderList.SelectedItem as TreeViewItem ?? topItem;
            NewFolderDia dia = new NewFolderDia();
            dia.title.Text = Properties.Resources.NewFolderString;
            dia.ShowDialog();
            string name;
            if (!dia.GetNewFolderName(out name))
            {
                return;
            }
            try
            {
                string path = Path.Combine((string)parent.Tag, name);
                Directory.CreateDirectory(path);
                TreeViewItem sub = new TreeViewItem();
                sub.Header = name;
                sub.Tag = path;
                sub.Expanded += OnItemExpanded;
                parent.Items.Add(sub);
                parent.IsExpanded = true;
                sub.IsSelected = true;
            }
            catch
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.ErrorFailedtoCreatFolderString, false, true);
            }
        }

        void OnOkButton(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}

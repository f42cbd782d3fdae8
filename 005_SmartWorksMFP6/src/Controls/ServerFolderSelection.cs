/*
 * Shows a dialog that lets the user pick a folder on a server share. When the dialog loads, a new
 * thread connects to serverPath with the given credentials and walks every non-hidden subfolder
 * into a tree rooted at topItem. Only after that walk finishes is the tree put into folderList and
 * the OK button enabled; if the connection fails, an error message is shown and the dialog closes.
 * Each selection change rebuilds the full path from the tree and stores it for GetSelectedPath().
 * Both buttons close the share connection and set DialogResult.
 */
using SmartWorks_MFP6.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for ServerFolderSelection.xaml
    /// </summary>
    public partial class ServerFolderSelection : BaseDia
    {
        private string serverPath;
        /// <summary>
        /// Root node, labelled with serverPath; it is filled while detached and added to folderList
        /// only once the whole scan is done.
        /// </summary>
        private TreeViewItem topItem = new TreeViewItem();
        /// <summary>
        /// Opened in BaseDia_Loaded and closed by both OK and Cancel.
        /// </summary>
        private ConnectToSharedFolder shared = new ConnectToSharedFolder();
        private NetworkCredential credentials;
        /// <summary>
        /// Null until the user selects a node, then holds the full path of that node.
        /// </summary>
        private string currentSelection;

        public ServerFolderSelection(string sPath, NetworkCredential creds)
        {
            InitializeComponent();
            serverPath = sPath;
            credentials = creds;
            // Enabled only after a successful connection and scan in BaseDia_Loaded.
            okButton.IsEnabled = false;
            okButton.hitButton.Click += OkButton_Click;
            okButton.title.Text = Properties.Resources.OkString;
            cancelButton.hitButton.Click += CancelButton_Click;
            cancelButton.title.Text = Properties.Resources.CancelString;
            topItem.Name = "top";
            topItem.Header = serverPath;
        }

        /// <summary>
        /// Fills folderItem with every non-hidden subfolder, recursing to full depth. TreeViewItems
        /// are created and added through Dispatcher.Invoke, because that must happen on the UI
        /// thread.
        /// </summary>
        private void AddAllSubItems(string folder, TreeViewItem folderItem)
        {
            List<string> subFolders = new List<string>();

            if (GetSubFolders(folder, ref subFolders) > 0)
            {
                foreach (string subFolder in subFolders)
                {
                    TreeViewItem item = null;
                    // Invoke is synchronous, so item is assigned before the recursive call below
                    // uses it as the parent node.
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        item = new TreeViewItem();
                        item.Header = subFolder;
                        folderItem.Items.Add(item);
                    }));
                    // Child path is the parent path plus a backslash and the name, e.g.
                    // "\\srv\share" and "Docs" give "\\srv\share\Docs".
                    string fName = folder + "\\" + subFolder;
                    AddAllSubItems(fName, item);
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Errors while closing are ignored so the dialog still closes.
                shared.Close();
            }
            catch { }
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Appends the names of non-hidden subfolders to subFolders and returns how many were
        /// added; on access denied it returns the count so far, often 0, so that folder becomes a
        /// leaf.
        /// </summary>
        private int GetSubFolders(string folder, ref List<string> subFolders)
        {
            int count = 0;

            try
            {
                System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(folder);
                foreach (var sub in dirInfo.GetDirectories())
                {
                    if ((sub.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden && ((sub.Attributes & FileAttributes.Directory) == FileAttributes.Directory))
                    {
                        subFolders.Add(sub.Name);
                        count++;
                    }
                }
            }
            catch (UnauthorizedAccessException) { }
            return count;
        }

        private void folderList_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem item = (sender as TreeView).SelectedItem as TreeViewItem;

            currentSelection = GetSelectedPath(item);
        }

        public string GetSelectedPath()
        {
            return currentSelection;
        }

        /// <summary>
        /// Walks up the visual tree and pushes each TreeViewItem ancestor, so the root ends up on
        /// top of the stack.
        /// </summary>
        private string GetSelectedPath(UIElement element)
        {
            Stack<TreeViewItem> itemStack = new Stack<TreeViewItem>();
            TreeViewItem child = element as TreeViewItem;
            TreeViewItem finalChild = element as TreeViewItem;

            while (element != null)
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
                child = element as TreeViewItem;
                if (child != null)
                {
                    itemStack.Push(child);
                }
            }
            string expl = "";

            // A Stack enumerates last-pushed first, so headers come root first: selecting "B"
            // under "A" under "\\srv\share" gives "\\srv\share\A\B".
            foreach (var subItem in itemStack)
            {

                expl += subItem.Header?.ToString() + "\\";


            }
            expl += finalChild.Header?.ToString();
            return expl;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                shared.Close();
            }
            catch { }
            DialogResult = true;
            Close();
        }

        private void BaseDia_Loaded(object sender, RoutedEventArgs e)
        {
            // The connection and the recursive scan run off the UI thread; every UI change is sent
            // back through Dispatcher.Invoke.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                if (shared.Connect(serverPath, credentials, true))
                {
                    AddAllSubItems(serverPath, topItem);
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        okButton.IsEnabled = true;
                        folderList.Items.Add(topItem);
                        folderList.IsEnabled = true;
                        title.Visibility = Visibility.Hidden;
                    }));
                }
                else
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        MessageDialog msg = new MessageDialog(Properties.Resources.ErrorInvalidServerString, false, true);
                        msg.okButton.title.Text = Properties.Resources.OkString;
                        msg.ShowDialog();
                        // Runs after the modal message is dismissed, closing without setting
                        // DialogResult.
                        Close();
                    }));
                }
            });

            thread.Start();
        }
    }
}

/*
 * Lists the local Windows shares whose path contains the given top-folder text, lets the operator
 * add or remove shares, and shows which application users hold access rules on a chosen share so
 * their read and delete rights can be changed. Window_Loaded fills the folder list. A click on a
 * folder row runs OnStackItemSelected and then OnFolderSelected, which rebuilds the user list from
 * the directory's access rules and stores each user's permissions as text on that user's row. A
 * click on a user row loads the checkboxes from that text, a checkbox click shows Apply, and Apply
 * runs ChangeUserPermissions. The handlers share ms_selectedFolder, ms_selectedUser and pathList,
 * and the subscription to the static OnSharedFolderUSersChanged event is removed again in
 * OnBackButton.
 */
using Ctx.Errors;
using PdfSharp.Pdf.Filters;
using SmartWorks_MFP6.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.DirectoryServices.AccountManagement;
using MFPAdminInterface;
using System.Windows.Threading;
using System.Security.Cryptography;
using TELSALIA.Logic.TaskWrapper;
using System.IO;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for EditSharedFolders.xaml
    /// </summary>
    public partial class EditSharedFolders : Window

    {

        
        /// <summary>
        /// Row of the folder whose users are listed, or null when none is chosen. Its title text is
        /// the share path, which every ShareLocalFolder call here uses as its key.
        /// </summary>
        private MenuSelection ms_selectedFolder = null;
        /// <summary>
        /// Row in the user list whose permissions the checkboxes show. Its title text is the user
        /// name looked up in pApp.users.
        /// </summary>
        private MenuSelection ms_selectedUser = null;
        App pApp = (App)System.Windows.Application.Current;
        /// <summary>
        /// Substring filter: a share is listed only if its path contains this text, compared with
        /// string.Contains (ordinal, case-sensitive).
        /// </summary>
        string topFolderName = "";
        /// <summary>
        /// Paths now listed in the folder panel, used to skip duplicates on load and when adding a
        /// share.
        /// </summary>
        List<string> pathList = new List<string>();

        public EditSharedFolders(string topFolder)
        {
            
            InitializeComponent();

            topFolderName = topFolder;

            BackButton.contentControl1.Content = "BACK";
            BackButton.hitButton.Click += new RoutedEventHandler(OnBackButton);

            sharedFolderListBox.title.Text = Properties.Resources.FolderString;
            accessUserNameList.title.Text = Properties.Resources.AllowedUsersString;

            // Permission editing stays hidden until a user row is clicked, and Apply stays hidden
            // until a checkbox changes.
            permssionsPanel.Visibility = Visibility.Collapsed;
            ApplyPermissionsButton.Visibility = Visibility.Collapsed;
            ApplyPermissionsButton.hitButton.Click += new RoutedEventHandler(OnApplyPermissionChanges);
            ApplyPermissionsButton.title.Text = Properties.Resources.ApplyString; ;


            // The event is static, so it keeps a reference to this window until OnBackButton
            // removes the handler.
            LocalSharedFolderUserDialog.OnSharedFolderUSersChanged += OnSharedFolderUsersChanged;

            AddShareButton.title.Text = Properties.Resources.AddNewSharedFolderString;
            AddShareButton.hitButton.Click += new RoutedEventHandler(OnAddShareButton);

            RemoveShareButton.title.Text = Properties.Resources.RemoveShareString;
            RemoveShareButton.hitButton.Click += new RoutedEventHandler(OnRemoveShareButton);

            AddUserShareButton.title.Text = Properties.Resources.EditUsersString;
            AddUserShareButton.hitButton.Click += new RoutedEventHandler(OnAddUserToShare);

            readPermissionCheck.Click += new RoutedEventHandler(OnPermissionClicked);
            deletePermissionCheck.Click += new RoutedEventHandler(OnPermissionClicked);


        }

        /// <summary>
        /// Runs after the user dialog changes a share's users and reloads the current folder's user
        /// list. It passes the row's hitButton as sender because OnFolderSelected finds the row by
        /// walking up from that button, and OnFolderSelected does not read the null event args.
        /// </summary>
        public void OnSharedFolderUsersChanged()
        {
            if (ms_selectedFolder != null)
            {
                OnFolderSelected(ms_selectedFolder.hitButton, null);
            }
        }



        private void OnPermissionClicked(object sender, RoutedEventArgs e)
        {
            // Nothing is written yet; rights change only when Apply calls ChangeUserPermissions.
            ApplyPermissionsButton.Visibility = Visibility.Visible;
        }

        private void OnApplyPermissionChanges(object sender, RoutedEventArgs e)
        {
            ChangeUserPermissions();

        }

        private void OnAddUserToShare(object sender, RoutedEventArgs e)
        {
            // Collects the names of the users already listed for the folder (the title text of
            // each MenuSelection row) so the dialog can show them.
            List<string> usersInSharedFolder = new List<string>();
            foreach (var child in accessUserNameList.scrollerPanel.Children)
            {
                if (child != null)
                {

                    MenuSelection ms = child as MenuSelection;

                    if (ms != null)
                    {
                        usersInSharedFolder.Add(ms.title.Text);
                    }
                }
            }

            if (ms_selectedFolder != null)
            {
                // The dialog opens with Show, not ShowDialog, so this method returns at once and
                // the refresh comes later through OnSharedFolderUSersChanged.
                LocalSharedFolderUserDialog lsfd = new LocalSharedFolderUserDialog(usersInSharedFolder, ms_selectedFolder.title.Text);
                lsfd.Show();
            }
         
        }

        /// <summary>
        /// Removes the share for the first row whose selected flag OnStackItemSelected set. After
        /// that row is handled it returns whether the delete worked or not, so at most one share is
        /// removed per click.
        /// </summary>
        private void OnRemoveShareButton(object sender, RoutedEventArgs e)
        {
            foreach (var child in sharedFolderListBox.scrollerPanel.Children)
            {
                try
                {
                    MenuSelection ms = child as MenuSelection;

                    if (ms != null && ms.selected)
                    {
                        // An exception while looking up or deleting a row's share is swallowed by
                        // the catch below, and the loop moves on to the next row.
                        ShareLocalFolder share = ShareLocalFolder.GetShareByPath(ms.title.Text);

                        if (share != null)
                        {
                            // ShareLocalFolder.Delete returning 0 is treated as success.
                            if (share.Delete() == 0)
                            {
                                sharedFolderListBox.scrollerPanel.Children.Remove(ms);

                                // The removed row may have been the chosen folder, so the
                                // selection and its user list are cleared.
                                DeSelectFolderSelection();
                                try {
                                    pathList.Remove(ms.title.Text);
                                } catch { }
                                   
                                
                                // Returning here also ends the foreach before it would step over
                                // the Children collection that was just changed.
                                return;
                            }
                            else
                            {
                                MessageDialog dialog = new MessageDialog(Properties.Resources.ErrorFailedToRemoveShareFromFolderString, false, true);
                                dialog.ShowDialog();
                                return;
                            }

                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Lets the operator pick a folder and share it. The picker starts at the app's restricted
        /// scan folder if that directory exists, and at a fixed default folder otherwise.
        /// </summary>
        private void OnAddShareButton(object sender, RoutedEventArgs e)
        {
            UsbFolderSelection usb;

            if (Directory.Exists(pApp.restrictedScanFolder))
            {
                usb = new UsbFolderSelection(true, pApp.restrictedScanFolder);
            }
            else
            {
                usb = new UsbFolderSelection(true, "C:\\MFP\\");
            }
            

            var ret = usb.ShowDialog();


            // ShowDialog returns a nullable bool; only true (confirmed) goes on, and false or null
            // counts as cancel.
            if (ret.HasValue && ret.Value)
            {
                //  Get path 
                bool _create = true;

                string _path = usb.GetSelectedPath();

                //  Check for Duplicates

                if (pathList.Contains(_path))
                {
                    // A path already in pathList (exact string match) is skipped without a
                    // message.
                    _create = false;
                }

                // The share name is the last path segment; for example "C:\MFP\Scans\" has its
                // trailing separator trimmed, splits into "C:", "MFP" and "Scans", and gives
                // "Scans".
                string shareName = System.IO.Path.GetFullPath(_path)
                .TrimEnd(System.IO.Path.DirectorySeparatorChar)
                .Split(System.IO.Path.DirectorySeparatorChar)
                .Last();


              
                if (_create) {

                    // The remark is a fixed prefix joined to the localized shared-folders text,
                    // and a return value of 0 is treated as success.
                    if (ShareLocalFolder.ShareFolder(_path, shareName, "MFP6-"+ Properties.Resources.SharedFoldersString)
                        == 0) {

                        pathList.Add(_path);

                        MenuSelection ms = new MenuSelection();
                        // New rows get the same two click handlers as loaded rows and in the same
                        // order: mark the selection first, then load the folder's users.
                        ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                        ms.title.Text = _path;
                        
                        ms.hitButton.Click += new RoutedEventHandler(OnFolderSelected);
                        sharedFolderListBox.scrollerPanel.Children.Add(ms);

                        // Selects the new row in code the same way a click would, so its (usually
                        // empty) user list is shown at once.
                        OnStackItemSelected(ms.hitButton, null);
                        OnFolderSelected(ms.hitButton, null);
                    }
                    else
                    {
                        MessageDialog dialog = new MessageDialog(Properties.Resources.ErrorFailedToShareFolderString, false, true);
                        dialog.Owner = this;
                        dialog.ShowDialog();
                    }
                }

            }
        }

        private void OnBackButton(object sender, RoutedEventArgs e)
        {
            // Unsubscribes before closing so the static event no longer holds or calls this
            // window.
            LocalSharedFolderUserDialog.OnSharedFolderUSersChanged -= OnSharedFolderUsersChanged;

            this.Close();
        }

        //  Update list of shared folders paths
        private void UpdateSharedFoldersPathList()
        {

            // Only pathList is reset here; Window_Loaded calls this while the panel is still
            // empty.
            pathList.Clear();

            var shares = ShareLocalFolder.GetAllShares();

            foreach (var share in shares)
            {
                // A share is listed only if its directory exists, its path is not listed yet, and
                // the path contains topFolderName.
                if (Directory.Exists(share.Path) &&
                    !pathList.Contains(share.Path) &&
                    share.Path.Contains(topFolderName)
                    )
                {
                    pathList.Add(share.Path);

                    MenuSelection ms = new MenuSelection();
                    ms.title.Text = share.Path;
                    ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                    ms.hitButton.Click += new RoutedEventHandler(OnFolderSelected);
                    sharedFolderListBox.scrollerPanel.Children.Add(ms);

                }
            }

        }
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateSharedFoldersPathList();

        }



        //  Clears selection of both folders and users in the view

        private void DeSelectFolderSelection()
        {
            // Resets both selections and hides permission editing; OnFolderSelected calls this
            // before it sets the new folder.
            ms_selectedFolder = null;
            ms_selectedUser = null;
            accessUserNameList.scrollerPanel.Children.Clear();
            permssionsPanel.Visibility = Visibility.Collapsed;
            ApplyPermissionsButton.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Rebuilds the user list for the clicked folder row. For a row with no dataTextStr, it
        /// reads the directory's access rules and compares each rule's SID with the decrypted
        /// stored SID of every user who may share. Each match adds a user row that carries the
        /// permission text used by OnShareUserSelected.
        /// </summary>
        private void OnFolderSelected(object sender, RoutedEventArgs e)
        {

            bool found = false;

            //get the parent menu item
            var ms = GetMenuSelectionFromButton(sender);


            //clear out anything in the ms_selectedPath
            DeSelectFolderSelection();


            // Set after DeSelectFolderSelection, since that call sets the field back to null.
            ms_selectedFolder = ms;
            
            App app = (App)System.Windows.Application.Current;

            try
            {

                if (ms != null)
                {

                    //  for local shared folders in this view, datatextstr will be empty. 
                    //  for remote shared folders, datatextstr will contain a list of
                    //  users that have access

                    if (String.IsNullOrWhiteSpace(ms.dataTextStr))
                    {

                        ShareLocalFolder share = ShareLocalFolder.GetShareByPath(ms.title.Text);

                        if (share != null && share.Path != null)
                        {

                            // GetAccessRules(true, true, typeof(SecurityIdentifier)) returns
                            // explicit and inherited rules with their identities as SIDs, so the
                            // cast below gets a SecurityIdentifier.
                            DirectorySecurity ds = Directory.GetAccessControl(share.Path);
                            foreach (System.Security.AccessControl.FileSystemAccessRule rule
                                in ds.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier)))
                            {

                                found = false;

                                var id = rule.IdentityReference as System.Security.Principal.SecurityIdentifier;

                                string sidString = id.Value;

                                if (!found)
                                {
                                    foreach (User user in app.users.usersList)
                                    {
                                        // Users who may not share, or who have no stored SID, are
                                        // never matched.
                                        if (user.userAllowedSharing && (!String.IsNullOrWhiteSpace(user.userSecDesSecString)))
                                        {
                                            // The stored SID is encrypted; after decryption it is
                                            // compared with the rule's SID string by exact string
                                            // equality.
                                            string foo = SecString.Decrypt(user.userSecDesSecString);

                                            if (sidString == foo)
                                            {
                                                found = true;

                                                MenuSelection newMS = new MenuSelection();
                                                newMS.title.Text = user.name;
                                                accessUserNameList.scrollerPanel.Children.Add(newMS);

                                                if (!String.IsNullOrWhiteSpace(ms.dataTextStr))
                                                {
                                                    ms.dataTextStr += ",";
                                                }
                                                newMS.dataTextStr += user.name;


 
                                                // Reads this SID's rights on the share path as
                                                // separate flags, which the next steps fold into the
                                                // cached text.
                                                ShareLocalFolder.GetBasicSharePermissions(
                                                    ms.title.Text, 
                                                    new SecurityIdentifier(sidString), 
                                                    out bool read, 
                                                    out bool write, 
                                                    out bool execute, 
                                                    out bool full, 
                                                    out bool delete, 
                                                    out bool deleteSubDirs, 
                                                    out bool deletePermission, 
                                                    out bool deleteSubDirs2);

                                                // The cached text is "read", "delete",
                                                // "read,delete", or empty when no flag applies. The
                                                // read flag is set if any of read, write, execute or
                                                // the last flag is set, and the delete flag is set
                                                // only by deletePermission.
                                                if (read || write || execute || deleteSubDirs2)
                                                {
                                                    newMS.dataTextStr2 = "read";
                                                  
                                                }
                                                if (deletePermission)
                                                {
                                                    if (!String.IsNullOrWhiteSpace(newMS.dataTextStr2)) {
                                                        newMS.dataTextStr2 += ",";
                                                    }
                                                    newMS.dataTextStr2 += "delete";
                                              
                                                }
                                     

                                                // Handler order matters: the checkboxes are filled
                                                // from this row before the row is marked as
                                                // selected.
                                                newMS.hitButton.Click += new RoutedEventHandler(OnShareUserSelected);
                                                newMS.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);

                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                    else
                    {  //  Probably shared folder on remote machine

                        // In this branch the row's dataTextStr is a comma-separated list of user
                        // names. For example "a,b" gives two rows; names are not trimmed, and the
                        // rows get no click handlers, so their permissions cannot be edited.
                        accessUserNameList.scrollerPanel.Children.Clear();

                        var users = ms.dataTextStr.Split(',');

                        foreach (string user in users)
                        {
                            MenuSelection newMS = new MenuSelection();
                            newMS.title.Text = user;
                            accessUserNameList.scrollerPanel.Children.Add(newMS);

                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Any exception, such as being denied access when reading the directory's access
                // rules, is shown in a message; the user rows added before it stay in the list.
                BaseMessageDialog.ShowDialog(ex.Message, false, true);
            }

        }
      

 
        /// <summary>
        /// Shows the checkboxes from the row's cached "read,delete" text. When that text is empty,
        /// both checkboxes are cleared.
        /// </summary>
        private void OnShareUserSelected(object sender, RoutedEventArgs e)
        {
            var ms = GetMenuSelectionFromButton(sender);

            ms_selectedUser = ms;

            permssionsPanel.Visibility = Visibility.Visible;



            // Apply is hidden because the checkboxes now show the saved state and not an edit.
            ApplyPermissionsButton.Visibility = Visibility.Collapsed;

            readPermissionCheck.IsChecked = false;
            deletePermissionCheck.IsChecked = false;

             if (ms != null && !String.IsNullOrWhiteSpace(ms.dataTextStr2))
            {

                // Contains on the split array matches whole tokens, so "read,delete" sets both
                // boxes.
                string[] perms = ms.dataTextStr2.Split(',');

                if (perms != null && perms.Count() > 0)
                {
                    if (perms.Contains("read"))
                    {
                        readPermissionCheck.IsChecked = true;
                    }
                    else
                    {
                        readPermissionCheck.IsChecked = false;
                    }

                    if (perms.Contains("delete"))
                    {
                        deletePermissionCheck.IsChecked = true;
                    }
                    else
                    {
                        deletePermissionCheck.IsChecked = false;
                    }

                }
            }
        }
      

        /// <summary>
        /// Rewrites the chosen user's rights on the chosen folder to match the checkboxes. It needs
        /// both selections, a user found by the row's name, and a stored SID. The user's rules are
        /// removed and then added again: Read if read is checked, and DeleteSubdirectoriesAndFiles
        /// plus Delete if delete is checked. The row's cached text is rebuilt the same way, so
        /// selecting the row again shows the new state; with both boxes unchecked, all rules are
        /// removed and the text is empty.
        /// </summary>
        private void ChangeUserPermissions()
        {
            if (ms_selectedFolder == null)
            {
                return;
            }

            if (ms_selectedUser == null)
            {
                return;
            }


            User u = pApp.users.GetUserInfo(ms_selectedUser.title.Text);
            if (u != null)
            {

                var share = ShareLocalFolder.GetShareByPath(ms_selectedFolder.title.Text);
                if (!String.IsNullOrWhiteSpace(u.userSecDesSecString) &&
                    !String.IsNullOrWhiteSpace(u.userSecDesSecString))
                {

                    var sid = new SecurityIdentifier(SecString.Decrypt(u.userSecDesSecString));

                    bool isReadChecked = false;
                    // IsChecked is a nullable bool; the indeterminate state (null) counts as
                    // unchecked.
                    if (readPermissionCheck.IsChecked.HasValue) {
                        if (readPermissionCheck.IsChecked.Value) {
                            isReadChecked = true;
                        }
                    }

                    bool isDeleteChecked= false;
                    if (deletePermissionCheck.IsChecked.HasValue) {
                        if (deletePermissionCheck.IsChecked.Value) {
                            isDeleteChecked = true;
                        }
                    }


                    // Removing first makes the result exactly the checked set and does not add to
                    // the old rules.
                    ShareLocalFolder.RemoveAllUsersAccessRules(ms_selectedFolder.title.Text, ms_selectedUser.title.Text);

                    ms_selectedUser.dataTextStr2 = "";

                    if (isReadChecked)
                    {
                        ShareLocalFolder.AddUsersAccessRule(ms_selectedFolder.title.Text, ms_selectedUser.title.Text,
                          FileSystemRights.Read);

                        ms_selectedUser.dataTextStr2 = "read";
                    }

                    if (isDeleteChecked)
                    {
                        if (!String.IsNullOrWhiteSpace(ms_selectedUser.dataTextStr2))
                        {
                            ms_selectedUser.dataTextStr2 += ",";
                        }
                        ms_selectedUser.dataTextStr2 += "delete";

                        ShareLocalFolder.AddUsersAccessRule(ms_selectedFolder.title.Text, ms_selectedUser.title.Text,
                                  FileSystemRights.DeleteSubdirectoriesAndFiles);

                        ShareLocalFolder.AddUsersAccessRule(ms_selectedFolder.title.Text, ms_selectedUser.title.Text,
                                 FileSystemRights.Delete);
                        

                    }

                    // Apply is hidden until the next checkbox click.
                    ApplyPermissionsButton.Visibility = Visibility.Collapsed;




                }
            }
        }


        /// <summary>
        /// Walks up the logical tree from the clicked button to the MenuSelection that contains it.
        /// The sender must be a Button inside a MenuSelection.
        /// </summary>
        private MenuSelection GetMenuSelectionFromButton(object sender)
        {

            var button = sender as Button;
            var parent = button.Parent;

            while (!(parent is MenuSelection))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }

            return (parent as MenuSelection);
        }

        /// <summary>
        /// Gives single selection within one list. It finds the nearest StackPanel above the
        /// clicked button, clears selected on every MenuSelection in that panel, and then sets it
        /// on the clicked row. OnRemoveShareButton relies on this flag.
        /// </summary>
        private void OnStackItemSelected(object sender, RoutedEventArgs e)
        {

            
            Button btn = sender as Button;

            var parent = btn.Parent;
            while (!(parent is StackPanel))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }

            // count all other listbox items and de-select
            var stackPanel = parent as StackPanel;

            if (stackPanel != null)
            {
                for (int i = 0; i < stackPanel.Children.Count; i++)
                {
                    var itemMS = stackPanel.Children[i] as MenuSelection;
                    if (itemMS != null)
                    {
                        itemMS.selected = false;
                    }
                }

            }


            var parent2 = btn.Parent;
            while (!(parent2 is MenuSelection))
            {
                parent2 = LogicalTreeHelper.GetParent(parent2);
            }

            var btnMS = parent2 as MenuSelection;

            btnMS.selected = true;

        }
        /// <summary>
        /// Maps checkbox states to a share access mask, checking the cases in order. For example,
        /// read with delete and subdirectories gives ReadDeleteSubDirs, read alone gives ReadOnly
        /// whatever the subdirectory flag is, delete with subdirectories also gives
        /// ReadDeleteSubDirs, and no flags give none.
        /// </summary>
        private ShareLocalFolder.AccessMaskTypes GetAccessMask(bool isReadChecked, bool isDeleteChecked, bool deleteSubDirecories)
        {

            if (isReadChecked && isDeleteChecked && deleteSubDirecories)
            {

                return ShareLocalFolder.AccessMaskTypes.ReadDeleteSubDirs;

            }
            else if (isReadChecked && isDeleteChecked)
            {

                return ShareLocalFolder.AccessMaskTypes.ReadAndDelete;

            }
            else if (isReadChecked)
            {

                return ShareLocalFolder.AccessMaskTypes.ReadOnly;

            }
            else if (isDeleteChecked && deleteSubDirecories)
            {

                return ShareLocalFolder.AccessMaskTypes.ReadDeleteSubDirs;

            }
            else if (isDeleteChecked)
            {

                return ShareLocalFolder.AccessMaskTypes.Delete;

            }
            
          

            return ShareLocalFolder.AccessMaskTypes.none;
        }

        /// <summary>
        /// Shows the raw numeric value that GetPermissions returns for the chosen user on the
        /// chosen folder. Like ChangeUserPermissions, it needs both selections, a user found by
        /// name, and a stored SID.
        /// </summary>
        private void Test_Click(object sender, RoutedEventArgs e)
        {
            if (ms_selectedFolder == null)
            {
                return;
            }

            if (ms_selectedUser == null)
            {
                return;
            }


            User u = pApp.users.GetUserInfo(ms_selectedUser.title.Text);

            string currentUser = WindowsIdentity.GetCurrent().Name; 

            if (u != null)
            {

                var share = ShareLocalFolder.GetShareByPath(ms_selectedFolder.title.Text);
                if (!String.IsNullOrWhiteSpace(u.userSecDesSecString) &&
                    !String.IsNullOrWhiteSpace(u.userSecDesSecString))
                {

                    var sid = new SecurityIdentifier(SecString.Decrypt(u.userSecDesSecString));

              
                    int val = ShareLocalFolder.GetPermissions(ms_selectedFolder.title.Text, sid);

                    BaseMessageDialog.ShowDialog("val= "+val.ToString(), false, true);

                }
            }
        }

        private void accessUserNameList_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}

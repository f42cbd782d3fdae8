/*
 * Dialog for choosing which app users may access one local shared folder. It shows two stacks:
 * userListView holds candidates and toAddUserListView holds users already allowed. Moving
 * MenuSelection items between them records pending changes in addUserList and removeUsersList.
 * Folder permissions are untouched until OK, which applies access rules through ShareLocalFolder
 * and then raises the static OnSharedFolderUSersChanged event. OnStackItemSelected keeps one
 * selected item per stack, and the add and remove buttons act on that item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for LocalSharedFolderUserDialog.xaml
    /// </summary>
    public partial class LocalSharedFolderUserDialog : Window
    {
        /// <summary>
        /// Static, so subscribers hear about changes made from any instance; it is raised once for
        /// each OK click that gets past the share check, even with no pending changes.
        /// </summary>
        public static event AddUsersChangeDelegate OnSharedFolderUSersChanged;
        App pApp = (App)Application.Current;

        /// <summary>
        /// Pending changes relative to the list given to the constructor; each move first cancels
        /// an opposite pending entry for the same name before adding a new one.
        /// </summary>
        List<string> removeUsersList = new List<string>();
        List<string> addUserList = new List<string>();
        string folder = "";

        public LocalSharedFolderUserDialog(List<string> currentUserList, string folderStr)
        {
            InitializeComponent();
            folder = folderStr;
            title.Text += " [" + folder + "]";
            
            AddUserButton.title.Text = Properties.Resources.AddUserString;
            AddUserButton.hitButton.Click += OnAddUser;

            RemoveUserButton.title.Text = Properties.Resources.RemoveUserString;
            RemoveUserButton.hitButton.Click += OnRemoveUserFromList;

            userListViewTitle.Text = Properties.Resources.AllUsersString;
            toAddUserTitle.Text = Properties.Resources.AllowedUsersString;

            okButton.title.Text = Properties.Resources.OkString;
            okButton.hitButton.Click += OnOkButton;
            cancelButton.title.Text = Properties.Resources.CancelString;
            cancelButton.hitButton.Click += OnCancelButton;

            var localUsers = LocalWindowsUser.GetLocalUserList();
            // Users in currentUserList go to the allowed stack; the others appear as candidates
            // only if they also exist as local Windows users, and a name in currentUserList that
            // is not in pApp.users never shows up.
            foreach (var user in pApp.users.usersList)
            {
                MenuSelection item = new MenuSelection();
                item.title.Text = user.name;
                item.hitButton.Click += OnStackItemSelected;

                if (!currentUserList.Contains(user.name))
                {
                    if (localUsers.Contains(user.name))
                        userListView.Children.Add(item);
                }
                else
                {
                    toAddUserListView.Children.Add(item);
                }
            }
        }

        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            bool warning = false;
            // If the share can no longer be found, an error is shown and the dialog stays open
            // with its pending lists intact.
            if (ShareLocalFolder.GetShareByPath(folder) == null)
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.ErrorString + " " + folder, false, true);
                return;
            }

            // warning is set when any added user has a blank userSecDesSecString; the message
            // dialog is then shown modally, and the permission changes below run whichever way it
            // is closed.
            if (addUserList.Count > 0)
            {
                foreach (string addUser in addUserList)
                {
                    User user = pApp.users.GetUserInfo(addUser);
                    if (user != null)
                    {
                        if (string.IsNullOrWhiteSpace(user.userSecDesSecString))
                            warning = true;
                    }
                }
            }

            if (warning)
            {
                var confirmDialog = new MessageDialog(Properties.Resources.WarningString, false, true);
                confirmDialog.message.Visibility = Visibility.Visible;
                confirmDialog.message.Text = Properties.Resources.WarningNewShareString;
                confirmDialog.message2.Visibility = Visibility.Visible;
                confirmDialog.message2.Text = Properties.Resources.WarningNewShareString2;
                confirmDialog.ShowDialog();
            }

            try
            {
                if (addUserList == null)
                {
                    BaseMessageDialog.ShowDialog("Error user List", false, true);
                }
                else
                {
                    if (addUserList.Count > 0)
                    {
                        // Do clean up later after ok
                        foreach (string addUser in addUserList)
                        {
                            // Each added user first loses all existing rules on the folder, then
                            // gets Read and Delete, and those rules are copied to subfolders; this
                            // order matters because stripping rules after adding them would wipe
                            // the new ones.
                            ShareLocalFolder.RemoveAllUsersAccessRules(folder, addUser);
                            ShareLocalFolder.AddUsersAccessRule(folder, addUser, FileSystemRights.Read);
                            ShareLocalFolder.AddUsersAccessRule(folder, addUser, FileSystemRights.Delete);
                            ShareLocalFolder.CopyPermissionsToSubFolders(folder, addUser, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from any call above ends the add loop early; the message is shown,
                // and the removals, the event and Close still run.
                BaseMessageDialog.ShowDialog("" + ex.Message, false, true);
            }

            // remove from shared list
            if (removeUsersList != null && removeUsersList.Count > 0)
            {
                foreach (string user in removeUsersList)
                {
                    // Blank entries are skipped; removal strips every access rule the user has on
                    // folder.
                    if (!string.IsNullOrWhiteSpace(user))
                        ShareLocalFolder.RemoveAllUsersAccessRules(folder, user);
                }
            }

            OnSharedFolderUSersChanged?.Invoke();
            Close();
        }

        private void OnRemoveUserFromList(object sender, RoutedEventArgs e)
        {
            string buttonContent = "";
            // Acts on the selected item in the allowed stack and does nothing when none is
            // selected or the name is not in pApp.users. For example, a user allowed at open and
            // then removed goes into removeUsersList, while one added in this session and removed
            // again only leaves addUserList.
            MenuSelection item = GetSelectedUserToRemove();
            if (item != null)
            {
                buttonContent = item.title.Text;
                User user = pApp.users.GetUserInfo(buttonContent);
                if (user != null)
                {
                    // move user to all user list
                    MenuSelection popItem = new MenuSelection();
                    popItem.title.Text = buttonContent;
                    popItem.hitButton.Click += OnStackItemSelected;
                    userListView.Children.Add(popItem);
                    toAddUserListView.Children.Remove(item);

                    // update add new users list
                    if (addUserList.Contains(buttonContent))
                    {
                        addUserList.Remove(buttonContent);
                    }
                    else
                    { 
                        removeUsersList.Add(buttonContent);
                    }
                }
            }
        }

        private void OnAddUser(object sender, RoutedEventArgs e)
        {
            string buttonContent = "";
            MenuSelection item = GetSelectedUserToAdd();
            if (item != null)
            {
                buttonContent = item.title.Text;
                User user = pApp.users.GetUserInfo(buttonContent);
                if (user != null)
                {
                    // userAllowedSharing is set on the user record as soon as the item is moved,
                    // before OK, and only when userSecDesSecString is not blank.
                    if (!string.IsNullOrWhiteSpace(user.userSecDesSecString))
                        user.userAllowedSharing = true;
                    // move user to access list
                    MenuSelection popItem = new MenuSelection();
                    popItem.title.Text = buttonContent;
                    popItem.hitButton.Click += OnStackItemSelected;

                    toAddUserListView.Children.Add(popItem);
                    userListView.Children.Remove(item);

                    // update add new users list
                    if (removeUsersList.Contains(buttonContent))
                    {
                        removeUsersList.Remove(buttonContent);
                    }
                    else
                    {
                        addUserList.Add(buttonContent);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first selected item in the allowed stack, or null when nothing there is
        /// selected.
        /// </summary>
        MenuSelection GetSelectedUserToRemove()
        {
            foreach (var child in toAddUserListView.Children)
            {
                if (child != null)
                {
                    var item = child as MenuSelection;
                    if (item != null && item.selected)
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as GetSelectedUserToRemove, but over the candidate stack.
        /// </summary>
        MenuSelection GetSelectedUserToAdd()
        {
            foreach (var child in userListView.Children)
            {
                if (child != null)
                {
                    var item = child as MenuSelection;
                    if (item != null && item.selected)
                        return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks logical parents from the clicked Button until it reaches the enclosing
        /// MenuSelection.
        /// </summary>
        MenuSelection GetMenuSelectionFromButton(object sender)
        {
            // MenuSelection parent..
            Button button = sender as Button;
            DependencyObject parent = button.Parent;
            while (!(parent is MenuSelection))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }

            return parent as MenuSelection;
        }

        // chek items in stack
        private void OnStackItemSelected(object sender, RoutedEventArgs e)
        {
            // Find StackPanel
            Button button = sender as Button;
            DependencyObject parent = button.Parent;
            // The first StackPanel found walking up from the button is taken as the stack holding
            // the item; every MenuSelection in it is cleared before the clicked one is marked, so
            // the other stack keeps its own selection.
            while (!(parent is StackPanel))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }

            StackPanel stack = parent as StackPanel;
            if (stack != null)
            {
                for (int i = 0; i < stack.Children.Count; i++)
                {
                    MenuSelection type = stack.Children[i] as MenuSelection;
                    if (type != null)
                        type.selected = false;
                }
            }

            // MenuSelection parent..
            DependencyObject popParent = button.Parent;
            while (!(popParent is MenuSelection))
            {
                popParent = LogicalTreeHelper.GetParent(popParent);
            }

            MenuSelection menuSelection = popParent as MenuSelection;
            menuSelection.selected = true;
        }

        /// <summary>
        /// Centres horizontally on the primary screen, as the other dialogs do.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Left = SystemParameters.PrimaryScreenWidth / 2 - Width / 2;
        }
    }
}

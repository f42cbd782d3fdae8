/*
 * Lets the operator move user names between two panels. The left panel lists stored users in
 * pApp.users.usersList that are not local Windows accounts. The right panel lists local accounts
 * that have a stored record. Add and Remove only move items and record the pending change in
 * toAddUserList or toRemoveUserList. OK then applies removals first: it deletes the Windows
 * account and clears the sharing data. After that it applies additions, setting the flag and
 * saving each user. Cancel drops the pending lists, but the constructor has already saved the
 * sharing flag for local accounts while filling the right panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Serialization;


using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for UsersAllowedtoShareFoldersDialog.xaml
    /// </summary>
    public partial class UsersAllowedtoShareFoldersDialog : Window
    {
        /// <summary>
        /// The running App, used for user lookups and saves.
        /// </summary>
        private App pApp = (App)Application.Current;

        /// <summary>
        /// Names moved right or left since opening and not yet applied. OnAddUser and OnRemoveUser
        /// cancel each other's entries, so a name is never in both lists.
        /// </summary>
        List<string> toAddUserList = new List<string>();
        List<string> toRemoveUserList = new List<string>();

        public UsersAllowedtoShareFoldersDialog()
        {
            InitializeComponent();

            AddUserButton.title.Text = Properties.Resources.AddUserString;
            RemoveUserButton.title.Text = Properties.Resources.RemoveUserString;

            userListViewTitle.Text = Properties.Resources.AllUsersString;
            toAddUserTitle.Text = Properties.Resources.AllowedUsersString;

            okButton.title.Text = Properties.Resources.OkString;
            okButton.hitButton.Click += OnOkButton;
            cancelButton.title.Text = Properties.Resources.CancelString;
            cancelButton.hitButton.Click += OnCancelButton;

            AddUserButton.hitButton.Click += OnAddUser;
            RemoveUserButton.hitButton.Click += OnRemoveUser;

            // Get all of local users except mfpuser. Add the local users to the allowed to share user listview
            List<string> localUserList = LocalWindowsUser.GetLocalUserList();

            // If no local list is returned, the right panel stays empty and the loop below lists
            // every stored user on the left.
            if (localUserList != null)
            {
                // Remove mfpuser
                if (localUserList.Contains("mfpuser"))
                {
                    // Because the name leaves localUserList, the left-panel test below does not
                    // treat a stored user called mfpuser as local.
                    localUserList.Remove("mfpuser");
                }

                // Load local users to listview
                foreach (string localUserString in localUserList)
                {
                    if (!string.IsNullOrWhiteSpace(localUserString))
                    {
                        // Local accounts without a stored record are skipped and appear in neither
                        // panel.
                        User tmpUser = pApp.users.GetUserInfo(localUserString);

                        if (tmpUser != null)
                        {
                            MenuSelection  userMenu = new MenuSelection()
                            {
                                title = { Text = localUserString }
                            };
                            toAddUserListView.Children.Add(userMenu);
                            userMenu.hitButton.Click += OnStackItemSelected;

                            // A local account with a record is treated as allowed to share. The
                            // flag is saved immediately, while the dialog opens, so Cancel does
                            // not undo it.
                            if (!tmpUser.userAllowedSharing)
                            {
                                tmpUser.userAllowedSharing = true;
                                pApp.SaveUser(tmpUser, false);
                            }
                        }
                    }
                }
            }

            // Load the remaining mfpusers.xml to list view
            foreach (User user in pApp.users.usersList)
            {
                // A stored user goes on the left only if it is not a local account, or if no local
                // list was returned at all.
                if (localUserList == null || !localUserList.Contains(user.name))
                {
                    MenuSelection userMenu = new MenuSelection()
                    {
                        title = { Text = user.name }
                    };
                    userListView.Children.Add(userMenu);
                    userMenu.hitButton.Click += OnStackItemSelected;
                }
            }
        }

        /// <summary>
        /// Discards both pending lists without applying them.
        /// </summary>
        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            // Remove any users being removed from the allowed to share users
            if (toRemoveUserList.Count != 0)
            {
                foreach (string userToDelete in toRemoveUserList)
                {
                    // Each name has its own try block, so a failure is reported in a message
                    // dialog and the loop moves on to the next name.
                    try
                    {
                        // The Windows account is deleted first; if that throws, the stored record
                        // keeps its sharing flag.
                        LocalWindowsUser.RemoveLocalWindowsAccountUser(userToDelete);
                        User tmpUser = pApp.users.GetUserInfo(userToDelete);

                        if (tmpUser != null)
                        {
                            // The user stays in mfpusers.xml, only its sharing rights are cleared
                            if (tmpUser.userAllowedSharing == true)
                            {
                                tmpUser.userAllowedSharing = false;
                                // The stored security descriptor string is cleared together with
                                // the flag.
                                tmpUser.userSecDesSecString = "";
                                pApp.SaveUser(tmpUser, false);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        BaseMessageDialog.ShowDialog(Properties.Resources.DeleteUserString + " " + userToDelete + " " + ex.Message);
                    }
                }
            }

            // Add to existing local windows users after NEW allowed to share users have been added
            if (toAddUserList.Count > 0)
            {
                // The warning is shown once per OK, before any addition is saved, however many
                // users are being added.
                new MessageDialog(Properties.Resources.WarningString)
                {
                    message = { Visibility = Visibility.Visible, Text = Properties.Resources.WarningNewShareString },
                    message2 = { Visibility = Visibility.Visible, Text = Properties.Resources.WarningNewShareString2 }
                }.ShowDialog();

                // Fetched again after the removals, so accounts deleted above now count as absent.
                List<string> localUserList = LocalWindowsUser.GetLocalUserList();

                foreach (string userToAdd in toAddUserList)
                {
                    // Names in toAddUserList come from the left panel, which was filled from
                    // pApp.users.usersList.
                    User tmpUser = pApp.users.GetUserInfo(userToAdd);
                    tmpUser.userAllowedSharing = true; // This should be true as the UsersAllowedToShareFolderDialog is being saved

                    // Renewal is chosen only when the local list is non-empty and lacks the user.
                    // Example: local {alice, bob}, adding carol gives SaveUser(carol, true, true),
                    // while a null or empty list gives SaveUser(.., false).
                    bool renewUserCredentials = false;

                    // If add new user to local windows users
                    if (localUserList != null && localUserList.Count > 0)
                    {
                        if (!localUserList.Contains(tmpUser.name))
                        {
                            renewUserCredentials = true;
                        }
                    }

                    if (renewUserCredentials)
                    {
                        pApp.SaveUser(tmpUser, true, true);
                    }
                    else
                    {
                        pApp.SaveUser(tmpUser, false);
                    }

                }
            }
            Close();
        }

        /// <summary>
        /// Moves the selected right-panel item to the left. A user added and then removed in the
        /// same session is only dropped from toAddUserList, so OK deletes no account for that user.
        /// </summary>
        private void OnRemoveUser(object sender, RoutedEventArgs e)
        {
            // Find selected item and add to toRemoveUserList. 
            MenuSelection selectedUser = GetSelectedUserToRemove();

            if (selectedUser != null)
            {
                // If deleting a toAddUser, it should no longer be in the toAddUserList, and should not be added to toRemoveUserList at all. 
                if (toAddUserList.Contains(selectedUser.title.Text))
                {
                    toAddUserList.Remove(selectedUser.title.Text);
                }
                else if (!toRemoveUserList.Contains(selectedUser.title.Text))
                {
                    toRemoveUserList.Add(selectedUser.title.Text);
                }
                // Find the menu selection and move from right to left.
                toAddUserListView.Children.Remove(selectedUser);
                // OnStackItemSelected clears only the panel that was clicked, so a selection
                // carried across would leave two selected items in the destination panel.
                selectedUser.selected = false;
                userListView.Children.Add(selectedUser);
            }
        }

        // Add selected item to add user list.
        private void OnAddUser(object sender, RoutedEventArgs e)
        {
            // Find selected item and add to toAddUserList. 
            MenuSelection selectedUser = GetSelectedUserToAdd();

            // Mirror of OnRemoveUser: a user removed earlier in this session is only taken off
            // toRemoveUserList, so nothing is deleted for that user on OK.
            if (selectedUser != null)
            {
                // If adding a toRemoveUser, it should no longer be in the toRemoveUser list, and should not be added to toAddUserList.
                if (toRemoveUserList.Contains(selectedUser.title.Text))
                {
                    toRemoveUserList.Remove(selectedUser.title.Text);
                }
                else if (!toAddUserList.Contains(selectedUser.title.Text))
                {
                    toAddUserList.Add(selectedUser.title.Text);
                }

                // Find the menu selection and move from left to right.
                userListView.Children.Remove(selectedUser);
                // Deselected for the same reason as in OnRemoveUser, so the right panel keeps at
                // most one selected item.
                selectedUser.selected = false;
                toAddUserListView.Children.Add(selectedUser);
            }
        }

        /// <summary>
        /// Returns the first selected MenuSelection in the right panel, or null when none is
        /// selected. Children of other types are skipped.
        /// </summary>
        private MenuSelection GetSelectedUserToRemove()
        {
            foreach (object stackChild in toAddUserListView.Children)
            {
                if (stackChild != null)
                {
                    MenuSelection userSelection = stackChild as MenuSelection;
                    if (userSelection != null)
                        if (userSelection.selected == true)
                        {
                            return userSelection;
                        }
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as GetSelectedUserToRemove, but over the left panel.
        /// </summary>
        private MenuSelection GetSelectedUserToAdd()
        {
            foreach (object stackChild in userListView.Children)
            {
                if (stackChild != null)
                {
                    MenuSelection userSelection = stackChild as MenuSelection;
                    if (userSelection != null)
                        if (userSelection.selected == true)
                        {
                            return userSelection;
                        }
                }
            }
            return null;
        }

        /// <summary>
        /// Climbs the logical tree from a button to the MenuSelection that contains it.
        /// </summary>
        private MenuSelection GetMenuSelectionFromButton(object sender)
        {
            DependencyObject parent = (sender as Button).Parent;
            while (!(parent is MenuSelection))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }

            return parent as MenuSelection;
        }

        /// <summary>
        /// Keeps one selection per panel: it clears every MenuSelection in the StackPanel around
        /// the clicked item, then marks that item. The other panel's selection is left untouched.
        /// </summary>
        private void OnStackItemSelected(object sender, RoutedEventArgs e)
        {
            // Deselect previously selected item
            Button button = sender as Button;
            DependencyObject parent = (sender as Button).Parent;
            while (!(parent is StackPanel))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }
            StackPanel stackPanel = parent as StackPanel;
            if (stackPanel != null)
            {
                for (int i = 0; i < stackPanel.Children.Count; i++)
                {
                    MenuSelection stackChild = stackPanel.Children[i] as MenuSelection;
                    if (stackChild != null)
                    {
                        stackChild.selected = false;
                    }
                }
            }

            // Check this item
            parent = button.Parent;
            while (!(parent is MenuSelection))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }
            (parent as MenuSelection).selected = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres the window horizontally on the primary screen; the vertical position is left
            // unchanged.
            this.Left = (SystemParameters.PrimaryScreenWidth / 2.0) - (Width / 2.0);
        }
    }
}

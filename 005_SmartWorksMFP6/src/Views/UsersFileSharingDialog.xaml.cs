/*
 * Builds a read-only list of local Windows accounts that hold any permission on at least one
 * shared folder. A candidate must not be mfpuser and must have a record in a user set freshly
 * loaded through LoadUsersFromDisk. Each candidate's shares are checked in order, and the name is
 * added at the first match, so each user is listed once. The list stays empty when there are no
 * local accounts, no shares or a failed load.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml.Serialization;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for UsersFileSharingDialog.xaml
    /// </summary>
    public partial class UsersFileSharingDialog : Window
    {
        public UsersFileSharingDialog()
        {
            InitializeComponent();

            okButton.title.Text = Properties.Resources.OkString;
            okButton.hitButton.Click += OnOkButton;

            List<string> localUserList = LocalWindowsUser.GetLocalUserList();
            App tmpApp = (App)Application.Current;

            if (localUserList != null && localUserList.Count > 0)
            {
                List<ShareLocalFolder> shareList = ShareLocalFolder.GetAllShares();
                if (shareList.Count > 0)
                {
                    // Get users - to make sure the users are not from old smartworks domain                
                    Users tempUserWindowsList = new Users();
                    // Loads into a separate Users instance rather than the app's shared
                    // pApp.users.
                    if (tmpApp.LoadUsersFromDisk(tempUserWindowsList, false, false) == true)
                    {
                        // Skip mfpusers
                        foreach (string tmpUser in localUserList)
                        {
                            if (tmpUser != "mfpuser" && tempUserWindowsList.GetUserInfo(tmpUser) != null)
                            {
                                //  Check if the user has permissions to any of the shared folders
                                foreach (ShareLocalFolder share in shareList)
                                {
                                    // Stops at the first share that grants any right, so later
                                    // shares are not checked for this user.
                                    if (HasFolderPermissions(share.Path, tmpUser) == true)
                                    {
                                        userListBox.Items.Add(tmpUser);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the name to a SID string through GetSecIdString with an empty first argument. A
        /// blank result yields false. Otherwise any non-zero rights mask on the path counts as
        /// having permission, so read-only access is enough.
        /// </summary>
        private bool HasFolderPermissions(string path, string name)
        {
            bool res = false;
            string sidStr = LocalWindowsUser.GetSecIdString("", name);

            if (string.IsNullOrWhiteSpace(sidStr) == false)
            {
                SecurityIdentifier sid = new SecurityIdentifier(sidStr);
                if (sid != null)
                {
                    FileSystemRights rights = (FileSystemRights)ShareLocalFolder.GetPermissions(path, sid);
                    if (rights != 0)
                    {
                        res = true;
                    }
                }
            }
            return res;
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres the window horizontally on the primary screen.
            this.Left = (SystemParameters.PrimaryScreenWidth / 2.0) - (Width / 2.0);
        }
    }
}

/*
 * Collects one folder location, either a local path or a network server with sub-folder,
 * credentials and share type, and writes it into folderInfo when OK is pressed. The constructor
 * fills the controls from folderInfo. Two private fields, bUseNetworkFolder and newFolder, carry
 * the user's choice between the radio handlers, the browse handlers and OnOkClick. After each
 * handler changes them, SetFolderSelectionsVis shows either the network fields or the local folder
 * controls. The share type is kept in fst, which starts from folderInfo and then follows the combo
 * box, and is used both by the connection test and on save.
 */
using SmartWorks_MFP6.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// This dialog lets the user add or edit a folder location,
    /// either a local folder or a folder on a network share or FTP server.
    /// </summary>
    public partial class UserListFolderDialog : Window
    {
        /// <summary>
        /// Holds the edited values only after OnOkClick has run; cancelling closes the window
        /// without writing anything into it.
        /// </summary>
        public UsersFolderItem folderInfo;
        /// <summary>
        /// Local path chosen by browsing. Each radio button click clears it to empty, so switching
        /// mode drops a previously chosen path; OnOkClick saves it as folderName in local mode.
        /// </summary>
        private String newFolder = "";
        /// <summary>
        /// Share type for network mode, kept in step with combo box indexes 0, 1 and 2 by
        /// OnServerTypeChanged.
        /// </summary>
        folderShareType fst;
        /// <summary>
        /// True when the network radio is selected; it decides both which controls
        /// SetFolderSelectionsVis shows and which branch OnOkClick saves.
        /// </summary>
        bool bUseNetworkFolder;

        /// <summary>
        /// Passing null opens the dialog for adding; a non-null item switches the title to the edit
        /// text and pre-fills the fields from it.
        /// </summary>
        public UserListFolderDialog(UsersFolderItem editFolderInfo = null)
        {
            InitializeComponent();

            // All later reads and writes go through folderInfo, never through editFolderInfo
            // directly.
            folderInfo = new UsersFolderItem(editFolderInfo);

            this.title.Text = Properties.Resources.AddLocationString;
            if (editFolderInfo != null)
            {
                this.title.Text = Properties.Resources.EditFolderListString;
            }

            this.okStack.okButton.hitButton.Click += OnOkClick;
            // Because this is the default button, pressing Enter runs the same validation in
            // OnOkClick as a click.
            this.okStack.okButton.hitButton.IsDefault = true;
            this.okStack.cancelButton.hitButton.Click += OnCancelClick;

            this.TestConnectionButton.title.Text = Properties.Resources.TestNetworkConnectionString;
            this.TestConnectionButton.hitButton.Click += OnTestNetworkConnection;

            this.serverType.title.Text = Properties.Resources.TypeString;
            this.FolderButton.title.Text = Properties.Resources.BrowseString;
            this.FolderButton.hitButton.Click += OnSelectFolder;

            this.useSeverFolderItem.title.Text = Properties.Resources.NetworkString;
            this.useDirectoryLocal.title.Text = Properties.Resources.LocalString;

            this.Server.title.Text = Properties.Resources.ServerString;
            this.ServerDirectory.title.Text = Properties.Resources.SubFolderString;
            this.UserServerName.title.Text = Properties.Resources.UserString;
            this.UserServerPassword.title.Text = Properties.Resources.PasswordString;
            this.Domain.title.Text = Properties.Resources.DomainString;

            // The order of these items matters: the switch below and OnServerTypeChanged both map
            // index 0 to Windows_share, 1 to FTP_share and 2 to FTP_ssl_share.
            serverType.lBox.Items.Add(Properties.Resources.ServerString);
            serverType.lBox.Items.Add(Properties.Resources.FTPString);
            serverType.lBox.Items.Add(Properties.Resources.FTPSSLString);

            int fs = 20;
            this.serverType.lBox.FontSize = fs;
            this.Server.tBox.FontSize = fs;
            this.ServerDirectory.tBox.FontSize = fs;
            this.UserServerName.tBox.FontSize = fs;
            this.UserServerPassword.tBox.FontSize = fs;
            this.Domain.tBox.FontSize = fs;

            if (folderInfo.isNetworkFolder)
            {
                bUseNetworkFolder = true;
                useDirectoryLocal.Selected.Visibility = Visibility.Hidden;
                useSeverFolderItem.Selected.Visibility = Visibility.Visible;
            }
            else
            {
                // With no saved local folder, the path label is collapsed and only Browse is
                // offered. Otherwise the saved path is copied into newFolder, so pressing OK
                // without browsing keeps it.
                if (String.IsNullOrWhiteSpace(folderInfo.folderName))
                {
                    userLocalDirectory.Visibility = Visibility.Collapsed;
                    FolderButton.Visibility = Visibility.Visible;
                }
                else
                {
                    newFolder = folderInfo.folderName;
                    userLocalDirectory.Visibility = Visibility.Visible;
                }
                userLocalDirectory.title.Text = newFolder;
                bUseNetworkFolder = false;
                useDirectoryLocal.Selected.Visibility = Visibility.Visible;
                useSeverFolderItem.Selected.Visibility = Visibility.Hidden;
            }

            // SelectionChanged is attached before SelectedIndex is set below, so that assignment
            // also runs OnServerTypeChanged, which sets fst to the same value again.
            this.serverType.lBox.SelectionChanged += OnServerTypeChanged;
            this.useDirectoryLocal.hitButton.Click += OnUseLocalFolderRadio;
            this.useSeverFolderItem.hitButton.Click += OnUseNetWorkFolderRadio;
            this.userLocalDirectory.hitButton.Click += OnSelectFolder;

            fst = folderInfo.userfoldershareType;
            // A share type outside these three cases leaves the combo box with no selection, while
            // fst keeps the stored value.
            switch (fst)
            {
                case folderShareType.Windows_share:
                {
                    serverType.lBox.SelectedIndex = 0;
                    break;
                }
                case folderShareType.FTP_share:
                {
                    serverType.lBox.SelectedIndex = 1;
                    break;
                }
                case folderShareType.FTP_ssl_share:
                {
                    serverType.lBox.SelectedIndex = 2;
                    break;
                }
            }
            if (folderInfo.isNetworkFolder)
            {
                Server.tBox.Text = folderInfo.networkServer;
                ServerDirectory.tBox.Text = folderInfo.folderName;
                UserServerName.tBox.Text = folderInfo.userCredenatialsName;
                // The password is kept encrypted in folderInfo and decrypted only to fill the
                // password box; OnOkClick encrypts it again on save.
                UserServerPassword.tBox.Password = SecString.Decrypt(folderInfo.userCredentialsPasswordSec);
                Domain.tBox.Text = folderInfo.userCredentialsDomain;
            }
            // Runs last so the visible controls match bUseNetworkFolder and newFolder as set
            // above.
            SetFolderSelectionsVis();
        }

        /// <summary>
        /// Switching to network mode forgets any browsed local path, but the server text boxes keep
        /// whatever they held.
        /// </summary>
        private void OnUseNetWorkFolderRadio(object sender, RoutedEventArgs e)
        {
            newFolder = "";

            useDirectoryLocal.Selected.Visibility = Visibility.Hidden;
            useSeverFolderItem.Selected.Visibility = Visibility.Visible;
            bUseNetworkFolder = true;
            SetFolderSelectionsVis();
        }

        /// <summary>
        /// Both radio buttons stay visible in either mode. Network mode shows the type, server,
        /// sub-folder and credential fields. Local mode shows Browse, plus the path label only when
        /// newFolder is not blank.
        /// </summary>
        private void SetFolderSelectionsVis()
        {
            useDirectoryLocal.Visibility = Visibility.Visible;
            useSeverFolderItem.Visibility = Visibility.Visible;
            
            if (bUseNetworkFolder)
            {
                userLocalDirectory.Visibility = Visibility.Hidden;
                serverType.Visibility = Visibility.Visible;
                Server.Visibility = Visibility.Visible;
                ServerDirectory.Visibility = Visibility.Visible;
                UserServerName.Visibility = Visibility.Visible;
                UserServerPassword.Visibility = Visibility.Visible;
                Domain.Visibility = Visibility.Visible;

                userLocalDirectory.Visibility = Visibility.Collapsed;
                FolderButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                // After a radio switch newFolder is empty, so the label stays collapsed until a
                // folder is picked.
                if (String.IsNullOrWhiteSpace(newFolder))
                {
                    userLocalDirectory.Visibility = Visibility.Collapsed;
                }
                else
                {
                    userLocalDirectory.Visibility = Visibility.Visible;
                }
                serverType.Visibility = Visibility.Hidden;
                Server.Visibility = Visibility.Hidden;
                ServerDirectory.Visibility = Visibility.Hidden;
                UserServerName.Visibility = Visibility.Hidden;
                UserServerPassword.Visibility = Visibility.Hidden;
                Domain.Visibility = Visibility.Hidden;
                FolderButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Shared by the Browse button and by clicking the shown path label. The
        /// allowLocalFolderBrowsing setting picks the full system folder browser or the restricted
        /// picker, and visibility is refreshed afterwards so a newly chosen path appears.
        /// </summary>
        private void OnSelectFolder(object sender, RoutedEventArgs e)
        {
            AllUsersSettings AS = ((App)Application.Current).appSettings;
            if (AS.allowLocalFolderBrowsing)
            {
                OnShowSelectFolder();
            }
            else
            {
                OnSelectRestrictedFolder();
            }
            SetFolderSelectionsVis();
        }

        /// <summary>
        /// Opens the picker rooted at app.restrictedScanFolder.
        /// </summary>
        void OnSelectRestrictedFolder()
        {
            App app = ((App)Application.Current);
            Controls.UsbFolderSelection ufs = new Controls.UsbFolderSelection(true, app.restrictedScanFolder, null);
            // App timers are stopped while the modal picker is open and restarted once it closes.
            app.TimersStop();
            bool? res = ufs.ShowDialog();
            app.TimersStart();
            // newFolder changes only when the picker returns true; null or false keeps the
            // previous path.
            if (res != null && (bool)res)
            {
                newFolder = ufs.GetSelectedPath();
                userLocalDirectory.title.Text = newFolder;
            }
        }

        /// <summary>
        /// Returns true only when the user confirms with OK; otherwise newFolder and the label stay
        /// unchanged.
        /// </summary>
        bool OnShowSelectFolder()
        {
            App app = ((App)Application.Current);
            app.TimersStop();
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            app.TimersStart();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                newFolder = dialog.SelectedPath;
                userLocalDirectory.title.Text = newFolder;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Switching to local mode clears newFolder, so a path must be browsed again before OK
        /// saves a non-empty folder.
        /// </summary>
        private void OnUseLocalFolderRadio(object sender, RoutedEventArgs e)
        {
            newFolder = "";
            useDirectoryLocal.Selected.Visibility = Visibility.Visible;
            useSeverFolderItem.Selected.Visibility = Visibility.Hidden;
            bUseNetworkFolder = false;
            SetFolderSelectionsVis();
        }

        /// <summary>
        /// Indexes outside 0 to 2, such as -1 when nothing is selected, leave fst unchanged.
        /// </summary>
        private void OnServerTypeChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox listBox = (sender as ComboBox);

            switch (listBox.SelectedIndex)
            {
                case 0:
                {
                    fst = folderShareType.Windows_share;
                    break;
                }
                case 1:
                {
                    fst = folderShareType.FTP_share;
                    break;
                }
                case 2:
                {
                    fst = folderShareType.FTP_ssl_share;
                    break;
                }
            }
        }

        /// <summary>
        /// Tests the values currently typed, not what is saved in folderInfo.
        /// </summary>
        private void OnTestNetworkConnection(object sender, RoutedEventArgs e)
        {
            if (fst == folderShareType.Windows_share)
            {
                try
                {
                    ConnectToSharedFolder connectToSharedFolder = new ConnectToSharedFolder();

                    // Server and sub-folder text are joined exactly as typed, so server \\host
                    // with sub-folder \scans gives \\host\scans.
                    String s = Server.tBox.Text + ServerDirectory.tBox.Text;
                    System.Net.NetworkCredential nc = App.MakeNetworkCredentials(UserServerName.tBox.Text, UserServerPassword.tBox.Password, Domain.tBox.Text);
                    // A false result shows no message; only an exception reaches the catch block,
                    // which shows its message.
                    if (connectToSharedFolder.Connect( s, nc, true))
                    {
                        BaseMessageDialog.ShowDialog(Properties.Resources.NetworkConnectionOkString, false, true);
                    }
                    connectToSharedFolder.Close();
                }
                catch (Exception ex)
                {
                    BaseMessageDialog.ShowDialog(ex.Message, false, true);
                }
            }
            else 
            {
                // FTP_share and FTP_ssl_share both come here; only the SSL type sets useSSLFTP.
                bool useSSLFTP = false;
                if (fst == folderShareType.FTP_ssl_share)
                {
                    useSSLFTP = true;
                }
                connecttoFTP ftpConnection = new connecttoFTP();
                // Only the server text and the credentials are passed; a successful check shows
                // the same OK message as the share test.
                ftpConnection.connect(Server.tBox.Text, App.MakeNetworkCredentials(UserServerName.tBox.Text, UserServerPassword.tBox.Password, Domain.tBox.Text), useSSLFTP);
                if (ftpConnection.CheckConnection(false))
                {
                    BaseMessageDialog.ShowDialog(Properties.Resources.NetworkConnectionOkString, false, true);
                }
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // In network mode, a blank server or sub-folder shows an error and returns with the
            // dialog still open. Nothing is written to folderInfo until both checks pass.
            if (bUseNetworkFolder)
            {
                if (String.IsNullOrWhiteSpace(Server.tBox.Text))
                {
                    BaseMessageDialog.ShowDialog(Properties.Resources.ErrorEmptyServerNameString, false, true);
                    return;
                }

                if (String.IsNullOrWhiteSpace(ServerDirectory.tBox.Text))
                {
                    BaseMessageDialog.ShowDialog(Properties.Resources.ErrorEmptySubFolderNameString, false, true);
                    return;
                }

                folderInfo.isNetworkFolder = true;
                folderInfo.networkServer = Server.tBox.Text;
                folderInfo.folderName = ServerDirectory.tBox.Text;
                folderInfo.userCredenatialsName = UserServerName.tBox.Text;
                folderInfo.userCredentialsPasswordSec = SecString.Encrypt(UserServerPassword.tBox.Password);
                folderInfo.userCredentialsDomain = Domain.tBox.Text;
                folderInfo.userfoldershareType = fst;
            }
            else
            {
                // Local mode saves newFolder even when it is empty and leaves the network fields
                // of folderInfo as they were.
                folderInfo.isNetworkFolder = false;
                folderInfo.folderName = newFolder;
            }
            // A true DialogResult makes ShowDialog return true, the signal for the caller to read
            // folderInfo.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Centres the window horizontally on the primary screen using its Width; the vertical
        /// position is left unchanged.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Left = ((SystemParameters.PrimaryScreenWidth / 2) - (this.Width / 2));
        }
    }
}

/*
 * Edits the application's default scan destination, which is either a local or USB folder or a
 * network location reached by Windows share, FTP or FTP over SSL. The constructor copies the
 * current values from pApp.appSettings into the controls, and the two radio-style items switch
 * bUseNetworkFolder and call SetFolderSelectionsVis to show the matching group of fields. The
 * share type lives in fst: it is loaded from settings, updated when the combo selection changes,
 * used by the connection test and saved on OK. OK checks the network fields and then writes either
 * the network settings or homeFolder back to appSettings, while Cancel closes without writing
 * anything.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using TELSALIA.Logic.TaskWrapper;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for DefaultScanFolderDialog.xaml
    /// </summary>
    public partial class DefaultScanFolderDialog : Window
    {
        /// <summary>
        /// Current share type; it decides which connection test runs and is the value saved on OK.
        /// </summary>
        private folderShareType fst;
        /// <summary>
        /// Chooses which branch OnOkClick saves and which control group SetFolderSelectionsVis
        /// shows.
        /// </summary>
        private bool bUseNetworkFolder;
        private App pApp = (App)Application.Current;
        public DefaultScanFolderDialog()
        {
            InitializeComponent();
            try
            {
                // Any exception from setting Owner is swallowed, so the dialog still opens without
                // an owner.
                Owner = Application.Current.MainWindow;
            }
            catch(Exception ex) 
            {}

            title.Text = Properties.Resources.ScanToFolderString + "[" + Properties.Resources.DefaultString + "]";

            // IsDefault makes the Enter key trigger OnOkClick.
            this.okStack.okButton.hitButton.Click += OnOkClick;
            this.okStack.okButton.hitButton.IsDefault = true;
            this.okStack.cancelButton.hitButton.Click += OnCancelClick;

            TestConnectionButton.title.Text = Properties.Resources.TestNetworkConnectionString;
            TestConnectionButton.hitButton.Click += OnTestNetworkConnection;

            //network
            serverType.title.Text = Properties.Resources.TypeString;
            useSeverFolderItem.title.Text = Properties.Resources.NetworkString;
            useHomeDirectoryLocal.title.Text = Properties.Resources.LocalString;
            Server.title.Text = Properties.Resources.ServerString;
            ServerDirectory.title.Text = Properties.Resources.SubFolderString;
            UserServerName.title.Text = Properties.Resources.UserString;
            UserServerPassword.title.Text = Properties.Resources.PasswordString;
            Domain.title.Text = Properties.Resources.DomainString;
            // The item order must match the indexes in both switches: 0 is Windows share, 1 is
            // FTP, 2 is FTP over SSL.
            serverType.lBox.Items.Add(Properties.Resources.ServerString);
            serverType.lBox.Items.Add(Properties.Resources.FTPString);
            serverType.lBox.Items.Add(Properties.Resources.FTPSSLString);
            serverType.lBox.FontSize = 20;
            Server.tBox.FontSize = 20;
            ServerDirectory.tBox.FontSize = 20;
            UserServerName.tBox.FontSize = 20;
            UserServerPassword.tBox.FontSize = 20;
            Domain.tBox.FontSize = 20;

            // Radio behaviour is imitated by showing the Selected marker on one item and hiding it
            // on the other.
            if (pApp.appSettings.isDefaultScanFolderNetwork)
            {
                bUseNetworkFolder = true;
                useHomeDirectoryLocal.Selected.Visibility = System.Windows.Visibility.Hidden;
                useSeverFolderItem.Selected.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                bUseNetworkFolder = false;
                useHomeDirectoryLocal.Selected.Visibility = System.Windows.Visibility.Visible;
                useSeverFolderItem.Selected.Visibility = System.Windows.Visibility.Hidden;
            }

            // The handler is attached before SelectedIndex is set below, so that assignment raises
            // OnServerTypeChanged, which maps the index back to the same fst. A share type outside
            // the three cases leaves the index at -1 and fst unchanged.
            serverType.lBox.SelectionChanged += OnServerTypeChanged;
            useHomeDirectoryLocal.hitButton.Click += OnUseLocalFolderRadio;
            useSeverFolderItem.hitButton.Click += OnUseNetWorkFolderRadio;
            userLocalHomeDirectory.hitButton.Click += OnSelectFolder;

            //setup valueas
            fst = pApp.appSettings.defaultFoldershareType;
            switch (fst)
            {
                case folderShareType.Windows_share:
                    serverType.lBox.SelectedIndex = 0;
                    break;
                case folderShareType.FTP_share:
                    serverType.lBox.SelectedIndex = 1;
                    break;
                case folderShareType.FTP_ssl_share:
                    serverType.lBox.SelectedIndex = 2;
                    break;
            }

            //default scan folder
            if (pApp.appSettings.allowLocalFolderBrowsing)
            {
                homeFolder = pApp.appSettings.defaultScanFolder;
            }
            //the default scan folder is on USB or hard drive scanfolder
            else if(pApp.appSettings.defaultScanFolder.Contains(pApp.restrictedScanFolder))
            {
                homeFolder = pApp.appSettings.defaultScanFolder;
            }
            else
            {
                homeFolder = pApp.restrictedScanFolder + Properties.Resources.ScanString;
            }

            userLocalHomeDirectory.title.Text = homeFolder;
            Server.tBox.Text = pApp.appSettings.defaultNetworkServer;
            ServerDirectory.tBox.Text = pApp.appSettings.defaultNetworkScanFolder;
            UserServerName.tBox.Text = pApp.appSettings.defaultUserCredenatialsName;
            // The stored password is encrypted, so it is decrypted for display here, and OnOkClick
            // encrypts it again before saving.
            UserServerPassword.tBox.Password = SecString.Decrypt(pApp.appSettings.defaultUserCredentialsPasswordSec);
            Domain.tBox.Text = pApp.appSettings.defaultUserCredentialsDomain;

            // Runs after bUseNetworkFolder is set, so the visible group matches the loaded
            // setting.
            SetFolderSelectionsVis();
        }

        /// <summary>
        /// The field initializer runs before the constructor body, so homeFolder starts as "" and
        /// is then overwritten. It holds the local path that OnOkClick saves.
        /// </summary>
        private string homeFolder = "";
        //event handlers
        private void OnTestNetworkConnection(object sender, RoutedEventArgs e)
        {
            // The share path is the server text joined directly to the subfolder text with no
            // separator added, so any separator must already be in one of the fields.
            if (fst == folderShareType.Windows_share)
            {
                ConnectToSharedFolder Con = new ConnectToSharedFolder();
                try
                {
                    if (Con.Connect((string)Server.tBox.Text + (string)ServerDirectory.tBox.Text,
                        App.MakeNetworkCredentials(UserServerName.tBox.Text,
                    UserServerPassword.tBox.Password, Domain.tBox.Text), true))
                    {
                        // Only success shows a message here. A false return from Connect shows
                        // nothing, and an exception shows its message.
                        Controls.BaseMessageDialog.ShowDialog(Properties.Resources.NetworkConnectionOkString, false, true);
                    }
                }
                catch (Exception ex)
                {
                    Controls.BaseMessageDialog.ShowDialog(ex.Message, false, true);
                }
                Con.Close();
            }
            else
            {
                // The FTP test uses only the server field and ignores the subfolder. Only the SSL
                // share type sets the SSL flag.
                bool bSSL = false;
                if (fst == folderShareType.FTP_ssl_share)
                    bSSL = true;

                //connect to FTP folder
                connecttoFTP FTPCon = new connecttoFTP();
                FTPCon.connect((string)Server.tBox.Text,
                App.MakeNetworkCredentials(UserServerName.tBox.Text,
                UserServerPassword.tBox.Password, Domain.tBox.Text), bSSL);

                // A message appears only when CheckConnection returns true.
                if (FTPCon.CheckConnection(false))
                {
                    Controls.BaseMessageDialog.ShowDialog(Properties.Resources.NetworkConnectionOkString, false, true);
                }
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnUseNetWorkFolderRadio(object sender, RoutedEventArgs e)
        {
            useHomeDirectoryLocal.Selected.Visibility = System.Windows.Visibility.Hidden;
            useSeverFolderItem.Selected.Visibility = System.Windows.Visibility.Visible;
            bUseNetworkFolder = true;
            SetFolderSelectionsVis();
        }

        private void OnUseLocalFolderRadio(object sender, RoutedEventArgs e)
        {
            useHomeDirectoryLocal.Selected.Visibility = System.Windows.Visibility.Visible;
            useSeverFolderItem.Selected.Visibility = System.Windows.Visibility.Hidden;
            bUseNetworkFolder = false;
            SetFolderSelectionsVis();
        }

        private void OnServerTypeChanged(object sender, SelectionChangedEventArgs e)
        {
            // An index of -1, meaning no selection, matches no case and leaves fst as it was.
            ComboBox cb = sender as ComboBox;
            switch (cb.SelectedIndex)
            {
                case 0:
                    fst = folderShareType.Windows_share;
                    break;
                case 1:
                    fst = folderShareType.FTP_share;
                    break;
                case 2:
                    fst = folderShareType.FTP_ssl_share;
                    break;
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            //network scan folder
            if (bUseNetworkFolder)
            {
                // The server check rejects only an exact empty string, whereas the subfolder check
                // also rejects whitespace-only text. Either failure shows an error and keeps the
                // dialog open.
                if ((string)Server.tBox.Text == "")
                {
                    Controls.BaseMessageDialog.ShowDialog(Properties.Resources.ErrorEmptyServerNameString, false, true);
                    return;
                }
                if (string.IsNullOrWhiteSpace(ServerDirectory.tBox.Text))
                {
                    Controls.BaseMessageDialog.ShowDialog(Properties.Resources.ErrorEmptySubFolderNameString, false, true);
                    return;
                }

                //save nework setting
                pApp.appSettings.isDefaultScanFolderNetwork = true;
                pApp.appSettings.defaultNetworkServer = Server.tBox.Text;
                pApp.appSettings.defaultNetworkScanFolder = ServerDirectory.tBox.Text;
                pApp.appSettings.defaultUserCredenatialsName = UserServerName.tBox.Text;
                pApp.appSettings.defaultUserCredentialsPasswordSec = SecString.Encrypt( UserServerPassword.tBox.Password);
                pApp.appSettings.defaultUserCredentialsDomain = Domain.tBox.Text;
                pApp.appSettings.defaultFoldershareType = fst;
            }
            //local / usb scan folder
            else
            {
                pApp.appSettings.isDefaultScanFolderNetwork = false;
                pApp.appSettings.defaultScanFolder = homeFolder;
            }
            // A true DialogResult tells the caller of ShowDialog that settings were written, while
            // Cancel leaves it unset.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Both mode items always stay visible, and only the field groups swap. Hidden rather than
        /// Collapsed keeps their layout space reserved.
        /// </summary>
        private void SetFolderSelectionsVis()
        {
            useHomeDirectoryLocal.Visibility = Visibility.Visible;
            useSeverFolderItem.Visibility = Visibility.Visible;

            if (bUseNetworkFolder)
            {
                userLocalHomeDirectory.Visibility = Visibility.Hidden;
                serverType.Visibility = Visibility.Visible;
                Server.Visibility = Visibility.Visible;
                ServerDirectory.Visibility = Visibility.Visible;
                UserServerName.Visibility = Visibility.Visible;
                UserServerPassword.Visibility = Visibility.Visible;
                Domain.Visibility = Visibility.Visible;
            }
            else
            {
                userLocalHomeDirectory.Visibility = Visibility.Visible;
                serverType.Visibility = Visibility.Hidden;
                Server.Visibility = Visibility.Hidden;
                ServerDirectory.Visibility = Visibility.Hidden;
                UserServerName.Visibility = Visibility.Hidden;
                UserServerPassword.Visibility = Visibility.Hidden;
                Domain.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The application timers are paused while the modal folder browser is open and restarted
        /// after it closes. homeFolder and its label change only on OK, and OnSelectFolder ignores
        /// the returned flag.
        /// </summary>
        private bool OnShowSelectFolder()
        {
            App app = (App)Application.Current;
            app.TimersStop();
            System.Windows.Forms.FolderBrowserDialog ssd = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult result = ssd.ShowDialog();
            app.TimersStart();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                homeFolder = ssd.SelectedPath;
                userLocalHomeDirectory.title.Text = homeFolder;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The current setting is read on each click, so the picker follows
        /// allowLocalFolderBrowsing at click time rather than when the dialog was built.
        /// </summary>
        private void OnSelectFolder(object sender, RoutedEventArgs e)
        {
            if (((App)Application.Current).appSettings.allowLocalFolderBrowsing)
            {
                OnShowSelectFolder();
            }
            else
            {
                OnSelectRestrictedFolder();
            }
        }

        /// <summary>
        /// Both branches build the same picker rooted at restrictedScanFolder. The timers are
        /// paused while it is shown, and the path is taken only when ShowDialog returns true.
        /// </summary>
        private void OnSelectRestrictedFolder()
        {
            App app = (App)Application.Current;
            Controls.UsbFolderSelection ssd;
            if (app.appSettings.allowLocalFolderBrowsing)
            {
                ssd = new Controls.UsbFolderSelection(true, app.restrictedScanFolder, null);
            }
            else
            {
                ssd = new Controls.UsbFolderSelection(true, app.restrictedScanFolder, null);
            }
            app.TimersStop();
            if ((bool)ssd.ShowDialog())
            {
                homeFolder = ssd.GetSelectedPath();
                userLocalHomeDirectory.title.Text = homeFolder;
            }
            app.TimersStart();
        }

        /// <summary>
        /// Centres the window horizontally on the primary screen and leaves Top unchanged. For
        /// example, a screen width of 1920 and a Width of 800 give Left = 960 - 400 = 560.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Left = System.Windows.SystemParameters.PrimaryScreenWidth / 2 - this.Width / 2;
        }

    }
}

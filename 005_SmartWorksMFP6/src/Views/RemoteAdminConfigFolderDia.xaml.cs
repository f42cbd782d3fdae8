/*
 * Edits one of two stored network locations in a modal window: the remote administration folder or
 * the automatic updates folder. The constructor picks the mode from a string. It then fills the
 * server, subfolder, user, password and domain fields from the matching appSettings members,
 * decrypting the stored password. Test builds a path and credentials from whatever is currently
 * typed, so a location can be checked before it is saved. OK validates the server and subfolder,
 * writes the five values back to the same members with the password encrypted again, and closes
 * with DialogResult true; Cancel closes with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for RemoteAdminConfigFolderDia.xaml
    /// </summary>
    public partial class RemoteAdminConfigFolderDia : Window
    {
        App pApp = (App)Application.Current;

        /// <summary>
        /// Selects which group of appSettings members the dialog loads and saves, and which kind of
        /// connection test OnTestButton runs.
        /// </summary>
        private enum SERVER_DIALOG_TYPE
        {
            RemoteAdminConfigDia,
            remoteAutoUpatesDia
        };

        /// <summary>
        /// Defaults to the automatic updates mode, so any constructor argument other than the exact
        /// remote admin string keeps this value.
        /// </summary>
        SERVER_DIALOG_TYPE type = SERVER_DIALOG_TYPE.remoteAutoUpatesDia;

        public RemoteAdminConfigFolderDia(string diaTypeStr)
        {
            InitializeComponent();

            // The comparison is exact and case-sensitive: "remote admin" selects remote
            // administration, while "Remote Admin" or an empty string keep the updates mode.
            if (diaTypeStr == "remote admin")
                type = SERVER_DIALOG_TYPE.RemoteAdminConfigDia;


            okStack.okButton.hitButton.Click += new RoutedEventHandler(OnOkClick);
            // IsDefault lets the Enter key trigger OnOkClick, which runs the same validation as a
            // mouse click.
            okStack.okButton.hitButton.IsDefault = true;
            okStack.cancelButton.hitButton.Click += new RoutedEventHandler(OnCancelClick);
            Server.title.Text = Properties.Resources.ServerString;
            ServerDirectory.title.Text = Properties.Resources.SubFolderString;
            UserServerName.title.Text = Properties.Resources.UserString;
            UserServerPassword.title.Text = Properties.Resources.PasswordString;
            Domain.title.Text = Properties.Resources.DomainString;

            // Applied to the five entry boxes only; their titles keep their own size.
            int newFontSize = 20;
            Server.tBox.FontSize = newFontSize;
            ServerDirectory.tBox.FontSize = newFontSize;
            UserServerName.tBox.FontSize = newFontSize;
            UserServerPassword.tBox.FontSize = newFontSize;
            Domain.tBox.FontSize = newFontSize;


            if (type == SERVER_DIALOG_TYPE.remoteAutoUpatesDia)
            {
                title.Text = Properties.Resources.AutomaticUpdatesLocationString;
                Server.tBox.Text = pApp.appSettings.updateServerName;
                ServerDirectory.tBox.Text = pApp.appSettings.updateServerFolder;
                UserServerName.tBox.Text = pApp.appSettings.updateServerCredenatialsName;
                // The setting holds an encrypted form, so it is decrypted for display here and
                // encrypted again in OnOkClick; both ends go through SecString.
                UserServerPassword.tBox.Password = SecString.Decrypt(pApp.appSettings.updateServerCredentialsPasswordSec);
                Domain.tBox.Text = pApp.appSettings.updateServerCredentialsDomain;
            }

            if (type == SERVER_DIALOG_TYPE.RemoteAdminConfigDia)
            {
                title.Text = Properties.Resources.RemoteManagementLocationString;
                Server.tBox.Text = pApp.appSettings.remoteAdminNetworkFolderServerName;
                ServerDirectory.tBox.Text = pApp.appSettings.remoteAdminNetworkFolderSubFolderName;
                UserServerName.tBox.Text = pApp.appSettings.remoteAdminFolderCredenatialsName;
                UserServerPassword.tBox.Password = SecString.Decrypt(pApp.appSettings.remoteAdminFolderCredentialsPasswordSec);
                Domain.tBox.Text = pApp.appSettings.remoteAdminFolderCredentialsFolderDomain;
            }

            TestConnectionButton.hitButton.Click += new RoutedEventHandler(OnTestButton);
            TestConnectionButton.title.Text = Properties.Resources.TestString;
        }

        private void OnTestButton(object sender, RoutedEventArgs e)
        {
            // Values come from the fields, not from appSettings, so an unsaved edit is what gets
            // tested.
            string sServerDir = pApp.GetServerPath(Server.tBox.Text, ServerDirectory.tBox.Text);
            System.Net.NetworkCredential theNetworkCredentials = App.MakeNetworkCredentials(UserServerName.tBox.Text, UserServerPassword.tBox.Password, Domain.tBox.Text);

            if (type == SERVER_DIALOG_TYPE.RemoteAdminConfigDia)   // test the remote admin connection string now
            {
                try
                {
                    string sMac = pApp.GetMacAddress();
                    // Remote admin mode is tested by sending the remote admin files to the typed
                    // location along with the MAC address; a nonzero return is shown as an error
                    // code after the error text, and zero counts as success.
                    int iErr = pApp.SendRemoteAdminFilesToServer(sServerDir, sMac, theNetworkCredentials);

                    if (iErr != 0)
                    {
                        BaseMessageDialog.ShowDialog(Properties.Resources.ErrorString + " " + iErr.ToString(), false, true);
                    }
                    else
                    {
                        BaseMessageDialog.ShowDialog(Properties.Resources.NetworkConnectionOkString, false, true);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the MAC lookup or the send are shown as their message
                    // instead of leaving the click handler.
                    BaseMessageDialog.ShowDialog(ex.Message, false, true);
                }

                // Returning here skips the shared folder connection test that the updates mode
                // uses.
                return;
            }

            // default test with NetWork drive connect

            ConnectToSharedFolder theConnect = new ConnectToSharedFolder();
            // The updates mode only checks that the shared folder can be connected with the typed
            // credentials.
            if (theConnect.Connect(sServerDir, theNetworkCredentials, true) == true)
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.NetworkConnectionOkString, false, true);
            }
            else
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.ErrorFailedToContactServerString, false, true);
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // A false result tells the caller nothing was saved; appSettings is left as it was.
            DialogResult = false;
            Close();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // Only an exactly empty server name is rejected here, while the subfolder check below
            // also rejects a name made of spaces; either failure keeps the window open with
            // nothing saved.
            if (Server.tBox.Text == "")
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.ErrorEmptyServerNameString, false, true);
                return;
            }

            if (string.IsNullOrWhiteSpace(ServerDirectory.tBox.Text))
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.ErrorEmptySubFolderNameString, false, true);
                return;
            }

            // Each mode writes only its own five members, so saving one location leaves the other
            // untouched.
            if (type == SERVER_DIALOG_TYPE.remoteAutoUpatesDia)
            {
                pApp.appSettings.updateServerName = Server.tBox.Text;
                pApp.appSettings.updateServerFolder = ServerDirectory.tBox.Text;
                pApp.appSettings.updateServerCredenatialsName = UserServerName.tBox.Text;
                pApp.appSettings.updateServerCredentialsPasswordSec = SecString.Encrypt(UserServerPassword.tBox.Password);
                pApp.appSettings.updateServerCredentialsDomain = Domain.tBox.Text;
            }
            else
            {
                pApp.appSettings.remoteAdminNetworkFolderServerName = Server.tBox.Text;
                pApp.appSettings.remoteAdminNetworkFolderSubFolderName = ServerDirectory.tBox.Text;
                pApp.appSettings.remoteAdminFolderCredenatialsName = UserServerName.tBox.Text;
                pApp.appSettings.remoteAdminFolderCredentialsPasswordSec = SecString.Encrypt(UserServerPassword.tBox.Password);
                pApp.appSettings.remoteAdminFolderCredentialsFolderDomain = Domain.tBox.Text;
            }

            // Reached only after both checks pass, so a true DialogResult means the matching
            // appSettings members were replaced.
            DialogResult = true;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres the window horizontally on the primary screen and keeps its vertical
            // position; for example, a 1920-wide screen and an 800-wide window give Left = 560.
            this.Left = System.Windows.SystemParameters.PrimaryScreenWidth/2 - this.Width/2;
        }
    }
}

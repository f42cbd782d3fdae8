/*
 * Collects a server name, administrator name and password to join the machine to an Active
 * Directory domain, or only the credentials to leave it. It passes them to the App, and after a
 * successful change it offers a restart.
 */
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Properties;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for JoinDomainDia.xaml
    /// </summary>
    public partial class JoinDomainDia : Window
    {
        /// <summary>
        /// join1 picks the mode; in remove mode the server label and box are hidden, and OnOKButton
        /// skips the server check.
        /// </summary>
        public JoinDomainDia(bool join1)
        {
            InitializeComponent();
            okStack.okButton.hitButton.Click += OnOKButton;
            okStack.cancelButton.hitButton.Click += OnCancelButton;
            join = join1;
            if (join)
            {
                title.Text = Properties.Resources.JoinDomainString;
            }
            else
            {
                title.Text = Properties.Resources.RemoveFromDomainString;
                serverTitle.Visibility = Visibility.Collapsed;
                ServerEdit.Visibility = Visibility.Collapsed;

            }
        }

        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Each empty field shows its own message, so several may appear in turn, and if any field
        /// is empty the dialog stays open for correction. Once the App call has been made, the
        /// dialog closes whether it succeeded or not.
        /// </summary>
        private void OnOKButton(object sender, RoutedEventArgs e)
        {
            bool canSave = true;
            if (join && ServerEdit.Text == string.Empty)
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.ErrorEmptyServerNameString, false, true);
                canSave = false;
            }
            if(AdminEdit.Text==string.Empty)
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.NameCannotBeEmptyString, false, true);
                canSave = false;
            }
            if(passEdit.Password==string.Empty)
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.PasswordCannotBeEmptyString, false, true);
                canSave = false;
            }

            App pApp = (App)App.Current;
            if (canSave)
            {
                if (join)
                {
                    canSave = pApp.JoinADDomain(ServerEdit.Text, AdminEdit.Text, passEdit.Password);
                }
                else
                {
                    canSave = pApp.UnJoinADDomain( AdminEdit.Text, passEdit.Password);
                }
                if (canSave)
                {
                    // Reboots only if the message box returns OK; otherwise the dialog simply
                    // closes.
                    if (MessageBox.Show(Properties.Resources.PressOkToRestartPCString) == MessageBoxResult.OK)
                    {
                        pApp.EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_REBOOT_NORMAL, true);
                    }
                }
                Close();
            }
        }

        private bool join;

    }
}

/*
 * Edits the SMTP settings used for info emails, which are held on the application's appSettings
 * object. The constructor copies each stored value into its control, decrypting the stored
 * password with SecString, and wires the OK and Cancel buttons. OK checks server, sender address,
 * port and password in that order and stops at the first failure with a message box. Only when all
 * four pass does it write every field back, re-encrypting the password, and close. Cancel closes
 * without touching the settings.
 */
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for InfoEmailSettingsDialog.xaml
    /// </summary>
    public partial class InfoEmailSettingsDialog : Window
    {

        public InfoEmailSettingsDialog()
        {
            InitializeComponent();
            OkButton.title.Text = Properties.Resources.OkString;
            CancelButton.title.Text = Properties.Resources.CancelString;
            OkButton.hitButton.Click += new RoutedEventHandler(OnOkButton);
            CancelButton.hitButton.Click += new RoutedEventHandler(OnCancelButton);

            App app = (App)Application.Current;
            SSLCheck.IsChecked = app.appSettings.useSSLInfoEmail;
            SMTPSeverEdit.Text = app.appSettings.InfoEmailServer;
            // OK writes this box's text back only after it has parsed as an int and passed
            // IsValidEmailPort.
            SMTPSeverPortEdit.Text = app.appSettings.InfoEmailServerPort.ToString();
            EmailPasswordEdit.Password = SecString.Decrypt(app.appSettings.InfoEmailPasswordSec);
            EmailAddressEdit.Text = app.appSettings.InfoFromEmailAddress;
            EmailDomainEdit.Text = app.appSettings.InfoEmailDomain;
            EmailUserEdit.Text = app.appSettings.InfoEmailUser;

        }

        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            App app = (App)Application.Current;
            // Each check returns early, so a rejected entry leaves appSettings exactly as it was
            // loaded.
            if (String.IsNullOrWhiteSpace(SMTPSeverEdit.Text))
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.ErrorInvalidServerString, false, true);
                return;
            }
            if (app.IsValidEmailAddress(EmailAddressEdit.Text) == false)
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.ErrorInvalidEmailAdressString, false, true);
                return;
            }
            int port;
            // Parsing runs first, so text such as "25a" is rejected without calling
            // IsValidEmailPort. The parsed value is used only for this check.
            if (int.TryParse(SMTPSeverPortEdit.Text, out port) == false || app.IsValidEmailPort(port) == false)
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.ErrorInvalidEmailPort, false, true);
                return;
            }
            if (string.IsNullOrWhiteSpace(EmailPasswordEdit.Password))
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.InvalidPasswordString, false, true);
                return;
            }

            app.appSettings.useSSLInfoEmail = SSLCheck.IsChecked.Value;
            app.appSettings.InfoEmailServer = SMTPSeverEdit.Text;
            app.appSettings.InfoEmailServerPort = SMTPSeverPortEdit.Text;
            // The password goes back through SecString.Encrypt, so the setting keeps the form that
            // the constructor decrypts.
            app.appSettings.InfoEmailPasswordSec = SecString.Encrypt(EmailPasswordEdit.Password);
            app.appSettings.InfoFromEmailAddress = EmailAddressEdit.Text;
            app.appSettings.InfoEmailDomain = EmailDomainEdit.Text;
            app.appSettings.InfoEmailUser = EmailUserEdit.Text;
            Close();
        }

        private void PreviewTextInputForNumbers(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = 
                new System.Text.RegularExpressions.Regex("[0-9]");
            // Input whose text contains no digit is marked handled and swallowed, so typing "a" is
            // ignored while "7" reaches the box.
            e.Handled = !regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Centres the window horizontally on the primary screen and leaves the vertical position
        /// as set.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) { this.Left = System.Windows.SystemParameters.PrimaryScreenWidth / 2 - this.Width / 2; }
    }
}

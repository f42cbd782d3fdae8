/*
 * Edits the application's LDAP connection settings in a modal window. The constructor copies the
 * stored values from pApp.appSettings into the text boxes and check boxes, and OK writes them back
 * and saves. OK and Test both run CheckSettings first, so an empty server, an out-of-range port or
 * a blank user field stops either action with a message. The port is edited only through a numeric
 * pad dialog opened by OnPortButton. A preview line built by UpdateSearchText follows the two
 * search field boxes as they change.
 */
namespace SmartWorks_MFP6.Views {
	using System;
	using Properties;
	using System.Windows;
	using Controls;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for LDAPSettingsDialog.xaml
    /// </summary>
    public partial class LDAPSettingsDialog : Window {
        /// <summary>
        /// Shared application instance whose appSettings object supplies the initial values and
        /// receives the edited ones in OnOkButton.
        /// </summary>
        App pApp = (App)Application.Current;
        /// <summary>
        /// Control to re-enable when this window closes through OK or Cancel; it may be null, in
        /// which case nothing is re-enabled.
        /// </summary>
        UserControl parent;

        public LDAPSettingsDialog(UserControl uc_parent) {
            InitializeComponent();
            parent = uc_parent;

            okStack.okButton.title.Text = Properties.Resources.OkString;
            okStack.cancelButton.title.Text = Properties.Resources.CancelString;

            okStack.okButton.hitButton.Click += OnOkButton;
            okStack.cancelButton.hitButton.Click += OnCancelButtonClick;
            SSLCheck.IsChecked = pApp.appSettings.ldapUseSSL;

            //start with existing settings
            if (!String.IsNullOrWhiteSpace(pApp.appSettings.ldapdomain)) {
                domainText.Text = pApp.appSettings.ldapdomain;
            }
            // A stored port of 0 counts as unset, so the port box keeps whatever text the markup
            // gives it.
            if (pApp.appSettings.ldapPort != 0) {
                portString.Text = pApp.appSettings.ldapPort.ToString();
            }
            PortButton.hitButton.Click += OnPortButton;

            if (!String.IsNullOrWhiteSpace(pApp.appSettings.ldapServer)) {
                server.Text = pApp.appSettings.ldapServer;
            }
            if (!String.IsNullOrWhiteSpace(pApp.appSettings.ldapUserFieldString)) {
                field1.Text = pApp.appSettings.ldapUserFieldString;
            }
            if (!String.IsNullOrWhiteSpace(pApp.appSettings.ldapUserSearchFieldsString)) {
                field2.Text = pApp.appSettings.ldapUserSearchFieldsString;
            }


            // The e-mail box is enabled and its check box ticked only when an attribute name is
            // stored, so an empty setting opens with the option off; the home folder block below
            // follows the same rule.
            if (!String.IsNullOrWhiteSpace(pApp.appSettings.ldapEmailFieldString)) {
                emailfield.Text = pApp.appSettings.ldapEmailFieldString;
                UseEmail.IsChecked = true;
                emailfield.IsEnabled = true;
            } else {
                UseEmail.IsChecked = false;
                emailfield.IsEnabled = false;
            }

            if (!String.IsNullOrWhiteSpace(pApp.appSettings.ldapHomeDirectoryField)) {
                homeField.Text = pApp.appSettings.ldapHomeDirectoryField;
                homeField.IsEnabled = true;
                UseHome.IsChecked = true;

            } else {
                homeField.IsEnabled = false;
                UseHome.IsChecked = false;
            }

            testButton.hitButton.Click += OnTestButton;
            testButton.title.Text = Properties.Resources.TestString;

            PortButton.title.Text = Properties.Resources.EditString;

            field1.TextChanged += OnUserSearchChanged;
            field2.TextChanged += OnUserSearchChanged;

            // Copied without the blank check that the other fields use.
            userobjectClass.Text = pApp.appSettings.ldapUserClassString;

            // The stored field values were put in before the TextChanged handlers were attached,
            // so the preview has to be built once here.
            UpdateSearchText();
        }

        /// <summary>
        /// Hands the values as currently typed, not the saved ones, to a separate test window, so
        /// settings can be tried before OK stores them.
        /// </summary>
        private void OnTestButton(Object sender, RoutedEventArgs e) {
            if (CheckSettings()) {
                LDAPTestDia td = new LDAPTestDia();
                int portInt = 0;
                // A port that fails to parse stays 0 here.
                Int32.TryParse(portString.Text, out portInt);
                bool SSL = false;

                if(SSLCheck.IsChecked == true) {
                    SSL = true;
                }

                td.SetValues(server.Text, portInt, domainText.Text, SSL, field1.Text, field2.Text, userobjectClass.Text, emailfield.Text,homeField.Text);
                td.ShowDialog();
            }
        }

        private void OnPortButton(object sender, RoutedEventArgs e) {
            NumDialog n = new NumDialog();
            // Five digits allow up to 99999, so the range check below is still needed; for
            // example, 70000 can be typed but is rejected.
            n.numpad.SetMaxCharacters(5);
            n.numpad.HideDecimalPoint();
            n.title.Text = Properties.Resources.PortNumberString;

            // This window is hidden while the numeric pad is open and shown again afterwards,
            // whether the pad was accepted or cancelled.
            this.Hide();
            bool? res = n.ShowDialog();
            if (res == true) {
                //validate it
                long checkInt = 0;

                if (Int64.TryParse(n.numpad.valLabel.Text, out checkInt)) {
                    //check range
                    if (checkInt <= 0 || checkInt >= 65536) //range is 1-65535
                    {
                        BaseMessageDialog.ShowDialog(Properties.Resources.InvalidPortString, false, true);
                    } else {
                        //passed validation, set the string
                        portString.Text = checkInt.ToString();
                    }
                } else {
                    BaseMessageDialog.ShowDialog(Properties.Resources.InvalidPortString, false, true);
                }

            }

            this.Show();
        }

        private void OnUserSearchChanged(Object o, TextChangedEventArgs e) {
            UpdateSearchText();
        }

        /*
      * Controls
      */
        private void OnCancelButtonClick(Object o, RoutedEventArgs e) {
            // Discards all edits: nothing is written to appSettings before the parent is
            // re-enabled and the window closes.
            if (parent != null) {
                parent.IsEnabled = true;
            }
            this.Close();
        }

        /// <summary>
        /// Saves only when CheckSettings passes; otherwise the window stays open and the message
        /// has already been shown.
        /// </summary>
        private void OnOkButton(Object o, RoutedEventArgs e) {
            if (CheckSettings()) {
                //save to program settings
                pApp.appSettings.ldapServer = server.Text;

                int portInt = 0;
                Int32.TryParse(portString.Text, out portInt);
                pApp.appSettings.ldapPort = portInt;
                bool SSL = false;

                if (SSLCheck.IsChecked == true) {
                    SSL = true;
                }
                pApp.appSettings.ldapUseSSL = SSL;
                pApp.appSettings.ldapUserFieldString = field1.Text;
                pApp.appSettings.ldapUserSearchFieldsString = field2.Text;
                pApp.appSettings.ldapEmailFieldString = emailfield.Text;
                pApp.appSettings.ldapHomeDirectoryField = homeField.Text;
                pApp.appSettings.ldapUserClassString = userobjectClass.Text;
                pApp.appSettings.ldapdomain = domainText.Text;
                // Every field is copied, including empty e-mail and home attribute names, which
                // the constructor reads back as those options being off.
                pApp.SaveProgramSettings();

                if (parent != null) {
                    parent.IsEnabled = true;
                }
                this.Close();
            }
        }

        /// <summary>
        /// Runs its checks in order and stops at the first failure, showing one message and
        /// returning false.
        /// </summary>
        private Boolean CheckSettings() {

            // Unticks an option whose attribute box was left empty, so the check box matches what
            // will be saved.
            if (String.IsNullOrEmpty(homeField.Text)) {
                UseHome.IsChecked = false;
            }

            if (String.IsNullOrEmpty(emailfield.Text)) {
                UseEmail.IsChecked = false;
            }

            if (String.IsNullOrEmpty(server.Text)) {
                BaseMessageDialog.ShowDialog(Properties.Resources.ErrorEmptyServerNameString, false, true);
                return false;
            }

            if (String.IsNullOrEmpty(portString.Text)) {
                BaseMessageDialog.ShowDialog(Properties.Resources.InvalidPortString, false, true);
                return false;
            }

            long checkInt = 0;
            // Accepts 1 to 65535: 0 and 65536 both fail, while 443 passes.
            if (Int64.TryParse(portString.Text, out checkInt)) {
                //check range
                if (checkInt <= 0 || checkInt >= 65536) //range is 1-65535
                {
                    BaseMessageDialog.ShowDialog(Properties.Resources.InvalidPortString, false, true);
                    return false;
                }
            }
            // Uses the whitespace test, so a user field of only spaces is refused, whereas the
            // server name above only has to be non-empty.
            if (String.IsNullOrWhiteSpace(field1.Text)) {
                BaseMessageDialog.ShowDialog(Properties.Resources.InvalidUserFieldString, false, true);

                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the preview from scratch on each call. With field1 "uid" and field2 "ou=staff",
        /// it reads the search label, then ": uid=&lt;", the name label, and "&gt;,ou=staff". The
        /// second field is shown only when the first is not blank.
        /// </summary>
        private void UpdateSearchText() {
            SearchText.Text = Properties.Resources.SearchTextString + ": ";
            if (!String.IsNullOrWhiteSpace(field1.Text)) {
                SearchText.Text = SearchText.Text + field1.Text + "=<" + Properties.Resources.NameString + ">";

                if (!String.IsNullOrWhiteSpace(field2.Text)) {
                    SearchText.Text = SearchText.Text + "," + field2.Text;
                }

            }
        }

        /// <summary>
        /// Clearing the text means an unticked option is saved as an empty attribute name.
        /// </summary>
        private void UseEmail_Unchecked(object sender, RoutedEventArgs e) {
            emailfield.IsEnabled = false;
            emailfield.Text = string.Empty;
        }

        private void UseEmail_Checked(object sender, RoutedEventArgs e) {
            emailfield.IsEnabled = true;
        }

        private void UseHome_Unchecked(object sender, RoutedEventArgs e) {
            homeField.Text = string.Empty;
            homeField.IsEnabled = false;
        }

        private void UseHome_Checked(object sender, RoutedEventArgs e) {
            homeField.IsEnabled = true;
        }
    }
}

/*
 * Tries a logon with the LDAP settings passed in by SetValues, using a user name and password
 * typed into this window. SetValues must be called before the window is shown, because
 * OnTestLogonUser reads only the stored fields. Each OK click builds a new LDAP object, connects,
 * and appends result lines to resBox.
 */
namespace SmartWorks_MFP6.Views {
	using System;
	using Properties;
	using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Test the ldap connection using the ldap server connection data and the username and password supplied
    /// </summary>
    public partial class LDAPTestDia : Window {

        private String server = String.Empty;
        private int port;
        private Boolean SSL;
        private String userField = String.Empty;
        /// <summary>
        /// Search fields passed through to SetOUSearch; an empty value leaves that search unset.
        /// </summary>
        private String ouFilelds = String.Empty;
        private String userobjectClass = String.Empty;
        private String emailfield = String.Empty;
        private String homeField = String.Empty;
        private String domain = String.Empty;

        public LDAPTestDia() {
            InitializeComponent();
            title.Text = Properties.Resources.LogonDetailsString + " [" + Properties.Resources.TestString + "]";
            UserNameControl.title.Text = Properties.Resources.UserString;
            PasswordControl.title.Text = Properties.Resources.PasswordString;
            okStack.okButton.hitButton.Click += OnTestLogonUser;
            okStack.cancelButton.Visibility = Visibility.Visible;
            okStack.cancelButton.hitButton.Click += OnCancelButton;
        }


        //exit
        private void OnCancelButton(object o, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Only stores the values; nothing is checked or connected until OK is pressed.
        /// </summary>
        internal void SetValues(String serverStr, int portNum, String domainStr, Boolean ssl,
            String userFieldStr, String ouFileldsStr, String userobjectClassStr,
            String emailfieldStr, String homeFieldStr) {

            server = serverStr;
            port = portNum;
            SSL = ssl;
            userField = userFieldStr;
            ouFilelds = ouFileldsStr;
            userobjectClass = userobjectClassStr;
            emailfield = emailfieldStr;
            homeField = homeFieldStr;
            domain = domainStr;

        }

        /// <summary>
        /// Results are appended, not replaced, so the lines from repeated attempts stack up in
        /// resBox.
        /// </summary>
        private void OnTestLogonUser(object o, RoutedEventArgs e) {
            App pApp = (App)Application.Current;
            LDAP l = new LDAP(server, port, domain, SSL);
            l.SetUserField(userField);

            if (!String.IsNullOrEmpty(ouFilelds)) {
                l.SetOUSearch(ouFilelds);
            }

            // The e-mail and home-folder attributes are read only when set; the logon is tried
            // either way, as Users.CheckUserLDAP does.
            if (!String.IsNullOrWhiteSpace(emailfield) || !String.IsNullOrWhiteSpace(homeField)) {
                if (!String.IsNullOrWhiteSpace(emailfield)) {
                    l.SetEmailAttribute(emailfield);
                }
                if (!String.IsNullOrWhiteSpace(homeField)) {
                    l.SetHomeDirectoryAttribute(homeField);
                }
                // The user class is applied only inside this branch, so it takes effect only when
                // an e-mail or home attribute is requested.
                if (!String.IsNullOrEmpty(userobjectClass)) {
                    l.SetUserClass(userobjectClass);
                }
            }
            l.Connect(UserNameControl.tBox.Text, PasswordControl.tBox.Password, true);

            // On success, the e-mail and home lines are added only for attributes that were
            // requested, matching the setters called above.
            if (l.connectionOk) {
                resBox.Items.Add(Properties.Resources.ConnectingToServerString +
                    " " + Properties.Resources.OkString);
                resBox.Items.Add(Properties.Resources.UserString + " " + UserNameControl.tBox.Text);

                if (!String.IsNullOrWhiteSpace(emailfield)) {
                    resBox.Items.Add(Properties.Resources.EmailAddressString + " " + l.email);
                }

                if (!String.IsNullOrWhiteSpace(homeField)) {
                    resBox.Items.Add(Properties.Resources.HomeFolderString + " " + l.homeDirectory);
                }

            } else {
                // A failed connection adds one line with the same message whatever the cause.
                resBox.Items.Add(Properties.Resources.ErrorFailedToContactServerString);
            }

        }
    }
}

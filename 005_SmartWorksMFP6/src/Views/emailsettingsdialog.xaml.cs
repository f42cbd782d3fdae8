/*
 * A dialog that loads the application's stored outgoing email settings into its controls, lets the
 * user edit them and writes them back when OK passes validation. The constructor fills the
 * controls from the shared settings object, and the checkbox handlers show or hide the
 * single-address fields and track two pending flags for users and power users. OnOK checks the
 * server, address and port, then copies every control back into the settings. DialogResult is set
 * to true only on that success path, so a failed check leaves the dialog open.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using SmartWorks_MFP6;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
	public partial class EmailSettingsDialog : BaseDia
	{
        /// <summary>
        /// Shared application object whose appSettings is both the source of the initial values and
        /// the target of OnOK.
        /// </summary>
        App pApp = (App)Application.Current;
        /// <summary>
        /// Pending values of the two "set for all" checkboxes; OnOK writes them to the settings
        /// only when UsersActive is true.
        /// </summary>
        bool SetEmailAllUsers;
        bool SetEmailAllPowerUsers;

        public EmailSettingsDialog()
		{
			this.InitializeComponent();

            // OK is wired here rather than through a dialog result, so every check in OnOK runs
            // before the window can close.
            okStack.okButton.hitButton.Click += this.OnOK;

            SetAllPowerUsers.IsChecked = pApp.appSettings.DefaultEmailSetForPowerUsers;
            SetAllUsers.IsChecked = pApp.appSettings.DefaultEmailSetForUsers;

            if (pApp.appSettings.DefaultEmailSetForUsers || pApp.appSettings.DefaultEmailSetForPowerUsers)
            {
                if (!String.IsNullOrWhiteSpace( pApp.appSettings.DefaultEmailAddress) )
                {
                    UseSingleEmail.IsChecked = true;

                    // Called directly because assigning IsChecked raises no Checked event when the
                    // value does not change, so the layout would otherwise not be applied.
                    UseSingleEmail_Checked(null, null);
                }
                else
                {
                    UseSingleEmail.IsChecked = false;
                    UseSingleEmail_Unchecked(null, null);
                }
            }
            else
            {
                UseSingleEmail.IsChecked = false;
                UseSingleEmail_Unchecked(null, null);
            }
            // Reloaded from the settings after the checkbox assignments above, so the fields start
            // from the stored values whatever those assignments triggered.
            SetEmailAllPowerUsers = pApp.appSettings.DefaultEmailSetForPowerUsers;
            SetEmailAllUsers = pApp.appSettings.DefaultEmailSetForUsers;


            // With users inactive the per-user options are hidden and the single-address section
            // is always shown.
            if (pApp.appSettings.UsersActive == false)
            {
                setAllPowerUsersStack.Visibility = Visibility.Collapsed;
                setUsersStack.Visibility = Visibility.Collapsed;
                useSingleEmailStack.Visibility = Visibility.Visible; 
            }

            // With no saved details the controls get blank defaults, with SSL ticked.
            if (pApp.appSettings.emailDetailsSet == false)
            {
                SMTPSeverEdit.Text = "";
                SMTPSeverPortEdit.Text = "";
                DefaultEmailAddressEdit.Text = "";
                PasswordStoredCheck.IsChecked = false;
                DefaultEmailPasswordEdit.Password = "";
                SSLCheck.IsChecked = true;
                DefaultEmailDomainEdit.Text = "";
            }
            else
            {
                SMTPSeverEdit.Text = pApp.appSettings.SMTPSever;

                // A stored port of 0 counts as unset and is not written into the port box.
                if (pApp.appSettings.SMTPSeverPort != 0)
                {
                    SMTPSeverPortEdit.Text = pApp.appSettings.SMTPSeverPort.ToString();
                }
                DefaultEmailAddressEdit.Text = pApp.appSettings.DefaultEmailAddress;
                PasswordStoredCheck.IsChecked = pApp.appSettings.DefaultEmailPasswordStored;
                SSLCheck.IsChecked = pApp.appSettings.DefaultEmailUseSSL;
                DefaultEmailDomainEdit.Text = pApp.appSettings.DefaultEmailDomain;
                DefaultEmailUserEdit.Text = pApp.appSettings.DefaultEmailUser;
            }

            if (PasswordStoredCheck.IsChecked == false)
            {
                DefaultEmailPasswordEdit.Password = "";
                DefaultEmailPasswordEdit.IsEnabled = false;
            }
            else
            {
                // The stored secret is decrypted only when the password is marked as stored. An
                // empty result leaves the box empty and enabled so a password can be typed.
                DefaultEmailPasswordEdit.Password = SecString.Decrypt(pApp.appSettings.DefaultEmailSec);
                if (DefaultEmailPasswordEdit.Password == "")
                {
                    DefaultEmailPasswordEdit.Password = "";
                    DefaultEmailPasswordEdit.IsEnabled = true;
                }
            }

            MaxAttachmentSizeEdit.Text = pApp.appSettings.DefaultEmailMaxAttachSizeMB.ToString();
            AutoReduceAttachCheck.IsChecked = pApp.appSettings.DefaultMaxAttachAutoReduce;

            DefaultEmailMessageBodyEdit.Text = pApp.appSettings.DefaultEmailMessageBlock;
            DefaultEmailSubjectEdit.Text = pApp.appSettings.DefaultEmailSubject;

        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            bool ok = true;

            // Each failed check shows a message and returns at once, leaving the dialog open with
            // the user's input kept.
            if (SMTPSeverEdit.Text == "")
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.ErrorInvalidServerString, false, true);
                ok = false;
                return;
            }

            if (String.IsNullOrEmpty(DefaultEmailAddressEdit.Text))
            {
                // With no address there is nothing to authenticate, so any typed password is
                // dropped.
                DefaultEmailPasswordEdit.Password = "";
            }
            else
            { 
                if (UseSingleEmail.IsChecked == true)
                {
                    if (pApp.IsValidEmailAddress(DefaultEmailAddressEdit.Text) == false)
                    {
                        BaseMessageDialog.ShowDialog(Properties.Resources.ErrorInvalidEmailAdressString, false, true);

                        ok = false;
                        return;
                    }
                }
                else
                {
                    // When single-address mode is off, the address is cleared so an empty address
                    // is saved.
                    DefaultEmailAddressEdit.Text = "";
                }
            }

            if (SMTPSeverPortEdit.Text == "")
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.ErrorInvalidEmailPort, false, true);
                ok = false;
                return;
            }
            // The box is known to be non-empty here. The port number itself is judged by
            // IsValidEmailPort.
            if (pApp.IsValidEmailPort(Convert.ToInt32(SMTPSeverPortEdit.Text)) == false)
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.ErrorInvalidEmailPort, false, true);
                ok = false;
                return;
            }

            int maxAttachmentSize;
            // An unparsable or non-positive size is silently replaced, for example "0" or "abc"
            // becomes "10", which is then saved below.
            if (int.TryParse(MaxAttachmentSizeEdit.Text, out maxAttachmentSize) == false || maxAttachmentSize <= 0)
            {
                MaxAttachmentSizeEdit.Text = "10";
            }

            if ( ok == true )
            {
                pApp.appSettings.emailDetailsSet = true;

                pApp.appSettings.DefaultEmailAddress = DefaultEmailAddressEdit.Text;
                pApp.appSettings.SMTPSever = SMTPSeverEdit.Text;
                pApp.appSettings.SMTPSeverPort = Convert.ToInt32(SMTPSeverPortEdit.Text);
                pApp.appSettings.DefaultEmailPasswordStored = (bool)PasswordStoredCheck.IsChecked;
                pApp.appSettings.DefaultEmailUseSSL = (bool)SSLCheck.IsChecked;
                pApp.appSettings.DefaultEmailDomain = DefaultEmailDomainEdit.Text;
                pApp.appSettings.DefaultEmailUser = DefaultEmailUserEdit.Text;
                if (PasswordStoredCheck.IsChecked == true)
                {
                    // The password is saved encrypted only while "stored" is ticked; otherwise the
                    // saved secret is emptied.
                    pApp.appSettings.DefaultEmailSec = SecString.Encrypt(DefaultEmailPasswordEdit.Password);
                }
                else
                {
                    pApp.appSettings.DefaultEmailSec = "";
                }
                pApp.appSettings.DefaultMaxAttachAutoReduce = (bool)AutoReduceAttachCheck.IsChecked;
                pApp.appSettings.DefaultEmailMaxAttachSizeMB = Convert.ToInt32(MaxAttachmentSizeEdit.Text);

                pApp.appSettings.DefaultEmailSubject = DefaultEmailSubjectEdit.Text; 
                pApp.appSettings.DefaultEmailMessageBlock = DefaultEmailMessageBodyEdit.Text;

                // The two per-user flags are left untouched in the settings when users are
                // inactive, matching the hidden controls.
                if (pApp.appSettings.UsersActive == true)
                {
                    pApp.appSettings.DefaultEmailSetForUsers = SetEmailAllUsers;
                    pApp.appSettings.DefaultEmailSetForPowerUsers = SetEmailAllPowerUsers;
                }

				// Setting DialogResult closes the modal dialog and makes ShowDialog return true.
				DialogResult = true;
			}
        }

        /// <summary>
        /// Reports whatever command this is bound to as unavailable and marks the event handled so
        /// it is not routed further.
        /// </summary>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            e.Handled = true;
        }

        /// <summary>
        /// Blocks typed text that contains no digit: "7" passes, "a" is rejected. This keeps
        /// keyboard input in numeric boxes to digits.
        /// </summary>
        private void PreviewTextInputForNumbers(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[0-9]");
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void PasswordStoredCheck_Checked(object sender, RoutedEventArgs e)
        {
            DefaultEmailPasswordEdit.IsEnabled = true;
        }

        /// <summary>
        /// Unticking "stored" also discards any typed password, so it cannot be saved later.
        /// </summary>
        private void PasswordStoredCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            DefaultEmailPasswordEdit.IsEnabled = false;
            DefaultEmailPasswordEdit.Password = "";
        }

        /// <summary>
        /// Centres the window horizontally on the primary screen. For example, a 1920-wide screen
        /// and an 800-wide dialog give Left = 960 − 400 = 560. Top is left unchanged.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Left = SystemParameters.PrimaryScreenWidth / 2 - this.Width / 2;
        }

        /// <summary>
        /// Shows the single-address fields and resets both per-user checkboxes from the stored
        /// settings, discarding unsaved toggles.
        /// </summary>
        private void UseSingleEmail_Checked(object sender, RoutedEventArgs e)
        {
            DefaultEmailAddressTitle.Visibility = Visibility.Visible;
            DefaultEmailAddressEdit.Visibility = Visibility.Visible;
            DefaultEmailPasswordTitle.Visibility = Visibility.Visible;
            DefaultEmailPasswordEdit.Visibility= Visibility.Visible;
            DefaultEmailPasswordTitle.Visibility= Visibility.Visible;
            DefaultEmailUserEdit.Visibility= Visibility.Visible;
            DefaultEmailUserTitle.Visibility= Visibility.Visible;
            PasswordStoredCheck.Visibility= Visibility.Visible;
            PasswordStoredTitle.Visibility= Visibility.Visible;

            setAllPowerUsersStack.Visibility = Visibility.Visible;
            setUsersStack.Visibility = Visibility.Visible;

            SetEmailAllPowerUsers = pApp.appSettings.DefaultEmailSetForPowerUsers;
            SetEmailAllUsers = pApp.appSettings.DefaultEmailSetForUsers;
            SetAllUsers.IsChecked = SetEmailAllUsers;
            SetAllPowerUsers.IsChecked = SetEmailAllPowerUsers;

            // Same rule as in the constructor: without active users the per-user stacks stay
            // hidden.
            if (pApp.appSettings.UsersActive == false)
            {
                setAllPowerUsersStack.Visibility = Visibility.Collapsed;
                setUsersStack.Visibility = Visibility.Collapsed;
            }

        }
        /// <summary>
        /// Hides the fields but keeps their contents; OnOK clears the address itself when this mode
        /// is off.
        /// </summary>
        private void UseSingleEmail_Unchecked(object sender, RoutedEventArgs e)
        {
            DefaultEmailAddressTitle.Visibility = Visibility.Collapsed;
            DefaultEmailAddressEdit.Visibility = Visibility.Collapsed;
            DefaultEmailPasswordTitle.Visibility = Visibility.Collapsed;
            DefaultEmailPasswordEdit.Visibility = Visibility.Collapsed;
            DefaultEmailUserEdit.Visibility = Visibility.Collapsed;
            DefaultEmailUserTitle.Visibility = Visibility.Collapsed;
            PasswordStoredCheck.Visibility = Visibility.Collapsed;
            PasswordStoredTitle.Visibility = Visibility.Collapsed;

            setUsersStack.Visibility = Visibility.Collapsed;
            setAllPowerUsersStack.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// These four handlers keep the pending flags in step with the checkboxes for OnOK to save.
        /// </summary>
        private void SetAllUsers_Checked(object sender, RoutedEventArgs e)
        {
            SetEmailAllUsers = true;
        }

        private void SetAllUsers_Unchecked(object sender, RoutedEventArgs e)
        {
            SetEmailAllUsers = false;
        }

        private void SetAllPowerUsers_Checked(object sender, RoutedEventArgs e)
        {
            SetEmailAllPowerUsers = true;
        }

        private void SetAllPowerUsers_Unchecked(object sender, RoutedEventArgs e)
        {
            SetEmailAllPowerUsers = false;
        }
    }
}

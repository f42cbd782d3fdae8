/*
 * Collects what is needed to send one e-mail: a sender address split into a local part and a
 * domain field, an SMTP user name, a password, a semicolon-separated recipient list, a subject and
 * a body. The constructor fills these from the current user and the application settings, and uses
 * the user level to decide whether the shared default sender is locked in or the user may type or
 * keep their own. The recipient combo lists the user's own address book plus, when enabled, the
 * app's directory list. On OK the addresses are validated and copied, with the SMTP host, port,
 * SSL flag and domain from settings, into the public emailSetup object. The caller must assign
 * that object before OK is pressed, because OnOkButton writes into it without creating it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for EmailWindow.xaml
    /// </summary>
    public partial class EmailWindow : BaseDia
    {
        /// <summary>
        /// Replaced with a fresh instance each time the directory is refreshed.
        /// </summary>
        Controls.WaitWindow ww = new Controls.WaitWindow();
        /// <summary>
        /// Fetched once in the constructor. The handlers below change its recipient list, last
        /// recipient, useMyEmail flag, stored own address and modified flag.
        /// </summary>
        User currentUser;
        public EmailSetup emailSetup;
        public EmailWindow()
        {
            InitializeComponent();
            Title = Properties.Resources.EmailString;
            okStack.okButton.title.Text = Properties.Resources.OkString;
            okStack.okButton.hitButton.Click += OnOkButton;
            okStack.okButton.hitButton.IsDefault = true;
            okStack.cancelButton.title.Text = Properties.Resources.CancelString;
            okStack.cancelButton.hitButton.IsCancel = true;

            App theApp = (App)Application.Current;
            currentUser = theApp.GetCurrentUser();
            
            // The combo is filled first so that the last recipient restored below can match an
            // existing item.
            AddToEmailAdressesToCombo();
            
            if (currentUser.lastUsedEmailRecipiant != "")
            {
                ToCombo.Text = currentUser.lastUsedEmailRecipiant;
                // Any exception from selecting the item is ignored, and the typed text set above
                // stays in place.
                try
                {
                    ToCombo.SelectedItem = currentUser.lastUsedEmailRecipiant;
                }
                catch 
                {
                }
            }

            string[] splitResult;
            if (theApp.appSettings.DefaultEmailAddress != "")
            {
                splitResult = theApp.appSettings.DefaultEmailAddress.Split('@');
                From.Text = splitResult[0];
                if (splitResult.Length > 1)
                    atAddress.Text = "@"+ splitResult[1];
            }

            // Both buttons start hidden. From_TextChanged reveals them once a valid sender is
            // typed while the password box is hidden.
            ToCombo.IsEditable = true;
            KeepFromButton.Visibility = Visibility.Hidden;
            DefaultEmailButton.Visibility = Visibility.Hidden;

            SubjectEdit.Text = theApp.appSettings.DefaultEmailSubject;
            MessageEdit.Text = theApp.appSettings.DefaultEmailMessageBlock;

            // Administrators always get the default sender, while power users and plain users get
            // it only when their settings flag is on. An empty default address cancels this for
            // everyone.
            bool UseDefaults = false;
            UserLevel userLevel = theApp.GetCurrentUserLevel(false);

            if (userLevel == UserLevel.Administrator)
            { 
                UseDefaults = true;
            }
            else if (userLevel == UserLevel.PowerUser && theApp.appSettings.DefaultEmailSetForPowerUsers)
            { 
                UseDefaults = true;
            }
            else if (userLevel == UserLevel.User && theApp.appSettings.DefaultEmailSetForUsers)
            {
                UseDefaults = true;
            }

            if (theApp.appSettings.DefaultEmailAddress == "")
                UseDefaults = false;

            // The password row starts hidden, and each branch below shows it again only where a
            // password must be typed.
            FromPassEdit.Visibility = Visibility.Hidden;
            FromPassTitle.Visibility = Visibility.Hidden;

            if (UseDefaults)
            {
                From.IsEnabled = false;
                // With a stored default password the box stays hidden and disabled, and OnOkButton
                // decrypts the stored value instead of reading the box.
                if (theApp.appSettings.DefaultEmailPasswordStored)
                {
                    FromPassEdit.IsEnabled = false;
                }
                else
                { 
                    FromPassEdit.Visibility = Visibility.Visible;
                    FromPassTitle.Visibility = Visibility.Visible;
                }
                KeepFromButton.Visibility = Visibility.Hidden;
                DefaultEmailButton.Visibility = Visibility.Hidden;

                UserEdit.Text = theApp.appSettings.DefaultEmailUser;
                UserEdit.IsEnabled = false;
            }
            else
            {
                // A stored own address fills the sender and user fields. Its encrypted password,
                // if present, is decrypted into the box, which then stays hidden.
                if (currentUser.useMyEmail)
                {
                    if (!String.IsNullOrWhiteSpace(currentUser.userEmailAddress))
                    {
                        splitResult = currentUser.userEmailAddress.Split('@');
                        From.Text = splitResult[0];
                        UserEdit.Text = currentUser.userEmailUser;
                        UserEdit.IsEnabled = false;
                        if (splitResult.Length > 1)
                            atAddress.Text = "@" + splitResult[1];
                        if (currentUser.userEmailPasswordSec != "")
                        {
                            FromPassEdit.Password = SecString.Decrypt(currentUser.userEmailPasswordSec);
                        }
                        else
                        {
                            FromPassEdit.Visibility = Visibility.Visible;
                            FromPassTitle.Visibility = Visibility.Visible;
                        }
                    }
                    else // the user is set to use an own address, but none is stored
                    {
                        // Only the edit box is shown here; its title stays hidden.
                        FromPassEdit.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // Without defaults or an own address, sender, password and user name are all
                    // typed freely.
                    From.IsEnabled = true;
                    FromPassEdit.Visibility = Visibility.Visible;
                    FromPassTitle.Visibility = Visibility.Visible;
                    KeepFromButton.Visibility = Visibility.Hidden;
                    UserEdit.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Shows a wait window around the app's directory refresh, which finishes within this call.
        /// The combo is not refilled here, so the caller rebuilds it afterwards.
        /// </summary>
        private void UpdateADToList()
        {
            ww = new Controls.WaitWindow();
            ww.Show();
            App theApp = (App)Application.Current;
            theApp.UpdateADEmailDirectory();
            ww.Close();
        }
        /// <summary>
        /// Rebuilds the combo with the user's list first, then the non-blank directory entries when
        /// directory use is enabled. Entries are not de-duplicated, so an address in both lists
        /// appears twice. If there is no current user, the combo is left empty.
        /// </summary>
        private void AddToEmailAdressesToCombo()
        {
            App theApp = (App)Application.Current;
            ToCombo.Items.Clear();
            if (currentUser != null)
            {
                if (currentUser.emailRecipiantList != null && currentUser.emailRecipiantList.Count > 0)
                {
                    foreach (string s in currentUser.emailRecipiantList)
                        ToCombo.Items.Add(s);
                }
                if (theApp.emailDirectoryList.Count > 0 && theApp.appSettings.UseActiveDirectory)
                {
                    foreach (string s in theApp.emailDirectoryList)
                    {
                        if (!String.IsNullOrWhiteSpace(s))
                            ToCombo.Items.Add(s);
                    }
                }
            }
        }
        /// <summary>
        /// The sender is checked first, then each recipient in order. The first invalid one shows
        /// an error and stops, and the dialog stays open.
        /// </summary>
        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            string fromAddress = From.Text + atAddress.Text;
            App theApp = (App)Application.Current;
            if (!theApp.IsValidEmailAddress(fromAddress))
            {
                Controls.BaseMessageDialog.ShowDialog(Properties.Resources.ErrorInvalidEmailAdressString, false, true);
                return;
            }
            List<string> toList = GetCurrentRecipientList();
            emailSetup.To = new List<string>();
            foreach (string rec in toList)
            {
                if (!theApp.IsValidEmailAddress(rec))
                {
                    Controls.BaseMessageDialog.ShowDialog(Properties.Resources.ErrorInvalidEmailAdressString, false, true);
                    return;
                }
                emailSetup.To.Add(rec);
            }
            emailSetup.FromAddress = fromAddress;
            emailSetup.User = UserEdit.Text;
            // The whole combo text is stored, so this may hold several addresses joined by ';'.
            currentUser.lastUsedEmailRecipiant = ToCombo.Text;

            // The stored default password is used only when the sender equals the default address
            // exactly and that password is stored. Otherwise the box content is sent, including a
            // password decrypted into the hidden box by the constructor.
            if (fromAddress != theApp.appSettings.DefaultEmailAddress || !theApp.appSettings.DefaultEmailPasswordStored)
            {
                emailSetup.Password = FromPassEdit.Password;
            }
            else
            {
                emailSetup.Password = SecString.Decrypt(theApp.appSettings.DefaultEmailSec);
            }

            emailSetup.SSL = theApp.appSettings.DefaultEmailUseSSL;
            emailSetup.Host = theApp.appSettings.SMTPSever;
            emailSetup.Port = theApp.appSettings.SMTPSeverPort;
            emailSetup.Domain = theApp.appSettings.DefaultEmailDomain;

            emailSetup.Subject = SubjectEdit.Text;
            emailSetup.Body = MessageEdit.Text;

            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Once the combined address becomes valid while the password row is hidden, the box is
        /// cleared and the password row, keep button and default button are revealed. A sender
        /// whose stored password was loaded hidden therefore needs the password typed again after
        /// its local part is edited.
        /// </summary>
        private void From_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox theTextBox = sender as TextBox;
            if(theTextBox != null)
            {
                App theApp = (App)Application.Current;
                string emailAddress = theTextBox.Text + atAddress.Text;
                if ( theApp.IsValidEmailAddress(emailAddress) && FromPassEdit.Visibility == Visibility.Hidden)
                {
                    FromPassEdit.Password = "";
                    FromPassEdit.Visibility = Visibility.Visible;
                    FromPassTitle.Visibility = Visibility.Visible;
                    KeepFromButton.Visibility = Visibility.Visible;
                    DefaultEmailButton.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Saves the typed sender and user name as the user's own. The password is encrypted and
        /// stored only when the box is non-empty; otherwise the earlier stored value stays.
        /// </summary>
        private void KeepFromButton_Click(object sender, RoutedEventArgs e)
        {
            if(currentUser != null)
            {
                if (((App)Application.Current).IsValidEmailAddress(From.Text + atAddress.Text))
                {
                    currentUser.useMyEmail = true;
                    currentUser.userEmailAddress = From.Text + atAddress.Text;
                    currentUser.userEmailUser = UserEdit.Text;
                    if (FromPassEdit.Password != "")
                    {
                        currentUser.userEmailPasswordSec = SecString.Encrypt(FromPassEdit.Password);
                    }
                }
                else
                {
                    Controls.BaseMessageDialog.ShowDialog(Properties.Resources.ErrorInvalidEmailAdressString, false, true);
                }
            }            
        }

        /// <summary>
        /// Switches the sender back to the default address, split the same way as in the
        /// constructor, and clears the user's own-address flag. With an empty default address, From
        /// becomes empty and atAddress is left unchanged.
        /// </summary>
        private void DefaultEmailButton_Click(object sender, RoutedEventArgs e)
        {
            App theApp = (App)Application.Current;
            KeepFromButton.Visibility = Visibility.Hidden;
            DefaultEmailButton.Visibility = Visibility.Hidden;
            string[] splitResult = theApp.appSettings.DefaultEmailAddress.Split('@');
            From.Text = splitResult[0];
            if (splitResult.Length > 1)
                atAddress.Text = "@" + splitResult[1];
            currentUser.useMyEmail = false;
            // A stored default password means none is typed, so the row is hidden again and the
            // password is decrypted at OK time.
            if (theApp.appSettings.DefaultEmailPasswordStored)
            {
                FromPassEdit.IsEnabled = false;
                FromPassEdit.Visibility = Visibility.Hidden;
                FromPassTitle.Visibility = Visibility.Hidden;
            }
            else
            {
                FromPassEdit.Visibility = Visibility.Visible;
                FromPassTitle.Visibility = Visibility.Visible;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres the window horizontally on the primary screen; the vertical position is left
            // as set elsewhere.
            this.Left = ((SystemParameters.PrimaryScreenWidth) / 2) - (this.Width / 2);
        }

        /// <summary>
        /// The refresh must finish before the combo is rebuilt from the updated directory list.
        /// </summary>
        private void UPdateADButton_Click(object sender, RoutedEventArgs e)
        {
            UpdateADToList();
            AddToEmailAdressesToCombo();
        }

        /// <summary>
        /// Each valid recipient not already in the user's list is added to the combo and to the
        /// list, and the user is marked as modified. The comparison is exact, so the same address
        /// in another letter case is added again.
        /// </summary>
        private void AddToAddressBookButton_Click(object sender, RoutedEventArgs e)
        {
            if(currentUser != null)
            {
                App theApp = (App)Application.Current;
                List<string> repList = GetCurrentRecipientList();
                if(repList != null)
                {
                    foreach (string emailAddress in repList)
                    {
                        if (theApp.IsValidEmailAddress(emailAddress))
                        { 
                            if (!currentUser.emailRecipiantList.Exists((string a) => { return a == emailAddress; }))
                            {
                                ToCombo.Items.Add(emailAddress);
                                currentUser.emailRecipiantList.Add(emailAddress);
                                currentUser.modified = true;
                            }
                        }
                    }
                }                
            }
        }

        /// <summary>
        /// The combo is rebuilt after the dialog closes so that address book changes appear. The
        /// dialog's list then replaces the recipient text, whatever way the dialog was closed.
        /// </summary>
        private void AddressBookButton_Click(object sender, RoutedEventArgs e)
        {
            EmailAddressBookDialog mydialog = new EmailAddressBookDialog(GetCurrentRecipientList());
            mydialog.ShowDialog();
            AddToEmailAdressesToCombo();
            List<string> newRepList = mydialog.GetRecipientList();
            SetRecipienList(newRepList);
        }

        /// <summary>
        /// Joins the list with ';': ["a@x", "b@y"] becomes "a@x;b@y" and a single entry is used as
        /// is. A null or empty list clears the field.
        /// </summary>
        private void SetRecipienList(List<string> newRepList)
        {
            string newReps = "";
            if(newRepList != null)
            {
                if (newRepList.Count > 1)
                {
                    for (int i = 0; i < newRepList.Count; i++)
                    {
                        newReps += newRepList[i];
                        if (i < newRepList.Count - 1)
                            newReps += ";";
                    }
                }
                else if (newRepList != null && newRepList.Count > 0)
                {
                    newReps = newRepList[0];
                }
            }
            ToCombo.Text = newReps;
        }

        /// <summary>
        /// Splits on ';' without trimming or dropping empty parts: "a@x;;b@y" gives three entries,
        /// one of them empty, and empty text gives a single empty string.
        /// </summary>
        private List<string> GetCurrentRecipientList()
        {
            List<string> reciptientList = new List<string>();
            string[] repsStrings = ToCombo.Text.Split(';');
            foreach(string rep in repsStrings)
            {
                reciptientList.Add(rep);
            }            
            return reciptientList;
        }
    }


}

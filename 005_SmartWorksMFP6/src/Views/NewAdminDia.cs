/*
 * Dialog that either creates a new administrator account or edits an existing one, depending on
 * whether the constructor gets an admin name. The constructor sets the labels, preloads name and
 * password when editing, and wires OK to exactly one of two handlers. Both handlers run the same
 * checks in order (non-blank name, non-empty password, matching confirmation). They then pass the
 * user to App for validation and saving, and log it in as current user when setAsCurrentUser is
 * true. Success sets DialogResult to true before closing; cancel closes without setting it.
 */
using System.Windows;

namespace SmartWorks_MFP6.Views
{
    public partial class NewAdminDia : BaseDia
    {
        /// <summary>
        /// editAdmin is fixed by the constructor and is true whenever a name was passed, even if
        /// the lookup for editUser returned null; editUser is the record from App's user list that
        /// OnOkEditAdmin changes in place.
        /// </summary>
        bool editAdmin = false;
        User editUser;

        /// <summary>
        /// When true, the new or edited admin becomes the current user; when false, the current
        /// user is left alone.
        /// </summary>
        bool setAsCurrentUser = true;
        public NewAdminDia(string editAdminName = null, bool bSetAsCurrentUser = true)
        {
            InitializeComponent();
            setAsCurrentUser = bSetAsCurrentUser;
            App pApp = (App)Application.Current;
            ConfirmPasswordControl.title.Text = Properties.Resources.ConfilmPasswordString;
            messageText.Text = Properties.Resources.DoNotLoseAdminWarningString;

            if (editAdminName == null)
            {
                title.Text = Properties.Resources.AddAdministratorString;
            }
            else 
            {
                editAdmin = true;
                title.Text = Properties.Resources.EditUserString + " (" + Properties.Resources.AdministratorString + ")";
                editUser = pApp.users.GetUserInfo(editAdminName);
                // When the name is not found the fields stay blank but the dialog remains in edit
                // mode.
                if (editUser != null)
                {
                    AdminNameControl.tBox.Text = editUser.name;
                    AdminPasswordControl.tBox.Password = editUser.pin;
                }
            }

            AdminNameControl.title.Text = Properties.Resources.UserString;
            AdminPasswordControl.title.Text = Properties.Resources.PasswordString;

            // Only one OK handler is attached, so a click never runs both the add and the edit
            // path.
            if (editAdmin)
            {
                okStack.okButton.hitButton.Click += OnOkEditAdmin;
            }
            else
            { 
                okStack.okButton.hitButton.Click += OnOkButton;
            }
            okStack.cancelButton.hitButton.Click += OnCancelButton;
        }

        private void OnOkEditAdmin(object sender, RoutedEventArgs e)
        {
            bool foundNonSpace = CheckNameForSpaces();

            // Together with CheckNameForSpaces this rejects "" and names made only of ' '
            // characters; a name such as " a" passes and is saved with its leading space.
            if (string.IsNullOrEmpty(AdminNameControl.tBox.Text) || !foundNonSpace)
            {
                errorText.Text = Properties.Resources.NameCannotBeEmptyString;
                return;
            }

            if (string.IsNullOrEmpty(AdminPasswordControl.tBox.Password))
            {
                errorText.Text = Properties.Resources.PasswordCannotBeEmptyString;
                return;
            }

            if (AdminPasswordControl.tBox.Password != ConfirmPasswordControl.tBox.Password)
            {
                errorText.Text = Properties.Resources.PasswordsDonotMatchString;
                return;
            }

            string errString = " ";
            App pApp = (App)Application.Current;

            // Snapshot used to roll back if validation fails.
            User oldUser = new User();
            oldUser.userLevel = editUser.userLevel;
            oldUser.name = editUser.name;
            oldUser.pin = editUser.pin;

            // editUser is changed before App.CheckEditUserOk runs because that check receives the
            // edited object; on failure the three fields are copied back from oldUser so the
            // record is as it was.
            editUser.name = AdminNameControl.tBox.Text;
            editUser.pin = AdminPasswordControl.tBox.Password;
            
            if (!pApp.CheckEditUserOk(editUser, ref errString))
            {
                editUser.userLevel = oldUser.userLevel;
                editUser.name = oldUser.name;
                editUser.pin = oldUser.pin;
                
                errorText.Text = errString;
                return;
            }

            // The file under the old name is deleted, then the edited user is saved with modified
            // set and sPass cleared, and App reloads its users before the current user is set.
            pApp.DeleteUserFile(oldUser.name);
            editUser.modified = true;
            editUser.sPass = null;
            pApp.SaveUser(editUser, true);
            pApp.LoadUsers();
            if(setAsCurrentUser)
                pApp.SetCurrentUser(editUser.name, editUser.pin, false);
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Returns true when any character is not the ASCII space, so tabs and other whitespace
        /// count as non-space; for "" the loop runs zero times and the result is false.
        /// </summary>
        private bool CheckNameForSpaces()
        {
            bool foundNonSpace = false;

            for (int i = 0; i < AdminNameControl.tBox.Text.Length; i++)
            {
                if (AdminNameControl.tBox.Text[i] != (' '))
                    foundNonSpace = true;
            }

            return foundNonSpace;
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            bool foundNonSpace = CheckNameForSpaces();

            if (string.IsNullOrEmpty(AdminNameControl.tBox.Text) || !foundNonSpace)
            {
                errorText.Text = Properties.Resources.NameCannotBeEmptyString;
                return;
            }

            if (string.IsNullOrEmpty(AdminPasswordControl.tBox.Password))
            {
                errorText.Text = Properties.Resources.PasswordCannotBeEmptyString;
                return;
            }

            if (AdminPasswordControl.tBox.Password != ConfirmPasswordControl.tBox.Password)
            {
                errorText.Text = Properties.Resources.PasswordsDonotMatchString;
                return;
            }

            string errString = " ";
            App pApp = (App)Application.Current;
            // A new user is always created at Administrator level, with adminSecString set from
            // SecString.Encrypt of the typed pin before App.CheckNewUserDetailsOk sees it.
            User userModify = new User();
            userModify.name = AdminNameControl.tBox.Text;
            userModify.pin = AdminPasswordControl.tBox.Password;
            userModify.userLevel = UserLevel.Administrator;
            userModify.adminSecString = SecString.Encrypt(userModify.pin);

            if (!pApp.CheckNewUserDetailsOk(userModify, ref errString))
            {

                errorText.Text = errString;
                return;
            }

            userModify.modified = true;
            pApp.SaveUser(userModify, true);

            if (setAsCurrentUser)
                pApp.SetCurrentUser(userModify.name, userModify.pin);
            DialogResult = true;
            Close();
        }

        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Centres the window horizontally on the primary screen: for a 1920-wide screen and a
        /// 600-wide dialog, Left = 960 - 300 = 660; Top is left unchanged.
        /// </summary>
        private void BaseDia_Loaded(object sender, RoutedEventArgs e)
        {
            Left = SystemParameters.PrimaryScreenWidth / 2 - Width / 2;
        }
    }
}

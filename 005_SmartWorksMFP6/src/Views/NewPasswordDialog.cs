/*
 * Dialog with two modes chosen by currentHashPassword. With a non-empty stored hash it checks the
 * typed password against that hash and salt. Otherwise it collects a new password, testing
 * emptiness and confirmation only when showPassword was true. The caller reads DialogResult, which
 * becomes true only through OK.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SmartWorks_MFP6.Views
{
    public partial class NewPasswordDialog : BaseDia
    {
        byte[] checkHashPassword;
        byte[] checkSalt;

        bool newPassword = false;

        public NewPasswordDialog(bool showPassword, byte[] currentHashPassword = null, byte[] currentSalt=null)
        {
            InitializeComponent();
            newPassword = showPassword;

            okStack.okButton.title.Text = Properties.Resources.OkString;
            okStack.cancelButton.title.Text = Properties.Resources.CancelString;
            messageText.Text = Properties.Resources.DoNotLoseAdminWarningString;

            ConfirmPasswordControl.title.Text = Properties.Resources.ConfilmPasswordString;
            AdminPasswordControl.title.Text = Properties.Resources.NewPasswordString;
            
            // Any non-null array, even an empty one, hides the confirmation box and warning, but
            // OnOkButton only verifies when the array holds at least one byte, so an empty array
            // falls through to the new-password rules.
            if (currentHashPassword != null)
            {
                checkHashPassword= currentHashPassword;
                checkSalt = currentSalt;
                ConfirmPasswordControl.Visibility = Visibility.Collapsed;
                messageText.Visibility = Visibility.Collapsed;
                AdminPasswordControl.title.Text = Properties.Resources.PasswordString;
            }

            okStack.okButton.hitButton.Click += OnOkButton;
            okStack.cancelButton.hitButton.Click += OnCancelButton;
        }

        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            Close();
        }
        
        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            errorText.Text = "";
            bool foundPassword = false;
            if(checkHashPassword != null)
            { 
                if(checkHashPassword.Length> 0)
                {
                    foundPassword = true;
                }
            }
            
            // A wrong password shows an error and leaves the dialog open for another try.
            if(foundPassword == true)
            {
                Hash hash = new Hash();
                if (hash.CheckHashPassword(AdminPasswordControl.tBox.Password, checkSalt, checkHashPassword))
                {
                    DialogResult = true;
                    Close();
                    return;
                }
                errorText.Text = Properties.Resources.IncorrectPasswordString;
                return;
            }
            else
            { 
                
                // When newPassword is false and there is no stored hash, OK accepts any input,
                // including an empty box.
                if (newPassword)
                {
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
                }
                
            }

            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Same horizontal centring as the other dialogs: Left is half the screen width minus half
        /// the window width.
        /// </summary>
        private void BaseDia_Loaded(object sender, RoutedEventArgs e)
        {
            Left = SystemParameters.PrimaryScreenWidth / 2 - Width / 2;
        }
    }
}

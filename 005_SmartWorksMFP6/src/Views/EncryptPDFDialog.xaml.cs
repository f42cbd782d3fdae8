/*
 * Collects PDF encryption settings: an owner password, an optional user password and allow-modify,
 * allow-copy and allow-print flags. The caller can preload them with SetLastUsedValues, shows the
 * dialog, then calls GetValues, whose return value says whether OK passed validation. The user
 * password grid is visible only while its checkbox is ticked.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;
namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for EncryptPDFDialog.xaml
    /// </summary>
    public partial class EncryptPDFDialog : BaseDia
    {
        /// <summary>
        /// True only after OK passes validation; false after Cancel.
        /// </summary>
        public bool res;
        public EncryptPDFDialog()
        {
            InitializeComponent();
            okStack.okButton.title.Text = Properties.Resources.OkString;
            okStack.cancelButton.title.Text = Properties.Resources.CancelString;
            okStack.okButton.hitButton.Click += OnOkButton;
            okStack.cancelButton.hitButton.Click += OnCancelButton;
            UserPassCheck.Checked += OnIncludeUserPassCheck;
            UserPassCheck.Unchecked += OnIncludeUserPassUncheck;

        }
        void OnIncludeUserPassUncheck(object sender, RoutedEventArgs e)
        {
            // Hidden keeps the grid's layout space, so the dialog does not resize when the box is
            // toggled.
            userPasswordGrid.Visibility = Visibility.Hidden;
        }
        void OnIncludeUserPassCheck(object sender, RoutedEventArgs e)
        {
            userPasswordGrid.Visibility = Visibility.Visible;
        }
        internal void SetLastUsedValues(bool includeUserPassword, bool allowModify, bool allowCopy, bool allowPrint)
        {
            UserPassCheck.IsChecked = includeUserPassword;
            AllowCopyingCheck.IsChecked = allowCopy;
            AllowModifyCheck.IsChecked = allowModify;
            AllowPrintingCheck.IsChecked = allowPrint;
            // Setting IsChecked raises Checked or Unchecked only when the value changes. The
            // visibility handler is therefore called directly, so the grid matches the checkbox
            // even when it already held this value.
            if (UserPassCheck.IsChecked.GetValueOrDefault())
            {
                OnIncludeUserPassCheck(null, null);
            }
            else
            {
                OnIncludeUserPassUncheck(null, null);
            }
        }
        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            res = false;
            this.Close();
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            // Whitespace-only passwords count as empty, and the dialog stays open so the user can
            // correct them.
            if(string.IsNullOrWhiteSpace(ownerPassword.Password))
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.PasswordCannotBeEmptyString, false, true);
                return;
            }
            // The user password is validated only when it is included; otherwise its box is
            // ignored.
            if(UserPassCheck.IsChecked.GetValueOrDefault())
            {
                if (string.IsNullOrWhiteSpace(userPassword.Password))
                {
                    BaseMessageDialog.ShowDialog(Properties.Resources.PasswordCannotBeEmptyString, false, true);
                    return;
                }
            }
            res = true;
            this.Close();
        }
        internal bool GetValues(out string ownerPass, out bool includeUserPassword, out string userPass, out bool allowModify, out bool allowCopying, out bool allowPrinting)
        {
            ownerPass = ownerPassword.Password;
            includeUserPassword = UserPassCheck.IsChecked.Value;
            allowModify = AllowModifyCheck.IsChecked.Value;
            allowCopying = AllowCopyingCheck.IsChecked.Value;
            allowPrinting = AllowPrintingCheck.IsChecked.Value;
            // Without a separate user password, the owner password is also returned as the user
            // password, so callers always receive both values filled in.
            if (!includeUserPassword)
            {
                userPass = ownerPass;
            }
            else
            {
                userPass = userPassword.Password;
            }
            return res;
        }

        private void BaseDia_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres the dialog horizontally on the primary screen, in the same way as the other
            // dialogs.
            Left = (SystemParameters.PrimaryScreenWidth / 2) - (Width / 2);
        }
    }
}

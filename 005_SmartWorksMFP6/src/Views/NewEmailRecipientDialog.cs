/*
 * Dialog that asks for one email address and accepts it only when App.IsValidEmailAddress passes;
 * otherwise it shows an error and stays open.
 */
using SmartWorks_MFP6.Controls;
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Views
{
    public partial class NewEmailRecipientDialog : BaseDia
    {
        bool ok = false;

        public NewEmailRecipientDialog()
        {
            InitializeComponent();
            okStack.okButton.hitButton.Click += OnOkButton;
            okStack.cancelButton.hitButton.Click += OnCancelButton;
        }

        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            ok = false;
            Close();
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            if (!((App)Application.Current).IsValidEmailAddress(newEmail.Text))
            {
                ErrorTxt.Text = Properties.Resources.ErrorInvalidEmailAdressString;
                return;
            }
            ok = true;
            Close();
        }

        /// <summary>
        /// Meant to be read after the dialog closes: returns the typed address only when OK closed
        /// it, and "" after cancel or any other close, since ok starts false.
        /// </summary>
        internal string GetEmailAddress()
        {
            string emailAddress = "";
            if(ok)
            {
                emailAddress = newEmail.Text;
            }

            return emailAddress;
        }
    }
}

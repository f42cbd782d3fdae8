/*
 * Asks a yes/no confirmation. Yes is the default button and sets DialogResult to true before
 * closing. No is the cancel button, so pressing it or Escape closes a modal dialog with
 * DialogResult false.
 */
using System.Windows;
using SmartWorks_MFP6.Views;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for AreYouSureDialog.xaml
    /// </summary>
    public partial class AreYouSureDialog : BaseDia
    {
        public AreYouSureDialog()
        {
            InitializeComponent();

            title.Text = Properties.Resources.AreYouSureString;

            okButton.title.Text = Properties.Resources.YesString;
            cancelButton.title.Text = Properties.Resources.NoString1;

            okButton.hitButton.IsDefault = true;
            okButton.hitButton.Click += OnOk;

            cancelButton.hitButton.IsCancel = true;
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
        }
    }
}

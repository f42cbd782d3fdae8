using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for ChangePCNameDia.xaml
    /// </summary>
    public partial class ChangePCNameDia : Window
    {
        /// <summary>
        /// This is true when the name was changed. It is false when the name entered equals the
        /// current one, so the caller can go to a different menu.
        /// </summary>
        public bool ok;
        public ChangePCNameDia()
        {
            this.InitializeComponent();
            PCNameItem.title.Text = Properties.Resources.PCNameString;
            // The box starts with the current machine name, so pressing OK without editing changes
            // nothing.
            PCNameItem.tBox.Text = Environment.MachineName;
            okStack.okButton.hitButton.Click += OnOkButton;
            okStack.cancelButton.hitButton.Click += OnCancelButton;
        }

        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
		{
			App pApp = (App)System.Windows.Application.Current;
			string name = null;
            ok = false;

			//Not accepting whitespace
			if (!IsComputerNameValid(PCNameItem.tBox.Text))
            {
                Controls.BaseMessageDialog.ShowDialog(Properties.Resources.InvalidPCNameString, false, true);
            }
            else
            {
            name = PCNameItem.tBox.Text;
            }

            if (!string.IsNullOrEmpty(name))
			{
                // The name is applied only when it differs from the current machine name.
                if (name != Environment.MachineName)
                {
                    if (!pApp.ChangePCName(name))
                    {
                        // On failure the dialog stays open so the user can enter another name.
                        Controls.BaseMessageDialog.ShowDialog(Properties.Resources.SetPCNameFailed, false, true);
                        return;
                    }
                    else
                    {
                        ok = true;
                        this.Close();
                    }
                }
                else
				{
                    ok = false; //there are no changes we want this to go back in different menu
                    this.Close();
                }


            }

        }

		/// <summary>
		/// Validates a computer name: not blank, not starting with a period
		/// and without prohibited characters.
		/// </summary>
		/// <param name="computerName"></param>
		/// <returns>bool</returns>
		private bool IsComputerNameValid(string computerName)
		{
			// 1. Cannot be null, empty or whitespace
			if (String.IsNullOrWhiteSpace(computerName))
				return false;

			// 2. Cannot start with a period
			if (computerName.StartsWith("."))
				return false;

			// 3. Cannot contain prohibited characters
			if (computerName.Contains("\\") || computerName.Contains("/") || computerName.Contains(";") || computerName.Contains("*") ||
				computerName.Contains("?") || computerName.Contains("\"") || computerName.Contains(">") || computerName.Contains("<") || computerName.Contains("|"))
				return false;

			return true;
		}
	}
}

/*
 * Asks for a new folder name: typed characters pass through the app's file-character check, OK
 * stores the text, and Cancel or an empty name closes without it. The caller reads the outcome
 * from GetNewFolderName after the dialog closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartWorks_MFP6.Controls
{
	/// <summary>
	/// Interaction logic for NewFolderDia.xaml
	/// </summary>
	public partial class NewFolderDia : Views.BaseDia
	{
		App pApp = (App)Application.Current;

		private bool ok;
		string newFolderName = "";

		public NewFolderDia()
		{
			InitializeComponent();


			okStack.okButton.title.Text = Properties.Resources.OkString;
			okStack.cancelButton.title.Text = Properties.Resources.CancelString;

			okStack.okButton.hitButton.Click += OnOkButton;
			okStack.cancelButton.hitButton.Click += OnCancelButton;

			folderNameEdit.PreviewTextInput += OnPreviewEdit;
		}

		private void OnPreviewEdit(object sender, TextCompositionEventArgs e)
		{
			string s = e.Text;
			// Only the first character of each text input is checked, and empty input is rejected.
			if (s != "")
			{
				if (!pApp.CheckValidFileChar(s[0]))
				{
					e.Handled = true;
				}
			}
			else
			{
				e.Handled = true;
			}
		}

		private void OnCancelButton(object sender, RoutedEventArgs e)
		{
			ok = false;
			Close();
		}


		private void OnOkButton(object sender, RoutedEventArgs e)
		{
			if (folderNameEdit.Text == "")
			{
				OnCancelButton(null, null);
				return;
			}
			newFolderName = folderNameEdit.Text;
			ok = true;
			Close();
		}


		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Centres the dialog horizontally on the primary screen; the vertical position is left
			// unchanged.
			this.Left = (SystemParameters.PrimaryScreenWidth / 2) - (this.Width / 2);
		}

		public bool GetNewFolderName(out string name)
		{
			name = newFolderName;
			// ok starts false, so closing from the window frame also returns false.
			return ok;
		}

	}
}

/*
 * A topmost message box with OK and an optional Cancel; OK reports true through DialogResult and
 * closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
	/// <summary>
	/// Interaction logic for MessageDialog.xaml
	/// </summary>
	public partial class MessageDialog : Window
	{
		public MessageDialog(string message, bool showCancel=true, bool setOwnerAsMain=true)
		{
			InitializeComponent();

			if (setOwnerAsMain)
			{
				// Failures while setting the owner are swallowed so the dialog still opens
				// unowned.
				try
				{
					if (App.Current.MainWindow != null)
						Owner = Application.Current.MainWindow;
				}
				catch { }
			}
			
			Topmost = true;
			
			title.Text = message;
			okButton.hitButton.Click += OnOk;
			okButton.title.Text = Properties.Resources.OkString;

			////this is set for the default of close button
			cancelButton.hitButton.IsCancel = true;
			cancelButton.title.Text = Properties.Resources.CancelString;
			
			if (!showCancel)
				cancelButton.Visibility = Visibility.Hidden;
		}

		public void SetOkCancelText(string okStr, string cancelString)
		{
			okButton.title.Text = okStr;
			cancelButton.title.Text = cancelString;
		}

		private void OnOk(object sender, RoutedEventArgs e)
		{
			try {
				// Assigning DialogResult throws when the window was not opened with ShowDialog;
				// the catch lets Close run either way.
				DialogResult = true;
			}
			catch { }
			Close();
		}

	}
}

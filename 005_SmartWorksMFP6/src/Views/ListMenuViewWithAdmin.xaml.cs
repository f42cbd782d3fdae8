/*
 * List menu view with a title and a back button. Administrators see an extra admin panel while
 * user accounts are active, with two switches that apply an option to all users or to all power
 * users. Callers set those switches through SetAdminValues.
 */
using SmartWorks_MFP6.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SmartWorks_MFP6.Views
{
	/// <summary>
	/// Interaction logic for ListMenuViewWithAdmin.xaml
	/// </summary>
	public partial class ListMenuViewWithAdmin : UserControl
	{

		public ListMenuViewWithAdmin(string graphicName)
		{
			InitializeComponent();

			contentControl1.Content = graphicName;
			App pApp = (App)Application.Current;
			BackButton.contentControl1.Content = "BACK";

			if ((int)pApp.GetCurrentUserLevel(false) == (int)UserLevel.Administrator && pApp.appSettings.UsersActive)
			{
				AllUsersItem.title.Text = Properties.Resources.SetForAllUsersString + ": ";
				AllPowerUsersItem.title.Text = Properties.Resources.SetForAllPowerUsersString + ": ";
			}
			else
			{
				// Everyone else gets the view without the admin panel.
				AdminPanel.Visibility = System.Windows.Visibility.Collapsed;
			}
		}

		public void SetAdminValues(bool allUsersOn, bool allPowersUsersOn)
		{
			AllUsersItem.SetSwitch(allUsersOn);
			AllPowerUsersItem.SetSwitch(allPowersUsersOn);
		}
	}
}

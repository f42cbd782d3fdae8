/*
 * One checkbox row per page: clicking toggles the check, writes it into the shared page array held
 * by reference and sends the whole array to the app's print page list.
 */
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
	/// <summary>
	/// Interaction logic for PageSelector.xaml
	/// </summary>
	public partial class PageSelector : UserControl
	{
		bool[] OnArray1;
		int pageNum;

		public PageSelector(int pageNumber, bool on, ref bool[] onarray)
		{
			InitializeComponent();

			// pageNumber is zero-based, so page 0 is titled Page 1.
			title.Text = Properties.Resources.PageString + " " + (pageNumber + 1).ToString();

			pageCheck.IsChecked = on;
			OnArray1 = onarray;
			pageNum = pageNumber;
		}

		private void hitButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.pageCheck.IsChecked == true)
				this.pageCheck.IsChecked = false;
			else
				pageCheck.IsChecked = true;

			OnArray1[pageNum] = (bool)pageCheck.IsChecked;
			App pApp = (App)Application.Current;
			pApp.SetPrintPageList(OnArray1);
		}

	}
}

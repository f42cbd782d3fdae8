/*
 * List menu view with a title area, a menu button and a back button. The parameterless constructor
 * hides all three, while the string constructor shows the given title or, when it is empty, hides
 * the title area and menu button.
 */
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;
using System.Windows.Threading;


namespace SmartWorks_MFP6.Views
{
	/// <summary>
	/// Interaction logic for ListMenuView.xaml
	/// </summary>
	public partial class ListMenuView : UserControl
	{


		public ListMenuView()
		{
			InitializeComponent();

			contentControl1.Content = "";

			BackButton.Visibility = Visibility.Hidden;
			contentViewBox.Visibility = Visibility.Collapsed;
			MenuButton.Visibility = Visibility.Collapsed;
		}
		public ListMenuView(string graphicName)
		{
			InitializeComponent();

			if (graphicName != "")
			{
				contentControl1.Content = graphicName;
			}
			else
			{
				contentViewBox.Visibility = Visibility.Collapsed;
				MenuButton.Visibility = Visibility.Collapsed;
			}
			// Only this constructor labels the back button; the parameterless one hides it
			// instead.
			BackButton.contentControl1.Content = "BACK";
		}
	}
}

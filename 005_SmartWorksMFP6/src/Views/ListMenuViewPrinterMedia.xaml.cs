/*
 * Printer-media list menu view; construction only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;
using System.Windows.Threading;

namespace SmartWorks_MFP6.Views
{
	/// <summary>
	/// Interaction logic for ListMenuViewPrinterMedia.xaml
	/// </summary>
	public partial class ListMenuViewPrinterMedia : UserControl
	{

		public ListMenuViewPrinterMedia(string graphicName)
		{
			InitializeComponent();
		}

	}
}

/*
 * Preset-editing list menu view that puts the given name in its title area and labels its back
 * button BACK.
 */
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;
using System.Windows.Threading;

namespace SmartWorks_MFP6.Views
{
	/// <summary>
	/// Interaction logic for ListMenyViewEditPreset.xaml
	/// </summary>
	public partial class ListMenyViewEditPreset : UserControl
	{
		public ListMenyViewEditPreset(string graphicName)
		{
			InitializeComponent();

			contentControl1.Content = graphicName;
			BackButton.contentControl1.Content = "BACK";
		}
	}
}

/*
 * A shared OK/Cancel button pair with localized captions, where OK is the default button for Enter
 * and Cancel the cancel button for Escape.
 */
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
	/// <summary>
	/// Interaction logic for OkCancelStack.xaml
	/// </summary>
	public partial class OkCancelStack : UserControl
	{
		public OkCancelStack()
		{
			InitializeComponent();			
			okButton.title.Text = Properties.Resources.OkString;
			okButton.hitButton.IsDefault = true;
			cancelButton.title.Text = Properties.Resources.CancelString;
			cancelButton.hitButton.IsCancel = true;
		}
	}
}

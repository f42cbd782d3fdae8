using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for MenuSelectionBackControl.xaml
    /// </summary>
    public partial class MenuSelectionBackControl : UserControl
    {
        public MenuSelectionBackControl()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for MenuSelectionMultiLine.xaml
    /// </summary>
    public partial class MenuSelectionMultiLine : UserControl
    {
        public MenuSelectionMultiLine()
        {
            InitializeComponent();
        }
    }
}

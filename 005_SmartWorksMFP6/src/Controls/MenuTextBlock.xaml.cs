using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for MenuTextBlock.xaml
    /// </summary>
    public partial class MenuTextBlock : UserControl
    {
        public MenuTextBlock()
        {
            InitializeComponent();
        }
    }
}

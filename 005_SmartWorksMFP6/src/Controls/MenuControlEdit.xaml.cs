using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for MenuControlEdit.xaml
    /// </summary>
    public partial class MenuControlEdit : UserControl
    {
        public MenuControlEdit()
        {
            InitializeComponent();
        }
    }
}

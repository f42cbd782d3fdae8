using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for MenuControlDropList.xaml
    /// </summary>
    public partial class MenuControlDropList : UserControl
    {
        public MenuControlDropList()
        {
            InitializeComponent();
        }
    }
}

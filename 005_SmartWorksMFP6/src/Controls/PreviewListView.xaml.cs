using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for PreviewListView.xaml
    /// </summary>
    public partial class PreviewListView : UserControl
    {
        public PreviewListView()
        {
            InitializeComponent();
        }
    }
}

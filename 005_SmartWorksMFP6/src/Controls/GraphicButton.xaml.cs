using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for GraphicButton.xaml
    /// </summary>
    public partial class GraphicButton : UserControl
    {
        public GraphicButton()
        {
            InitializeComponent();
        }
    }
}

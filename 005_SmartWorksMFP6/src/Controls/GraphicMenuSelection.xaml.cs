using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for GraphicMenuSelection.xaml
    /// </summary>
    public partial class GraphicMenuSelection : UserControl
    {
        public GraphicMenuSelection(string graphicName)
        {
            InitializeComponent();
            contentControl1.Content = graphicName;
        }
    }
}

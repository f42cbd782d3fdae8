using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for ScaleByPaperSizeView.xaml. The caller fills the from and to lists
    /// with the papers of one group and handles their clicks.
    /// </summary>
    public partial class ScaleByPaperSizeView : UserControl
    {
        public ScaleByPaperSizeView(string graphicName)
        {
            InitializeComponent();

            contentControl1.Content = graphicName;
            BackButton.contentControl1.Content = "BACK";
        }
    }
}

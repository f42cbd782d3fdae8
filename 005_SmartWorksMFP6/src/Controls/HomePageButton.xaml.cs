using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for HomePageButton.xaml
    /// </summary>
    public partial class HomePageButton : UserControl
    {
        /// <summary>
        /// functionName is kept in contentControl1 as the key the home page acts on, and is also
        /// the graphic shown until SetGraphic picks another.
        /// </summary>
        public HomePageButton(string functionName)
        {
            InitializeComponent();
            contentControl1.Content = functionName;
            graphicControl.Content = functionName;
        }

        /// <summary>
        /// Changes only the graphic; the function key in contentControl1 stays.
        /// </summary>
        public void SetGraphic(string graphicName)
        {
            graphicControl.Content = graphicName;
        }
    }
}

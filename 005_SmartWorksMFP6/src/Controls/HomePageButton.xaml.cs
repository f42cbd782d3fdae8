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
        /// The graphic becomes the key as well: the print tile's key is its printer's graphic
        /// (TZ_PRINTER, PRINT, ...), which the home page and the go button act on.
        /// </summary>
        public void SetGraphic(string graphicName)
        {
            contentControl1.Content = graphicName;
            graphicControl.Content = graphicName;
        }
    }
}

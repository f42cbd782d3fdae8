using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for TextPasswordBox.xaml
    /// </summary>
    public partial class TextPasswordBox : UserControl
    {
        /// <summary>
        /// Holds only its XAML layout; no behaviour is added here.
        /// </summary>
        public TextPasswordBox()
        {
            InitializeComponent();
        }
    }
}

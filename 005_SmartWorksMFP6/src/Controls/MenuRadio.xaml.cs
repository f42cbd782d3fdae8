using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for MenuRadio.xaml
    /// </summary>
    public partial class MenuRadio : UserControl
    {
        /// <summary>
        /// The dot shows only when the caller makes Selected visible; a click changes nothing by itself.
        /// </summary>
        public MenuRadio()
        {
            InitializeComponent();
        }
    }
}

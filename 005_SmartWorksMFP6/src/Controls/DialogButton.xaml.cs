using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for DialogButton.xaml
    /// </summary>
    public partial class DialogButton : UserControl
    {
        /// <summary>
        /// A number the caller stores on the button, such as the media bin a remove button acts on.
        /// </summary>
        public int dataInt;

        public DialogButton()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a menu user control that only loads its XAML-defined layout.
 */
namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// MenuView
    /// </summary>
    public partial class MenuView : System.Windows.Controls.UserControl
    {
        public MenuView()
        {
            InitializeComponent();
        }
    }
}

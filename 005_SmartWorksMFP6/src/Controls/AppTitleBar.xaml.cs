using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for AppTitleBar.xaml
    /// </summary>
    public partial class AppTitleBar : UserControl
    {
        public AppTitleBar()
        {
            InitializeComponent();

            // make TX1300 visible when doing a TX1300 build
            App app = (App)System.Windows.Application.Current;
            // Left as set in the XAML for any other build.
            if (app.IsTX1300Version() == true)
            {
                TX1300.Visibility = System.Windows.Visibility.Visible;
            }
        }
    }
}

using System.Windows;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for WaitWithViewerWindow.xaml. A "please wait" window that shows the
    /// image being processed in its Viewer, which the caller attaches to the engine task.
    /// </summary>
    public partial class WaitWithViewerWindow : Window
    {
        public WaitWithViewerWindow()
        {
            InitializeComponent();
            try
            {
                if (Application.Current.MainWindow != null)
                    Owner = Application.Current.MainWindow;
            }
            catch { }
            Label1.Content = Properties.Resources.PleaseWaitString;
        }
    }
}

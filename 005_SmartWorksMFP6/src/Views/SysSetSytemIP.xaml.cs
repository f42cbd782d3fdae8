using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// System setup page for the station's IP address (fixed or DHCP), set in SystemIPDialog.
    /// </summary>
    public partial class SysSetSytemIP : UserControl
    {
        public SysSetSytemIP()
        {
            InitializeComponent();

            sysIPTitle.Text = Properties.Resources.SytemSetupString;
            IPMenu.title.Text = Properties.Resources.SystemIPString;
            NextButton.title.Text = Properties.Resources.NextString;
            BackButton.title.Text = Properties.Resources.BackString;

            MenuSelection ipItem = new MenuSelection();
            ipItem.title.Text = Properties.Resources.SystemIPString;
            ipItem.hitButton.Click += OnSystemIP;
            IPMenu.scrollerPanel.Children.Add(ipItem);

            NextButton.hitButton.Click += OnNext;
            BackButton.hitButton.Click += OnBack;
        }

        /// <summary>
        /// The page is disabled while the dialog is open; the dialog enables it again when it closes.
        /// </summary>
        private void OnSystemIP(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            SystemIPDialog dialog = new SystemIPDialog(this);
            dialog.ShowDialog();
        }

        private void OnBack(object sender, RoutedEventArgs e)
        {
            Switcher.SwichToSystemSettings(MyViews.VIEW_SYSTEM_SETUP_TIME_DATE);
        }

        private void OnNext(object sender, RoutedEventArgs e)
        {
            Switcher.SwichToSystemSettings(MyViews.VIEW_SYSTEM_SETUP_IMPORT_ALL);
        }
    }
}

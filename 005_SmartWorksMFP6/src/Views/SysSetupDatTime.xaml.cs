using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// System setup page for the date and time, set (or left to Windows) through DateTimeMenu.
    /// </summary>
    public partial class SysSetupDatTime : UserControl
    {
        public SysSetupDatTime()
        {
            InitializeComponent();

            sysDateTimeTitle.Text = Properties.Resources.SytemSetupString;
            dateTimeMenu.title.Text = Properties.Resources.SetDateTimeString;
            dateTimeMenu.BackButton.Visibility = Visibility.Hidden;
            NextButton.title.Text = Properties.Resources.NextString;
            BackButton.title.Text = Properties.Resources.BackString;

            NextButton.hitButton.Click += OnNext;
            BackButton.hitButton.Click += OnBack;
        }

        private void OnBack(object sender, RoutedEventArgs e)
        {
            Switcher.SwichToSystemSettings(MyViews.VIEW_SYSTEM_SETUP_TIME_ZONE);
        }

        private void OnNext(object sender, RoutedEventArgs e)
        {
            dateTimeMenu.SetSystemTimeDate();
            Switcher.SwichToSystemSettings(MyViews.VIEW_SYSTEM_SETUP_IP);
        }
    }
}

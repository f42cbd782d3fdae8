using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using SmartWorks_MFP6.PInvoke.User32;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// The kiosk window. Switcher shows each page in it through Navigate; on the embedded station
    /// it fills the screen.
    /// </summary>
    public partial class MainWindow : Window
    {
        private bool fullScreen;

        public MainWindow()
        {
            InitializeComponent();

            Switcher.pageSwitcher = this;

            fullScreen = ((App)Application.Current).GetFullScreenMode();
            if (fullScreen)
            {
                WindowStyle = WindowStyle.None;
                ResizeMode = ResizeMode.NoResize;
                WindowState = WindowState.Maximized;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            if (fullScreen)
            {
                IntPtr handle = new WindowInteropHelper(this).Handle;
                NativeMethods.ShowWindow(handle, NativeMethods.SW_SHOWMAXIMIZED);
                NativeMethods.SetForegroundWindow(handle);
            }
        }

        public void Navigate(UserControl nextPage)
        {
            Content = nextPage;
        }
    }
}

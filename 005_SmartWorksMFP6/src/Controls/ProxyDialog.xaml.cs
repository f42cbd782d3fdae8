using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for ProxyDialog.xaml. Sets the PC's proxy server (the Windows Internet
    /// Settings of this user) from the system settings menu. The dialog is modeless and enables
    /// the view that opened it again when it closes.
    /// </summary>
    public partial class ProxyDialog : Window
    {
        const string internetSettingsKey = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";
        const int INTERNET_OPTION_SETTINGS_CHANGED = 39;
        const int INTERNET_OPTION_REFRESH = 37;

        [DllImport("wininet.dll", SetLastError = true)]
        static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        readonly UIElement openedBy;

        public ProxyDialog(UIElement view)
        {
            InitializeComponent();
            openedBy = view;
            Topmost = true;
            Closed += (s, e) => openedBy.IsEnabled = true;

            title.Text = Properties.Resources.ProxyServerString;
            ServerControl.title.Text = Properties.Resources.ServerString;
            PortControl.title.Text = Properties.Resources.PortString;
            PortControl.tBox.PreviewTextInput += OnPortPreviewTextInput;
            okStack.okButton.hitButton.Click += OnOk;
            okStack.cancelButton.hitButton.Click += (s, e) => Close();

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(internetSettingsKey))
            {
                if (key != null)
                {
                    proxyCheck.IsChecked = Convert.ToInt32(key.GetValue("ProxyEnable", 0)) != 0;
                    string server = key.GetValue("ProxyServer", "") as string ?? "";
                    // "host:port"; a value with one proxy per protocol is shown whole.
                    int colon = server.LastIndexOf(':');
                    if (colon > 0 && server.IndexOf('=') < 0)
                    {
                        ServerControl.tBox.Text = server.Substring(0, colon);
                        PortControl.tBox.Text = server.Substring(colon + 1);
                    }
                    else
                    {
                        ServerControl.tBox.Text = server;
                    }
                }
            }
        }

        void OnPortPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            foreach (char c in e.Text)
            {
                if (!char.IsDigit(c))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Writes the proxy settings and tells Windows they changed; a proxy switched on with no
        /// server is refused.
        /// </summary>
        void OnOk(object sender, RoutedEventArgs e)
        {
            bool enable = proxyCheck.IsChecked == true;
            string server = ServerControl.tBox.Text.Trim();
            string port = PortControl.tBox.Text.Trim();
            if (enable && server == "")
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.ErrorEmptyServerNameString, false, true);
                return;
            }
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(internetSettingsKey))
                {
                    key.SetValue("ProxyEnable", enable ? 1 : 0, RegistryValueKind.DWord);
                    key.SetValue("ProxyServer", port == "" ? server : server + ":" + port, RegistryValueKind.String);
                }
                InternetSetOption(IntPtr.Zero, INTERNET_OPTION_SETTINGS_CHANGED, IntPtr.Zero, 0);
                InternetSetOption(IntPtr.Zero, INTERNET_OPTION_REFRESH, IntPtr.Zero, 0);
            }
            catch (Exception ex)
            {
                BaseMessageDialog.ShowDialog(ex.Message, false, true);
                return;
            }
            Close();
        }
    }
}

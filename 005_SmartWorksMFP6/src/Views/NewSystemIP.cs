/*
 * Dialog that reads an IP address from its pad control and returns it through GetIPAdddress after
 * closing.
 */
using SmartWorks_MFP6.Controls;
using System.Windows;

namespace SmartWorks_MFP6.Views
{
    public partial class NewSystemIP : Window
    {
        bool res = false;
        string ipString;
        public NewSystemIP(string titleString)
        {
            InitializeComponent();
            title.Text = titleString;
            okButton.hitButton.Click += OnOkButton;
            cancelButton.hitButton.Click += OnCancelButton;
            okButton.title.Text = Properties.Resources.OkString;
            cancelButton.title.Text = Properties.Resources.CancelString;
        }

        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            res = false;
            Close();
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            // OK closes the dialog only when pad.CheckPort() passes; otherwise an invalid-address
            // message is shown and the dialog stays open.
            if (!pad.CheckPort())
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.InvalidIPAddressSring, false, true);
                return;
            }

            res = true;
            ipString = pad.GetIPAddress(true);
            Close();
        }

        /// <summary>
        /// Returns false with ip set to "" after cancel or any close other than a valid OK;
        /// otherwise returns true with the address the pad held when OK was pressed.
        /// </summary>
        public bool GetIPAdddress(out string ip)
        {
            ip = "";
            if(res)
                ip = ipString;
            return res; 
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Left = SystemParameters.PrimaryScreenWidth / 2 - Width / 2;
        }
    }
}

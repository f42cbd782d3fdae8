/*
 * Dialog that asks for a printer port name. OK accepts only a non-empty name and sets DialogResult
 * to true, so the caller then reads the name with GetPortName; Cancel closes without a result.
 */
using System.Windows;
using SmartWorks_MFP6.Properties;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// NewNamedPrinterPortDia
    /// </summary>
    public partial class NewNamedPrinterPortDia : Window
    {
        public NewNamedPrinterPortDia()
        {
            InitializeComponent();

            okButton.hitButton.Click += OnOkButton;
            cancelButton.hitButton.Click += OnCancelButton;

            okButton.title.Text = Properties.Resources.OkString;
            cancelButton.title.Text = Properties.Resources.CancelString;
        }

        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            // With an empty name the dialog simply stays open.
            if (PrinterNameEdit.Text != "")
            {
                DialogResult = true;
                Close();
            }
        }

        public string GetPortName()
        {
            return PrinterNameEdit.Text;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centers the window horizontally on the primary screen, for example a 1920-wide
            // screen and a 400-wide window give Left = 760.
            Left = SystemParameters.PrimaryScreenWidth / 2 - Width / 2;
        }
    }
}

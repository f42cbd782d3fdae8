/*
 * Dialog that applies the date and time picked in the dtMenu control to the system when OK is
 * pressed. It inherits the idle auto-close and topmost behavior of BaseDia and is centered
 * horizontally when it loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Views
{
    public partial class DateTimeDialogxaml : BaseDia
    {
        readonly App pApp = (App)System.Windows.Application.Current;
        public DateTimeDialogxaml() : base()
        {
            this.InitializeComponent();
            // OK applies the date and time that are picked in dtMenu before the dialog closes;
            // Cancel closes the dialog without applying them.
            okStack.okButton.hitButton.Click += new RoutedEventHandler(OnOkButton);
            okStack.cancelButton.hitButton.Click += new RoutedEventHandler(OnCancelButton);
            okStack.okButton.title.Text = Properties.Resources.OkString;
            okStack.cancelButton.title.Text = Properties.Resources.CancelString;
        }
        void OnOkButton(object sender, RoutedEventArgs e)
        {
            // The system clock changes only on this path; closing by Cancel or by the idle timeout
            // leaves the time untouched.
            dtMenu.SetSystemTimeDate();
            Close();
        }
        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // Horizontal centering, using the same formula as the other dialogs; Top is not
            // changed.
            Left = System.Windows.SystemParameters.PrimaryScreenWidth / 2 - Width / 2;
        }
    }
}

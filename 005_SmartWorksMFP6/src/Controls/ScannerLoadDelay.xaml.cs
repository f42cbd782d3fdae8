/*
 * Dialog for editing a scanner load delay as a whole number. SetLoadDelay fills the field before
 * the dialog is shown. OK parses and range-checks the text, and only then stores it and closes
 * with DialogResult true, after which GetLoadDelay returns the stored value. Cancel closes with
 * false and leaves the value as it was set.
 */
using SmartWorks_MFP6.Views;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for ScannerLoadDelay.xaml
    /// </summary>
    public partial class ScannerLoadDelay : BaseDia
    {
        long loadDelay;
        public ScannerLoadDelay()
        {
            InitializeComponent();

            okButton.hitButton.Click += OnOkButton;
            cancelButton.hitButton.Click += OnCancelButton;

            okButton.title.Text = Properties.Resources.OkString;
            cancelButton.title.Text = Properties.Resources.CancelString;

        }
        public void SetLoadDelay(long ld)
        {
            loadDelay = ld;
            loadDelayEdit.Text = ld.ToString();
        }
        public long GetLoadDelay()
        {
            return loadDelay;
        }
        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            if (Int64.TryParse(loadDelayEdit.Text, out long ld))
            {
                // Both bounds are exclusive, so accepted values run from 501 to 4999; 500 or 5000
                // shows the range message and keeps the dialog open.
                if (ld <= 500 || ld >= 5000)
                {
                    errorText.Text = Properties.Resources.LoadDelayRangeString;
                    return;
                }

                loadDelay = ld;
            }
            else
            {
                errorText.Text = Properties.Resources.LoadDelayRangeString;
                return;
            }
            this.DialogResult = true;
            this.Close();
        }
        /// <summary>
        /// Marks typed text with no digit as handled, so single keystrokes other than 0 to 9 never
        /// reach the box.
        /// </summary>
        void PreviewTextInputForNumbers(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[0-9]");
            e.Handled = !regex.IsMatch(e.Text);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres horizontally on the primary screen: a 600-wide dialog on a 1920-wide screen
            // gets Left 660.
            this.Left = (SystemParameters.PrimaryScreenWidth / 2) - (this.Width / 2);

        }
    }
}

/*
 * Shows a dialog for choosing how often log e-mail info is sent. It loads the stored choice into a
 * combo box and writes the selected index back to app settings only when OK is pressed. After the
 * dialog closes, callers read GetResult to learn whether OK was used.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;
namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for EmailLogsDialog.xaml
    /// </summary>
    public partial class EmailLogsDialog : BaseDia
    {
        /// <summary>
        /// Set true only by OK; it stays false on cancel or any other way of closing.
        /// </summary>
        bool res;
        App pApp = (App)Application.Current;
        public EmailLogsDialog()
        {
            InitializeComponent();
            okStack.okButton.title.Text = Properties.Resources.OkString;
            okStack.cancelButton.title.Text = Properties.Resources.CancelString;
            okStack.okButton.hitButton.Click += OnOkButton;
            okStack.cancelButton.hitButton.Click += OnCancelButton;

            // The stored setting is an index into this list (0 daily, 1 weekly, 2 monthly), so
            // reordering the list changes what saved values mean.
            List<string> options = new List<string> { Properties.Resources.DailyString, Properties.Resources.WeeklyString, Properties.Resources.MonthlyString };
            FrequencyCombo.ItemsSource = options;
            try
            {
                FrequencyCombo.SelectedIndex = pApp.appSettings.LogEmailInfoFrequency;
            }
            catch
            {
                // If assigning the stored index throws, the daily option is selected instead.
                FrequencyCombo.SelectedIndex = 0;
            }
        }
        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            res = true;
            pApp.appSettings.LogEmailInfoFrequency = FrequencyCombo.SelectedIndex;
            this.Close();
        }
        public bool GetResult()
        {
            return res;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres the dialog horizontally on the primary screen; for example, width 600 on a
            // 1920-wide screen gives Left 660. Top is left untouched.
            Left = (SystemParameters.PrimaryScreenWidth / 2) - (Width / 2);
        }
    }
}

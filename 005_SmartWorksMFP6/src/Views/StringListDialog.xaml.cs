/*
 * Shows a list of strings under an import-errors title, one TextBlock per entry in a vertical
 * panel, with an OK button that just closes the window.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for StringListDialog.xaml
    /// </summary>
    public partial class StringListDialog : Window
    {
        #region Initalisation /Loading /Unloading
        public StringListDialog(List<string> strgs)
        {
            this.InitializeComponent();
            this.title.Text = SmartWorks_MFP6.Properties.Resources.ImportErrorsString;

            #region Add all the Strings 
            // An empty list leaves the panel empty; a null list throws at Count.
            if (strgs.Count > 0)
            {
                for (int i = 0; i < strgs.Count; i++)
                {
                    System.Windows.Controls.TextBlock txtbk = new System.Windows.Controls.TextBlock();
                    txtbk.FontSize = 15;
                    // The "as" cast gives a null brush if the resource is missing or is not a
                    // SolidColorBrush.
                    txtbk.Foreground = Application.Current.Resources["TextColour"] as SolidColorBrush;
                    txtbk.FontWeight = System.Windows.FontWeights.Light;
                    txtbk.Text = strgs[i];
                    this.strStack.Children.Add(txtbk);
                }
            }
            #endregion


            this.okButton.title.Text = SmartWorks_MFP6.Properties.Resources.OkString;
            this.okButton.hitButton.Click += OnOkButton;
        }
        #endregion

        #region Callbacks

        // Callback when the Ok Buttons are Pessed
        void OnOkButton(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres the window horizontally on the primary screen without changing Top; a
            // 1280-wide screen and a 600-wide window give Left = 640 - 300 = 340.
            this.Left = SystemParameters.PrimaryScreenWidth / 2 - (this.Width / 2);
        }

        #endregion
    }
}

/*
 * Small window that shows the caller's mode text as its title and closes when its localized Exit
 * button is clicked.
 */
using System.Windows;

namespace GalvoDex
{
    /// <summary>
    /// Interaction logic for ExitDialog.xaml
    /// </summary>
    public partial class ExitDialog : Window
    {
        public ExitDialog(string modeString)
        {
            InitializeComponent();
            title.Text = modeString;
            ExitButton.Content = Properties.Resources.ExitString;
        }

        /// <summary>
        /// Closes without setting DialogResult, so no result is passed back.
        /// </summary>
        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

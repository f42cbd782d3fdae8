/*
 * Numeric-entry window whose OK and Cancel buttons set DialogResult to true or false and close it,
 * so callers open it with ShowDialog and read the returned result.
 */
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Views
{
    public partial class NumDialog : Window
    {
        public NumDialog()
        {
            InitializeComponent();
            okCancelStack.okButton.hitButton.Click += OnOkButton;
            okCancelStack.cancelButton.hitButton.Click += OnCancelButton;
        }

        void OnOkButton(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        void OnCancelButton(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}

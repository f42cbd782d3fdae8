using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Views
{
    public partial class NumDialog : Window
    {
        public NumDialog()
        {
            InitializeComponent();
            // Only OK is wired here, so the cancel button closes nothing from this class and
            // DialogResult stays unset unless the window is closed some other way.
            okCancelStack.okButton.hitButton.Click += OnOkButton;
        }

        void OnOkButton(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}

/*
 * A modal window with OK and Cancel buttons; OK sets DialogResult to true before closing, and
 * Cancel closes without setting it, so ShowDialog returns false.
 */
using System.Windows;

namespace SmartWorks_MFP6.Views;

public partial class DialogPrinterPort : Window
{
    public string currentPortName = "";

    public DialogPrinterPort() 
    {
        InitializeComponent();
        okButton.hitButton.Click += new RoutedEventHandler(OnOkPortButton);
        okButton.title.Text = SmartWorks_MFP6.Properties.Resources.OkString;
        cancelButton.hitButton.Click += new RoutedEventHandler(OnCancelButton);
        cancelButton.title.Text = SmartWorks_MFP6.Properties.Resources.CancelString;
    }

    private void OnCancelButton(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    private void OnOkPortButton(object sender, RoutedEventArgs e)
    {
        this.DialogResult = true;
        this.Close();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
    }   
}

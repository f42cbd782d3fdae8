/*
 * Shows a message in one of two ways: as a system MessageBox on the default desktop, or as the
 * app's MessageDialog. The MessageDialog is created on the UI thread through the dispatcher, which
 * lets callers on other threads use it.
 */
using System.Windows;
using SmartWorks_MFP6.Properties;

namespace SmartWorks_MFP6.Controls
{
    public class BaseMessageDialog
    {
        public static void ShowDialog(string message, bool useWindows = false, bool setOwnerToMain = true)
        {


            if (useWindows == true)
            {
                MessageBox.Show(message, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
            }
            else
            {
                // Invoke blocks the calling thread until the modal dialog is closed.
                Application.Current.Dispatcher.Invoke(() => { MessageDialog dlg = new MessageDialog(message,false, true); dlg.ShowDialog(); });
            }
        }
    }
}

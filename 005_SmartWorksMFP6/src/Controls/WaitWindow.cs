using System.Windows;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// The plain "please wait" window: WaitWindow2 shown with Show() and closed by its caller,
    /// with no worker and no OK button.
    /// </summary>
    public class WaitWindow : WaitWindow2
    {
        public WaitWindow()
        {
            okButton.Visibility = Visibility.Collapsed;
        }
    }
}

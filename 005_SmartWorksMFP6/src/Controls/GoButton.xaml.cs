/*
 * Shows a start, pause or scanning label key in contentControl1 and sets the control's enabled
 * state; the constructor starts it in the ready state, and callers switch states through the
 * public Show methods.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for GoButton.xaml
    /// </summary>
    public partial class GoButton : UserControl
    {
        public GoButton()
        {
            InitializeComponent();


            // Must follow InitializeComponent, which creates contentControl1.
            ShowReady();
        }
        private void ShowReady()
        {
            contentControl1.Content = "GO_BUTTON_START_SCANNING";
            IsEnabled = true;
        }

        private void ScanButton_MouseEnter(object sender, MouseEventArgs e)
        {
            // Marks the event handled so handlers added without handledEventsToo do not run.
            e.Handled = true;
        }

        public void ShowWait()
        {
            contentControl1.Content = "GO_BUTTON_PAUSE";
            IsEnabled = true;
        }

        public void ShowBusy()
        {
            contentControl1.Content = "GO_BUTTON_SCANNING";
            IsEnabled = true;
        }

        /// <summary>
        /// Only false disables the control; ShowWait and ShowBusy set it enabled again.
        /// </summary>
        public void ShowEnabled(bool p)
        {
            if (p == false)
            {
                contentControl1.Content = "GO_BUTTON_START_SCANNING_DISABLED";
                IsEnabled = false;
            }
            else
            {
                contentControl1.Content = "GO_BUTTON_START_SCANNING";
                IsEnabled = true;
            }
        }
    }
}

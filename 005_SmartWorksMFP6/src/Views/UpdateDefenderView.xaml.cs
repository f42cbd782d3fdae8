/*
 * Asks the user whether to install a pending security update once the view's window has finished
 * rendering, then ends the application in the chosen mode. Loading hooks the hosting source's
 * render event, and that handler runs the prompt only on an embedded system started with the
 * /defenderupd argument.
 */
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static SmartWorks_MFP6.MainWindow;

namespace SmartWorks_MFP6.Views {
    /// <summary>
    /// Interaction logic for UpdateDefenderView.xaml
    /// </summary>
    public partial class UpdateDefenderView : UserControl {
        public UpdateDefenderView() {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            // The prompt waits for ContentRendered rather than running in Loaded, so the dialog
            // opens over a window that is already drawn.
            PresentationSource.FromVisual((Visual)sender).ContentRendered += UpdateDefenderView_ContentRendered;
        }

        private void UpdateDefenderView_ContentRendered(object sender, EventArgs e) {
            var app = (App)Application.Current;

            // Both conditions must hold; otherwise the view shows nothing and the application
            // keeps running.
            if(app.IsEmbeddedSystem() && Environment.GetCommandLineArgs().Contains("/defenderupd")) {
				MessageDialog d = new SmartWorks_MFP6.Controls.MessageDialog(Properties.Resources.SecurityUpdateReadyString, false, true);
                d.message.Text = Properties.Resources.TakesuptofiveminutesString;
                d.message.Visibility = Visibility.Visible;
				d.SetOkCancelText(Properties.Resources.OkString, Properties.Resources.PostponeString);
                bool? result = d.ShowDialog();
                // A null result matches neither branch, so the application is not ended.
                if(result != null) {
                    if(result.Value == true) // OK
                        app.EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_UPDATE_ONLINE, true);
                    else // POSTPONE
						app.EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_RESTART_PROGRAM, true);
				}
            }
        }
    }
}

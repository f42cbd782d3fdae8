/*
 * Displays a view that, once its host has rendered it, has the application call ReinstateSystem,
 * then LoadProgamSettings, then EndApp with SHUTDOWN_CHANGE_LANGUAGE.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for ReinstateSettingsView.xaml
    /// </summary>
    public partial class ReinstateSettingsView : UserControl
    {
		#region Constructors
		public ReinstateSettingsView()
		{
			InitializeComponent();
		}
		#endregion

		#region Methods
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			PresentationSource source = PresentationSource.FromVisual((Visual)sender);
			// Acting on ContentRendered rather than in Loaded lets the view be drawn on screen
			// before the application work and shutdown begin.
			source.ContentRendered += ReinstateSettingsView_ContentRendered;
		}

		private void ReinstateSettingsView_ContentRendered(object sender, EventArgs e)
		{
			App app = ((App)Application.Current);

			app.ReinstateSystem();

			app.LoadProgamSettings();

			app.EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_CHANGE_LANGUAGE, false);
		}
		#endregion
	}
}

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using SmartWorks_MFP6.Controls;
using Microsoft.Web.WebView2.Core;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace SmartWorks_MFP6.Views
{
	/// <summary>
	/// Interaction logic for HtmlHelpView.xaml
	/// </summary>
	public partial class HtmlHelpView : System.Windows.Controls.UserControl
	{
        private DispatcherTimer startUpTimer;
        /// <summary>
        /// Default help entry page, relative to the executable folder. A non-null helpPath in the
        /// constructor replaces it.
        /// </summary>
        private string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\MFP5 Help\\MFP6 Help\\Index.html";
		private WaitWindow ww = new WaitWindow();
		private Microsoft.Web.WebView2.Wpf.WebView2 browse;

		bool navigatedToNewWindow;

		public HtmlHelpView(string helpPath = null, string titleString = null)
		{
			InitializeComponent();

            startUpTimer = new DispatcherTimer();
            startUpTimer.Tick += OnStartUpTimer;
            // The browser is only created after this delay, and the wait window stays up until
            // then.
            startUpTimer.Interval = new TimeSpan(0, 0, 4);  // four sec wait then stop

            if (helpPath != null)
			{//make sure help matches Target Printer
				path = helpPath;
			}
			if(titleString != null)
			{
				title.Text = titleString;
			}
			BackButton.contentControl1.Content = "BACK";
			BackButton.hitButton.Click += OnBackButton;
		}

		private async void OnStartUpTimer(object sender, EventArgs e)
		{
            // Stopped first so the browser is created only once even though the timer repeats.
            startUpTimer.Stop();
			ww.Close();

			if ((Application.Current as App).IsEmbeddedSystem())
			{
                // Embedded systems use the fixed WebView2 runtime shipped in a webView2 folder
                // beside the executable. Other systems use the installed runtime.
                string webView2BinPath = System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\webView2";
                await InitiateWebViewFixedVersion(webView2BinPath);
			}
			else
			{
				InitiateWebViewInstalledVersion();
			}
		}

		private async void InitiateWebViewInstalledVersion()
		{
            browse = new Microsoft.Web.WebView2.Wpf.WebView2();
			browse.Height = 1000.0;
            Stylus.SetIsPressAndHoldEnabled(browse, false);
			webViewerStack.Children.Add(browse);
			var app = (Application.Current as App);
			browse.CoreWebView2InitializationCompleted += this.OnCoreWebInit;
            

            try
			{
				// ConfigureAwait(true) resumes on the UI thread, which is required before touching
				// browse.
				var webView2Environment = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(null, app.browserTempFolder).ConfigureAwait(true);
				if(webView2Environment != null)
				{
					await this.browse.EnsureCoreWebView2Async(webView2Environment).ConfigureAwait(true);

					// Attached only after EnsureCoreWebView2Async, because CoreWebView2 is null
					// until initialization completes.
					browse.CoreWebView2.NewWindowRequested += OnNewWindowRequested;
					browse.CoreWebView2.Navigate(path);
				}
				else
				{
					BaseMessageDialog.ShowDialog("webView2Environment = null", false, true);
				}
			}
			catch (Exception ex)
			{
				BaseMessageDialog.ShowDialog(ex.Message, false, true);
			}
		}

		private void OnNewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
		{
			/*
			 * Note: For an unknown reason, once the user goes to a new window the system no longer
			 * recognizes the custom context menu and reverts to the popup standard menu.
			 * To counter this, we'll reload the browse with path so the context menu will be the
			 * one selected below.  If you wish to have the browse history on return, simply take
			 * off the code which reverts back to the original path.
			 */
			navigatedToNewWindow = true;
			// The new-window request is shown in this same control. navigatedToNewWindow lets Back
			// return to the help page before it leaves the view.
			if(e.Uri != null)
			{
				browse.CoreWebView2.Navigate(e.Uri);
			}
			
			// Handled is set so that no separate window is opened.
			e.Handled = true;   // So stay in our browser
		}

		private async Task InitializeAsync(Microsoft.Web.WebView2.Wpf.WebView2 browse2, Microsoft.Web.WebView2.Core.CoreWebView2Environment webView2Environment)
		{
			await browse2.EnsureCoreWebView2Async(webView2Environment);
		}

        private async Task<int> InitiateWebViewFixedVersion(string fixedVersionPath)
		{
            browse = new Microsoft.Web.WebView2.Wpf.WebView2();
            browse.Height = 3000.0;
            Stylus.SetIsPressAndHoldEnabled(browse, false);
            webViewerStack.Children.Add(browse);

            // Get our process
            Process myProc = Process.GetProcesses().FirstOrDefault(pp => pp.ProcessName.StartsWith("SmartWorks MFP6"));

            Process expProc = null;
            int expCount = 0;
            // seek out our sibling explorer process
            do
            {
                // Get the process for the explorer for our session
                expProc = Process.GetProcesses().FirstOrDefault(pp => pp.ProcessName == "explorer" && pp.SessionId == myProc.SessionId);
                expCount++;
                // wait until it starts up
                if (expProc == null)
                    Thread.Sleep(500);

            } while (expProc == null && expCount < 2 ); // Give it two tries


            var app = (Application.Current as App);
            browse.CoreWebView2InitializationCompleted += this.OnCoreWebInit;

            try
            {
                var webView2Environment = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(fixedVersionPath, app.browserTempFolder).ConfigureAwait(true);
                if (webView2Environment != null)
                {
                    await InitializeAsync(browse, webView2Environment);

                    /*
                     * Note: For an unknown reason, once the user goes to a new window the system no longer
                     * recognizes the custom context menu and reverts to the popup standard menu.
                     * To counter this, we'll reload the browse with path so the context menu will be the
                     * one selected below.  If you wish to have the browse history on return, simply take
                     * off the code which reverts back to the original path.
                     */
                    browse.CoreWebView2.NewWindowRequested += OnNewWindowRequested;
                    browse.CoreWebView2.Navigate(path);
                }
                else
                {
                    BaseMessageDialog.ShowDialog("webView2Environment = null", false, true);
                }
            }
            catch (Exception eep)
            {
                BaseMessageDialog.ShowDialog(eep.Message, false, true);
            }

            return 0;
		}

		private void OnContextMenuReguested(object sender, CoreWebView2ContextMenuRequestedEventArgs e)
		{
		}

        private void OnBackButton(object sender, RoutedEventArgs e)
		{
			try
			{
				// The first Back after a new-window navigation reloads the help page and stays
				// here. The next Back returns home.
				if(navigatedToNewWindow)
				{ 
					navigatedToNewWindow = false;   // We don't need this anymore
					if (browse != null)
					{
						browse.CoreWebView2.Navigate(path);
						return;
					}
				}
			}
			catch
			{
            }

			Switcher.Switch(MyViews.VIEW_HOME);
		}

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
			ww.SetSecondTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
			// The wait window closes in OnStartUpTimer, four seconds after load.
			ww.Show();
			startUpTimer.Start();
        }

        private void OnCoreWebInit(object sender, CoreWebView2InitializationCompletedEventArgs e)
		{
			if (e.IsSuccess == false)
			{
				if(e.InitializationException != null)
				{
					BaseMessageDialog.ShowDialog("Web Browse Error\n" + e.InitializationException.Message, false, true);
				}
				MessageDialog msg = new MessageDialog(SmartWorks_MFP6.Properties.Resources.ErrorString, true, true);
				msg.ShowDialog();
			}
			else
			{
				try
				{
					var ourBrowser = sender as Microsoft.Web.WebView2.Wpf.WebView2;
					// Only on embedded systems are the default context menu turned off and
					// downloads blocked.
					if ((Application.Current as App).IsEmbeddedSystem())
					{
						ourBrowser.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
						ourBrowser.CoreWebView2.DownloadStarting += BrowserDownloadStarting;
					}
				}
				catch
				{
				}
			}

		}

		private void BrowserDownloadStarting(object sender, CoreWebView2DownloadStartingEventArgs e)
		{
			// Both flags are set so that the download is cancelled and no download UI is shown.
			e.Cancel = true;
			e.Handled = true;
		}

		private async void TestButton_Click(object sender, RoutedEventArgs e)
		{
			if ((Application.Current as App).IsEmbeddedSystem())
			{
                string webView2BinPath = System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\webView2";
                await InitiateWebViewFixedVersion(webView2BinPath);
            }
			else
			{
				InitiateWebViewInstalledVersion();
			}
		}
	}
}

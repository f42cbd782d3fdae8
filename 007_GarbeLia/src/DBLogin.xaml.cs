using System;
using System.IO;
using System.Windows;
using Dropbox.Api;
using Microsoft.Web.WebView2.Core;

namespace GarbeLia
{
    /// <summary>
    /// The Dropbox sign-in page in a WebView2, opened as GalvoDex opens Box's. Dropbox sends the
    /// browser back to redirectUri with the access token in the fragment; that navigation is stopped
    /// and the window closes, with or without a token.
    /// </summary>
    public partial class DBLogin : Window
    {
        internal const string redirectUri = "https://localhost/authorizeDropbox";
        private readonly string authorizeUrl;
        internal string accessToken;

        internal DBLogin(string authorizeUrl)
        {
            InitializeComponent();
            this.authorizeUrl = authorizeUrl;
        }

        /// <summary>
        /// The fixed runtime of -wv: when that folder exists, else the installed one; the browser
        /// data goes to the -tempWV folder when it exists, else to the runtime's default.
        /// </summary>
        private async void Navigate()
        {
            App pApp = (App)Application.Current;
            Microsoft.Web.WebView2.Wpf.WebView2 browse = new Microsoft.Web.WebView2.Wpf.WebView2();
            browse.Height = 800;
            browse.Width = 800;
            webViewerStack.Children.Add(browse);
            browse.CoreWebView2InitializationCompleted += OnCoreWebInit;
            browse.NavigationStarting += OnNavigationStart;
            try
            {
                string userDataFolder = Directory.Exists(pApp.browserTempFolder) ? pApp.browserTempFolder : null;
                CoreWebView2Environment webView2Environment = await CoreWebView2Environment.CreateAsync(pApp.useFixedWV2 ? pApp.webV2Path : null, userDataFolder, null);
                await browse.EnsureCoreWebView2Async(webView2Environment);
                browse.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                // The browser serves the sign-in page only: no downloads, no new windows.
                browse.CoreWebView2.DownloadStarting += (s, e) => { e.Cancel = true; e.Handled = true; };
                browse.CoreWebView2.NewWindowRequested += (s, e) => e.Handled = true;
                browse.CoreWebView2.Navigate(authorizeUrl);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        private void OnNavigationStart(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            if (!e.Uri.StartsWith(redirectUri, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            try
            {
                accessToken = DropboxOAuth2Helper.ParseTokenFragment(new Uri(e.Uri)).AccessToken;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                e.Cancel = true;
                Close();
            }
        }

        private void OnCoreWebInit(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            if (e.InitializationException != null)
            {
                MessageBox.Show("Web Browse Error\n" + e.InitializationException.Message);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(Navigate), null);
        }
    }
}

/*
 * Signs in to Box through OAuth inside an embedded WebView2 and turns the returned authorization
 * code into a BoxClient. On load, Navigate is queued on the dispatcher and builds the control on
 * either a fixed-version runtime folder or the installed runtime, then opens the authorization
 * page. OnNavigationStart watches for the redirect address, exchanges its code through a form
 * POST, hands the tokens to the app and closes the window. Most errors appear as message boxes
 * rather than exceptions.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Web;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json.Linq;
using Box.V2.Auth;
using Box.V2.Config;
using Box.V2;

namespace GalvoDex
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class BoxLogin : Window
    {
        App pApp = (App)Application.Current;
        /// <summary>
        /// Sent as redirect_uri in the authorization URL and also matched by OnNavigationStart, so
        /// both use the same value; that page is never loaded because the navigation is cancelled.
        /// </summary>
        private const string redirectUri = "https://localhost/authorizeBox";
        /// <summary>
        /// Static, so the constructor and GetAuthUrl write the same value, which Navigate then
        /// opens.
        /// </summary>
        private static string BoxAuthenticationURL;
        /// <summary>
        /// Stays null until GetBoxToken completes the code exchange.
        /// </summary>
        internal BoxClient boxClient;
        /// <summary>
        /// WebView2 user data folder; only the fixed-version path replaces it with the app's
        /// configured folder.
        /// </summary>
        private string browserTempFolder = @"C:\Test";

        public BoxLogin()
        {
            InitializeComponent();
            BoxAuthenticationURL = "https://www.box.com/api/oauth2/authorize?response_type=code&client_id=" + App.BoxClientId
                        + "&redirect_uri=" + redirectUri;
        }
        /// <summary>
        /// Builds the same URL as the constructor without needing a window instance, and refreshes
        /// the static field.
        /// </summary>
        internal static string GetAuthUrl()
        {
            BoxAuthenticationURL = "https://www.box.com/api/oauth2/authorize?response_type=code&client_id=" + App.BoxClientId
                        + "&redirect_uri=" + redirectUri;
            return BoxAuthenticationURL;
        }

        /// <summary>
        /// Picks the runtime from the app's useFixedWV2 flag; within this class it is started only
        /// from Window_Loaded.
        /// </summary>
        internal async void Navigate()
        {
            try
            {
                App pApp = (App)Application.Current;
                if(pApp.useFixedWV2 == true)
                {
                    await InitiateWebViewFixedVersion(pApp.webV2Path, BoxAuthenticationURL);
                }
                else
                {
                    await InitiateWebViewInstalledVersion(BoxAuthenticationURL);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// CoreWebView2 is null until this completes, so it must finish before Navigate or any
        /// settings are touched.
        /// </summary>
        private async Task InitializeAsync(Microsoft.Web.WebView2.Wpf.WebView2 browse2, CoreWebView2Environment webView2Environment)
        {
            await browse2.EnsureCoreWebView2Async(webView2Environment);
        }
        private async Task<int> InitiateWebViewInstalledVersion(string path)
        {
            Microsoft.Web.WebView2.Wpf.WebView2 browse = new Microsoft.Web.WebView2.Wpf.WebView2();
            browse.Height = 800;
            browse.Width = 800;
            webViewerStack.Children.Add(browse);
            // Handlers are attached before initialization so OnCoreWebInit gets the result and
            // OnNavigationStart sees the first navigation.
            browse.CoreWebView2InitializationCompleted += OnCoreWebInit;
            browse.NavigationStarting += OnNavigationStart;
            try
            {
                CoreWebView2Environment webView2Environment;
                // A null browser folder selects the installed runtime; ConfigureAwait(true)
                // resumes on the UI thread that owns the control.
                webView2Environment = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(null, browserTempFolder, null).ConfigureAwait(true);
                if (webView2Environment != null)
                {
                    await browse.EnsureCoreWebView2Async(webView2Environment).ConfigureAwait(true);
                    // Context menus are turned off and downloads cancelled only in this
                    // installed-runtime path.
                    browse.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                    browse.CoreWebView2.DownloadStarting += BrowserDownloadStarting;
                    browse.CoreWebView2.Navigate(path);
                }
                else
                {
                    MessageBox.Show("webView2Environment = null");
                }

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return 0;
        }
        private void BrowserDownloadStarting(object sender, Microsoft.Web.WebView2.Core.CoreWebView2DownloadStartingEventArgs e)
        {
            //Stop Downloads
            e.Cancel = true;
            e.Handled = true;
        }

        private void OnNavigationStart(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationStartingEventArgs e)
        {
            // Check the URI, we are only checking for the Box redirect, not a general purpose browser.
            if (!e.Uri.StartsWith(redirectUri.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                // Not a Box callback, continue.
                return;
            }

            // For example, a redirect whose query is ?code=abc passes abc; a missing code passes
            // null, so the request body carries an empty code.
            try
            {
                var uri = new Uri(e.Uri);
                var qsValues = HttpUtility.ParseQueryString(uri.Query);
                GetBoxToken(qsValues["code"]);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                e.Cancel = true; // Don't actually navigate to the redirect URI.

                // The finally runs for every redirect, so the window closes whether or not the
                // exchange succeeded.
                Close();
            }
        }

        /// <summary>
        /// Runs a synchronous POST on the UI thread. If PostToUrl fails it returns an empty string,
        /// JObject.Parse then throws, and the catch leaves boxClient unset.
        /// </summary>
        private void GetBoxToken(string code)
        {
            try
            {
                JObject jObject = JObject.Parse(PostToUrl(@"https://www.box.com/api/oauth2/token", "code=" + code + "&grant_type=authorization_code&client_id=" + App.BoxClientId + "&client_secret=" + App.BoxSecret));

                string access_token = (string)jObject.SelectToken("access_token");
                string refresh_token = (string)jObject.SelectToken("refresh_token");
                pApp.SaveTokens(access_token, refresh_token);
                // The lifetime is a fixed 3600 seconds with bearer type, not values read from the
                // response.
                var session = new OAuthSession(access_token, refresh_token, 3600, "bearer");
                var config = new BoxConfigBuilder(App.BoxClientId, App.BoxSecret, new Uri("http://boxsdk")).Build();
                boxClient = new BoxClient(config, session);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Sends data as a UTF-8 form body and returns the full response text; on any error it
        /// shows the message and returns an empty string.
        /// </summary>
        private string PostToUrl(string url, string data)
        {
            string toReturn = string.Empty;
            try
            {
                WebRequest request = WebRequest.Create(url);
                request.Method = "POST";
                byte[] postBytes = Encoding.UTF8.GetBytes(data);
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength has to be set before the request stream is opened, and the stream
                // is closed before GetResponse.
                request.ContentLength = postBytes.Length;
                Stream requestStream = request.GetRequestStream();

                // Send the form data to the request.
                requestStream.Write(postBytes, 0, postBytes.Length);
                requestStream.Close();

                toReturn = new StreamReader(request.GetResponse().GetResponseStream()).ReadToEnd();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return toReturn;
        }

        private async Task<int> InitiateWebViewFixedVersion(string fixedVersionPath, string path)
        {
            Microsoft.Web.WebView2.Wpf.WebView2 browse = new Microsoft.Web.WebView2.Wpf.WebView2();
            browse.Height = 800;
            browse.Width = 800;
            webViewerStack.Children.Add(browse);
            browse.CoreWebView2InitializationCompleted += OnCoreWebInit;
            browse.NavigationStarting += OnNavigationStart;
            // Finds the first process whose name starts with the prefix, then polls for explorer
            // in the same session: up to 10 tries with a 500 ms sleep after each miss, about 5 s
            // at worst on the calling thread.
            Process myProc = Process.GetProcesses().FirstOrDefault(pp => pp.ProcessName.StartsWith("GalvoDex"));
            Process myExplorer = null;
            int failCount = 0;
            if (myProc != null)
            {
                do
                {
                    myExplorer = Process.GetProcesses().FirstOrDefault(pp => pp.ProcessName == "explorer" && pp.SessionId == myProc.SessionId);
                    failCount++;
                    if (myExplorer == null)
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                } while (myExplorer == null && failCount < 10);
                if (myExplorer == null)
                {
                    MessageBox.Show("Explorer");
                }
            }
            App pApp = (App)Application.Current;
            // The app's folder is used only if it is non-empty and exists, and the change stays in
            // the field.
            if ((!string.IsNullOrEmpty(pApp.browserTempFolder)) && (Directory.Exists(pApp.browserTempFolder) == true))
            {
                browserTempFolder = pApp.browserTempFolder;
            }
            try
            {
                CoreWebView2Environment webView2Environment;
                webView2Environment = await CoreWebView2Environment.CreateAsync(fixedVersionPath, browserTempFolder, null).ConfigureAwait(true);
                if (webView2Environment != null)
                {
                    await InitializeAsync(browse, webView2Environment);
                    browse.CoreWebView2.Navigate(path);
                    browse.CoreWebView2.NewWindowRequested += OnNewWindowRequested;
                }
                else
                {
                    MessageBox.Show("webView2Environment = null");
                }

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return 0;
        }
        /// <summary>
        /// Marking the request handled without supplying a new WebView keeps any new window from
        /// opening.
        /// </summary>
        private void OnNewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Failures are only reported; the window stays open with an uninitialized control.
        /// </summary>
        private void OnCoreWebInit(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            if (e.InitializationException != null)
            {
                MessageBox.Show("Web Browse Error\n" + e.InitializationException.Message);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // BeginInvoke queues Navigate to run after Loaded returns, once webViewerStack is in
            // the loaded tree.
            this.Dispatcher.BeginInvoke(new Action(Navigate), null);
        }
    }
}

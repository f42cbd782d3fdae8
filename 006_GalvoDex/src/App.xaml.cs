/*
 * Reads the command line when the WPF application starts, turning switches into shared fields: the
 * cloud direction, the target file path, a rename name, the user name, the settings folder, the
 * theme, a WebView2 folder and the display language. After every argument has been read,
 * CheckProgramArgs validates the chosen direction and can shut the application down. The field
 * values then feed the path getters in the storage section. SaveTokens writes tokens to per-user
 * files in the settings folder.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Windows;

namespace GalvoDex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

        #region CloudFunction
        /// <summary>
        /// Stays Unknown unless a -u or -d switch appears. If both are given, the later one wins
        /// because each argument simply overwrites the field.
        /// </summary>
        internal CloudFunction cfunction = CloudFunction.Unknown;

        /// <summary>
        /// Holds the text after -r:, returned unchanged by GetRenameFileName.
        /// </summary>
        internal string renameFileStr = "";
        /// <summary>
        /// After parsing, this is the upload file for -u or the download folder for -d. In download
        /// mode it ends with a backslash.
        /// </summary>
        internal string filePath = "";
        /// <summary>
        /// Token file names are built from this value, so it must be non-empty for any token path
        /// to exist.
        /// </summary>
        string zendaRioUserName = "testuser";
        string settingPath = @"c:\test\";
        internal bool useDarkTheme = true;
        internal string webV2Path = "";
        internal string browserTempFolder = "";
        internal bool useFixedWV2 = false;
        internal string displayLanguage = "en-US";
        internal bool explorerOpen = false;
        /// <summary>
        /// Selected by -u or -d. CheckProgramArgs treats Unknown as a fatal argument error.
        /// </summary>
        internal enum CloudFunction
        {
            Unknown,
            UploadToCloud,
            DownloadFromCloud
        }
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The array also holds the executable path. It matches none of the switch prefixes, so
            // it is skipped.
            string[] progArgs = Environment.GetCommandLineArgs();
            if (progArgs != null)
            {
                foreach (string argumentStr in progArgs)
                {
                    // Each test below is a separate if, so one argument is checked against every
                    // switch and later arguments override earlier ones.
                    if (argumentStr == "-u")
                    {
                        cfunction = CloudFunction.UploadToCloud;
                    }
                    if(argumentStr == "-d")
                    {
                        cfunction = CloudFunction.DownloadFromCloud;
                    }
                    if (argumentStr.StartsWith("-f:"))
                    {
                        filePath = argumentStr;
                        try
                        {
                            // Drops the three-character prefix, e.g. "-f:C:\data\a.db" becomes
                            // "C:\data\a.db".
                            filePath = filePath.Remove(0, 3);
                            // The trailing backslash is added here when -d appears before -f: in
                            // the argument list. If -f: comes first, it is added once every
                            // argument has been read.
                            if(cfunction == CloudFunction.DownloadFromCloud && !filePath.EndsWith(@"\"))
                            {
                                filePath += @"\";
                            }
                        }
                        catch
                        {
                            ShowArgsError("Program Arguments  -f: error");
                        }
                    }
                    if (argumentStr.StartsWith("-r:"))
                    {
                        try
                        {
                            renameFileStr = argumentStr.Remove(0, 3);
                        }
                        catch
                        {
                            ShowArgsError("Program Arguments  -r: error");
                        }
                    }
                    if (argumentStr.StartsWith("-user:"))
                    {
                        zendaRioUserName = argumentStr;
                        try
                        {
                            // Drops the six-character "-user:" prefix, e.g. "-user:abc" gives
                            // "abc". This name then forms the token file names.
                            zendaRioUserName = zendaRioUserName.Remove(0, 6);
                        }
                        catch
                        {
                            ShowArgsError("Program Arguments  -user: error");
                        }
                    }
                    if (argumentStr.StartsWith("-theme:"))
                    {
                        try
                        {
                            // Only exact lowercase "dark" or "light" is accepted. Any other value
                            // shows a message and leaves the current theme unchanged.
                            switch (argumentStr.Remove(0, 7))
                            {
                                case "dark":
                                    useDarkTheme = true;
                                    break;
                                case "light":
                                    useDarkTheme = false;
                                    break;
                                default:
                                    ShowArgsError("Program Arguments  -theme: unknown");
                                    break;
                            }
                        }
                        catch
                        {
                            ShowArgsError("Program Arguments  -theme: error");
                        }
                    }
                    if (argumentStr.StartsWith("-s:"))
                    {
                        settingPath = argumentStr;
                        try
                        {
                            settingPath = settingPath.Remove(0, 3);
                        }
                        catch
                        {
                            ShowArgsError("Program Arguments  -Setting Path error: error");
                        }
                    }
                    if (argumentStr.StartsWith("-wv:"))
                    {

                        try
                        {
                            // Set before the path is checked and cleared again when the folder
                            // does not exist, so it ends true only for an existing directory.
                            useFixedWV2 = true;
                            webV2Path = argumentStr;
                            webV2Path = webV2Path.Remove(0, 4);
                            if (!Directory.Exists(webV2Path))
                            {
                                useFixedWV2 = false;    
                            }
                        }
                        catch
                        {
                            useFixedWV2 = false;
                        }
                    }
                    if (argumentStr.StartsWith("-tempWV"))
                    {
                        browserTempFolder = argumentStr;
                        // "-tempWV" is seven characters with no colon, so the folder text follows
                        // the switch directly, e.g. "-tempWVC:\tmp" gives "C:\tmp".
                        browserTempFolder = browserTempFolder.Remove(0, 7);                      
                    }
                    if (argumentStr.StartsWith("-l:"))
                    {
                        string testStr = argumentStr.Remove(0,3);

                        switch(testStr)
                        {
                            case "en-US":
                            case "fr-FR":
                            case "fi-FI":
                            case "de-DE":
                            case "da-DK":
                            case "it-IT":
                            case "nl-NL":
                            case "pt-BR":
                            case "es-ES":
                            case "ja-JP":
                            case "ko-KR":
                            case "sv-SE":
                            case "pl-PL":
                            case "ru-RU":
                            case "hu-HU":
                            case "zh-CHS":
                            case "zh-CHT":
                            case "cs":
                                // Only cultures in this list are kept. An unlisted value quietly
                                // falls back to en-US instead of showing an error.
                                displayLanguage = testStr;
                                break;
                            default:
                                displayLanguage = "en-US";
                                break;
                        }
                    }
                }
            }
            else
            {
                ShowArgsError("Program  Arguments - Error");
            }

            // Validation runs only after every argument is in, so the order of -u, -d and -f: on
            // the command line does not matter to it.
            CheckProgramArgs();
            // Runs whatever CheckProgramArgs decided, setting the UI culture of the startup thread
            // to the chosen language.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(displayLanguage);
        }

        /// <summary>
        /// Each failure shows a message and calls Shutdown with its own exit code: -1 for no
        /// direction, -2 for a missing upload file, -3 for no upload path.
        /// </summary>
        private void CheckProgramArgs()
        {
            switch (cfunction)
            {
                case CloudFunction.Unknown:
                    ShowArgsError("Program  Arguments -No Function Selected");
                    this.Shutdown(-1);
                    break;
                case CloudFunction.UploadToCloud:
                    if (!string.IsNullOrWhiteSpace(filePath))
                    {
                        if (!File.Exists(filePath))
                        {
                            ShowArgsError("Program  Arguments - File does not exist");
                            this.Shutdown(-2);
                        }
                    }
                    else
                    {
                        ShowArgsError("Program  Arguments - No File Selected");
                        this.Shutdown(-3);
                    }
                    break;
                case CloudFunction.DownloadFromCloud:
                    // Adds the trailing backslash when -f: came before -d, e.g. "C:\out" becomes
                    // "C:\out\".
                    if (!string.IsNullOrEmpty(filePath) && !filePath.EndsWith(@"\"))
                    {
                        filePath += @"\";
                    }
                    break;
            }

        }

        internal void ShowArgsError(string messgeStr)
        {
            // The box has no owner window and no caption. DefaultDesktopOnly shows it on the
            // default desktop, so it can appear before any window exists.
            MessageBox.Show(messgeStr, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
        }
        #endregion
        #region Storage Utilities

        static internal string BoxClientId  = "YOUR_BOX_CLIENT_ID",
                               BoxSecret    = "YOUR_BOX_CLIENT_SECRET";


        /// <summary>
        /// Combines the settings folder with "&lt;user&gt;.btok", e.g. "c:\test\" and "testuser"
        /// give "c:\test\testuser.btok". It returns null when either part is empty.
        /// </summary>
        internal string GetAccessTokenPath()
        {
            if (string.IsNullOrEmpty(zendaRioUserName) ||
                    string.IsNullOrEmpty(settingPath))
            {
                return null;
            }

            return Path.Combine(settingPath, zendaRioUserName + ".btok");
        }

        /// <summary>
        /// Same rule as GetAccessTokenPath, but with the .brtok extension for the refresh token.
        /// </summary>
        internal string GetRefreshTokenPath()
        {
            if (string.IsNullOrEmpty(zendaRioUserName) ||
                    string.IsNullOrEmpty(settingPath))
            {
                return null;
            }

            return Path.Combine(settingPath, zendaRioUserName + ".brtok");
        }
        /// <summary>
        /// Returns null when the user name or settings path is empty. Otherwise it returns an empty
        /// string.
        /// </summary>
        internal string GetUsersLastUsedDBFolder()
        {
            if (string.IsNullOrEmpty(zendaRioUserName) ||
                    string.IsNullOrEmpty(settingPath))
            {
                return null;
            }
            else
            {
                return "";
            }

        }
        internal string GetUploadFileName()
        {
            // For "C:\data\a.db" this returns "a.db".
            return Path.GetFileName(filePath);
        }
        internal string GetUploadFolderName()
        {
            // Returns the folder with a backslash added, e.g. "C:\data\a.db" gives "C:\data\".
            return Path.GetDirectoryName(filePath) + @"\";
        }
        internal string GetDownloadFolder()
        {
            // In download mode filePath already ends with a backslash, so "C:\out\" yields
            // "C:\out" and then "C:\out\" again.
            return Path.GetDirectoryName(filePath) + @"\";
        }
        internal string GetRenameFileName()
        {
            return renameFileStr;
        }

        /// <summary>
        /// Both files are written only when the access token is non-blank, so a refresh token is
        /// never saved alone. StreamWriter replaces any existing file, and WriteLine appends a
        /// newline after the token. Any I/O exception is swallowed, leaving the caller unaware of a
        /// failed save.
        /// </summary>
        internal void SaveTokens(string access_token, string refresh_token)
        {
            string accessTokenPath = GetAccessTokenPath(),
                   refreshTokenPath = GetRefreshTokenPath();
            if (!string.IsNullOrWhiteSpace(access_token))
            {
                try
                {
                    if (!string.IsNullOrWhiteSpace(accessTokenPath))
                    {
                        using (var outputFile = new StreamWriter(accessTokenPath))
                        {
                            outputFile.WriteLine(access_token);
                            outputFile.Flush();
                        }
                    }
                    // Tested separately, so a null refresh path still allows the access token to
                    // be written.
                    if (!string.IsNullOrWhiteSpace(refreshTokenPath))
                    {
                        using (var outputFile = new StreamWriter(refreshTokenPath))
                        {
                            outputFile.WriteLine(refresh_token);
                            outputFile.Flush();
                        }
                    }
                }
                catch { }
            }
        }

        #endregion
    }
}

/*
 * Reads the process command line during startup and stores upload or download mode, a file or
 * folder path, a rename string, a user name, a settings folder, theme, an optional WebView2
 * folder, a browser temp folder and a UI language in fields on the application object. After the
 * argument loop, CheckProgramArgs validates the mode and requests shutdown with a distinct
 * negative exit code, and the UI culture is then set from the chosen language. The getters at the
 * end derive the token path, upload file name and download folder from this parsed state.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows;

namespace GarbeLia
{
    public partial class App : Application
    {
        internal enum CloudFunction { Unknown, UploadToCloud, DownloadFromCloud }
        /// <summary>
        /// Stays Unknown unless "-u" or "-d" appears, and CheckProgramArgs treats Unknown as fatal
        /// with exit code -1.
        /// </summary>
        internal CloudFunction cfunction = CloudFunction.Unknown;
        internal string renameFileStr = "";
        internal string filePath = "";
        string zendaRioUserName = "";
        string settingPath = "";
        /// <summary>
        /// Dark is the default; only "-theme:light" clears it.
        /// </summary>
        internal bool useDarkTheme = true;
        internal bool useFixedWV2 = false;
        internal string webV2Path = "";
        internal string browserTempFolder = "";
        internal string displayLanguage = "en-US";
        internal bool explorerOpen = false;
        void Application_Startup(object sender, StartupEventArgs e)
        {
            //get arguments and see what to do

            var arguments = Environment.GetCommandLineArgs();
            if (arguments != null)
            {
                foreach (var argument in arguments)
                {
                    // When both flags are given, whichever appears later in the argument list
                    // wins.
                    if (argument == "-u") cfunction = CloudFunction.UploadToCloud;
                    if (argument == "-d") cfunction = CloudFunction.DownloadFromCloud;


                    // For example "-f:C:\dl" becomes "C:\dl", and in download mode it becomes
                    // "C:\dl\" so the value always names a folder. This check only sees "-d" if it
                    // came earlier, which is why the loop is followed by a second check.
                    if (argument.StartsWith("-f:"))
                    {
                        filePath = argument;
                        try
                        {
                            filePath = filePath.Remove(0, 3);

                            //check for non corruption
                            if (cfunction == CloudFunction.DownloadFromCloud && !filePath.EndsWith("\\"))
                            {
                                filePath = filePath + "\\";
                            }
                        }
                        catch
                        {
                            ShowArgsError("Program Arguments  -f: error");
                        }
                    }

                    if (argument.StartsWith("-r:"))
                    {
                        try
                        {
                            renameFileStr = argument.Remove(0, 3);
                        }
                        catch
                        {
                            ShowArgsError("Program Arguments  -r: error");
                        }
                    }

                    if (argument.StartsWith("-user:"))
                    {
                        zendaRioUserName = argument;
                        try
                        {
                            zendaRioUserName = zendaRioUserName.Remove(0, 6);
                        }
                        catch
                        {
                            ShowArgsError("Program Arguments  -user: error");
                        }
                    }

                    if (argument.StartsWith("-theme:"))
                    {

                        try
                        {
                            // An unrecognised value such as "-theme:blue" shows an error but
                            // leaves useDarkTheme at its current value.
                            switch (argument.Remove(0, 7))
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

                    if (argument.StartsWith("-s:"))
                    {
                        settingPath = argument;
                        try
                        {
                            settingPath = settingPath.Remove(0, 3);
                        }
                        catch
                        {
                            ShowArgsError("Program Arguments  -Setting Path error: error");
                        }
                    }

                    if (argument.StartsWith("-wv:"))
                    {
                        try
                        {
                            // The flag is set first and cleared on a missing folder or an
                            // exception, so it ends true only when the text after "-wv:" is an
                            // existing directory.
                            useFixedWV2 = true;
                            webV2Path = argument;
                            webV2Path = webV2Path.Remove(0, 4);
                            if (!System.IO.Directory.Exists(webV2Path))
                            {
                                useFixedWV2 = false;
                            }
                        }
                        catch
                        {
                            useFixedWV2 = false;
                        }
                    }

                    if (argument.StartsWith("-tempWV"))
                    {
                        browserTempFolder = argument;
                        // The prefix has no colon, so everything after the seven characters is
                        // kept, e.g. "-tempWVC:\tmp" gives "C:\tmp".
                        browserTempFolder = browserTempFolder.Remove(0, 7);
                    }

                    if (argument.StartsWith("-l:"))
                    {
                        var lang = argument.Remove(0, 3);
                        // Only the listed culture names are accepted; any other code falls back to
                        // en-US, and a later "-l:" overrides an earlier one.
                        switch (lang)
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
                                displayLanguage = lang;
                                break;

                            default:
                                displayLanguage = "en-US";
                                break;
                        }
                    }
                }



                // The direction may be given after "-f:", so the folder is completed here too.
                if (cfunction == CloudFunction.DownloadFromCloud && filePath.Length > 0 && !filePath.EndsWith("\\"))
                {
                    filePath = filePath + "\\";
                }
            }
            else
            {
                ShowArgsError("Program  Arguments - Error");
            }

            CheckProgramArgs();

            // Because displayLanguage is always one of the whitelisted names, this CultureInfo
            // lookup works on known culture names.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(displayLanguage);
        }

        /// <summary>
        /// Maps each failure to its own exit code: no mode is -1, an upload file that does not
        /// exist is -2, and an empty or whitespace upload path is -3. Download mode is not checked
        /// here.
        /// </summary>
        void CheckProgramArgs()
        {
            switch (cfunction)
            {
                case CloudFunction.Unknown:
                    ShowArgsError("Program  Arguments -No Function Selected");
                    Shutdown(-1);
                    break;
                case CloudFunction.UploadToCloud:
                    if (!string.IsNullOrWhiteSpace(filePath))
                    {
                        if (!System.IO.File.Exists(filePath))
                        {
                            ShowArgsError("Program  Arguments - File does not exist");
                            Shutdown(-2);
                        }
                    }
                    else
                    {
                        ShowArgsError("Program  Arguments - No File Selected");
                        Shutdown(-3);
                    }
                    break;
            }

        }

        internal void ShowArgsError(string messgeStr)
        {
            // The box has no owner window and a null caption, and DefaultDesktopOnly shows it on
            // the active desktop.
            MessageBox.Show(messgeStr, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
        }

        internal string GetAccessTokenPath()
        {
            if (string.IsNullOrEmpty(zendaRioUserName) || string.IsNullOrEmpty(settingPath)) return null;
            return System.IO.Path.Combine(settingPath, zendaRioUserName + ".tok");
        }
        internal string GetUsersLastUsedDBFolder()
        {
            // Returns null when either value is missing, and otherwise the empty string.
            if (string.IsNullOrEmpty(zendaRioUserName) || string.IsNullOrEmpty(settingPath)) return null;
            return "";
        }

        /// <summary>
        /// Used for uploads, where filePath is a file: "C:\docs\a.txt" gives "a.txt".
        /// </summary>
        internal string GetUploadFileName() => System.IO.Path.GetFileName(filePath);
        /// <summary>
        /// For a download path "C:\dl\", GetDirectoryName returns "C:\dl", and the backslash is
        /// added back to give "C:\dl\". For a file path such as "C:\docs\a.txt", the result is
        /// "C:\docs\".
        /// </summary>
        internal string GetDownloadFolder() => System.IO.Path.GetDirectoryName(filePath) + "\\";
        internal string GetRenameFileName() => renameFileStr;

    }
}

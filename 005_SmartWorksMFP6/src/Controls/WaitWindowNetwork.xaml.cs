/*
 * Sends the latest scan to network destinations after this window has loaded. The transfers run on
 * a background thread, and the window is closed through the application dispatcher once they
 * finish. OnLoaded builds the destination list. SendFileToServer works out the server, folder,
 * share type and credentials for each network destination, then passes the file to
 * SendFileWindowSharewithCredentials for a Windows share or to SendFileFTPwithCredentials for FTP.
 * The constructor flags overWriteFile and saveNew are shared by both transfer paths: they decide
 * whether a remote file of the same name is replaced or a free name is picked instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using Path = System.IO.Path;
using System.Windows.Threading;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for WaitWindowNetwork.xaml
    /// </summary>
    public partial class WaitWindowNetwork : Window
    {
        bool deleteTempFile = true;
        bool overWriteFile;
        bool saveNew;

        /// <summary>
        /// The work is tied to Loaded rather than started here, so transfers begin only after the
        /// window is shown.
        /// </summary>
        public WaitWindowNetwork(bool deleteInFile = true, bool overOutputWriteFile = false,bool saveACopy = false) 
        {
            InitializeComponent();
            deleteTempFile = deleteInFile;
            overWriteFile = overOutputWriteFile;
            saveNew = saveACopy;
            this.Loaded += OnLoaded;
        }

        /// <summary>
        /// Returns at once when the current preset's type is 0. Otherwise folderStr is either a
        /// folder ID or a literal path. An ID is resolved through the app's folder info. For a
        /// path, the server and folder come from the current user when users are active and that
        /// user has a network folder, and from the app defaults in every other case.
        /// </summary>
        void SendFileToServer(string folderStr)
        {
            App pApp = (App)Application.Current;
            if (pApp.GetCurrentPreset().type == 0)
            {
                return;
            }
            string serverPath = null;
            string networkServer = null;
            string networkFolder = null;
            var currentUser = pApp.GetCurrentUser();
            bool isAnID = pApp.IsFolderStringAnID(folderStr);

            UsersFolderItem folderinfo = null;

            if (isAnID)
            {
                folderinfo = pApp.GetfolderInfoFromId(folderStr);
                serverPath = pApp.GetServerPath(folderinfo.networkServer, folderinfo.folderName);
                networkServer = folderinfo.networkServer;
                networkFolder = folderinfo.folderName;
            }
            else
            {
                serverPath = folderStr;
                if (pApp.appSettings.UsersActive)
                {
                    if (pApp.currentUser.useNetworkFolder)
                    {
                        networkFolder = currentUser.networkScanFolder;
                        networkServer = currentUser.networkServer;
                    }
                    else
                    {
                        networkFolder = pApp.appSettings.defaultNetworkScanFolder;
                        networkServer = pApp.appSettings.defaultNetworkServer;
                    }
                }
                else
                {
                    networkFolder = pApp.appSettings.defaultNetworkScanFolder;
                    networkServer = pApp.appSettings.defaultNetworkServer;
                }
            }

            // The remote name is taken from tempLastScan, while the file actually copied is
            // actualLastScan, so the two paths can differ.
            string tempLastScan = pApp.GetActualLastScanName();
            string actualLastScan = pApp.GetScanLastFileName();

            string toFileName = Path.GetFileName(tempLastScan);

            // Because && binds tighter than ||, the file is sent in three cases: the user has a
            // network folder with scan folder info; the user has none but the default scan folder
            // is a network one; or folderStr is an ID.
            if (currentUser.useNetworkFolder && currentUser.useScanFolderInfo || 
                (!currentUser.useNetworkFolder && pApp.appSettings.isDefaultScanFolderNetwork) ||
                isAnID)
            {
                NetworkCredential cred = pApp.GetUserNetworkCredentials(folderStr);
                // The share type follows the same order as the server choice: the folder item
                // first, then an active user's own setting, then the app default.
                folderShareType folderType = folderShareType.Windows_share;
                if (isAnID)
                {
                    folderType = folderinfo.userfoldershareType;
                }
                else if (pApp.appSettings.UsersActive &&
                    currentUser.useNetworkFolder)
                {
                    folderType = currentUser.userfoldershareType;
                }
                else
                {
                    folderType = pApp.appSettings.defaultFoldershareType;
                }

                // Without credentials for this destination, nothing is sent.
                if (cred != null)
                {
                    if (folderType == folderShareType.Windows_share)
                    {
                        SendFileWindowSharewithCredentials(cred,actualLastScan,toFileName, serverPath, saveNew);
                    }
                    else
                    {
                        SendFileFTPwithCredentials(cred, folderType, actualLastScan, networkServer, networkFolder, toFileName, saveNew);
                        // Only for FTP, and only when both XML info saving and users are on, the
                        // XML written for the scan file path is also uploaded, using the path that
                        // SendXMLScanInfo returns.
                        if (pApp.appSettings.saveUserXMLInfo && pApp.appSettings.UsersActive)
                        {
                            string fromFile = pApp.GetScanFilePath();
                            string destFilePath = SendXMLScanInfo(fromFile);
                            string newFilename = Path.GetFileName(fromFile);
                            SendFileFTPwithCredentials(cred, folderType, destFilePath, networkServer, networkFolder, newFilename, saveNew);
                        }
                    }
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            App pApp = (App)Application.Current;
            var reviewPreset = pApp.GetCurrentPreset();

            List<string> destinationList = new List<string>();

            // A non-empty multiple-destination list takes the place of the preset's single scan
            // folder.
            if (pApp.multipleDestiantionScanToFileList.Count > 0)
            {
                destinationList.AddRange(pApp.multipleDestiantionScanToFileList);
            }
            else
            {
                destinationList.Add(reviewPreset.scanFolder);
            }

            // Copies run off the UI thread; the window closes after every destination has been
            // tried. Each destination is checked on its own, so of several destinations only the
            // network ones are sent here.
            Thread workerThread = new Thread(() =>
            {
                    foreach (string temp in destinationList)
                    {
                        if (pApp.IsSavePathaNetworkFolder(temp))
                        {
                            SendFileToServer(temp);
                        }
                    }
                    // Invoke runs Close on the app's UI thread, which owns this window, rather
                    // than on the worker thread. The worker waits until Close has run.
                    pApp.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                      delegate
                      {
                          Close();
                      }));
                
            });
            workerThread.Start();
        }

        /// <summary>
        /// Returns name when no file exists at that path. Otherwise it puts a counter before the
        /// extension, always built from the original name, until it finds a free path. Example: if
        /// a.pdf and a (1).pdf both exist in the folder, it tries a (1).pdf, then a (2).pdf, and
        /// returns the path of a (2).pdf.
        /// </summary>
        private string SharedFolderCheckFileNameExists(string name)
        {
            string folderName = name;
            bool bFileExisists = true;
            int count = 1;
            do {
                bFileExisists = File.Exists(folderName);
                if (bFileExisists == true) {
                    folderName = name;
                    string dirname = Path.GetDirectoryName(name);
                    string documentName = Path.GetFileNameWithoutExtension(name);
                    string filextension = Path.GetExtension(name);

                    folderName = documentName + " (" + count.ToString() + ")" + filextension;
                    folderName = Path.Combine(dirname, folderName);
                    count++;
                }
            }
            while (bFileExisists == true);
            return folderName;
        }

        /// <summary>
        /// Connects to the share, then copies the scan in one of three ways chosen by saveNew and
        /// overWriteFile. Errors are shown in a dialog rather than thrown, and SendFileToServer
        /// does not look at the returned value.
        /// </summary>
        private bool SendFileWindowSharewithCredentials(NetworkCredential cred, string tempLastScan,  string toFileName, string networkSharePath, bool saveNew)
        {

            App pApp = (App)Application.Current;
            var currentUser = pApp.GetCurrentUser();

            ConnectToSharedFolder connect = new ConnectToSharedFolder();

            string outputFileName = pApp.GetServerPath(networkSharePath, toFileName);
            var reviewPreset = pApp.GetCurrentPreset();

            if (connect.Connect(networkSharePath, cred, true))
            {
                // tempFileName equals outputFileName when that path is free; otherwise it is the
                // first free numbered name.
                string tempFileName = SharedFolderCheckFileNameExists(outputFileName);
                if (saveNew == false)
                {
                    if (overWriteFile)
                    {
                        try
                        {
                            // The existing file is moved aside to the free name, the new scan is
                            // copied into its place, and only then is the moved file deleted. This
                            // way the old file is not removed before the copy has been made.
                            if (File.Exists(outputFileName))
                            {
                                File.Move(outputFileName, tempFileName);
                                File.Copy(tempLastScan, outputFileName);
                                File.Delete(tempFileName);
                                SendXMLScanInfo(outputFileName);
                            }
                            else
                            {
                                // With no existing file, tempFileName is outputFileName itself, so
                                // the scan lands under its intended name.
                                File.Copy(tempLastScan, tempFileName);
                                SendXMLScanInfo(tempFileName);
                            }
                            connect.Close();
                        }
                        catch(Exception ex)
                        {
                            BaseMessageDialog.ShowDialog(ex.Message, false, true);
                        }
                    }
                    else
                    {
                        try
                        {
                            File.Copy(tempLastScan, tempFileName);
                            SendXMLScanInfo(tempFileName);
                            connect.Close();
                            return true;
                        }
                        catch(Exception ex)
                        {
                            BaseMessageDialog.ShowDialog(ex.Message, false, true);
                            return false;
                        }
                    }
                }
                else
                {
                    // Saving a copy always uses a free name and writes no XML info.
                    try
                    {
                        File.Copy(tempLastScan, tempFileName);
                        connect.Close();
                        return true;
                    }
                    catch(Exception ex)
                    {
                        BaseMessageDialog.ShowDialog(ex.Message, false, true);
                        return false;
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Returns what SaveXMLScanInfo gives for toFile when XML saving is on, and an empty string
        /// otherwise.
        /// </summary>
        private string SendXMLScanInfo(string toFile)
        {
            App pApp = (App)Application.Current;

            if (pApp.appSettings.saveUserXMLInfo)
            {
                return pApp.SaveXMLScanInfo(toFile);
            }
            return string.Empty;
        }

        /// <summary>
        /// Lists the FTP server's current directory. An empty list, or one without the file name of
        /// name, returns name unchanged. If the name is taken, the app's numbered scan file paths
        /// for count 1, 2 and so on are tried until one has a file name that is not listed, and
        /// that full path is returned. A null list or any exception returns an empty string.
        /// </summary>
        private string FTPCheckFileNameExists(connecttoFTP ftp, string name)
        {
            App pApp = (App)Application.Current;
            ftp.KeepAlive = true; // for check only
            List<string> filelist;
            string folderName;

            try
            {
                filelist = ftp.GetFileList();
                if (filelist != null)
                {
                    if (filelist.Count == 0)
                    {
                        return name;
                    }
                    else
                    {
                        if (filelist.Contains(Path.GetFileName(name)))
                        {
                            int count = 1;
                            folderName = pApp.GetScanFilePath(count);
                            while (filelist.Contains(Path.GetFileName(folderName)))
                            {
                                count++;
                                folderName = pApp.GetScanFilePath(count);
                            }
                            return folderName;
                        }
                        else
                        {
                            return name;
                        }
                    }
                }

            }

            catch
            {
                return "";
            }

            return "";
        }


        /// <summary>
        /// Uploads the scan over FTP into currentDirectory on networkServer. SSL is used only for
        /// the FTP_ssl_share type. Returns false straight away when the connection check fails.
        /// </summary>
        private bool SendFileFTPwithCredentials(NetworkCredential cred, 
                folderShareType userfoldershareType, 
                string tempLastScan,
                string networkServer, string currentDirectory,
                string toFileName,
                bool saveACopy)
        {
            connecttoFTP ftp = new connecttoFTP();
            App pApp = (App)Application.Current;

            bool ftpsslEnabled = false;

            if (userfoldershareType == folderShareType.FTP_ssl_share)
            {
                ftpsslEnabled = true;
            }

            ftp.connect(networkServer, cred, ftpsslEnabled);
            ftp.CurrentDirectory = currentDirectory;

            if (ftp.CheckConnection(true))
            {
                string fileName = Path.GetFileName(tempLastScan);

                if (saveACopy == false)
                {
                    if (!overWriteFile)
                    {
                        fileName = FTPCheckFileNameExists(ftp, fileName);
                    }
                    else
                    {
                        // With overwrite, the existing file of the upload's name is first renamed
                        // to this fixed name so it can be deleted after the upload succeeds.
                        fileName = "Smartworks_MFP6.temp";
                    }

                    try
                    {
                        if (overWriteFile)
                        {
                            //rename file first. Then upload the file remove the renamed file if success or rename is fail
                            //delete original file - rename input file
                            ftp.RenameFile(ftp.FTPSite + ftp.CurrentDirectory + Path.GetFileName(tempLastScan), fileName);
                        }

                        // Reverses the KeepAlive = true that the name check sets, before the
                        // upload runs.
                        ftp.KeepAlive = false;
                        FileInfo ftpfile = new FileInfo(tempLastScan);
                        // The upload takes its name from the local file, so without overwrite the
                        // scan is copied locally under the free name worked out above first.
                        if (!overWriteFile && Path.GetFileName(fileName) != ftpfile.Name)
                        {
                            ftpfile = ftpfile.CopyTo(Path.Combine(ftpfile.DirectoryName, Path.GetFileName(fileName)), true);
                        }

                        bool reply = ftp.UploadFile2(ftpfile);
                        // The renamed old file is deleted only when the upload reports success.
                        // Otherwise it stays on the server under the temporary name.
                        if ((overWriteFile == true) & (reply == true))
                        {
                            ftp.DeleteFile(fileName);
                        }

                        return reply;
                    }
                    catch
                    {
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        // Saving a copy starts from the app's scan file path for index 0, gets a
                        // free remote name for it, and keeps only the file name part.
                        fileName = pApp.GetScanFilePath(0);
                        fileName = FTPCheckFileNameExists(ftp, fileName);
                        fileName = Path.GetFileName(fileName);

                        // The copy is made beside the local scan. Example: a scan x.pdf in folder
                        // t with free name y.pdf is copied to t\y.pdf, and y.pdf is uploaded.
                        // File.Copy does not overwrite, so an existing local y.pdf throws; the
                        // catch below shows the error and returns false.
                        string tempFileLocation = Path.GetDirectoryName(tempLastScan) + "\\" + fileName;
                        if (tempLastScan != tempFileLocation)
                        {
                            File.Copy(tempLastScan,tempFileLocation);
                        }

                        FileInfo ftpfile = new FileInfo(tempFileLocation);

                        if (ftp.UploadFile2(ftpfile))
                        {
                            return true;
                        }
                        return false;
                    }
                    catch (Exception ex)
                    {
                        BaseMessageDialog.ShowDialog(ex.ToString(), false, true);
                        return false;
                    }
                }

            }
            else
            {
                return false;
            }

        }

    }
}

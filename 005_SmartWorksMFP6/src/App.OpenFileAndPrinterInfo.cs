/*
 * Lets the user pick an image file from a USB stick, a local folder, a Windows share or an FTP
 * server, and keeps the state of the currently selected printer. The open-file path chooses its
 * source from the user level and the app settings, and hands back a local file path. Network files
 * are first copied into a temp folder under settingsFolder, and that copy's path is recorded in
 * lastScanFilePath. The printer side loads and saves currentPrinterInfo as XML and selects a
 * spooler by name or list index. It starts a printer search on a new thread and, when a status
 * change reports the printer found, refreshes capabilities, MAC address, per-printer job info from
 * a .pmac file and accounting, in that order. Timers are stopped while modal dialogs are open and
 * most return paths restart them.
 */
#pragma warning disable 1591
using System;
using System.ComponentModel.Design;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Net;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows;
using TELSALIA.Logic.TaskWrapper.File;
using System.Diagnostics;
using System.DirectoryServices.Protocols;
using Microsoft.Win32;
using System.Xml.Serialization;
using PdfSharp.Pdf;
using SmartWorks_MFP6.Views;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6
{
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Returns true with filename set when a file was chosen, and false on cancel or failure.
        /// Sources are tried in a fixed order: a USB stick, then the user's folder list, then the
        /// user's own scan folder settings, and finally the app default scan folder. For example,
        /// with no stick present, users inactive and allowFolderSelectionNoUsers false, restricted
        /// stays true and useScanFolderInfo decides the branch.
        /// </summary>
        public bool OpenImageDia(out string filename)
        {
            filename = "";
            // Timers stay stopped while any picker is open; the branches below call TimersStart
            // before they return, apart from the ones that delegate to OpenImageDiaLocal, which
            // restarts them itself.
            TimersStop();

            // A present USB stick takes precedence over every folder setting, and the picker opens
            // at usbDriveStr.
            if (usbStickAvailble)
            {
                USBFileOpen dlg = new USBFileOpen(usbDriveStr, null);

                // Process open file dialog box results
                bool? result = dlg.ShowDialog();
                // A null or false dialog result is treated the same as a cancel.
                if (result.HasValue)
                {
                    if (result == true)
                    {
                        filename = dlg.GetSelectedFilePath();
                        TimersStart();
                        return true;
                    }
                    else
                    {
                        TimersStart();
                        return false;
                    }
                }
                else
                {
                    TimersStart();
                    return false;
                }
            }
            else
            {
                // restricted starts true, so when no folder list is shown the code drops into the
                // user and default scan folder branch below; pathStr only gets a value from the
                // list dialog.
                string pathStr = "";
                bool restricted = true;
                bool allowFolderSelection = false;

                // With users active, administrators get no folder list here, while power users and
                // users get one only when their own setting flag is on; without users,
                // allowFolderSelectionNoUsers alone decides.
                if (appSettings.UsersActive)
                  {
                    switch (currentUser.userLevel)
                    {
                        case UserLevel.Administrator:
                            allowFolderSelection = false;
                            break;
                        case UserLevel.PowerUser:
                            if (appSettings.allowFolderSelectionForPowerUsers)
                            {
                                allowFolderSelection = true;
                            }
                            break;
                        case UserLevel.User:
                            if (appSettings.allowFolderSelectionForUsers)
                            {
                                allowFolderSelection = true;
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                { 
                  if(appSettings.allowFolderSelectionNoUsers) {
                       allowFolderSelection = true;
                  }
                }

                // Even when it is allowed, an empty userFolders list switches selection off, so
                // the list dialog is only opened when it has entries to show.
                if(allowFolderSelection && currentUser.userFolders.Count <= 0) {
                       allowFolderSelection = false;
                }

                if (allowFolderSelection)
                {
                    TimersStop();

                    UserFolderListSelectionDia lsDlg = new UserFolderListSelectionDia();

                    // Process open file dialog box results
                    bool? result = lsDlg.ShowDialog();
                    if (result.HasValue)
                    {
                        if (result == true)
                        {
                            // GetFolderInfo returns the chosen folder id in pathStr and whether it
                            // is restricted; a restricted choice still leads to the scan folder
                            // branch further down.
                            lsDlg.GetFolderInfo(out pathStr, out restricted);
                        }
                        else
                        {
                            TimersStart();
                            return false;
                        }
                    }
                    else
                    {
                        TimersStart();
                        return false;
                    }

                }

              

                // An unrestricted choice treats pathStr as a folder id, looks it up in the current
                // user's folders and makes it the preset's scan folder.
                if (!restricted)
                {
                    UsersFolderItem folderInfo = GetUserFolderFromID(pathStr);
                    // If the id is not found, no dialog is shown and the method reaches the return
                    // false after this block.
                    if(folderInfo != null) {
                        currentPreset.scanFolder = folderInfo.id;

                        // A Windows share goes through the share picker with credentials built
                        // from the stored name, the decrypted password and the domain; every other
                        // share type is handled as FTP, with SSL only for FTP_ssl_share.
                        if (folderInfo.isNetworkFolder)
                        {
                            if (folderInfo.userfoldershareType == folderShareType.Windows_share)
                            {
                                bool result = SelectedAndCopyFileFromServer(out filename,GetServerPath(folderInfo.networkServer,folderInfo.folderName),MakeNetworkCredentials(folderInfo.userCredenatialsName, SecString.Decrypt(folderInfo.userCredentialsPasswordSec), folderInfo.userCredentialsDomain));
                                TimersStart();
                                return result;
                            }
                            else
                            {
                                bool useSSl = false;
                                if (folderInfo.userfoldershareType == folderShareType.FTP_ssl_share)
                                {
                                    useSSl = true;
                                }
                                
                                NetworkCredential creds = MakeNetworkCredentials(folderInfo.userCredenatialsName, SecString.Decrypt(folderInfo.userCredentialsPasswordSec), folderInfo.userCredentialsDomain);

                                bool result = SelectAndCopyFileFromFTPServer(out filename, folderInfo.networkServer, folderInfo.folderName, creds, useSSl);

                                TimersStart();
                                return result;
                            }
                        }
                        else
                        {

                            // When local browsing is allowed, the system file dialog is used
                            // instead and the folder's own path is not passed to it.
                            if (appSettings.allowLocalFolderBrowsing)
                            {
                                return OpenImageDiaLocal(out filename);
                            }
                            else
                            {
                                // Otherwise the restricted picker opens at the folder's
                                // folderName.
                                USBFileOpen opdlg = new USBFileOpen(folderInfo.folderName, null);

                                // Process open file dialog box results
                                bool? opresult = opdlg.ShowDialog();
                                if (opresult.HasValue && opresult == true)
                                {
                                    filename = opdlg.GetSelectedFilePath();
                                    TimersStart();
                                    return true;
                                }
                                else
                                {
                                    TimersStart();
                                    return false;
                                }

                            }

                        }
                    }
                    return false;

                }
                else
                {
                    // useScanFolderInfo selects the per-user scan settings; without it the
                    // app-wide default scan folder is used.
                    if (currentUser.useScanFolderInfo)
                    {
                        if (currentUser.useNetworkFolder)
                        {
                            if (currentUser.userfoldershareType == folderShareType.Windows_share)
                            {
                                bool result = SelectedAndCopyFileFromServer(out filename, GetServerPath(currentUser.networkServer, currentUser.baseNetworkFolder), MakeNetworkCredentials(currentUser.userCredenatialsName, SecString.Decrypt(currentUser.userCredentialsPasswordSec), currentUser.userCredentialsDomain));
                                TimersStart();
                                return result;
                            }
                            else
                            {
                                bool useSSl = false;
                                if (currentUser.userfoldershareType == folderShareType.FTP_ssl_share)
                                {
                                    useSSl = true;
                                }
                                NetworkCredential creds = MakeNetworkCredentials(currentUser.userCredenatialsName, SecString.Decrypt(currentUser.userCredentialsPasswordSec), currentUser.userCredentialsDomain);
                                // For FTP the per-user networkScanFolder is opened, while the
                                // Windows share case above combines the server with
                                // baseNetworkFolder.
                                bool result = SelectAndCopyFileFromFTPServer(out filename, currentUser.networkServer, currentUser.networkScanFolder, creds,useSSl);

                                TimersStart();
                                return result;
                            }
                        }
                        else
                        {
                            if(appSettings.allowLocalFolderBrowsing)
                            {
                                return OpenImageDiaLocal(out filename);
                            }
                            else
                            {
                                // The picker opens at restrictedScanFolder unless the user's
                                // scanFolder contains that path and exists. For example, with
                                // restrictedScanFolder R and an existing scanFolder R\Sub, it
                                // opens at R\Sub; a scanFolder outside R opens at R.
                                string initDir = restrictedScanFolder;
                                if (currentUser.scanFolder.Contains(restrictedScanFolder) && System.IO.Directory.Exists(currentUser.scanFolder))
                                {
                                    initDir = currentUser.scanFolder;
                                }
                                USBFileOpen openTifDlg = new USBFileOpen(initDir, null);

                                // Process open file dialog box results
                                bool? tifResult = openTifDlg.ShowDialog();
                                if (tifResult.HasValue && tifResult == true)
                                {
                                    filename = openTifDlg.GetSelectedFilePath();
                                    TimersStart();
                                    return true;
                                }
                                else
                                {
                                    TimersStart();
                                    return false;
                                }
                            }
                        }
                    }
                    else
                    {


                        // For a local default folder, restrictedScanFolder is used when
                        // defaultScanFolder does not exist, and OpenImageDiaLocal decides between
                        // the system dialog and the restricted picker.
                        if(!appSettings.isDefaultScanFolderNetwork)
                        {
                            string restStr = restrictedScanFolder;
                            if (System.IO.Directory.Exists(appSettings.defaultScanFolder))
                            {
                                restStr = appSettings.defaultScanFolder;
                            }
                          return OpenImageDiaLocal(out filename, restStr);
                        }
                        else 
                        {
                            // A network default is handled only for a Windows share or either FTP
                            // type; any other share type returns false without showing a dialog.
                            if (appSettings.defaultFoldershareType == folderShareType.Windows_share)
                            {
                                string selectedServeerPath = GetServerPath(appSettings.defaultNetworkServer, appSettings.defaultNetworkScanFolder);
                                bool result = SelectedAndCopyFileFromServer(out filename, selectedServeerPath, MakeNetworkCredentials(appSettings.defaultUserCredenatialsName, SecString.Decrypt(appSettings.defaultUserCredentialsPasswordSec), appSettings.defaultUserCredentialsDomain));
                                TimersStart();
                                return result;


                            }
                            else if (appSettings.defaultFoldershareType == folderShareType.FTP_share || appSettings.defaultFoldershareType == folderShareType.FTP_ssl_share)
                            {
                                bool useSSl = false;
                                if (appSettings.defaultFoldershareType == folderShareType.FTP_ssl_share)
                                {
                                    useSSl = true;
                                }
                                NetworkCredential creds = MakeNetworkCredentials(appSettings.defaultUserCredenatialsName, SecString.Decrypt(appSettings.defaultUserCredentialsPasswordSec), appSettings.defaultUserCredentialsDomain);
                                bool result = SelectAndCopyFileFromFTPServer(out filename, appSettings.defaultNetworkServer, appSettings.defaultNetworkScanFolder, creds, useSSl);
                                TimersStart();
                                return result;

                            }

                            TimersStart();
                            return false;
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Normalisation files live in the same folder as the settings.
        /// </summary>
        internal string GetFadgiNormalisationFolder()
        {
            return GetSettingsFolder();
        }

        /// <summary>
        /// Searches the user returned by GetCurrentUser rather than the currentUser field, and the
        /// local variable hides that field inside this method. The first folder with a matching id
        /// wins, and null comes back when there is no user or no match.
        /// </summary>
        UsersFolderItem GetUserFolderFromID(string idStr)
        {
            User currentUser = GetCurrentUser();
            if (currentUser != null) {
                foreach (UsersFolderItem item in currentUser.userFolders) {
                    if (item.id == idStr) {
                        return item;
                    }
                }
            }
            
            return null;
        
        }


        /// <summary>
        /// Shows the FTP picker and, on OK, downloads the chosen file into settingsFolder\temp\ and
        /// returns that local path in filename. actualScanPath keeps the remote path. Cancel, a
        /// temp-folder failure or a download exception all return false, and errors are shown in a
        /// message dialog.
        /// </summary>
        bool SelectAndCopyFileFromFTPServer(out string filename,string server,string folder, NetworkCredential creds, bool useSSL) 
        { 
                filename = "";

                    FtpFileSelection dlg = new FtpFileSelection(server,folder, creds, useSSL);

                    // Process open file dialog box results
                    bool? result = dlg.ShowDialog();
                    if (result.HasValue && result == true)
                    {
                        string filepathStr = dlg.GetSelectedFilePath();

                        actualScanPath = filepathStr;
                        string onlyFilenameStr = dlg.GetSelectedFileName();

                        // With a single argument Path.Combine only returns the concatenated
                        // string, so the trailing backslash stays: a settingsFolder of C:\S gives
                        // C:\S\temp\.
                        string tempPathStr = Path.Combine(settingsFolder + "\\temp\\");
                        try
                        {
                            System.IO.Directory.CreateDirectory(tempPathStr);
                        }
                        catch (Exception e)
                        {
                            SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(e.Message, false, true);                            

                            // Only this failure path restarts the timers inside the method; the
                            // callers call TimersStart again after it returns.
                            TimersStart();

                            return false;
                        }
                        // The temp copy is named after the remote file alone, so picking the same
                        // name from two different folders reuses one temp path.
                        lastScanFilePath = Path.Combine(tempPathStr, onlyFilenameStr);
                        try
                        {
                            // An older copy is removed first; errors while deleting are ignored.
                            if (File.Exists(lastScanFilePath))
                            {
                                File.Delete(lastScanFilePath);
                            }
                        }
                        catch
                        {

                        }
                        try
                        {

                            // The download opens its own connection and must set CurrentDirectory
                            // to folder before GetFile, because the file is fetched by its bare
                            // name.
                            connecttoFTP ftp = new connecttoFTP();
                            ftp.connect(server, creds, useSSL);
                            ftp.CurrentDirectory = folder;
                            ftp.GetFile(onlyFilenameStr, lastScanFilePath);
                            filename = lastScanFilePath;
                            return true;



                        }
                        catch (Exception e)
                        {
                            // Any connect or download error is shown to the user and the method
                            // falls through to return false.
                            BaseMessageDialog.ShowDialog(e.Message, false, true);                            
                        }


                    }

                    return false;

                }


 



        /// <summary>
        /// Follows the same flow as the FTP version, but for a Windows share: the share picker,
        /// then a File.Copy from the share path into settingsFolder\temp\. It returns true only
        /// after the copy succeeds.
        /// </summary>
        bool SelectedAndCopyFileFromServer(out string filename, string serverbasePath, NetworkCredential cred)
        {
                filename = "";

                    ServerFileSelection dlg = new ServerFileSelection(serverbasePath,cred);

                    // Process open file dialog box results
                    bool? result = dlg.ShowDialog();
                    if (result.HasValue && result == true)
                    {
                        string filepathStr = dlg.GetSelectedFilePath();

                        // actualScanPath holds the share-side path and is the source of the copy
                        // below.
                        actualScanPath = filepathStr;
                        string onlyFilenameStr = dlg.GetSelectedFileName();

                        string tempPathStr = Path.Combine(settingsFolder + "\\temp\\");
                        try
                        {
                            System.IO.Directory.CreateDirectory(tempPathStr);
                        }
                        catch (Exception e)
                        {
                            SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(e.Message, false, true);                            

                            TimersStart();

                            return false;
                        }
                        lastScanFilePath = Path.Combine(tempPathStr, onlyFilenameStr);
                        try
                        {
                            if (File.Exists(lastScanFilePath))
                            {
                                File.Delete(lastScanFilePath);
                            }
                        }
                        catch
                        {

                        }
                        try
                        {

                            // The dialog released the share on OK: it is connected again with the
                            // chosen credentials for the copy.
                            new ConnectToSharedFolder().Connect(serverbasePath, cred, true);
                            // File.Copy without the overwrite flag throws if the target already
                            // exists, which is why the earlier delete matters; if that delete
                            // failed, the copy error is shown and false is returned.
                            File.Copy(actualScanPath, lastScanFilePath);
                            filename = lastScanFilePath;
                            // The share copied from is released; errors while closing are ignored
                            // so a successful copy still returns true.
                            string pathStr = serverbasePath;
                            try {
                                if (!string.IsNullOrWhiteSpace(pathStr)) { 
                                   ConnectToSharedFolder.Close(pathStr);
                                }
                            }
                            catch {
                            
                            }
                                return true;



                        }
                        catch (Exception e)
                        {
                            SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(e.Message, false, true);                            
                        }


                    }

                    // Both a cancelled dialog and a failed copy restart the timers here before
                    // returning false.
                    TimersStart();

                    return false;

                }

        /// <summary>
        /// Runs in one of two modes. When local browsing is allowed, the standard Win32 dialog
        /// filtered to jpg, tif and pdf is used and initFolder is ignored. Otherwise a restricted
        /// picker starts at initFolder when it exists, or at a fixed root folder.
        /// </summary>
        public bool OpenImageDiaLocal(out string filename,string initFolder = null)
        {
            filename = "";
            if (appSettings.allowLocalFolderBrowsing)
            {
                // Show open file dialog box
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.DefaultExt = ".tif;*.jpg;*.tif;*.pdf";
                // The filter has a single entry whose label comes from the localized ImageString
                // resource, followed by the three patterns.
                dlg.Filter = SmartWorks_MFP6.Properties.Resources.ImageString + " (*.jpg;*.tif;*.pdf)|*.jpg;*.tif;*.pdf";

                // Show open file dialog box
                TimersStop();
                // The timers are stopped only while this dialog is open and are restarted before
                // the result is examined, so callers that return this result directly already have
                // running timers.
                bool? result = dlg.ShowDialog();
                TimersStart();
                if (!result.HasValue)
                {
                    return false;
                }
                else
                {

                    // filename is set only when the dialog returns true; on cancel it stays empty.
                    if (result == true)
                    {
                        filename = dlg.FileName;
                    }
                    return (bool)result;
                }
            }
            else
            {
				string initDir = "D:\\MFP\\";
                string startDir = initDir;
                bool useInit = true;
                // initFolder replaces the fixed root only when it is non-blank and the directory
                // exists.
                if (!string.IsNullOrWhiteSpace(initFolder) && System.IO.Directory.Exists(initFolder))
                {
                    useInit = false;
                    startDir = initFolder;
                }

                if (useInit)
                {
                    if (currentPreset.scanFolder == "D:\\MFP\\" + SmartWorks_MFP6.Properties.Resources.ScanString)
                    {

                        startDir = "D:\\MFP\\";

                    }

                }
                // With a local default scan folder, the restricted picker opens at startDir;
                // filename takes whatever GetSelectedFilePath reports before the result is
                // checked.
                if (!appSettings.isDefaultScanFolderNetwork)
                {
                    USBFileOpen dlg = new USBFileOpen(startDir, null);

                    // Process open file dialog box results
                    bool? result = dlg.ShowDialog();
                    filename = dlg.GetSelectedFilePath();
                    if (!result.HasValue)
                    {
                        return false;
                    }
                    else
                    {

                        return  result.Value ;
                    }
                }
                else
                {
                    // With a network default, the share picker opens at the fixed root with the
                    // credentials from GetUserNetworkCredentials(null); its dialog result is not
                    // used, filename is read from it and the method returns false.
                    ServerFileSelection sdlg = new ServerFileSelection(initDir,GetUserNetworkCredentials(null));
                    sdlg.ShowDialog();
                    filename = sdlg.GetSelectedFilePath();
                    return false;
                }

            }

        }

        /// <summary>
        /// Directory.CreateDirectory succeeds without change when the folder already exists.
        /// Inherited rules are optional, and on embedded systems the mfpuser account gets full
        /// control. Every exception is swallowed, so a caller that needs the folder must check that
        /// it exists.
        /// </summary>
        internal void CreateFolder(string newPath, bool inheritPermissions)
        {
            try
            {
                System.IO.Directory.CreateDirectory(newPath);
                if (inheritPermissions)
                {
                    ShareLocalFolder.FolderInheritRules(newPath);
                }
                if (isEmbedded)
                {
                    ShareLocalFolder.AddUsersAccessRule(newPath,"mfpuser", FileSystemRights.FullControl);
                
                }
            }
            catch
            {

            }

        }
        /// <summary>
        /// Maps internal file types onto the output format. Every PDF variant (multi-page, PDF/A,
        /// encrypted) collapses to PDF, and TIFF, MTIFF and RAW_TIF become TIFF. Any unlisted type
        /// keeps the PDF default, while MTIFF, for example, gives TIFF.
        /// </summary>
        public FileFormatType GetGSFileType(InternalFileType ft)
        {
            FileFormatType retType = FileFormatType.PDF;
            switch (ft)
            {
                case InternalFileType.JPG:
                    retType = FileFormatType.JPG;
                    break;
                case InternalFileType.DWF:
                    retType = FileFormatType.DWF;
                    break;
                case InternalFileType.PDF:
                case InternalFileType.MPDF:
                case InternalFileType.PDFA:
                case InternalFileType.PDFEnc:
                case InternalFileType.MPDFEnc:
                    retType = FileFormatType.PDF;
                    break;
                case InternalFileType.TIFF:
                case InternalFileType.MTIFF:
                    retType = FileFormatType.TIFF;
                    break;
                case InternalFileType.RAW_TIF:
                    retType = FileFormatType.TIFF;
                    break;
                default:
                    break;
            }
            return retType;
        }

        public string GetOpenFilePath()
        {
            return openFilename; 
        }
        /// <summary>
        /// The path and its document info are read together from the same pair of fields, so they
        /// describe the same open file.
        /// </summary>
        public void GetOpenFileInfo(out string filePath, out FileDocumentInfo info)
        {
            filePath = openFilename;
            info = openFileInfo;

        }

        public PrinterInfo GetCurrentPrinterInfo()
        {
            return currentPrinterInfo;
        }
        /// <summary>
        /// Replaces the printer info with an empty instance and announces NO_PRINTER_SET;
        /// InvokePrinterStatusChange blocks until the handler on the dispatcher has run.
        /// </summary>
        public void ResetPrinterInfo()
        {
            currentPrinterInfo = new PrinterInfo();
            InvokePrinterStatusChange(PRINTERSTATUS.NO_PRINTER_SET, PRINTERSTATUS_DETAIL.PRINTER_STATUS_DETAIL_NONE);
        }
        /// <summary>
        /// Any failure, such as a missing file or unreadable XML, leaves an empty PrinterInfo and
        /// returns false. hasBeenSeen is cleared in both cases, so a loaded printer counts as
        /// unseen until a status change reports it found or online.
        /// </summary>
        bool LoadCurrentPrinterInfo()
        {
            string printerInfoPath = Path.Combine(settingsFolder, "printerInfo.xml");
            bool result = false;
            try
            {
                XmlSerializer xmlser = new XmlSerializer(typeof(PrinterInfo));
                using (System.IO.FileStream outFile = System.IO.File.Open(printerInfoPath, System.IO.FileMode.Open))
                {
                    currentPrinterInfo = (PrinterInfo)xmlser.Deserialize(outFile);
                    result = true;
                }
            }
            catch
            {
                currentPrinterInfo = new PrinterInfo();
                result = false;
            }
            currentPrinterInfo.hasBeenSeen = false;
            return result;


        }
        /// <summary>
        /// Writes only when a spooler name is set; FileMode.Create truncates an existing file.
        /// Exceptions are not caught here and reach the caller.
        /// </summary>
        void SaveCurrentPrinterInfo()
        {
            string saveFileDirectory = Path.Combine(settingsFolder, "printerInfo.xml");
            if (currentPrinterInfo.spoolerName != "")
            {
                XmlSerializer xmlser = new XmlSerializer(typeof(PrinterInfo));
                using (System.IO.FileStream outFile = System.IO.File.Open(saveFileDirectory, System.IO.FileMode.Create))
                {
                    xmlser.Serialize(outFile, currentPrinterInfo);
                    outFile.Flush();
                }
            }
        }
        /// <summary>
        /// Stops the printer timer, sets the spooler name and clears hasBeenSeen. With search, it
        /// walks the valid driver list, fills the info from the first entry whose printer name
        /// equals spoolerName exactly and tells Switcher, then starts a search whether or not a
        /// match was found. Without search, only the name and the flag change.
        /// </summary>
        public void SetPrinterSpooler(string spoolerName, bool search = false)
        {
            SWLog.WriteEntry(SWlogPath , "SetPrinterSpooler");

            PrinterTimerStop();
            if (taltaDor.isGettingPrinterStatus)
            {
                // A single 500 ms pause gives an in-flight status query time to finish; the flag
                // is not checked again afterwards.
                Thread.Sleep(500);
            }

            currentPrinterInfo.spoolerName = spoolerName;
            currentPrinterInfo.hasBeenSeen = false;

            if (search)
            {
                int printerNum = TaltaDor.MfpPrinter_GetNoOfValidWindowsDrivers(this.IsTX1300Version());
                for (int k = 0; k < printerNum; k++)
                {

                    // Each buffer's capacity is passed to MfpPrinter_GetInfo next to it (300, 50,
                    // 50, 10), so the numbers in the call must stay in step with these
                    // allocations.
                    StringBuilder printerName = new StringBuilder(300);
                    bool defaultPrinter;
                    StringBuilder portName = new StringBuilder(50);
                    StringBuilder driverName = new StringBuilder(50);
                    StringBuilder envName = new StringBuilder(10);
                    bool remote, shared, local, mine;

                    if (TaltaDor.MfpPrinter_GetInfo(this.IsTX1300Version(), k, printerName, 300, driverName, 50, envName, 10, out defaultPrinter, portName, 50, out remote, out shared, out local, out mine) == true)
                    {
                        if (printerName.ToString() == spoolerName)
                        {
                            taltaDor.SetPrinterInfo(k, currentPrinterInfo);
                            Switcher.SetPrinterName(currentPrinterInfo.spoolerName);
                            break;
                        }
                    }
                }

                BeginPrinterSearch();
            }


        }
        /// <summary>
        /// Fills the printer info from the driver list entry at listNumber; Switcher is told the
        /// new name only when SetPrinterInfo reports success. A search is started by default.
        /// </summary>
        public void SetPrinterSpooler(int listNumber, bool searchForPrinter = true)
        {
            currentPrinterInfo.hasBeenSeen = false;
            if (taltaDor.SetPrinterInfo(listNumber, currentPrinterInfo))
            {
                Switcher.SetPrinterName(currentPrinterInfo.spoolerName);
            }
            if (searchForPrinter)
            {
                BeginPrinterSearch();
            }


        }
        /// <summary>
        /// Keeps the requested purpose only if the current printer supports it, and anything else
        /// falls back to Photo. For example, CAD requested with supportsCad false gives Photo, and
        /// any string other than Fluorescence or CAD also gives Photo.
        /// </summary>
        string CheckPrinterSupportForPrintPurpose(string uiprintPurposeStr)
        {
            if ((uiprintPurposeStr == SmartWorks_MFP6.Properties.Resources.FluorescenceString) && currentPrinterInfo.supportsFluorescence)
            {
                return SmartWorks_MFP6.Properties.Resources.FluorescenceString;

            }
            if ((uiprintPurposeStr == SmartWorks_MFP6.Properties.Resources.CADString) && currentPrinterInfo.supportsCad)
            {
                return SmartWorks_MFP6.Properties.Resources.CADString;

            }
            return SmartWorks_MFP6.Properties.Resources.PhotoString;
        }
        /// <summary>
        /// Same rule as the string overload, applied to the enum values.
        /// </summary>
        public IVEC_PRINT_PURPOSE CheckPrinterSupportForPrintPurpose(IVEC_PRINT_PURPOSE pp)
        {
            if ((pp == IVEC_PRINT_PURPOSE.IVEC_PP_FLUORESCENCE) && currentPrinterInfo.supportsFluorescence)
            {
                return IVEC_PRINT_PURPOSE.IVEC_PP_FLUORESCENCE;

            }
            if ((pp == IVEC_PRINT_PURPOSE.IVEC_PP_CAD) && currentPrinterInfo.supportsCad)
            {
                return IVEC_PRINT_PURPOSE.IVEC_PP_CAD;

            }
            return IVEC_PRINT_PURPOSE.IVEC_PP_PHOTO;
        }
        /// <summary>
        /// Sets and announces SEARCHING_FOR_PRINTER on the calling thread, stops the printer timer
        /// and runs SearchForPrinter on a new thread; the thread is not kept or joined, so the
        /// method returns at once.
        /// </summary>
        void BeginPrinterSearch()
        {
            printerStatus.SetPrinterStatus(PRINTERSTATUS.SEARCHING_FOR_PRINTER, PRINTERSTATUS_DETAIL.PRINTER_STATUS_DETAIL_NONE);
            OnChangePrinterStatus?.Invoke(printerStatus.currentPrinterStatus, PRINTERSTATUS_DETAIL.PRINTER_STATUS_DETAIL_NONE);
            PrinterTimerStop();
            Thread t1 = new Thread(() => taltaDor.SearchForPrinter(currentPrinterInfo, false));
            SWLog.WriteEntry(SWlogPath, "BeginPrinterSearch", true);
            t1.Start();

        }




        public void InvokePrinterStatusChange(PRINTERSTATUS status, PRINTERSTATUS_DETAIL detail, int printerErrorCode = 0)
        {
            PrinterStatusChange del = new PrinterStatusChange(this.OnPrinterStatusChange);

            // BeginInvoke followed by Wait runs the handler on the dispatcher thread and blocks
            // the caller until it has finished.
            Dispatcher.BeginInvoke(new Action(() => { del(status, detail, printerErrorCode); })).Wait();
        }

        /// <summary>
        /// Records each status in printerStatus and reacts to PRINTER_FOUND and PRINTER_ON_LINE.
        /// Listeners are notified through OnChangePrinterStatus only when the status changed, or on
        /// every call while status monitoring is off.
        /// </summary>
        public void OnPrinterStatusChange(PRINTERSTATUS status, PRINTERSTATUS_DETAIL detail, int errorCode = 0)
        {
            SWLog.WriteEntry(SWlogPath, "OnPrinterStatusChange:-" + status.ToString(), true);
            printerStatus.SetPrinterStatus(status, detail, errorCode);

            // Output tray info is refreshed only while hasBeenSeen is false; it is set true
            // further down for the same status, so this runs on the first found report after the
            // flag was cleared.
            if (!currentPrinterInfo.hasBeenSeen && status == PRINTERSTATUS.PRINTER_FOUND)
            {
                currentPrinterInfo.printerHasOutputTrays = TaltaDor.MfpPrinter_UpdateOutputTrayInfo();
            }

            if (status == PRINTERSTATUS.PRINTER_FOUND)
            {
                // The lock allowance is reset before it is checked again, so the new check starts
                // from a clean state for the found printer.
                ResetPrinterLockAllowance();
                CheckPrinterLockAllowance();
            }

            if (status == PRINTERSTATUS.PRINTER_ON_LINE)
            {
                SWLog.WriteEntry(SWlogPath, "PrinterStatus- OnLine");
                currentPrinterInfo.hasBeenSeen = true;
            }
            if (status == PRINTERSTATUS.PRINTER_FOUND)
            {
                SWLog.WriteEntry(SWlogPath, "PrinterStatus - PrinterFound", true);
                PrinterTimerStop();
                this.currentPrinterInfo.hasBeenSeen = true;
                SetUsePrinterOffline(this.currentPrinterInfo.spoolerName, false);
                // A fresh PrinterMacInfo must exist before GetLastPrinterJobInfo: when no .pmac
                // file exists, it keeps these defaults; otherwise the file's contents replace it.
                this.printerMacInfo = new PrinterMacInfo();

                // The capability, MAC, job and accounting queries run in order on the dispatcher
                // thread, and the printer timer is restarted only after all of them finish.
                this.Dispatcher.Invoke((Action)(() =>
                {
                    currentPrinterInfo.hasRemoveMediaFunction = TaltaDor.MfpPrinter_HasRemoveMediaFunction();
                    currentPrinterInfo.hasStorage = TaltaDor.MfpPrinter_HasStorage();
                    SWLog.WriteEntry(SWlogPath, "StartRetrieveMacAddress");
                    // Job info and accounting depend on the MAC address, because the .pmac path is
                    // built from it, so they are skipped when it cannot be retrieved.
                    if (taltaDor.RetrieveMacAddress(currentPrinterInfo))
                    {
                        if (SWLog.enbleLogging)
                        {
                            SWLog.WriteEntry(SWlogPath, currentPrinterInfo.spoolerName, true);
                            SWLog.WriteEntry(SWlogPath, currentPrinterInfo.macAddress);
                            SWLog.WriteEntry(SWlogPath, "Start-  GetLastPrinterJobInfo", true);
                        }
                        GetLastPrinterJobInfo(this.currentPrinterInfo);
                        if (SWLog.enbleLogging)
                        {
                            SWLog.WriteEntry(SWlogPath, "Last RevievedNumber-" + this.printerMacInfo.lastRetrievedJobNumber, true);
                        }
                        if (SWLog.enbleLogging)
                        {
                            SWLog.WriteEntry(SWlogPath, "Start- UpdatePrinterAccountingInfo", true);
                        }

                        UpdatePrinterAccountingInfo();
                        if (SWLog.enbleLogging)
                        {
                            SWLog.WriteEntry(SWlogPath, "Complete- UpdatePrinterAccountingInfo Last-" + this.printerMacInfo.lastRetrievedJobNumber, true);
                        }
                    }
                    SWLog.WriteEntry(SWlogPath, "UpdatePrinterData", true);
                    this.taltaDor.UpdatePrinterData(this.currentPrinterInfo, canonLang);
                    // numPrinterBins is copied after UpdatePrinterData, so it reflects the
                    // refreshed printer data.
                    this.numPrinterBins = this.currentPrinterInfo.numPrinterBins;
                    SWLog.WriteEntry(SWlogPath, "AquireIvecInkInfo", true);
                    TaltaDor.MfpPrinter_AquireIvecInkInfo();
                }));
                PrinterTimerStart();

            }
            if (printerStatus.HasChanged() || !appSettings.printerStatusMonitoring)
            {
                OnChangePrinterStatus?.Invoke(status, detail, errorCode);
            }
            // With monitoring off, a found printer gets a single online check here instead of
            // periodic status polling.
            if (status == PRINTERSTATUS.PRINTER_FOUND && !appSettings.printerStatusMonitoring)
            {
                IsPrinterOnline();

            }
        }




        /// <summary>
        /// Runs the error query on the UI thread through Dispatcher.Invoke and blocks the caller
        /// until it completes; the job buffer holds up to 50 characters.
        /// </summary>
        void UpdateErrorInfo()
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                StringBuilder job = new StringBuilder(50);
                int deviceStatus = 0;
                int result;
                TaltaDor.MfpPrinter_GetPrinterErrorInfo(out deviceStatus, out result, job, 50);
            }
            ));
        }


        /// <summary>
        /// Writes the printerMacInfo field, not the parameter, to
        /// printersFolder\&lt;mac&gt;\&lt;mac&gt;.pmac with the colons removed. For example, the
        /// MAC 00:11:22:33:44:55 gives the folder 001122334455 and the file 001122334455.pmac. It
        /// returns false when the write fails.
        /// </summary>
        bool SaveLastPrinterInfo(PrinterInfo printerInfo)
        {
            CreatePrinterMacAddressFolder(printerInfo);
            string printerSubfolderPathStr = Path.Combine(printersFolder, printerInfo.macAddress.Replace(":", ""));
            String macStr = printerInfo.macAddress.Replace(":", "");
            CreatePrinterMacAddressFolder(printerInfo);
            string digFilename = Path.Combine(printerSubfolderPathStr, macStr + ".pmac");
            try
            {
                using (System.IO.FileStream outFile = System.IO.File.Open(digFilename, System.IO.FileMode.Create))
                {

                    XmlSerializer xmlser = new XmlSerializer(typeof(PrinterMacInfo));
                    xmlser.Serialize(outFile, printerMacInfo);
                    outFile.Flush();
                }
            }
            catch
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Loads the .pmac file for the printer's MAC into printerMacInfo when it exists, and a
        /// missing file leaves the current instance untouched. On a read error only
        /// lastRetrievedJobNumber is reset to 0. The return value is true in every case.
        /// </summary>
        bool GetLastPrinterJobInfo(PrinterInfo printerInfo)
        {
            String macStr = printerInfo.macAddress.Replace(":", "");
            string printerSubfolderPathStr = Path.Combine(printersFolder, macStr);
            string digFilename = Path.Combine(printerSubfolderPathStr, macStr + ".pmac");
            try
            {

                if (File.Exists(digFilename))
                {
                    using (System.IO.FileStream outFile = System.IO.File.Open(digFilename, System.IO.FileMode.Open))
                    {

                        XmlSerializer xmlser = new XmlSerializer(typeof(PrinterMacInfo));
                        printerMacInfo = (PrinterMacInfo)xmlser.Deserialize(outFile);

                    }


                }
            }
            catch
            {
                printerMacInfo.lastRetrievedJobNumber = 0;
            }

            return true;

        }
        /// <summary>
        /// macAddress must not be null, because Replace runs before the try; only a failure to
        /// create the directory returns false.
        /// </summary>
        bool CreatePrinterMacAddressFolder(PrinterInfo printerInfo)
        {
            string macStr = printerInfo.macAddress.Replace(":", "");
            string printerSubfolderPathStr = Path.Combine(printersFolder, macStr);
            try
            {
                System.IO.Directory.CreateDirectory(printerSubfolderPathStr);
            }
            catch
            {
                return false;
            }

            return true;

        }
        /// <summary>
        /// Picks the graphic from substrings of printerType, checked in order, and the first match
        /// returns. For example, TM-250 contains TM and is listed, giving TM_PRINTER_2023, while
        /// TM-300 gives TM_PRINTER. Any type containing TA also reaches the TM switch and gets
        /// TM_PRINTER.
        /// </summary>
        public string GetPrinterGraphicName()
        {
            string retName = "PRINT";
            PrinterInfo info = GetCurrentPrinterInfo();
            if (info != null)
            {
                if (info.printerType.Contains("TX-1300"))
                {
                    retName = "TX_1300_PRINTER";
                    return retName;
                }

                if (info.printerType.Contains("TX-5130"))
                {
                    retName = "TX_1300_PRINTER";
                    return retName;
                }
                if (info.printerType.Contains("TX-3310"))
                {
                    retName = "TX_1300_PRINTER";
                    return retName;
                }
                if (info.printerType.Contains("TX-533TX-5331"))
                {
                    retName = "TX_1300_PRINTER";
                    return retName;
                }
                if (info.printerType.Contains("TX-4310"))
                {
                    retName = "TX_1300_PRINTER";
                    return retName;
                }
                if (info.printerType.Contains("TX-5430"))
                {
                    retName = "TX_1300_PRINTER";
                    return retName;
                }


                if (info.printerType.Contains("TZ-30000"))
                {
                    retName = "TZ_PRINTER";
                    return retName;
                }
                if (info.printerType.Contains("TZ-32000"))
                {
                    retName = "TZ_32000_PRINTER";
                    return retName;
                }
                // Because this check comes before the PRO and GP checks, a type containing TA or
                // TM is named here even if it also contains PRO or GP.
                if (info.printerType.Contains("TA") || info.printerType.Contains("TM"))
                {
                    switch (info.printerType)
                    {
                        case "TM-240":
                        case "TM-250":
                        case "TM-350":
                        case "TM-255":
                        case "TM-355":
                        case "TM-5250":
                        case "TM-5255":
                        case "TM-5350":
                        case "TM-5355":
                            {

                                retName = "TM_PRINTER_2023";
                            }
                            break;
                        
                        default :
                            {

                                retName = "TM_PRINTER";
                            }
                            break;
                    }
                    return retName;
                }
                if (info.printerType.Contains("PRO"))
                {
                    retName = "PRO_PRINTER";
                    return retName;
                }
                // GP types outside both lists fall through to the default PRINT.
                if (info.printerType.Contains("GP"))
                {
                    if (info.printerType == "GP-200" || info.printerType == "GP-5200" || info.printerType == "GP-300" || info.printerType == "GP-5300")
                    {
                        retName = "GP300_PRINTER";
                        return retName;
                    }
                    if (info.printerType == "GP-2000" || info.printerType == "GP-520" || info.printerType == "GP-3000" || info.printerType == "GP-530")
                    {
                        retName = "GP2000_PRINTER";
                        return retName;
                    }
                }

            }
            return retName;
        }

    }
}

/*
 * Moves this device's configuration in two directions. One direction is a per-device folder on a
 * network share, named by MAC address; the other is local files that survive a reinstall of the
 * MFP. The remote exchange writes fromController\savesettingsdata.indat with every secret blanked
 * and reads toController\savesettingsdata.outdat, merging it into appSettings, the users field and
 * the presets; both files are encrypted with the administrator's decrypted secret. Reinstall
 * support first runs PrepareForReinstate, which backs up local users and writes syssys.u,
 * sysusers.u and sharedFolders.u, and after the restart runs ReinstateSystem, which reads them
 * back using the password typed at logon. Secrets are decrypted with SecString before saving and
 * encrypted again on load, so each save method pairs with one reinstate method.
 */
using TELSALIA.Logic.TaskWrapper;
using MFPAdminInterface;
using Microsoft.Web.WebView2.Wpf;
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Windows;
using System.Xml.Serialization;

namespace SmartWorks_MFP6
{ 
    public partial class App : Application
    {
        /// <summary>
        /// get the saved settings from the server folder if possible, otherwise use the current settings
        /// </summary>
        internal int GetRemoteAdminFilesFromServer(string path, string macAddress, NetworkCredential creds)
        {

            // ok becomes true only after the whole merge inside the try has finished; every
            // earlier failure returns directly. The method returns 0 on success and -2 when the
            // share cannot be reached. It returns -1 when there is no admin, the admin has no
            // secret, there is no settings file, or any exception occurs.
            bool ok = false;

            RemoteOffSiteSettings settings = new RemoteOffSiteSettings();
            // connectToSharedFolder is a field that each call replaces, and every path out of the
            // connected branch calls Close on it before returning.
            connectToSharedFolder = new ConnectToSharedFolder();

            if (connectToSharedFolder.Connect(path, creds, false))
            {
                SendToAdminLog("GetRemoteAdminFilesFromServer - Connected");
                try
                {
                    // The admin is looked up in a fresh copy loaded from disk because its
                    // decrypted secret is the key for the settings file; the user merge further
                    // down works on the users field instead.
                    Users diskUsers = new Users();
                    LoadUsersFromDisk(diskUsers,false,true);
                    User user = diskUsers.UsersGetAdmin();
                    if (user == null)
                    {
                        connectToSharedFolder.Close();
                        SendToAdminLog("Admin not found");
                        return -1;
                    }
                    if (string.IsNullOrWhiteSpace(user.adminSecString))
                    {
                        connectToSharedFolder.Close();
                        SendToAdminLog("Admin not used");
                        return -1;
                    }

                    // Under path\macAddress, toController holds what the server sends to this
                    // device, and fromController holds what SendRemoteAdminFilesToServer writes. A
                    // missing toController file is not an error condition beyond returning -1 with
                    // a log entry.
                    string fileName = path + "\\" + macAddress + "\\toController\\savesettingsdata.outdat";
                    if (File.Exists(fileName) == false)
                    {
                        connectToSharedFolder.Close();
                        SendToAdminLog("GetRemoteAdminFilesFromServer - No Settings");
                        SendToAdminLog("---------End GetRemoteAdminFilesFromServer---------");
                        return -1;
                    }
                    // The serializer expects a RemoteOffSiteSettings document, which wraps a
                    // SaveSettings object plus the removeUsersList and removePresetList lists used
                    // below.
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(RemoteOffSiteSettings));
                    using (var stream = new FileStream(fileName, FileMode.Open))
                    {
                        using (MemoryStream decryptS = new MemoryStream())
                        {
                            
                            // The whole file is decrypted into memory and rewound, so the
                            // XmlSerializer reads from the start. A wrong key or a damaged file
                            // throws into the outer catch, which closes the share and returns -1
                            // before any setting changes.
                            EncryptStream.Decrypt( stream,  decryptS,SecString.Decrypt( user.adminSecString));

                            decryptS.Seek(0, SeekOrigin.Begin);
                            settings = (RemoteOffSiteSettings)xmlSerializer.Deserialize(decryptS);
                            if (settings != null)
                            {
                                SendToAdminLog("Got Settings From Server - OK");
                                // noUsersAdminPasswordSec always keeps the local value, so the
                                // blank value written by SendRemoteAdminFilesToServer never
                                // replaces it.
                                settings.saveSettings.allUsersSettings.noUsersAdminPasswordSec = appSettings.noUsersAdminPasswordSec;

                                string infoMailPassword;
                                // Secret fields arrive in plain form. A non-blank value is
                                // encrypted with SecString before it is stored, and a blank one
                                // keeps the local encrypted value. Uploads blank these fields, so
                                // a file the server returns without editing them leaves the local
                                // secrets unchanged.
                                if (!string.IsNullOrWhiteSpace(settings.saveSettings.allUsersSettings.InfoEmailPasswordSec))
                                {
                                    infoMailPassword = SecString.Encrypt(settings.saveSettings.allUsersSettings.InfoEmailPasswordSec);
                                }
                                else
                                {
                                    infoMailPassword = appSettings.InfoEmailPasswordSec;
                                }

                                // The share server, subfolder, domain, user name and password are
                                // always taken from local settings, so a received file cannot
                                // change how this device reaches the share. remoteManagerLANOnly
                                // is forced to false.
                                string remoteAdminFolderCredentialsPassword = appSettings.remoteAdminFolderCredentialsPasswordSec;
                                bool remoteAdminFolderCredentialsRemote = false;
                                string remoteAdminFolderCredentialsFolderServer = appSettings.remoteAdminNetworkFolderServerName;
                                string remoteAdminFolderCredentialsFolderSubDirectory = appSettings.remoteAdminNetworkFolderSubFolderName;
                                string remoteAdminFolderCredentialsName = appSettings.remoteAdminFolderCredenatialsName;
                                string remoteAdminFolderCredentialsFolderDomain = appSettings.remoteAdminFolderCredentialsFolderDomain;
                                string defaultUserCredentialsPassword = appSettings.defaultUserCredentialsPasswordSec;
                                string updateServerPassword = appSettings.updateServerCredentialsPasswordSec;


                                if (!string.IsNullOrWhiteSpace(settings.saveSettings.allUsersSettings.updateServerCredentialsPasswordSec))
                                {
                                    updateServerPassword = SecString.Encrypt(settings.saveSettings.allUsersSettings.updateServerCredentialsPasswordSec);
                                }
                                else
                                {
                                    updateServerPassword = appSettings.updateServerCredentialsPasswordSec;
                                }

                                if (!string.IsNullOrWhiteSpace(settings.saveSettings.allUsersSettings.defaultUserCredentialsPasswordSec))
                                {
                                    defaultUserCredentialsPassword = SecString.Encrypt(settings.saveSettings.allUsersSettings.defaultUserCredentialsPasswordSec);
                                }
                                else
                                {
                                    defaultUserCredentialsPassword = appSettings.defaultUserCredentialsPasswordSec;
                                }


                                // appSettings is replaced wholesale by the received object, so
                                // every setting not saved above takes the server's value. The
                                // saved fields are then written back onto it before
                                // SaveProgramSettings persists the result.
                                appSettings = settings.saveSettings.allUsersSettings;
                                appSettings.defaultUserCredentialsPasswordSec = defaultUserCredentialsPassword;

                                appSettings.InfoEmailPasswordSec = infoMailPassword;
                                appSettings.remoteAdminFolderCredentialsPasswordSec = remoteAdminFolderCredentialsPassword;
                                appSettings.remoteAdminNetworkFolderServerName = remoteAdminFolderCredentialsFolderServer;
                                appSettings.remoteAdminNetworkFolderSubFolderName = remoteAdminFolderCredentialsFolderSubDirectory;
                                appSettings.remoteAdminFolderCredenatialsName = remoteAdminFolderCredentialsName;
                                appSettings.remoteManagerLANOnly = remoteAdminFolderCredentialsRemote;
                                appSettings.remoteAdminFolderCredentialsFolderDomain = remoteAdminFolderCredentialsFolderDomain;
                                appSettings.updateServerCredentialsPasswordSec = updateServerPassword;

                                SaveProgramSettings();

                                // A null userList leaves existing users alone; users that are
                                // present locally but absent from the list are not removed here,
                                // only through removeUsersList.
                                if (settings.saveSettings.userList != null)
                                {
                                    foreach (User user1 in settings.saveSettings.userList)
                                    {
                                        // Restricted users are never changed by the merge, and the
                                        // removal loop below skips them too.
                                        if (user1.userLevel != UserLevel.restricted)
                                        {
                                            User olduser = null;
                                            olduser = users.GetUserInfo(user1.name);
                                            if (olduser != null)
                                            {
                                                // Incoming user passwords follow the same rule as
                                                // the settings secrets: a non-empty value is
                                                // encrypted, and an empty one takes the old user's
                                                // encrypted value. IsNullOrEmpty is used here, so a
                                                // whitespace-only password is encrypted as it
                                                // stands.
                                                if (!string.IsNullOrEmpty(user1.userCredentialsPasswordSec))
                                                {
                                                    user1.userCredentialsPasswordSec = SecString.Encrypt(user1.userCredentialsPasswordSec);
                                                }
                                                else
                                                {
                                                    user1.userCredentialsPasswordSec = olduser.userCredentialsPasswordSec;
                                                }

                                                if (!string.IsNullOrEmpty(user1.userEmailPasswordSec))
                                                {
                                                    user1.userEmailPasswordSec = SecString.Encrypt(user1.userEmailPasswordSec);
                                                }
                                                else
                                                {
                                                    user1.userEmailPasswordSec = olduser.userEmailPasswordSec;
                                                }
                                                // The old entry is removed before the received one
                                                // is added, so the list keeps one entry per name.
                                                // SaveUser gets true for replaced users and false
                                                // for new ones.
                                                users.RemoveUserFromList(olduser);
                                                users.AddUser(user1);
                                                SaveUser(user1, true);
                                                SendToAdminLog("Upadated user " + user1.name);
                                            }
                                            else
                                            {
                                                // A new user with an empty incoming password keeps
                                                // it empty, since there is no old value to fall back
                                                // to.
                                                if (!string.IsNullOrEmpty(user1.userCredentialsPasswordSec))
                                                {
                                                    user1.userCredentialsPasswordSec = SecString.Encrypt(user1.userCredentialsPasswordSec);
                                                }

                                                if (!string.IsNullOrEmpty(user1.userEmailPasswordSec))
                                                {
                                                    user1.userEmailPasswordSec = SecString.Encrypt(user1.userEmailPasswordSec);
                                                }
                                                users.AddUser(user1);
                                                SaveUser(user1, false);
                                                SendToAdminLog("Added user " + user1.name);
                                            }
                                        }
                                    }
                                }

                                if (settings.removeUsersList != null)
                                {
                                    // Blank names, names that are not found and restricted users
                                    // are skipped. A match is taken out of the users field and its
                                    // file is removed through DeleteUserFile.
                                    foreach (string username in settings.removeUsersList)
                                    {
                                        if (!string.IsNullOrWhiteSpace(username))
                                        {
                                            User user1 = users.GetUserInfo(username);
                                            if (user1 != null)
                                            {
                                                if (user1.userLevel != UserLevel.restricted)
                                                {
                                                    users.RemoveUserFromList(user1);
                                                    DeleteUserFile(user1.name);
                                                    SendToAdminLog("Removed user " + user1.name);
                                                }
                                            }
                                        }
                                    }
                                }
                                // A non-null presetList replaces the whole preset list rather than
                                // merging into it. The removals are applied to the result, and
                                // SavePresets runs in every case.
                                if (settings.saveSettings.presetList != null)
                                {
                                    presets.PresetsList = settings.saveSettings.presetList;
                                    SendToAdminLog("Presets Updated");
                                }

                                if (settings.removePresetList != null)
                                {
                                    foreach (Preset toRemove in settings.removePresetList)
                                    {
                                        // Each removed preset is logged by name and type before
                                        // DeletePreset is called.
                                        SendToAdminLog("Remove Preset" + toRemove.PresetName + " " + toRemove.type.ToString());
                                        DeletePreset(toRemove);
                                    }
                                }


                                SavePresets();

                                // A failure while writing key operator data is only logged, so it
                                // cannot turn an import whose settings and users are already saved
                                // into -1.
                                try
                                {
                                    if (settings.saveSettings.keyOperator != null)
                                    {
                                        SendToAdminLog("keyOperator Info");
                                        SaveKeyOperatorInformation(settings.saveSettings.keyOperator);
                                    }
                                }
                                catch
                                {
                                    SendToAdminLog("keyOperator Failed");
                                }
                            }

                        }


                    }
                    // The processed file is deleted so the next call does not apply the same
                    // update again; a failed delete is ignored and still counts as success.
                    if (settings != null)
                    {
                        try
                        {
                            File.Delete(fileName);
                        }
                        catch { }
                    }
                    ok = true;
                    connectToSharedFolder.Close();
                }
                catch (Exception ex)
                {
                    connectToSharedFolder.Close();
                    SendAdminError(SmartWorks_MFP6.Properties.Resources.SettingsString + "\n " + ex.Message);
                    return -1;
                }
                SendToAdminLog("-End Get Setting From Server-");
            }
            else
            {
                connectToSharedFolder.Close();
                SendAdminError(SmartWorks_MFP6.Properties.Resources.ErrorFailedToContactServerString);
                return -2;
            }

            if (ok)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// sends the latest settings to a server folder
        /// </summary>
        internal int SendRemoteAdminFilesToServer(string filePath, string macAddress, NetworkCredential creds)
        {
            // Return codes: 0 means success, -1 the device folder could not be created, -2
            // fromController could not be created, -3 there is no admin, -4 the admin has no
            // secret, -5 any later exception, -6 the share was unreachable.
            SaveSettings settings = new SaveSettings();
            connectToSharedFolder = new ConnectToSharedFolder();

            if (connectToSharedFolder.Connect(filePath, creds, false))
            {
                SendToAdminLog("SendAdminFilesToServer Connected");
                try
                {
                    // Directory.CreateDirectory does nothing when the folder already exists, so
                    // repeated sends reuse path\macAddress.
                    Directory.CreateDirectory(filePath + "\\" + macAddress);
                }
                catch (Exception ex)
                {
                    SendAdminError(SmartWorks_MFP6.Properties.Resources.FolderString + " " + filePath + "\\" + macAddress + "\n" + ex.Message);
                    connectToSharedFolder.Close();
                    return -1;
                }

                try
                {
                    Directory.CreateDirectory(filePath + "\\" + macAddress + "\\fromController");
                }
                catch (Exception ex)
                {
                    connectToSharedFolder.Close();
                    SendAdminError(SmartWorks_MFP6.Properties.Resources.FolderString + " " + filePath + "\\" + macAddress + "fromController\n" + ex.Message);
                    return -2;
                }


                try
                {
                    // LoadProgamSettings fills a new AllUsersSettings from disk. The six secret
                    // fields are then blanked so the uploaded copy carries none of them; on
                    // import, blank values fall back to the local ones.
                    settings.allUsersSettings = new AllUsersSettings();
                    LoadProgamSettings(ref settings.allUsersSettings);


                    settings.allUsersSettings.DefaultEmailSec = "";
                    settings.allUsersSettings.defaultUserCredentialsPasswordSec = "";
                    settings.allUsersSettings.InfoEmailPasswordSec = "";
                    settings.allUsersSettings.noUsersAdminPasswordSec = "";
                    settings.allUsersSettings.remoteAdminFolderCredentialsPasswordSec = "";
                    settings.allUsersSettings.updateServerCredentialsPasswordSec = "";

                    // This is a separate Users copy loaded from disk, so clearing each user's
                    // passwords affects only the uploaded list and not the users field.
                    Users users = new Users();
                    LoadUsersFromDisk(users, false, true);

                    foreach (User user1 in users.usersList)
                    {
                        user1.userCredentialsPasswordSec = "";
                        user1.userEmailPasswordSec = "";
                    }
                    // The admin's decrypted secret is the encryption key, so without an admin or a
                    // secret nothing is uploaded.
                    User admin = users.UsersGetAdmin();
                    if (admin == null)
                    {
                        SendToAdminLog("SendAdminFilesToServer NO ADMIN ERROR");
                        return -3;
                    }
                    if (string.IsNullOrEmpty(admin.adminSecString))
                    {
                        return -4;
                    }

                    // noOfUsers and userList describe the same list, whose passwords were just
                    // cleared; key operator data comes from keyop.xml through LoadKeyOperatorInfo.
                    settings.noOfUsers = users.usersList.Count;
                    settings.userList = users.usersList;
                    settings.keyOperator = LoadKeyOperatorInfo();


                    // When the fixed folder D:\MFP exists, its subdirectory tree is gathered under
                    // a root node named "Header". Only the root's children are serialized, so the
                    // root itself never reaches the server.
                    string toScanPath = "D:\\MFP";
                    if (Directory.Exists(toScanPath))
                    {
                        MyTreeNode<string> tree = new MyTreeNode<string>("Header");
                        AdminService.GetAllSubDirectoryItems(toScanPath, ref tree);


                        // convert them children (if any) to a byte stream.
                        List<MyTreeNode<string>> children = tree.Children.Cast<MyTreeNode<string>>().ToList();

                        using (var outputStream = new MemoryStream())
                        {
                            // GetBuffer returns the whole underlying array, which can be longer
                            // than the data written. For that reason only Length bytes are copied
                            // into folderTree, and the capacity only sets the first allocation
                            // size.
                            outputStream.Capacity = 120000; //Optimize memory allocation       

                            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                            // Serialize folders list.
                            formatter.Serialize(outputStream, children);

                            outputStream.Seek(0, SeekOrigin.Begin);

                            // save bytes
                            settings.folderTree = new byte[outputStream.Length];

                            Buffer.BlockCopy(outputStream.GetBuffer(), 0, settings.folderTree, 0, (int)outputStream.Length);
                        }
                    }
                    // The live presets field is sent as it stands, with no filtering.
                    settings.presetList = presets.PresetsList;

                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(SaveSettings));
                    using (var outputStream = new MemoryStream())
                    {
                        xmlSerializer.Serialize(outputStream, settings);
                        // FileMode.Create overwrites any earlier upload, so the share holds only
                        // the latest send for each device.
                        using (var toController = new FileStream(filePath + "\\" + macAddress + "\\fromController\\savesettingsdata.indat", FileMode.Create))
                        {
                            EncryptStream.Encrypt(outputStream, toController,SecString.Decrypt( admin.adminSecString));
                        }

                        
                    }

                    connectToSharedFolder.Close();
                    SendToAdminLog("---------SendAdminFilesToServer Closed--------------");
                }
                catch (Exception ex)
                {
                    connectToSharedFolder.Close();
                    SendAdminError(SmartWorks_MFP6.Properties.Resources.SettingsString + "\n " + ex.Message);
                    return -5;
                }
                connectToSharedFolder.Close();
            }
            else
            {
                connectToSharedFolder.Close();
                SendAdminError(SmartWorks_MFP6.Properties.Resources.ErrorFailedToContactServerString);
                return -6;
            }
            return 0;
        }

        /// <summary>
        /// Writes keyop.xml in the settings folder, overwriting any earlier file. Every failure is
        /// swallowed, so callers get no sign that nothing was saved.
        /// </summary>
        public void SaveKeyOperatorInformation(KeyOperatorInformation keyOp)
        {
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(KeyOperatorInformation));
                if (xmlSerializer != null)
                {
                    using (var stream = new FileStream(GetSettingsFolder() + "\\keyop.xml", FileMode.Create))
                    {
                        xmlSerializer.Serialize(stream, keyOp);
                        stream.Flush();
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// keyOp is set to a new empty instance before the file is opened. A missing or unreadable
        /// keyop.xml therefore returns that empty instance, and null comes back only if creating
        /// the serializer throws.
        /// </summary>
        public KeyOperatorInformation LoadKeyOperatorInfo()
        {
            KeyOperatorInformation keyOp = null;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(KeyOperatorInformation));
                if (xmlSerializer != null)
                {
                    keyOp = new KeyOperatorInformation();
                    using (var stream = new FileStream(GetSettingsFolder() + "\\keyop.xml", FileMode.Open))
                    {
                        keyOp = (KeyOperatorInformation)xmlSerializer.Deserialize(stream);
                    }
                }
            }
            catch { }

            return keyOp;
        }

        /// <summary>
        /// True when keyop.xml holds any key operator detail to show.
        /// </summary>
        public bool KeyOperatorInfoAvailable()
        {
            KeyOperatorInformation keyOp = LoadKeyOperatorInfo();
            // Five fields are gathered and any non-blank one is enough. For the empty instance
            // returned when keyop.xml is missing, all five are unset, so the result is false.
            return keyOp != null && new[] { keyOp.keyOperatorName, keyOp.phoneNumber, keyOp.email, keyOp.systemLocation, keyOp.systemIdentifierStr }.Any(s => !string.IsNullOrWhiteSpace(s));
        }


        /// <summary>
        /// Prepare for/Save the current system settings, users and shared folder settings before a reinstall of the MFP
        /// </summary>
        internal void PrepareForReinstate()
        {
            // Without an administrator the method logs, shows an error and returns before EndApp,
            // so the application keeps running and nothing is saved.
            if (!CheckSystemForAdministrator())
            {

                SWLog.WriteEntry(startuplog, "-No Admin", true);
                SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ErrorString + " [" + SmartWorks_MFP6.Properties.Resources.AutoSystemUpdatesString + "] " + SmartWorks_MFP6.Properties.Resources.AdministratorString, false, true);

                return;
            }
            try
            {
                // The backup runs in its own try ahead of the encrypted saves, so its failure is
                // logged and the saves still run.
                BackupUsers();
            }
            catch
            {
                SWLog.WriteEntry(startuplog, "BackUp Users Failed", true);
            }

            try
            {
                // The three saves share one try, so an exception in an earlier save skips the
                // later ones. The error is logged and EndApp still runs.
                SWLog.WriteEntry(startuplog, "-SaveSystemSettingsForReinstall", true);
                SaveSystemSettingsForReinstall();
                SWLog.WriteEntry(startuplog, "-SaveUsersForReinstall", true);
                SaveUsersForReinstall();
                SWLog.WriteEntry(startuplog, "-SaveSharedFoldersForReinstall", true);
                SaveSharedFoldersForReinstall();

            }
            catch (Exception ex)
            {
                SWLog.WriteEntry(startuplog, "***Error in PrepareForReinstate()", true);
                SWLog.WriteEntry(startuplog, ex.Message, true);
            }
            // The application ends for an online update whether or not the saves succeeded.
            EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_UPDATE_ONLINE, false);
        }

        private void BackupUsers()
        {
            try
            {
                Users users = new Users();
                LoadUsersFromDisk(users, false, false);
                if (users.usersList != null && users.usersList.Count > 0)
                {
                    string path = settingsFolder + "\\usersBackup";
                    Directory.CreateDirectory(path);
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(User));

                    foreach (User user in users.usersList)
                    {
                        // Only UserType.LocalUserType entries are backed up; RestoreBackedUpUsers
                        // copies back whatever .xml files it finds.
                        if (user.userType == UserType.LocalUserType)
                        {
                            using (var stream = File.Open(System.IO.Path.Combine(path, user.name + ".xml"), FileMode.Create))
                            {
                                xmlSerializer.Serialize(stream, user);
                                stream.Flush();
                            }
                        }
                    }
                }
            }
            catch { SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog("Backup Users Failed", false, true); }
        }

        /// <summary>
        /// Copies each .xml file from backupFolder into usersFolder under the same name. Errors on
        /// one file are ignored, so the remaining files are still copied.
        /// </summary>
        private void RestoreBackedUpUsers()
        {
            if (Directory.Exists(backupFolder))
            {
                SWLog.WriteEntry(startuplog, "Restoring Users", true);
                string[] files = Directory.GetFiles(backupFolder);
                if (files != null && files.Count() > 0)
                {
                    foreach (string filepath in files)
                    {
                        if (filepath != null)
                        {
                            try
                            {
                                // The extension comparison is exact and case-sensitive, so a file
                                // ending in ".XML" is skipped.
                                if (System.IO.Path.GetExtension(filepath) == ".xml")
                                {
                                    string filename = System.IO.Path.GetFileNameWithoutExtension(filepath);
                                    if (filename != null)
                                    {
                                        string newPath = System.IO.Path.Combine(usersFolder, filename + ".xml");
                                        // File.Copy without the overwrite flag throws when the
                                        // target exists, so an existing user file is deleted
                                        // first.
                                        if (File.Exists(newPath))
                                        {
                                            File.Delete(newPath);
                                        }
                                        File.Copy(filepath, newPath);
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Deletes every file in backupFolder whatever its extension and leaves the folder itself;
        /// a file that cannot be deleted is skipped.
        /// </summary>
        private void DeleteBackUsers()
        {
            if (Directory.Exists(backupFolder))
            {
                string[] files = Directory.GetFiles(backupFolder);
                if (files != null && files.Count() > 0)
                {
                    foreach (string filepath in files)
                    {
                        try
                        {
                            if (File.Exists(filepath))
                            {
                                File.Delete(filepath);
                            }
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Reinstate system settings, users and shared folders after a reinstall of the MFP
        /// </summary>
        internal void ReinstateSystem()
        {
            // The question dialog returns a nullable bool, and only an explicit true continues. A
            // refusal or a closed dialog goes straight to DeleteBackUsers at the end, which
            // discards the backups without restoring them.
            bool? saveSettings = new SmartWorks_MFP6.Controls.MessageDialog(SmartWorks_MFP6.Properties.Resources.SystemHasBeenUpdatedString, true, true) { message = { Text = SmartWorks_MFP6.Properties.Resources.DoYouWishtorestoreSettingsString } }.ShowDialog();
            if (saveSettings.HasValue && saveSettings.Value)
            {

                LogonDialog logon = new LogonDialog(true, false, true);
                bool? ok = null;
                try
                {
                    // If showing the logon dialog throws, the message is shown, ok stays null and
                    // no restore step runs.
                    ok = logon.ShowDialog();
                }
                catch (Exception ex1)
                {
                    SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(ex1.Message, false, true);
                }
                if (ok.HasValue)
                {
                    if (ok.Value)

                    {
                        // Order matters here. ReinstateProgramData sets appSettings before
                        // ReinstateUsers reads sharingAllowed, and ReinstateUserSharing reloads
                        // the users saved just before it. The password typed at logon is the key
                        // for syssys.u and sysusers.u, so it must match the secret they were
                        // encrypted with; otherwise both steps fail inside their own catch blocks
                        // and restore nothing.
                        WaitWindow ww = new WaitWindow();
                        ww.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
                        ww.Show();



                        SWLog.WriteEntry(startuplog, "-ReinstatePrinter", true);
                        ReinstatePrinter();

                        SWLog.WriteEntry(startuplog, "-ReinstateProgramData", true);
                        ReinstateProgramData(logon.passWord);
                        SWLog.WriteEntry(startuplog, "-ReinstateUsers", true);
                        ReinstateUsers(logon.passWord);

                        SWLog.WriteEntry(startuplog, "-ReinstateUserSharing", true);
                        ReinstateUserSharing();
                        ww.Close();
                    }
                    else
                    {
                        // A failed logon puts back the plain user backups made before the
                        // reinstall, deletes them and restarts the program.
                        RestoreBackedUpUsers();
                        DeleteBackUsers();
                        EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_RESTART_PROGRAM, false);
                    }
                }
            }
            // This also runs after a successful restore, so the backup files never outlive this
            // method when it returns normally.
            DeleteBackUsers();
        }
        private void SaveSharedFoldersForReinstall()
        {
            // Records, for every share whose path contains restrictedScanFolder, the permission
            // flags that each sharing-allowed user holds on it. The list is written as unencrypted
            // XML to sharedFolders.u for ReinstateUserSharing.
            List<SharedFoldersInfo> folderInfo = new List<SharedFoldersInfo>();

            Users users = new Users();
            LoadUsersFromDisk(users, false, true);
            List<string> allShares = ShareLocalFolder.GetAllSharesPaths();

            if (allShares != null && allShares.Count > 0)
            {
                foreach (string shareFolderPath in allShares)
                {
                    if (shareFolderPath.Contains(restrictedScanFolder))
                    {
                        SharedFoldersInfo toAdd = new SharedFoldersInfo();
                        toAdd.folderPath = shareFolderPath;
                        if (shareFolderPath != null)
                        {
                            foreach (User user in users.usersList)
                            {
                                // The SID comes from the stored userSecDesSecString after
                                // decryption, or, when that is blank, from a lookup by user name.
                                // A blank result skips the user.
                                string userSecData = string.Empty;
                                if (user.userAllowedSharing == true)
                                {
                                    if (!string.IsNullOrWhiteSpace(user.userSecDesSecString))
                                    {
                                        userSecData = SecString.Decrypt(user.userSecDesSecString);
                                    }
                                    else
                                    {
                                        userSecData = LocalWindowsUser.GetSecIdString("" + "", user.name);
                                    }
                                    if (!string.IsNullOrWhiteSpace(userSecData))
                                    {
                                        // The SecurityIdentifier constructor throws on a string
                                        // that is not a valid SID. Nothing here catches that, so
                                        // it ends the method and reaches the catch in
                                        // PrepareForReinstate.
                                        var SID = new System.Security.Principal.SecurityIdentifier(userSecData);
                                        if (SID != null)
                                        {
                                            int flags = ShareLocalFolder.GetPermissions(shareFolderPath, SID);
                                            // Users with no flags are left out, and a share on
                                            // which no user has flags is not recorded at all.
                                            // toAdd is appended once for each user that does have
                                            // flags.
                                            if (flags != 0)
                                            {
                                                SharedFolderPermissionsInfo permission = new SharedFolderPermissionsInfo();
                                                permission.userName = user.name;
                                                permission.userPermissions = flags;
                                                toAdd.permissions.Add(permission);
                                                folderInfo.Add(toAdd);

                                            }
                                        }
                                    }
                                }
                            }
                            // The file is rewritten after each matching share with the list
                            // gathered so far, so the last write holds every folder. With no
                            // matching share the file is not written.
                            XmlSerializer xmlSerializer1 = new XmlSerializer(typeof(List<SharedFoldersInfo>));
                            using (var stream1 = new FileStream(settingsFolder + "\\sharedFolders.u", FileMode.Create))
                            {
                                xmlSerializer1.Serialize(stream1, folderInfo);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// DefaultEmailSec, defaultUserCredentialsPasswordSec and psec are decrypted to plain text,
        /// and the whole object is then encrypted with the admin's decrypted secret.
        /// ReinstateProgramData encrypts exactly these three fields again after loading; other
        /// secret fields are stored as they are.
        /// </summary>
        private void SaveSystemSettingsForReinstall()
        {
            AllUsersSettings settings = new AllUsersSettings();
            LoadProgamSettings(ref settings);
            if (!string.IsNullOrWhiteSpace(settings.DefaultEmailSec))
            {
                settings.DefaultEmailSec = SecString.Decrypt(settings.DefaultEmailSec);

            }

            if (!string.IsNullOrWhiteSpace(settings.defaultUserCredentialsPasswordSec))
            {
                settings.defaultUserCredentialsPasswordSec = SecString.Decrypt(settings.defaultUserCredentialsPasswordSec);

            }

            if (!string.IsNullOrWhiteSpace(settings.psec))
            {
                settings.psec = SecString.Decrypt(settings.psec);

            }
            // The admin comes from the users field, not from a fresh disk load. Without an admin,
            // syssys.u is not written and ReinstateProgramData later fails to open it.
            User admin = users.UsersGetAdmin();

            if (admin != null)
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(AllUsersSettings));
                using (var outputStream = new MemoryStream())
                {
                    xmlSerializer.Serialize(outputStream, settings);
                    outputStream.Seek(0, SeekOrigin.Begin);


                    using (var toController = new FileStream(settingsFolder + "\\syssys.u", FileMode.Create))
                    {
                        EncryptStream.Encrypt(outputStream, toController, SecString.Decrypt(admin.adminSecString));

                    }


                }
            }
        }
        private void SaveUsersForReinstall()
        {
            Users users = new Users();
            // Nothing is written when LoadUsersFromDisk reports failure or no admin is found.
            if (LoadUsersFromDisk(users, false, false))
            {
                User admin = users.UsersGetAdmin();

                foreach (User user1 in users.usersList)
                {
                    if (!string.IsNullOrWhiteSpace(user1.adminSecString))
                    {
                        // The admin secret and both passwords are stored in plain form inside the
                        // encrypted file; ReinstateUsers encrypts the two passwords again and
                        // checks the secret against the stored hash.
                        user1.adminSecString = SecString.Decrypt(user1.adminSecString);
                    }

                    if (!string.IsNullOrWhiteSpace(user1.userCredentialsPasswordSec))
                    {
                        user1.userCredentialsPasswordSec = SecString.Decrypt(user1.userCredentialsPasswordSec);

                    }

                    if (!string.IsNullOrWhiteSpace(user1.userEmailPasswordSec))
                    {
                        user1.userEmailPasswordSec = SecString.Decrypt(user1.userEmailPasswordSec);

                    }
                }

                if (admin != null)
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<User>));
                    using (var outputStream = new MemoryStream())
                    {
                        xmlSerializer.Serialize(outputStream, users.usersList);
                        outputStream.Seek(0, SeekOrigin.Begin);

                        using (var toController = new FileStream(settingsFolder + "\\sysusers.u", FileMode.Create))
                        {
                            // FileMode.Create replaces any sysusers.u left by an earlier
                            // preparation.
                            EncryptStream.Encrypt(outputStream, toController, admin.adminSecString);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the current users into the users field first and continues only when that list has
        /// an administrator. A missing sysusers.u or a wrong password throws, and the error is
        /// swallowed, leaving the users as loaded.
        /// </summary>
        private void ReinstateUsers(string passWord)
        {
            try
            {
                Users users = new Users();
                LoadUsersFromDisk(users, false, true);
                this.users = users;
                if (users.CheckForAdministrator())
                {
                    users.UsersGetAdmin();

                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<User>));

                    List<User> usersList = null;
                    using (var stream1 = new FileStream(settingsFolder + "\\sysusers.u", FileMode.Open))
                    {
                        using (MemoryStream decryptS = new MemoryStream())
                        {
                            // The password from the logon dialog is used directly as the key,
                            // unlike the save side, which takes it from the stored admin secret.
                            EncryptStream.Decrypt( stream1, decryptS, passWord);

                            decryptS.Seek(0, SeekOrigin.Begin);

                            usersList = (List<User>)xmlSerializer.Deserialize(decryptS);
                        }
                    }
                    if (usersList != null && usersList.Count > 0)
                    {
                        // Each saved user's two passwords are encrypted again before SaveUser
                        // writes the user; the admin secret is handled by the hash check below.
                        foreach (User user in usersList)
                        {
                            if (!string.IsNullOrWhiteSpace(user.userEmailPasswordSec))
                            {
                                user.userEmailPasswordSec = SecString.Encrypt(user.userEmailPasswordSec);
                            }

                            if (!string.IsNullOrWhiteSpace(user.userCredentialsPasswordSec))
                            {
                                user.userCredentialsPasswordSec = SecString.Encrypt(user.userCredentialsPasswordSec);
                            }
                            // Users without an admin secret are saved as they are; for a user
                            // holding one, the secret is kept only if it checks against the
                            // user's stored hash, otherwise it is cleared and the user is not saved.
                            if (!string.IsNullOrWhiteSpace(user.adminSecString))
                            {
                                Hash h = new Hash();
                                if (h.CheckHashPassword(user.adminSecString, user.sPass, user.pass))
                                {
                                    user.adminSecString = SecString.Encrypt(user.adminSecString);
                                    if (appSettings.sharingAllowed)
                                    {
                                        if (!string.IsNullOrWhiteSpace(user.userSecDesSecString))
                                        {
                                            SaveUser(user, false);
                                        }
                                        else
                                        {
                                            SaveUser(user, false);
                                        }
                                    }
                                    else
                                    {
                                        SaveUser(user, false);
                                    }
                                }
                                else
                                {
                                    user.adminSecString = string.Empty;
                                }
                            }
                            else
                            {
                                SaveUser(user, false);
                            }




                        }
                    }
                }
            }
            catch { }

        }
        private void ReinstateUserSharing()
        {
            // Local users who are allowed to share are saved again with the extra flags, and
            // LoadUsers then refreshes the in-memory list before the folders are shared.
            Users users = new Users();
            LoadUsersFromDisk(users, false, true);
            if (users != null)
            {
                if (users.usersList != null)
                {
                    foreach (User user in users.usersList)
                    {
                        if (user.userType == UserType.LocalUserType && user.userAllowedSharing)
                        {
                            SaveUser(user, true, true);
                        }
                    }

                }

                LoadUsers(false);
            }
            else
            {
                return;
            }

            //now activate the sharefolder
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<SharedFoldersInfo>));

            List<SharedFoldersInfo> sfList = null;

            // A missing sharedFolders.u leaves the shares alone, and an unreadable one leaves
            // sfList null, which skips every folder.
            if (File.Exists(settingsFolder + "\\sharedFolders.u"))
            {
                try
                {
                    using (var stream1 = new FileStream(settingsFolder + "\\sharedFolders.u", FileMode.Open))
                    {
                        sfList = (List<SharedFoldersInfo>)xmlSerializer.Deserialize(stream1);
                    }
                }
                catch { }
                if (sfList != null && sfList.Count > 0)
                {
                    foreach (SharedFoldersInfo sf in sfList)
                    {
                        if (!string.IsNullOrWhiteSpace(sf.folderPath))
                        {
                            // The share name is the last path segment, so "D:\MFP\Scan1" gives
                            // "Scan1". A path that ends in a separator gives an empty name.
                            string shareName = sf.folderPath.Split(System.IO.Path.DirectorySeparatorChar).Last();

                            ShareLocalFolder.ShareFolder(sf.folderPath, shareName, "MFP6-" + SmartWorks_MFP6.Properties.Resources.SharedFoldersString);
                            // Saved flags map back to only two rule sets: any read bit adds Read,
                            // and any delete bit adds Delete plus DeleteSubdirectoriesAndFiles.
                            // Flags 0x10001 add both sets, while 0x2 adds none, because write
                            // rights are not restored.
                            if (sf.permissions != null && sf.permissions.Count > 0)
                            {
                                foreach (SharedFolderPermissionsInfo sfpInf in sf.permissions)
                                {
                                    if (!string.IsNullOrWhiteSpace(sfpInf.userName))
                                    {
                                        // read data, read extended attributes, read attributes, read control
                                        if ((sfpInf.userPermissions & 0x20089) != 0)
                                        {
                                            ShareLocalFolder.AddUsersAccessRule(sf.folderPath, sfpInf.userName, FileSystemRights.Read);
                                        }
                                        // delete, delete child
                                        if ((sfpInf.userPermissions & 0x10000) != 0 || (sfpInf.userPermissions & 0x40) != 0)
                                        {
                                            ShareLocalFolder.AddUsersAccessRule(sf.folderPath, sfpInf.userName, FileSystemRights.Delete);
                                            ShareLocalFolder.AddUsersAccessRule(sf.folderPath, sfpInf.userName, FileSystemRights.DeleteSubdirectoriesAndFiles);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Decrypts syssys.u with the logon password and encrypts the three fields again that
        /// SaveSystemSettingsForReinstall decrypted. It then replaces appSettings wholesale, saves
        /// it and turns sharing and discovery back on according to the restored flags. Any failure
        /// is swallowed; a failure before the assignment leaves appSettings unchanged.
        /// </summary>
        private void ReinstateProgramData(string passWord)
        {
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(AllUsersSettings));

                using (var stream1 = new FileStream(settingsFolder + "\\syssys.u", FileMode.Open))
                {
                    using (MemoryStream decrypt = new MemoryStream())
                    {
                        EncryptStream.Decrypt( stream1,  decrypt, passWord);

                        decrypt.Seek(0, SeekOrigin.Begin);

                        AllUsersSettings settings = (AllUsersSettings)xmlSerializer.Deserialize(decrypt);
                        if (settings != null)
                        {
                            if (!string.IsNullOrWhiteSpace(settings.defaultUserCredentialsPasswordSec))
                            {
                                settings.defaultUserCredentialsPasswordSec = SecString.Encrypt(settings.defaultUserCredentialsPasswordSec);

                            }

                            if (!string.IsNullOrWhiteSpace(settings.psec))
                            {
                                settings.psec = SecString.Encrypt(settings.psec);

                            }


                            if (!string.IsNullOrWhiteSpace(settings.DefaultEmailSec))
                            {
                                settings.DefaultEmailSec = SecString.Encrypt(settings.DefaultEmailSec);

                            }

                            appSettings = settings;
                            SaveProgramSettings();
                            if (appSettings.sharingAllowed)
                            {
                                EnableSharing(false, true);

                            }
                            if (appSettings.sharingDiscovery)
                            {
                                EnableSharingDiscovery(false, true);
                            }
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Recreates only a network printer (isUSB false); errors are swallowed, so a failed
        /// install leaves no printer and no message.
        /// </summary>
        private void ReinstatePrinter()
        {
            try
            {

                LoadCurrentPrinterInfo();
                if (currentPrinterInfo != null && currentPrinterInfo.isUSB == false)
                {
                    List<string> driverNames = new List<string>();
                    List<string> driverManufacturers = new List<string>();
                    GetPrinterDriverList(driverNames, driverManufacturers);

                    // The index moves only on a mismatch, so it points at the matching driver. For
                    // names [A, B, C], manufacturers [m0, m1, m2] and type B: A moves the index to
                    // 1, B picks m1, and C moves it to 2 with the manufacturer already chosen.
                    // With no match the manufacturer stays empty.
                    int driverNamesArrayIndex = 0;

                    string driverManufacturer = string.Empty;

                    foreach (string driverName in driverNames)
                    {
                        if (driverName == currentPrinterInfo.printerType)
                        {
                            if (driverNamesArrayIndex < driverManufacturers.Count)
                            {
                                driverManufacturer = driverManufacturers[driverNamesArrayIndex];
                            }
                        }
                        else
                        {
                            driverNamesArrayIndex++;
                        }

                    }
                    PrinterPort port = new PrinterPort();

                    // The port is named "IP_" plus the saved address. The printer is installed
                    // only when port creation reports success and a manufacturer was found.
                    string name = "IP_" + currentPrinterInfo.ipAddress;
                    if (port.CreateEthernetPort(name, currentPrinterInfo.ipAddress) && !string.IsNullOrEmpty(driverManufacturer))
                    {
                        InstallPrinter(currentPrinterInfo.printerType, name, driverManufacturer);
                    }
                }
            }
            catch { }
        }
    }


}

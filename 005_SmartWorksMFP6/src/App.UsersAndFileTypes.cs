/*
 * Manages the App's user accounts, stored as one XML file per user in usersFolder: it loads,
 * checks, saves, deletes, imports and exports them, and decides from the current user's level and
 * appSettings which functions that user may use. Loading and saving call each other. SaveUser
 * rewrites a file and by default reloads through LoadUsers, which, when the user system is on,
 * reads the folder through LoadUsersFromDisk; that load can end in SaveAllUsers, which saves each
 * listed user with reloading turned off. SetCurrentUser saves the outgoing user, swaps
 * currentUser, rebuilds theme and timer state, raises the change events and returns to the home
 * view. The remaining members map quality and file-type names to enum values, email the last scan,
 * fill an address list from an Active Directory search, and open local or cloud files, setting the
 * preset colour mode from the file's first page.
 */
#region Using Directives

using TELSALIA.Logic.TaskWrapper.File;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Views;

using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Xml.Serialization;
using System.Windows;
using System.Drawing;
using System.Net.Mail;
using System.ServiceModel;
using System.DirectoryServices;
using SmartWorks_MFP6.Properties;
using System.ServiceProcess;

using System.Threading.Tasks;
using System.Windows.Threading;
using System.Security.AccessControl;

using System.Windows.Automation.Provider;
using System.Windows.Automation.Peers;
using System.DirectoryServices.Protocols;
using System.DirectoryServices.AccountManagement;
using Microsoft.Win32;

#endregion // Using Directives

namespace SmartWorks_MFP6
{
    /// <summary>
    /// App class.
    /// Handles application global events
    /// </summary>
    public partial class App : System.Windows.Application
    {

        #region Delete

        /// <summary>
        /// Delete User file
        /// </summary>
        /// <param name="userName">userName</param>
        public void DeleteUserFile(string userName)
        {
            // The match is an ordinal, case-sensitive comparison of whole file names, so "Bob"
            // removes Bob.xml only, and a file whose name differs only in case stays.
            string fileName = userName + ".xml";
            // Default.xml is among the files scanned, so passing "Default" removes the fallback
            // profile that LoadUsers reads when the user system is off.
            string[] filePaths = Directory.GetFiles(usersFolder, "*.xml");
            foreach (string filePath in filePaths)
                if (!string.IsNullOrEmpty(filePath))
                    if (Path.GetFileName(filePath) == fileName)
                        File.Delete(filePath);
        }

        #endregion


        #region Users

        /// <summary>
        /// Check User Details when editing user.
        /// Check New User Name not currently in user list.
        /// </summary>
        /// <param name="user">user details</param>
        /// <returns></returns>
        public bool CheckEditUserOk(User user, ref string errorString)
        {
            for (int i = 0; i < users.usersList.Count; i++)
            {
                // The != test excludes the entry being edited, which is expected to be the same
                // object held in users.usersList; any other entry with the same name rejects the
                // edit. For example, renaming A to "Scan" fails if B is already "Scan", while
                // saving A under its own name passes.
                if ((user != users.usersList[i]) && (user.name == users.usersList[i].name))
                {
                    // errorString is written only on failure; on success it keeps whatever the
                    // caller passed in.
                    errorString = SmartWorks_MFP6.Properties.Resources.UserNameAlreadyUsedString;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Each permission check reads the level once from GetCurrentUserLevel and returns the
        /// appSettings flag for that level; the Administrator level is answered by the flag named
        /// for the no-users case, and any other level value gets false.
        /// </summary>
        public bool CanCurrentUserUseEmail()
        {
            UserLevel level = GetCurrentUserLevel();
            if (level == UserLevel.Administrator)
                return appSettings.allowEmailNoUsers;

            if (level == UserLevel.PowerUser)
                return appSettings.allowEmailForPowerUsers;

            if (level == UserLevel.User)
                return appSettings.allowEmailForUsers;
            return false;
        }

        /// <summary>
        /// The cloud check is keyed on both level and function. Only CSF_UPLOAD and CSF_DOWNLOAD
        /// have flags; any other function leaves the matching level block, matches none of the
        /// later level tests and reaches the final false.
        /// </summary>
        bool CanCurrentUserUseCloud(CloudServiceFunction cloudServiceFunction)
        {
            UserLevel level = GetCurrentUserLevel();
            if (level == UserLevel.Administrator)
            {
                if (cloudServiceFunction == CloudServiceFunction.CSF_UPLOAD)
                    return appSettings.allowCloudUploadNoUsers;
                else
                    if (cloudServiceFunction == CloudServiceFunction.CSF_DOWNLOAD)
                    return appSettings.allowCloudDownloadNoUsers;
            }

            if (level == UserLevel.PowerUser)
            {
                if (cloudServiceFunction == CloudServiceFunction.CSF_UPLOAD)
                    return appSettings.allowCloudUploadForPowerUsers;
                else
                    if (cloudServiceFunction == CloudServiceFunction.CSF_DOWNLOAD)
                    return appSettings.allowCloudDownloadForPowerUsers;
            }

            if (level == UserLevel.User)
            {
                if (cloudServiceFunction == CloudServiceFunction.CSF_UPLOAD)
                    return appSettings.allowCloudUploadForUsers;
                else
                    if (cloudServiceFunction == CloudServiceFunction.CSF_DOWNLOAD)
                    return appSettings.allowCloudDownloadForUsers;
            }
            return false;
        }

        public bool CanCurrentUserUseUSBDrive()
        {
            UserLevel level = GetCurrentUserLevel();
            // Unlike the other checks, an administrator may use the USB drive whenever UsersActive
            // is true; allowAutoDectectUSBStickNoUsers is consulted only while the user system is
            // off.
            if (level == UserLevel.Administrator)
                return appSettings.UsersActive || appSettings.allowAutoDectectUSBStickNoUsers;

            if (level == UserLevel.PowerUser)
                return appSettings.allowAutoDectectUSBStickForPowerUsers;

            if (level == UserLevel.User)
                return appSettings.allowAutoDectectUSBStickForUsers;
            return false;
        }

        /// <summary>
        /// Can Current User change filename
        /// </summary>
        /// <returns>true current user can change filenames</returns>
        public bool CanCurrentChangeFilname()
        {
            UserLevel level = GetCurrentUserLevel();
            if (level == UserLevel.Administrator)
                return appSettings.allowChangeFileNameNoUsers;

            if (level == UserLevel.PowerUser)
                return appSettings.allowChangeFileNameForPowerUsers;

            if (level == UserLevel.User)
                return appSettings.allowChangeFileNameForUsers;
            return false;
        }

        /// <summary>
        /// Can Current User change folder
        /// </summary>
        /// <returns>true current user can change scan folder</returns>
        public bool CanCurrentChangeFolder()
        {
            UserLevel level = GetCurrentUserLevel();
            if (level == UserLevel.Administrator)
                return appSettings.allowFolderSelectionNoUsers;

            if (level == UserLevel.PowerUser)
                return appSettings.allowFolderSelectionForPowerUsers;

            if (level == UserLevel.User)
                return appSettings.allowFolderSelectionForUsers;
            return false;
        }

        public bool CanCurrentUserSavePreset()
        {
            UserLevel level = GetCurrentUserLevel();
            if (level == UserLevel.Administrator)
                return appSettings.allowSavePresetsNoUsers;

            if (level == UserLevel.PowerUser)
                return appSettings.allowSavePresetsForPowerUsers;

            if (level == UserLevel.User)
                return appSettings.allowSavePresetsForUsers;
            return false;
        }


        /// <summary>
        /// Check there is atleast 1 administrative account
        /// on entry to user system
        /// </summary>
        /// <returns>true if valid</returns>
        public bool CheckSystemForAdministrator()
        {
            // A fresh Users instance keeps the live list untouched, and localUsersOnly=true drops
            // Active Directory records, so only a local administrator satisfies the check.
            App app = (App)App.Current;
            Users theUsers = new Users();

            // load all users locally, ignore active directory users
            app.LoadUsersFromDisk(theUsers, false, true);

            return theUsers.CheckForAdministrator();
        }

        /// <summary>
        /// Check new user name and password is ok
        /// </summary>
        /// <param name="user">user</param>
        /// <returns>Feedback</returns>
        public bool CheckNewUserDetailsOk(User user, ref string errorString, Users users = null)
        {
            Users theUsers;
            // With no list supplied, users are read from disk into a throwaway Users object,
            // Active Directory records included.
            if (users==null)
            {
                theUsers = new Users();
                LoadUsersFromDisk(theUsers);
            }
            else
                theUsers = users;

            // An empty list accepts any details, such as the very first account being created.
            if (theUsers.usersList.Count == 0)
                return true;

            for (int i = 0; i < theUsers.usersList.Count; i++)
            {
                if (theUsers.usersList[i].name == user.name)
                {
                    errorString = SmartWorks_MFP6.Properties.Resources.UserNameAlreadyUsedString;
                    return false;
                }

               // A null candidate pass skips the password test, so only the name is checked. For
               // each stored entry the name is tested before the password, so a clash on both
               // reports the name message.
               if ((user.pass!=null) && (theUsers.usersList[i].pass == user.pass))
                {
                    errorString = SmartWorks_MFP6.Properties.Resources.PasswordAlreadyUsedString;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Load Users from disk.
        /// localUsers only=True
        /// Ignore Active Directory Users.
        /// This is used when System changes from USB or password System change
        /// to Active Directory system. Could lead to Administrator lockout.
        /// </summary>
        public bool LoadUsersFromDisk(Users theUsers, bool checkUsersHome=false, bool localUsersOnly=false)
        {
            SWLog.WriteEntry(startuplog, "*******LoadUsersFromDisk*******");
            bool feedback = true;
            bool firstUser = true;
            bool oldPasswordFound = false;
            // The target list is cleared first, so afterwards it holds only what this load finds.
            if (theUsers.usersList.Count > 0)
                theUsers.usersList.RemoveRange(0, theUsers.usersList.Count);
            // One serializer is built and reused for every file in the folder.
            XmlSerializer deserializer = new XmlSerializer(typeof(User));
            string[] filePaths = null;
            try
            {
                // A missing or unreadable usersFolder is logged and leaves filePaths null, so the
                // method carries on with an empty list instead of throwing.
                filePaths = Directory.GetFiles(usersFolder, "*.xml");
            }
            catch
            {
                SWLog.WriteEntry(startuplog, "Get Files Failed");
            }
            if (filePaths != null)
            {
                foreach (string filePath in filePaths)
                    if ((!string.IsNullOrEmpty(filePath)) && (Path.GetFileName(filePath) != "Default.xml"))
                    {
                        try
                        {
                            // FileMode.Open throws if the file disappeared after the listing; the
                            // catch below handles that like a corrupt file.
                            using (FileStream stream = File.Open(filePath, FileMode.Open))
                            {
                                User user = (User)deserializer.Deserialize(stream);
                                if (user != null)
                                {

                                    // Fix for old way of storing password (plain text)
                                    try
                                    {
                                        // A missing or empty salt marks a record from the
                                        // plain-text scheme. HashUserPass turns its pin into a
                                        // salted hash, and oldPasswordFound makes the closing save
                                        // write the upgraded record back.
                                        if ((user.sPass == null) || (user.sPass.Length == 0))
                                        {
                                            HashUserPass(user);
                                            oldPasswordFound = true;
                                        }
                                    }
                                    catch
                                    {
                                    }

                                    // Copy old setting to new setting if valid
                                    if (!string.IsNullOrWhiteSpace(user.networkScanFolder) && string.IsNullOrWhiteSpace(user.baseNetworkFolder))
                                        user.baseNetworkFolder = user.networkScanFolder;

                                    // These checks run only on request because they change shared
                                    // state: appSettings.allowLocalFolderBrowsing and currentUser.
                                    if (checkUsersHome)
                                    {
                                        user.RemoveHomeFolderFromUsersFolderList();

                                        // ignore allowLocalFolderBrowsing for embedded version.
                                        if (isEmbedded)
                                            appSettings.allowLocalFolderBrowsing = false;

                                        // With local browsing off, a user who scans to a local
                                        // folder whose path does not contain restrictedScanFolder
                                        // is pointed at restrictedScanFolder followed by the
                                        // localized scan folder name. The Contains test is a
                                        // substring match, so any path that includes the
                                        // restricted folder is left alone.
                                        if ((appSettings.allowLocalFolderBrowsing == false) &&
                                            (user.useScanFolderInfo == true) &&
                                            (user.useNetworkFolder == false) &&
                                            (user.scanFolder.Contains(restrictedScanFolder) == false))
                                        {
                                            if (firstUser)
                                                user.scanFolder = restrictedScanFolder + SmartWorks_MFP6.Properties.Resources.ScanString;
                                        }

                                        // The stored currentUser is swapped for the freshly read
                                        // object of the same name, so later edits and saves act on
                                        // the instance that now sits in the list.
                                        if (currentUser != null)
                                        {
                                            if (user.name == currentUser.name)
                                                currentUser = user;
                                        }
                                    }

                                    // With localUsersOnly, records whose userType isn't
                                    // LocalUserType are still read and upgraded, then left out of
                                    // the list.
                                    if (localUsersOnly)
                                    {
                                        if (user.userType == UserType.LocalUserType)
                                            theUsers.AddUser(user);
                                    }
                                    else
                                        theUsers.AddUser(user);
                                }
                            }
                        }
                        catch
                        {
                            // A file that fails to open or deserialize is logged and reported
                            // through OnMFPInitFail, and the loop moves on, so one corrupt record
                            // does not stop the others loading.
                            SWLog.WriteEntry(startuplog, "Load USers Failed");
                            OnMFPInitFail(filePath, false, true);
                        }

                    }
            }

            // SaveAllUsers writes the App's users list, not theUsers. It saves with reloading off,
            // so this save does not start another load.
            if (((feedback == true) && (firstUser != false)) 
                    || ((feedback == true) && (oldPasswordFound != false)))
                SaveAllUsers();

            return feedback;
        }

        /// <summary>
        /// Order matters here: the pin is hashed first, HashPassword returns the salt through its
        /// out parameter, the hash goes to pass and the salt to sPass, and only then is the pin
        /// blanked. A non-null sPass is what later loads and saves use to tell that a record is
        /// already hashed.
        /// </summary>
        private void HashUserPass(User u)
        {
            Hash hash = new Hash();
            byte[] _salt;
            u.pass = hash.HashPassword(u.pin, out _salt);
            u.sPass = _salt;
            u.pin = "";
        }

        /// <summary>
        /// Load Users
        /// </summary>
        public bool LoadUsers(bool checkUsersHome = false)
        {
            // Decides which profile is active. With the user system on, all users are loaded into
            // users; if no administrator is found the system is switched off, and the block below
            // falls back to Default.xml as currentUser.
            SWLog.WriteEntry(startuplog, "*******Load Users*******");
            if (appSettings.UsersActive == true)
            {
                if (LoadUsersFromDisk(users, checkUsersHome) == false)
                {
                    // A failed load also clears startupOk and returns at once, without loading the
                    // default profile.
                    appSettings.UsersActive = false;
                    startupOk = false;
                    return (false);
                }


                // Without any administrator, UsersActive is turned off in appSettings, which sends
                // control into the default-profile block below.
                if (users.CheckForAdministrator() == false)
                {
                    appSettings.UsersActive = false;
                }
            }

            bool feedback = true;
            if (appSettings.UsersActive == false)
            {
                // Starts as an empty array, so a failed folder search simply skips the loop.
                string[] filePaths = new string[0];
                try
                {
                    filePaths = Directory.GetFiles(usersFolder, "Default.xml");
                }
                catch
                { }

                User user = null;
                int num = 0;
                XmlSerializer deserializer = new XmlSerializer(typeof(User));
                foreach (string filePath in filePaths)
                {
                    // num limits the work to the first pass, and the read always uses
                    // filePaths[0]; the exact search pattern yields at most one path in any case.
                    if (num == 0)
                    {
                        num++;
                        try
                        {
                            using (FileStream stream = File.Open(filePaths[0], FileMode.Open))
                            {
                                user = (User)deserializer.Deserialize(stream);
                                if (user != null)
                                    currentUser = user;
                            }
                        }
                        catch                        
                        {
                            // A corrupt default profile is reported and replaced by a new User
                            // held only in memory. If no Default.xml exists at all, the loop does
                            // nothing and currentUser keeps its previous value.
                            OnMFPInitFail(filePaths[0], false, true);
                            currentUser = new User();
                        }
                    }
                }
                if (feedback == true)
                {
                    // Subscribers are notified after currentUser may have changed; the
                    // null-conditional call does nothing when there are no subscribers.
                    ChangeUserEvent?.Invoke();
                    return (true);
                }
                return (false);
            }
            // Reached only while the user system stays on; ChangeUserEvent is not raised on this
            // path.
            return (true);
        }

        /// <summary>
        /// Exexute change user event
        /// </summary>
        internal void InvokeChangeUserEvent()
        {
            // Gives code outside App a way to raise ChangeUserEvent.
            ChangeUserEvent?.Invoke();
        }

        /// <summary>
        /// Import Users from USB stick
        /// </summary>
        /// <param name="filePath"></param>
        public void ImportUsers(string filePath)
        {
            ExportUsers exportUsers = new ExportUsers();
            // Imported records go into the live users list; this method does not save or reload
            // them afterwards.
            exportUsers.Import(filePath, users);
        }

        /// <summary>
        /// Export all local users to USB stick
        /// </summary>
        /// <param name="filePath"></param>
        public void ExportUsers(string filePath)
        {
            // Pending in-memory changes are written first, so the export, which is read back from
            // disk, includes them.
            SaveAllUsers();
            Users theUsers = new Users();

            // only get local users, ignore active directory users.
            LoadUsersFromDisk(theUsers, false, true); 
            // A count of one or zero is treated as nothing to export, so a single local account
            // shows a message instead of producing a file.
            if (theUsers.usersList.Count <= 1)
            {
                BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.NOUsersToExportString);
                return;
            }

            ExportUsers exportUsers = new ExportUsers();
            exportUsers.Export(theUsers, filePath);
        }

        #endregion


        #region Functions

        /// <summary>
        /// Execute Change Theme event
        /// </summary>
        internal void InvokeChangeTheme()
        {
            ChangeThemeEvent?.Invoke();
        }

        /// <summary>
        /// Set Current User
        /// </summary>
        /// <param name="name">user name</param>
        public void SetCurrentUser(string name, string password, bool bSaveCurrentUser = true)
        {
            // current user network shared folder
            if ((currentUser!=null) && (currentUser.useScanFolderInfo == true) && (currentUser.useNetworkFolder == true)
                && (currentUser.userfoldershareType == folderShareType.Windows_share))
            {
                // Before switching users, any Windows share opened for the outgoing user's network
                // scan folder is closed. Errors are ignored so a lost connection doesn't block the
                // switch.
                string serverStr = GetServerPath(currentUser.networkServer, currentUser.networkScanFolder);
                try
                {
                    if (!string.IsNullOrWhiteSpace(serverStr))
                        ConnectToSharedFolder.Close(serverStr);
                }
                catch
                {

                }
            }

            // The outgoing user is saved before currentUser is replaced; SaveCurrentUser writes
            // only a modified user or the Default profile.
            if (bSaveCurrentUser == true)
                SaveCurrentUser();

            bool bFailed = false;
            // For an Active Directory user, the record is fetched and marked modified. With the
            // home-directory option on, the login password is kept encrypted in
            // userCredentialsPasswordSec; SaveUser blanks that field on the next save.
            if ((appSettings.UseActiveDirectory == true) 
                  && (users.IsUserActiveDirectory(name) == true))
            {
                currentUser = users.GetUserInfo(name);
                currentUser.modified = true;
                if (currentUser.activeDirectoryUseHomeDirectory == true)
                    currentUser.userCredentialsPasswordSec = SecString.Encrypt(password);

                // Here bFailed only records that the Active Directory branch has already set
                // currentUser, so the plain lookup below is skipped.
                bFailed = true;
            }

            // Local users are looked up by name alone; within this method the password argument is
            // used only for Active Directory users with a home directory.
            if (bFailed == false)
                currentUser = users.GetUserInfo(name);

            // The UI is then rebuilt for the new user: temporary folders are pruned, visible
            // functions refreshed through ChangeFunctionsEvent, the theme reloaded and announced,
            // and SetupUITimer run, all before ChangeUserEvent fires.
            CheckUserFolderIds(currentUser);
            SetVisableMainFunctions();
            LoadTheme(appSettings.theme, appSettings.themeBackground);
            ChangeThemeEvent?.Invoke();
            SetupUITimer();            

            ChangeUserEvent?.Invoke();
            // For administrators, Switcher's remembered last view is reset before every user is
            // sent to the home view.
            if (currentUser.userLevel == UserLevel.Administrator)
                Switcher.ResetLastView();

            Switcher.Switch(MyViews.VIEW_HOME);
        }

        /// <summary>
        /// Check User Ids
        /// </summary>
        /// <param name="user"></param>
        void CheckUserFolderIds(User user)
        {
            SWLog.WriteEntry(startuplog, "CheckUserFolderIds");
            try
            {
                if ((user != null) && (user.userFolders != null) && (user.userFolders.Count > 0))
                {
                    List<UsersFolderItem> tempFolders = new List<UsersFolderItem>();
                    // Temporary entries are collected first and removed in a second loop, because
                    // removing items from a List inside its own foreach throws
                    // InvalidOperationException.
                    foreach (UsersFolderItem folder in user.userFolders)
                    {
                        if (folder.isTemp == true)
                            tempFolders.Add(folder);
                    }

                    if (tempFolders.Count > 0)
                    {
                        foreach (UsersFolderItem folder in tempFolders)
                        {
                            user.userFolders.Remove(folder);
                        }
                    }
                }
            }
            catch
            {
                // Any failure is logged and the folder list is left as it stood when the error
                // occurred.
                SWLog.WriteEntry(startuplog, "CheckUserFolderIds - failed");                
            }
        }

        /// <summary>
        /// Save All Users
        /// </summary>
        public void SaveAllUsers()
        {
            SWLog.WriteEntry(startuplog, "******Save All Users**********");
            foreach (User user in users.usersList)
            {
                user.modified = true;
                // Reloading is turned off because LoadUsers would clear users.usersList while this
                // foreach is still enumerating it, and would also reload once per user.
                SaveUser(user, false);
            }
        }

        /// <summary>
        /// Save User
        /// When this function is called the settings
        /// windows will be modfied. This code also removes
        /// password if users null.
        /// </summary>
        /// <param name="user">user</param>
        /// <param name="bCreateWindowuser">Create Windows folder if None</param>
        /// <param name="saveSID">if TRUE, save the SID number in the user XML file</param>
        public void SaveUser(User user, bool bCreateWindowuser, bool saveSID)
        {
            // Only on the embedded build, and only when asked, a local Windows account named after
            // the user is created. Its password is the plain pin if set, otherwise the decrypted
            // adminSecString; with neither, no account is made.
            if ((bCreateWindowuser == true) && (isEmbedded == true))
            {
                string passStr = string.Empty;
                if (!string.IsNullOrWhiteSpace(user.pin))
                    passStr = user.pin;
                else
                    if (!string.IsNullOrWhiteSpace(user.adminSecString))
                    passStr = SecString.Decrypt(user.adminSecString);

                // create local windows account if NONE exists; its password is the kiosk's, so it
                // is kept as set and doesn't expire
                if (!string.IsNullOrWhiteSpace(passStr))
                    LocalWindowsUser.CreateLocalWindowsAccount(user.name, passStr, user.name, user.name, false, false);

                // userAllowedSharing is set whenever this block runs, including when no password
                // was available and no account was created.
                user.userAllowedSharing = true;
            }

            // The user's security identifier is read from the local account and stored encrypted.
            // If the lookup throws, the field keeps its old value and the save still goes ahead.
            if (saveSID == true)
            {
                try
                {
                    string sidStr = LocalWindowsUser.GetSecIdString("", user.name);
                    user.userSecDesSecString = SecString.Encrypt(sidStr);
                }
                catch
                {

                }
            }

            // Ends in the two-argument overload with loadUsers left true, so this save also
            // reloads the users.
            SaveUser(user);
        }

        /// <summary>
        /// Save User
        /// When this function is called the settings
        /// windows will be modfied. This code also removes
        /// password if users null.
        /// </summary>
        /// <param name="user">user</param>
        /// <param name="loadUsers">user</param>
        public void SaveUser(User user, bool loadUsers = true)
        {
            SWLog.WriteEntry(startuplog, "******Save User**********");
            try
            {
                // Creating the folder first lets the first save succeed on a fresh install;
                // CreateDirectory does not fail when the folder already exists.
                Directory.CreateDirectory(usersFolder);            
            }
            catch
            {
                SWLog.WriteEntry(startuplog, "CreateDirectory(usersFolder) Failed");
            }

            // Temporary folder entries are pruned so they never reach the saved file.
            CheckUserFolderIds(user);
            XmlSerializer serializer = new XmlSerializer(typeof(User));

            try
            {
                // FileMode.Create truncates any existing file, so the record is replaced whole.
                // The file name is the user name plus .xml, which is the name DeleteUserFile looks
                // for.
                using (FileStream stream = File.Open(Path.Combine(usersFolder, user.name + ".xml"), FileMode.Create))
                {
                    // If Password hashing not found hash the password
                    if ((user.userType == UserType.LocalUserType) && (user.name != "Default") && (user.sPass == null))
                        HashUserPass(user);

                    // Active Directory records are written without pass and salt, and, with the
                    // home-directory option, without the stored network password. These fields are
                    // cleared on the in-memory object too, so after saving that user holds no
                    // credentials in memory either.
                    if (user.userType == UserType.ActiveDirectoryUserType)
                    {
                        if (user.activeDirectoryUseHomeDirectory == true)
                            user.userCredentialsPasswordSec = "";
                        user.pass = null;
                        user.sPass = null;
                    }

                    // Remove plain txt (old method now in hash windows)
                    user.pin = "";
                    // modified is cleared before serializing, so both the file and the object read
                    // as unchanged.
                    user.modified = false;
                    serializer.Serialize(stream, user);
                    stream.Flush();
                }
            }
            catch (Exception ex)
            {
                // Write errors are only logged; the caller receives no signal, and the reload
                // below still runs.
                SWLog.WriteEntry(startuplog, "Serialize failed");
                SWLog.WriteEntry(startuplog, ex.Message);
            }

            // The reload goes through LoadUsers, which rereads the user files and, if the user
            // system is off, replaces currentUser with the default profile.
            if (loadUsers == true)
                LoadUsers();
        }

        /// <summary>
        /// Save current user
        /// </summary>
        public void SaveCurrentUser()
        {
            if (currentUser != null) {
                // The Default profile is written on every call; other users only when IsModified
                // reports a change.
                if ((currentUser.IsModified() == true) || (currentUser.name == "Default"))
                    SaveUser(currentUser);
            }
        }

        /// <summary>
        ///  Create Current User Network Credentials
        /// </summary>
        /// <param name="userName">userName</param>
        /// <param name="password">password</param>
        /// <param name="domain">domain</param>
        /// <returns>network credentals</returns>
        public static System.Net.NetworkCredential MakeNetworkCredentials(string userName, string password, string domain)
        {
            System.Net.NetworkCredential networkInfo;
            if (domain == "")
                networkInfo = new System.Net.NetworkCredential(userName, password);
            else
                networkInfo = new System.Net.NetworkCredential(userName, password, domain);
            return networkInfo;
        }

        /// <summary>
        /// Get Qiaklity Setting From String
        /// </summary>
        /// <param name="qs">string</param>
        /// <returns>QUALITY_SETTING</returns>
        public string GetQualityStr(QUALITY_SETTING qs)
        {
            // Any value other than the three known settings falls back to the standard label.
            string qualityStr = SmartWorks_MFP6.Properties.Resources.QualityStandardString;
            if (qs == QUALITY_SETTING.QUALITY_LOW)
                qualityStr = SmartWorks_MFP6.Properties.Resources.QualityLowString;
            if (qs == QUALITY_SETTING.QUALITY_STANDARD)
                qualityStr = SmartWorks_MFP6.Properties.Resources.QualityStandardString;
            if (qs == QUALITY_SETTING.QUALITY_HIGH)
                qualityStr = SmartWorks_MFP6.Properties.Resources.QualityHighString;
            return qualityStr;
        }

        /// <summary>
        /// Get Quality From String
        /// </summary>
        /// <param name="qualityStr">string</param>
        /// <returns>QUALITY_SETTING</returns>
        public QUALITY_SETTING GetQualityFromString(string qualityStr)
        {
            // Reverse of GetQualityStr against the same resource labels; any string that is not
            // one of the three labels yields QUALITY_STANDARD.
            QUALITY_SETTING qs = QUALITY_SETTING.QUALITY_STANDARD; ;
            if (qualityStr == SmartWorks_MFP6.Properties.Resources.QualityLowString)
                qs = QUALITY_SETTING.QUALITY_LOW;
            if (qualityStr == SmartWorks_MFP6.Properties.Resources.QualityStandardString)
                qs = QUALITY_SETTING.QUALITY_STANDARD;
            if (qualityStr == SmartWorks_MFP6.Properties.Resources.QualityHighString)
                qs = QUALITY_SETTING.QUALITY_HIGH;
            return qs;
        }

        /// <summary>
        /// Get quality string name List
        /// </summary>
        /// <param name="nameList">quality name Stirng List</param>
        public void GetQualityNameList(List<string> nameList)
        {
            // Appends in low, standard, high order and does not clear the list first.
            nameList.Add(SmartWorks_MFP6.Properties.Resources.QualityLowString);
            nameList.Add(SmartWorks_MFP6.Properties.Resources.QualityStandardString);
            nameList.Add(SmartWorks_MFP6.Properties.Resources.QualityHighString);
        }

        /// <summary>
        /// Get file type from string
        /// </summary>
        /// <param name="ft">string</param>
        /// <returns>file type</returns>
        public InternalFileType GetInternalFileTypeFromString(string ftStr)
        {
            InternalFileType fileType = InternalFileType.PDF;
            List<FileType> fileTypeList = new List<FileType>();
            // The full list, in colour mode with multipage entries, is built so every name can be
            // searched. An unknown name returns PDF; the loop does not stop at a match, so the
            // last entry with that name would win.
            GetFileTypeList(fileTypeList, ColourMode.Colour, true);
            if (fileTypeList.Count != 0)
            {
                for (int i = 0; i < fileTypeList.Count; i++)
                    if (ftStr == fileTypeList[i].name)
                        fileType = fileTypeList[i].fileType;
            }
            return fileType;
        }

        /// <summary>
        /// Is Multipage File Type
        /// </summary>
        /// <returns>true if valid type</returns>
        internal bool IsMultipageFileType()
        {
            // Reads currentPreset, which must be set before this is called.
            return (IsMultipageFileType(currentPreset.scanFileType));
        }

        /// <summary>
        /// Is Multipage File Type
        /// </summary>
        /// <returns>true if valid type</returns>
        internal bool IsMultipageFileType(InternalFileType ft)
        {
            // MPDF, MTIFF and MPDFEnc are the multipage types; every other value, RAW_TIF
            // included, counts as single page.
            if ((ft == InternalFileType.MPDF) || (ft == InternalFileType.MTIFF) || (ft == InternalFileType.MPDFEnc))
                return true;
            return false;
        }

        /// <summary>
        /// Is this file type encrypted PDF
        /// </summary>
        /// <param name="ft"></param>
        /// <returns></returns>
        internal bool IsPDFEcryptedFileType(InternalFileType ft)
        {
            if ((ft == InternalFileType.PDFEnc) || (ft == InternalFileType.MPDFEnc))
                return true;
            return false;
        }

        /// <summary>
        /// Get file type name string
        /// </summary>
        /// <param name="ft">type</param>
        /// <returns>string</returns>
        public string GetFileTypeString(InternalFileType ft)
        {
            // RAW_TIF is not in the list below, so it gets its own label; any other type missing
            // from the list yields an empty string. The first match wins, so PDFA is named
            // "PDF/A".
            if (ft == InternalFileType.RAW_TIF)
                return "TIFF";

            List<FileType> fileTypeList = new List<FileType>();
            GetFileTypeList(fileTypeList, ColourMode.Colour, true);
            if (fileTypeList.Count != 0)
            {
                for (int i = 0; i < fileTypeList.Count; i++)
                    if (ft == fileTypeList[i].fileType)
                        return fileTypeList[i].name;                        
            }
            return "";
        }

        /// <summary>
        /// Get File Type List - Fadgi
        /// </summary>
        /// <param name="fileTypeList">file name string list</param>
        public void GetFadgiFileTypeList(List<FileType> fileTypeList, ColourMode cm, bool multipageValid)
        {
            FileType fileType;

            // Both "PDF" and "PDF/A" below map to InternalFileType.PDFA, so choosing either gives
            // the same internal type.
            fileType = new FileType("TIFF", InternalFileType.TIFF);
            fileTypeList.Add(fileType);

            fileType = new FileType("PDF", InternalFileType.PDFA);
            fileTypeList.Add(fileType);

            fileType = new FileType("PDF/A", InternalFileType.PDFA);
            fileTypeList.Add(fileType);
            if (multipageValid)
            {
                fileType = new FileType(SmartWorks_MFP6.Properties.Resources.MultiPagePDFString, InternalFileType.MPDF);
                fileTypeList.Add(fileType);

                fileType = new FileType(SmartWorks_MFP6.Properties.Resources.MultipageTiffString, InternalFileType.MTIFF);
                fileTypeList.Add(fileType);
            }
        }

        /// <summary>
        /// Get File Type List
        /// </summary>
        /// <param name="fileTypeList">file name string list</param>
        public void GetFileTypeList(List<FileType> fileTypeList, ColourMode cm, bool multipageValid)
        {
            FileType fileType;


            // Appends choices in display order without clearing the caller's list, so passing a
            // list that already has entries produces duplicates.
            fileType = new FileType("PDF", InternalFileType.PDF);
            fileTypeList.Add(fileType);

            fileType = new FileType(SmartWorks_MFP6.Properties.Resources.PDFEncrytedString, InternalFileType.PDFEnc);
            fileTypeList.Add(fileType);

            // multipageValid inserts the three multipage entries right after the two single-page
            // PDF entries.
            if (multipageValid)
            {
                fileType = new FileType(SmartWorks_MFP6.Properties.Resources.MultiPagePDFString, InternalFileType.MPDF);
                fileTypeList.Add(fileType);

                fileType = new FileType(SmartWorks_MFP6.Properties.Resources.MultiPagePDFEncrytedString, InternalFileType.MPDFEnc);
                fileTypeList.Add(fileType);

                fileType = new FileType(SmartWorks_MFP6.Properties.Resources.MultipageTiffString, InternalFileType.MTIFF);
                fileTypeList.Add(fileType);
            }

            // JPEG is offered only for colour modes other than BlackAndWhite and Auto; for
            // example, Colour and Greyscale include it.
            if ((cm != ColourMode.BlackAndWhite) && (cm != ColourMode.Auto))
            {
                fileType = new FileType("JPEG", InternalFileType.JPG);
                fileTypeList.Add(fileType);
            }

            fileType = new FileType("TIFF", InternalFileType.TIFF);
            fileTypeList.Add(fileType);

            fileType = new FileType("PDF/A", InternalFileType.PDFA);
            fileTypeList.Add(fileType);

            fileType = new FileType("DWF", InternalFileType.DWF);
            fileTypeList.Add(fileType);

        }

        /// <summary>
        /// Switch the application and settings to first function
        /// </summary>
        public void SetVisableMainFunctions()
        {
            // Only raises ChangeFunctionsEvent; what is shown or switched is decided by its
            // subscribers.
            ChangeFunctionsEvent?.Invoke();            
        }

        /// <summary>
        /// Check Email is valid
        /// </summary>
        /// <param name="email">email</param>
        /// <returns>true if valid</returns>
        public bool IsValidEmailAddress(string email)
        {
            try
            {
                // MailAddress also accepts input with a display name in front of an address in
                // angle brackets, so the parsed Address is compared with the input. Such input
                // parses but fails the comparison, while a bare address passes. Parse errors,
                // including null or empty input, return false.
                MailAddress m = new MailAddress(email);
                return (m.Address == email);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Check Port Number
        /// </summary>
        /// <param name="port">port</param>
        /// <returns>true if valid</returns>
        public bool IsValidEmailPort(int port)
        {
            bool feedback = false;
            // Accepts 1 to 65535, the TCP port range without zero; for example 25 and 587 pass,
            // while 0 and 70000 fail.
            if ((port > 0) && (port <= 65535))
                feedback = true;
            return feedback;
        }

        /// <summary>
        /// Send last scan to email
        /// </summary>
        /// <returns>true if sent</returns>
        public bool SendScantoEmail()
        {
            string attachmentName  = lastScanFilePath;
            // For multipage types the attachment is the file named by GetScanLastFileName rather
            // than lastScanFilePath. If that file is missing, or the email details are not set,
            // the method returns false without showing anything.
            if (IsMultipageFileType(currentPreset.scanFileType))
                attachmentName = GetScanLastFileName();
            if (File.Exists(attachmentName))
            {
                if (appSettings.emailDetailsSet == true)
                {
                    EmailWindow window = new EmailWindow();
                    // ShowDialog returns a nullable bool; only an explicit true, meaning the user
                    // confirmed the dialog, goes on to send.
                    bool? dresult = window.ShowDialog();
                    if ((dresult.HasValue) && (dresult.Value))
                    {
                        try
                        {
                            WaitWindow waitWindow = new WaitWindow();
                            waitWindow.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
                            waitWindow.SetSecondTitleMessage(SmartWorks_MFP6.Properties.Resources.SendingEmailString);
                            waitWindow.Show();
                            string email_file = lastScanFilePath;
                            // Single-page scans go through CheckFileSizeForEmail, which may return
                            // a reduced copy; an empty result falls back to GetActualLastScanName.
                            if (IsMultipageFileType(currentPreset.scanFileType))
                                email_file = attachmentName;
                            else
                            email_file = CheckFileSizeForEmail();
                            
                            if(email_file == "")
                                email_file = GetActualLastScanName();
                            
                            window.emailSetup.Attachments = new List<string>();
                            window.emailSetup.Attachments.Add(email_file);
                            bool sentOk = false;
                            try
                            {
                                // Send exceptions are folded into sentOk=false, so the wait window
                                // still closes and the failure dialog is shown.
                                sentOk = EmailSMPT.Send(window.emailSetup);
                            }
                            catch
                            {
                                sentOk = false;
                            }

                            // Any attachment path other than GetActualLastScanName() is deleted
                            // after sending, which removes reduced or temporary copies; delete
                            // errors are ignored.
                            if ((email_file != GetActualLastScanName())&& File.Exists(email_file))
                            {
                                try
                                {
                                    File.Delete(email_file);
                                }
                                catch
                                {
                                }
                            }

                            waitWindow.Close();
                            if (sentOk == false)
                                SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ErrorSendEmailFailed);
                        }
                        catch
                        {
                            SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ErrorSendEmailFailed);
                        }
                    }
                }
                else
                    return false;
            }
            else
                return false;
            // true means the send dialog was reached, not that the mail went out; send failures
            // are reported to the user instead.
            return true;
        }

        /// <summary>
        /// Returns the path to attach for a single-page scan, reducing the file through taltaDor
        /// when it is larger than the configured limit.
        /// </summary>
        string CheckFileSizeForEmail()
                {
            bool isTempLocalScanName = false;
            string tempEmailFileName = "";
            
            // For a temporary local directory the temp copy (lastScanFilePath) is measured,
            // reduced and attached.
            string attachmentName = GetActualLastScanName();
            if (IsUsingTempLocalDirectory())
                    {
                attachmentName = lastScanFilePath;
                isTempLocalScanName = true;
                tempEmailFileName = attachmentName;
            }

            // FileInfo.Length throws FileNotFoundException for a missing file; SendScantoEmail's
            // try block catches that and shows the send-failed dialog.
            FileInfo fileInfo = new FileInfo(attachmentName);
            long reductionCount = fileInfo.Length;
            // The limit is converted from megabytes to bytes; for example, 10 MB gives 10 × 1024 ×
            // 1024 = 10,485,760.
            long maxEmailSize = appSettings.DefaultEmailMaxAttachSizeMB * 1024 * 1024;

            bool resizeOk = true;
            String ext = Path.GetExtension(attachmentName);
            // Files with the .dwf extension are never reduced.
            if (ext == ".dwf")  // can't resize dwf files
                resizeOk = false;

            // Reduction runs only if auto-reduce is on, a positive limit is set, the file exists
            // and is larger than the limit, and it is not DWF. For example, with a 10 MB limit a
            // 14 MB scan is reduced and a 9 MB one is attached as it is.
            if ((appSettings.DefaultMaxAttachAutoReduce == true)
                    && (appSettings.DefaultEmailMaxAttachSizeMB > 0)
                    && File.Exists(attachmentName)
                    && (reductionCount > maxEmailSize) 
                    && resizeOk)
                    {
                // attachmentName may be modified.
                Task.Run(async () => { 
                    // The await runs on a pool thread and Wait blocks the caller until it ends.
                    // Because that thread has no UI synchronization context, the continuation does
                    // not need the blocked UI thread. The returned path replaces attachmentName.
                    attachmentName = await taltaDor.ReduceFileSizeForEmail(attachmentName, maxEmailSize);
                }).Wait();
            }

            // A file still over the limit after any reduction triggers a warning but is attached
            // anyway.
            if ((File.Exists(attachmentName)) && (new FileInfo(attachmentName).Length > maxEmailSize))
                SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.WarningEmailAttachmentSizeString);

            // When the temp copy was reduced into a new file, the unreduced temp copy is deleted.
            // If nothing was reduced, the paths match and the copy is kept for attaching.
            if (isTempLocalScanName && (attachmentName!= tempEmailFileName) && File.Exists(tempEmailFileName))
            {
                try
                {
                    File.Delete(tempEmailFileName);
                }
                catch
                {

                }
            }

            return attachmentName;
                    }

        /// ####################### AD email lookups
        #region EmailLookup

        public void UpdateADEmailDirectory()
        {
            // The list is cleared first; if the user system is off or the directory type isn't AD,
            // it stays empty and the saved file is left untouched.
            emailDirectoryList.Clear();
            if (appSettings.UsersActive == true)
            {
                try
                {
                    if ((appSettings.UseActiveDirectory == true) && (appSettings.directoryServicesType == DirecoryServicesType.AD) && GetDomainName(out string domain))
                    {
                        // Binds to the domain with the current user's stored credentials,
                        // decrypted from userCredentialsPasswordSec. An empty UserPrincipal used
                        // as the query-by-example filter matches every user account in the domain.
                        PrincipalContext context = new PrincipalContext(ContextType.Domain, domain, currentUser.userCredenatialsName, SecString.Decrypt(currentUser.userCredentialsPasswordSec));
                        UserPrincipal fU = new UserPrincipal(context);
                        PrincipalSearcher ps = new PrincipalSearcher(fU);
                        foreach (UserPrincipal u in ps.FindAll())
                        {
                            // Accounts without an email address are skipped; duplicate addresses
                            // are kept.
                            if (u != null && !string.IsNullOrEmpty(u.EmailAddress))
                                emailDirectoryList.Add(u.EmailAddress);
                        }

                        // Only a non-empty result is saved, so an empty search keeps the previous
                        // emailDirectory.xml.
                        if (emailDirectoryList.Count > 0)
                            SaveEmailDirectory();
                        else
                            SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog("No Emails Found");
                    }
                }
                catch (System.Exception ex)
                {
                    // Any bind or search error, including a null currentUser, is shown together
                    // with the exception text.
                    SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog("Email Look up Error\n" + ex.Message);
                }
            }
        }

        private bool LoadEmailDirectory()
        {
            string filePath = Path.Combine(settingsFolder, "emailDirectory.xml");
            bool feedback = false;
            try
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(List<string>));
                using (FileStream stream = File.Open(filePath, FileMode.Open))
                {
                    // The saved list replaces emailDirectoryList wholesale; if the file is missing
                    // or unreadable, the assignment never happens and the current list stays.
                    emailDirectoryList = (List<string>) deserializer.Deserialize(stream);
                }
            }
            catch
            {
                feedback = false;
            }
            return feedback;
        }

        private bool SaveEmailDirectory()
        {
            // An empty list is never written, so an existing file is not overwritten with nothing;
            // FileMode.Create truncates the older file before writing.
            if (emailDirectoryList.Count > 0)
            {
                string filePath = Path.Combine(settingsFolder, "emailDirectory.xml");
                bool feedback = false;
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<string>));
                    using (FileStream stream = File.Open(filePath, FileMode.Create))
                    {
                        serializer.Serialize(stream, emailDirectoryList);
                        stream.Flush();
                    }
                }
                catch
                {
                    feedback = false;
                }
                return feedback;
            }
            return true;
        }

        #endregion
        

        /// <summary>
        /// Open an image file from cloud (Dropbox etc)
        /// </summary>
        /// <param name="cloudServiceName">Cloud Service Name</param>
        /// <returns>true if Opened file type</returns>
        public bool OpenFileFromCloud(CloudServiceName cloudServiceName)
        {
            try
            {
                // Only Dropbox and Box are handled, and only when IsCloudServiceAvailable allows
                // downloading; every other case returns false.
                if ((cloudServiceName == CloudServiceName.CSN_DROPBOX) ||
                    (cloudServiceName == CloudServiceName.CSN_BOX))
                {
                    if (IsCloudServiceAvailable(cloudServiceName, CloudServiceFunction.CSF_DOWNLOAD))
                    {
                        string localPath;
                        // The downloaded file must exist locally before any state changes; it then
                        // becomes both lastScanFilePath and openFilename.
                        if (SpawnCloudAppForFileDownload(out localPath, cloudServiceName) && !string.IsNullOrWhiteSpace(localPath) && File.Exists(localPath))
                        {
                            lastScanFilePath = localPath;
                            openFilename = localPath;

                            // The administrator's print preset, found by its localized name, is
                            // selected before the colour mode below is written to currentPreset.
                            Preset selectPreset = presets.GetPresetAdmin(SmartWorks_MFP6.Properties.Resources.PresetPrintString, PresetType.PRINT_PRESET);
                            SetCurrentPreset(selectPreset.PresetName, PresetType.PRINT_PRESET);

                            WaitWindow2 waitWindow = new WaitWindow2();
                            waitWindow.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
                            waitWindow.Show();

                            // GetFileInfo fills openFileInfo, including format, page count and
                            // per-page colour depth, while the wait window is shown.
                            taltaDor.GetFileInfo(openFilename, out openFileInfo);

                            waitWindow.Close();

                            bool fileLoaded = SetCurrentPresetColourModeFromFileInfo(openFileInfo);
                            if (fileLoaded)
                            {
                                fileOpenForPrint = true;
                                fileOpenEdit = false;
                                // The page count is stored only for files with more than one page;
                                // for a single page, fileopenForPrintNumPages keeps its previous
                                // value.
                                fileopenForPrintIsMultipage = (openFileInfo.pageCount > 1);
                                if (fileopenForPrintIsMultipage)
                                    fileopenForPrintNumPages = openFileInfo.pageCount;
                            }

                            return fileLoaded;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            catch
            {
                // Any exception from the download or from reading the file ends as false with
                // nothing shown.
                return false;
            }
        }

        /// <summary>
        /// Open an image file locally
        /// </summary>
        /// <param name="forPrint">TRUE for print</param>
        /// <returns>true if Opened file type</returns>
        public bool OpenFile(bool forPrint)
        {
            bool fileLoaded = false;
            // The go button label is chosen up front and applied at the end, even when the user
            // cancels or the colour depth is unrecognised; the XPS early return skips it.
            string goButtonText = "EDIT";
            if (forPrint)
                goButtonText = "PRINT";

            // OpenImageDia returns false on cancel, which leaves fileLoaded false and the open
            // flags unchanged.
            if (OpenImageDia(out openFilename))
            {
                if (forPrint)
                {
                    Preset selectPreset = presets.GetPresetAdmin(SmartWorks_MFP6.Properties.Resources.PresetPrintString, PresetType.PRINT_PRESET);
                    // The preset's own type is passed here, while the cloud path passes
                    // PRINT_PRESET explicitly.
                    SetCurrentPreset(selectPreset.PresetName, selectPreset.type);
                }

                WaitWindow2 waitWindow = new WaitWindow2();
                waitWindow.SetTitleMessage(SmartWorks_MFP6.Properties.Resources.PleaseWaitString);
                waitWindow.Show();

                taltaDor.GetFileInfo(openFilename, out openFileInfo);

                waitWindow.Close();

                // XPS files are refused with an error message once their info has been read.
                if (openFileInfo.format == FileFormatType.XPS)
                {
                    BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.FileErrorString);
                    return (false);
                }

                fileLoaded = SetCurrentPresetColourModeFromFileInfo(openFileInfo);
            }

            if (fileLoaded)
            {
                // The print and edit flags are set as opposites, so only one open mode is active
                // at a time.
                if (forPrint)
                {
                    fileOpenForPrint = true;
                    fileOpenEdit = false;
                    fileopenForPrintIsMultipage = (openFileInfo.pageCount > 1);
                    if (fileopenForPrintIsMultipage)
                        fileopenForPrintNumPages = openFileInfo.pageCount;
                }
                else
                {
                    fileOpenEdit = true;
                    fileOpenForPrint = false;
                }
            }

            Switcher.SetGoButtonStatus(goButtonText);

            return fileLoaded;
        }

        /// <summary>
        /// Image file info details, color mode for preset
        /// </summary>
        /// <param name="openFileInfo">Image File Info</param>
        /// <returns></returns>
        bool SetCurrentPresetColourModeFromFileInfo(FileDocumentInfo openFileInfo)
        {
            bool fileLoaded = false;
            // Zero pages, or a first-page depth not listed below, leaves the preset untouched and
            // returns false, which both callers treat as a file that didn't load.
            if (openFileInfo.pageCount > 0)
            {
                // Only the first page decides the mode. For example, a 1-bit page sets Auto, 8, 24
                // or 32-bit colour sets Colour, and 4 or 8-bit grey sets Greyscale.
                switch (openFileInfo.pages[0].colorDepth)
                {
                    case ColorDepthType.CM_MONOCHROME_1_BIT:
                        currentPreset.colourMode = ColourMode.Auto;
                        fileLoaded = true;
                        break;

                    case ColorDepthType.CM_COLOR_8_BIT:
                    case ColorDepthType.CM_COLOR_24_BIT:
                    case ColorDepthType.CM_COLOR_32_BIT:
                        currentPreset.colourMode = ColourMode.Colour;
                        fileLoaded = true;
                        break;

                    case ColorDepthType.CM_GRAY_4_BIT:
                    case ColorDepthType.CM_GRAY_8_BIT:
                        currentPreset.colourMode = ColourMode.Greyscale;
                        fileLoaded = true;
                        break;
                }
            }
            return fileLoaded;
        }

        #endregion // Functions
    }
}

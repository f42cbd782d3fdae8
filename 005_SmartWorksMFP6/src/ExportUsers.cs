using MFPAdminInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Windows;
using System.Xml.Serialization;
using SmartWorks_MFP6.Views;
using SmartWorks_MFP6.Properties;
using System.Windows.Controls;

namespace SmartWorks_MFP6
{

    /// <summary>
    /// Turns Users and the program-wide settings into lists of AES-encrypted XML blobs and back. An
    /// entry's key and IV depend only on its position in the list.
    /// </summary>
    class ExportUsers
    {
        private List<string> importErrorList = new List<string>();
        private List<byte[]> klist = new List<byte[]>();
        private List<byte[]> vlist = new List<byte[]>();

        private App pApp = (App)Application.Current;

        /// <summary>
        /// The order entries are added in sets the position-to-key mapping: index 0 is key0j and
        /// vector0j. Reordering these Adds makes files exported earlier undecryptable.
        /// </summary>
        public ExportUsers()
        {

            byte[] key0a = new byte[32]; // placeholder key
            byte[] key0b = new byte[32]; // placeholder key
            byte[] key0c = new byte[32]; // placeholder key
            byte[] key0d = new byte[32]; // placeholder key
            byte[] key0e = new byte[32]; // placeholder key
            byte[] key0f = new byte[32]; // placeholder key
            byte[] key0g = new byte[32]; // placeholder key
            byte[] key0h = new byte[32]; // placeholder key
            byte[] key0i = new byte[32]; // placeholder key
            byte[] key0j = new byte[32]; // placeholder key

            klist.Add(key0j);
            klist.Add(key0a);
            klist.Add(key0b);
            klist.Add(key0c);
            klist.Add(key0d);
            klist.Add(key0e);
            klist.Add(key0f);
            klist.Add(key0g);
            klist.Add(key0h);
            klist.Add(key0i);

            byte[] vector0a = new byte[16]; // placeholder vector
            byte[] vector0b = new byte[16]; // placeholder vector
            byte[] vector0c = new byte[16]; // placeholder vector
            byte[] vector0d = new byte[16]; // placeholder vector
            byte[] vector0e = new byte[16]; // placeholder vector
            byte[] vector0f = new byte[16]; // placeholder vector
            byte[] vector0g = new byte[16]; // placeholder vector
            byte[] vector0h = new byte[16]; // placeholder vector
            byte[] vector0i = new byte[16]; // placeholder vector
            byte[] vector0j = new byte[16]; // placeholder vector

            vlist.Add(vector0j);
            vlist.Add(vector0a);
            vlist.Add(vector0b);
            vlist.Add(vector0c);
            vlist.Add(vector0d);
            vlist.Add(vector0e);
            vlist.Add(vector0f);
            vlist.Add(vector0g);
            vlist.Add(vector0h);
            vlist.Add(vector0i);
        }

        /// <summary>
        /// Export the users
        /// </summary>
        /// <param name="tempUsers"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public List<byte[]> Export(Users tempUsers, string path)
        {
            List<byte[]> userEList = new List<byte[]>();

            // Uses an XmlSerializer to serialize the client
            XmlSerializer x = new XmlSerializer(typeof(User));

            // Each entry uses the next key. Each time the key index wraps past klistCount, the
            // vector index moves on. With 10 keys and 10 vectors, entries 0-8 use vector 0, entry
            // 9 uses key 9 with vector 1, and entries 10-18 use keys 0-8 with vector 1. Import
            // must replay the same sequence.
            int klistCount = klist.Count();
            int klistPos = 0;

            int vListCount = vlist.Count();
            int vListPos = 0;

            foreach (User user in tempUsers.usersList)
            {
                // Null entries are skipped before any key is taken, so they do not shift the key
                // sequence of later entries.
                if (user != null)
                {
                    // The decrypted passwords are written back into the objects in tempUsers
                    // themselves, not into copies. An empty string is left as it is.
                    if (user.userCredentialsPasswordSec != "")
                    {
                        string decPass = SecString.Decrypt(user.userCredentialsPasswordSec);
                        user.userCredentialsPasswordSec = decPass;
                    }
                    if (user.userEmailPasswordSec != "")
                    {
                        string decPass = SecString.Decrypt(user.userEmailPasswordSec);
                        user.userEmailPasswordSec = decPass;
                    }

                    // Cleared before serializing, so this field is never written to the export.
                    user.userSecDesSecString = string.Empty;
                    // we do not export admin user ( level 0 == admin )
                    if (user.userLevel == UserLevel.Administrator)
                    {
                        continue;
                    }

                    using (MemoryStream ms = new MemoryStream())
                    {
                        x.Serialize(ms, user);
                        // Serialize leaves the position at the end; without rewinding, ReadToEnd
                        // would return an empty string.
                        ms.Seek(0, SeekOrigin.Begin);
                        string str = new StreamReader(ms).ReadToEnd();
                        // we cycle through the key and vector list so that we add more randomness to the process. 
                        // we keeping these hardcoded keys and correspondiing vector way we do not need to use a storage file
                        // the keys and vector will be the same across all devices
                        // this just added a simple layer of security.
                        byte[] key = klist[klistPos];
                        klistPos++;
                        if (klistPos >= klistCount)
                        {
                            klistPos = 0;
                            vListPos++;
                        }
                        if (vListPos >= vListCount)
                        {
                            vListPos = 0;
                        }
                        byte[] vector = vlist[vListPos];
                        userEList.Add(EncryptString_Aes(str, key, vector));
                    }
                }
            }

            // if path is entered we save to the file
            if (!string.IsNullOrWhiteSpace(path))
            {
                XmlSerializer x2 = new XmlSerializer(typeof(List<byte[]>));
                using (System.IO.FileStream fs = System.IO.File.Open(path, System.IO.FileMode.Create))
                {
                    x2.Serialize(fs, userEList);
                }
            }

            // return the bytEarray - can be used by the caller
            return userEList;
        }

        /// <summary>
        /// imports users from file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="users"></param>
        public void Import(string path, Users users)
        {
            List<byte[]> userEList = new List<byte[]>();
            XmlSerializer x = new XmlSerializer(typeof(List<byte[]>));
            using (System.IO.FileStream fs = System.IO.File.Open(path, System.IO.FileMode.Open))
            {
                userEList = (List<byte[]>)x.Deserialize(fs);
            }

            if (userEList.Count != 0)
            {
                XmlSerializer x2 = new XmlSerializer(typeof(User));

                /// destingust the users to import and change their password
                /// repalce dupiate names....
                /// popup to give list of existsing users that have not been imported

                // this section will get new users out of the list.
                int klistCount = klist.Count();
                int klistPos = 0;

                int vListCount = vlist.Count();
                int vListPos = 0;

                // replaceAllUsers and skipAllUsers stay set for the rest of this import once the
                // dialog returns REPLACE_ALL or REPLACE_SKIPALL.
                bool replaceAllUsers = false;
                bool skipAllUsers = false;

                foreach (byte[] byteArray in userEList)
                {
                    // decrypt user string
                    byte[] key = klist[klistPos];
                    klistPos++;
                    if (klistPos >= klistCount)
                    {
                        klistPos = 0;
                        vListPos++;
                    }
                    if (vListPos >= vListCount)
                    {
                        vListPos = 0;
                    }
                    byte[] vector = vlist[vListPos];
                    string str = DecryptStringFromBytes_Aes(byteArray, key, vector);
                    byte[] byteArray2 = Encoding.Unicode.GetBytes(str);

                    // convert string to Stream
                    MemoryStream ms = new MemoryStream();
                    ms.Write(byteArray2, 0, byteArray2.Length);
                    // Rewind so the deserializer reads from the first byte written.
                    ms.Seek(0, SeekOrigin.Begin);
                    User tempUser = (User)x2.Deserialize(ms);
                    if (tempUser != null)
                    {

                        // add the new user - encryoting passwords again
                        if (tempUser.userCredentialsPasswordSec != "")
                        {
                            string encPass = SecString.Encrypt(tempUser.userCredentialsPasswordSec);
                            tempUser.userCredentialsPasswordSec = encPass;
                        }
                        if (tempUser.userEmailPasswordSec != "")
                        {
                            string encPass = SecString.Encrypt(tempUser.userEmailPasswordSec);
                            tempUser.userEmailPasswordSec = encPass;
                        }
                        tempUser.userSecDesSecString = "";
                        string retStr = " ";

                        // retStr is passed by ref so the check can report why the user was
                        // rejected. That text is reused in the error list below.
                        if (pApp.CheckNewUserDetailsOk(tempUser, ref retStr, users))
                        {
                            users.AddUser(tempUser);
                        }
                        else
                        {
                            // ask to replace existign user
                            if (!skipAllUsers && !replaceAllUsers)
                            {
                                OverwriteUserDialog dlg = new OverwriteUserDialog(tempUser.name);


                                dlg.ShowDialog();
                                // REPLACE_SKIPALL leaves the current user unchanged, as does any
                                // other dialog result.
                                if (dlg.raction == REPLACEACTION.REPLACE_REPLACE)
                                {
                                    ReplaceUser(tempUser, users);
                                }
                                if (dlg.raction == REPLACEACTION.REPLACE_ALL)
                                {
                                    replaceAllUsers = true;
                                    ReplaceUser(tempUser, users);
                                }
                                if (dlg.raction == REPLACEACTION.REPLACE_SKIPALL)
                                {
                                    skipAllUsers = true;
                                }
                            }
                            else if (replaceAllUsers)
                            {
                                // just replace
                                ReplaceUser(tempUser, users);
                            }
                            else
                            {
                                // check to see if existing - if they are then no error message
                                bool foundUser = false;
                                // In skip-all mode, no error is listed for a name that already
                                // exists. One is listed only for a new name whose check reported
                                // the password as already used.
                                for (int i = 0; i < users.usersList.Count; i++)
                                {
                                    if (users.usersList[i].name == tempUser.name)
                                    {
                                        foundUser = true;
                                    }
                                }
                                if ((!foundUser) && (retStr == Properties.Resources.PasswordAlreadyUsedString))
                                {
                                    string str3 = Properties.Resources.UserString + ": " + tempUser.name + " " + retStr;
                                    importErrorList.Add(str3);
                                }
                            }
                        }
                    }
                }
            }

            // show list of users that failed to import....
            if (importErrorList.Count != 0)
            {
                StringListDialog dlg = new StringListDialog(importErrorList);
                dlg.ShowDialog();
            }

            // Save first, then reload, so the in-memory user list reflects what was written.
            pApp.SaveAllUsers();
            pApp.LoadUsers(true);
        }

        /// <summary>
        /// Decodes an encrypted list into users without adding them anywhere. Passwords are
        /// re-encrypted with SecString. Null results are dropped, so the returned list can be
        /// shorter than the input.
        /// </summary>
        public List<User> ImportUserList(List<byte[]> userEList)
        {
            List<User> retUserList = new List<User>();
            if (userEList.Count != 0)
            {
                XmlSerializer x2 = new XmlSerializer(typeof(User));

                // this section will get new users out of the list.
                int klistCount = klist.Count();
                int klistPos = 0;

                int vListCount = vlist.Count();
                int vListPos = 0;

                foreach (byte[] byteArray in userEList)
                {
                    // decrypt user string
                    byte[] key = klist[klistPos];
                    klistPos++;
                    if (klistPos >= klistCount)
                    {
                        klistPos = 0;
                        vListPos++;
                    }
                    if (vListPos >= vListCount)
                    {
                        vListPos = 0;
                    }
                    byte[] vector = vlist[vListPos];
                    string str = DecryptStringFromBytes_Aes(byteArray, key, vector);
                    byte[] byteArray2 = Encoding.Unicode.GetBytes(str);

                    // convert string to Stream
                    MemoryStream ms = new MemoryStream();
                    ms.Write(byteArray2, 0, byteArray2.Length);
                    ms.Seek(0, SeekOrigin.Begin);
                    User tempUser = (User)x2.Deserialize(ms);
                    if (tempUser != null)
                    {

                        // add the new user - encryoting passwords again
                        if (tempUser.userCredentialsPasswordSec != "")
                        {
                            string encPass = SecString.Encrypt(tempUser.userCredentialsPasswordSec);
                            tempUser.userCredentialsPasswordSec = encPass;
                        }
                        if (tempUser.userEmailPasswordSec != "")
                        {
                            string encPass = SecString.Encrypt(tempUser.userEmailPasswordSec);
                            tempUser.userEmailPasswordSec = encPass;
                        }
                        retUserList.Add(tempUser);
                    }
                }
            }

            return retUserList;
        }

        /// <summary>
        /// Removes any user with the same name before validating, so the old entry does not
        /// conflict with the new one. If validation fails, the reason is listed and a copy of the
        /// old user is put back.
        /// </summary>
        private void ReplaceUser(User t, Users users)
        {
            User delUser = null;
            User tempUser = users.GetUserInfo(t.name);
            if (tempUser != null)
            {
                // The copy is taken before removal, so the original can be restored if the new
                // user is rejected.
                delUser = new User(tempUser);
                users.RemoveUserFromList(tempUser);
            }

            // check user details
            App app = (App)(Application.Current);
            string retStr = " ";
            // add the new user - encryoting passwords again
            if (app.CheckNewUserDetailsOk(t, ref retStr, users))
            {
                users.AddUser(t);
            }
            else
            {
                string str3 = Properties.Resources.UserString + ": " + t.name + " " + retStr;
                importErrorList.Add(str3);
                if (delUser != null)
                {
                    users.AddUser(delUser);
                }
            }

        }

        /// <summary>
        /// AES with AesManaged defaults (CBC, PKCS7). A 32-byte key gives AES-256 and the IV must
        /// be 16 bytes. An empty plainText also throws ArgumentNullException.
        /// </summary>
        static byte[] EncryptString_Aes(string plainText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");
            byte[] encryptedText;

            // Create an AesManaged object
            // with the specified key and IV.
            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        //Write all data to the stream.
                        swEncrypt.Write(plainText);
                    }
                    // ToArray runs after the CryptoStream is disposed, because disposing flushes
                    // the final padded block. Reading earlier would drop it.
                    encryptedText = msEncrypt.ToArray();
                }
            }

            // Return the encrypted bytes from the memory stream.
            return encryptedText;
        }

        /// <summary>
        /// Inverse of EncryptString_Aes. It needs the same key and IV used for that entry; a
        /// mismatch normally fails at padding removal with a CryptographicException. Empty
        /// cipherText throws.
        /// </summary>
        static string DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            // Create an AesManaged object
            // with the specified key and IV.
            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                // Create a decryptor to perform the stream transform.
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                {
                    // Read the decrypted bytes from the decrypting stream
                    // and place them in a string.
                    plaintext = srDecrypt.ReadToEnd();
                }
            }

            return plaintext;
        }





        /// <summary>
        /// Export the all user settings
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        internal List<Byte[]> ExportAllUserProgramSettings(string path)
        {
            List<byte[]> userEList = new List<byte[]>();

            // Uses an XmlSerializer to serialize the client
            XmlSerializer x = new XmlSerializer(typeof(AllUsersSettings));

            AllUsersSettings tempSettings = new AllUsersSettings();
            // The settings are loaded fresh into a new object, so decrypting fields below changes
            // only this copy.
            pApp.LoadProgamSettings(ref tempSettings);

            if (!string.IsNullOrWhiteSpace(tempSettings.DefaultEmailSec))
            {
                tempSettings.DefaultEmailSec = SecString.Decrypt(tempSettings.DefaultEmailSec);
            }
            if (!string.IsNullOrWhiteSpace(tempSettings.defaultUserCredentialsPasswordSec))
            {
                tempSettings.defaultUserCredentialsPasswordSec = SecString.Decrypt(tempSettings.defaultUserCredentialsPasswordSec);
            }
            if (!string.IsNullOrWhiteSpace(tempSettings.InfoEmailPasswordSec))
            {
                tempSettings.InfoEmailPasswordSec = SecString.Decrypt(tempSettings.InfoEmailPasswordSec);
            }
            if (!string.IsNullOrWhiteSpace(tempSettings.remoteAdminFolderCredentialsPasswordSec))
            {
                tempSettings.remoteAdminFolderCredentialsPasswordSec = SecString.Decrypt(tempSettings.remoteAdminFolderCredentialsPasswordSec);
            }

            int klistCount = klist.Count();
            int klistPos = 0;

            int vListCount = vlist.Count();
            int vListPos = 0;

            using (MemoryStream ms = new MemoryStream())
            {
                x.Serialize(ms, tempSettings);
                ms.Seek(0, SeekOrigin.Begin);
                string str = new StreamReader(ms).ReadToEnd();
                // we cycle through the key and vector list so that we add more randomness to the process. 
                // we keeping these hardcoded keys and correspondiing vector way we do not need to use a storage file
                // the keys and vector will be the same across all devices
                // this just added a simple layer of security.
                byte[] key = klist[klistPos];
                klistPos++;
                if (klistPos >= klistCount)
                {
                    klistPos = 0;
                    vListPos++;
                }
                if (vListPos >= vListCount)
                {
                    vListPos = 0;
                }
                byte[] vector = vlist[vListPos];
                userEList.Add(EncryptString_Aes(str, key, vector));
            }

            // if path is entered we save to the file
            if (!string.IsNullOrWhiteSpace(path))
            {
                XmlSerializer x2 = new XmlSerializer(typeof(List<byte[]>));
                using (System.IO.FileStream fs = System.IO.File.Open(path, System.IO.FileMode.Create))
                {
                    x2.Serialize(fs, userEList);
                }
            }

            // return the bytEarray - can be used by the caller
            return userEList;
        }

        /// <summary>
        /// imports the all user settings from a byte list
        /// </summary>
        /// <param name="byteList"></param>
        internal AllUsersSettings ImportAllUserProgramSettings(List<byte[]> byteList)
        {
            XmlSerializer x2 = new XmlSerializer(typeof(AllUsersSettings));

            // this section will get new users out of the list.
            int klistCount = klist.Count();
            int klistPos = 0;

            int vListCount = vlist.Count();
            int vListPos = 0;

            // check the only one - not valid
            if (byteList.Count != 1)
            {
                return null;
            }

            // Only one iteration can run, and it uses the first key and vector, matching the
            // export.
            foreach (byte[] byteArray in byteList)
            {
                // decrypt user string
                byte[] key = klist[klistPos];
                klistPos++;
                if (klistPos >= klistCount)
                {
                    klistPos = 0;
                    vListPos++;
                }
                if (vListPos >= vListCount)
                {
                    vListPos = 0;
                }
                byte[] vector = vlist[vListPos];
                string str = DecryptStringFromBytes_Aes(byteArray, key, vector);
                byte[] byteArray2 = Encoding.Unicode.GetBytes(str);

                // convert string to Stream
                MemoryStream ms = new MemoryStream();
                ms.Write(byteArray2, 0, byteArray2.Length);
                ms.Seek(0, SeekOrigin.Begin);
                AllUsersSettings tempSettings = (AllUsersSettings)x2.Deserialize(ms);
                if (tempSettings != null)
                {
                    // add the new user - encryoting passwords again
                    if (tempSettings.DefaultEmailSec != "")
                    {
                        string encPass = SecString.Encrypt(tempSettings.DefaultEmailSec);
                        tempSettings.DefaultEmailSec = encPass;
                    }
                    if (tempSettings.defaultUserCredentialsPasswordSec != "")
                    {
                        string encPass = SecString.Encrypt(tempSettings.defaultUserCredentialsPasswordSec);
                        tempSettings.defaultUserCredentialsPasswordSec = encPass;
                    }
                    if (tempSettings.InfoEmailPasswordSec != "")
                    {
                        string encPass = SecString.Encrypt(tempSettings.InfoEmailPasswordSec);
                        tempSettings.InfoEmailPasswordSec = encPass;
                    }
                    if (tempSettings.remoteAdminFolderCredentialsPasswordSec != "")
                    {
                        string encPass = SecString.Encrypt(tempSettings.remoteAdminFolderCredentialsPasswordSec);
                        tempSettings.remoteAdminFolderCredentialsPasswordSec = encPass;
                    }

                    return tempSettings;
                }
            }

            return null;
        }

        /// <summary>
        /// imports the all user settings from file
        /// </summary>
        /// <param name="path"></param>
        internal AllUsersSettings ImportAllUserProgramSettings(string path)
        {
            List<byte[]> userEList = new List<byte[]>();
            XmlSerializer x = new XmlSerializer(typeof(List<byte[]>));
            using (System.IO.FileStream fs = System.IO.File.Open(path, System.IO.FileMode.Open))
            {
                userEList = (List<byte[]>)x.Deserialize(fs);
            }

            if (userEList.Count != 0)
            {
                XmlSerializer x2 = new XmlSerializer(typeof(AllUsersSettings));

                // this section will get new users out of the list.
                int klistCount = klist.Count();
                int klistPos = 0;

                int vListCount = vlist.Count();
                int vListPos = 0;

                // check the only one - not valid
                if (userEList.Count != 1)
                {
                    return null;
                }

                foreach (byte[] byteArray in userEList)
                {
                    // decrypt user string
                    byte[] key = klist[klistPos];
                    klistPos++;
                    if (klistPos >= klistCount)
                    {
                        klistPos = 0;
                        vListPos++;
                    }
                    if (vListPos >= vListCount)
                    {
                        vListPos = 0;
                    }
                    byte[] vector = vlist[vListPos];
                    string str = DecryptStringFromBytes_Aes(byteArray, key, vector);
                    byte[] byteArray2 = Encoding.Unicode.GetBytes(str);

                    // convert string to Stream
                    MemoryStream ms = new MemoryStream();
                    ms.Write(byteArray2, 0, byteArray2.Length);
                    ms.Seek(0, SeekOrigin.Begin);
                    AllUsersSettings tempSettings = (AllUsersSettings)x2.Deserialize(ms);
                    if (tempSettings != null)
                    {
                        // add the new user - encryoting passwords again
                        if (tempSettings.DefaultEmailSec != "")
                        {
                            string encPass = SecString.Encrypt(tempSettings.DefaultEmailSec);
                            tempSettings.DefaultEmailSec = encPass;
                        }
                        if (tempSettings.defaultUserCredentialsPasswordSec != "")
                        {
                            string encPass = SecString.Encrypt(tempSettings.defaultUserCredentialsPasswordSec);
                            tempSettings.defaultUserCredentialsPasswordSec = encPass;
                        }
                        if (tempSettings.InfoEmailPasswordSec != "")
                        {
                            string encPass = SecString.Encrypt(tempSettings.InfoEmailPasswordSec);
                            tempSettings.InfoEmailPasswordSec = encPass;
                        }
                        if (tempSettings.remoteAdminFolderCredentialsPasswordSec != "")
                        {
                            string encPass = SecString.Encrypt(tempSettings.remoteAdminFolderCredentialsPasswordSec);
                            tempSettings.remoteAdminFolderCredentialsPasswordSec = encPass;
                        }

                        return tempSettings;
                    }
                }
            }

            return null;
        }
    }
}

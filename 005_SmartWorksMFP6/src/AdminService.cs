/*
 * Implements an administration service through which a remote admin tool reads and changes the
 * device's users, presets, application settings and key-operator information over an encrypted
 * exchange. The read path runs Init, Init2 and InitReadDataTransfer in that order. In it the
 * device hands out an RSA public key, checks the admin's RSA-encrypted password, returns a session
 * ID encrypted with the admin's own public key, and then receives an AES key and IV that GetUser,
 * GetPreset and GetApplicationSettings use to encrypt their XML. The write path runs InitSync and
 * InitMFPSyn to set a second AES key and IV, which the Update and Delete methods use to decrypt
 * incoming XML before they change the application's lists and files. All handshake state lives in
 * static fields, so every instance of the class shares one session. A separate group of helpers
 * builds a tree of the non-hidden folders under a fixed root and returns it in binary form.
 */
using System;
using System.IO;
using System.Text;
using MFPAdminInterface;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml.Serialization;
using SmartWorks_MFP6.Controls;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using System.Collections.Generic;
using System.Windows;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// Only rsaKeyInfo and pApp are per instance; the handshake state below is static, so a second
    /// caller of Init or InitSync replaces the keys, name and session set up by the first.
    /// </summary>
    public class AdminService : IAdminService
    {
        /// <summary>
        /// Public half of rsa, exported by Init and InitSync each time a new key pair is made.
        /// </summary>
        RSAParameters rsaKeyInfo;

        #region AdminData

        /// <summary>
        /// Device-side RSA key pair. Its public part goes out as XML, and its private part decrypts
        /// the password, the read-direction keys and the sync keys. It is replaced on each Init for
        /// a known name and on each InitSync.
        /// </summary>
        private static RSA rsa;
        /// <summary>
        /// Set true by Init2 after a correct administrator password; the read methods and
        /// InitSytemUpdate refuse to work while it is false.
        /// </summary>
        private static bool adminActive = false;
        /// <summary>
        /// Name passed to Init; Init2 and InitMFPSyn look the account up by this value.
        /// </summary>
        private static string adminName;
        /// <summary>
        /// Users snapshot loaded from disk by Init. Init2, InitMFPSyn, GetNumberOfUsers and GetUser
        /// use this copy, while the update methods work on pApp.users instead.
        /// </summary>
        private static Users users;
        /// <summary>
        /// Session number made by Init2 and compared with the id the admin sends to
        /// InitReadDataTransfer.
        /// </summary>
        private static int sessionID;
        /// <summary>
        /// AES key (outK1) and IV (outK2) for the read direction, set by InitReadDataTransfer and
        /// used to encrypt data sent to the admin and by DecryptBuffer.
        /// </summary>
        private static byte[] outK1;
        private static byte[] outK2;

        /// <summary>
        /// AES key and IV for the write direction, set by InitMFPSyn and cleared by Init; each
        /// Update and Delete method returns without action while either is null.
        /// </summary>
        private static byte[] updatekey;
        private static byte[] updateIV;

        /// <summary>
        /// Running application object that holds the live users, presets and settings and does the
        /// loading and saving to disk.
        /// </summary>
        App pApp = (App)System.Windows.Application.Current;

        #endregion


        #region CommonInitialisation

        /// <summary>
        /// Returns a fixed string and reads or changes no state, so it works before any handshake.
        /// </summary>
        public string Test1()
        {
            return "Hi3";
        }

        // Initialises parameters for secure transfer of sensitive information. Returns a Public Key


        public string Init(string adstr)
        {
            // Clearing the write-direction keys here means that after a new Init no update is
            // accepted until InitMFPSyn has run again.
            updatekey = null;
            updateIV = null;


            adminName = adstr;
            // A fresh Users object is filled from disk, so the checks in Init2 see the stored
            // accounts as they are at this call.
            users = new Users();
            pApp.LoadUsersFromDisk(users);

            //first check whether the user exists
            User uInfo = users.GetUserInfo(adstr);
            // Only a known name gets a new RSA key. An unknown name returns null and leaves the
            // previous rsa in place, although adminName and users have already been replaced
            // above.
            if (uInfo != null)
            {
                //initialise parameters for secure transfer of information
                rsa = RSA.Create();
                // Exporting with false gives only modulus and exponent; the private half stays
                // inside rsa for the later Decrypt calls.
                rsaKeyInfo = rsa.ExportParameters(false);
                return rsa.ToXmlString(false);
            }
            // else user is unknown
            return null;
        }
        #endregion ComInit

        #region InitSecurityParameters

        /// <summary>
        /// To complete establishing secure connection the user must now enter a valid password
        /// </summary>
        /// <param name="data">encrypted administrator password using RSA public. Session still not
        /// secure since Public Key passed in the clear</param>
        /// <param name="rsaParameters">Public key used to encrypt the session ID returned by the method</param>
        /// <returns></returns>
        public byte[] Init2(byte[] data, KeyStruct2 rsaParameters)
        {
            // First check if there is a name
            if (string.IsNullOrWhiteSpace(adminName))
                return (null);

            // Any failure lands in the catch and returns null rather than throwing to the caller.
            // Examples are data encrypted under a different public key or a malformed client key.
            try
            {
                // Decrypt password with RSA Key 
                byte[] realPass = rsa.Decrypt(data, RSAEncryptionPadding.Pkcs1);
                string realPassstr = Encoding.UTF8.GetString(realPass);

                //next check whether password and admin name combination is correct
                if (users != null)
                {
                    // The name is looked up in the snapshot taken by Init, so the account must
                    // have existed when Init loaded users.
                    User uInfo = users.GetUserInfo(adminName);

                    if (uInfo == null)
                        return null;

                    // Only Administrator-level accounts may open a session; other levels get null
                    // even with a correct password.
                    if (uInfo.userLevel != UserLevel.Administrator)
                        return null;


                    Hash hash = new Hash();     // check password
                    // The text handed to CheckHashPassword, together with the account's sPass and
                    // pass values, is decoded with Encoding.Default.
                    string plainPassword = System.Text.Encoding.Default.GetString(realPass);
                    if (hash.CheckHashPassword(plainPassword, uInfo.sPass, uInfo.pass) == false)
                        return null;

                    // From here GetNumberOfUsers answers. The methods that return encrypted data
                    // still wait until InitReadDataTransfer has supplied the AES key and IV.
                    adminActive = true;

                    // produce random number as key
                    sessionID = ProduceRandom();

                    // The client's public key arrives as raw parts, k1 as the modulus and k2 as
                    // the exponent. This local hides the rsaKeyInfo field, which is left
                    // unchanged.
                    RSAParameters rsaKeyInfo = new RSAParameters();
                    rsaKeyInfo.Modulus = rsaParameters.k1;
                    rsaKeyInfo.Exponent = rsaParameters.k2;

                    // The four bytes of the session ID from BitConverter are encrypted so only the
                    // holder of the matching private key can read them and quote the number back
                    // in InitReadDataTransfer.
                    RSA rsaencryption = RSA.Create();
                    rsaencryption.ImportParameters(rsaKeyInfo);

                    // Encrypt session key with the admin's RSA Key
                    return rsaencryption.Encrypt(BitConverter.GetBytes(sessionID), RSAEncryptionPadding.Pkcs1);
                }
                // Reached when users is null, which in this code is only before Init has run.
                return null;
            }
            catch
            {
                return null;
            }

        }

        // RNGCryptoServiceProvider used to produce random number
        private int ProduceRandom()
        {
            // Produces the non-zero session number for Init2 from cryptographic random bytes.
            int i;

            using (RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider())
            {

                // Five bytes are filled but ToInt32 reads the first four, so the value may be any
                // int including negatives. For example, bytes 01 00 00 00 on a little-endian
                // machine give 1.
                byte[] randomNumber = new byte[5];
                provider.GetBytes(randomNumber);
                i = BitConverter.ToInt32(randomNumber, 0);

                // Zero is replaced because InitReadDataTransfer rejects id 0, so a zero session
                // could never complete.
                if (i == 0)
                    i = 9999;

                return (i);
            }
        }

        /// <summary>
        /// Once security parameters have been exchanged the admin can now request a read whilst
        /// passing the aes keys
        /// </summary>
        /// <param name="keyStruct2">Struct containing crypto variables</param>
        /// <returns>Method returns true if key information has not been modified since production and
        /// the session id is still correct. i.e. No Man in the Middle</returns>
        public bool InitReadDataTransfer(KeyStruct2 keyStruct2)
        {
            // Completes the read handshake; any exception, including a failed RSA decrypt, returns
            // false.
            try
            {
                if (adminActive == false)
                    return false;

                // ProduceRandom never yields zero, so a zero id never matches a real session and
                // is refused before the comparison.
                if (keyStruct2.id == 0)
                    return false;

                // session ID from first stage must be the same here. Since it was encryted with the 
                // admin's password's RSA Key then it means password is correct
                if (keyStruct2.id != sessionID)
                    return false;


                // Only admin with correct password will be able to decrypt AES parameters
                outK1 = rsa.Decrypt(keyStruct2.k1, RSAEncryptionPadding.Pkcs1);
                // Both values are decrypted with the device key from Init. outK1 becomes the AES
                // key and outK2 the IV for GetUser, GetPreset, GetApplicationSettings and
                // DecryptBuffer.
                outK2 = rsa.Decrypt(keyStruct2.k2, RSAEncryptionPadding.Pkcs1);
                return (true);
            }
            catch
            {
                return (false);
            }
        }

        #endregion

        #region ReadFunctions

        /// <summary>
        /// Returns -1 when no session is open or Init has not loaded users. Otherwise it returns
        /// the count in the Init snapshot, which is the upper bound for GetUser's index.
        /// </summary>
        public int GetNumberOfUsers()
        {
            if (adminActive == false)
                return -1;

            if (users == null)
                return (-1);

            return (users.GetNumberOfUsers()); //先发来一个人数
        }

        /// <summary>
        /// Method returns admin to AES Encrypted user Info
        /// </summary>
        /// <param name="userNumber">Index of user info. Has to bee < GetNumberOfUsers</param>
        /// <returns>AES encrypted userInfo. Must decrypte on Admin Side</returns>
        public byte[] GetUser(int userNumber)
        {
            byte[] retVal;

            if (outK1 == null && outK2 == null)
                return null;

            if (adminActive == false)
                return null;

            try
            {
                // Indexes the Init snapshot; an index equal to or above the count returns null.
                if (userNumber < users.GetNumberOfUsers())
                {
                    // The two secret fields are blanked on the object that is serialized, so their
                    // values are not part of this reply.
                    User userinfo = new User(users.usersList[userNumber]);
                    if (userinfo != null)
                    {
                        // Clear Secure Strings
                        if (!string.IsNullOrEmpty(userinfo.userCredentialsPasswordSec))
                            userinfo.userCredentialsPasswordSec = "";
                        if (!string.IsNullOrEmpty(userinfo.userEmailPasswordSec))
                            userinfo.userEmailPasswordSec = "";

                        // The User is written as XML to a memory stream, and that stream's buffer
                        // becomes the plaintext for AES.
                        XmlSerializer serialiser = new XmlSerializer(typeof(User));
                        MemoryStream ms = new MemoryStream();
                        serialiser.Serialize(ms, userinfo);

                        ms.Seek(0, SeekOrigin.Begin);
                        byte[] inK = ms.GetBuffer();

                        using (Aes aes = Aes.Create())
                        {
                            // Zero padding fills the last block with zero bytes up to a multiple
                            // of 16, e.g. 100 bytes become 112. The admin side must decrypt with
                            // the same mode and drop trailing zeros.
                            aes.Padding = PaddingMode.Zeros; 
                            aes.Key = outK1;
                            aes.IV = outK2;

                            using (ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
                            {

                                using (MemoryStream memoryStream = new MemoryStream())
                                {
                                    // The CryptoStream is closed at the end of its using block,
                                    // which writes the final padded block before memoryStream's
                                    // buffer is taken.
                                    using (CryptoStream outCryptStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                                    {
                                        outCryptStream.Write(inK, 0, inK.Count());
                                    }
                                    retVal = memoryStream.GetBuffer();
                                }
                            }
                        }
                        return retVal;
                    }
                    else return null;
                }
                else
                    return null;

            }
            catch (Exception ex)
            {
                // Errors are shown in a dialog on the device and the caller gets null.
                BaseMessageDialog.ShowDialog(ex.Message, false);
            }
            return null;
        }

        /// <summary>
        /// Counts the live preset list in pApp, which GetPreset uses as its upper bound.
        /// </summary>
        public int GetNumberOfPresets()
        {
            return (pApp.presets.PresetsList.Count);
        }

        public byte[] GetPreset(int presetNumber)
        {
            byte[] retVal;

            // Both keys must have been set by InitReadDataTransfer before any preset data is sent.
            if (outK1 == null || outK2 == null) // No Security Parameters passed so should not pass any user info
                return null;

            if (adminActive == false)
                return null;

            // Accepted indexes run from 0 to Count-1; with 5 presets, both 5 and -1 return null.
            if (presetNumber >= pApp.presets.PresetsList.Count)     //范围检查
                return null;

            if (presetNumber < 0)
                return null;

            try
            {
                Preset preset = pApp.presets.PresetsList[presetNumber];
                if (preset != null)
                {
                    // The preset goes through the same steps as in GetUser: serialize to XML, then
                    // encrypt with the read-direction key and IV and zero padding.
                    XmlSerializer serialiser = new XmlSerializer(typeof(Preset));
                    MemoryStream ms = new MemoryStream();
                    serialiser.Serialize(ms, preset);

                    ms.Seek(0, SeekOrigin.Begin);
                    var inK = ms.GetBuffer();   //inK拿到了序列化好的 buffer数组
                    string str = Encoding.UTF8.GetString(inK);


                    using (Aes aes = Aes.Create())
                    {
                        aes.Padding = PaddingMode.Zeros;
                        aes.Key = outK1;
                        aes.IV = outK2;

                        using (ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
                        {

                            using (MemoryStream memoryStream = new MemoryStream())
                            {
                                using (CryptoStream outCryptStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                                {
                                    outCryptStream.Write(inK, 0, inK.Count());
                                }
                                retVal = memoryStream.GetBuffer();
                            }
                        }
                    }
                    return retVal;
                }
                else return null;

            }
            catch
            {
                // Any error returns null without showing a dialog, unlike GetUser.
                return null;
            }
        }

        /// <summary>
        /// Sends the current program settings, loaded fresh from disk rather than from
        /// pApp.appSettings, encrypted for the admin.
        /// </summary>
        public byte[] GetApplicationSettings()
        {
            byte[] retVal;

            if (outK1 == null || outK2 == null) // No Security Parameters passed so should not pass any user info
                return null;

            if (adminActive == false)
                return null;
            try
            {
                AllUsersSettings ausettings = new AllUsersSettings();
                pApp.LoadProgamSettings(ref ausettings);

                // We expect there would be few systems that would need to change 
                // default credentials or information extraction user so do not broadcast
                ausettings.DefaultEmailSec = "";
                // Four secret fields are blanked before serializing. For
                // defaultUserCredentialsPasswordSec and updateServerCredentialsPasswordSec,
                // UpdateAppSettings keeps the stored value when a blank one comes back.
                ausettings.defaultUserCredentialsPasswordSec = "";
                ausettings.noUsersAdminPasswordSec = "";
                ausettings.updateServerCredentialsPasswordSec = "";


                XmlSerializer serialiser = new XmlSerializer(typeof(AllUsersSettings));
                MemoryStream ms = new MemoryStream();
                serialiser.Serialize(ms, ausettings);

                ms.Seek(0, SeekOrigin.Begin);
                var inK = ms.GetBuffer();
                string str = Encoding.UTF8.GetString(inK);

                // Encryption matches GetUser: outK1 as key, outK2 as IV, zero padding.
                using (Aes aes = Aes.Create())
                {
                    aes.Padding = PaddingMode.Zeros;
                    aes.Key = outK1;
                    aes.IV = outK2;

                    using (ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
                    {

                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            using (CryptoStream outCryptStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                            {
                                outCryptStream.Write(inK, 0, inK.Count());
                            }
                            retVal = memoryStream.GetBuffer();
                        }
                    }
                }
                return retVal;
            }
            catch
            {
                return null;
            }

        }

        #endregion

        #region Reset

        ////////////////////////////////////////////////////////////////////////
        /// ////////////////// Below for MFP update only ///////////////////////

        /// <summary>
        /// Simple method to set flag indicating that restart is required. This methos
        /// on the user side
        /// </summary>
        /// <returns>null</returns>
        public byte[] InitSytemUpdate()
        {
            // Without an open admin session nothing changes; the return value is null in every
            // case.
            if (adminActive == false)
                return (null);

            // Only sets the static App.restartRequired flag; no restart is started here.
            App.restartRequired = true;
            return (null);
        }


        #endregion Reset

        #region UpdatingAndSycnOperations

        /// <summary>
        /// This method re-initialises parameters for secure transfer of sensitive information
        /// from SySAdmin to user side during Sync action. This method is called by the
        /// admin to obtain a Public Key from the user side.
        /// </summary>
        /// <returns>XML String with Public Key</returns> 
        public string InitSync()
        {
            // The restart flag is set at the start of every sync call, before any credential
            // check.
            App.restartRequired = true;

            try
            {
                // Clear releases the old key pair; errors from it are ignored so that a new pair
                // is still made.
                if (rsa != null)
                    rsa.Clear(); // shred sensitive information
            } catch {}

                // The new pair replaces the one from Init, so the admin must encrypt InitMFPSyn's
                // arguments with the public key returned here.
                rsa = RSA.Create();
            rsaKeyInfo = rsa.ExportParameters(false);
            return rsa.ToXmlString(false);
        }

        /// <summary>
        /// Checks the admin password against the account named in Init and, if it matches, decrypts
        /// the write-direction AES key and IV. It needs Init to have loaded users and a current rsa
        /// from Init or InitSync.
        /// </summary>
        public bool InitMFPSyn(byte[] adpass, byte[] k1, byte[] k2)
        {
            try
            {
                // users and adminName come from Init; if Init never ran, users is null and the
                // resulting exception is shown in a dialog and turned into false.
                User userinfo = users.GetUserInfo(adminName);
                if (userinfo != null && userinfo.userLevel == UserLevel.Administrator)
                {
                    byte[] realPass = rsa.Decrypt(adpass, RSAEncryptionPadding.Pkcs1);
                    if (realPass != null)
                    {
                        string plainPassword = Encoding.UTF8.GetString(realPass);

                        Hash hash = new Hash();
                        if (hash.CheckHashPassword(plainPassword, userinfo.sPass, userinfo.pass) == true)
                        {
                            // k1 becomes the AES key and k2 the IV for UpdateAppSettings,
                            // UpdateUser, DeleteUser, UpdatePreset and DeletePreset. adminActive
                            // is neither checked nor changed in this method.
                            updatekey = rsa.Decrypt(k1, RSAEncryptionPadding.Pkcs1);
                            updateIV = rsa.Decrypt(k2, RSAEncryptionPadding.Pkcs1);
                            return true;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                BaseMessageDialog.ShowDialog("InitMFPSyn:- \n" + ex.Message, false);
            }
            return false;
        }

        /// <summary>
        /// Returns false without write keys or on any error. A null data skips all work and still
        /// returns true.
        /// </summary>
        public bool UpdateAppSettings(byte[] data)
        {
            try
            {
                if (updateIV == null || updatekey == null)
                    return (false);

                try
                {
                    XmlSerializer co = new XmlSerializer(typeof(AllUsersSettings));

                    
                    // The decryptor keeps the Aes default padding rather than zeros, so the
                    // final-block handling below expects data padded in that default mode.
                    if (data != null)
                    using (Aes aes = Aes.Create())
                    {
                        aes.Key = updatekey;
                    
                        aes.IV = updateIV;

                        using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
                        {
                            using (MemoryStream ms = new MemoryStream())
                            using (CryptoStream outCryptStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
                            {
                                outCryptStream.Write(data, 0, data.Count());
                                // FlushFinalBlock processes the last block and strips its padding,
                                // so ms holds the whole plaintext before it is read.
                                outCryptStream.FlushFinalBlock();
                                ms.Seek(0, SeekOrigin.Begin);
                                           
                                // The decrypted buffer is turned into a string and written through
                                // a StreamWriter into a second stream, and that second stream is
                                // what the XmlSerializer reads.
                                var inK = ms.GetBuffer();
                                var edata = Encoding.UTF8.GetString(inK);
                                int length = edata.Length;

                                using (MemoryStream ms2 = new MemoryStream())
                                {
                                    StreamWriter sw = new StreamWriter(ms2);
                                    sw.Write(edata);
                                    sw.Flush();
                                    ms2.Seek(0, SeekOrigin.Begin);
                                    AllUsersSettings ausettings = (AllUsersSettings)co.Deserialize(ms2);

                                    // New settings may not include secure strings so we need to clear them if they are empty strings (i.e. user has not set then)
                                    // or replace them with new if encrypted information is passed
                                    string creds = "";
                                    string emailcred = "";
                                    string serverc = "";

                                    // For each of the three secrets, a non-blank incoming value is
                                    // encrypted with SecString before storage, and a blank one
                                    // keeps the value now in pApp.appSettings. For example, an
                                    // empty defaultUserCredentialsPasswordSec leaves the stored
                                    // one as it is.
                                    if (!string.IsNullOrWhiteSpace(ausettings.defaultUserCredentialsPasswordSec))
                                        creds = SecString.Encrypt(ausettings.defaultUserCredentialsPasswordSec);
                                    else
                                        creds = pApp.appSettings.defaultUserCredentialsPasswordSec;

                                    if (!string.IsNullOrWhiteSpace(ausettings.updateServerCredentialsPasswordSec))
                                        serverc = SecString.Encrypt(ausettings.updateServerCredentialsPasswordSec);
                                    else
                                        serverc = pApp.appSettings.updateServerCredentialsPasswordSec;

                                    if (!string.IsNullOrWhiteSpace(ausettings.InfoEmailPasswordSec))
                                        emailcred = SecString.Encrypt(ausettings.InfoEmailPasswordSec);
                                    else
                                        emailcred = pApp.appSettings.InfoEmailPasswordSec;

                                    // Administration password is never changed from here so need to load
                                    ausettings.noUsersAdminPasswordSec = pApp.appSettings.noUsersAdminPasswordSec;
                                    // These four fields always come from the current settings,
                                    // whatever values the admin sent.
                                    ausettings.sNoUsersAdminPassword = pApp.appSettings.sNoUsersAdminPassword;
                                    ausettings.sNoUsersAdminSalt = pApp.appSettings.sNoUsersAdminSalt;
                                    ausettings.psec = pApp.appSettings.psec;

                                    // finally assign new settings struct
                                    pApp.appSettings = ausettings;
                                    // The three secret fields are set after the swap because the
                                    // incoming object still holds their unencrypted or blank
                                    // values.
                                    pApp.appSettings.InfoEmailPasswordSec = emailcred;
                                    pApp.appSettings.defaultUserCredentialsPasswordSec = creds;
                                    pApp.appSettings.updateServerCredentialsPasswordSec = serverc;

                                    // Persists the merged settings; the assignment above has
                                    // already changed the settings used in memory.
                                    pApp.SaveAllUsersSettings();

                                    sw.Dispose(); // Dispose of memorystream and streamwriter
                                }
                            }

                        }

                    }
                }
                catch (Exception ex)
                {
                    // Errors in decrypting, deserializing or saving are shown in a dialog and
                    // reported as false.
                    BaseMessageDialog.ShowDialog(ex.Message, false);
                    return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds or replaces one user from AES-encrypted XML. It does nothing without the write keys
        /// and shows any error in a dialog.
        /// </summary>
        public void UpdateUser(byte[] data)
        {
            if (updateIV == null || updatekey == null)
                return;

            try
            {
                XmlSerializer co = new XmlSerializer(typeof(User));


                if (data != null)
                    using (Aes aes = Aes.Create())
                    {
                        aes.Key = updatekey;
                        aes.IV = updateIV;
                        using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
                        {
                            using (MemoryStream ms = new MemoryStream())
                            using (CryptoStream outCryptStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
                            {
                                outCryptStream.Write(data, 0, data.Count());
                                outCryptStream.FlushFinalBlock();
                                ms.Seek(0, SeekOrigin.Begin);

                                // The decrypted text is also copied into edata, but the
                                // XmlSerializer reads ms directly from the position set by the
                                // seek.
                                var inK = ms.GetBuffer();
                                var edata = Encoding.UTF8.GetString(inK);
                                int length = edata.Length;



                                User user = (User)co.Deserialize(ms);

                                User currentUser = null;

                                // Lookup is by name in the live pApp.users list, not in the
                                // snapshot Init loaded.
                                currentUser = pApp.users.GetUserInfo(user.name);
                                if (currentUser != null)
                                {      // User already exists hence change whatever possible
                                       // in current user settings and save file

                                    // first check if a new password has been added to burn. Otherwise assign
                                    // values from previous stuct
                                    if (!String.IsNullOrEmpty(user.userCredentialsPasswordSec))
                                        user.userCredentialsPasswordSec = SecString.Encrypt(user.userCredentialsPasswordSec);
                                    else
                                        user.userCredentialsPasswordSec = currentUser.userCredentialsPasswordSec;

                                    // first check if a new password has been added to burn. Otherwise assign
                                    // values from previous stuct
                                    if (!String.IsNullOrEmpty(user.userEmailPasswordSec))
                                        user.userEmailPasswordSec = SecString.Encrypt(user.userEmailPasswordSec);
                                    else
                                        user.userEmailPasswordSec = currentUser.userEmailPasswordSec;

                                    // user must pass user name but not the key or salt to use to encrypt data hence this needs 
                                    // to be loaded from the old struct as these are use to encrypt presets
                                    user.userSecDesSecString = currentUser.userSecDesSecString;
                                    // Both values are taken from the stored account, so the
                                    // incoming record cannot change them.
                                    user.adminSecString = currentUser.adminSecString;

                                    // Remove user from user list since it is a hashset and current user info may not work
                                    // after changes
                                    pApp.users.RemoveUserFromList(currentUser);

                                    // Add user to user hashset with new settings
                                    pApp.users.AddUser(user);

                                    // The second argument is true for an existing user here and
                                    // false for a new user below.
                                    pApp.SaveUser(user,true);
                                }
                                else
                                {
                                    //Encrypt Secure credentials
                                    if (!String.IsNullOrEmpty(user.userCredentialsPasswordSec))
                                        user.userCredentialsPasswordSec = SecString.Encrypt(user.userCredentialsPasswordSec);

                                    // A new user's secrets are encrypted only when present; blank
                                    // ones are stored blank.
                                    if (!String.IsNullOrEmpty(user.userEmailPasswordSec))
                                        user.userEmailPasswordSec = SecString.Encrypt(user.userEmailPasswordSec);

                                    // New User
                                    pApp.users.AddUser(user);
                                    pApp.SaveUser(user, false);
                                }

                            }
                        }

                    }
            }
            catch (Exception ex)
            {
                BaseMessageDialog.ShowDialog(ex.Message, false);
            }
        }

        /// <summary>
        /// Removes a user named in AES-encrypted XML, unless that user is an administrator; all
        /// errors are ignored without a message.
        /// </summary>
        public void DeleteUser(byte[] data)
        {
            if (updateIV == null || updatekey == null)
                return;

            try
            {
                MFPAdminInterface.Name username = new MFPAdminInterface.Name();
                XmlSerializer co = new XmlSerializer(typeof(MFPAdminInterface.Name));

                if (data != null)
                    using (Aes aes = Aes.Create())
                    {
                        aes.Key = updatekey;
                        aes.IV = updateIV;
                        using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
                        {
                            using (MemoryStream ms = new MemoryStream())
                            using (CryptoStream outCryptStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
                            {
                                outCryptStream.Write(data, 0, data.Count());
                                outCryptStream.FlushFinalBlock();
                                ms.Seek(0, SeekOrigin.Begin);

                                // The payload is a Name object; only its name field is used for
                                // the lookup.
                                username = (MFPAdminInterface.Name)co.Deserialize(ms);

                                User user = pApp.users.GetUserInfo(username.name);
                                if(user != null)
                                {
                                    // Can never get rid of administrator as this is the only user with
                                    // access to this service outside of the device
                                    if (user.userLevel != UserLevel.Administrator)
                                    {
                                        // The user leaves the in-memory list and its file is
                                        // deleted; an unknown name changes nothing.
                                        pApp.users.RemoveUserFromList(user);
                                        pApp.DeleteUserFile(user.name);
                                    }
                                }

                            }
                        }

                    }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Applies one preset from AES-encrypted XML; errors are ignored without a message.
        /// </summary>
        public void UpdatePreset(byte[] data)
        {
            if (updateIV == null || updatekey == null)
                return;

            try
            {
                Preset preset = new Preset();
                XmlSerializer co = new XmlSerializer(typeof(Preset));


                if (data != null)
                    using (Aes aes = Aes.Create())
                    {
                        aes.Key = updatekey;
                        aes.IV = updateIV;
                        using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
                        {

                            using (MemoryStream ms = new MemoryStream())
                            using (CryptoStream outCryptStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
                            {
                                outCryptStream.Write(data, 0, data.Count());
                                outCryptStream.FlushFinalBlock();
                                ms.Seek(0, SeekOrigin.Begin);
                                preset = (Preset)co.Deserialize(ms);

                                // This saves preset displayed and favourite status for presets loaded from internal
                                // database
                                if (preset.level == PresetLevel.FACTORY_PRESET)
                                {
                                    // Factory presets are looked up by name and type, and only
                                    // three flags are copied from the incoming preset; other
                                    // fields it carries are ignored.
                                    Preset pToUpdate = pApp.presets.GetPresetAdmin(preset.PresetName, preset.type);

                                    if(pToUpdate != null)
                                    {
                                        // If none of the three flags differ, the method returns
                                        // without saving.
                                        if (pToUpdate.presetDisplayed == preset.presetDisplayed &&
                                            pToUpdate.isFavorite == preset.isFavorite &&
                                            pToUpdate.isFavoritePowerUser == preset.isFavoritePowerUser)
                                            return;

                                        pToUpdate.presetDisplayed = preset.presetDisplayed;
                                        pToUpdate.isFavorite = preset.isFavorite;
                                        pToUpdate.isFavoritePowerUser = preset.isFavoritePowerUser;
                                        // The flags are saved into the settings folder through
                                        // SaveUserListForFactoryPreset, not as a preset file.
                                        pApp.presets.SaveUserListForFactoryPreset(pToUpdate, pApp.GetSettingsFolder());
                                    }
                                } // Uploads preset file directly
                                else
                                {
                                    // Other presets are replaced: the old one is deleted first,
                                    // then the incoming one is added.
                                    pApp.DeletePreset(preset);
                                    pApp.AddNewPreset(preset);
                                }

                            }
                        }

                    }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Deletes the preset described by AES-encrypted XML; errors are ignored without a message.
        /// </summary>
        public void DeletePreset(byte[] data)
        {
            if (updateIV == null || updatekey == null)
                return;

            try
            {
                Preset preset = new Preset();
                XmlSerializer co = new XmlSerializer(typeof(Preset));

                if (data != null)
                    using (Aes aes = Aes.Create())
                    {
                        aes.Key = updatekey;
                        aes.IV = updateIV;
                        using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
                        {

                            using (MemoryStream ms = new MemoryStream())
                            using (CryptoStream outCryptStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
                            {
                                outCryptStream.Write(data, 0, data.Count());
                                outCryptStream.FlushFinalBlock();
                                ms.Seek(0, SeekOrigin.Begin);
                                preset = (Preset)co.Deserialize(ms);

                                // The whole deserialized Preset is passed on; how a match is found
                                // is decided inside pApp.DeletePreset.
                                pApp.DeletePreset(preset);
                            }
                        }

                    }
            }
            catch
            {

            }

        }

        /// <summary>
        /// Requires the write keys to be set, then parses data directly as XML without AES
        /// decryption. It has no catch, so a null data or bad XML throws to the caller.
        /// </summary>
        public void UpdateKeyOperatorInfo(byte[] data)
        {
            if (updateIV == null || updatekey == null) // No Security Parameters passed so should not pass any user info
                return;

            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(data, 0, data.Count());
                ms.Seek(0, SeekOrigin.Begin);

                XmlSerializer serialiser = new XmlSerializer(typeof(KeyOperatorInformation));
                KeyOperatorInformation userinfo = (KeyOperatorInformation)serialiser.Deserialize(ms);

                if (userinfo != null)
                {
                    pApp.SaveKeyOperatorInformation(userinfo);
                }
            }
        }

        /// <summary>
        /// Returns the key-operator information as XML bytes; the read keys and an open session are
        /// required, but the bytes are not AES-encrypted.
        /// </summary>
        public byte[] GetKeyOperatorInfo()
        {
            if (outK1 == null || outK2 == null) // No Security Parameters passed so should not pass any user info
                return null;

            if (adminActive == false)
                return null;
            try
            {
                KeyOperatorInformation koInfo = new KeyOperatorInformation();
                koInfo = pApp.LoadKeyOperatorInfo();

                XmlSerializer serialiser = new XmlSerializer(typeof(KeyOperatorInformation));
                System.IO.MemoryStream ms = new MemoryStream();
                serialiser.Serialize(ms, koInfo);

                ms.Seek(0, SeekOrigin.Begin);
                return ms.GetBuffer();
            }
            catch
            {
            }
            // Any error while loading or serializing returns null.
            return null;
        }

        #endregion

        #region UtilityFunctions

        /// <summary>
        /// Runs the read-direction cipher in reverse with outK1, outK2 and zero padding, and
        /// returns the memory stream's buffer after the write.
        /// </summary>
        internal byte[] DecryptBuffer(byte[] encryptedbuffer)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = outK1;
                aes.IV = outK2;
                aes.Padding = PaddingMode.Zeros;

                using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
                {

                    using (MemoryStream memoryStream = new MemoryStream())
                    using (CryptoStream outCryptStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Write))
                    {
                        outCryptStream.Write(encryptedbuffer, 0, encryptedbuffer.Count());
                        try
                        {
                            memoryStream.Seek(0, SeekOrigin.Begin);
                            byte[] buff = memoryStream.GetBuffer();

                            var edata = Encoding.UTF8.GetString(buff);
                            return (buff);
                        }
                        catch (Exception ex)
                        {
                            BaseMessageDialog.ShowDialog(ex.Message, false); // should never happen
                        }
                    }
                }
            }
            return (null);
        }

        // This is a generic method. On return the folder MyTreeNode contains a tree of all the subfolders on the device.
        // How it works. A list of subfolders is generated and added to the main folders. A recursion function is used 
        // to search and add all subfolders in the directory
        internal static void GetAllSubDirectoryItems(string folder, ref MyTreeNode<string> folderItem)
        {
            // GetSubFolders fills s with visible child names; a count of 0 ends the recursion at
            // this folder.
            List<string> s = new List<string>();

            if (GetSubFolders(folder, ref s) != 0)
            {
                foreach (string item in s)
                {
                    // The child path joins parent and name with a backslash, e.g. D:\MFP\Scans and
                    // Jobs give D:\MFP\Scans\Jobs.
                    string s2 = folder + "\\" + item;
                    MyTreeNode<string> t = folderItem.AddChild(item);

                    // Depth-first: each child's whole subtree is built before the next sibling is
                    // handled, and recursion depth follows folder depth.
                    GetAllSubDirectoryItems(s2, ref t);
                }
            }
        }

        /// <summary>
        /// Appends the names of visible subfolders to subFolders and returns how many it added.
        /// </summary>
        internal static int GetSubFolders(string folder, ref List<string> subFolders)
        {
            int count = 0;

            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(folder);

                DirectoryInfo[] files = dirInfo.GetDirectories();

                foreach (var file in files)
                {
                    // Hidden folders are skipped; GetDirectories returns only directories, so the
                    // rest pass the Directory test.
                    if ((file.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden) continue;
                    if ((file.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        subFolders.Add(file.Name);
                        count++;
                    }
                }
            }
            catch
            {

            }

            // If listing fails, the error is swallowed and the count so far is returned, so an
            // unreadable folder looks empty to the caller.
            return (count);
        }
        #endregion

        #region SpecialCaseProgamming

        // Hard coded to the D:\MFP directory
        public byte[] GetLocalDirectoryList()
        {
            // The root is fixed. The tree is built under a placeholder Header node whose single
            // child is this root.
            string root = @"D:\MFP\";

            try
            {
            MyTreeNode<string> dirItems = new MyTreeNode<string>("Header");
            MyTreeNode<string> dt = dirItems.AddChild(root);

            GetAllSubDirectoryItems(root, ref dt);

                // The initial capacity is 120,000 bytes; the stream grows if the tree needs more.
                using (MemoryStream ms = new MemoryStream(120*1000))
                {
                    // Only the Header node's children, that is the root subtree, are serialized,
                    // as a list with BinaryFormatter. The receiving side needs the same MyTreeNode
                    // type to read it.
                    List<MyTreeNode<string>> dirList = new List<MyTreeNode<string>>(dirItems.Children.Cast<MyTreeNode<string>>());
                    BinaryFormatter formatter = new BinaryFormatter();

                    formatter.Serialize(ms, dirList);

                    ms.Seek(0, SeekOrigin.Begin);
                    byte[] b = new byte[ms.Length];
                    // Copies exactly ms.Length bytes, so the result carries none of the buffer's
                    // unused capacity.
                    System.Buffer.BlockCopy(ms.GetBuffer(), 0, b, 0, (int)ms.Length);



                    return (b);
                }
            }
            catch (Exception ex)
            {
                // Errors are shown in a dialog and null is returned.
                BaseMessageDialog.ShowDialog(ex.Message, false);
            }
            return (null);
        }
        #endregion
    }
}

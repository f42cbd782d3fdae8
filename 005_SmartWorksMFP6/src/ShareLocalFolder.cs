using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// Wraps one Win32_Share instance for its properties and Delete, and holds static helpers that
    /// create shares and read or change folder and share access rules.
    /// </summary>
    class ShareLocalFolder
    {
        #region Constructors and Fields

        private ManagementObject _winShareObject;

        public static MethodStatus ShareFolder(string FolderPath, string ShareName, string Description)
        {
            string Path = FolderPath;
            string strName = ShareName;
            string strDesc = Description;

            try
            {

                // Each ancestor folder is created in turn. For "C:\Scans\In" the split gives "C:",
                // "Scans" and "In", so the loop creates "C:\Scans" and then "C:\Scans\In".
                string[] Directories = FolderPath.Split(System.IO.Path.DirectorySeparatorChar);
                string Dir = Directories[0];
                int index = 0;
                int count = Directories.Count();

                if (count > 1)
                {
                    index = 1;
                    while (index < count)
                    {
                        Dir += System.IO.Path.DirectorySeparatorChar;
                        Dir += Directories[index];
                        try
                        {
                            // A failure on one level is swallowed so the loop still tries the
                            // deeper levels. The Exists check below makes one more attempt at the
                            // full path, and that attempt can throw.
                            Directory.CreateDirectory(Dir);
                        }
                        catch { }
                        index++;
                    }
                }

                // If the path cannot be created, this call throws and the outer catch returns
                // UnknownFailure before any share is created.
                if (!Directory.Exists(FolderPath))
                {
                    Directory.CreateDirectory(Path);
                }
                //share Win32_Share mng object classes
                ManagementClass mc = new ManagementClass("Win32_Share");

                //Obtain in-parameters for the method
                ManagementBaseObject inParams = mc.GetMethodParameters("Create");

                // Add the input parameters.
                inParams["Description"] = strDesc;
                // Win32_Share.Create fails with DuplicateShare (22) if this share name already
                // exists. The code below still runs in that case and changes the folder's rights.
                inParams["Name"] = strName;
                inParams["Path"] = Path;
                inParams["Type"] = 0x0; // Disk Drive
                                        // Another Type:
                                        // DISK_DRIVE = 0x0
                                        // PRINT_QUEUE = 0x1
                                        // DEVICE = 0x2
                                        // IPC = 0x3
                                        // DISK_DRIVE_ADMIN = 0x80000000
                                        // PRINT_QUEUE_ADMIN = 0x80000001
                                        // DEVICE_ADMIN = 0x80000002
                                        // IPC_ADMIN = 0x80000003
                inParams["MaximumAllowed"] = null; // MaximumAllowed int32 assume null | Null, indicates unlimited
                // A null Access leaves the share security descriptor at the system default.
                // SetPermission or AddPermissions can change it later.
                inParams["Access"] = null;
                inParams["Password"] = null;
                // Execute the method and obtain the return values.
                MethodStatus retValue = (MethodStatus)Convert.ToUInt32(mc.InvokeMethod("Create", inParams, null).Properties["ReturnValue"].Value);

                try
                {
                    // The Create result is kept before the folder rules change, so rule failures
                    // below never change the returned status.
                    DirectorySecurity sec = Directory.GetAccessControl(FolderPath);
                    // This blocks inheritance and copies the inherited rules in as explicit ones.
                    // Inherited rules cannot be removed from this folder, so this step has to run
                    // before the RemoveAccessRules calls below.
                    sec.SetAccessRuleProtection(true, true);

                    Directory.SetAccessControl(FolderPath, sec);
                }
                catch
                {
                }

                try
                {

                    // The user rule is added before the Users and Authenticated Users rules are
                    // removed. The folder therefore always keeps at least one grant for the device
                    // account.
                    AddUsersAccessRule(FolderPath, "mfpuser", FileSystemRights.FullControl);
                    RemoveAccessRules(FolderPath, WellKnownSidType.BuiltinUsersSid);
                    RemoveAccessRules(FolderPath, WellKnownSidType.AuthenticatedUserSid);
                }
                catch
                {
                    BaseMessageDialog.ShowDialog("mfpuser error", false, true);
                }

                // A non-zero share status is still returned after the folder rules have been
                // changed.
                return retValue;
            }
            catch (Exception ex)
            {
                BaseMessageDialog.ShowDialog(ex.Message, false, true);
                return MethodStatus.UnknownFailure;
            }
        }

        /// <summary>
        /// Returns null if the SID cannot be built, for example for a type that needs a domain SID,
        /// because no domain is passed.
        /// </summary>
        internal static SecurityIdentifier GetWellKnownSid(WellKnownSidType wks)
        {
            try
            {
                Type t = typeof(WellKnownSidType);
                // The enum value is turned into its name and looked up again as a field. For a
                // defined value this gives the same value back.
                return new SecurityIdentifier((WellKnownSidType)t.GetField(Enum.Format(typeof(WellKnownSidType), wks, "G")).GetValue(t), null);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Adds one allow entry with full access for a well-known SID to the share-level DACL. The
        /// existing entries are kept.
        /// </summary>
        public static void AddWellKnownPersmissions(String sharedFolderName, String domain, String userName, WellKnownSidType wks)
        {
            SecurityIdentifier sid = GetWellKnownSid(wks);
            ManagementObject sharedFolderObject = GetSharedFolderObject(sharedFolderName);

            // The method returns without any change or error when the share is missing or its
            // descriptor cannot be read.
            if (sharedFolderObject == null)
            {
                return;

            };
            ManagementBaseObject securityDescriptorData =
                sharedFolderObject.InvokeMethod("GetSecurityDescriptor", null, null);

            if (securityDescriptorData == null)
            {
                return;

            };

            // Any non-zero ReturnValue from GetSecurityDescriptor stops the method with no change.
            if (Convert.ToInt32(securityDescriptorData.Properties["ReturnValue"].Value) != 0)
            {
                return;

            };
            ManagementBaseObject securityDescriptor =
                securityDescriptorData.Properties["Descriptor"].Value as ManagementBaseObject;

            var aceCount = 0;

            ManagementBaseObject[] systemAcl = securityDescriptor.Properties["DACL"].Value as ManagementBaseObject[];
            // A missing DACL becomes a one-entry list. A null DACL lets everyone in, so after this
            // only the new trustee has share access.
            if (systemAcl == null)
            {
                systemAcl = new ManagementBaseObject[1];
            }
            else
            {
                // The old length is the index of the free slot that the resize adds. Three entries
                // give index 3 in an array of four.
                aceCount = systemAcl.Length;

                Array.Resize(ref systemAcl, systemAcl.Length + 1);
            }
            ManagementObject trustee = new ManagementObject(
                string.Format("Win32_SID.SID='{0}'", sid.Value));
            trustee.Get();
            ManagementObject securityIdentifierOfUser = trustee;
            ManagementObject trustee1 = CreateTrustee(domain, userName, securityIdentifierOfUser);
            bool deny = false;
            ManagementObject accessControlEntry = CreateAccessControlEntry(trustee1, deny);
            systemAcl[aceCount] = accessControlEntry;
            securityDescriptor.Properties["DACL"].Value = systemAcl;

            ManagementBaseObject inParameters = sharedFolderObject.GetMethodParameters("SetSecurityDescriptor");
            inParameters["Descriptor"] = securityDescriptor;

            // Invoke the method on the ManagementObject object
            sharedFolderObject.InvokeMethod("SetSecurityDescriptor", inParameters, null);

        }

        /// <summary>
        /// Does the same as AddWellKnownPersmissions, but the SID comes from the Win32_Account
        /// entry for the domain and user name.
        /// </summary>
        public static void AddPermissions(String sharedFolderName, String domain, String userName)
        {
            ManagementObject sharedFolderObject = GetSharedFolderObject(sharedFolderName);

            if (sharedFolderObject == null)
            {
                return;

            };
            ManagementBaseObject securityDescriptorData =
                sharedFolderObject.InvokeMethod("GetSecurityDescriptor", null, null);

            if (securityDescriptorData == null)
            {
                return;

            };

            if (Convert.ToInt32(securityDescriptorData.Properties["ReturnValue"].Value) != 0)
            {
                return;

            };
            ManagementBaseObject securityDescriptor =
                securityDescriptorData.Properties["Descriptor"].Value as ManagementBaseObject;

            var aceCount = 0;

            ManagementBaseObject[] systemAcl = securityDescriptor.Properties["DACL"].Value as ManagementBaseObject[];
            if (systemAcl == null)
            {
                systemAcl = new ManagementBaseObject[1];
            }
            else
            {
                aceCount = systemAcl.Length;

                Array.Resize(ref systemAcl, systemAcl.Length + 1);
            }
            // Returns null when no account matches, and the SID lookup on the next line then
            // throws.
            ManagementObject userAccountObject = GetUserAccountObject(domain, userName);
            ManagementObject trustee = new ManagementObject(
                string.Format("Win32_SID.SID='{0}'", (string)userAccountObject.Properties["SID"].Value));
            trustee.Get();
            ManagementObject securityIdentifierOfUser = trustee;
            ManagementObject trustee1 = CreateTrustee(domain, userName, securityIdentifierOfUser);
            bool deny = false;
            ManagementObject accessControlEntry = CreateAccessControlEntry(trustee1, deny);
            systemAcl[aceCount] = accessControlEntry;
            securityDescriptor.Properties["DACL"].Value = systemAcl;

            ManagementBaseObject inParameters = sharedFolderObject.GetMethodParameters("SetSecurityDescriptor");
            inParameters["Descriptor"] = securityDescriptor;

            // Invoke the method on the ManagementObject object
            sharedFolderObject.InvokeMethod("SetSecurityDescriptor", inParameters, null);

        }

        /// <summary>
        /// Escapes a value for use inside a quoted WQL string literal
        /// </summary>
        private static string EscapeWqlValue(string value)
        {
            // Backslashes are escaped first, so the escape added for a quote is not doubled.
            // "a\b'c" becomes "a\\b\'c".
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Gets the object that represents the shared folder with the specified name on the local computer
        /// </summary>
        /// <param name="sharedFolderName">The name of the shared folder.</param>
        /// <returns>the object that represents the shared folder</returns>
        private static ManagementObject GetSharedFolderObject(string sharedFolderName)
        {
            var foundObject = default(ManagementObject);
            // The name is escaped because it goes inside a single-quoted WQL literal.
            var classInstances = new ManagementObjectSearcher("Select * from Win32_LogicalShareSecuritySetting where Name = '" + EscapeWqlValue(sharedFolderName) + "'");
            var collection = classInstances.Get();
            // Only the first match is used. With no match the method returns null.
            if (collection.Count > 0)
            {
                foreach (ManagementBaseObject managementBaseObject in collection)
                {
                    var managementObject = (ManagementObject)managementBaseObject;
                    foundObject = managementObject;
                    break;

                };

            };
            return foundObject;

        }

        /// <summary>
        /// Gets the object that represents the specified user account 
        /// </summary>
        /// <param name="domain">The name of the domain containing the user account</param>
        /// <param name="alias">The name of the user account</param>
        /// <returns>the object that represents the user account</returns>
        private static ManagementObject GetUserAccountObject(string domain, string alias)
        {
            var foundObject = default(ManagementObject);
            var classInstances = new ManagementObjectSearcher(
                string.Format("select * from Win32_Account where Name = '{0}' and Domain='{1}'",
                              EscapeWqlValue(alias), EscapeWqlValue(domain)));
            var collection = classInstances.Get();
            // Only the first matching account is used. With no match the method returns null.
            if (collection.Count > 0)
            {
                foreach (ManagementBaseObject managementBaseObject in collection)
                {
                    var managementObject = (ManagementObject)managementBaseObject;
                    foundObject = managementObject;
                    break;

                };

            };
            return foundObject;

        }

        /// <summary>
        /// Gets the object that represents the specified user account security identifier
        /// </summary>
        /// <param name="userAccountObject">The object that represents the user account</param>
        /// <returns>the object that represents the user account security identifier</returns>
        private static ManagementObject GetAccountSecurityIdentifier(ManagementBaseObject userAccountObject)
        {
            // Get throws if the SID string does not resolve to a Win32_SID instance.
            ManagementObject trustee =
                new ManagementObject(
                    string.Format("Win32_SID.SID='{0}'",
                                  (string)userAccountObject.Properties["SID"].Value));
            trustee.Get();
            return trustee;

        }

        /// <summary>
        /// Creates an instance of an object that represents a trustee
        /// </summary>
        /// <param name="domain">The name of the domain echar as computer name</param>
        /// <param name="userName">The name of the user account, case insensitive</param>
        /// <param name="securityIdentifierOfUser">The object that represents the user account security identifier</param>
        /// <returns>the object that represents the trustee</returns>
        private static ManagementObject CreateTrustee(
            string domain,
            string userName,
            ManagementObject securityIdentifierOfUser)
        {
            ManagementObject user =
                new ManagementClass("Win32_Trustee").CreateInstance();
            user.Properties["Domain"].Value = domain;
            user.Properties["Name"].Value = userName;
            // Win32_Trustee holds the SID in three forms: binary, its length, and the string. All
            // three are copied from the resolved Win32_SID.
            user.Properties["SID"].Value = securityIdentifierOfUser.Properties["BinaryRepresentation"].Value;
            user.Properties["SidLength"].Value = securityIdentifierOfUser.Properties["SidLength"].Value;
            user.Properties["SIDString"].Value = securityIdentifierOfUser.Properties["SID"].Value;

            return user;

        }

        /// <summary>
        /// Creates an instance of an object that represents an access control entry
        /// </summary>
        /// <param name="trustee">The object that represents the user account that will be granted access permissions</param>
        /// <param name="deny">Deny access (True) or grant access (False).</param>
        /// <returns>the object that represents the access control entry</returns>
        private static ManagementObject CreateAccessControlEntry(
            ManagementObject trustee,
            bool deny)
        {
            ManagementObject accessControlEntry =
                new ManagementClass("Win32_ACE").CreateInstance();

            // 2032127 is 0x1F01FF, the same mask as AccessMaskTypes.FullControl.
            accessControlEntry.Properties["AccessMask"].Value = 2032127u; // full access  
            // Zero flags means the entry does not inherit. It only affects the share it is
            // attached to.
            accessControlEntry.Properties["AceFlags"].Value = 0u;
            // AceType 0 is an allow entry and 1 is a deny entry.
            accessControlEntry.Properties["AceType"].Value = deny ? (uint)1 : 0;
            accessControlEntry.Properties["Trustee"].Value = trustee;

            return accessControlEntry;
        }
        


        /// <summary>
        /// Allows to complete but incomplete representation of a shared folder
        /// </summary>
        /// <param name="obj">Full or incompleterepresentation of a shared folder</param>
        public ShareLocalFolder(ManagementObject obj)
        {
            // The properties and Delete read this object. They throw if the parameterless
            // constructor was used.
            _winShareObject = obj;
        }

        /// <summary>
        /// Leaves the share object null. Only the static members can be used on this instance.
        /// </summary>
        public ShareLocalFolder()
        {
        }

        #endregion


        #region ManagementObject

        public ManagementObject ManagementObject { get { return _winShareObject; } }

        #endregion

        #region Object properties

        public uint AccessMask
        {
            get { return Convert.ToUInt32(_winShareObject["AccessMask"]); }
        }
        public bool AllowMaximum
        {
            get { return Convert.ToBoolean(_winShareObject["AllowMaximum"]); }
        }
        public string Caption
        {
            get { return Convert.ToString(_winShareObject["Caption"]); }
        }
        public string Description
        {
            get { return Convert.ToString(_winShareObject["Description"]); }
        }
        public DateTime InstallDate
        {
            get { return Convert.ToDateTime(_winShareObject["InstallDate"]); }
        }
        public uint MaximumAllowed
        {
            get { return Convert.ToUInt32(_winShareObject["MaximumAllowed"]); }
        }
        public string Name
        {
            get { return Convert.ToString(_winShareObject["Name"]); }
        }
        public string Path
        {
            get { return Convert.ToString(_winShareObject["Path"]); }
        }
        public string Status
        {
            get { return Convert.ToString(_winShareObject["Status"]); }
        }
        public ShareType Type
        {
            get { return (ShareType)Convert.ToUInt32(_winShareObject["Type"]); }
        }
        #endregion

        #region Object methods

        /// <summary>
        /// Deletes a share object representing shared resource on a server. 
        /// </summary>
        /// <returns>MethodStatus codes</returns>
        public MethodStatus Delete()
        {
            // Runs Win32_Share.Delete on the wrapped instance and turns its return code into a
            // MethodStatus.
            return (MethodStatus)Convert.ToUInt32(
                _winShareObject.InvokeMethod("Delete", new object[] { }));
        }
        #endregion

        #region Static methods

        /// <summary>
        /// Shares a local resource on a server. 
        /// </summary>
        /// <param name="path">Path of the folder to share</param>
        /// <param name="name">Name of the share</param>
        /// <param name="description">Optional share description</param>
        /// <returns>MethodStatus</returns>
        public static MethodStatus Create(string path, string name, string description, string password)
        {
            ManagementClass mc = new ManagementClass("Win32_Share");
            ManagementBaseObject inPar = mc.GetMethodParameters("Create");
            inPar["Path"] = path;
            inPar["Name"] = name;
            inPar["Type"] = 0x0; // Disk Drive
            inPar["Description"] = description;
            inPar["MaximumAllowed"] = null; // assume null | Null, indicates unlimited
            // A null or empty password leaves the Password parameter unset.
            if (!String.IsNullOrEmpty(password))
                inPar["Password"] = password;
            ManagementBaseObject outPar = mc.InvokeMethod("Create", inPar, null);
            // The direct cast needs ReturnValue to be boxed as a uint. Any other boxed type throws
            // InvalidCastException.
            return (MethodStatus)(uint)(outPar.Properties["ReturnValue"].Value);
        }

        /// <summary>
        /// Returns the list of complete shared resource on a server
        /// </summary>
        /// <returns>List of shared resources</returns>
        public static List<ShareLocalFolder> GetAllShares()
        {
            List<ShareLocalFolder> list = new List<ShareLocalFolder>();
            ManagementClass mc = new ManagementClass("Win32_Share");
            // Lists every share on the machine, including the administrative and IPC shares.
            foreach (ManagementObject obj in mc.GetInstances())
            {
                ShareLocalFolder share = new ShareLocalFolder(obj);
                list.Add(share);
            }

            return list;
        }

        /// <summary>
        /// Returns the list of complete shared resource on a server
        /// </summary>
        /// <returns>List of shared resources</returns>
        public static void GetAllShares(ref List<ShareLocalFolder> result)
        {
            
            ManagementClass mc = new ManagementClass("Win32_Share");
            foreach (ManagementObject obj in mc.GetInstances())
            {
                ShareLocalFolder share = new ShareLocalFolder(obj);
                result.Add(share);
            }
        }

        /// <summary>
        /// Returns the list of complete paths of shared resource on a server
        /// </summary>
        /// <returns>List of shared resources paths</returns>
        public static List<string> GetAllSharesPaths()
        {
            List<string> list = new List<string>();
            ManagementClass mc = new ManagementClass("Win32_Share");
            foreach (ManagementObject obj in mc.GetInstances())
            {
                ShareLocalFolder share = new ShareLocalFolder(obj);
                list.Add(share.Path);
            }
            return list;
        }

        /// <summary>
        /// Retrieves the share by name
        /// </summary>
        /// <param name="name">Name of the share</param>
        /// <returns>Instance of the Share</returns>
        public static ShareLocalFolder GetShareByName(string name)
        {
            // The match ignores case through ToUpper on both sides. A null name throws. The first
            // match is returned.
            name = name.ToUpper();
            foreach (ShareLocalFolder sh in GetAllShares())
            {
                if (sh.Name.ToUpper() == name)
                    return sh;
            }
            return null;
        }

        /// <summary>
        /// Retrieves the share by path
        /// </summary>
        /// <param name="path">Path of the shared resource</param>
        /// <returns>Instance of the Share</returns>
        public static ShareLocalFolder GetShareByPath(string path)
        {
            // The match ignores case. Paths must match exactly, so a trailing separator makes two
            // paths differ.
            path = path.ToUpper();
            foreach (ShareLocalFolder sh in GetAllShares())
            {
                if (sh.Path.ToUpper() == path)
                    return sh;
            }

            return null;
        }
        #endregion

        #region usage methods
        /// <summary>
        /// Share access masks passed to SetPermission as the ACE mask. FullControl has the same
        /// value as the mask in CreateAccessControlEntry.
        /// </summary>
        public enum AccessMaskTypes : int
        {
            none = 0x00000000,
            /// <summary> Specifies all possible access rights for a file. </summary>
            FullControl = 0x1F01FF,
            Change = 0x1301BF,
            ReadOnly = 0x1200A9,
            ReadAndDelete = 0x030089,
            ReadDeleteSubDirs = 0x0300C9,
            DeleteSubDirs = 0x010040,
            Delete = 0x010000, //DELETE
        }

        /// <summary>
        /// Status codes returned by the Win32_Share methods
        /// </summary>
        public enum MethodStatus : uint
        {
            Success = 0,
            AccessDenied = 2,
            UnknownFailure = 8,
            InvalidName = 9,
            InvalidLevel = 10,
            InvalidParameter = 21,
            DuplicateShare = 22,
            RedirectedPath = 23,
            UnknownDevice = 24,
            NetNameNotFound = 25,
        }

        /// <summary>
        /// Defines every possible shared resource types
        /// </summary>
        public enum ShareType : uint
        {
            DiskDrive = 0x0,
            PrintQueue = 0x1,
            Device = 0x2,
            IPC = 0x3,
            DiskDriveAdmin = 0x80000000,
            PrintQueueAdmin = 0x80000001,
            DeviceAdmin = 0x80000002,
            IpcAdmin = 0x80000003,
        }

        /// <summary>
        /// Replaces the share's whole DACL with one allow entry for this user. All other
        /// share-level entries are dropped.
        /// </summary>
        public MethodStatus SetPermission(string domain, string userName, AccessMaskTypes amtype, bool showError = true)
        {
            SecurityIdentifier sid = null;
            try
            {
                // The SID is looked up with an empty domain. domain is only written into the
                // trustee.
                sid = LocalWindowsUser.GetSecurityIdentifier("", userName);
            }
            catch (Exception ex)
            {
                BaseMessageDialog.ShowDialog("account error-" + ex.Message, false, true);
                return MethodStatus.UnknownFailure;
            }
            if (sid == null)
            {
                if (showError)
                    BaseMessageDialog.ShowDialog("invalid SID", false, true);
                return MethodStatus.InvalidParameter;
            }
            // Only a message is shown here. Processing goes on with an empty SID buffer.
            if (sid.BinaryLength == 0)
            {
                BaseMessageDialog.ShowDialog("Invailid Bin Length", false, true);
            }
            Byte[] binaryForm = new Byte[sid.BinaryLength];
            sid.GetBinaryForm(binaryForm, 0);

            ManagementClass mTrustee = null;
            try
            {
                mTrustee = new ManagementClass
                    (new ManagementPath("Win32_Trustee"), null);

                mTrustee["Domain"] = domain;
                mTrustee["Name"] = userName;
                mTrustee["SID"] = binaryForm;
            }
            catch (Exception ex2)
            {
                BaseMessageDialog.ShowDialog("E1 - " + ex2.Message, false, true);
                return MethodStatus.UnknownFailure;
            }

            ManagementClass mAce = null;
            try
            {
                /// CONTAINER_INHERIT_ACE 
                //The ACE is inherited by a container object. 
                /// 0x2                  
                /// FAILED_ACCESS_ACE_FLAG 
                //Used with system-audit ACEs in a system access control list (SACL) to generate audit messages for failed access attempts. 
                /// 0x80
                /// INHERIT_ONLY_ACE   
                //Indicates an inherit-only ACE which does not control access to the object to which it is attached. If this flag is not set, the ACE is an effective ACE which controls access to the object to which it is attached. Both effective and inherit-only ACEs can be inherited depending on the state of the other inheritance flags. 
                /// 0x8
                /// INHERITED_ACE      
                //If this flag is set, indicates that the ACE was inherited. The system sets this bit when it propagates an inherited ACE to a child object. 
                /// 0x10
                /// MANDATORY_LABEL_NO_EXECUTE_UP   
                /// 0x4000
                /// MANDATORY_LABEL_NO_READ_UP 
                /// 0x2000
                /// MANDATORY_LABEL_NO_WRITE_UP  
                /// 0x1000
                /// NO_PROPAGATE_INHERIT_ACE 
                //If the NO_PROPAGATE_INHERIT_ACE bit flag is set, the system clears the OBJECT_INHERIT_ACE and CONTAINER_INHERIT_ACE flags in the inherited ACE. This prevents the ACE from being inherited by subsequent generations of objects. 
                /// 0x4
                /// OBJECT_INHERIT_ACE 
                //Noncontainer child objects inherit the ACE as an effective ACE. For child objects that are containers, the ACE is inherited as an inherit-only ACE unless the NO_PROPAGATE_INHERIT_ACE bit flag is also set. 
                /// 0x1
                /// SUCCESSFUL_ACCESS_ACE_FLAG 
                //Used with system-audit ACEs in a system access control list (SACL) to generate audit messages for successful access attempts. 
                /// 0x40
                mAce = new ManagementClass
                  (new ManagementPath("Win32_Ace"), null);
                mAce["AccessMask"] = (int)amtype;
                // 0x3 is OBJECT_INHERIT_ACE (0x1) plus CONTAINER_INHERIT_ACE (0x2) from the list
                // above.
                mAce["AceFlags"] = 0x3;
                mAce["AceType"] = 0x0; 
                mAce["Trustee"] = mTrustee;
            }
            catch (Exception ex2)
            {
                BaseMessageDialog.ShowDialog("E2 - " + ex2.Message, false, true);
                return MethodStatus.UnknownFailure;
            }
            ManagementClass mSD = null;
            UInt32 uRetval = 8;
            try
            {
                mSD = new ManagementClass
                      (new ManagementPath("Win32_SecurityDescriptor"), null);
                // SE_DACL_PRESENT marks the DACL as present. Without it the DACL is ignored.
                mSD["ControlFlags"] = 0x4; //SE_DACL_PRESENT = 0x4
                mSD["DACL"] = new object[] { mAce };
                uRetval = Convert.ToUInt32(_winShareObject.InvokeMethod("SetShareInfo",
                                         new Object[] { int.MaxValue, Description, mSD }));
                // The raw return code is always shown, success included.
                BaseMessageDialog.ShowDialog(uRetval.ToString(), false, true);

            }
            catch (Exception ex2)
            {
                BaseMessageDialog.ShowDialog("E3 - " + ex2.Message, false, true);
                return MethodStatus.UnknownFailure;
            }
            return (MethodStatus)uRetval;
        }

        /// <summary>
        /// True only if a rule for the current user has rights exactly equal to Read,
        /// ReadAndExecute or ReadData. A wider rule such as FullControl does not count.
        /// </summary>
        bool DirectoryCanListFiles(string folder)
        {
            var readAllow = false;
            var accessControlList = Directory.GetAccessControl(folder);
            if (accessControlList == null)
                return false;
            // Inherited rules are included. Deny rules are not told apart from allow rules.
            var accessRules = accessControlList.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier));
            if (accessRules == null)
                return false;

            var secIdObj = new NTAccount(WindowsIdentity.GetCurrent().Name).Translate(typeof(SecurityIdentifier));
            SecurityIdentifier secId = null;
            if (secIdObj != null)
                secId = secIdObj as SecurityIdentifier;
            else
                return false;

            foreach (FileSystemAccessRule rule in accessRules)
            {
                if (secId.CompareTo(rule.IdentityReference as SecurityIdentifier) == 0)
                {

                    var rights = rule.FileSystemRights;
                    Console.WriteLine(rights);
                    switch (rights)
                    {
                        case FileSystemRights.Read:
                        case FileSystemRights.ReadAndExecute:
                        case FileSystemRights.ReadData:
                            break;
                        default:
                            continue;
                    }
                    
                    readAllow = true;

                }
            }

            return readAllow;
        }


        /// <summary>
        /// Gives one entry for each rule, allow or deny and explicit or inherited, that names this
        /// SID. An empty list can mean no rules or a read error.
        /// </summary>
        public static List<FileSystemRights> GetPermissionsArray(string folder, SecurityIdentifier userSecId)
        {
            var rightsList = new List<FileSystemRights>();
            try
            {
                var accessControlList = Directory.GetAccessControl(folder);

                var accessRules = accessControlList.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier));


                foreach (FileSystemAccessRule rule in accessRules)
                {
                    if (userSecId.CompareTo(rule.IdentityReference as SecurityIdentifier) == 0)
                    {

                        var rights = rule.FileSystemRights;
                        rightsList.Add(rights);

                    }
                }
            }
            catch
            {
            }
            return rightsList;

        }

        /// <summary>
        /// ORs the rights of every rule for the SID into one mask. Zero means no rule was found or
        /// reading failed, and callers use zero as "no access set".
        /// </summary>
        public static int GetPermissions(string folder, SecurityIdentifier userSecId)
        {
            var permissionNumber = 0;
            try
            {
                var accessControlList = Directory.GetAccessControl(folder);

                var accessRules = accessControlList.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier));


                foreach (FileSystemAccessRule rule in accessRules)
                {
                    if (userSecId.CompareTo(rule.IdentityReference as SecurityIdentifier) == 0)
                    {

                        var rights = rule.FileSystemRights;
                        permissionNumber |= (int)rights;

                    }
                }
            }
            catch
            {
            }
            return permissionNumber;

        }
        /// <summary>
        /// Removes every explicit rule for the named user. Errors are shown, not thrown.
        /// </summary>
        public static void RemoveAllUsersAccessRules(string folder, string userName)
        {
            try
            {
                SecurityIdentifier userId = LocalWindowsUser.GetSecurityIdentifier("", userName);
                var dInfo = new DirectoryInfo(folder);
                var dSecurity = dInfo.GetAccessControl();

                // GetAccessRules returns a separate collection, so removing from dSecurity inside
                // the loop is allowed. Nothing is saved until SetAccessControl.
                var accessRules = dSecurity.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier));


                foreach (FileSystemAccessRule rule in accessRules)
                {
                    if (userId.CompareTo(rule.IdentityReference as SecurityIdentifier) == 0)
                    {
                        if (!dSecurity.RemoveAccessRule(rule))
                        {
                            BaseMessageDialog.ShowDialog("Remove Failed", false, true);
                        }

                    }
                }
                dInfo.SetAccessControl(dSecurity);
            }
            catch (Exception ex)
            {
                BaseMessageDialog.ShowDialog(ex.Message, false, true);
            }
        }

        internal static void AddWellKnownAccessRule(string folder, WellKnownSidType sidType, FileSystemRights fileSystemRight)
        {


            var sId = GetWellKnownSid(sidType);
            DirectoryInfo dInfo = new DirectoryInfo(folder);
            DirectorySecurity dSecurity = dInfo.GetAccessControl();
            var accessRule = new FileSystemAccessRule(sId, fileSystemRight, AccessControlType.Allow);
            dSecurity.AddAccessRule(accessRule);
            dInfo.SetAccessControl(dSecurity);
        }

        /// <summary>
        /// Exceptions are passed on to the caller. ShareFolder catches them.
        /// </summary>
        internal static void RemoveAccessRules(string folder, WellKnownSidType sidType)
        {


            SecurityIdentifier userId = GetWellKnownSid(sidType);
            var dInfo = new DirectoryInfo(folder);
            var dSecurity = dInfo.GetAccessControl();

            var accessRules = dSecurity.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier));


            foreach (FileSystemAccessRule rule in accessRules)
            {
                if (userId.CompareTo(rule.IdentityReference as SecurityIdentifier) == 0)
                {
                    if (!dSecurity.RemoveAccessRule(rule))
                    {
                        BaseMessageDialog.ShowDialog("Remove Failed", false, true);
                    }

                }
            }
            // Writes the changed rules back. Rules removed from dSecurity take effect only here.
            dInfo.SetAccessControl(dSecurity);
        }
        internal static void FolderInheritRules(string newPath)
        {
            byte[] dirprotect = new byte[1];

            if (Directory.Exists(newPath))
            {

                DirectoryInfo directory = Directory.GetParent(newPath);

                if (directory != null)
                {
                    dirprotect = directory.GetAccessControl().GetSecurityDescriptorBinaryForm();

                    DirectoryInfo subdirectory = new DirectoryInfo(newPath);

                    subdirectory.GetAccessControl().SetSecurityDescriptorBinaryForm(dirprotect);
                }

            }
        }

        /// <summary>
        /// Turns inheritance back on and keeps the existing explicit rules, which is the opposite
        /// of the protection step in ShareFolder.
        /// </summary>
        internal static void SetFolderToInheritRules(string folderPath)
        {
            DirectoryInfo dInfo = new DirectoryInfo(folderPath);
            DirectorySecurity dSecurity = dInfo.GetAccessControl();
            dSecurity.SetAccessRuleProtection(false, true);
            // Allow the permissions to be inherited
            dInfo.SetAccessControl(dSecurity);
        }

        internal static void AddUsersAccessRule(string folder, string userName, FileSystemRights fileSystemRight)
        {
            try
            {
                SecurityIdentifier userId = LocalWindowsUser.GetSecurityIdentifier("", userName);
                DirectoryInfo dInfo = new DirectoryInfo(folder);
                DirectorySecurity dSecurity = dInfo.GetAccessControl();
                // ObjectInherit only: files in the folder get the rule, but new subfolders do not.
                // CopyPermissionsToSubFolders adds rules for those.
                var accessRule = new FileSystemAccessRule(userName, fileSystemRight, InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow);
                dSecurity.AddAccessRule(accessRule);
                dInfo.SetAccessControl(dSecurity);
            }
            catch (Exception ex)
            {
                BaseMessageDialog.ShowDialog(ex.Message, false, true);
            }
        }

        /// <summary>
        /// Each flag is true if any matching rule has all bits of that right. Deny rules also set
        /// flags. readPlus is always false, and the method always returns true unless reading
        /// throws.
        /// </summary>
        public static bool GetBasicSharePermissions(string folder, SecurityIdentifier secId,
            out bool read, out bool readPlus, out bool readData, out bool write, out bool writeData,
            out bool createFiles, out bool delete, out bool readAndExecute)
        {
            read = readPlus = readData = write = writeData = createFiles = delete
                = readAndExecute = false;
            var accessControlList = Directory.GetAccessControl(folder);

            var accessRules = accessControlList.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier));

            foreach (FileSystemAccessRule rule in accessRules)
            {
                if (secId.CompareTo(rule.IdentityReference as SecurityIdentifier) == 0)
                {

                    var rights = rule.FileSystemRights;

                    // Read is a combined right, so every bit of it must be present, not just one.
                    if ((rights & FileSystemRights.Read) == FileSystemRights.Read)
                    {
                        read = true;
                    }
                    if ((rights & FileSystemRights.ReadData) == FileSystemRights.ReadData)
                    {
                        readData = true;
                    }
                    if ((rights & FileSystemRights.Write) == FileSystemRights.Write)
                    {
                        write = true;
                    }
                    if ((rights & FileSystemRights.WriteData) == FileSystemRights.WriteData)
                    {
                        writeData = true;
                    }
                    // FileSystemRights.CreateFiles has the same value as WriteData, so createFiles
                    // always equals writeData.
                    if ((rights & FileSystemRights.WriteData) == FileSystemRights.WriteData)
                    {
                        createFiles = true;
                    }
                    if ((rights & FileSystemRights.Delete) == FileSystemRights.Delete)
                    {
                        delete = true;
                    }
                    if ((rights & FileSystemRights.ReadAndExecute) == FileSystemRights.ReadAndExecute)
                    {
                        readAndExecute = true;
                    }
                }
            }
            return true;

        }

        internal static void CopyAllPermisions(string scrFolderPath, string destFolderPath)
        {

        }

        /// <summary>
        /// Copies the user's rules from the folder to its direct subfolders only, and only to
        /// subfolders where the user has no rule yet.
        /// </summary>
        internal static void CopyPermissionsToSubFolders(string folderPath, string userName, bool overridePermissions)
        {

            var subFolders = Directory.GetDirectories(folderPath);
            if (subFolders.Length == 0)
                return;

            var user = ((App)System.Windows.Application.Current).users.GetUserInfo(userName);
            if (user == null)
                return;
            // The stored SID string is decrypted before use, and an invalid SID string throws.
            var secId = new SecurityIdentifier(SecString.Decrypt(user.userSecDesSecString));
            // Without override, nothing is copied when the parent gives this user no rights.
            if (!overridePermissions)
            {
                var permissions = GetPermissions(folderPath, secId);
                if (permissions == 0)
                    return;
            }

            var permissionsList = GetPermissionsArray(folderPath, secId);
           
            foreach (var subFolder in subFolders)
            {
                // A subfolder where the user already has rights keeps them unchanged.
                if (GetPermissions(subFolder, secId) != 0)
                    continue;
                foreach (var permissions in permissionsList)
                {
                    AddUsersAccessRule(subFolder , userName, permissions);
                }
            }
        }

        #endregion
    }
}

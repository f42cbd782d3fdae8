/*
 * Keeps the in-memory list of User records and checks logins against it. CheckUser chooses a path.
 * A named local administrator is always checked against the stored password hash. Other users are
 * checked either against Active Directory (through PrincipalContext) or LDAP, or against the local
 * hash, depending on the App settings. A successful directory login for a name with no local
 * record creates one, with a generated "AD<n>" pin, adds it to the App's user list and saves it.
 * An existing record that uses the home directory has its share password and folders refreshed.
 * Name lookups are linear, exact and case-sensitive, and they return the first match.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Windows;

namespace SmartWorks_MFP6
{
	public class Users
	{
		public Users()
		{

		}

		/// <summary>
		/// There is no duplicate check, so a later user with the same name is unreachable by name
		/// lookups.
		/// </summary>
		public void AddUser(User user)
		{
			usersList.Add(user);
		}

		/// <summary>
		/// List.Remove drops the first entry equal to u. User overrides no equality here, so this
		/// compares references.
		/// </summary>
		public void RemoveUserFromList(User u)
		{
			usersList.Remove(u);
		}

		/// <summary>
		/// This is true only when some administrator has a name other than "Default", the name a
		/// new User gets.
		/// </summary>
		public bool CheckForAdministrator()
		{
			if (usersList.Count > 0)
			{
				for (int i = 0; i < usersList.Count; i++)
				{
					if (!(usersList[i].name == "Default") && usersList[i].userLevel == UserLevel.Administrator)
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Returns the first user whose name equals userName exactly. It returns null for a null
		/// name or when nothing matches.
		/// </summary>
		public User GetUserInfo(string userName)
		{
			if (userName == null)
			{
				return null;
			}
			if (usersList.Count > 0)
			{
				for (int i = 0; i < usersList.Count; i++)
				{
					bool matches = true;
					if (userName != null && usersList[i].name != userName)
					{
						matches = false;
					}
					if (matches)
					{
						return usersList[i];
					}
				}
				return null;
			}
			return null;
		}

		public bool IsUserActiveDirectory(string userName)
		{
			User userInfo = GetUserInfo(userName);
			return userInfo != null && userInfo.userType == UserType.ActiveDirectoryUserType;
		}

		/// <summary>
		/// Returns the first administrator in list order, including one still named "Default".
		/// </summary>
		internal User UsersGetAdmin()
		{
			if (usersList.Count > 0)
			{
				foreach (User user in usersList)
				{
					if (user.userLevel == UserLevel.Administrator)
					{
						return user;
					}
				}
				return null;
			}
			return null;
		}
		/// <summary>
		/// A null argument acts as a wildcard, and pass is compared with the pin. For example,
		/// (null, "1234") returns the first user whose pin is "1234". When both arguments are null
		/// the result is null.
		/// </summary>
		public User GetUserInfo(string userName, string pass)
		{
			if (userName == null && pass == null)
			{
				return null;
			}
			if (usersList.Count > 0)
			{
				for (int i = 0; i < usersList.Count; i++)
				{
					bool matches = true;
					if (userName != null && usersList[i].name != userName)
					{
						matches = false;
					}
					if (matches && pass != null && usersList[i].pin != pass)
					{
						matches = false;
					}
					if (matches)
					{
						return usersList[i];
					}
				}
				return null;
			}
			return null;
		}

		public bool CheckUser(ref string userName, ref string pass)
		{
			App app = (App)Application.Current;
			bool result = false;
			User userInfo = GetUserInfo(userName);
			// This check also guarantees that userInfo is non-null on the local-hash branch
			// further down.
			if (userInfo == null && !app.appSettings.UseActiveDirectory)
			{
				return false;
			}
			Hash hash = new Hash();
			// An administrator with this name takes the hash path even when directory login is
			// switched on.
			if (CheckForLocalAdmin(ref userName))
			{
				result = hash.CheckHashPassword(pass, userInfo.sPass, userInfo.pass);
				// After a correct password, adminSecString is made to hold the password in
				// encrypted form. It is saved only when the stored value differs, so an unchanged
				// password causes no write.
				if (result && SecString.Decrypt(userInfo.adminSecString) != pass)
				{
					string str = SecString.Encrypt(pass);
					userInfo.adminSecString = str;
					app.SaveUser(userInfo, true);
				}
				return result;
			}
			// With directory login on, every user who is not a local administrator goes to the
			// directory, even when a local record exists.
			if (app.appSettings.UseActiveDirectory)
			{
				result = CheckUserActiveDirectory(ref userName, ref pass, app.appSettings.directoryServicesType);
			}
			else
			{
				result = hash.CheckHashPassword(pass, userInfo.sPass, userInfo.pass);
				if (result && SecString.Decrypt(userInfo.adminSecString) != pass)
				{
					string str = SecString.Encrypt(pass);
					userInfo.adminSecString = str;
					app.SaveUser(userInfo, true);
				}
				// On an embedded system, this applies to a sharing-enabled user who has no stored
				// security descriptor string. If a local Windows account with the same name
				// exists, its id string is encrypted, stored and saved. Otherwise the record is
				// saved with the extra flag first, and the id is read after that call. The
				// encrypted value then sits on the object, which the setter marks modified.
				if (result && app.IsEmbeddedSystem() && userInfo.userAllowedSharing && string.IsNullOrWhiteSpace(userInfo.userSecDesSecString))
				{
					List<string> localUserList = LocalWindowsUser.GetLocalUserList();
					if (localUserList.Contains(userInfo.name))
					{
						string secIdString = LocalWindowsUser.GetSecIdString("", userInfo.name);
						userInfo.userSecDesSecString = SecString.Encrypt(secIdString);
						app.SaveUser(userInfo, true);
					}
					else
					{
						userInfo.modified = true;
						app.SaveUser(userInfo, true, true);
						string secIdString = LocalWindowsUser.GetSecIdString("", userInfo.name);
						userInfo.userSecDesSecString = SecString.Encrypt(secIdString);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Dispatches on dst. Any value other than AD or LDAP returns false.
		/// </summary>
		public bool CheckUserActiveDirectory(ref string userName, ref string pass, DirecoryServicesType dst)
		{
			bool result = false;
			if (dst == DirecoryServicesType.AD)
			{
				result = CheckUserActiveDirectory(ref userName, ref pass);
			}
			else if (dst == DirecoryServicesType.LDAP)
			{
				result = CheckUserLDAP(userName, pass);
			}
			return result;
		}

		/// <summary>
		/// Builds the LDAP client from the App settings. The e-mail attribute, home-directory
		/// attribute and user class are set only when an e-mail or home-directory field is
		/// configured. Any exception is swallowed and yields false, with no message shown.
		/// </summary>
		private bool CheckUserLDAP(string userName, string pass)
		{
			bool result;
			try
			{
				App app = (App)Application.Current;
				LDAP ldap = new LDAP(app.appSettings.ldapServer, app.appSettings.ldapPort, app.appSettings.ldapdomain, app.appSettings.ldapUseSSL);
				ldap.SetUserField(app.appSettings.ldapUserFieldString);
				if (!string.IsNullOrEmpty(app.appSettings.ldapUserSearchFieldsString))
				{
					ldap.SetOUSearch(app.appSettings.ldapUserSearchFieldsString);
				}
				if (!string.IsNullOrWhiteSpace(app.appSettings.ldapEmailFieldString) || !string.IsNullOrWhiteSpace(app.appSettings.ldapHomeDirectoryField))
				{
					if (!string.IsNullOrWhiteSpace(app.appSettings.ldapEmailFieldString))
					{
						ldap.SetEmailAttribute(app.appSettings.ldapEmailFieldString);
					}
					if (!string.IsNullOrWhiteSpace(app.appSettings.ldapHomeDirectoryField))
					{
						ldap.SetHomeDirectoryAttribute(app.appSettings.ldapHomeDirectoryField);
					}
					if (!string.IsNullOrEmpty(app.appSettings.ldapUserClassString))
					{
						ldap.SetUserClass(app.appSettings.ldapUserClassString);
					}
				}
				ldap.Connect(userName, pass, true);
				if (ldap.connectionOk)
				{
					// A null pin makes CheckUserLocal match by name alone, and localOnly false
					// lets existing directory users count as found.
					string anyPin = null;
					if (!CheckUserLocal(ref userName, ref anyPin, false))
					{
						User user = new User();
						user.name = userName;
						user.pin = CreateNewDummyPinforADUser();
						user.userType = UserType.ActiveDirectoryUserType;
						user.userLevel = UserLevel.User;
						if (!string.IsNullOrEmpty(ldap.email))
						{
							user.useMyEmail = true;
							user.userEmailAddress = ldap.email;
						}
						if (!string.IsNullOrEmpty(ldap.homeDirectory))
						{
							user.activeDirectoryUseHomeDirectory = true;
							user.useScanFolderInfo = true;
							user.useNetworkFolder = true;
							user.userfoldershareType = folderShareType.Windows_share;
							user.userCredentialsDomain = app.appSettings.ldapdomain;
							user.userCredenatialsName = userName;
							user.userCredentialsPasswordSec = SecString.Encrypt(pass);
							// The chained assignment sets both the base and the scan folder to the
							// directory's home folder.
							user.baseNetworkFolder = (user.networkScanFolder = ldap.homeDirectory);
						}
						else
						{
							user.activeDirectoryUseHomeDirectory = false;
						}
						// The new record goes into the App's Users instance through app.users, not
						// necessarily into this one.
						app.users.AddUser(user);
						app.SaveUser(user, true);
					}
					else
					{
						// An existing record is refreshed only when it uses the home directory.
						// The share password follows the latest login. These changes are not saved
						// here: the setters only mark the record modified.
						User userInfo = GetUserInfo(userName);
						if (userInfo != null && userInfo.activeDirectoryUseHomeDirectory)
						{
							userInfo.userCredentialsPasswordSec = SecString.Encrypt(pass);
							if (!string.IsNullOrWhiteSpace(ldap.homeDirectory))
							{
								userInfo.baseNetworkFolder = (userInfo.networkScanFolder = ldap.homeDirectory);
							}
						}
					}
					return ldap.connectionOk;
				}
				result = false;
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Fails at once when the App cannot give a domain name. The credentials are validated
		/// against that domain, and on success a second context, bound to the user's own
		/// credentials, reads their UserPrincipal. Any exception is shown in a message dialog and
		/// the method returns false.
		/// </summary>
		public bool CheckUserActiveDirectory(ref string userName, ref string pass)
		{
			App app = (App)Application.Current;
			string domainName;
			if (!app.GetDomainName(out domainName))
			{
				return false;
			}
			bool result;
			try
			{
				bool valid;
				using (PrincipalContext principalContext = new PrincipalContext(ContextType.Domain, domainName))
				{
					valid = principalContext.ValidateCredentials(userName, pass);
					if (valid)
					{
						string anyPin = null;
						if (!CheckUserLocal(ref userName, ref anyPin, false))
						{
							User user = new User();
							user.name = userName;
							user.pin = CreateNewDummyPinforADUser();
							user.userType = UserType.ActiveDirectoryUserType;
							user.userLevel = UserLevel.User;
							using (PrincipalContext principalContext2 = new PrincipalContext(ContextType.Domain, domainName, userName, pass))
							{
								UserPrincipal byIdentity = UserPrincipal.FindByIdentity(principalContext2, userName);
								// When no principal is found, the user is still added, with no
								// e-mail or home-folder settings.
								if (byIdentity != null)
								{
									if (!string.IsNullOrEmpty(byIdentity.EmailAddress))
									{
										user.useMyEmail = true;
										user.userEmailAddress = byIdentity.EmailAddress;
									}
									// Only null is tested here, so an empty HomeDirectory still
									// turns the home-folder settings on.
									if (byIdentity.HomeDirectory != null)
									{
										user.activeDirectoryUseHomeDirectory = true;
										user.useScanFolderInfo = true;
										user.useNetworkFolder = true;
										user.userfoldershareType = folderShareType.Windows_share;
										user.userCredentialsDomain = domainName;
										user.userCredenatialsName = userName;
										user.userCredentialsPasswordSec = SecString.Encrypt(pass);
										user.baseNetworkFolder = (user.networkScanFolder = byIdentity.HomeDirectory);
									}
									else
									{
										user.activeDirectoryUseHomeDirectory = false;
									}
								}
								app.users.AddUser(user);
								app.SaveUser(user, true);
							}
						}
						else
						{
							User userInfo = GetUserInfo(userName);
							if (userInfo != null && userInfo.activeDirectoryUseHomeDirectory)
							{
								using (PrincipalContext principalContext3 = new PrincipalContext(ContextType.Domain, domainName, userName, pass))
								{
									UserPrincipal byIdentity2 = UserPrincipal.FindByIdentity(principalContext3, userName);
									if (byIdentity2 != null)
									{
										userInfo.userCredentialsPasswordSec = SecString.Encrypt(pass);
										userInfo.baseNetworkFolder = (userInfo.networkScanFolder = byIdentity2.HomeDirectory);
									}
								}
							}
						}
					}
					result = valid;
				}
			}
			catch (Exception ex)
			{
				SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(ex.Message, false, true);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Tries "AD1", "AD2" and so on, rescanning the whole list after each clash. For example,
		/// if "AD1" and "AD2" are taken, the first scan hits "AD1" and moves number to 2, the next
		/// scan hits "AD2" and moves it to 3, and the third scan finds no clash and returns "AD3".
		/// </summary>
		private string CreateNewDummyPinforADUser()
		{
			bool found = false;
			int number = 1;
			string pin = "AD" + number.ToString();
			bool pinInUse = false;
			do
			{
				pinInUse = false;
				pin = "AD" + number.ToString();
				for (int i = 0; i < usersList.Count(); i++)
				{
					if (pin == usersList[i].pin)
					{
						number++;
						pinInUse = true;
						break;
					}
				}
				if (!pinInUse)
				{
					found = true;
				}
			}
			while (!found);
			return pin;
		}

		/// <summary>
		/// Returns true when some entry is an Administrator whose name equals userName exactly. It
		/// returns false for a null name or an empty list. found is reset for each entry and the
		/// loop stops on the first match.
		/// </summary>
		private bool CheckForLocalAdmin(ref string userName)
		{
			bool found = false;
			if (userName == null)
			{
				return false;
			}
			if (usersList.Count > 0)
			{
				for (int i = 0; i < usersList.Count; i++)
				{
					found = true;
					if (usersList[i].userLevel != UserLevel.Administrator)
					{
						found = false;
					}
					if (found && userName != null && usersList[i].name != userName)
					{
						found = false;
					}
					if (found)
					{
						break;
					}
				}
			}
			return found;
		}

		/// <summary>
		/// Uses the same wildcard matching as GetUserInfo(name, pass), and localOnly additionally
		/// rejects any entry that is not a LocalUserType. The ref arguments are only read, never
		/// changed.
		/// </summary>
		public bool CheckUserLocal(ref string userName, ref string pass, bool localOnly = false)
		{
			if (userName == null && pass == null)
			{
				return false;
			}
			if (usersList.Count > 0)
			{
				for (int i = 0; i < usersList.Count; i++)
				{
					bool matches = true;
					if (userName != null && usersList[i].name != userName)
					{
						matches = false;
					}
					if (matches && pass != null && usersList[i].pin != pass)
					{
						matches = false;
					}
					if (localOnly && usersList[i].userType != UserType.LocalUserType)
					{
						matches = false;
					}
					if (matches)
					{
						return true;
					}
				}
			}
			return false;
		}

		public int GetNumberOfUsers()
		{
			int result = 0;
			// usersList is a public field that can be set to null, and in that case the count
			// reported is 0.
			if (usersList != null)
			{
				result = usersList.Count;
			}
			return result;
		}

		public List<User> usersList = new List<User>();
	}
}

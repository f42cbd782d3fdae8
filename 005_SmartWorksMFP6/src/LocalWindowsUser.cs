namespace SmartWorks_MFP6
{
	using System;
	using System.Collections.Generic;
	using System.DirectoryServices.AccountManagement;
	using System.Management;
	using System.Security.Principal;
	using SmartWorks_MFP6.Controls;

	internal class LocalWindowsUser
	{

		/// <summary>
		/// Returns true when the name is already in the local list, without checking the password
		/// or other settings.
		/// </summary>
		internal static bool CreateLocalWindowsAccount(string username, string password, string displayName, string description, bool canChangePwd, bool pwdExpires)
		{
			//See if windows user account already exists
			List<string> userNameList = GetLocalUserList();
			if (userNameList != null)
			{
				if (userNameList.Contains(username))
				{
					return true;
				}
			}

			UserPrincipal newInstance = null;
			PrincipalContext ctx = null;

			try
			{
				// The PrincipalContext constructor throws instead of returning null, so a failure
				// ends up in the catch block.
				ctx = new PrincipalContext(ContextType.Machine);
				if (ctx == null)
				{
					BaseMessageDialog.ShowDialog("Invalid  context", false, true);
					return false;
				}

				newInstance = new UserPrincipal(ctx);

				if (newInstance == null)
				{
					BaseMessageDialog.ShowDialog("Invalid  user", false, true);
					return false;
				}

				newInstance.SetPassword(password);
				newInstance.DisplayName = displayName;
				newInstance.Name = username;
				newInstance.Description = description;
				// The negation of canChangePwd is assigned to UserCannotChangePassword, and the
				// negation of pwdExpires to PasswordNeverExpires.
				newInstance.UserCannotChangePassword = !canChangePwd;
				newInstance.PasswordNeverExpires = !pwdExpires;
				newInstance.Save();
			}
			catch (Exception ex)
			{
				BaseMessageDialog.ShowDialog("Principal Error:-" + ex.Message, false, true);
				return false;
			}

			//ADD USER TO GROUP ON LOCAL MACHINE
			try
			{
				// Looks up the built-in Users group by its well-known SID, so the group is found
				// whatever its local name.
				SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null); //Get principal group for standard users group
				GroupPrincipal principalGroup = GroupPrincipal.FindByIdentity(ctx, IdentityType.Sid, sid.Value); //Create a group principal 
				principalGroup.Members.Add(newInstance);//Add new user to the group
				principalGroup.Save();//Save the group
				return true;
			}
			catch (Exception ex)
			{
				BaseMessageDialog.ShowDialog("Error " + ex.Message, false, true);
				return false;
			}
		}

		/// <summary>
		/// Deletes the account; the Users group is saved afterwards but is not edited first.
		/// </summary>
		internal static bool RemoveLocalWindowsAccountUser(string userName)
		{
			try
			{
				PrincipalContext ctx = new PrincipalContext(ContextType.Machine);
				SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null); //Get principal group for standard users group
				GroupPrincipal principalGroup = GroupPrincipal.FindByIdentity(ctx, IdentityType.Sid, sid.Value); //Create a group principal 
				// If no user is found, userp is null, and the resulting exception is reported
				// through the dialog.
				UserPrincipal userp = UserPrincipal.FindByIdentity(ctx, userName);//Delete the user
				userp.Delete();
				principalGroup.Save();//Save the group
				return true;
			}
			catch (Exception ex)
			{
				BaseMessageDialog.ShowDialog("Remove User" + ex.Message, false, true);
				return false;
			}
		}

		/// <summary>
		/// Lists the accounts of this computer; on a domain-joined machine only its local accounts,
		/// not the domain's.
		/// </summary>
		internal static List<string> GetLocalUserList()
		{
			bool bNotDomain = false;

			//check domain
			try
			{
				// This call throws when the computer is not in a domain, and that exception is
				// what sets bNotDomain.
				System.DirectoryServices.ActiveDirectory.Domain.GetComputerDomain();
			}
			catch
			{
				bNotDomain = true;
			}

			List<string> resList = new List<string>();

			SelectQuery oQ = new SelectQuery("Win32_UserAccount", bNotDomain ? "" : "LocalAccount = True");
			ManagementObjectSearcher oS = new ManagementObjectSearcher(oQ);
			ManagementObjectCollection oC = oS.Get();
			foreach (ManagementObject oM in oC)
			{
				resList.Add(oM["Name"].ToString());
			}

			return resList;
		}

		/// <summary>
		/// gets the unique security idnetifier string
		/// </summary>
		internal static string GetSecIdString(string domain, string name)
		{
			// Throws when the account cannot be translated; GetSecurityIdentifier instead returns
			// null.
			return (new NTAccount(domain, name).Translate(typeof(SecurityIdentifier)) as SecurityIdentifier).Value;
		}

		/// <summary>
		/// gets the unique security idnetifier
		/// </summary>
		internal static SecurityIdentifier GetSecurityIdentifier(string domain, string name)
		{
			try
			{
				SecurityIdentifier sid = new NTAccount(domain, name).Translate(typeof(SecurityIdentifier)) as SecurityIdentifier;

				if (sid == null)
				{
					return null;
				}

				return sid;
			}
			catch
			{
				return null;
			}
		}
	}
}

/*
 * Checks a user's credentials against an LDAP server with a basic bind under a distinguished name
 * built from the configured user field, the escaped user name and the OU path. It can then read
 * the email and home-directory attributes of that entry. The Set methods must be called before
 * Connect, because Connect only reads the fields they fill. Results come back through
 * connectionOk, email and homeDirectory.
 */
namespace SmartWorks_MFP6
{
	using System;
	using System.Collections.Generic;
	using System.DirectoryServices.Protocols;
	using System.Net;
	using System.Text;
	using SmartWorks_MFP6.Controls;

	internal class LDAP
	{

		private string server = string.Empty;
		private int portNum;
		private string emailAttrib = string.Empty;
		private	string homeDirectoryAttribute = string.Empty;
		private string domain = string.Empty;
		private string userClass = string.Empty;
		private string userField = string.Empty;
		private string ouSearch = string.Empty;

		/// <summary>
		/// Set true only after Bind succeeds; a failed call leaves this, email and homeDirectory at
		/// their earlier values.
		/// </summary>
		internal bool connectionOk = false;
		internal string email = string.Empty;
		internal string homeDirectory = string.Empty;

		private bool SSL;

		internal LDAP(string serverName, int port, string domainName, bool ssl)
		{
			this.server = serverName;
			this.portNum = port;
			this.SSL = ssl;

			if (!string.IsNullOrWhiteSpace(domainName))
			{
				this.domain = domainName;
			}
		}

		internal void SetUserClass(string userClassString)
		{
			userClass = userClassString;
		}

		internal void SetUserField(string userFieldString)
		{
			userField = userFieldString;
		}

		internal void SetEmailAttribute(string emailField)
		{
			emailAttrib = emailField;
		}

		internal void SetOUSearch(string ouSearchString)
		{
			ouSearch = ouSearchString;
		}
		internal void SetHomeDirectoryAttribute(string homeField)
		{
			homeDirectoryAttribute = homeField;
		}

		/// <summary>
		/// Backslash-escapes DN special characters, a leading space or '#', and a trailing space,
		/// and writes NUL as \00; for example "Smith, J" becomes "Smith\, J". Null or empty input
		/// is returned as it is.
		/// </summary>
		private static string EscapeDnValue(string value)
		{
			if (string.IsNullOrEmpty(value)) return value;

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				if (c == ',' || c == '+' || c == '"' || c == '\\' || c == '<' || c == '>' || c == ';' || c == '='
					|| (i == 0 && (c == ' ' || c == '#'))
					|| (i == value.Length - 1 && c == ' '))
				{
					sb.Append('\\').Append(c);
				}
				else if (c == '\0')
				{
					sb.Append("\\00");
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		internal void Connect(string user, string password, bool showError)
		{
			LdapConnection ldapConnection = null;

			try
			{
				System.Net.NetworkCredential credentials = null;
				ldapConnection = new LdapConnection(new LdapDirectoryIdentifier(server, portNum));

				ldapConnection.SessionOptions.ProtocolVersion = 3;
				ldapConnection.SessionOptions.ReferralChasing = ReferralChasingOptions.None;


				// Example: userField "uid", user "a,b", ouSearch "ou=People,dc=x" gives
				// "uid=a\,b,ou=People,dc=x".
				string distinguishedName = userField + "=" + EscapeDnValue(user) + "," + ouSearch;

				if (!string.IsNullOrWhiteSpace(domain))
				{
					credentials = new System.Net.NetworkCredential(distinguishedName, password, domain);
				}
				else
				{
					credentials = new System.Net.NetworkCredential(distinguishedName, password);
				}


				ldapConnection.Credential = credentials;
				ldapConnection.AuthType = AuthType.Basic;
				ldapConnection.SessionOptions.SecureSocketLayer = SSL;
				// An empty password is rejected before Bind, because a simple bind with an empty
				// password can be taken by servers as an unauthenticated bind. The exception goes
				// to the catch below.
				if (string.IsNullOrEmpty(password))
				{
					throw new InvalidOperationException(Properties.Resources.InvalidPasswordString);
				}
				ldapConnection.Bind();
				connectionOk = true;

				List<string> attributeList = new List<string>();
				if (!string.IsNullOrWhiteSpace(emailAttrib)) attributeList.Add(emailAttrib);
				if (!string.IsNullOrWhiteSpace(homeDirectoryAttribute)) attributeList.Add(homeDirectoryAttribute);

				// The search starts at the user's own DN over its subtree, with userClass as the
				// objectClass filter, and only the first entry returned is read.
				if (attributeList.Count > 0)
				{
					string[] attributeToReturn = attributeList.ToArray();

					// This search base joins the parts with ',', as the bind DN above does.
					string distinguishedName1 = userField + "=" + EscapeDnValue(user) + "," + ouSearch;
					string searchFilter = "(objectClass=" + userClass + ")";

					SearchRequest search = new SearchRequest(distinguishedName1, searchFilter, SearchScope.Subtree, attributeToReturn);
					var searchResponse = (SearchResponse)ldapConnection.SendRequest(search);

					if (searchResponse.Entries.Count > 0)
					{
						// A missing attribute throws here and leaves that field unchanged; the
						// other attribute is still read.
						try
						{
							if (!string.IsNullOrWhiteSpace(emailAttrib))
								this.email = searchResponse.Entries[0].Attributes[emailAttrib][0].ToString();
						}
						catch { }

						try
						{
							if (!string.IsNullOrWhiteSpace(homeDirectoryAttribute))
								this.homeDirectory = searchResponse.Entries[0].Attributes[homeDirectoryAttribute][0].ToString();
						}
						catch { }
					}
				}

				ldapConnection.Dispose();

			}
			catch (Exception e1)
			{
				// Errors, including a failed bind, are shown only when showError is true and
				// otherwise pass silently.
				if (showError)
				{
					BaseMessageDialog.ShowDialog("LDAP: " + e1.Message, false, true);
				}
			}
		}
	}
}

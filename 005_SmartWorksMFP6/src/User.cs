/*
 * Holds one user's stored settings: login name and pin, password bytes, e-mail options, scan and
 * network-folder locations, share credentials and encrypted strings. Most property setters raise
 * the public modified flag, which IsModified reports. Users reads these records when it checks
 * logins and writes back to them. The field initializers that set a new record's defaults do not
 * go through the setters, so a freshly constructed User starts with modified false.
 */
using System.Collections.Generic;
using System.Windows;

namespace SmartWorks_MFP6
{
	public class User
	{

		public User()
		{
			if (this.userFolders == null)
			{
				this.userFolders = new List<UsersFolderItem>();
			}
			if (this.emailRecipiantList == null)
			{
				this.emailRecipiantList = new List<string>();
			}
		}

		/// <summary>
		/// Copies settings through the property setters, which raise modified, so a copy always
		/// reports IsModified true. The two lists are new, but their items are added as they are,
		/// not cloned, and the pass and sPass arrays are shared with the source. Properties not
		/// assigned here, such as adminSecString, userSecDesSecString,
		/// activeDirectoryUseHomeDirectory and lastUsedCloudService, keep their initial values.
		/// </summary>
		public User(User c)
		{
			if (this.userFolders == null)
			{
				this.userFolders = new List<UsersFolderItem>();
			}
			if (this.emailRecipiantList == null)
			{
				this.emailRecipiantList = new List<string>();
			}
			this.userLevel = c.userLevel;
			if (c.emailRecipiantList.Count > 0)
			{
				for (int i = 0; i < c.emailRecipiantList.Count; i++)
				{
					this.emailRecipiantList.Add(c.emailRecipiantList[i]);
				}
			}
			if (c.userFolders.Count > 0)
			{
				for (int j = 0; j < c.userFolders.Count; j++)
				{
					this.userFolders.Add(c.userFolders[j]);
				}
			}
			this.userType = c.userType;
			this.lastUsedEmailRecipiant = c.lastUsedEmailRecipiant;
			this.useMyEmail = c.useMyEmail;
			this.userEmailAddress = c.userEmailAddress;
			this.userEmailUser = c.userEmailUser;
			this.userEmailPasswordSec = c.userEmailPasswordSec;
			this.useScanFolderInfo = c.useScanFolderInfo;
			this.useNetworkFolder = c.useNetworkFolder;
			this.userfoldershareType = c.userfoldershareType;
			this.userCredenatialsName = c.userCredenatialsName;
			this.userCredentialsPasswordSec = c.userCredentialsPasswordSec;
			this.userCredentialsDomain = c.userCredentialsDomain;
			this.networkServer = c.networkServer;
			this.baseNetworkFolder = c.baseNetworkFolder;
			this.networkScanFolder = c.networkScanFolder;
			this.scanFolder = c.scanFolder;
			this.name = c.name;
			this.pin = c.pin;
			this.sPass = c.sPass;
			this.pass = c.pass;
			this.userAllowedSharing = c.userAllowedSharing;
			return;
		}

		public bool activeDirectoryUseHomeDirectory
		{
			get
			{
				return this._activeDirectoryUseHomeDirectory;
			}
			set
			{
				// Like most setters here, this marks the record modified even when the new value
				// equals the old one.
				this.modified = true;
				this._activeDirectoryUseHomeDirectory = value;
			}
		}

		public bool useScanFolderInfo
		{
			get
			{
				return this._useScanFolderInfo;
			}
			set
			{
				this.modified = true;
				this._useScanFolderInfo = value;
			}
		}

		public bool useNetworkFolder
		{
			get
			{
				return this._useNetworkFolder;
			}
			set
			{
				this._useNetworkFolder = value;
				this.modified = true;
			}
		}

		public folderShareType userfoldershareType
		{
			get
			{
				return this._userfoldershareType;
			}
			set
			{
				this.modified = true;
				this._userfoldershareType = value;
			}
		}

		public string userCredenatialsName
		{
			get
			{
				return this._userCredenatialsName;
			}
			set
			{
				this.modified = true;
				this._userCredenatialsName = value;
			}
		}

		public string userCredentialsPasswordSec
		{
			get
			{
				return this._userCredentialsPasswordSec;
			}
			set
			{
				this.modified = true;
				this._userCredentialsPasswordSec = value;
			}
		}

		public string userCredentialsDomain
		{
			get
			{
				return this._userCredentialsDomain;
			}
			set
			{
				this.modified = true;
				this._userCredentialsDomain = value;
			}
		}

		public string networkServer
		{
			get
			{
				return this._networkServer;
			}
			set
			{
				this.modified = true;
				this._networkServer = value;
			}
		}

		public string baseNetworkFolder
		{
			get
			{
				return this._baseNetworkFolder;
			}
			set
			{
				this.modified = true;
				this._baseNetworkFolder = value;
			}
		}

		public string networkScanFolder
		{
			get
			{
				return this._networkScanFolder;
			}
			set
			{
				this.modified = true;
				this._networkScanFolder = value;
			}
		}

		public string scanFolder
		{
			get
			{
				return this._scanFolder;
			}
			set
			{
				this.modified = true;
				this._scanFolder = value;
			}
		}

		public bool userAllowedSharing
		{
			get
			{
				return this._userAllowedSharing;
			}
			set
			{
				// Unlike most setters, this raises modified only when the value actually changes.
				if (value != this._userAllowedSharing)
				{
					this._userAllowedSharing = value;
					this.modified = true;
				}
			}
		}

		public string userSecDesSecString
		{
			get
			{
				return this._useSecDesSecString;
			}
			set
			{
				this._useSecDesSecString = value;
				this.modified = true;
			}
		}

		public string name
		{
			get
			{
				return this._name;
			}
			set
			{
				this.modified = true;
				this._name = value;
			}
		}

		public string adminSecString
		{
			get
			{
				return this._adminSecString;
			}
			set
			{
				// Raises modified only on a real change, so Users.CheckUser can assign it without
				// forcing a save.
				if (value != this._adminSecString)
				{
					this.modified = true;
					this._adminSecString = value;
				}
			}
		}

		public string pin
		{
			get
			{
				return this._pin;
			}
			set
			{
				this.modified = true;
				this._pin = value;
			}
		}

		/// <summary>
		/// Users passes these bytes, with sPass before pass, to Hash.CheckHashPassword together
		/// with the typed password.
		/// </summary>
		public byte[] pass
		{
			get
			{
				return this._pass;
			}
			set
			{
				this.modified = true;
				this._pass = value;
			}
		}

		public byte[] sPass
		{
			get
			{
				return this._sPass;
			}
			set
			{
				this.modified = true;
				this._sPass = value;
			}
		}

		public CloudServiceName lastUsedCloudService
		{
			get
			{
				return this._lastUsedCloudSevice;
			}
			set
			{
				this._lastUsedCloudSevice = value;
				this.modified = true;
			}
		}

		public bool IsModified()
		{
			return this.modified;
		}

		/// <summary>
		/// Removes only the first non-null item flagged as the home folder. It returns straight
		/// after Remove, so the foreach never advances over the changed List, which would throw. It
		/// does not set modified.
		/// </summary>
		public void RemoveHomeFolderFromUsersFolderList()
		{
			if (this.userFolders != null && this.userFolders.Count > 0)
			{
				foreach (UsersFolderItem usersFolderItem in this.userFolders)
				{
					if (usersFolderItem != null && usersFolderItem.isUsersHomeFolder)
					{
						this.userFolders.Remove(usersFolderItem);
						return;
					}
				}
				return;
			}
		}

		public UserLevel userLevel;

		public UserType userType;

		/// <summary>
		/// Users.CheckForAdministrator ignores administrators that still carry this default name.
		/// </summary>
		private string _name = "Default";

		private byte[] _pass;

		private string _pin = "zzzz";

		private byte[] _sPass;

		private bool _activeDirectoryUseHomeDirectory;

		private bool _useScanFolderInfo;

		/// <summary>
		/// This runs on every construction and casts Application.Current to App, so a User can only
		/// be built while the running WPF application is an App.
		/// </summary>
		private string _scanFolder = ((App)Application.Current).GetDefaultScanFolder();

		private string _networkServer = "";

		private string _networkScanFolder = "";

		private bool _useNetworkFolder;

		private folderShareType _userfoldershareType;

		private string _userCredenatialsName = "";

		private string _userCredentialsPasswordSec = "";

		private string _userCredentialsDomain = "";

		private string _baseNetworkFolder = "";

		private string _adminSecString = "";

		private string _useSecDesSecString = "";

		private bool _userAllowedSharing;

		public List<string> emailRecipiantList;

		public string lastUsedEmailRecipiant = "";

		public bool useMyEmail;

		public string userEmailAddress = "";

		public string userEmailPasswordSec = "";

		public string userEmailUser = "";

		public List<UsersFolderItem> userFolders;

		private string _scanFilenamePrefix = Properties.Resources.ScanString;

		/// <summary>
		/// This field is public and is never cleared here. Users sets it directly before a save.
		/// </summary>
		public bool modified;

		/// <summary>
		/// A new user starts with CSN_ANY as the last used cloud service.
		/// </summary>
		private CloudServiceName _lastUsedCloudSevice = CloudServiceName.CSN_ANY;
	}
}

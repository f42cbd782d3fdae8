/*
 * Pairs a folder path with a list of per-user permission entries, each of which is an integer
 * permission value plus a user name. The constructor creates the list empty, so a new object never
 * has a null list.
 */
using System.Collections.Generic;

namespace SmartWorks_MFP6
{
	public class SharedFoldersInfo
	{
		public SharedFoldersInfo()
		{
			this.permissions = new List<SharedFolderPermissionsInfo>();
		}

		public string folderPath = string.Empty;

		public List<SharedFolderPermissionsInfo> permissions;
	}

	public class SharedFolderPermissionsInfo
	{
		public SharedFolderPermissionsInfo()
		{

		}
		public int userPermissions;
		public string userName = "";
	}
}

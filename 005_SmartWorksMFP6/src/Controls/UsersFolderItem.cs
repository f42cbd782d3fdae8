using System;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// One folder of a user's folder list: a local path or a folder on a network server with the
    /// credentials to reach it. Presets and the multi-destination list refer to it by id.
    /// </summary>
    public class UsersFolderItem
    {
        public UsersFolderItem()
        {
        }

        /// <summary>
        /// A copy of item, id included, so the copy can replace the item; null gives an empty item.
        /// </summary>
        public UsersFolderItem(UsersFolderItem item)
        {
            if (item == null)
            {
                return;
            }
            id = item.id;
            folderName = item.folderName;
            displayName = item.displayName;
            isDisplayed = item.isDisplayed;
            isFavourite = item.isFavourite;
            isTemp = item.isTemp;
            isUsersHomeFolder = item.isUsersHomeFolder;
            isNetworkFolder = item.isNetworkFolder;
            networkServer = item.networkServer;
            userCredenatialsName = item.userCredenatialsName;
            userCredentialsPasswordSec = item.userCredentialsPasswordSec;
            userCredentialsDomain = item.userCredentialsDomain;
            userfoldershareType = item.userfoldershareType;
        }

        /// <summary>
        /// Gives the item a new unique id. Ids start with "~", which is how App.IsFolderStringAnID
        /// tells an id from a folder path.
        /// </summary>
        public void CreateId()
        {
            id = "~" + Guid.NewGuid().ToString("N");
        }

        public void SetFolderName(string name)
        {
            folderName = name;
        }

        /// <summary>
        /// The alias when one is set; otherwise the server path of a network folder or the path of
        /// a local one.
        /// </summary>
        public string GetDisplayedName()
        {
            if (!string.IsNullOrWhiteSpace(displayName))
            {
                return displayName;
            }
            if (isNetworkFolder && !string.IsNullOrEmpty(networkServer))
            {
                if (string.IsNullOrEmpty(folderName))
                {
                    return networkServer;
                }
                return networkServer.TrimEnd('\\', '/') + "\\" + folderName.TrimStart('\\', '/');
            }
            return folderName;
        }

        public string id = "";

        public string folderName = "";

        public string displayName = "";

        public bool isDisplayed = true;

        public bool isFavourite;

        public bool isTemp;

        public bool isUsersHomeFolder;

        public bool isNetworkFolder;

        public string networkServer = "";

        public string userCredenatialsName = "";

        public string userCredentialsPasswordSec = "";

        public string userCredentialsDomain = "";

        public folderShareType userfoldershareType = folderShareType.Windows_share;
    }
}

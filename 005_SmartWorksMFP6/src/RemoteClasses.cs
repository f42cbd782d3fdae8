/*
 * Provides plain containers for moving settings around. SaveSettings bundles the all-users
 * settings, users, presets, a folder-tree byte array and key-operator details. SaveSettingsEn has
 * the same shape but holds settings and users as byte arrays. RemoteOffSiteSettings wraps a
 * SaveSettings with users and presets to remove.
 */
using System;
using System.Collections.Generic;

namespace SmartWorks_MFP6
{
    public class RemoteOffSiteSettings
    {
        public SaveSettings saveSettings;
        public List<string> removeUsersList = new List<string>();
        public List<Preset> removePresetList = new List<Preset>();
    }

    public class SaveSettings
    {
        public AllUsersSettings allUsersSettings;
        /// <summary>
        /// noOfUsers and numberOfPresets are separate from the list counts, and nothing here keeps
        /// them in sync.
        /// </summary>
        public int noOfUsers;
        public List<User> userList = new List<User>();
        public int numberOfPresets;
        public List<Preset> presetList= new List<Preset>();

        public byte[] folderTree;

        public KeyOperatorInformation keyOperator= new KeyOperatorInformation();
    }

    public class SaveSettingsEn
    {
        public List<byte[]> allUsersSettingsBytes = new List<byte[]>();
        public int noOfUsers;
        public List<byte[]> userListBytes = new List<byte[]>();
        public int numberOfPresets;
        public List<Preset> presetList = new List<Preset>();

        public KeyOperatorInformation keyOperator = new KeyOperatorInformation();
    }

    /// <summary>
    /// KeyOperatorInformation is the only class in this file marked [Serializable].
    /// </summary>
    [Serializable()]
    public class KeyOperatorInformation
    {
        public string systemIdentifierStr = "";
        public string systemLocation = "";
        public string macAddress = "";
        public string keyOperatorName = "";
        public string phoneNumber = "";
        public string email = "";
    }
}

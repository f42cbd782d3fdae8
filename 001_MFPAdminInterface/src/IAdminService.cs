/*
 * Declares a WCF service contract through which a client reads and updates users, presets,
 * application settings and key operator information, mostly as byte arrays rather than typed
 * records. It also declares initialisation and synchronisation calls, some of which pass key
 * material as KeyStruct2 values or raw byte arrays.
 */
using System.ServiceModel;

namespace MFPAdminInterface
{
    [ServiceContract]
    public interface IAdminService
    {
        [OperationContract]
        string Test1();

        [OperationContract]
        int GetNumberOfUsers();
       
        [OperationContract]
        string Init(string admin);

        /// <summary>
        /// Receives a byte payload together with a KeyStruct2 and returns bytes; the contract
        /// leaves the layout of both arrays to the implementation.
        /// </summary>
        [OperationContract]
        byte[] Init2(byte[] data, KeyStruct2 rsaParameters);

        [OperationContract]
        bool InitReadDataTransfer(KeyStruct2 keyStruct2);

        /// <summary>
        /// Reads take an integer index, but UpdateUser, DeleteUser, UpdatePreset and DeletePreset
        /// take only a byte array, so the record they affect must be identified inside that
        /// payload.
        /// </summary>
        [OperationContract]
        byte[] GetUser(int userNumber);

        [OperationContract]
        byte[] GetApplicationSettings();

        [OperationContract]
        string InitSync();

        [OperationContract]
        bool InitMFPSyn(byte[] admin, byte[] k1, byte[] k2);

        [OperationContract]
        bool UpdateAppSettings(byte[] data);

        [OperationContract]
        void UpdateUser(byte[] data);

        [OperationContract]
        byte[] GetLocalDirectoryList();

        [OperationContract]
        void DeleteUser(byte[] data);

        [OperationContract]
        int GetNumberOfPresets();
        
        [OperationContract]
        byte[] GetPreset(int presetNumber);

        [OperationContract]
        void UpdatePreset(byte[] data);

        [OperationContract]
        void DeletePreset(byte[] data);

        [OperationContract]
        void UpdateKeyOperatorInfo(byte[] data);

        [OperationContract]
        byte[] GetKeyOperatorInfo();
    }

    /// <summary>
    /// Structure for the key that is transfered for use in encryption.
    /// </summary>
    public struct KeyStruct2
    {
        public int id;
        public byte[] k1;
        public byte[] k2;
    }

    public struct Name
    {
        public string name;
    }
}

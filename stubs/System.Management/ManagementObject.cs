// Stand-in for Windows management (WMI), the assembly System.Management: only the members that
// 004_MFP6NetworkSys calls. Its one object is this computer's Win32_ComputerSystem, whose methods
// Rename, JoinDomainOrWorkgroup and UnjoinDomainOrWorkgroup work on a small state file (see
// ComputerSystem.cs) instead of Windows, and answer WMI-style return codes.
using System.Collections.Generic;

namespace System.Management
{
    public enum AuthenticationLevel
    {
        PacketPrivacy = 6
    }

    public enum ImpersonationLevel
    {
        Impersonate = 3
    }

    public class ConnectionOptions
    {
        public AuthenticationLevel Authentication { get; set; }
        public ImpersonationLevel Impersonation { get; set; }
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementScope
    {
        public ConnectionOptions Options { get; set; } = new ConnectionOptions();
    }

    public class InvokeMethodOptions
    {
    }

    public class ManagementPath
    {
        public ManagementPath(string path)
        {
            Path = path;
        }

        public string Path { get; set; }
    }

    public class PropertyData
    {
        public object Value { get; set; }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, PropertyData> properties = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        internal PropertyDataCollection(IEnumerable<string> names)
        {
            foreach (string name in names)
            {
                properties[name] = new PropertyData();
            }
        }

        public PropertyData this[string propertyName]
        {
            get { return properties[propertyName]; }
        }
    }

    public class ManagementBaseObject : IDisposable
    {
        internal ManagementBaseObject(params string[] propertyNames)
        {
            Properties = new PropertyDataCollection(propertyNames);
        }

        public PropertyDataCollection Properties { get; }

        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
            set { Properties[propertyName].Value = value; }
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        private readonly ManagementPath path;

        public ManagementObject(string path) : this(new ManagementPath(path))
        {
        }

        public ManagementObject(ManagementPath path)
        {
            this.path = path;
        }

        public ManagementScope Scope { get; set; } = new ManagementScope();

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            ComputerSystem.Bind(path.Path);
            return new ManagementBaseObject(ComputerSystem.Parameters(methodName));
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            ComputerSystem.Bind(path.Path);
            ManagementBaseObject outParameters = new ManagementBaseObject("ReturnValue");
            outParameters["ReturnValue"] = ComputerSystem.Invoke(methodName, inParameters);
            return outParameters;
        }

        // The arguments are the method's in-parameters in their declared order.
        public object InvokeMethod(string methodName, object[] args)
        {
            ManagementBaseObject inParameters = GetMethodParameters(methodName);
            string[] names = ComputerSystem.Parameters(methodName);
            for (int i = 0; i < args.Length; i++)
            {
                inParameters[names[i]] = args[i];
            }

            return InvokeMethod(methodName, inParameters, null)["ReturnValue"];
        }
    }
}

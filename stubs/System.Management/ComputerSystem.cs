// Part of the stand-in for System.Management (see ManagementObject.cs): this computer's
// Win32_ComputerSystem. Its name and domain membership live in a state file, at the path in the
// environment variable MFP6_WMI_STATE, else MFP6NetworkSys-wmi.txt in the temp folder; a missing
// file is this machine's name in the workgroup WORKGROUP. Lines: Name=, Domain=, PartOfDomain=.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    internal static class ComputerSystem
    {
        private const uint ERROR_INVALID_PARAMETER = 87;
        private const uint NERR_SetupNotJoined = 2692;
        private const uint NETSETUP_JOIN_DOMAIN = 0x00000002;

        // The in-parameters of each method, in their declared order.
        private static readonly Dictionary<string, string[]> methods = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Rename", new[] { "Name", "Password", "UserName" } },
            { "JoinDomainOrWorkgroup", new[] { "Name", "Password", "UserName", "AccountOU", "FJoinOptions" } },
            { "UnjoinDomainOrWorkgroup", new[] { "Password", "UserName", "FUnjoinOptions" } },
        };

        internal static string StatePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("MFP6_WMI_STATE")
                    ?? Path.Combine(Path.GetTempPath(), "MFP6NetworkSys-wmi.txt");
            }
        }

        // Only this computer's object exists.
        internal static void Bind(string path)
        {
            if (!string.Equals(path, "Win32_ComputerSystem.Name='" + Environment.MachineName + "'", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Not found: " + path);
            }
        }

        internal static string[] Parameters(string methodName)
        {
            return methods[methodName];
        }

        internal static uint Invoke(string methodName, ManagementBaseObject inParameters)
        {
            Dictionary<string, string> state = Load();
            switch (methodName.ToLowerInvariant())
            {
                case "rename":
                    if (Empty(inParameters["Name"]))
                    {
                        return ERROR_INVALID_PARAMETER;
                    }

                    state["Name"] = (string)inParameters["Name"];
                    break;

                case "joindomainorworkgroup":
                    bool domain = (Convert.ToUInt32(inParameters["FJoinOptions"]) & NETSETUP_JOIN_DOMAIN) != 0;
                    if (Empty(inParameters["Name"]) || (domain && (Empty(inParameters["UserName"]) || Empty(inParameters["Password"]))))
                    {
                        return ERROR_INVALID_PARAMETER;
                    }

                    state["Domain"] = (string)inParameters["Name"];
                    state["PartOfDomain"] = domain.ToString();
                    break;

                case "unjoindomainorworkgroup":
                    if (!bool.Parse(state["PartOfDomain"]))
                    {
                        return NERR_SetupNotJoined;
                    }

                    if (Empty(inParameters["UserName"]) || Empty(inParameters["Password"]))
                    {
                        return ERROR_INVALID_PARAMETER;
                    }

                    state["Domain"] = "WORKGROUP";
                    state["PartOfDomain"] = bool.FalseString;
                    break;

                default:
                    throw new InvalidOperationException("Method not found: " + methodName);
            }

            Save(state);
            return 0;
        }

        private static bool Empty(object value)
        {
            return string.IsNullOrEmpty(value as string);
        }

        private static Dictionary<string, string> Load()
        {
            Dictionary<string, string> state = new Dictionary<string, string>
            {
                { "Name", Environment.MachineName },
                { "Domain", "WORKGROUP" },
                { "PartOfDomain", bool.FalseString },
            };
            if (File.Exists(StatePath))
            {
                foreach (string line in File.ReadAllLines(StatePath))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                    {
                        state[line.Substring(0, eq)] = line.Substring(eq + 1);
                    }
                }
            }

            return state;
        }

        private static void Save(Dictionary<string, string> state)
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> entry in state)
            {
                lines.Add(entry.Key + "=" + entry.Value);
            }

            File.WriteAllLines(StatePath, lines);
        }
    }
}

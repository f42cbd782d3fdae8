/*
 * Changes the local machine's Windows identity through WMI, choosing from the first command-line
 * argument whether to rename the computer, join a domain or leave one. Each operation binds the
 * Win32_ComputerSystem instance for the current machine name, invokes one of its methods and
 * passes that method's numeric result back as the process exit code. A successful domain join also
 * blanks the Winlogon default domain name in the registry, and writes a step log to a file if that
 * step throws.
 */
using System;
using System.IO;
using System.Management;
using Microsoft.Win32;

namespace MFP6NetworkSys
{
    class Program
    {
        static int Main(string[] args)
        {
            // Stays -1 when no recognised switch matches.
            int result = -1;

            if (args.Length == 2 && args[0] == "-pcname")
            {
                result = SetComputerName(args[1]);
            }

            // The switch checks are independent; the join form reads domain, user and password
            // from the next three arguments.
            if (args[0] == "-joindomain")
            {
                result = JoinDomain2(args[1], args[2], args[3]);
            }

            if (args[0] == "-unjoindomain")
            {
                result = UnJoinDomain(args[1], args[2]);
            }

            return result;
        }

        static int UnJoinDomain(string username, string password)
        {
            int FJD_ACCOUNTDELETE = 0x00000004;
            // Elements follow the UnJoinDomainOrWorkgroup parameter order: password, user name,
            // option flags.
            object[] MyArrayList = new object[] { password, username, FJD_ACCOUNTDELETE };

            ManagementObject groupPolicyObject = new ManagementObject("Win32_ComputerSystem.Name='" + System.Environment.MachineName + "'");

            // We need to specify Packet Privacy and Impersonate AuthenticationLevels
            groupPolicyObject.Scope.Options.Authentication = AuthenticationLevel.PacketPrivacy;
            groupPolicyObject.Scope.Options.Impersonation = ImpersonationLevel.Impersonate;
            groupPolicyObject.Scope.Options.EnablePrivileges = true;

            // The WMI result arrives as an object; zero means success and any other code is
            // returned as is.
            int ret_val = Convert.ToInt32(groupPolicyObject.InvokeMethod("UnJoinDomainOrWorkgroup", MyArrayList));
            if (ret_val == 0)
            {
                return 0;
            }
            else
            {
                return ret_val;
            }
        }

        static int JoinDomain2(string domain, string username, string password, string destinationOU = null)
        {

            const int NETSETUP_ACCT_CREATE = 0x00000001;   // Create a new account on the domain. This allows setting the opts before populating the domain.
            const int NETSETUP_JOIN_DOMAIN = 0x00000002;   // Join a domain rather than a workgroup
            const int NETSETUP_DOMAIN_JOIN_IF_JOINED = 0x00000020;   // Don't fail if already a member of the current domain
            // Combined flags: 0x01 | 0x02 | 0x20 = 0x23, that is 35.
            const int JOIN_OPTS = NETSETUP_ACCT_CREATE | NETSETUP_JOIN_DOMAIN | NETSETUP_DOMAIN_JOIN_IF_JOINED;

            // Order matches JoinDomainOrWorkgroup: domain, password, user name, target OU (null
            // unless passed), flags.
            object[] MyArrayList = new object[] { domain, password, username, destinationOU, JOIN_OPTS };

            ManagementObject groupPolicyObject = new ManagementObject("Win32_ComputerSystem.Name='" + Environment.MachineName + "'");
            groupPolicyObject.Scope.Options.Authentication = AuthenticationLevel.PacketPrivacy;
            groupPolicyObject.Scope.Options.Impersonation = ImpersonationLevel.Impersonate;
            groupPolicyObject.Scope.Options.EnablePrivileges = true;

            int ret_val = Convert.ToInt32(groupPolicyObject.InvokeMethod("JoinDomainOrWorkgroup", MyArrayList));

            string log = "";
            // Registry changes run only after a successful join; a failed join returns its WMI
            // code untouched.
            if (ret_val == 0)
            {
                try
                {
                    log += ("Set Registry Keys " + '\n');
                    log += ("OpenSubKey Winlogon - ");


                    RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");
                    if (key == null)
                    {
                        log += ("key = NULL" + '\n');
                        // Returns 1 even though the join itself has already succeeded.
                        return 1;
                    }

                    log += (" OK" + '\n'); log = ("Winlogon Open for Write");
                    RegistryKey key1 = key.OpenSubKey("Winlogon", true);

                    log = "- OK \n";

                    log += ("Default Domain Name - SET VALUE - \n");
                    // Overwrites the default domain name value under Winlogon with an empty value.
                    key1.SetValue("DefaultDomainName", "");

                    key1.Close();

                    log += "ok \n";
                }
                catch (Exception ex)
                {
                    // Any registry failure writes the accumulated log text to a new file and
                    // returns the exception's HResult.
                    FileStream fs = new FileStream(@"C:\ProgramData\ZendaRio_MFP6\AutoLoginLog.txt", FileMode.CreateNew);
                    using (StreamWriter writer = new StreamWriter(fs))
                    {
                        writer.Write(log);
                    }

                    fs.Close();

                    return ex.HResult;
                }

                return 0;
            }
            else
            {
                return ret_val;
            }
        }
        static int SetComputerName(string Name)
        {

            uint ret = 0;
            try
            {
                using (ManagementObject managementObject = new ManagementObject(new ManagementPath("Win32_ComputerSystem.Name='" + System.Environment.MachineName + "'")))
                {
                    ManagementBaseObject managementBaseObject = managementObject.GetMethodParameters("Rename");
                    managementBaseObject["Name"] = Name;
                    // ReturnValue is coerced to uint; for example 5 makes ret 5, the check below
                    // throws, and the catch returns 5.
                    ret = (uint)(Convert.ChangeType(managementObject.InvokeMethod("Rename", managementBaseObject, null).Properties["ReturnValue"].Value, typeof(uint)));
                    if (ret != 0)
                    {
                        throw new System.Exception("Computer could not be changed due to unknown reason."); ;
                    }
                }

            }
            catch (Exception ex)
            {
                // A nonzero WMI code wins; if ret is still 0 the failure came before a result was
                // read, so the HResult is returned.
                return ret != 0 ? (int)ret : ex.HResult;
            }

            return 0;
        }

    }
}

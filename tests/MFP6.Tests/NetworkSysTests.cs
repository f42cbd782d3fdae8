using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace MFP6.Tests
{
    // 004 through its own entry, on the WMI stand-in (stubs/System.Management) and Mono's registry.
    public class NetworkSysTests : IDisposable
    {
        private const string CurrentVersion = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        private readonly string state = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wmi");

        public NetworkSysTests()
        {
            Environment.SetEnvironmentVariable("MFP6_WMI_STATE", state);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MFP6_WMI_STATE", null);
            File.Delete(state);
        }

        private static int Run(params string[] args)
        {
            return (int)Assembly.Load("MFP6NetworkSys").EntryPoint.Invoke(null, new object[] { args });
        }

        private string State(string key)
        {
            return File.ReadAllLines(state).Single(l => l.StartsWith(key + "=")).Substring(key.Length + 1);
        }

        [StandInFact]
        public void RenameSetsTheNewName()
        {
            Assert.Equal(0, Run("-pcname", "KIOSK7"));
            Assert.Equal("KIOSK7", State("Name"));
        }

        [StandInFact]
        public void JoinEntersTheDomainAndClearsDefaultDomainName()
        {
            try
            {
                using (RegistryKey winlogon = Registry.LocalMachine.CreateSubKey(CurrentVersion + @"\Winlogon"))
                {
                    winlogon.SetValue("DefaultDomainName", "OLD");
                }

                Assert.Equal(0, Run("-joindomain", "CORP", "admin", "secret"));
                Assert.Equal("CORP", State("Domain"));
                Assert.Equal("True", State("PartOfDomain"));
                using (RegistryKey winlogon = Registry.LocalMachine.OpenSubKey(CurrentVersion + @"\Winlogon"))
                {
                    Assert.Equal("", winlogon.GetValue("DefaultDomainName"));
                }
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(CurrentVersion, false);
            }
        }

        [StandInFact]
        public void JoinWithoutTheWinlogonKeyReturns1()
        {
            Registry.LocalMachine.DeleteSubKeyTree(CurrentVersion, false);

            Assert.Equal(1, Run("-joindomain", "CORP", "admin", "secret"));
            Assert.Equal("True", State("PartOfDomain"));
        }

        [StandInFact]
        public void UnjoinLeavesTheDomain()
        {
            File.WriteAllLines(state, new[] { "Name=KIOSK7", "Domain=CORP", "PartOfDomain=True" });

            Assert.Equal(0, Run("-unjoindomain", "admin", "secret"));
            Assert.Equal("WORKGROUP", State("Domain"));
            Assert.Equal("False", State("PartOfDomain"));
        }

        [StandInFact]
        public void RejectedCallsReturnTheWmiCodeAndChangeNothing()
        {
            Assert.Equal(2692, Run("-unjoindomain", "admin", "secret"));
            Assert.Equal(87, Run("-joindomain", "CORP", "admin", ""));
            Assert.False(File.Exists(state));
        }

        [StandInFact]
        public void FailedRenameIsNotReportedAsSuccess()
        {
            Assert.Equal(87, Run("-pcname", ""));

            Environment.SetEnvironmentVariable("MFP6_WMI_STATE", Path.Combine(state, "missing", "state"));
            Assert.NotEqual(0, Run("-pcname", "KIOSK7"));
        }

        [StandInFact]
        public void UnknownCommandReturnsMinus1()
        {
            Assert.Equal(-1, Run("-renamepc", "KIOSK7"));
        }

        // On Windows 004 is built on the real WMI, which these tests must not drive.
        private class StandInFactAttribute : FactAttribute
        {
            public StandInFactAttribute()
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    Skip = "needs the WMI stand-in, which 004 uses off Windows";
                }
            }
        }
    }
}

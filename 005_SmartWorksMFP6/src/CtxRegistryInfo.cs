using System.Reflection;
using Microsoft.Win32;

namespace CtxRegistryInfo
{
    /// <summary>
    /// An installed product as Windows records it under Uninstall: its version and the date of the
    /// install (yyyyMMdd). Without an entry the version is the program's own and the build empty.
    /// </summary>
    public class CtxRegistryInfoProduct
    {
        private const string uninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        public string Version { get; }
        public string InstallBuild { get; }

        public CtxRegistryInfoProduct(string displayName)
        {
            Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            InstallBuild = "";

            foreach (RegistryView view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                try
                {
                    using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                    using (RegistryKey products = hklm.OpenSubKey(uninstallKey))
                    {
                        if (products == null)
                        {
                            continue;
                        }
                        foreach (string name in products.GetSubKeyNames())
                        {
                            using (RegistryKey product = products.OpenSubKey(name))
                            {
                                if (product != null && (product.GetValue("DisplayName") as string) == displayName)
                                {
                                    Version = product.GetValue("DisplayVersion") as string ?? Version;
                                    InstallBuild = product.GetValue("InstallDate") as string ?? "";
                                    return;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // no registry of this kind here
                }
            }
        }
    }

    /// <summary>
    /// The installed modules, each read when asked for.
    /// </summary>
    public static class CtxRegistryInfoModule
    {
        // the kiosk: installed under the name of its program
        public static CtxRegistryInfoProduct SmartWorksMfp6
        {
            get { return new CtxRegistryInfoProduct(Assembly.GetExecutingAssembly().GetName().Name); }
        }
    }
}

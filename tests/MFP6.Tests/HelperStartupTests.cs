using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xunit;

namespace MFP6.Tests
{
    // 006 and 007 open their window through App.xaml's StartupUri, which WPF finds in the exe's
    // <name>.g.resources as the page's BAML, lower case, relative to the application root.
    public class HelperStartupTests
    {
        private static string SourceFile([CallerFilePath] string path = "") => path;

        [Theory]
        [InlineData("006_GalvoDex", "GalvoDex")]
        [InlineData("007_GarbeLia", "GarbeLia")]
        public void StartupUriNamesABuiltPage(string part, string name)
        {
            string appXaml = Path.Combine(Path.GetDirectoryName(SourceFile()), "..", "..", part, "src", "App.xaml");
            string startupUri = Regex.Match(File.ReadAllText(appXaml), "StartupUri=\"([^\"]+)\"").Groups[1].Value;
            string baml = Path.ChangeExtension(startupUri, ".baml").ToLowerInvariant();

            Assembly exe = Assembly.LoadFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".exe"));
            using (var reader = new ResourceReader(exe.GetManifestResourceStream(name + ".g.resources")))
            {
                var pages = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();
                Assert.Contains(baml, pages);
            }
        }
    }
}

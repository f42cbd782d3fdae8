using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

namespace MFP6.Tests
{
    // 007's DBox on the Dropbox stand-in (stubs/Dropbox.Api), whose account is a fresh temp folder.
    // Only the calls that need no WPF: ListFolders and the sign-in build WPF objects. DBox is internal
    // and is reached by reflection: under Mono, InternalsVisibleTo on a WPF assembly aborts the run.
    public class GarbeLiaTests : IDisposable
    {
        private readonly string cloud = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string local = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public GarbeLiaTests()
        {
            Environment.SetEnvironmentVariable("DROPBOX_STANDIN_FOLDER", cloud);
            Directory.CreateDirectory(local);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DROPBOX_STANDIN_FOLDER", null);
            if (Directory.Exists(cloud)) Directory.Delete(cloud, true);
            Directory.Delete(local, true);
        }

        private sealed class DBox
        {
            private readonly object dbox = Activator.CreateInstance(Type.GetType("GarbeLia.DBox, GarbeLia"), true);

            private T Call<T>(string name, params object[] args)
            {
                return (T)dbox.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dbox, args);
            }

            public bool OpenDBFromAccessToken(string token) => Call<bool>("OpenDBFromAccessToken", token);
            public Task<bool> FolderExists(string path) => Call<Task<bool>>("FolderExists", path);
            public Task<bool> Upload(string dbFolder, string fileName, string localFullPath) => Call<Task<bool>>("Upload", dbFolder, fileName, localFullPath);
            public Task<bool> UploadLargeFile(string dbFolder, string fileName, string localFullPath, long length) => Call<Task<bool>>("UploadLargeFile", dbFolder, fileName, localFullPath, length);
            public Task<bool> DownloadFile(string dbFolder, string fileName, string localFolder) => Call<Task<bool>>("DownloadFile", dbFolder, fileName, localFolder);
            public Task<List<string>> GetFileList(string dbFolder) => Call<Task<List<string>>>("GetFileList", dbFolder);
            public Task<bool> CreateDBFolder(string dbPath) => Call<Task<bool>>("CreateDBFolder", dbPath);
        }

        private static DBox Open()
        {
            var dbox = new DBox();
            Assert.True(dbox.OpenDBFromAccessToken("token"));
            return dbox;
        }

        private string LocalFile(string name, int size)
        {
            var bytes = new byte[size];
            new Random(size).NextBytes(bytes);
            string path = Path.Combine(local, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        [Fact]
        public async Task UploadedFileIsListedAndDownloadsUnchanged()
        {
            var dbox = Open();
            string scan = LocalFile("scan.pdf", 5000);
            Assert.True(await dbox.Upload("", "scan.pdf", scan));
            Assert.Equal(new[] { "scan.pdf" }, await dbox.GetFileList(""));

            // As GetDownloadFolder gives it, ending with the separator.
            string downloads = Path.Combine(local, "CloudDownload") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(downloads);
            Assert.True(await dbox.DownloadFile("", "scan.pdf", downloads));
            Assert.Equal(File.ReadAllBytes(scan), File.ReadAllBytes(Path.Combine(downloads, "scan.pdf")));
        }

        [Fact]
        public async Task LargeFileGoesUpThroughTheUploadSession()
        {
            var dbox = Open();
            // Past one chunk, so the session is started, appended to at an offset and finished.
            string scan = LocalFile("big.tif", 9000000);
            Assert.True(await dbox.UploadLargeFile("", "big.tif", scan, new FileInfo(scan).Length));
            Assert.Equal(File.ReadAllBytes(scan), File.ReadAllBytes(Path.Combine(cloud, "big.tif")));
        }

        [Fact]
        public async Task CreatedFolderIsListedAndTakesUploads()
        {
            var dbox = Open();
            Assert.True(await dbox.CreateDBFolder("/a"));
            Assert.True(await dbox.CreateDBFolder("/a/New"));
            Assert.True(await dbox.FolderExists("/a/New"));
            // A name already there is a failure the caller reports, not an exception.
            Assert.False(await dbox.CreateDBFolder("/a/New"));

            Assert.True(await dbox.Upload("/a/New", "s.pdf", LocalFile("s.pdf", 10)));
            Assert.Equal(new[] { "s.pdf" }, await dbox.GetFileList("/a/New"));
            Assert.Empty(await dbox.GetFileList("/a"));
        }

        [Fact]
        public async Task RefusedTokenReachesNoFolder()
        {
            var dbox = new DBox();
            dbox.OpenDBFromAccessToken("");
            Assert.False(await dbox.FolderExists(""));
            // The file view takes null, as its caller can't catch.
            Assert.Null(await dbox.GetFileList(""));
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Controls;
using Dropbox.Api;
using Dropbox.Api.Files;

namespace GarbeLia
{
    /// <summary>
    /// GarbeLia's wrapper over the Dropbox SDK. Folders are Dropbox paths: "" for the root and "/a/b"
    /// below it. The uploads and DownloadFile let errors through to MainWindow, which shows them.
    /// </summary>
    internal class DBox
    {
        static internal string DropboxAppKey = "YOUR_DROPBOX_APP_KEY";

        // Files from 150,000,000 bytes on go up through an upload session, in chunks of this size.
        private const int chunkSize = 8 * 1024 * 1024;

        private DropboxClient dbx = null;

        internal void Close()
        {
            if (dbx != null)
            {
                dbx.Dispose();
                dbx = null;
            }
        }

        internal bool OpenDBFromAccessToken(string token)
        {
            try
            {
                dbx = new DropboxClient(token);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A folder exists when it can be listed, so this is also the check that the token is still
        /// taken.
        /// </summary>
        internal async Task<bool> FolderExists(string path)
        {
            try
            {
                await dbx.Files.ListFolderAsync(path);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the Dropbox sign-in page; reapprove makes Dropbox ask the user again. The token is
        /// saved as the first line of tokenFilePath, when there is one, and opens this DBox. Returns
        /// null when the page was closed without a token.
        /// </summary>
        internal string GenerateAccessToken(string tokenFilePath, bool reapprove)
        {
            Uri authorizeUri = DropboxOAuth2Helper.GetAuthorizeUri(OAuthResponseType.Token, DropboxAppKey, DBLogin.redirectUri, null, reapprove);
            DBLogin login = new DBLogin(authorizeUri.ToString());
            login.ShowDialog();
            string token = login.accessToken;
            if (String.IsNullOrWhiteSpace(token)) return null;

            if (!String.IsNullOrWhiteSpace(tokenFilePath))
            {
                try
                {
                    using (StreamWriter outputFile = new StreamWriter(tokenFilePath))
                    {
                        outputFile.WriteLine(token);
                    }
                }
                catch
                {
                }
            }
            OpenDBFromAccessToken(token);
            return token;
        }

        internal async Task<bool> Upload(string dbFolder, string fileName, string localFullPath)
        {
            using (FileStream fs = File.OpenRead(localFullPath))
            {
                await dbx.Files.UploadAsync(dbFolder + "/" + fileName, body: fs);
            }
            return true;
        }

        /// <summary>
        /// Starts an upload session, appends the file chunk by chunk at its offset and sends the
        /// chunk that reaches length with the commit.
        /// </summary>
        internal async Task<bool> UploadLargeFile(string dbFolder, string fileName, string localFullPath, long length)
        {
            using (FileStream fs = File.OpenRead(localFullPath))
            {
                string sessionId = (await dbx.Files.UploadSessionStartAsync(body: new MemoryStream())).SessionId;
                byte[] buffer = new byte[chunkSize];
                long offset = 0;
                while (true)
                {
                    int read = fs.Read(buffer, 0, chunkSize);
                    UploadSessionCursor cursor = new UploadSessionCursor(sessionId, (ulong)offset);
                    offset += read;
                    using (MemoryStream chunk = new MemoryStream(buffer, 0, read))
                    {
                        if (read == 0 || offset >= length)
                        {
                            await dbx.Files.UploadSessionFinishAsync(cursor, new CommitInfo(dbFolder + "/" + fileName), body: chunk);
                            return true;
                        }
                        await dbx.Files.UploadSessionAppendV2Async(cursor, body: chunk);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the file as localFolder + fileName, over any file of that name.
        /// </summary>
        internal async Task<bool> DownloadFile(string dbFolder, string fileName, string localFolder)
        {
            using (var response = await dbx.Files.DownloadAsync(dbFolder + "/" + fileName))
            using (Stream content = await response.GetContentAsStreamAsync())
            using (FileStream outputStream = new FileStream(Path.Combine(localFolder, fileName), FileMode.Create, FileAccess.Write))
            {
                await content.CopyToAsync(outputStream);
            }
            return true;
        }

        /// <summary>
        /// The whole folder tree from the Dropbox root, headed "DropBox", each folder headed with its
        /// name, as MainWindow rebuilds a path from the headers. The node of dbFolder is selected and
        /// the folders above it are expanded; the root is never selected, since that would list its
        /// files a second time.
        /// </summary>
        internal async Task<TreeViewItem> ListFolders(string dbFolder)
        {
            TreeViewItem tvi = new TreeViewItem();
            tvi.Header = "DropBox";
            tvi.IsExpanded = true;
            await AddFolders("", tvi, dbFolder);
            return tvi;
        }

        private async Task AddFolders(string path, TreeViewItem tvi, string selectedFolder)
        {
            var list = await dbx.Files.ListFolderAsync(path);
            foreach (var item in list.Entries)
            {
                if (item.IsFolder)
                {
                    TreeViewItem tviNew = new TreeViewItem();
                    tviNew.Header = item.Name;
                    tviNew.IsExpanded = selectedFolder.StartsWith(item.PathDisplay + "/", StringComparison.OrdinalIgnoreCase);
                    tviNew.IsSelected = String.Equals(selectedFolder, item.PathDisplay, StringComparison.OrdinalIgnoreCase);
                    tvi.Items.Add(tviNew);
                    await AddFolders(item.PathDisplay, tviNew, selectedFolder);
                }
            }
        }

        /// <summary>
        /// The names of the files in dbFolder, or null when it can't be listed.
        /// </summary>
        internal async Task<List<string>> GetFileList(string dbFolder)
        {
            try
            {
                List<string> files = new List<string>();
                var list = await dbx.Files.ListFolderAsync(dbFolder);
                foreach (var item in list.Entries)
                {
                    if (item.IsFile)
                    {
                        files.Add(item.Name);
                    }
                }
                return files;
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal async Task<bool> CreateDBFolder(string dbPath)
        {
            try
            {
                await dbx.Files.CreateFolderV2Async(dbPath);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}

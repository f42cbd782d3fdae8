// Part of the stand-in for the Dropbox SDK (see DropboxClient.cs): the file routes, done on the local
// folder that stands for the account. An upload session keeps its bytes in a file under the temp
// folder until it is finished. Errors throw DropboxException with the service's error tag.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dropbox.Api.Stone;

namespace Dropbox.Api.Files
{
    public class FilesUserRoutes
    {
        private readonly string accessToken;
        private readonly string root;
        private static readonly string sessionFolder = Path.Combine(Path.GetTempPath(), "DropboxStandInSessions");

        internal FilesUserRoutes(string accessToken, string root)
        {
            this.accessToken = accessToken;
            this.root = root;
        }

        public Task<ListFolderResult> ListFolderAsync(string path)
        {
            string dir = LocalPath(path);
            if (!Directory.Exists(dir))
            {
                throw new DropboxException(File.Exists(dir) ? "path/not_folder" : "path/not_found");
            }
            var entries = new List<Metadata>();
            foreach (string d in Directory.GetDirectories(dir))
            {
                entries.Add(new FolderMetadata(Path.GetFileName(d), path + "/" + Path.GetFileName(d)));
            }
            foreach (string f in Directory.GetFiles(dir))
            {
                entries.Add(new FileMetadata(Path.GetFileName(f), path + "/" + Path.GetFileName(f)));
            }
            return Task.FromResult(new ListFolderResult(entries));
        }

        /// <summary>
        /// Adds a file; a file or folder already at the path is a conflict. Missing parent folders
        /// are made, as the service makes them.
        /// </summary>
        public async Task<FileMetadata> UploadAsync(string path, Stream body = null)
        {
            string target = NewLocalPath(path);
            using (FileStream fs = new FileStream(target, FileMode.CreateNew, FileAccess.Write))
            {
                await body.CopyToAsync(fs);
            }
            return new FileMetadata(Path.GetFileName(target), path);
        }

        public Task<IDownloadResponse<FileMetadata>> DownloadAsync(string path)
        {
            string file = LocalPath(path);
            if (!File.Exists(file))
            {
                throw new DropboxException(Directory.Exists(file) ? "path/not_file" : "path/not_found");
            }
            return Task.FromResult<IDownloadResponse<FileMetadata>>(new DownloadResponse(file));
        }

        public Task<CreateFolderResult> CreateFolderV2Async(string path)
        {
            Directory.CreateDirectory(NewLocalPath(path));
            return Task.FromResult(new CreateFolderResult());
        }

        public async Task<UploadSessionStartResult> UploadSessionStartAsync(Stream body = null)
        {
            CheckToken();
            string sessionId = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(sessionFolder);
            File.WriteAllBytes(Path.Combine(sessionFolder, sessionId), new byte[0]);
            await AppendAsync(new UploadSessionCursor(sessionId, 0), body);
            return new UploadSessionStartResult(sessionId);
        }

        public Task UploadSessionAppendV2Async(UploadSessionCursor cursor, Stream body = null)
        {
            CheckToken();
            return AppendAsync(cursor, body);
        }

        /// <summary>
        /// Appends the last bytes and moves the whole to commit.Path, with the same conflict rule as
        /// UploadAsync; the session ends.
        /// </summary>
        public async Task<FileMetadata> UploadSessionFinishAsync(UploadSessionCursor cursor, CommitInfo commit, Stream body = null)
        {
            string target = NewLocalPath(commit.Path);
            await AppendAsync(cursor, body);
            File.Move(Path.Combine(sessionFolder, cursor.SessionId), target);
            return new FileMetadata(Path.GetFileName(target), commit.Path);
        }

        // The session's bytes so far must end at cursor.Offset, so nothing is lost or sent twice.
        private async Task AppendAsync(UploadSessionCursor cursor, Stream body)
        {
            string sessionFile = Path.Combine(sessionFolder, cursor.SessionId ?? "");
            if (!File.Exists(sessionFile))
            {
                throw new DropboxException("upload_session/not_found");
            }
            using (FileStream fs = new FileStream(sessionFile, FileMode.Append, FileAccess.Write))
            {
                if ((ulong)fs.Length != cursor.Offset)
                {
                    throw new DropboxException("upload_session/incorrect_offset");
                }
                if (body != null)
                {
                    await body.CopyToAsync(fs);
                }
            }
        }

        private void CheckToken()
        {
            if (string.IsNullOrWhiteSpace(accessToken))
            {
                throw new DropboxException("invalid_access_token");
            }
        }

        // The local path of a Dropbox path, for a client whose token is taken.
        private string LocalPath(string path)
        {
            CheckToken();
            if (path == null || (path != "" && !path.StartsWith("/")) || path.Split('/').Contains(".."))
            {
                throw new DropboxException("path/malformed_path");
            }
            Directory.CreateDirectory(root);
            return Path.Combine(root, path.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
        }

        // The local path of a file or folder to be made at a free Dropbox path, its parent made.
        private string NewLocalPath(string path)
        {
            string local = LocalPath(path);
            if (File.Exists(local) || Directory.Exists(local))
            {
                throw new DropboxException(File.Exists(local) ? "path/conflict/file" : "path/conflict/folder");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            return local;
        }

        private class DownloadResponse : IDownloadResponse<FileMetadata>
        {
            private readonly string file;
            private Stream content;

            internal DownloadResponse(string file)
            {
                this.file = file;
            }

            public Task<Stream> GetContentAsStreamAsync()
            {
                content = File.OpenRead(file);
                return Task.FromResult(content);
            }

            public void Dispose()
            {
                content?.Dispose();
            }
        }
    }
}

namespace Dropbox.Api.Stone
{
    /// <summary>
    /// A download's answer, with the file's content; disposing it closes the content stream.
    /// </summary>
    public interface IDownloadResponse<TResponse> : IDisposable
    {
        System.Threading.Tasks.Task<System.IO.Stream> GetContentAsStreamAsync();
    }
}

// Stand-in of the Box SDK (Box.V2), not the real one: the client and the "cloud" it reaches.
// The cloud is a local folder, named by the environment variable BOX_STANDIN_FOLDER (default
// %LOCALAPPDATA%\BoxStandIn). Each folder and file in it gets a lasting id, kept in the file ".ids"
// in that folder; "0" is the folder itself, the Box root.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Box.V2.Auth;
using Box.V2.Config;
using Box.V2.Managers;

namespace Box.V2
{
    public class BoxClient
    {
        public BoxClient(IBoxConfig boxConfig, OAuthSession authSession)
        {
            LocalCloud cloud = new LocalCloud(authSession);
            FoldersManager = new BoxFoldersManager(cloud);
            FilesManager = new BoxFilesManager(cloud);
        }

        public BoxFoldersManager FoldersManager { get; }

        public BoxFilesManager FilesManager { get; }
    }

    /// <summary>
    /// The local folder that stands in for the Box cloud, its item ids and the session's check.
    /// Items are named by their path from the root, "/"-separated ("" is the root).
    /// </summary>
    internal class LocalCloud
    {
        internal const string IdFileName = ".ids";
        private static readonly object idLock = new object();
        private readonly string root;
        private readonly OAuthSession session;

        internal LocalCloud(OAuthSession session)
        {
            this.session = session;
            root = Environment.GetEnvironmentVariable("BOX_STANDIN_FOLDER");
            if (string.IsNullOrWhiteSpace(root))
            {
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BoxStandIn");
            }
            Directory.CreateDirectory(root);
        }

        /// <summary>
        /// What the server answers a call made without an access token (401).
        /// </summary>
        internal void Authorize()
        {
            if (session == null || string.IsNullOrWhiteSpace(session.AccessToken))
            {
                throw new UnauthorizedAccessException("Unauthorized: the session has no access token");
            }
        }

        /// <summary>
        /// The ids given so far: id to path.
        /// </summary>
        internal Dictionary<string, string> LoadIds()
        {
            Dictionary<string, string> ids = new Dictionary<string, string> { { "0", "" } };
            string idFile = Path.Combine(root, IdFileName);
            if (File.Exists(idFile))
            {
                foreach (string line in File.ReadAllLines(idFile))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                    {
                        ids[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                }
            }
            return ids;
        }

        /// <summary>
        /// The id of the item at path; an item seen for the first time gets the next free number.
        /// </summary>
        internal string IdOf(Dictionary<string, string> ids, string path)
        {
            lock (idLock)
            {
                foreach (KeyValuePair<string, string> pair in ids)
                {
                    if (pair.Value == path)
                    {
                        return pair.Key;
                    }
                }
                string id = (ids.Keys.Select(k => long.TryParse(k, out long n) ? n : 0).Max() + 1).ToString();
                File.AppendAllText(Path.Combine(root, IdFileName), id + "\t" + path + Environment.NewLine);
                ids[id] = path;
                return id;
            }
        }

        internal string FullPath(string path)
        {
            return path.Length == 0 ? root : Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
        }

        internal static string Child(string parentPath, string name)
        {
            return parentPath.Length == 0 ? name : parentPath + "/" + name;
        }

        /// <summary>
        /// The path of the folder with the id; the server's 404 when there is none.
        /// </summary>
        internal string FolderPath(Dictionary<string, string> ids, string id)
        {
            if (id != null && ids.TryGetValue(id, out string path) && Directory.Exists(FullPath(path)))
            {
                return path;
            }
            throw new DirectoryNotFoundException("Not Found: no folder has the id " + id);
        }

        internal string FilePath(Dictionary<string, string> ids, string id)
        {
            if (id != null && ids.TryGetValue(id, out string path) && path.Length > 0 && File.Exists(FullPath(path)))
            {
                return path;
            }
            throw new FileNotFoundException("Not Found: no file has the id " + id);
        }

        /// <summary>
        /// A name the new item may take in the folder: the server refuses an invalid name (400) and a
        /// name an item in the folder already has (409).
        /// </summary>
        internal void CheckNewName(string folderPath, string name)
        {
            if (string.IsNullOrWhiteSpace(name) || name != name.Trim() || name == "." || name == ".." ||
                name.IndexOfAny(new[] { '/', '\\' }) >= 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new ArgumentException("Bad Request: the item name is invalid: " + name);
            }
            string full = FullPath(Child(folderPath, name));
            if (File.Exists(full) || Directory.Exists(full))
            {
                throw new IOException("Conflict: an item with the same name already exists: " + name);
            }
        }
    }
}

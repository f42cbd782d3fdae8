// Stand-in of the Box SDK (Box.V2), not the real one: the folder and file calls GalvoDex makes,
// done on the local folder of BoxClient.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Box.V2.Models;

namespace Box.V2.Managers
{
    public class BoxFoldersManager
    {
        private readonly LocalCloud cloud;

        internal BoxFoldersManager(LocalCloud cloud)
        {
            this.cloud = cloud;
        }

        /// <summary>
        /// The folders, then the files, of the folder with the id, each sorted by name; limit items
        /// from offset, or all from offset with autoPaginate.
        /// </summary>
        public async Task<BoxCollection<BoxItem>> GetFolderItemsAsync(string id, int limit, int offset = 0, bool autoPaginate = false)
        {
            cloud.Authorize();
            Dictionary<string, string> ids = cloud.LoadIds();
            string path = cloud.FolderPath(ids, id);
            string full = cloud.FullPath(path);
            List<BoxItem> entries = new List<BoxItem>();
            foreach (string name in Directory.GetDirectories(full).Select(Path.GetFileName).OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
            {
                entries.Add(new BoxFolder { Id = cloud.IdOf(ids, LocalCloud.Child(path, name)), Type = "folder", Name = name });
            }
            foreach (string name in Directory.GetFiles(full).Select(Path.GetFileName).OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
            {
                if (path.Length == 0 && name == LocalCloud.IdFileName)
                {
                    continue;
                }
                entries.Add(new BoxFile { Id = cloud.IdOf(ids, LocalCloud.Child(path, name)), Type = "file", Name = name });
            }
            IEnumerable<BoxItem> page = entries.Skip(offset);
            if (!autoPaginate)
            {
                page = page.Take(limit);
            }
            return new BoxCollection<BoxItem> { Entries = page.ToList() };
        }

        public async Task<BoxFolder> CreateAsync(BoxFolderRequest folderRequest)
        {
            cloud.Authorize();
            Dictionary<string, string> ids = cloud.LoadIds();
            string parentPath = cloud.FolderPath(ids, folderRequest.Parent?.Id);
            cloud.CheckNewName(parentPath, folderRequest.Name);
            string path = LocalCloud.Child(parentPath, folderRequest.Name);
            Directory.CreateDirectory(cloud.FullPath(path));
            return new BoxFolder { Id = cloud.IdOf(ids, path), Type = "folder", Name = folderRequest.Name };
        }
    }

    public class BoxFilesManager
    {
        private readonly LocalCloud cloud;

        internal BoxFilesManager(LocalCloud cloud)
        {
            this.cloud = cloud;
        }

        /// <summary>
        /// Stores the stream as a new file in the parent folder; a half-written file is removed.
        /// </summary>
        public async Task<BoxFile> UploadAsync(BoxFileRequest fileRequest, Stream stream)
        {
            cloud.Authorize();
            Dictionary<string, string> ids = cloud.LoadIds();
            string parentPath = cloud.FolderPath(ids, fileRequest.Parent?.Id);
            cloud.CheckNewName(parentPath, fileRequest.Name);
            string path = LocalCloud.Child(parentPath, fileRequest.Name);
            string full = cloud.FullPath(path);
            using (FileStream fs = new FileStream(full, FileMode.CreateNew, FileAccess.Write))
            {
                try
                {
                    await stream.CopyToAsync(fs);
                }
                catch
                {
                    fs.Dispose();
                    File.Delete(full);
                    throw;
                }
            }
            return new BoxFile { Id = cloud.IdOf(ids, path), Type = "file", Name = fileRequest.Name };
        }

        /// <summary>
        /// The content of the file with the id; the caller disposes the stream.
        /// </summary>
        public async Task<Stream> DownloadAsync(string id)
        {
            cloud.Authorize();
            string path = cloud.FilePath(cloud.LoadIds(), id);
            return new FileStream(cloud.FullPath(path), FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }
}

// Stand-in for the Dropbox SDK, the assembly Dropbox.Api: only the members that 007_GarbeLia calls.
// The "cloud" is a local folder: the one in the environment variable DROPBOX_STANDIN_FOLDER, else
// DropboxStandIn in the user's local application data. Dropbox paths are "" for the root and "/a/b"
// below it. A blank access token is refused, as the service refuses it; any other is taken.
using System;
using System.IO;
using Dropbox.Api.Files;

namespace Dropbox.Api
{
    public class DropboxClient : IDisposable
    {
        public DropboxClient(string oauth2AccessToken)
        {
            string root = Environment.GetEnvironmentVariable("DROPBOX_STANDIN_FOLDER");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DropboxStandIn");
            }
            Files = new FilesUserRoutes(oauth2AccessToken, root);
        }

        public FilesUserRoutes Files { get; }

        // The client holds no connection, so there is nothing to release.
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// An error answer of the service; the message is the Dropbox error tag, e.g. "path/not_found".
    /// </summary>
    public class DropboxException : Exception
    {
        public DropboxException(string message) : base(message)
        {
        }
    }
}

// Part of the stand-in for the Dropbox SDK (see DropboxClient.cs): what the file routes answer.
using System.Collections.Generic;

namespace Dropbox.Api.Files
{
    public class Metadata
    {
        internal Metadata(string name, string pathDisplay)
        {
            Name = name;
            PathDisplay = pathDisplay;
        }

        public string Name { get; }

        public string PathDisplay { get; }

        public bool IsFile => this is FileMetadata;

        public bool IsFolder => this is FolderMetadata;
    }

    public class FileMetadata : Metadata
    {
        internal FileMetadata(string name, string pathDisplay) : base(name, pathDisplay)
        {
        }
    }

    public class FolderMetadata : Metadata
    {
        internal FolderMetadata(string name, string pathDisplay) : base(name, pathDisplay)
        {
        }
    }

    public class ListFolderResult
    {
        internal ListFolderResult(IList<Metadata> entries)
        {
            Entries = entries;
        }

        public IList<Metadata> Entries { get; }
    }

    // Its folder's metadata is left out: no caller reads it.
    public class CreateFolderResult
    {
        internal CreateFolderResult()
        {
        }
    }

    public class UploadSessionStartResult
    {
        internal UploadSessionStartResult(string sessionId)
        {
            SessionId = sessionId;
        }

        public string SessionId { get; }
    }

    public class UploadSessionCursor
    {
        public UploadSessionCursor(string sessionId, ulong offset)
        {
            SessionId = sessionId;
            Offset = offset;
        }

        public string SessionId { get; }

        public ulong Offset { get; }
    }

    public class CommitInfo
    {
        public CommitInfo(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}

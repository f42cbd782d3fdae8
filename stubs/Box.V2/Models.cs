// Stand-in of the Box SDK (Box.V2), not the real one: the model types GalvoDex uses.
using System.Collections.Generic;

namespace Box.V2.Models
{
    public class BoxEntity
    {
        public string Id { get; set; }

        /// <summary>"folder" or "file".</summary>
        public string Type { get; set; }
    }

    public class BoxItem : BoxEntity
    {
        public string Name { get; set; }
    }

    public class BoxFile : BoxItem
    {
    }

    public class BoxFolder : BoxItem
    {
    }

    public class BoxCollection<T> where T : class
    {
        public List<T> Entries { get; set; }
    }

    public class BoxRequestEntity
    {
        public string Id { get; set; }
    }

    public class BoxItemRequest : BoxRequestEntity
    {
        public string Name { get; set; }

        public BoxRequestEntity Parent { get; set; }
    }

    public class BoxFileRequest : BoxItemRequest
    {
    }

    public class BoxFolderRequest : BoxItemRequest
    {
    }
}

/*
 * Pairs an id string with a path string as one value.
 */
namespace GalvoDex
{
    internal struct IdStruct
    {
        /// <summary>
        /// Both fields are null in a default instance.
        /// </summary>
        internal string id;
        internal string path;

    }
}

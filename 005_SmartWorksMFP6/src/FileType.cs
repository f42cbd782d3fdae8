/*
 * Pairs a display name with an internal file type; the parameterless constructor leaves the name
 * null, while the two-argument one sets both.
 */
namespace SmartWorks_MFP6
{
    public class FileType
    {
        private string _name = null;
        public InternalFileType fileType;

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public FileType()
        {

        }

        public FileType(string inname, InternalFileType infiletype)
        {
            name = inname;
            fileType = infiletype;
        }
    }
}

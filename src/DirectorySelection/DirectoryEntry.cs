/*
 * Plain data holder pairing a file name with its MIME type.
 */
namespace DirectorySelection
{
    public class DirectoryEntry
    {
        public string fileName;
        public string mimeType;
    }
}

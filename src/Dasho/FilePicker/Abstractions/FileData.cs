/*
 * A file picked or created through the device's document picker: its content Uri, the name the
 * user sees, the path behind the Uri when it has one, and (for a picked file) its bytes.
 */
namespace Dasho.FilePicker.Abstractions
{
    public class FileData
    {
        public Android.Net.Uri Uri { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public byte[] DataArray { get; set; }
    }
}

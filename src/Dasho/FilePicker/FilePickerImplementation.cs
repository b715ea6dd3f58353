/*
 * Opens and saves files through the device's document picker (FilePickerActivity). PickFile reads
 * the chosen file; SaveFile only obtains the Uri of a new document, and WriteFile writes the bytes
 * to it. A cancelled request gives null.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Dasho.FilePicker.Abstractions;

namespace Dasho.FilePicker
{
    /// <summary>
    /// Both pickers await FilePickerActivity.Request and turn a null Uri into a null result;
    /// otherwise FileData is built from the Uri alone. PickFile then copies the whole stream into
    /// memory. WriteFile takes a Uri, such as the one SaveFile returns, and reports failure as
    /// false instead of throwing.
    /// </summary>
    public class FilePickerImplementation
    {
        public async Task<FileData> PickFile()
        {
            var uri = await FilePickerActivity.Request(Intent.ActionOpenDocument);
            // A null Uri means the picker was cancelled, could not start, or was replaced by a
            // newer request.
            if (uri == null)
                return null;

            try
            {
                using (var input = Application.Context.ContentResolver.OpenInputStream(uri))
                using (var bytes = new MemoryStream())
                {
                    // The file is read fully before FileData is built, so a read failure never
                    // yields a partly filled result.
                    input.CopyTo(bytes);
                    var file = fileData(uri);
                    file.DataArray = bytes.ToArray();
                    return file;
                }
            }
            catch (Exception)
            {
                // Any failure opening or reading, including a null stream, returns null just like
                // a cancel.
                return null;
            }
        }

        public async Task<FileData> SaveFile(string fileName)
        {
            var uri = await FilePickerActivity.Request(Intent.ActionCreateDocument, fileName);
            if (uri == null)
                return null;
            // DataArray stays null; nothing is written until WriteFile is called with this Uri.
            return fileData(uri);
        }

        public async Task<bool> WriteFile(Android.Net.Uri uri, byte[] data)
        {
            try
            {
                using (var output = Application.Context.ContentResolver.OpenOutputStream(uri))
                {
                    await output.WriteAsync(data, 0, data.Length);
                }
                return true;
            }
            catch (Exception)
            {
                // A null stream or null data ends up here too, as false.
                return false;
            }
        }

        /// <summary>
        /// FileName and FilePath come straight from the Uri's own segments, not from a
        /// content-resolver query.
        /// </summary>
        static FileData fileData(Android.Net.Uri uri)
        {
            return new FileData
            {
                Uri = uri,
                FileName = uri.LastPathSegment,
                FilePath = uri.Path
            };
        }
    }
}

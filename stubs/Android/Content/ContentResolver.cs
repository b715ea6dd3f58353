// Stand-in of Android.Content.ContentResolver (Mono.Android): file:// and content:// URIs (as the
// device hands out for picked documents) open as local files.
using System;
using System.IO;

namespace Android.Content
{
    public partial class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        public const string SchemeContent = "content";
        public const string SchemeFile = "file";

        /// <summary>The local file of a file:// URI, or of a content:// URI whose path (or whose
        /// "/document/ID" with the full path as ID) names one.</summary>
        internal static string LocalPath(Android.Net.Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            switch (uri.Scheme)
            {
                case SchemeFile:
                    return uri.Path;
                case SchemeContent:
                    var segments = uri.PathSegments;
                    return segments.Count == 2 && segments[0] == "document" ? segments[1] : uri.Path;
                default:
                    throw new FileNotFoundException("No content provider: " + uri);
            }
        }

        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(LocalPath(uri));

        /// <summary>Creates or truncates the file ("w" mode).</summary>
        public Stream OpenOutputStream(Android.Net.Uri uri)
        {
            string path = Path.GetFullPath(LocalPath(uri));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return new FileStream(path, FileMode.Create, FileAccess.Write);
        }
    }
}

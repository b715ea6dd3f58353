// Stand-in of Android.Content.ContentResolver (Mono.Android) and Android.Database.ICursor: file://
// and content:// URIs (as the device hands out for picked documents) open as local files.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Database;
using Android.Provider;

namespace Android.Content
{
    public partial class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        public const string SchemeContent = "content";
        public const string SchemeFile = "file";

        /// <summary>The local file of a file:// URI, or of a content:// URI whose path (or whose
        /// "/document/ID" with the full path as ID) names one.</summary>
        public static string LocalPath(Android.Net.Uri uri)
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

        public Stream OpenOutputStream(Android.Net.Uri uri) => OpenOutputStream(uri, "w");

        /// <summary>Mode "w"/"wt"/"rwt" truncates, "wa" appends.</summary>
        public Stream OpenOutputStream(Android.Net.Uri uri, string mode)
        {
            string path = LocalPath(uri);
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            return new FileStream(path, mode != null && mode.Contains("a") ? FileMode.Append : FileMode.Create, FileAccess.Write);
        }

        public string GetType(Android.Net.Uri uri)
        {
            switch (Path.GetExtension(LocalPath(uri)).ToLowerInvariant())
            {
                case ".txt": return "text/plain";
                case ".csv": return "text/csv";
                case ".json": return "application/json";
                case ".xml": return "text/xml";
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".svg": return "image/svg+xml";
                default: return "application/octet-stream";
            }
        }

        /// <summary>One row with the file's display name and size (OpenableColumns).</summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var file = new FileInfo(LocalPath(uri));
            if (!file.Exists)
            {
                return null;
            }
            var columns = projection ?? new[] { OpenableColumns.DisplayName, OpenableColumns.Size };
            var cursor = new MatrixCursor(columns);
            var row = new object[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                row[i] = columns[i] == OpenableColumns.DisplayName ? file.Name : columns[i] == OpenableColumns.Size ? (object)file.Length : null;
            }
            cursor.AddRow(row);
            return cursor;
        }

        public void TakePersistableUriPermission(Android.Net.Uri uri, ActivityFlags modeFlags) { }
    }
}

namespace Android.Database
{
    public partial interface ICursor : IDisposable
    {
        int Count { get; }
        int Position { get; }
        bool MoveToFirst();
        bool MoveToNext();
        bool MoveToPosition(int position);
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string GetColumnName(int columnIndex);
        string GetString(int columnIndex);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        bool IsNull(int columnIndex);
        void Close();
    }

    public partial class MatrixCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<object[]> rows = new List<object[]>();

        public MatrixCursor(string[] columnNames) { columns = columnNames; }

        public void AddRow(object[] columnValues) => rows.Add(columnValues);

        public int Count => rows.Count;

        public int Position { get; private set; } = -1;

        public bool MoveToPosition(int position)
        {
            Position = Math.Max(-1, Math.Min(position, rows.Count));
            return Position >= 0 && Position < rows.Count;
        }

        public bool MoveToFirst() => MoveToPosition(0);

        public bool MoveToNext() => MoveToPosition(Position + 1);

        public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);

        public int GetColumnIndexOrThrow(string columnName) =>
            GetColumnIndex(columnName) is int i && i >= 0 ? i : throw new Java.Lang.IllegalArgumentException($"column '{columnName}' does not exist");

        public string GetColumnName(int columnIndex) => columns[columnIndex];

        object Value(int columnIndex) => rows[Position][columnIndex];

        public string GetString(int columnIndex) => Value(columnIndex)?.ToString();

        public int GetInt(int columnIndex) => Convert.ToInt32(Value(columnIndex) ?? 0);

        public long GetLong(int columnIndex) => Convert.ToInt64(Value(columnIndex) ?? 0L);

        public bool IsNull(int columnIndex) => Value(columnIndex) == null;

        public void Close() { }
    }
}

// Stand-in of Java.Util, Java.Util.Concurrent, Java.IO, Java.Text, Java.Security, Java.Net and
// Java.Interop (Mono.Android): the members the app calls, and one type for each namespace that is
// only imported.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Java.Util
{
    public partial interface IComparator
    {
        int Compare(Java.Lang.Object lhs, Java.Lang.Object rhs);
    }

    public static partial class Collections
    {
        /// <summary>Stable sort of the list in place by the comparator, as Java's merge sort.</summary>
        public static void Sort(IList list, IComparator comparator)
        {
            var sorted = list.Cast<object>()
                .Select((item, index) => (item, index))
                .OrderBy(x => x, Comparer<(object item, int index)>.Create((a, b) =>
                {
                    // A null comparator throws NullReferenceException here, unlike Java, which
                    // then sorts by natural order.
                    int c = comparator.Compare(a.item as Java.Lang.Object, b.item as Java.Lang.Object);
                    return c != 0 ? c : a.index.CompareTo(b.index);
                }))
                .Select(x => x.item)
                .ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                list[i] = sorted[i];
            }
        }
    }

    public sealed partial class UUID : Java.Lang.Object
    {
        readonly Guid value;

        UUID(Guid value) { this.value = value; }

        /// <summary>
        /// Accepts only the full 8-4-4-4-12 form, where Java's UUID.fromString also takes groups
        /// with fewer digits.
        /// </summary>
        public static UUID FromString(string name) =>
            Guid.TryParseExact(name, "D", out var g) ? new UUID(g) : throw new Java.Lang.IllegalArgumentException("Invalid UUID string: " + name);

        public override string ToString() => value.ToString("D");

        public override bool Equals(object obj) => obj is UUID u && u.value == value;

        public override int GetHashCode() => value.GetHashCode();
    }
}

namespace Java.Util.Concurrent
{
    public sealed partial class TimeUnit : Java.Lang.Object
    {
        readonly long nanos;

        TimeUnit(long nanos) { this.nanos = nanos; }

        public static TimeUnit Seconds { get; } = new TimeUnit(1_000_000_000);

        long To(long duration, long unitNanos) => nanos >= unitNanos ? duration * (nanos / unitNanos) : duration / (unitNanos / nanos);

        public long ToMillis(long duration) => To(duration, 1_000_000);
    }
}

namespace Java.IO
{
    public partial class IOException : Java.Lang.Exception
    {
        public IOException() { }

        public IOException(string message) : base(message) { }
    }

    public partial class File : Java.Lang.Object
    {
        /// <summary>
        /// A null path becomes empty here, where Java throws NullPointerException.
        /// </summary>
        public File(string pathname) { Path = pathname ?? ""; }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

        public bool Mkdirs()
        {
            if (Exists())
            {
                return false;
            }
            // A failure throws IOException or UnauthorizedAccessException here, where Java's
            // mkdirs returns false.
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }

        public override string ToString() => Path;
    }
}

namespace Java.Text
{
    /// <summary>Imported only; no member is called.</summary>
    public partial class SimpleDateFormat : Java.Lang.Object
    {
    }
}

namespace Java.Security
{
    /// <summary>Imported only; no member is called.</summary>
    public abstract partial class MessageDigest : Java.Lang.Object
    {
    }
}

namespace Java.Net
{
    /// <summary>Imported only; no member is called.</summary>
    public sealed partial class URL : Java.Lang.Object
    {
    }
}

namespace Java.Interop
{
    public static partial class JavaObjectExtensions
    {
        public static T JavaCast<T>(this Android.Runtime.IJavaObject instance) where T : class =>
            instance as T ?? (instance == null ? null : throw new InvalidCastException($"{instance.GetType().FullName} cannot be cast to {typeof(T).FullName}"));
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed partial class ExportAttribute : Attribute
    {
        public ExportAttribute() { }

        public ExportAttribute(string name) { Name = name; }

        public string Name { get; }
    }
}

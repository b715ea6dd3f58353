// Stand-in of Android.Runtime (Mono.Android): the binding attributes the app carries and IJavaObject.
using System;
using System.IO;

namespace Android.Runtime
{
    public partial interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    /// <summary>Marks an int parameter or return value that the binding turned into an enum.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed partial class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>Keeps a type or member from the linker (nothing is linked here).</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed partial class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }

        public bool Conditional { get; set; }
    }

    /// <summary>Names the Java type or member a managed one binds.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed partial class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }

        public RegisterAttribute(string name, string signature, string connector) : this(name)
        {
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }

        public string Signature { get; }

        public string Connector { get; }
    }

    public static partial class Extensions
    {
        /// <summary>Whether bytes wait to be read without blocking (Java's InputStream.available() &gt; 0).</summary>
        public static bool IsDataAvailable(this Stream stream)
        {
            switch (stream)
            {
                case Android.Bluetooth.BluetoothSocket.SocketStream s: return s.IsDataAvailable();
                case System.Net.Sockets.NetworkStream n: return n.DataAvailable;
                default: return stream.CanSeek && stream.Position < stream.Length;
            }
        }
    }
}

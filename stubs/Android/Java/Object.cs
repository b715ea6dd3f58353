// Stand-in of Java.Lang.Object (Mono.Android): the base of the Java-backed types, with the
// conversions from and to the boxed Java values (Java.Lang.String, Integer, Boolean ...).
using System;
using System.Threading;

namespace Java.Lang
{
    public partial class Object : IDisposable, Android.Runtime.IJavaObject
    {
        static long handles;
        IntPtr handle;

        public Object() { }

        /// <summary>A distinct non-zero number per object, as a JNI handle would be.</summary>
        public IntPtr Handle
        {
            get
            {
                if (handle == IntPtr.Zero)
                {
                    handle = new IntPtr(Interlocked.Increment(ref handles));
                }
                return handle;
            }
            protected set => handle = value;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }

        /// <summary>
        /// Succeeds only when the C# object already is a T, whereas Mono.Android's JavaCast checks
        /// the Java-side type and can return a new wrapper for a Java interface the managed class
        /// does not implement.
        /// </summary>
        public T JavaCast<T>() where T : class => this as T ?? throw new InvalidCastException($"{GetType().FullName} cannot be cast to {typeof(T).FullName}");

        public override string ToString() => GetType().FullName + "@" + GetHashCode().ToString("x");

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(bool value) => new Boolean(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(long value) => new Long(value);
        public static implicit operator Object(float value) => new Float(value);
        public static implicit operator Object(double value) => new Double(value);

        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator bool(Object value) => value is Boolean b ? b.BooleanValue() : throw Cast(value, "java.lang.Boolean");
        public static explicit operator int(Object value) => AsNumber(value).IntValue();
        public static explicit operator long(Object value) => AsNumber(value).LongValue();
        public static explicit operator float(Object value) => AsNumber(value).FloatValue();
        public static explicit operator double(Object value) => AsNumber(value).DoubleValue();

        static Number AsNumber(Object value) => value as Number ?? throw Cast(value, "java.lang.Number");

        static InvalidCastException Cast(Object value, string to) =>
            new InvalidCastException($"{value?.GetType().FullName ?? "null"} cannot be cast to {to}");
    }
}

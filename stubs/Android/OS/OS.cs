// Stand-in of Android.OS (Mono.Android) except Handler/Looper (OS/Handler.cs): Bundle, Build,
// IBinder and IParcelable.
using System.Collections.Generic;

namespace Android.OS
{
    public partial interface IParcelable
    {
    }

    public partial interface IBinder
    {
    }

    public enum BuildVersionCodes
    {
        Base = 1,
        Kitkat = 19,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        SV2 = 32,
        Tiramisu = 33,
        UpsideDownCake = 34,
    }

    public static partial class Build
    {
        /// <summary>The stand-in phone runs Android 14.</summary>
        public static partial class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        }
    }

    /// <summary>Keys to values (an intent's extras).</summary>
    public sealed partial class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();

        public Bundle() { }

        /// <summary>
        /// Internal, so outside code cannot add values, unlike Android's Bundle, which has public
        /// putters such as PutString and PutInt.
        /// </summary>
        internal void Put(string key, object value) => map[key] = value;

        public bool ContainsKey(string key) => map.ContainsKey(key);

        T Value<T>(string key, T defaultValue) => map.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public string GetString(string key) => Value<string>(key, null);
        public int GetInt(string key, int defaultValue = 0) => Value(key, defaultValue);
        public Java.Lang.Object GetParcelable(string key) => Value<object>(key, null) as Java.Lang.Object;
    }
}

// Stand-in of Android.OS.Handler and Looper (Mono.Android): the main looper is the device's one
// UI thread with its message queue (Android.StandIn.DeviceHost).
using System;
using System.Threading;
using Android.StandIn;

namespace Android.OS
{
    public partial class Looper : Java.Lang.Object
    {
        static readonly Looper main = new Looper();
        static readonly ThreadLocal<Looper> current = new ThreadLocal<Looper>();

        Looper() { }

        public static Looper MainLooper => main;

        public static Looper MyLooper() => DeviceHost.IsUiThread ? main : current.Value;

        /// <summary>Other threads get a looper of their own, but only the main looper runs messages here.</summary>
        public static void Prepare()
        {
            if (MyLooper() != null)
            {
                throw new InvalidOperationException("Only one Looper may be created per thread");
            }
            current.Value = new Looper();
        }

        public bool IsCurrentThread => MyLooper() == this;

        public Thread Thread => this == main ? DeviceHost.UiThread : null;
    }

    public partial class Handler : Java.Lang.Object
    {
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }

        public Handler(Looper looper) { Looper = looper; }

        public Looper Looper { get; }

        public bool Post(Action action)
        {
            DeviceHost.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            DeviceHost.PostDelayed(action, delayMillis);
            return true;
        }

        public void RemoveCallbacks(Action action) => DeviceHost.RemoveCallbacks(action);
    }
}

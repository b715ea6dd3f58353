// Stand-in of Android.Util (Mono.Android) except Base64 (Graphics/Text.cs): Log prints to the
// device's output as logcat does ("I/TAG: message"), DisplayMetrics, TypedValue units and
// IAttributeSet.
using System;
using Android.StandIn;

namespace Android.Util
{
    public static partial class Log
    {
        static int Print(char level, string tag, string msg)
        {
            DeviceHost.Output($"{level}/{tag}: {msg}");
            // A null message is printed empty and counted as 0 here, whereas Android's Log throws
            // a NullPointerException for a null message.
            return msg?.Length ?? 0;
        }

        public static int Debug(string tag, string msg) => Print('D', tag, msg);

        public static int Info(string tag, string msg) => Print('I', tag, msg);

        public static int Warn(string tag, string msg) => Print('W', tag, msg);

        public static int Error(string tag, string msg) => Print('E', tag, msg);

        public static int Error(string tag, string msg, Exception tr) => Print('E', tag, msg + "\n" + tr);
    }

    public enum DisplayMetricsDensity
    {
        Low = 120,
        Medium = 160,
        Default = 160,
        Tv = 213,
        High = 240,
        Xhigh = 320,
        Xxhigh = 480,
        Xxxhigh = 640,
    }

    public partial class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }

        public DisplayMetricsDensity DensityDpi { get; set; }

        public int HeightPixels { get; set; }

        public int WidthPixels { get; set; }

        public float ScaledDensity { get; set; }

        public float Xdpi { get; set; }

        public float Ydpi { get; set; }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5,
    }

    public partial interface IAttributeSet
    {
    }
}

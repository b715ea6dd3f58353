// Stand-in of the phone itself: what the Android stand-in needs to know of the device (screen,
// data folder, resources) and where it prints. stubs/Device fills it in and drives it.
using System;

namespace Android.StandIn
{
    public static partial class DeviceHost
    {
        public static int ScreenWidth = 1280;
        public static int ScreenHeight = 800;
        public static float Density = 1f;

        /// <summary>Folder where SharedPreferences and other app files persist (MDASH_DATA).</summary>
        public static string DataDir => Environment.GetEnvironmentVariable("MDASH_DATA") ?? "./.mdash-data";

        /// <summary>Folder holding the app's layout/, values/ and drawable/ resources.</summary>
        public static string ResourcesDir = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The app's generated Resource class (ids by name).</summary>
        public static Type ResourceClass;

        /// <summary>What the device prints (TOAST:, SPEAK:, logs, dumps).</summary>
        public static Action<string> Output = Console.WriteLine;
    }
}

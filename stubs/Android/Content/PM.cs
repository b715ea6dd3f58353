// Stand-in of Android.Content.PM (Mono.Android): the permission, manifest and orientation enums
// and a PackageManager that knows the app itself and a few stand-in apps of the phone
// (DeviceHost.Apps, from MDASH_APPS "package=Label;..."); launching one prints "LAUNCH package".
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics.Drawables;
using Android.Content.PM;
using Android.StandIn;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum ConfigChanges
    {
        Mcc = 0x1,
        Mnc = 0x2,
        Locale = 0x4,
        Touchscreen = 0x8,
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Navigation = 0x40,
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
        LayoutDirection = 0x2000,
        FontScale = 0x40000000,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5,
        SensorLandscape = 6,
        SensorPortrait = 7,
        ReverseLandscape = 8,
        ReversePortrait = 9,
        FullSensor = 10,
        UserLandscape = 11,
        UserPortrait = 12,
        FullUser = 13,
        Locked = 14,
    }

    [Flags]
    public enum ForegroundService
    {
        TypeManifest = -1,
        TypeNone = 0,
        TypeDataSync = 0x1,
        TypeMediaPlayback = 0x2,
        TypePhoneCall = 0x4,
        TypeLocation = 0x8,
        TypeConnectedDevice = 0x10,
        TypeMediaProjection = 0x20,
        TypeCamera = 0x40,
        TypeMicrophone = 0x80,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 0x1,
        MetaData = 0x80,
        MatchDefaultOnly = 0x10000,
        MatchAll = 0x20000,
    }

    public partial class PackageItemInfo : Java.Lang.Object
    {
        public string Name { get; set; }

        public string PackageName { get; set; }

        public string LoadLabel(PackageManager pm) => pm.LabelOf(PackageName);

        public Drawable LoadIcon(PackageManager pm) => pm.GetApplicationIcon(PackageName);
    }

    public partial class ApplicationInfo : PackageItemInfo
    {
    }

    public partial class ComponentInfo : PackageItemInfo
    {
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    public partial class ActivityInfo : ComponentInfo
    {
    }

    public partial class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }

        public string LoadLabel(PackageManager pm) => pm.LabelOf(ActivityInfo?.PackageName);

        public Drawable LoadIcon(PackageManager pm) => pm.GetApplicationIcon(ActivityInfo?.PackageName);

        /// <summary>Orders by label, ignoring case.</summary>
        public partial class DisplayNameComparator : Java.Lang.Object, Java.Util.IComparator
        {
            readonly PackageManager pm;

            public DisplayNameComparator(PackageManager pm) { this.pm = pm; }

            /// <summary>
            /// Labels are compared ordinally, ignoring case; Android's comparator sorts them with a
            /// locale-aware Collator.
            /// </summary>
            public int Compare(Java.Lang.Object lhs, Java.Lang.Object rhs) =>
                string.Compare(((ResolveInfo)lhs).LoadLabel(pm), ((ResolveInfo)rhs).LoadLabel(pm), StringComparison.OrdinalIgnoreCase);
        }
    }

    public partial class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        /// <summary>Package to label of every installed app: the app itself and the stand-in apps.</summary>
        IEnumerable<KeyValuePair<string, string>> Installed =>
            new[] { new KeyValuePair<string, string>(DeviceHost.PackageName, AppLabel) }.Concat(DeviceHost.Apps);

        internal string LabelOf(string packageName) => Installed.FirstOrDefault(a => a.Key == packageName).Value ?? packageName;

        /// <summary>
        /// Only the app's own package can hold a permission here; Android answers for any installed
        /// package.
        /// </summary>
        public Permission CheckPermission(string permName, string pkgName) =>
            pkgName == DeviceHost.PackageName && DeviceHost.IsGranted(permName) ? Permission.Granted : Permission.Denied;

        public IList<ApplicationInfo> GetInstalledApplications(PackageInfoFlags flags) =>
            Installed.Select(a => new ApplicationInfo { Name = a.Key, PackageName = a.Key }).ToList();

        /// <summary>The main activity of an installed app, or null.</summary>
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            if (!Installed.Any(a => a.Key == packageName))
            {
                return null;
            }
            // No flags are set; Android's launch intent also carries NewTask.
            return new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).SetPackage(packageName)
                .SetComponent(new ComponentName(packageName, MainActivityOf(packageName)));
        }

        /// <summary>The app's own launcher activity (MainLauncher); PACKAGE.MainActivity for the others.</summary>
        static string MainActivityOf(string packageName) =>
            (packageName == DeviceHost.PackageName ? MainLauncher : null)?.FullName ?? packageName + ".MainActivity";

        /// <summary>The app's activity with MainLauncher = true.</summary>
        internal static Type MainLauncher => DeviceHost.ResourceClass?.Assembly.GetTypes().FirstOrDefault(t => Launcher(t)?.MainLauncher == true);

        static Android.App.ActivityAttribute Launcher(Type t) =>
            (Android.App.ActivityAttribute)Attribute.GetCustomAttribute(t, typeof(Android.App.ActivityAttribute));

        /// <summary>The label the launcher shows: the launcher activity's Label, else the package.</summary>
        internal static string AppLabel => (MainLauncher is Type t ? Launcher(t).Label : null) ?? DeviceHost.PackageName;

        /// <summary>The main activities that match the intent's package (all apps when it names none).</summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            string package = intent.Package ?? intent.Component?.PackageName;
            // The intent's action, categories and data and the flags are ignored: each installed
            // app, or the one the intent names, yields its main activity. Android matches the
            // intent against the apps' declared intent filters.
            return Installed.Where(a => package == null || a.Key == package)
                .Select(a => new ResolveInfo
                {
                    ActivityInfo = new ActivityInfo
                    {
                        Name = MainActivityOf(a.Key),
                        PackageName = a.Key,
                        ApplicationInfo = new ApplicationInfo { Name = a.Key, PackageName = a.Key },
                    },
                })
                .ToList();
        }

        /// <summary>A plain square in a colour of its own for each app.</summary>
        public Drawable GetApplicationIcon(string packageName)
        {
            // Any name, even an unknown one or null, gets a square here; Android gives the app's
            // own icon and throws NameNotFoundException for a package that is not installed.
            uint hash = (uint)(packageName ?? "").Aggregate(17, (h, c) => h * 31 + c);
            return new ColorDrawable(Android.Graphics.Color.Argb(255, (int)(hash & 0xff), (int)((hash >> 8) & 0xff), (int)((hash >> 16) & 0xff)));
        }

        public Drawable GetApplicationIcon(ApplicationInfo info) => GetApplicationIcon(info?.PackageName);
    }
}

namespace Android.StandIn
{
    public static partial class DeviceHost
    {
        static string packageName;
        static List<KeyValuePair<string, string>> apps;

        /// <summary>The app's package: the app assembly's name in lower case, as its manifest gives it.</summary>
        public static string PackageName
        {
            get => packageName ?? ResourceClass?.Assembly.GetName().Name.ToLowerInvariant() ?? "app";
            set => packageName = value;
        }

        static HashSet<string> granted;

        static string PermissionsFile => System.IO.Path.Combine(DataDir, "permissions.txt");

        /// <summary>Whether the app holds the permission; grants persist in DataDir as on a phone.</summary>
        public static bool IsGranted(string permission)
        {
            lock (typeof(PackageManager))
            {
                granted ??= new HashSet<string>(System.IO.File.Exists(PermissionsFile) ? System.IO.File.ReadAllLines(PermissionsFile) : Array.Empty<string>());
                return granted.Contains(permission);
            }
        }

        /// <summary>Permissions are granted when asked (Activity.RequestPermissions, the permission plugins).</summary>
        public static Permission[] GrantPermissions(string[] permissions)
        {
            lock (typeof(PackageManager))
            {
                IsGranted("");
                if (permissions.Count(p => granted.Add(p)) > 0)
                {
                    System.IO.Directory.CreateDirectory(DataDir);
                    System.IO.File.WriteAllLines(PermissionsFile, granted);
                }
            }
            // Every permission is reported granted without asking; on Android the user is shown a
            // dialog and may deny.
            return permissions.Select(p => Permission.Granted).ToArray();
        }

        /// <summary>The other apps on the phone: MDASH_APPS "package=Label;...", else a few stand-ins.</summary>
        public static List<KeyValuePair<string, string>> Apps
        {
            get
            {
                if (apps == null)
                {
                    string setting = Environment.GetEnvironmentVariable("MDASH_APPS") ?? "com.android.music=Music;com.google.android.apps.maps=Maps;com.android.calculator2=Calculator";
                    apps = setting.Split(';', StringSplitOptions.RemoveEmptyEntries)
                        .Select(e => e.Split('=', 2))
                        .Select(p => new KeyValuePair<string, string>(p[0].Trim(), p.Length > 1 ? p[1].Trim() : p[0].Trim()))
                        .ToList();
                }
                return apps;
            }
        }
    }
}

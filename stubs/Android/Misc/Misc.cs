// Stand-in of the small Android namespaces (Mono.Android, AndroidX.Core, AndroidX.RecyclerView):
// Android.Manifest.Permission, Android.Provider, Android.Preferences, AndroidX ContextCompat and
// NotificationCompat, and one type for each namespace the app imports without calling into it.
using Android.Content;
using Android.Content.PM;

namespace Android
{
    public static partial class Manifest
    {
        public static partial class Permission
        {
            public const string AccessBackgroundLocation = "android.permission.ACCESS_BACKGROUND_LOCATION";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
            public const string ForegroundService = "android.permission.FOREGROUND_SERVICE";
            public const string Internet = "android.permission.INTERNET";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Provider
{
    public static partial class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionBluetoothSettings = "android.settings.BLUETOOTH_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }

    public static partial class OpenableColumns
    {
        public const string DisplayName = "_display_name";
        public const string Size = "_size";
    }

    /// <summary>Imported with `using static` only; nothing of it is used.</summary>
    public static partial class Telephony
    {
    }
}

namespace Android.Preferences
{
    public static partial class PreferenceManager
    {
        /// <summary>The store PACKAGE_preferences, as Android names the default one.</summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
            context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
    }
}

namespace Android.Hardware
{
    /// <summary>Imported only; no member is called.</summary>
    public partial class SensorManager : Java.Lang.Object
    {
    }
}

namespace Android.Media
{
    /// <summary>Imported only; no member is called.</summary>
    public partial class AudioManager : Java.Lang.Object
    {
    }
}

namespace Android.Media.Tv
{
    /// <summary>Imported only; no member is called.</summary>
    public static partial class TvContract
    {
    }
}

namespace Android.Icu.Text
{
    /// <summary>Imported with `using static` only; nothing of it is used.</summary>
    public partial class ListFormatter : Java.Lang.Object
    {
    }
}

namespace Android.Service.Autofill
{
    /// <summary>Imported only; no member is called.</summary>
    public abstract partial class AutofillService : Android.App.Service
    {
    }
}

namespace AndroidX.Core.Content
{
    public static partial class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);

        public static void StartForegroundService(Context context, Intent intent) => context.StartForegroundService(intent);
    }
}

namespace AndroidX.Core.App
{
    public static partial class NotificationCompat
    {
        public partial class Builder : Java.Lang.Object
        {
            readonly Android.App.Notification.Builder builder;

            public Builder(Context context, string channelId) { builder = new Android.App.Notification.Builder(context, channelId); }

            public Builder SetContentTitle(string title) { builder.SetContentTitle(title); return this; }

            public Builder SetContentText(string text) { builder.SetContentText(text); return this; }

            public Builder SetSmallIcon(int icon) { builder.SetSmallIcon(icon); return this; }

            public Android.App.Notification Build() => builder.Build();
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>Imported only; no member is called.</summary>
    public partial class RecyclerView : Android.Views.ViewGroup
    {
        public RecyclerView(Context context) : base(context) { }
    }
}

// Stand-in of the small Android namespaces (Mono.Android, AndroidX.Core, AndroidX.RecyclerView):
// Android.Manifest.Permission, Android.Provider.Settings, AndroidX ContextCompat and
// NotificationCompat, and one type for each namespace the app imports without calling into it.
using Android.Content;
using Android.Content.PM;

namespace Android
{
    public static partial class Manifest
    {
        public static partial class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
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
    }

    /// <summary>Imported with `using static` only; nothing of it is used.</summary>
    public static partial class Telephony
    {
    }
}

namespace Android.Preferences
{
    /// <summary>Imported only; no member is called.</summary>
    public static partial class PreferenceManager
    {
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

// Stand-in of Plugin.CurrentActivity, Plugin.Battery (imported only) and the Android part of
// Xamarin.Essentials (Platform.Init; Permissions for `using static`).
using Android.App;
using Android.OS;
using Android.StandIn;

namespace Plugin.CurrentActivity
{
    public partial interface ICurrentActivity
    {
        Activity Activity { get; set; }
        void Init(Activity activity, Bundle bundle);
    }

    public static partial class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    /// <summary>After Init it follows the activity on top, as the plugin's lifecycle callbacks do.</summary>
    public partial class CurrentActivityImplementation : ICurrentActivity
    {
        Activity activity;
        bool tracking;

        public Activity Activity
        {
            get => tracking ? DeviceHost.CurrentActivity ?? activity : activity;
            set => activity = value;
        }

        public void Init(Activity activity, Bundle bundle)
        {
            this.activity = activity;
            tracking = true;
        }
    }
}

namespace Plugin.Battery
{
    /// <summary>Imported only; no member is called.</summary>
    public static partial class CrossBattery
    {
    }
}

namespace Plugin.Battery.Abstractions
{
    /// <summary>Imported only; no member is called.</summary>
    public partial interface IBattery
    {
    }
}

namespace Xamarin.Essentials
{
    public static partial class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;
    }

    /// <summary>Imported with `using static` only; nothing of it is used.</summary>
    public static partial class Permissions
    {
    }
}

// Stand-in of Android.App.Activity, Service and Application (Mono.Android).
// The device (Android.StandIn.DeviceHost) runs the lifecycle; these hold the app-facing members.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.StandIn;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed partial class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public ForegroundService ForegroundServiceType { get; set; }
    }

    public partial class Activity : Android.Views.ContextThemeWrapper
    {
        View content;
        ScreenOrientation requestedOrientation = ScreenOrientation.Unspecified;

        public Activity()
        {
            BaseContext = Application.Context;
        }

        public Intent Intent { get; set; }

        #region Lifecycle (run by the device)

        /// <summary>
        /// The lifecycle bodies here are empty, so an override that skips the base call still
        /// works. On Android, leaving out the base OnCreate, OnStart, OnResume, OnPause, OnStop or
        /// OnDestroy call throws SuperNotCalledException.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnStart() { }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        protected virtual void OnStop() { }

        protected virtual void OnDestroy() { }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public virtual void OnConfigurationChanged(Configuration newConfig) { }

        public virtual void OnBackPressed() => Finish();

        internal void PerformCreate(Bundle b) => OnCreate(b);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        #endregion

        public void SetContentView(View view)
        {
            content = view;
            DeviceHost.SetContentWindow(view, this);
        }

        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(this).Inflate(layoutResID, null));

        public T FindViewById<T>(int id) where T : View => content?.FindViewById<T>(id);

        public View FindViewById(int id) => content?.FindViewById(id);

        /// <summary>Activities here have no title bar, so every feature is taken as granted.</summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        public void RunOnUiThread(Action action)
        {
            if (DeviceHost.IsUiThread)
            {
                action();
            }
            else
            {
                DeviceHost.Post(action);
            }
        }

        public void StartActivityForResult(Intent intent, int requestCode) => DeviceHost.StartActivity(intent, requestCode, this);

        public void Finish() => DeviceHost.Post(() => DeviceHost.FinishActivity(this));

        /// <summary>Destroys this activity and launches a new one of the same class through its lifecycle.</summary>
        public void Recreate() => DeviceHost.Post(() => DeviceHost.RecreateActivity(this));

        public ScreenOrientation RequestedOrientation
        {
            get => requestedOrientation;
            set
            {
                requestedOrientation = value;
                DeviceHost.ApplyRequestedOrientation(value);
            }
        }

        /// <summary>Permissions are granted when asked; the answer comes through the queue as on a phone.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = DeviceHost.GrantPermissions(permissions);
            DeviceHost.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }

    public partial class Service : Android.Content.ContextWrapper
    {
        public Service()
        {
            BaseContext = Application.Context;
        }

        public virtual void OnCreate() { }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        /// <summary>
        /// Returns null here by default. On Android, OnBind is abstract, so every service must
        /// implement it.
        /// </summary>
        public virtual IBinder OnBind(Intent intent) => null;

        public virtual void OnDestroy() { }

        /// <summary>
        /// id is ignored here and only the notification is shown. On Android, id identifies the
        /// notification and must not be 0, and the call also makes the service a foreground
        /// service.
        /// </summary>
        public void StartForeground(int id, Notification notification) => NotificationManager.Show(notification);

        /// <summary>As on Android 14: the type must be one that the service declares in the manifest.</summary>
        public void StartForeground(int id, Notification notification, ForegroundService foregroundServiceType)
        {
            var declared = ((ServiceAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ServiceAttribute)))?.ForegroundServiceType ?? ForegroundService.TypeNone;
            if (foregroundServiceType != ForegroundService.TypeManifest && (foregroundServiceType & ~declared) != 0)
            {
                throw new Java.Lang.IllegalArgumentException($"foregroundServiceType {foregroundServiceType} is not a subset of the foregroundServiceType attribute {declared} in the service element of the manifest file");
            }
            NotificationManager.Show(notification);
        }
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    public partial class Application : Android.Content.ContextWrapper
    {
        static Application app;

        /// <summary>The application context of the running app.</summary>
        public static Context Context => app ??= new Application();
    }
}

namespace AndroidX.Fragment.App
{
    public partial class FragmentActivity : Android.App.Activity
    {
    }
}

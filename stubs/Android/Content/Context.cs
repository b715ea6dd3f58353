// Stand-in of Android.Content.Context and its wrappers (Mono.Android): one app process, so every
// context shares the same resources, preferences, files, receivers and system services.
// The UI members (StartActivity) are in App/ContextUi.cs.
using System;
using Android.Content.PM;
using Android.Content.Res;
using Android.StandIn;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1,
        WorldWriteable = 2,
        MultiProcess = 4,
        Append = 32768,
    }

    public partial class Context : Java.Lang.Object
    {
        static Android.Views.InputMethods.InputMethodManager inputMethods;

        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";

        public virtual Resources Resources => Resources.App;

        public virtual string PackageName => DeviceHost.PackageName;

        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public string GetString(int resId) => Resources.GetString(resId);

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case LayoutInflaterService:
                    return Android.Views.LayoutInflater.From(this);
                case NotificationService:
                    return Android.App.NotificationManager.FromContext(this);
                case InputMethodService:
                    return inputMethods ??= new Android.Views.InputMethods.InputMethodManager();
                default:
                    return null;
            }
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            DeviceHost.RegisterReceiver(this, receiver, filter);
            // Always returns null; Android instead returns the current sticky broadcast that
            // matches the filter, when there is one.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => DeviceHost.UnregisterReceiver(receiver);

        public virtual void SendBroadcast(Intent intent) => DeviceHost.SendBroadcast(intent);

        public Permission CheckSelfPermission(string permission) => DeviceHost.IsGranted(permission) ? Permission.Granted : Permission.Denied;

        #region Services

        /// <summary>Starts the app's service named by the intent's component (OnCreate once, then OnStartCommand).</summary>
        public virtual ComponentName StartService(Intent service)
        {
            var type = DeviceHost.FindType(service?.Component?.ClassName, typeof(Android.App.Service));
            if (type == null)
            {
                return null;
            }
            DeviceHost.Post(() => DeviceHost.StartService(type, service));
            return service.Component;
        }

        #endregion
    }

    public partial class ContextWrapper : Context
    {
        Context baseContext;

        public ContextWrapper() { }

        public ContextWrapper(Context baseContext) { this.baseContext = baseContext; }

        /// <summary>The context this one wraps (this one when none was given).</summary>
        public Context BaseContext
        {
            // Gives this context when none was wrapped, unlike Android, whose BaseContext is null
            // until one is attached.
            get => baseContext ?? this;
            protected set => baseContext = value;
        }
    }
}

namespace Android.Views
{
    public partial class ContextThemeWrapper : Android.Content.ContextWrapper
    {
        public ContextThemeWrapper() { }
        /// <summary>
        /// The theme id is ignored here; Android applies that theme to the wrapper.
        /// </summary>
        public ContextThemeWrapper(Android.Content.Context baseContext, int themeResId) : base(baseContext) { }
    }
}

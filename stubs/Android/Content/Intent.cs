// Stand-in of Android.Content.Intent, ComponentName and ActivityFlags (Mono.Android): an intent
// holds its action, data, type, categories, flags, target and extras.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        NoAnimation = 0x10000,
        ReorderToFront = 0x20000,
        ResetTaskIfNeeded = 0x200000,
        ExcludeFromRecents = 0x800000,
        ClearTop = 0x4000000,
        MultipleTask = 0x8000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
        NoHistory = 0x40000000,
        ClearTask = 0x8000,
    }

    public partial class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string ActionCreateDocument = "android.intent.action.CREATE_DOCUMENT";
        public const string ActionScreenOff = "android.intent.action.SCREEN_OFF";
        public const string ActionScreenOn = "android.intent.action.SCREEN_ON";
        public const string ActionUserUnlocked = "android.intent.action.USER_UNLOCKED";
        public const string ActionPowerConnected = "android.intent.action.ACTION_POWER_CONNECTED";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly List<string> categories = new List<string>();

        public Intent() { }

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri) : this(action) { Data = uri; }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Type { get; set; }

        public string Package { get; set; }

        public ComponentName Component { get; set; }

        public ActivityFlags Flags { get; set; }

        /// <summary>The extras, or null when none was put.</summary>
        public Bundle Extras { get; private set; }

        public Intent SetAction(string action) { Action = action; return this; }

        public Intent SetType(string type) { Type = type; Data = null; return this; }

        public Intent SetPackage(string packageName) { Package = packageName; return this; }

        public Intent SetComponent(ComponentName component) { Component = component; return this; }

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        /// <summary>
        /// Categories are kept but can't be read back in this stub, unlike Android, whose Intent
        /// exposes them.
        /// </summary>
        public Intent AddCategory(string category)
        {
            if (!categories.Contains(category))
            {
                categories.Add(category);
            }
            return this;
        }

        #region Extras

        Intent Put(string name, object value)
        {
            (Extras ??= new Bundle()).Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public string GetStringExtra(string name) => Extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => Extras == null ? defaultValue : Extras.GetInt(name, defaultValue);
        public Java.Lang.Object GetParcelableExtra(string name) => Extras?.GetParcelable(name);

        #endregion

        /// <summary>The system's app chooser for the target intent.</summary>
        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
    }

    public sealed partial class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        /// <summary>
        /// The class name is the .NET full type name; on Android the component names the type's
        /// generated Java class, whose name differs unless the type's attribute sets Name.
        /// </summary>
        public ComponentName(Context pkg, Type cls) : this(pkg?.PackageName, cls.FullName) { }

        public string PackageName { get; }

        public string ClassName { get; }

        public string FlattenToString() => PackageName + "/" + ClassName;

        public override string ToString() => "ComponentInfo{" + FlattenToString() + "}";

        public override bool Equals(object obj) => obj is ComponentName c && c.PackageName == PackageName && c.ClassName == ClassName;

        public override int GetHashCode() => FlattenToString().GetHashCode();
    }
}

// Stand-in of Android.Views.Window and WindowManagerLayoutParams (Mono.Android): a window's size,
// gravity and offsets, which the window stack (DeviceHost, Dialog) uses to place the window.
using Android.Content;

namespace Android.Views
{
    public partial class Window : Java.Lang.Object
    {
        WindowManagerLayoutParams attributes = new WindowManagerLayoutParams();

        public Window(Context context) { Context = context; }

        public Context Context { get; }

        public WindowManagerLayoutParams Attributes
        {
            get => attributes;
            set => attributes = value ?? new WindowManagerLayoutParams();
        }

        public void SetLayout(int width, int height)
        {
            attributes.Width = width;
            attributes.Height = height;
        }

        public void SetGravity(GravityFlags gravity) => attributes.Gravity = gravity;
        public void SetSoftInputMode(SoftInput mode) => attributes.SoftInputMode = mode;
    }

    public partial class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(WrapContent, WrapContent) { }

        public int X { get; set; }
        public int Y { get; set; }
        public GravityFlags Gravity { get; set; }
        public SoftInput SoftInputMode { get; set; }
    }
}

namespace Android.Views.Animations
{
    /// <summary>Base of the view animations; the app names the namespace only.</summary>
    public abstract partial class Animation : Java.Lang.Object
    {
    }
}

namespace Android.Views.InputMethods
{
    /// <summary>The soft keyboard: the device has none, so hiding it does nothing.</summary>
    public partial class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;
    }

    [System.Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    [System.Flags]
    public enum ImeAction { ImeNull = 0, Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7 }
}

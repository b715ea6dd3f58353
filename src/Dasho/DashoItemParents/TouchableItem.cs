/*
 * Base view for the item hierarchy: a FrameLayout that tracks one touch gesture in raw screen
 * pixels and republishes it as OnDown, OnMove and OnUp. On down, it records the finger position
 * and the item's center on screen. On each move, it computes the step Dx/Dy from the last
 * position, raises OnMove, then stores the new position. init reads the status bar height, gives
 * the view a square start size of InitSizeDP in pixels, and attaches the touch handler. Subclasses
 * override AddToParent and RemoveFromParent to attach and detach parent-dependent state.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Dasho.DashoItemParents
{
    class TouchableItem : FrameLayout
    {
        public int StatusBarHeight { get; private set; }
        public float LastX { get; private set; }
        public float LastY { get; private set; }
        public float Dx { get; private set; }
        public float Dy { get; private set; }

        /// <summary>
        /// Shared by all instances and read only in init, so a change affects only items created
        /// afterwards.
        /// </summary>
        public static int InitSizeDP { get; set; } = 100;

        public double CenterX { get; protected set; }
        public double CenterY { get; protected set; }

        public event Action<object, View.TouchEventArgs> OnDown, OnMove, OnUp;

        public bool AllowLongPress { get; set; } = true;

        public TouchableItem(Context context) : base(context)
        {
            init(context);
        }
        public TouchableItem(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init(context);
        }
        public TouchableItem(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            init(context);
        }

        void init(Context context)
        {
            int result = 0;
            // Looks up the platform dimension by name; if it is not found, the height stays 0.
            int resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (resourceId > 0)
            {
                result = Resources.GetDimensionPixelSize(resourceId);
            }
            StatusBarHeight = result;

            int size = convertDpToPixel(InitSizeDP);
            // Sets a square start size with no gravity in the parent frame.
            LayoutParameters = new LayoutParams(size, size) { Gravity = GravityFlags.NoGravity };

            attachTouchEvent();
        }

        public virtual void RemoveFromParent(bool delete)
        {
            if (Parent != null && Parent is ViewGroup)
                (Parent as ViewGroup).RemoveView(this);
        }

        public virtual void AddToParent(ViewGroup parent)
        {
            // Does nothing if already in this parent. Otherwise it leaves the old parent first
            // with delete false, because a view can have only one parent and AddView fails if it
            // already has one.
            if (Parent == parent)
                return;

            if (Parent != null) RemoveFromParent(false);
            parent.AddView(this);
        }

        protected virtual void attachTouchEvent()
        {
            Touch += DashoItem_Touch;
        }
        ~TouchableItem()
        {
            Touch -= DashoItem_Touch;
        }
        protected void DashoItem_Touch(object sender, View.TouchEventArgs e)
        {
            // While AllowLongPress is true, which is the default, the event passes on unhandled
            // and nothing is tracked or raised. The switch runs only once AllowLongPress is false.
            if (AllowLongPress)
            {
                e.Handled = false;
                return;
            }

            switch (e.Event.Action)
            {
                default:
                    return;

                case MotionEventActions.Down:
                    editFocus();
                    // Raw coordinates are screen-based and truncated to whole pixels.
                    LastX = (int)e.Event.RawX;
                    LastY = (int)e.Event.RawY;
                    // Computes the center on screen: the item's offset plus the parent's offset
                    // plus half the size. The status bar height is added to Y to match RawY.
                    // Parent must be a View here.
                    CenterX = (GetX() + (Parent as View).GetX()) + Width / 2f;
                    CenterY = (GetY() + (Parent as View).GetY() + StatusBarHeight) + Height / 2f;
                    OnDown?.Invoke(sender, e);
                    break;

                case MotionEventActions.Move:
                    // Dx/Dy are set before OnMove and LastX/LastY after it, so handlers see the
                    // step from the previous event. Example: last 200, now 215 gives Dx 15.
                    Dx = (int)e.Event.RawX - LastX;
                    Dy = (int)e.Event.RawY - LastY;
                    OnMove?.Invoke(sender, e);
                    LastX = (int)e.Event.RawX;
                    LastY = (int)e.Event.RawY;
                    break;

                case MotionEventActions.Up:
                    LastX = (int)e.Event.RawX;
                    LastY = (int)e.Event.RawY;
                    OnUp?.Invoke(sender, e);
                    break;


            }
        }

        protected virtual void editFocus()
        {
            this.BringToFront();
        }


        /// <summary>
        /// Scales by DensityDpi / 160 and truncates: 100 dp at 480 dpi gives 300 px, and at 420 dpi
        /// gives 262 px.
        /// </summary>
        protected int convertDpToPixel(float dp)
        {
            DisplayMetrics metrics = this.Context.Resources.DisplayMetrics;
            float px = dp * ((int)metrics.DensityDpi / 160f);
            return (int)px;
        }
    }
}

// Stand-in of Android.Views.MotionEvent, GestureDetector and the Android.Views enums (Mono.Android).
using System;
using Android.Content;

namespace Android.Views
{
    public sealed partial class MotionEvent : Java.Lang.Object
    {
        float x, y;

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaState metaState)
            => new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y, RawX = x, RawY = y };

        public static MotionEvent Obtain(MotionEvent other) => (MotionEvent)other.MemberwiseClone();

        public MotionEventActions Action { get; set; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public float RawX { get; internal set; }
        public float RawY { get; internal set; }

        public float GetX() => x;
        public float GetY() => y;

        public void SetLocation(float x, float y) { this.x = x; this.y = y; }

        public override string ToString() => $"MotionEvent {{ action={Action}, x={x}, y={y} }}";
    }

    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        Mask = 255,
    }

    [Flags]
    public enum MetaState { None = 0 }

    /// <summary>Recognises tap, scroll, fling and long press from the events it is given.</summary>
    public partial class GestureDetector : Java.Lang.Object
    {
        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }

        const float MinFlingVelocity = 50f;
        readonly IOnGestureListener listener;
        MotionEvent down;
        float lastX, lastY;
        bool moved;

        public GestureDetector(Context context, IOnGestureListener listener) { this.listener = listener; }

        public bool OnTouchEvent(MotionEvent ev)
        {
            switch (ev.ActionMasked)
            {
                case MotionEventActions.Down:
                    down = MotionEvent.Obtain(ev);
                    lastX = ev.GetX();
                    lastY = ev.GetY();
                    moved = false;
                    return listener.OnDown(ev);
                case MotionEventActions.Move:
                    if (down == null) return false;
                    if (!moved && Math.Abs(ev.GetX() - down.GetX()) + Math.Abs(ev.GetY() - down.GetY()) <= View.TouchSlop) return false;
                    moved = true;
                    float dx = lastX - ev.GetX(), dy = lastY - ev.GetY();
                    lastX = ev.GetX();
                    lastY = ev.GetY();
                    return listener.OnScroll(down, ev, dx, dy);
                case MotionEventActions.Up:
                    if (down == null) return false;
                    var first = down;
                    down = null;
                    long held = ev.EventTime - first.EventTime;
                    if (!moved)
                    {
                        // A long press is reported only on release here, once a tap is ruled out,
                        // and OnShowPress is never called; Android raises both from timers while
                        // the finger is still down.
                        if (held < View.LongPressTimeout) return listener.OnSingleTapUp(ev);
                        listener.OnLongPress(first);
                        return false;
                    }
                    // Velocity here is the average over the whole gesture in pixels per second, so
                    // 300 px moved in 500 ms gives 600; Android measures the recent movement with
                    // a VelocityTracker.
                    float seconds = Math.Max(held, 1) / 1000f;
                    float vx = (ev.GetX() - first.GetX()) / seconds, vy = (ev.GetY() - first.GetY()) / seconds;
                    return (Math.Abs(vx) > MinFlingVelocity || Math.Abs(vy) > MinFlingVelocity) && listener.OnFling(first, ev, vx, vy);
                case MotionEventActions.Cancel:
                    down = null;
                    break;
            }
            return false;
        }
    }

    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        FillHorizontal = 7,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        FillVertical = 112,
        Fill = 119,
        Start = 8388611,
        End = 8388613,
    }

    public enum LayoutDirection { Ltr = 0, Rtl = 1, Inherit = 2, Locale = 3 }

    public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }

    public enum WindowFeatures { OptionsPanel = 0, NoTitle = 1, Progress = 2, LeftIcon = 3, RightIcon = 4, IndeterminateProgress = 5, ContextMenu = 6, CustomTitle = 7, ActionBar = 8 }

    [Flags]
    public enum SoftInput { StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, StateAlwaysVisible = 5, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48 }
}

/*
 * Wraps an Android View so callers work through one object: a few view properties are forwarded to
 * Control, and click and touch handlers are collected in private events that a single forwarding
 * handler per view event feeds. Clear undoes this setup: it resets direction and visibility,
 * unhooks the forwarders and drops every collected handler, so the wrapper can be set up again.
 * DashoTextView builds a TextView as its Control, and its Clear also restores the text, the text
 * size and the padding read from the first TextView it made. Control must be set before any
 * forwarded member is used.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Dasho.UIControlsWrappers
{
    public class DashoUIControl
    {
        /// <summary>
        /// The wrapped view. It is null until a subclass or caller sets Control, and every
        /// forwarding member dereferences it.
        /// </summary>
        private View control;
        /// <summary>
        /// Becomes true once Control_Click is subscribed to the view's Click, so repeated OnClick
        /// calls only add to ClickEvent and the view keeps a single subscription.
        /// </summary>
        private bool clickHandled;
        private bool touchHandled;

        public DashoUIControl()
        {

        }

        public bool InUse { get; set; }

        #region Android Equivalent

        public ViewStates Visibility
        {
            get => Control.Visibility;
            set => Control.Visibility = value;
        }

        public ViewGroup.LayoutParams LayoutParameters
        {
            get => Control.LayoutParameters;
            set => Control.LayoutParameters = value;
        }

        public LayoutDirection LayoutDirection
        {
            get => Control.LayoutDirection;
            set => Control.LayoutDirection = value;
        }

        public IViewParent Parent => Control.Parent;

        public Android.Content.Res.Resources Resources => Control.Resources;

        #endregion

        public View Control 
        { 
            get => control; 
            set => control = value; 
        }

        #region Touch and Click Event Handlers

        private event Action<object, EventArgs> ClickEvent;

        /// <summary>
        /// The first call hooks the view; later calls only add to ClickEvent. Three handlers still
        /// cost one view subscription, and they run on each click in the order they were added.
        /// </summary>
        public void OnClick(Action<object, EventArgs> click)
        {
            if (!clickHandled)
            {
                Control.Click += Control_Click;
                clickHandled = true;
            }

            ClickEvent += click;
        }

        /// <summary>
        /// This removes the handler only from ClickEvent; the view's forwarding subscription stays
        /// until Clear.
        /// </summary>
        public void RemoveClick(Action<object, EventArgs> click)
        {
            ClickEvent -= click;
        }

        private event Action<object, View.TouchEventArgs> TouchEvent;

        public void RemoveTouch(Action<object, View.TouchEventArgs> touch)
        {
            TouchEvent -= touch;
        }

        public void OnTouch(Action<object, View.TouchEventArgs> touch)
        {
            if (!touchHandled)
            {
                Control.Touch += Control_Touch;
                touchHandled = true;
            }

            TouchEvent += touch;
        }

        private void Control_Touch(object sender, View.TouchEventArgs e)
        {
            TouchEvent?.Invoke(sender, e);
        }

        private void Control_Click(object sender, EventArgs e)
        {
            ClickEvent?.Invoke(sender, e);
        }

        #endregion
        #region Methods

        public virtual void Clear()
        {
            LayoutDirection = LayoutDirection.Ltr;
            Visibility = ViewStates.Visible;

            Control.Click -= Control_Click;
            Control.Touch -= Control_Touch;

            // GetInvocationList returns a separate array, so each handler can be removed while
            // looping over it, and the event ends up null.
            if (ClickEvent != null)
            {
                foreach (Delegate h in ClickEvent.GetInvocationList())
                {
                    //remove it
                    ClickEvent -= (h as Action<object, EventArgs>);
                }
            }

            if (TouchEvent != null)
            {
                foreach (Delegate h in TouchEvent.GetInvocationList())
                {
                    //remove it
                    TouchEvent -= (h as Action<object, View.TouchEventArgs>);
                }
            }

            // These are reset so that the next OnClick or OnTouch subscribes the forwarders again
            // after the unsubscribe above.
            clickHandled = false;
            touchHandled = false;
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            Control.SetPadding(left, top, right, bottom);
        }

        public void Invalidate()
        {
            Control.Invalidate();
        }

        #endregion

        #region Helper Methods

        protected int convertDpToPixel(float dp)
        {
            Android.Util.DisplayMetrics metrics = Control.Context.Resources.DisplayMetrics;
            // The scale is dpi over 160. At 480 dpi it is 3.0, so 50 dp gives 150 px, and the int
            // cast drops any fraction.
            float multiplyer = (int)metrics.DensityDpi / 160f;

            return (int)(dp * multiplyer);
        }

        #endregion
    }

    class DashoTextView : DashoUIControl
    {
        /// <summary>
        /// These are static, so the defaults are read once per process, from the first
        /// DashoTextView built, before this class changes any padding.
        /// </summary>
        public static bool DefaultValuesSet { get; set; }
        public static int PaddingLeft { get; set; }
        public static int PaddingRight { get; set; }
        public static int PaddingTop { get; set; }
        public static int PaddingBottom { get; set; }

        public TextView TextView { get; set; }

        public DashoTextView(Context context)
        {
            TextView = new TextView(context);
            // Control must point at the TextView so that the base members and the padding read
            // below act on it.
            Control = TextView;
            TextSize = DashoMainSettings.SettingsLabelFontSize;

            if (!DefaultValuesSet)
            {
                DefaultValuesSet = true;
                PaddingLeft = Control.PaddingLeft;
                PaddingRight = Control.PaddingRight;
                PaddingTop = Control.PaddingTop;
                PaddingBottom = Control.PaddingBottom;
            }
        }

        public string Text
        {
            get => TextView.Text;
            set => TextView.Text = value;
        }

        public float TextSize
        {
            get => TextView.TextSize;
            set => TextView.TextSize = value;
        }

        public override void Clear()
        {
            base.Clear();
            Text = "";
            TextSize = DashoMainSettings.SettingsLabelFontSize;
            // This restores the padding captured from the first instance, not values read from
            // this view.
            SetPadding(PaddingLeft, PaddingTop, PaddingRight, PaddingBottom);
        }
    }
}

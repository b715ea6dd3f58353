/*
 * A scroll view that wraps a caller's content and shows it inside a Dialog it builds. SetView must
 * run before Open, Close or ResizeDialog reach a dialog: it pads the content, moves this scroll
 * view into a new dialog and hooks dismissal to reset IsOpen and PopupMenuOpen and raise OnClose.
 * It can close itself on rotation and keeps a keyed set of values the caller can update later.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Orientation = Android.Content.Res.Orientation;

namespace Dasho.Common
{
    internal class PopUp : ScrollView
    {
        private Dialog popUp;

        private Dictionary<string, Prop> ChangableValues = new Dictionary<string, Prop>();

        protected Context context;

        private View view;

        public int Padding { set; get; } = 10;

        public int Margin { set; get; } = 30;

        public bool PopupMenuOpen { private set; get; } = false;

        public bool CloseIfRotate { set; get; }

        public bool IsOpen { set; get; }

        public event Action OnClose;

        private Orientation orientation;

        public PopUp(Context context, bool closeIfRotate = false) : base(context)
        {
            this.CloseIfRotate = closeIfRotate;
            this.context = context;
            // Remembered so that a later configuration change can be recognised as a rotation.
            this.orientation = this.context.Resources.Configuration.Orientation;
        }

        /// <summary>
        /// Example: 10 dp at 480 dpi gives 10 * 3 = 30 px; DensityDpi is cast to int before the
        /// division by 160.
        /// </summary>
        protected int convertDpToPixel(float dp)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            int pixel = (int)(dp * ((int)metrics.DensityDpi / 160f));
            return pixel;
        }

        protected override void OnConfigurationChanged(Configuration newConfig)
        {
            // The stored orientation is updated only when closing, so with CloseIfRotate off it
            // keeps the value captured at construction.
            if (newConfig.Orientation != this.orientation)
            {
                if (CloseIfRotate)
                {
                    this.orientation = newConfig.Orientation;
                    this.Close();
                }
            }
            base.OnConfigurationChanged(newConfig);
        }

        public virtual void SetView(View view, string Title = "")
        {
            this.view = view;
            
            view.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            int padding = convertDpToPixel(Padding);
            view.SetPadding(padding, padding, padding, padding);
            ScrollView scrollView = this;
            // A second call takes the scroll view out of the first dialog before the new one shows it.
            (scrollView.Parent as ViewGroup)?.RemoveView(scrollView);
            scrollView.RemoveAllViews();
            scrollView.VerticalScrollBarEnabled = true;
            scrollView.AddView(view);

            popUp = new Dialog(context);
            // RequestWindowFeature has to run before SetContentView, which is why the title bar is
            // dropped here for an empty Title.
            if (Title == "")
            {
                popUp.RequestWindowFeature((int)WindowFeatures.NoTitle);
            }

            popUp.Window.SetSoftInputMode(SoftInput.AdjustResize);
            popUp.SetTitle(Title);
            popUp.SetContentView(scrollView);
            popUp.DismissEvent += (a, b) => { IsOpen = false; PopupMenuOpen = false; OnClose?.Invoke(); };
        }

        void View_Measure()
        {
            ResizeDialog();
        }

        public virtual void Open()
        {
            // IsOpen is set even when no dialog exists yet, while PopupMenuOpen becomes true only
            // once a dialog is shown.
            this.IsOpen = true;
            if (popUp != null)
            {
                popUp.Show();
                PopupMenuOpen = true;
            }
        }

        public virtual void Close()
        {
            this.IsOpen = false;
            if (popUp != null)
            {
                popUp.Dismiss();
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the key is already registered.
        /// </summary>
        public void AddChangableValue(String key, object obj, String prop)
        {
            Prop prp = new Prop(key, obj, prop);
            ChangableValues.Add(key, prp);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a key never passed to AddChangableValue.
        /// </summary>
        public void SetChangableValue(String key, object value)
        {
            ChangableValues[key].SetValue(value);
        }

        /// <summary>
        /// Needs SetView first, since it works on the dialog window. Example: a 1080 x 1920 display
        /// with Margin 30 dp at 160 dpi gives a 1020 x 1860 window placed 30 px from the top-left
        /// corner.
        /// </summary>
        public void ResizeDialog()
        {
            int Margin = convertDpToPixel(this.Margin);
            popUp.Window.SetGravity(GravityFlags.Left | GravityFlags.Top);

            WindowManagerLayoutParams Params = popUp.Window.Attributes;
            Params.X = Margin;
            Params.Y = Margin;
            popUp.Window.Attributes = Params;

            Point Size = getDisplayDimensions(context);
            int width = Size.X - Margin - Margin;
            int height = Size.Y - Margin - Margin;
            popUp.Window.SetLayout(width, height);
        }

        public static Point getDisplayDimensions(Context context)
        {
            var displayMetrics = context.Resources.DisplayMetrics;
            var widthInPixels = displayMetrics.WidthPixels;
            var heightInPixels = displayMetrics.HeightPixels;
            return new Point(widthInPixels, heightInPixels);
        }

    }
}

/*
 * Gives an item its main layout and an overlay with the edit-mode handles. The main layout is
 * child 0 and the overlay child 1, so items added to a container later stack above both (and
 * SendViewToBack re-adds at index 2). The overlay draws the border while ShowBorder is on and
 * holds the handle buttons, which start hidden: the subclasses show them through their Scalable,
 * Rotatable, ... setters. While the item is being edited (AllowLongPress off), touches on the main
 * layout are passed on to the item's own touch handling, with the main layout as sender, so it can
 * be dragged; a touch that moved is eaten, so the drag does not end as a tap on the main layout.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Dasho.Common;

namespace Dasho.DashoItemParents
{
    class ControllableItem : TouchableItem
    {
        FrameLayout main;
        DrawArea controls;
        List<RoundedImageView> buttons = new List<RoundedImageView>();
        bool moved;

        /// <summary>
        /// Raw screen position of the last touch event on a handle; a handle's move callback reads
        /// the previous position here before it is updated.
        /// </summary>
        public float BTLastX { get; private set; }
        public float BTLastY { get; private set; }

        /// <summary>
        /// Pixels by which the main layout is inset in the item; X and Y subtract it, so the main
        /// layout stays where they put it.
        /// </summary>
        public int ControlsMargin { get; set; }

        public int ButtonSizeDp { get; set; } = 48;

        bool showBorder;
        public bool ShowBorder
        {
            get { return showBorder; }
            set
            {
                showBorder = value;
                controls?.Invalidate();
            }
        }

        public ControllableItem(Context context) : base(context)
        {
            Init(context);
        }
        public ControllableItem(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }
        public ControllableItem(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(context);
        }

        protected virtual void Init(Context context)
        {
            if (controls != null)
                return;

            var mainView = getMain();
            mainView.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            mainView.Touch += Main_Touch;
            AddView(mainView, 0);

            controls = new DrawArea(context, drawBorder);
            controls.LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            AddView(controls, 1);
        }

        protected virtual FrameLayout getMain()
        {
            if (main == null)
                main = new FrameLayout(Context);
            return main;
        }

        protected void setControlsMargin(int margin)
        {
            ControlsMargin = margin;
            var lp = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            lp.SetMargins(margin, margin, margin, margin);
            getMain().LayoutParameters = lp;
        }

        /// <summary>
        /// Adds a handle at the given corner or side. It takes the whole touch: on Down the item's
        /// centre is measured (the rotate and scale handles work around it), BTLastX/Y follow the
        /// finger after each callback.
        /// </summary>
        protected void addButton(RoundedImageView button, GravityFlags gravity, Action<View.TouchEventArgs> onMove,
            Action<View.TouchEventArgs> onDown = null, Action<View.TouchEventArgs> onUp = null, Action<EventArgs> onClick = null, int paddingDp = 4)
        {
            placeButton(button, gravity, paddingDp);
            button.OnTouch((sender, e) =>
            {
                switch (e.Event.Action)
                {
                    case MotionEventActions.Down:
                        CenterX = (GetX() + (Parent as View).GetX()) + Width / 2f;
                        CenterY = (GetY() + (Parent as View).GetY() + StatusBarHeight) + Height / 2f;
                        BTLastX = e.Event.RawX;
                        BTLastY = e.Event.RawY;
                        onDown?.Invoke(e);
                        break;
                    case MotionEventActions.Move:
                        onMove?.Invoke(e);
                        BTLastX = e.Event.RawX;
                        BTLastY = e.Event.RawY;
                        break;
                    case MotionEventActions.Up:
                        onUp?.Invoke(e);
                        break;
                }
                e.Handled = true;
            });
            if (onClick != null)
                button.OnClick((sender, e) => onClick(e));
        }

        protected void addButtonClick(RoundedImageView button, GravityFlags gravity, Action<EventArgs> onClick)
        {
            placeButton(button, gravity, 4);
            button.OnClick((sender, e) => onClick(e));
        }

        /// <summary>
        /// Also called from finalizers, so it never throws.
        /// </summary>
        protected void removeButton(View button)
        {
            try
            {
                buttons.RemoveAll(b => b.ImageView == button);
                if (button?.Parent is ViewGroup parent)
                    parent.RemoveView(button);
            }
            catch (Exception)
            {
            }
        }

        void placeButton(RoundedImageView button, GravityFlags gravity, int paddingDp)
        {
            int size = convertDpToPixel(ButtonSizeDp);
            int padding = convertDpToPixel(paddingDp);
            button.LayoutParameters = new LayoutParams(size, size) { Gravity = gravity };
            button.SetPadding(padding, padding, padding, padding);
            button.BorderWidth = 0;
            button.BackgroundColor = Color.Argb(160, 0, 0, 0);
            button.RoundHorizontal = size / 2;
            button.RoundVertical = size / 2;
            button.Visibility = ViewStates.Invisible;
            buttons.Add(button);
            controls.AddView(button.ImageView);
        }

        private void drawBorder(Canvas canvas, DrawArea area)
        {
            if (!ShowBorder)
                return;
            var paint = new Paint();
            paint.AntiAlias = true;
            paint.Color = Color.Yellow;
            paint.StrokeWidth = convertDpToPixel(2);
            paint.SetStyle(Paint.Style.Stroke);
            canvas.DrawRect(ControlsMargin, ControlsMargin, area.Width - ControlsMargin, area.Height - ControlsMargin, paint);
        }

        private void Main_Touch(object sender, View.TouchEventArgs e)
        {
            if (AllowLongPress)
            {
                e.Handled = false;
                return;
            }
            if (e.Event.Action == MotionEventActions.Down)
                moved = false;

            DashoItem_Touch(sender, e);

            if (e.Event.Action == MotionEventActions.Move && (Dx != 0 || Dy != 0))
                moved = true;
            e.Handled = moved;
        }
    }
}

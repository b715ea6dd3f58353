/*
 * Lets the user rotate an item by dragging a button at its bottom-left corner around the item's
 * center. On touch down, the handler records the angle from the center to the finger and the
 * item's current Rotation. On each move, it sets the rotation to that start value plus how far the
 * finger's angle has turned since, then calls OnRotating for subclasses. CenterX and CenterY are
 * compared with RawX/RawY, so they must be in screen coordinates.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Dasho.Common;

namespace Dasho.DashoItemParents
{
    class RotatableItem : DeletableItem
    {
        RoundedImageView button;

        bool rotatable;
        public bool Rotatable
        {
            get { return rotatable; }
            set
            {
                rotatable = value;
                button.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        public bool AllowRotateOutsideScreen { get; set; } = true;

        public float Angle
        {
            get { return this.Rotation; }
            set { this.Rotation = value; }
        }

        public int RotateImageResource
        {
            set { button.SetImageResource(value); }
        }

        float initTouchAngle;
        float initAngle;

        public RotatableItem(Context context) : base(context)
        {
            init(context);
        }
        public RotatableItem(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init(context);
        }
        public RotatableItem(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            init(context);
        }

        void init(Context context)
        {
            button = new RoundedImageView(context);
            addButton(button, GravityFlags.Left | GravityFlags.Bottom, Button_OnMove, Button_OnDown, null, null, 2);
        }
        ~RotatableItem()
        {
            removeButton(button.ImageView);
        }

        private void Button_OnDown(View.TouchEventArgs e)
        {
            var evt = e.Event;
            // Gives the angle in degrees from the center to the finger, in the range -180 to 180
            // from Atan2. Screen y grows downward, so the angle increases clockwise.
            initTouchAngle = (float)(Math.Atan2(evt.RawY - CenterY, evt.RawX - CenterX) * 180 / Math.PI);
            initAngle = Angle;
        }

        private void Button_OnMove(View.TouchEventArgs e)
        {
            var evt = e.Event;
            float touchAngle = (float)(Math.Atan2(evt.RawY - CenterY, evt.RawX - CenterX) * 180 / Math.PI);

            // Example: down at 10° with Angle 30, finger now at 100°, gives Angle 30 + 100 - 10 =
            // 120. Crossing the ±180 boundary shifts the difference by 360, which looks the same
            // on screen.
            Angle = initAngle + touchAngle - initTouchAngle;
            OnRotating();
            PostInvalidate();
            RequestLayout();
        }

        /// <summary>
        /// Called after each rotation step so subclasses can react; empty here.
        /// </summary>
        protected virtual void OnRotating() { }
    }
}

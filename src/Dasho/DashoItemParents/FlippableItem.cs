/*
 * Adds a mirror toggle. A button at the top-left corner flips the item's main view around its
 * vertical axis by switching its RotationY between 0 and -180 degrees. Flip, IsFlip and the button
 * all work on getMain(); while it returns null they do nothing or report false. The button is
 * created in Init, so Flippable and FlipImageResource can only be used after construction.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Dasho.Common;

namespace Dasho.DashoItemParents
{
    class FlippableItem : RotatableItem
    {
        RoundedImageView button;

        bool flippable;
        public bool Flippable
        {
            get { return flippable; }
            set
            {
                flippable = value;
                button.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        public int FlipImageResource
        {
            set { button.SetImageResource(value); }
        }

        public bool Flip
        {
            // Only a RotationY of exactly -180 counts as flipped; any other value reads as not
            // flipped.
            get { return (getMain() != null) && (getMain().RotationY == -180); }
            set
            {
                if (getMain() != null)
                    getMain().RotationY = value ? -180 : 0;
            }
        }

        public FlippableItem(Context context) : base(context)
        {
            Init(context);
        }
        public FlippableItem(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }
        public FlippableItem(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(context);
        }

        void Init(Context context)
        {
            button = new RoundedImageView(context);
            addButtonClick(button, GravityFlags.Top | GravityFlags.Left, Button_OnClick);
        }
        ~FlippableItem()
        {
            removeButton(button.ImageView);
        }

        private void Button_OnClick(System.EventArgs e)
        {
            if (getMain() == null)
                return;
            View v = getMain();
            if (v == null)
                return;
            // Toggles: -180 goes to 0, and any other value, not just 0, goes to -180.
            v.RotationY = v.RotationY == -180 ? 0 : -180;
            v.Invalidate();
            // Invalidate redraws the rotated child, and RequestLayout asks for a new layout pass
            // of this item.
            RequestLayout();
        }

        public bool IsFlip()
        {
            return (getMain() != null) && (getMain().RotationY == -180);
        }
    }
}

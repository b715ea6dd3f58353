/*
 * Adds a delete control to a draggable, scalable item. A rounded image button sits at the item's
 * top-right corner, and clicking it removes the item from its parent with the delete flag set.
 * Deletable shows or hides the button and DeleteImageResource sets its picture; both need Init to
 * have created the button first.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Dasho.Common;
using System;

namespace Dasho.DashoItemParents
{
    class DeletableItem : DraggableItem
    {
        RoundedImageView button;

        bool deletable;
        public bool Deletable
        {
            get { return deletable; }
            set
            {
                deletable = value;
                // Uses Invisible rather than Gone, so a hidden button keeps its place in the
                // layout.
                button.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        public int DeleteImageResource
        {
            set { button.SetImageResource(value); }
        }

        public DeletableItem(Context context) : base(context)
        {
            Init(context);
        }
        public DeletableItem(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }
        public DeletableItem(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(context);
        }

        void Init(Context context)
        {
            button = new RoundedImageView(context);
            addButtonClick(button, GravityFlags.Top | GravityFlags.Right, Button_OnClick);
        }
        ~DeletableItem()
        {
            removeButton(button.ImageView);
        }

        /// <summary>
        /// The call runs through the override chain: DraggableItem and ScalableItem clean their
        /// parent-linked lengths before the view is removed. Passing true marks this as a delete,
        /// unlike the false that AddToParent passes when it moves an item.
        /// </summary>
        private void Button_OnClick(System.EventArgs e)
        {
            RemoveFromParent(true);
        }
    }
}

/*
 * Lets the user move an item by dragging it. The position is held as two Length values, X and Y,
 * and a change to either moves the view. Init subscribes to TouchableItem's OnMove event. Each
 * move adds the touch step Dx/Dy to the position, clamps it to the parent if needed, and writes it
 * back through SetFromPixel, which fires OnChange and so SetX/SetY. When the item joins another
 * ScalableItem, X and Y are tied to that parent's W and H, and the ties are removed before the
 * item leaves it.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Dasho.Common;
using Java.Interop;

namespace Dasho.DashoItemParents
{
    class DraggableItem : ScalableItem
    {
        public bool Draggable { get; set; }
        public bool AllowDragOutsideScreen { get; set; } = true;

        static string INITIAL_X = "0d";
        static string INITIAL_Y = "0d";

        public Length X { get; set; }
        public Length Y { get; set; }

        public DraggableItem(Context context) : base(context)
        {
            Init(context);
        }
        public DraggableItem(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }
        public DraggableItem(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(context);
        }

        public override void AddToParent(ViewGroup parent)
        {
            base.AddToParent(parent);
            if (parent as ScalableItem != null)
            {
                X.AddPercentOfWH((parent as ScalableItem).W, (parent as ScalableItem).H);
                Y.AddPercentOfHW((parent as ScalableItem).H, (parent as ScalableItem).W);
            }
            // Runs on every add after the parent ties are made, so an item moved to a new parent
            // starts again at the initial position.
            X.Set(INITIAL_X);
            Y.Set(INITIAL_Y);
        }

        public override void RemoveFromParent(bool delete)
        {
            // Cleaning must come before the base removal: once the view is removed, Parent no
            // longer refers to the ScalableItem and this check would fail.
            if (Parent as ScalableItem != null)
            {
                X.Clean();
                Y.Clean();
            }
            base.RemoveFromParent(delete);
        }

        void Init(Context context)
        {
            X = new Length(context, "0p");
            // The view's left edge sits ControlsMargin pixels before X; the clamp in
            // DraggableItem_OnMove uses the same offset.
            X.OnChange += (n) => { SetX(n.Get("p") - ControlsMargin); };

            Y = new Length(context, "0p");
            Y.OnChange += (n) => { SetY(n.Get("p") - ControlsMargin); };

            OnMove += DraggableItem_OnMove;
        }
        ~DraggableItem()
        {
            OnMove -= DraggableItem_OnMove;
        }

        private void DraggableItem_OnMove(object sender, View.TouchEventArgs e)
        {
            if (!Draggable)
                return;

            View dv = sender as View;
            View pv = Parent as View;
            float X1, X2, Y1, Y2;

            // Dx and Dy are the raw-pixel change since the previous move event. TouchableItem sets
            // them just before it raises OnMove.
            X1 = (float)X + Dx;
            X2 = X1 + dv.Width;

            Y1 = (float)Y + Dy;
            Y2 = Y1 + dv.Height;

            // Clamp example: parent 500 px wide, view 120 px wide, ControlsMargin 10. An X1 below
            // -10 becomes -10, and an X1 above 390 (so X2 - 10 > 500) becomes 500 + 10 - 120 =
            // 390.
            if (!AllowDragOutsideScreen)
            {
                if (X1 < -ControlsMargin)
                    X1 = -ControlsMargin;
                if (X2 - ControlsMargin > pv.Width)
                    X1 = pv.Width + ControlsMargin - dv.Width;

                if (Y1 < -ControlsMargin)
                    Y1 = -ControlsMargin;
                if (Y2 - ControlsMargin > pv.Height)
                    Y1 = pv.Height + ControlsMargin - dv.Height;
            }

            X.SetFromPixel(X1);
            Y.SetFromPixel(Y1);
        }
    }
}

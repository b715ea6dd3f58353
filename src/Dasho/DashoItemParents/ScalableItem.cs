/*
 * Gives an item a resizable size, held as Length values W and H whose changes write straight into
 * the view's LayoutParameters width and height. A button at the bottom-right corner does the
 * resizing: each move compares the finger's step with the line from the item's center, then grows
 * or shrinks both sides by the same pixel amount. When the item is added to another ScalableItem,
 * W and H are tied to the parent's W and H and then set to the initial size. The ties are cleaned
 * before the item leaves that parent. OnScaling lets subclasses react to each step.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Dasho.Common;

namespace Dasho.DashoItemParents
{
    class ScalableItem : ControllableItem
    {
        RoundedImageView button;

        bool scalable;
        public bool Scalable
        {
            get { return scalable; }
            set
            {
                scalable = value;
                button.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
            }
        }
        public bool AllowScaleOutsideScreen { get; set; } = true;

        static string INITIAL_WIDTH = "100d";
        static string INITIAL_HEIGHT = "100d";

        public Length W { get; set; }
        public Length H { get; set; }

        public int ScaleImageResource
        {
            set { button.SetImageResource(value); }
        }

        public ScalableItem(Context context) : base(context)
        {
            init(context);
        }
        public ScalableItem(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init(context);
        }
        public ScalableItem(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            init(context);
        }

        void init(Context context)
        {
            W = new Length(context, "0p");
            // Assigning LayoutParameters back to itself makes the view apply the changed size;
            // editing the object alone does not trigger a new layout. TouchableItem's init sets
            // LayoutParameters before this lambda can run.
            W.OnChange += (n) => { LayoutParameters.Width = (int)n.Get("p"); LayoutParameters = LayoutParameters; };

            H = new Length(context, "0p");
            H.OnChange += (n) => { LayoutParameters.Height = (int)n.Get("p"); LayoutParameters = LayoutParameters; };

            button = new RoundedImageView(context);
            addButton(button, GravityFlags.Bottom | GravityFlags.Right, Button_OnMove);
        }
        ~ScalableItem()
        {
            removeButton(button.ImageView);
        }

        public override void AddToParent(ViewGroup parent)
        {
            base.AddToParent(parent);
            if (parent as ScalableItem != null)
            {
                W.AddPercentOfWH((parent as ScalableItem).W, (parent as ScalableItem).H);
                H.AddPercentOfHW((parent as ScalableItem).H, (parent as ScalableItem).W);
            }
            // Runs on every add, so re-adding an item resets its size to the initial value.
            W.Set(INITIAL_WIDTH);
            H.Set(INITIAL_HEIGHT);
        }

        public override void RemoveFromParent(bool delete)
        {
            // Cleans up before the base removal, while Parent still refers to the ScalableItem the
            // ties were made with.
            if (Parent as ScalableItem != null)
            {
                W.Clean();
                H.Clean();
            }
            base.RemoveFromParent(delete);
        }

        private void Button_OnMove(View.TouchEventArgs e)
        {
            var evt = e.Event;
            // Computes two directions in radians from Atan2: this step's direction from the
            // previous point BTLastX/BTLastY, and the direction from the center to that previous
            // point.
            var moveDirection = Math.Atan2(evt.RawY - BTLastY, evt.RawX - BTLastX);
            var radiusDirection = Math.Atan2(BTLastY - CenterY, BTLastX - CenterX);
            // Only steps within 25° of the radius direction, outward or inward, change the size;
            // sideways drags leave it unchanged.
            double angle = Math.Abs(moveDirection - radiusDirection) * 180 / Math.PI;

            double lastDistance = getLength(CenterX, CenterY, BTLastX, BTLastY);
            double newDistance = getLength(CenterX, CenterY, evt.RawX, evt.RawY);

            // Growing: the distance from the center increased. Example: previous point (100, 100),
            // new point (110, 104) along the radius gives dx 10, dy 4, d = 10, so W and H each
            // grow by 10 px.
            if (newDistance > lastDistance)
                if (angle < 25 || Math.Abs(angle - 180) < 25)
                {
                    double dx = Math.Abs(evt.RawX - BTLastX);
                    double dy = Math.Abs(evt.RawY - BTLastY);
                    double d = Math.Max(dx, dy);
                    d = Math.Round(d);

                    W.SetFromPixel((int)W + (int)d);
                    H.SetFromPixel((int)H + (int)d);
                    OnScaling(true);
                }

            // Shrinking uses the same step size but keeps each side at least 1 px. When the
            // distance is unchanged, neither branch runs.
            if (newDistance < lastDistance)
                if (angle < 25 || Math.Abs(angle - 180) < 25)
                {
                    double dx = Math.Abs(evt.RawX - BTLastX);
                    double dy = Math.Abs(evt.RawY - BTLastY);
                    double d = Math.Max(dx, dy);
                    d = Math.Round(d);

                    W.SetFromPixel(Math.Max((int)W - (int)d, 1));
                    H.SetFromPixel(Math.Max((int)H - (int)d, 1));
                    OnScaling(false);
                }

            // Redraw and re-layout run after every move event, even when the size did not change.
            PostInvalidate();
            RequestLayout();
        }

        double getLength(double x1, double y1, double x2, double y2)
        {
            return Math.Sqrt(Math.Pow(y2 - y1, 2) + Math.Pow(x2 - x1, 2));
        }

        protected virtual void OnScaling(bool scaleUp) { }
    }
}

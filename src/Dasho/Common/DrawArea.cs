/*
 * A FrameLayout that passes its canvas to every Draw subscriber on each draw pass, and turns
 * percentages of its current width or height into pixels.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Dasho.UIControlsWrappers;

namespace Dasho.Common
{
    internal class DrawArea : FrameLayout
    {
        public event Action<Canvas, DrawArea> Draw;

        public DrawArea(Context context, Action<Canvas, DrawArea> draw = null)
            : base(context)
        {
            // A ViewGroup skips OnDraw by default, so clearing this flag is what makes OnDraw, and
            // with it Draw, run at all.
            SetWillNotDraw(false);
            
            if (draw != null)
            {
                Draw += draw;
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            if (Draw != null)
            {
                Draw(canvas, this);
            }
        }
       
        public float AbsoluteH(float percent)
        {
            // Example: width 800 and percent 25 give 200; before layout Width is 0, so every
            // percentage gives 0.
            return (this.Width * percent) / 100;
        }

        public float AbsoluteV(float percent)
        {
            return (this.Height * percent) / 100;
        }

       
    }
}

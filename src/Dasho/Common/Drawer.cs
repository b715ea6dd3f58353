/*
 * Base for items painted onto an Android Canvas, with CenterX and CenterY Lengths built from the
 * same context. Each Draw overload skips invisible items and otherwise runs the subclass's draw
 * between Save and Restore.
 */
using Android.Content;
using Android.Graphics;

namespace Dasho.Common
{
    abstract class Drawer
    {
        public Length CenterX { get; set; }
        public Length CenterY { get; set; }
        public bool Visible { get; set; } = true;

        protected Context context;
        public Drawer(Context context)
        {
            this.context = context;
            CenterX = new Length(context);
            CenterY = new Length(context);
        }
        public void Draw(Canvas canvas)
        {
            if (!Visible)
                return;
            // Restoring afterwards keeps the subclass's transforms and clips off later drawing on
            // this canvas.
            canvas.Save();
            draw(canvas);
            canvas.Restore();
        }
        public void Draw(Canvas canvas, double value)
        {
            if (!Visible)
                return;
            canvas.Save();
            draw(canvas, value);
            canvas.Restore();
        }
        protected abstract void draw(Canvas canvas);

        protected virtual void draw(Canvas canvas, double value)
        {

        }
        public abstract void Clean();
    }
}

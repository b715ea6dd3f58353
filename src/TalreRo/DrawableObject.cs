using System;
using Android.Graphics;

namespace TalreRo
{
    /// <summary>
    /// One drawing step of the static layer (the parts of an item that only change when the layout
    /// does). MainView runs the steps by ascending order onto the cached static layer; the item
    /// shadows use -1 so they lie under every item.
    /// </summary>
    public class DrawableObject
    {
        public Action<Canvas> draw;
        public int order;

        public DrawableObject(Action<Canvas> draw, int order = 0)
        {
            this.draw = draw;
            this.order = order;
        }

        public void Draw(Canvas canvas)
        {
            draw(canvas);
        }
    }
}

/*
 * Custom view that draws a fixed bitmap at its top-left corner and treats a press that starts
 * inside the bitmap's bounds as a click.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;

public class LockScreenButtonView : View
{
    private Bitmap _bitmap;
    private Rect _bitmapRect;

    public LockScreenButtonView(Context context) : base(context)
    {
        // Load the button graphic
        _bitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.enable_voice);
        // The hit area and the drawn area share this rect, anchored at 0,0 with the bitmap's own
        // pixel size.
        _bitmapRect = new Rect(0, 0, _bitmap.Width, _bitmap.Height);
    }

    protected override void OnDraw(Canvas canvas)
    {
        base.OnDraw(canvas);
        // Draw the button graphic
        canvas.DrawBitmap(_bitmap, null, _bitmapRect, null);
    }

    public override bool OnTouchEvent(MotionEvent e)
    {
        // Only a Down action inside the rect is consumed; all other touches go to the base View.
        if (e.Action == MotionEventActions.Down && _bitmapRect.Contains((int)e.GetX(), (int)e.GetY()))
        {
            HandleClick();
            return true;
        }
        return base.OnTouchEvent(e);
    }

    private void HandleClick()
    {
    }
}

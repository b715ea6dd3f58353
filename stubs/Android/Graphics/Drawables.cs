// Stand-in of Android.Graphics.Drawables and .Shapes (Mono.Android): drawables that paint themselves
// into their bounds on a Canvas.
using SkiaSharp;

namespace Android.Graphics.Drawables
{
    public abstract partial class Drawable : Java.Lang.Object
    {
        /// <summary>Where Draw paints, in the canvas's coordinates.</summary>
        public Rect Bounds { get; } = new Rect();

        /// <summary>The natural width in pixels, -1 when it has none (it fills any bounds).</summary>
        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        /// <summary>
        /// In this stub the call only stores the new edges. Android's SetBounds, when the bounds
        /// change, also invalidates the drawable and calls OnBoundsChange.
        /// </summary>
        public void SetBounds(int left, int top, int right, int bottom) => Bounds.Set(left, top, right, bottom);

        public abstract void Draw(Canvas canvas);
    }

    public partial class BitmapDrawable : Drawable
    {
        /// <summary>
        /// The resources argument is ignored here, so the intrinsic size is the bitmap's pixel
        /// size. Android uses res to scale that size from the bitmap's density to the screen's
        /// density.
        /// </summary>
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        public override int IntrinsicWidth => Bitmap?.Width ?? -1;

        public override int IntrinsicHeight => Bitmap?.Height ?? -1;

        /// <summary>Draws the whole bitmap scaled into the bounds.</summary>
        public override void Draw(Canvas canvas)
        {
            if (Bitmap != null)
            {
                canvas.DrawBitmap(Bitmap, null, Bounds, new Paint { AntiAlias = true });
            }
        }
    }

    public partial class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        public override void Draw(Canvas canvas)
        {
            using (var paint = new SKPaint { Color = new SKColor((uint)Color.ToArgb()) })
            {
                canvas.SkCanvas.DrawRect(Bounds.ToSKRect(), paint);
            }
        }
    }

    /// <summary>A rectangle with a fill colour, rounded corners and a border.</summary>
    public partial class GradientDrawable : Drawable
    {
        private int color;
        private float cornerRadius;
        private int strokeWidth;
        private int strokeColor;

        public GradientDrawable() { }

        public void SetColor(int argb) => color = argb;

        public void SetCornerRadius(float radius) => cornerRadius = radius;

        public void SetStroke(int width, int color)
        {
            strokeWidth = width;
            strokeColor = color;
        }

        public override void Draw(Canvas canvas)
        {
            SKRect rect = Bounds.ToSKRect();
            using (var paint = new SKPaint { IsAntialias = true, Color = new SKColor((uint)color) })
            {
                canvas.SkCanvas.DrawRoundRect(rect, cornerRadius, cornerRadius, paint);
                if (strokeWidth > 0)
                {
                    paint.Style = SKPaintStyle.Stroke;
                    paint.StrokeWidth = strokeWidth;
                    paint.Color = new SKColor((uint)strokeColor);
                    rect.Inflate(-strokeWidth / 2f, -strokeWidth / 2f);
                    canvas.SkCanvas.DrawRoundRect(rect, cornerRadius, cornerRadius, paint);
                }
            }
        }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public abstract partial class Shape : Java.Lang.Object
    {
    }
}

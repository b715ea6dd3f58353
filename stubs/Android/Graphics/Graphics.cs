// Stand-in of the core Android.Graphics types (Mono.Android): Canvas, Paint, Path and Typeface,
// handing on to SkiaSharp (SKCanvas, SKPaint with SKFont, SKPath, SKTypeface).
using System.Collections.Generic;
using SkiaSharp;

namespace Android.Graphics
{
    public partial class Canvas : Java.Lang.Object
    {
        private readonly int width;
        private readonly int height;

        /// <summary>Draws into the pixels of the bitmap.</summary>
        public Canvas(Bitmap bitmap)
        {
            SkCanvas = new SKCanvas(bitmap.SkBitmap);
            width = bitmap.Width;
            height = bitmap.Height;
        }

        /// <summary>Wraps a Skia canvas (the device's screen); its size is the canvas's clip at this point.</summary>
        public Canvas(SKCanvas canvas)
        {
            SkCanvas = canvas;
            SKRectI bounds = canvas.DeviceClipBounds;
            width = bounds.Width;
            height = bounds.Height;
        }

        public SKCanvas SkCanvas { get; protected set; }

        public virtual int Width => width;

        public virtual int Height => height;

        public int Save() => SkCanvas.Save();

        public void Restore() => SkCanvas.Restore();

        public void Translate(float dx, float dy) => SkCanvas.Translate(dx, dy);

        public void Rotate(float degrees) => SkCanvas.RotateDegrees(degrees);

        public bool ClipPath(Path path)
        {
            SkCanvas.ClipPath(path.SkPath, SKClipOperation.Intersect, true);
            return !SkCanvas.LocalClipBounds.IsEmpty;
        }

        public void DrawRect(RectF rect, Paint paint) => SkCanvas.DrawRect(rect.ToSKRect(), paint.SkPaint);

        public void DrawRect(float left, float top, float right, float bottom, Paint paint) =>
            SkCanvas.DrawRect(new SKRect(left, top, right, bottom), paint.SkPaint);

        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) =>
            SkCanvas.DrawRoundRect(rect.ToSKRect(), rx, ry, paint.SkPaint);

        public void DrawOval(RectF oval, Paint paint) => SkCanvas.DrawOval(oval.ToSKRect(), paint.SkPaint);

        public void DrawCircle(float cx, float cy, float radius, Paint paint) => SkCanvas.DrawCircle(cx, cy, radius, paint.SkPaint);

        public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint) =>
            SkCanvas.DrawArc(oval.ToSKRect(), startAngle, sweepAngle, useCenter, paint.SkPaint);

        public void DrawArc(float left, float top, float right, float bottom, float startAngle, float sweepAngle, bool useCenter, Paint paint) =>
            SkCanvas.DrawArc(new SKRect(left, top, right, bottom), startAngle, sweepAngle, useCenter, paint.SkPaint);

        public void DrawPath(Path path, Paint paint) => SkCanvas.DrawPath(path.SkPath, paint.SkPaint);

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) =>
            SkCanvas.DrawLine(startX, startY, stopX, stopY, paint.SkPaint);

        /// <summary>Each four values are one segment (x0, y0, x1, y1); lines are always stroked.</summary>
        public void DrawLines(float[] pts, Paint paint)
        {
            var points = new SKPoint[pts.Length / 4 * 2];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new SKPoint(pts[i * 2], pts[i * 2 + 1]);
            }
            SkCanvas.DrawPoints(SKPointMode.Lines, points, paint.SkPaint);
        }

        /// <summary>Draws text with its baseline at y; x is the left, centre or right end as the paint's TextAlign says.</summary>
        public void DrawText(string text, float x, float y, Paint paint)
        {
            using (SKFont font = paint.CreateFont())
            {
                // Null text draws nothing in this stub. Android throws a NullPointerException for
                // null text.
                SkCanvas.DrawText(text ?? "", x, y, paint.SkTextAlign, font, paint.SkPaint);
            }
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) =>
            SkCanvas.DrawBitmap(bitmap.SkBitmap, left, top, Paint.Sampling(paint), paint?.SkPaint);

        /// <summary>Draws the src part of the bitmap (all of it when null) scaled into dst.</summary>
        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
            SKRect source = src == null ? new SKRect(0, 0, bitmap.Width, bitmap.Height) : src.ToSKRect();
            SKRect dest = dst.ToSKRect();
            using (SKImage image = SKImage.FromBitmap(bitmap.SkBitmap))
            {
                SkCanvas.DrawImage(image, source, dest, Paint.Sampling(paint), paint?.SkPaint);
            }
        }
    }

    public partial class Paint : Java.Lang.Object
    {
        public enum Style { Fill, Stroke, FillAndStroke }

        public enum Align { Left, Center, Right }

        public enum Cap { Butt, Round, Square }

        public enum Join { Miter, Round, Bevel }

        internal readonly SKPaint SkPaint = new SKPaint { Color = SKColors.Black };
        private Typeface typeface;
        private float textSize = 12f;

        public Paint() { }

        public Color Color
        {
            get => new Color((int)(uint)SkPaint.Color);
            set => SkPaint.Color = new SKColor((uint)value.ToArgb());
        }

        public int Alpha
        {
            get => SkPaint.Color.Alpha;
            set => SkPaint.Color = SkPaint.Color.WithAlpha((byte)System.Math.Clamp(value, 0, 255));
        }

        public bool AntiAlias
        {
            get => SkPaint.IsAntialias;
            set => SkPaint.IsAntialias = value;
        }

        public bool Dither
        {
            get => SkPaint.IsDither;
            set => SkPaint.IsDither = value;
        }

        public float StrokeWidth
        {
            get => SkPaint.StrokeWidth;
            set => SkPaint.StrokeWidth = value;
        }

        public float TextSize
        {
            get => textSize;
            set => textSize = value;
        }

        public Align TextAlign { get; set; } = Align.Left;

        public Cap StrokeCap
        {
            get => (Cap)SkPaint.StrokeCap;
            set => SkPaint.StrokeCap = value == Cap.Round ? SKStrokeCap.Round : value == Cap.Square ? SKStrokeCap.Square : SKStrokeCap.Butt;
        }

        public Join StrokeJoin
        {
            get => (Join)SkPaint.StrokeJoin;
            set => SkPaint.StrokeJoin = value == Join.Round ? SKStrokeJoin.Round : value == Join.Bevel ? SKStrokeJoin.Bevel : SKStrokeJoin.Miter;
        }

        public void SetStyle(Style style)
        {
            SkPaint.Style = style == Style.Stroke ? SKPaintStyle.Stroke : style == Style.FillAndStroke ? SKPaintStyle.StrokeAndFill : SKPaintStyle.Fill;
        }

        public Typeface SetTypeface(Typeface tf)
        {
            typeface = tf;
            return tf;
        }

        public Shader SetShader(Shader shader)
        {
            SkPaint.Shader = shader?.SkShader;
            return shader;
        }

        public ColorFilter SetColorFilter(ColorFilter filter)
        {
            SkPaint.ColorFilter = filter?.SkColorFilter;
            return filter;
        }

        /// <summary>Removes the shadow drawn under shapes and text (a drop-shadow image filter in Skia).</summary>
        public void ClearShadowLayer()
        {
            SkPaint.ImageFilter = null;
        }

        public float MeasureText(string text)
        {
            using (SKFont font = CreateFont())
            {
                // Null text measures as zero width in this stub. Android's MeasureText throws an
                // IllegalArgumentException for null text.
                return font.MeasureText(text ?? "", SkPaint);
            }
        }

        /// <summary>The smallest rectangle enclosing text[start..end) drawn at (0, 0), the baseline at y = 0.</summary>
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            using (SKFont font = CreateFont())
            {
                // A bad start/end range throws ArgumentOutOfRangeException from Substring in this
                // stub. Android throws an IndexOutOfBoundsException instead.
                font.MeasureText(text.Substring(start, end - start), out SKRect r, SkPaint);
                bounds.Set((int)System.Math.Floor(r.Left), (int)System.Math.Floor(r.Top), (int)System.Math.Ceiling(r.Right), (int)System.Math.Ceiling(r.Bottom));
            }
        }

        internal SKFont CreateFont() => new SKFont(typeface?.SkTypeface ?? SKTypeface.Default, textSize);

        internal SKTextAlign SkTextAlign => TextAlign == Align.Center ? SKTextAlign.Center : TextAlign == Align.Right ? SKTextAlign.Right : SKTextAlign.Left;

        /// <summary>
        /// Bitmap filtering follows the paint's AntiAlias flag in this stub, and a null paint
        /// samples nearest. Android takes bitmap filtering from the paint's FilterBitmap flag
        /// instead.
        /// </summary>
        internal static SKSamplingOptions Sampling(Paint paint) =>
            paint != null && paint.AntiAlias ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : new SKSamplingOptions(SKFilterMode.Nearest);
    }

    public partial class Path : Java.Lang.Object
    {
        public enum Direction { Cw, Ccw }

        // Same order as SKPathOp.
        public enum Op { Difference, Intersect, Union, Xor, ReverseDifference }

        private SKPathBuilder builder = new SKPathBuilder();
        private SKPath snapshot;

        public Path() { }

        /// <summary>The path as built so far.</summary>
        internal SKPath SkPath => snapshot ?? (snapshot = builder.Snapshot());

        public void MoveTo(float x, float y) => Edit().MoveTo(x, y);

        public void LineTo(float x, float y) => Edit().LineTo(x, y);

        /// <summary>Appends an arc of the oval; a line joins it to the last point (a move when the path is empty).</summary>
        public void ArcTo(RectF oval, float startAngle, float sweepAngle) => Edit().ArcTo(oval.ToSKRect(), startAngle, sweepAngle, false);

        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir) =>
            Edit().AddRoundRect(rect.ToSKRect(), rx, ry, dir == Direction.Cw ? SKPathDirection.Clockwise : SKPathDirection.CounterClockwise);

        /// <summary>A rectangle with corners rounded by radii: x and y radius of top-left, top-right, bottom-right, bottom-left.</summary>
        public void AddRoundRect(RectF rect, float[] radii, Direction dir)
        {
            var rr = new SKRoundRect();
            rr.SetRectRadii(rect.ToSKRect(), new[]
            {
                new SKPoint(radii[0], radii[1]), new SKPoint(radii[2], radii[3]), new SKPoint(radii[4], radii[5]), new SKPoint(radii[6], radii[7]),
            });
            Edit().AddRoundRect(rr, dir == Direction.Cw ? SKPathDirection.Clockwise : SKPathDirection.CounterClockwise);
        }

        public void Close() => Edit().Close();

        public void Reset() => Edit().Reset();

        public void Rewind() => Edit().Reset();

        /// <summary>Sets this path to path1 op path2; false when the operation fails.</summary>
        public bool InvokeOp(Path path1, Path path2, Op op)
        {
            SKPath result = path1.SkPath.Op(path2.SkPath, (SKPathOp)op);
            if (result == null)
            {
                return false;
            }
            builder = new SKPathBuilder(result);
            snapshot = result;
            return true;
        }

        private SKPathBuilder Edit()
        {
            snapshot = null;
            return builder;
        }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3,
    }

    public partial class Typeface : Java.Lang.Object
    {
        private static readonly Dictionary<(string, TypefaceStyle), Typeface> cache = new Dictionary<(string, TypefaceStyle), Typeface>();

        internal SKTypeface SkTypeface { get; private set; }

        /// <summary>The installed family closest to familyName (the default family when none matches) in that style.</summary>
        public static Typeface Create(string familyName, TypefaceStyle style)
        {
            lock (cache)
            {
                if (!cache.TryGetValue((familyName, style), out Typeface tf))
                {
                    SKFontStyle fontStyle = style == TypefaceStyle.Bold ? SKFontStyle.Bold
                        : style == TypefaceStyle.Italic ? SKFontStyle.Italic
                        : style == TypefaceStyle.BoldItalic ? SKFontStyle.BoldItalic : SKFontStyle.Normal;
                    tf = new Typeface { SkTypeface = SKTypeface.FromFamilyName(familyName, fontStyle) ?? SKTypeface.Default };
                    cache[(familyName, style)] = tf;
                }
                return tf;
            }
        }
    }
}

// Stand-in of the Android.Graphics geometry types (Mono.Android): Rect, RectF, Point, PointF and
// Region (an SKRegion).
using SkiaSharp;

namespace Android.Graphics
{
    public partial class Rect : Java.Lang.Object
    {
        public Rect() { }

        public Rect(int left, int top, int right, int bottom)
        {
            Set(left, top, right, bottom);
        }

        public Rect(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom) { }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>True when (x, y) lies inside; the right and bottom edges are outside, and an empty rect holds nothing.</summary>
        public bool Contains(int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;

        public override string ToString() => $"Rect({Left}, {Top} - {Right}, {Bottom})";

        internal SKRect ToSKRect() => new SKRect(Left, Top, Right, Bottom);
    }

    public partial class RectF : Java.Lang.Object
    {
        public RectF() { }

        public RectF(float left, float top, float right, float bottom)
        {
            Set(left, top, right, bottom);
        }

        public RectF(RectF r) : this(r.Left, r.Top, r.Right, r.Bottom) { }

        public RectF(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom) { }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }

        public bool IsEmpty => Left >= Right || Top >= Bottom;

        public float Width() => Right - Left;

        public float Height() => Bottom - Top;

        public float CenterX() => (Left + Right) * 0.5f;

        public float CenterY() => (Top + Bottom) * 0.5f;

        public void Set(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public void Set(RectF src) => Set(src.Left, src.Top, src.Right, src.Bottom);

        /// <summary>Moves the left and right edges in by dx, the top and bottom by dy (out when negative).</summary>
        public void Inset(float dx, float dy) => Set(Left + dx, Top + dy, Right - dx, Bottom - dy);

        /// <summary>True when (x, y) lies inside; the right and bottom edges are outside, and an empty rect holds nothing.</summary>
        public bool Contains(float x, float y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;

        public bool Contains(RectF r) => Left < Right && Top < Bottom && Left <= r.Left && Top <= r.Top && Right >= r.Right && Bottom >= r.Bottom;

        public string ToShortString() => $"[{Fmt(Left)},{Fmt(Top)}][{Fmt(Right)},{Fmt(Bottom)}]";

        public override string ToString() => $"RectF({Fmt(Left)}, {Fmt(Top)}, {Fmt(Right)}, {Fmt(Bottom)})";

        internal SKRect ToSKRect() => new SKRect(Left, Top, Right, Bottom);

        // Java prints floats with a decimal point: 5.0, 12.5.
        private static string Fmt(float f) => f == System.Math.Floor(f) && !float.IsInfinity(f)
            ? f.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture)
            : f.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public partial class Point : Java.Lang.Object
    {
        public Point() { }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }
    }

    public partial class PointF : Java.Lang.Object
    {
        public PointF() { }

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public void Set(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    public partial class Region : Java.Lang.Object
    {
        internal readonly SKRegion SkRegion = new SKRegion();

        public Region() { }

        public Region(int left, int top, int right, int bottom)
        {
            SkRegion.SetRect(new SKRectI(left, top, right, bottom));
        }

        /// <summary>Sets the region to the area of the path inside clip; false when that area is empty.</summary>
        public bool SetPath(Path path, Region clip) => SkRegion.SetPath(path.SkPath, clip.SkRegion);
    }
}

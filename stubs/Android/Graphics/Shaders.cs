// Stand-in of Android.Graphics shaders, colour filters and mask filters (Mono.Android), each holding
// the SKShader / SKColorFilter that does the work.
using System;
using SkiaSharp;

namespace Android.Graphics
{
    public partial class Shader : Java.Lang.Object
    {
        public enum TileMode { Clamp, Repeat, Mirror }

        internal SKShader SkShader { get; set; }

        internal static SKShaderTileMode ToSk(TileMode mode) =>
            mode == TileMode.Repeat ? SKShaderTileMode.Repeat : mode == TileMode.Mirror ? SKShaderTileMode.Mirror : SKShaderTileMode.Clamp;

        internal static SKColor[] ToSk(int[] colors) => Array.ConvertAll(colors, c => new SKColor((uint)c));
    }

    public partial class LinearGradient : Shader
    {
        /// <summary>Colours spread along the line (x0, y0)-(x1, y1) at positions (evenly when null).</summary>
        public LinearGradient(float x0, float y0, float x1, float y1, int[] colors, float[] positions, TileMode tile)
        {
            SkShader = SKShader.CreateLinearGradient(new SKPoint(x0, y0), new SKPoint(x1, y1), ToSk(colors), positions, ToSk(tile));
        }

        public LinearGradient(float x0, float y0, float x1, float y1, int color0, int color1, TileMode tile)
            : this(x0, y0, x1, y1, new[] { color0, color1 }, null, tile) { }
    }

    public partial class RadialGradient : Shader
    {
        /// <summary>Colours spread from the centre out to radius at stops (evenly when null).</summary>
        public RadialGradient(float centerX, float centerY, float radius, int[] colors, float[] stops, TileMode tileMode)
        {
            SkShader = SKShader.CreateRadialGradient(new SKPoint(centerX, centerY), radius, ToSk(colors), stops, ToSk(tileMode));
        }

        public RadialGradient(float centerX, float centerY, float radius, int centerColor, int edgeColor, TileMode tileMode)
            : this(centerX, centerY, radius, new[] { centerColor, edgeColor }, null, tileMode) { }
    }

    public partial class SweepGradient : Shader
    {
        /// <summary>Colours swept clockwise around (cx, cy) from 3 o'clock, at positions 0..1 (evenly when null).</summary>
        public SweepGradient(float cx, float cy, int[] colors, float[] positions)
        {
            SkShader = SKShader.CreateSweepGradient(new SKPoint(cx, cy), ToSk(colors), positions);
        }
    }

    public partial class PorterDuff : Java.Lang.Object
    {
        public enum Mode { Clear, Src, Dst, SrcOver, DstOver, SrcIn, DstIn, SrcOut, DstOut, SrcAtop, DstAtop, Xor, Multiply, Screen }
    }

    public partial class ColorFilter : Java.Lang.Object
    {
        internal SKColorFilter SkColorFilter { get; set; }
    }

    public partial class PorterDuffColorFilter : ColorFilter
    {
        /// <summary>Blends the colour onto what is drawn with the mode (SrcIn: the colour where the drawing is).</summary>
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
            SkColorFilter = SKColorFilter.CreateBlendMode(new SKColor((uint)color.ToArgb()), Enum.Parse<SKBlendMode>(mode.ToString(), true));
        }
    }

    public partial class MaskFilter : Java.Lang.Object
    {
    }

    public partial class EmbossMaskFilter : MaskFilter
    {
    }
}

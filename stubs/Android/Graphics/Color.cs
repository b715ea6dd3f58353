// Stand-in of Android.Graphics.Color (Mono.Android's ARGB struct) and AndroidX.Core.Graphics.ColorUtils.
// A, B, G, R are the only public instance properties and are settable, so Json.NET writes and reads
// a colour as {"A":..,"B":..,"G":..,"R":..} as with the real struct.
namespace Android.Graphics
{
    public partial struct Color
    {
        private int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public Color(int r, int g, int b) : this(r, g, b, 255) { }

        public Color(int r, int g, int b, int a)
        {
            argb = (Clamp(a) << 24) | (Clamp(r) << 16) | (Clamp(g) << 8) | Clamp(b);
        }

        public byte A
        {
            get => (byte)(argb >> 24);
            set => argb = (argb & 0x00FFFFFF) | (value << 24);
        }

        public byte B
        {
            get => (byte)argb;
            set => argb = (int)(argb & 0xFFFFFF00) | value;
        }

        public byte G
        {
            get => (byte)(argb >> 8);
            set => argb = (int)(argb & 0xFFFF00FF) | (value << 8);
        }

        public byte R
        {
            get => (byte)(argb >> 16);
            set => argb = (int)(argb & 0xFF00FFFF) | (value << 16);
        }

        public int ToArgb() => argb;

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);

        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Green => new Color(unchecked((int)0xFF008000));
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));
        public static Color Yellow => new Color(unchecked((int)0xFFFFFF00));
        public static Color Gray => new Color(unchecked((int)0xFF808080));
        public static Color Silver => new Color(unchecked((int)0xFFC0C0C0));
        public static Color DarkGray => new Color(unchecked((int)0xFFA9A9A9));
        public static Color DarkRed => new Color(unchecked((int)0xFF8B0000));
        public static Color DarkGreen => new Color(unchecked((int)0xFF006400));
        public static Color DarkBlue => new Color(unchecked((int)0xFF00008B));
        public static Color YellowGreen => new Color(unchecked((int)0xFF9ACD32));

        public static implicit operator int(Color color) => color.argb;

        public static explicit operator Color(int argb) => new Color(argb);

        public static bool operator ==(Color left, Color right) => left.argb == right.argb;

        public static bool operator !=(Color left, Color right) => left.argb != right.argb;

        public override bool Equals(object obj) => obj is Color other && other.argb == argb;

        public override int GetHashCode() => argb;

        public override string ToString() => $"Color [A={A}, R={R}, G={G}, B={B}]";

        private static int Clamp(int v) => v < 0 ? 0 : v > 255 ? 255 : v;
    }
}

namespace AndroidX.Core.Graphics
{
    public partial class ColorUtils : Java.Lang.Object
    {
        /// <summary>The colour with its alpha replaced by alpha (0..255).</summary>
        public static int SetAlphaComponent(int color, int alpha)
        {
            if (alpha < 0 || alpha > 255)
            {
                // Out-of-range alpha throws System.ArgumentException in this stub, whereas the
                // AndroidX method throws Java's IllegalArgumentException, which reaches .NET code
                // as Java.Lang.IllegalArgumentException.
                throw new System.ArgumentException("alpha must be between 0 and 255.");
            }
            return (color & 0x00FFFFFF) | (alpha << 24);
        }
    }
}

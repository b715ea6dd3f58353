/*
 * Plain data holder pairing a color with a minimum and a maximum angle.
 */
using Android.Graphics;

namespace Dasho.DashoItemTypes.Gauge
{
    class ColorTheme
    {
        public Color Color { get; set; }
        public float  MinAngle { get; set; }
        public float MaxAngle { get; set; }

        public ColorTheme()
        {
        }
    }
}

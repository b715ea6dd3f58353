/*
 * Maps a numeric value to a color using fixed zones. At or below min the value gets lowColor, at
 * or above max it gets highColor, and inside opMin..opMax it gets opColor. In the transition-wide
 * bands just outside the operating range, the color is blended. GetColor picks the zone,
 * SmoothStep turns the position within a band into an eased fraction from 0 to 1, and Lerp blends
 * the RGB channels by that fraction.
 */
using System;
using Xamarin.Forms;

namespace TalreRo
{
    public class OperatingAreaColorMapper
    {
        private readonly double min;
        private readonly double max;
        private readonly double opMin;
        private readonly double opMax;
        private readonly double transition;

        private readonly Android.Graphics.Color lowColor;
        private readonly Android.Graphics.Color opColor;
        private readonly Android.Graphics.Color highColor;

        public OperatingAreaColorMapper(double min, double max, double opMin, double opMax, double transition,
            Android.Graphics.Color lowColor, Android.Graphics.Color opColor, Android.Graphics.Color highColor)
        {
            this.min = min;
            this.max = max;
            this.opMin = opMin;
            this.opMax = opMax;
            this.transition = transition;
            this.lowColor = lowColor;
            this.opColor = opColor;
            this.highColor = highColor;
        }

        public Android.Graphics.Color GetColor(double value)
        {
            if (value <= min)
                return lowColor;
            if (value >= max)
                return highColor;

            // Interpolation in low transition zone
            if (value < opMin)
            {
                // With opMin=60, transition=10 and value=55, t=(55-50)/10=0.5, which eases to 0.5,
                // giving a halfway blend. Values below 50 clamp to pure lowColor.
                double t = SmoothStep(opMin - transition, opMin, value);
                return Lerp(lowColor, opColor, t);
            }

            // Interpolation in high transition zone
            if (value > opMax)
            {
                double t = SmoothStep(opMax, opMax + transition, value);
                return Lerp(opColor, highColor, t);
            }

            // In operating range
            return opColor;
        }

        private static Android.Graphics.Color Lerp(Android.Graphics.Color from, Android.Graphics.Color to, double t)
        {
            // Alpha is not blended: Rgb returns an opaque color, and each channel is truncated
            // toward zero.
            t = Math.Clamp(t, 0.0, 1.0);
            int r = (int)(from.R + (to.R - from.R) * t);
            int g = (int)(from.G + (to.G - from.G) * t);
            int b = (int)(from.B + (to.B - from.B) * t);
            return Android.Graphics.Color.Rgb(r, g, b);
        }

        private static double SmoothStep(double edge0, double edge1, double x)
        {
            double t = Math.Clamp((x - edge0) / (edge1 - edge0), 0.0, 1.0);
            // The cubic has zero slope at both edges, so the color eases into and out of each
            // band.
            return t * t * (3.0 - 2.0 * t);
        }
    }
}

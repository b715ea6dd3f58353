using System;
using Android.Graphics;

namespace TalreRo
{
    public static class MDashStatic
    {
        /// <summary>
        /// Sets paint.TextSize to the largest size, at most maxSize, at which text is no wider than
        /// maxWidth, and returns that size. Empty text gets maxSize.
        /// </summary>
        public static float DetermineMaxTextSize(string text, Paint paint, float maxSize, float maxWidth)
        {
            float size = Math.Max(maxSize, 1f);
            paint.TextSize = size;
            if (string.IsNullOrEmpty(text))
            {
                return size;
            }

            float width = paint.MeasureText(text);
            if (width > maxWidth && width > 0)
            {
                // Text width grows in step with the size, so scale once and then trim what rounding left.
                size = Math.Max(size * Math.Max(maxWidth, 0f) / width, 1f);
                paint.TextSize = size;
                while (size > 1f && paint.MeasureText(text) > maxWidth)
                {
                    size = Math.Max(size * 0.95f, 1f);
                    paint.TextSize = size;
                }
            }
            return size;
        }
    }
}

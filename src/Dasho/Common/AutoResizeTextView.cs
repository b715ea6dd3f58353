/*
 * A TextView whose text size is a maximum: SetTextSize(sp) stores it, and whenever the text or the
 * view's size changes the text is drawn at the largest size, at most that maximum, at which its
 * longest line fits the width and all its lines fit the height.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace Dasho.Common
{
    class AutoResizeTextView : TextView
    {
        const float MIN_TEXT_SIZE_PX = 6;

        float maxTextSizeSp = 400;
        int maxLines = int.MaxValue;

        public AutoResizeTextView(Context context) : base(context)
        {
            TextChanged += (sender, e) => fitText(Width, Height);
        }

        public new void SetTextSize(float sizeSp)
        {
            maxTextSizeSp = sizeSp;
            fitText(Width, Height);
        }

        public new void SetMaxLines(int lines)
        {
            maxLines = lines;
            base.SetMaxLines(lines);
            fitText(Width, Height);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            if (changed)
                fitText(right - left, bottom - top);
        }

        void fitText(int width, int height)
        {
            float max = maxTextSizeSp * ((int)Resources.DisplayMetrics.DensityDpi / 160f);
            width -= PaddingLeft + PaddingRight;
            height -= PaddingTop + PaddingBottom;
            string text = Text ?? "";
            if (width <= 0 || height <= 0 || text == "")
            {
                base.SetTextSize(ComplexUnitType.Px, max);
                return;
            }

            string[] lines = text.Split('\n');
            float lo = MIN_TEXT_SIZE_PX, hi = max;
            if (!fits(lines, hi, width, height))
            {
                // Binary search to half a pixel.
                while (hi - lo > 0.5f)
                {
                    float mid = (lo + hi) / 2;
                    if (fits(lines, mid, width, height))
                        lo = mid;
                    else
                        hi = mid;
                }
                hi = lo;
            }
            base.SetTextSize(ComplexUnitType.Px, hi);
        }

        bool fits(string[] lines, float size, int width, int height)
        {
            var paint = new Paint();
            paint.TextSize = size;
            float widest = 0;
            foreach (var line in lines)
                widest = System.Math.Max(widest, paint.MeasureText(line));
            int lineCount = System.Math.Min(lines.Length, maxLines);
            return widest <= width && lineCount * size * 1.2f <= height;
        }
    }
}

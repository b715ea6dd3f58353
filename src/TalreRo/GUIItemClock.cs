/*
 * Draws an analog clock face onto a canvas and shows the current local time with hour, minute and
 * second hands. Paints are built once in the constructor from the global dash colors, and
 * SetColors and ChangeAlpha later restyle them in place. Each Draw call derives nested ellipses
 * from the item rectangle, then paints from back to front: background, optional border, optional
 * red band, small ticks, numbered major ticks, the three hands and a center cap. Positions come
 * from turning a fraction of a turn into an angle and placing points at x = r·sin, y = r·cos, with
 * one path and several rect and number fields reused across calls.
 */
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Content;
using Android.OS;
using Android.App;
using Java.Util;
using System;


namespace TalreRo
{
    public class GUIItemClock : GUIItemBase
    {
        /// <summary>
        /// Lower bound of the scale; only the Low red band reads it, as the band's start.
        /// </summary>
        public double MinValue = 0f;
        /// <summary>
        /// Where the red band starts for High (running up to MaxValue) or ends for Low (running
        /// from MinValue).
        /// </summary>
        public double RedLineStart = 8500f;
        /// <summary>
        /// Defaults to None, the enum's first member, so no red band is drawn unless this is set.
        /// </summary>
        public RedlineEnum RedLineType;

        public string CustomUnit { get; set; }

        /// <summary>
        /// Chooses which side of RedLineStart the red band covers: High spans RedLineStart to
        /// MaxValue, Low spans MinValue to RedLineStart.
        /// </summary>
        public enum RedlineEnum
        {
            None,
            High,
            Low
        }
        /* Paints */
        Paint ValueTextPaint = new Paint();
        Paint BorderPaint = new Paint();
        Paint FillPaint = new Paint();
        Paint ValueFillPaint = new Paint();
        Paint RedlinePaint = new Paint();
        Paint MarkerTextPaint = new Paint();
        /// <summary>
        /// Shared by all three hands; PointerCenterPaint fills the cap drawn over their joint.
        /// </summary>
        Paint PointerPaint = new Paint();
        Paint PointerCenterPaint = new Paint();

        /// <summary>
        /// Upper bound; read as the High band's end and, as text, passed in when sizing the marker
        /// labels.
        /// </summary>
        public double MaxValue = 10000f;
        public double MarkerScale = 1f;
        /// <summary>
        /// Number of numbered major ticks; at zero both tick loops run no times, so no division by
        /// zero occurs.
        /// </summary>
        public int StepCount = 10;
        /// <summary>
        /// Small ticks per major step: 10 × 5 gives 50 small ticks, one every 1/50 of a turn.
        /// </summary>
        public int SmallStepCount = 5;

        PointF center = new PointF();

        /// <summary>
        /// Four ellipses sharing the item's center, each shrunk by a share of the item height
        /// (outer 3.5%, middle 8%, red-band inner 10%, tick inner 12.5%).
        /// </summary>
        RectF markerOuterRect = new RectF();
        RectF markerMiddleRect = new RectF();
        RectF redlineInnerRect = new RectF();
        RectF markerInnerRect = new RectF();

        /// <summary>
        /// Each path is rewound before use, so one instance serves every tick and hand on every
        /// frame.
        /// </summary>
        Path redlinePath = new Path();
        Path markerPath = new Path();


        /// <summary>
        /// Color-bearing paints take GlobalVars.DashColorSettings; the red band and the center cap
        /// get fixed colors.
        /// </summary>
        public GUIItemClock()
        {

            /* Create Paints */
            BorderPaint.AntiAlias = true;
            BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
            BorderPaint.StrokeWidth = 2;
            BorderPaint.SetStyle(Paint.Style.Stroke);

            FillPaint.AntiAlias = true;
            FillPaint.Color = GlobalVars.DashColorSettings.DashItemBackgroundColor;

            ValueFillPaint.AntiAlias = true;
            ValueFillPaint.Color = GlobalVars.DashColorSettings.DashValueColor;
            System.Console.WriteLine("Console FILPASINT");
            RedlinePaint.AntiAlias = true;
            RedlinePaint.Color = Color.Argb(255, 200, 0, 0);

            ValueTextPaint.AntiAlias = true;
            ValueTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            ValueTextPaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Bold));
            ValueTextPaint.TextAlign = Paint.Align.Center;


            MarkerTextPaint.AntiAlias = true;
            MarkerTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            MarkerTextPaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Bold));
            MarkerTextPaint.TextAlign = Paint.Align.Center;

            PointerPaint.AntiAlias = true;
            PointerPaint.Color = GlobalVars.DashColorSettings.DashNeedleColor;

            PointerCenterPaint.AntiAlias = true;
            PointerCenterPaint.Color = Color.Argb(255, 100, 100, 100);


            gridSize.X = 5;
            gridSize.Y = 5;
        }

        /// <summary>
        /// RedlinePaint and PointerCenterPaint keep their constructor colors. Assigning Color on an
        /// Android Paint also replaces its alpha, so on these six paints an alpha from ChangeAlpha
        /// is lost until ChangeAlpha runs again.
        /// </summary>
        public override void SetColors()
        {
            FillPaint.Color = GlobalVars.DashColorSettings.DashItemBackgroundColor;
            ValueFillPaint.Color = GlobalVars.DashColorSettings.DashValueColor;
            ValueTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            MarkerTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
            PointerPaint.Color = GlobalVars.DashColorSettings.DashNeedleColor;
        }

        /// <summary>
        /// Sets one alpha on all eight paints, including the two fixed-color ones.
        /// </summary>
        public override void ChangeAlpha(int alpha)
        {
            ValueTextPaint.Alpha = alpha;
            BorderPaint.Alpha = alpha;
            FillPaint.Alpha = alpha;
            ValueFillPaint.Alpha = alpha;
            RedlinePaint.Alpha = alpha;
            MarkerTextPaint.Alpha = alpha;
            PointerPaint.Alpha = alpha;
            PointerCenterPaint.Alpha = alpha;
        }

        /// <summary>
        /// Treats the input as a fraction of a full turn and returns -2π(val + 0.5) radians. With x
        /// = r·sin and y = r·cos on a y-down canvas, 0 lands at the top (angle -π, cos = -1), 0.25
        /// on the right and 0.5 at the bottom; any whole number lands at the top.
        /// </summary>
        double ValueToAngle(double val)
        {
            val *= 1;
            val += 0.5f;
            return -2 * Math.PI * val; // Counter Clockwise for now
        }

        /// <summary>
        /// Same formula as ValueToAngle; ticks and hands pass fractions such as i / 50 or Minute /
        /// 60.
        /// </summary>
        double ScaleToAngle(double valScale)
        {
            valScale *= 1;
            valScale += 0.5f;
            return -2 * Math.PI * valScale; // Counter Clockwise for now
        }

        PointF ValueTextPt = new PointF();

        /// <summary>
        /// Working values kept as fields and overwritten by every Draw call on this instance.
        /// </summary>
        int i;
        RectF rect;
        float height;

        double redlineStartAngle;
        double redlineEndAngle;
        double redlineSweepAngle;

        float markerTextHeight;

        double markerAngle;
        double markerValue;
        /// <summary>
        /// Later shapes cover earlier ones, so this step order keeps the hands and center cap on
        /// top.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            rect = GetItemRect();

            center.Set(rect.CenterX(), rect.CenterY());
            // All ring and size ratios scale with the height, so a wide rectangle still gets equal
            // insets on every side.
            height = rect.Height();

            /* Background */
            canvas.DrawOval(rect, FillPaint);

            // The border stroke is drawn over the background fill.
            if (DrawBorder)
            {
                canvas.DrawOval(rect, BorderPaint);
            }
            // Each ellipse restarts from the item rect before its inset, so insets do not pile up
            // across frames.
            markerOuterRect.Set(rect);
            markerMiddleRect.Set(rect);
            redlineInnerRect.Set(rect);
            markerInnerRect.Set(rect);

            // Example: a 200 px tall item shrinks the outer, middle, red-band and tick-inner rects
            // by 7, 16, 20 and 25 px on each side.
            markerOuterRect.Inset(0.035f * height, 0.035f * height);
            markerMiddleRect.Inset(0.08f * height, 0.08f * height);
            redlineInnerRect.Inset(0.1f * height, 0.1f * height);
            markerInnerRect.Inset(0.125f * height, 0.125f * height);

            if (RedLineType != RedlineEnum.None)
            {
                // Clears the previous frame's band before the new one is built.
                redlinePath.Rewind();
                if (RedLineType == RedlineEnum.High)
                {
                    redlineStartAngle = ValueToAngle(RedLineStart);
                    redlineEndAngle = ValueToAngle(MaxValue);
                    redlineSweepAngle = redlineEndAngle - redlineStartAngle;

                    // The band is a closed strip: move to the outer ellipse at the start angle,
                    // line in to the red-band ellipse, arc along it, line out to the outer ellipse
                    // at the end angle, then arc back along the outer ellipse.
                    redlinePath.MoveTo((float)((markerOuterRect.Width() * 0.5) * Math.Sin(redlineStartAngle)) + markerOuterRect.CenterX(), (float)((markerOuterRect.Height() * 0.5) * Math.Cos(redlineStartAngle)) + markerOuterRect.CenterY());
                    redlinePath.LineTo((float)((redlineInnerRect.Width() * 0.5) * Math.Sin(redlineStartAngle)) + redlineInnerRect.CenterX(), (float)((redlineInnerRect.Height() * 0.5) * Math.Cos(redlineStartAngle)) + redlineInnerRect.CenterY());
                    // ArcTo takes degrees, hence the 180/π factor, and joins the current point to
                    // the arc's start with a line.
                    redlinePath.ArcTo(redlineInnerRect, (float)((redlineEndAngle + redlineSweepAngle) * (180 / Math.PI)), (float)(-redlineSweepAngle * (180 / Math.PI)));
                    redlinePath.LineTo((float)((markerOuterRect.Width() * 0.5) * Math.Sin(redlineEndAngle)) + markerOuterRect.CenterX(), (float)((markerOuterRect.Height() * 0.5) * Math.Cos(redlineEndAngle)) + markerOuterRect.CenterY());
                    redlinePath.ArcTo(markerOuterRect, (float)((redlineEndAngle) * (180 / Math.PI)), (float)(redlineSweepAngle * (180 / Math.PI)));

                    canvas.DrawPath(redlinePath, RedlinePaint);

                }
                else
                {
                    // Same strip shape, spanning MinValue to RedLineStart.
                    redlineStartAngle = ValueToAngle(MinValue);
                    redlineEndAngle = ValueToAngle(RedLineStart);
                    redlineSweepAngle = redlineEndAngle - redlineStartAngle;
                    redlinePath.MoveTo((float)((markerOuterRect.Width() * 0.5) * Math.Sin(redlineStartAngle)) + markerOuterRect.CenterX(), (float)((markerOuterRect.Height() * 0.5) * Math.Cos(redlineStartAngle)) + markerOuterRect.CenterY());
                    redlinePath.LineTo((float)((redlineInnerRect.Width() * 0.5) * Math.Sin(redlineStartAngle)) + redlineInnerRect.CenterX(), (float)((redlineInnerRect.Height() * 0.5) * Math.Cos(redlineStartAngle)) + redlineInnerRect.CenterY());
                    redlinePath.ArcTo(redlineInnerRect, (float)((redlineStartAngle - Math.PI) * (180 / Math.PI)), (float)(-redlineSweepAngle * (180 / Math.PI)));
                    redlinePath.LineTo((float)((markerOuterRect.Width() * 0.5) * Math.Sin(redlineEndAngle)) + markerOuterRect.CenterX(), (float)((markerOuterRect.Height() * 0.5) * Math.Cos(redlineEndAngle)) + markerOuterRect.CenterY());
                    redlinePath.ArcTo(markerOuterRect, (float)(((redlineEndAngle - (redlineStartAngle + redlineEndAngle) + (ValueToAngle(MaxValue) - redlineEndAngle))) * (180 / Math.PI)), (float)(redlineSweepAngle * (180 / Math.PI)));

                    canvas.DrawPath(redlinePath, RedlinePaint);
                }
            }
            // Small ticks start at the top with i = 0; with 10 × 5, i = 25 gives half a turn, the
            // bottom.
            for (i = 0; i < (StepCount * SmallStepCount); i++)
            {
                // The double casts keep the division from being integer division, which would give
                // 0 for every i.
                var angle = ScaleToAngle((double)i / (double)(StepCount * SmallStepCount));
                markerPath.Rewind();
                // Each small tick is a quadrilateral ±0.005 rad wide between the outer and middle
                // ellipses; the rects share one center, so mixing their centers and radii yields
                // consistent points.
                markerPath.MoveTo((float)((markerOuterRect.Width() * 0.5) * Math.Sin(angle - 0.005)) + markerOuterRect.CenterX(), (float)((markerOuterRect.Height() * 0.5) * Math.Cos(angle - 0.005)) + markerOuterRect.CenterY());
                markerPath.LineTo((float)((markerOuterRect.Width() * 0.5) * Math.Sin(angle + 0.005)) + markerMiddleRect.CenterX(), (float)((markerOuterRect.Height() * 0.5) * Math.Cos(angle + 0.005)) + markerMiddleRect.CenterY());
                markerPath.LineTo((float)((markerMiddleRect.Width() * 0.5) * Math.Sin(angle + 0.005)) + markerMiddleRect.CenterX(), (float)((markerMiddleRect.Height() * 0.5) * Math.Cos(angle + 0.005)) + markerMiddleRect.CenterY());
                markerPath.LineTo((float)((markerMiddleRect.Width() * 0.5) * Math.Sin(angle - 0.005)) + markerMiddleRect.CenterX(), (float)((markerMiddleRect.Height() * 0.5) * Math.Cos(angle - 0.005)) + markerMiddleRect.CenterY());
                canvas.DrawPath(markerPath, ValueTextPaint);
            }

            // Example: a 200 px tall item gives 200 × 0.06 × 1.33 = 15.96, passed with a limit of
            // 40 (20% of height).
            markerTextHeight = height * 0.06f * 1.33f;
            MDashStatic.DetermineMaxTextSize(MaxValue.ToString(), MarkerTextPaint, markerTextHeight, height * 0.20f);

            // For i = 1 to StepCount; i = StepCount is a full turn, so the last label sits at the
            // top.
            for (i = 1; i < (StepCount + 1); i++)
            {
                markerAngle = ScaleToAngle((double)i / (double)StepCount);
                markerPath.Rewind();
                // Major ticks are ±0.02 rad wide and run from the outer ellipse to the tick-inner
                // one, wider and longer than small ticks.
                markerPath.MoveTo((float)((markerOuterRect.Width() * 0.5) * Math.Sin(markerAngle - 0.02)) + markerOuterRect.CenterX(), (float)((markerOuterRect.Height() * 0.5) * Math.Cos(markerAngle - 0.02)) + markerOuterRect.CenterY());
                markerPath.LineTo((float)((markerOuterRect.Width() * 0.5) * Math.Sin(markerAngle + 0.02)) + markerMiddleRect.CenterX(), (float)((markerOuterRect.Height() * 0.5) * Math.Cos(markerAngle + 0.02)) + markerMiddleRect.CenterY());
                markerPath.LineTo((float)((markerInnerRect.Width() * 0.5) * Math.Sin(markerAngle + 0.02)) + markerMiddleRect.CenterX(), (float)((markerInnerRect.Height() * 0.5) * Math.Cos(markerAngle + 0.02)) + markerMiddleRect.CenterY());
                markerPath.LineTo((float)((markerInnerRect.Width() * 0.5) * Math.Sin(markerAngle - 0.02)) + markerMiddleRect.CenterX(), (float)((markerInnerRect.Height() * 0.5) * Math.Cos(markerAngle - 0.02)) + markerMiddleRect.CenterY());
                canvas.DrawPath(markerPath, ValueTextPaint);

                // The label is the step number i itself.
                markerValue = i;
                // 0.4 of the inner width is 80% of its radius, which places labels just inside the
                // major ticks.
                ValueTextPt.Set((float)((markerInnerRect.Width() * 0.4) * Math.Sin(markerAngle)) + markerInnerRect.CenterX(), (float)((markerInnerRect.Height() * 0.4) * Math.Cos(markerAngle)) + markerInnerRect.CenterY());
                // DrawText takes a baseline y; adding half the text size moves the glyphs down to
                // sit roughly centered on the anchor.
                canvas.DrawText(markerValue.ToString(), ValueTextPt.X, ValueTextPt.Y + MarkerTextPaint.TextSize * 0.5f, MarkerTextPaint);
            }

            // Adding Minute / 720 makes the hour hand move between hours: 15:30 gives 1.25 +
            // 0.0417 = 1.2917 turns, which sin and cos treat like 0.2917, just past the right
            // side.
            DrawPointer(ScaleToAngle(DateTime.Now.Hour / 12.0 + DateTime.Now.Minute / 12.0 / 60), markerMiddleRect, markerPath, PointerPaint, canvas, rect);
            // Minute and Second are whole numbers, so these hands move in steps of one minute or
            // one second.
            DrawPointerM(ScaleToAngle(DateTime.Now.Minute / 60.0), markerMiddleRect, markerPath, PointerPaint, canvas, rect);
            DrawPointerS(ScaleToAngle(DateTime.Now.Second / 60.0), markerMiddleRect, markerPath, PointerPaint, canvas, rect);
            // The cap, with a radius of 5% of the height, covers the point where the hands meet.
            canvas.DrawCircle(rect.CenterX(), rect.CenterY(), height * 0.05f, PointerCenterPaint);
        }

        /// <summary>
        /// Builds a hand as a quadrilateral with a narrow tip (±0.014 rad) at 0.42 × middle width
        /// and a wide base (±0.4 rad) at 0.05 × width. For a square item of height h the tip
        /// reaches 0.42 × 0.84h ≈ 0.35h. Uses only its arguments and rewinds the given path first.
        /// </summary>
        public static void DrawPointer(double pointerAngle, RectF markerMiddleRect, Path markerPath, Paint pointerPaint, Canvas canvas, RectF rect)
        {
            {
                markerPath.Rewind();
                markerPath.MoveTo((float)((markerMiddleRect.Width() * 0.42) * Math.Sin(pointerAngle - 0.014)) + rect.CenterX(), (float)((markerMiddleRect.Height() * 0.42) * Math.Cos(pointerAngle - 0.014)) + rect.CenterY());
                markerPath.LineTo((float)((markerMiddleRect.Width() * 0.42) * Math.Sin(pointerAngle + 0.014)) + rect.CenterX(), (float)((markerMiddleRect.Height() * 0.42) * Math.Cos(pointerAngle + 0.014)) + rect.CenterY());
                markerPath.LineTo((float)((markerMiddleRect.Width() * 0.05) * Math.Sin(pointerAngle + 0.4)) + rect.CenterX(), (float)((markerMiddleRect.Height() * 0.05) * Math.Cos(pointerAngle + 0.4)) + rect.CenterY());
                markerPath.LineTo((float)((markerMiddleRect.Width() * 0.05) * Math.Sin(pointerAngle - 0.4)) + rect.CenterX(), (float)((markerMiddleRect.Height() * 0.05) * Math.Cos(pointerAngle - 0.4)) + rect.CenterY());
                canvas.DrawPath(markerPath, pointerPaint);
            }
        }
        /// <summary>
        /// Same shape with the tip at 0.52 × middle width, about 0.44h for a square item: past the
        /// middle ellipse (0.42h) and inside the outer one (0.465h).
        /// </summary>
        public static void DrawPointerM(double pointerAngle, RectF markerMiddleRect, Path markerPath, Paint pointerPaint, Canvas canvas, RectF rect)
        {
            {
                markerPath.Rewind();
                markerPath.MoveTo((float)((markerMiddleRect.Width() * 0.52) * Math.Sin(pointerAngle - 0.014)) + rect.CenterX(), (float)((markerMiddleRect.Height() * 0.52) * Math.Cos(pointerAngle - 0.014)) + rect.CenterY());
                markerPath.LineTo((float)((markerMiddleRect.Width() * 0.52) * Math.Sin(pointerAngle + 0.014)) + rect.CenterX(), (float)((markerMiddleRect.Height() * 0.52) * Math.Cos(pointerAngle + 0.014)) + rect.CenterY());
                markerPath.LineTo((float)((markerMiddleRect.Width() * 0.05) * Math.Sin(pointerAngle + 0.4)) + rect.CenterX(), (float)((markerMiddleRect.Height() * 0.05) * Math.Cos(pointerAngle + 0.4)) + rect.CenterY());
                markerPath.LineTo((float)((markerMiddleRect.Width() * 0.05) * Math.Sin(pointerAngle - 0.4)) + rect.CenterX(), (float)((markerMiddleRect.Height() * 0.05) * Math.Cos(pointerAngle - 0.4)) + rect.CenterY());
                canvas.DrawPath(markerPath, pointerPaint);
            }
        }

        /// <summary>
        /// A thin tip (±0.0024 rad) at 0.52 × middle width and a tail behind the center, ±0.024 rad
        /// wide.
        /// </summary>
        public static void DrawPointerS(double pointerAngle, RectF markerMiddleRect, Path markerPath, Paint pointerPaint, Canvas canvas, RectF rect)
        {
            {
                markerPath.Rewind();
                markerPath.MoveTo((float)((markerMiddleRect.Width() * 0.52) * Math.Sin(pointerAngle + 0.0024)) + rect.CenterX(), (float)((markerMiddleRect.Height() * 0.52) * Math.Cos(pointerAngle + 0.0024)) + rect.CenterY());
                markerPath.LineTo((float)((markerMiddleRect.Width() * 0.52) * Math.Sin(pointerAngle - 0.0024)) + rect.CenterX(), (float)((markerMiddleRect.Height() * 0.52) * Math.Cos(pointerAngle - 0.0024)) + rect.CenterY());
                // The factor −0.15 flips sin and cos, placing these points opposite the tip, about
                // 0.126h from the center for a square item.
                markerPath.LineTo((float)((markerMiddleRect.Width() * -0.15) * Math.Sin(pointerAngle + 0.024)) + rect.CenterX(), (float)((markerMiddleRect.Height() * -0.15) * Math.Cos(pointerAngle + 0.024)) + rect.CenterY());
                markerPath.LineTo((float)((markerMiddleRect.Width() * -0.15) * Math.Sin(pointerAngle - 0.024)) + rect.CenterX(), (float)((markerMiddleRect.Height() * -0.15) * Math.Cos(pointerAngle - 0.024)) + rect.CenterY());
                canvas.DrawPath(markerPath, pointerPaint);
            }
        }
    }
}

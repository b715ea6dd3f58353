/*
 * Draws a small arc dial on an Android canvas in two layers. The static layer (DrawStaticParts)
 * draws the background, the shadow, the redline band, the tick marks, the name label and the value
 * box. The per-frame layer (OnDraw) draws the value text, the main needle, an optional second
 * needle and fading "ghost" needles that mark recent peaks and lows. Every value maps linearly
 * from MinValue..MaxValue onto an arc from StartAngle to EndAngle. InitRects chooses that arc for
 * the orientation and sets the centre and ring sizes that all drawing reads, so it runs before
 * each layer. Ghost colour and timing are static, so all instances share them, and RefreshSettings
 * reloads them from shared preferences. After the first Bluetooth connection, a one-off animation
 * sweeps the needle from minimum to maximum and back before live data drives it.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Animation;
using Android.Content.PM;
using Android.Media;

namespace TalreRo
{
    class GUIItemSmallGauge : GUIItemBase
    {
        private Paint ValueTextPaint = new Paint();
        private Paint NameTextPaint = new Paint();
        private Paint LinePaint = new Paint();
        private Paint BorderPaint = new Paint();
        private Paint FillPaint = new Paint();
        private Paint ValueFillPaint = new Paint();
        private Paint RedlinePaint = new Paint();
        private Paint MarkerTextPaint = new Paint();
        private Paint UnitTextPaint = new Paint();
        private Paint PointerPaint = new Paint();
        private Paint SubPointerPaint = new Paint();
        private Paint PointerCenterPaint = new Paint();
        private Paint RevLimitPointerPaint = new Paint();
        private Paint FaceShadowPaint = new Paint();

        /// <summary>
        /// Value where the red band begins: from here up to MaxValue for a High redline, or from
        /// MinValue up to here for a Low one.
        /// </summary>
        public double RedLineStart = 8500;
        public double MaxValue = 10000;
        public double MinValue;

        public bool ShowGhostMin = false;
        public bool ShowGhostMax = false;
        public bool ShowRevLimit = false;

        public bool ShowSubPointer = false;
        public bool ShowSecondValue = false;
        public int SecondItemIndex = -1;
        /// <summary>
        /// Highest raw reading held by the max ghost. It is separate from MaxValue, the top of the
        /// scale, and is reset to 0 so that the next rising reading is recorded again.
        /// </summary>
        private double maxValue = 0;
        private bool UseDoubleValue = false;
        public GUIItemGauge.RedlineEnum RedLineType = GUIItemGauge.RedlineEnum.High;

        public NeedleType PointerType = NeedleType.Minimal;

        /// <summary>
        /// Tick labels are divided by this value and the unit string gets " x" plus this value
        /// appended. With 1000, a scale end of 10000 is labelled "10".
        /// </summary>
        public double MarkerScale = 1000f;

        public int StepCount = 10;
        public int SmallStepCount = 5;
        private int i;
        /// <summary>
        /// Static, so every gauge instance shares the same ghost text and ghost needle paints, and
        /// RefreshSettings recolours all of them at once.
        /// </summary>
        private static Paint MaxTextPaint = new Paint();
        private static Paint MaxPointerPaint = new Paint();
        private static Paint MinPointerPaint = new Paint();
        private static int ghostColor = Android.Graphics.Color.Red.ToArgb();
        /// <summary>
        /// Time in milliseconds that a ghost stays visible after its last hit. The last
        /// ghostFadeOutTime of that span is a linear fade to transparent.
        /// </summary>
        private static int ghostLiftTime = 3000;
        private static int ghostFadeOutTime = 3000;

        private bool showMax = false;
        private bool showMin = false;
        
        /// <summary>
        /// Starts at 100000 so that the first falling reading below it becomes the recorded low.
        /// ResetGhosts and the hide step restore the same value.
        /// </summary>
        private double minValue = 100000;
        private double cvalue;
        private bool increasing = false;
        private double preValue = 0;
        /// <summary>
        /// Default arc ends in degrees. InitRects overwrites both on every pass: -120..-240 for
        /// horizontal and -25..-155 for vertical.
        /// </summary>
        public int StartAngle = -45;
        public int EndAngle = -315;
        private double maxPointerAngle;
        private double minPointerAngle;
        private string valueStr;
        private string nameStr;
        private string unitStr;
        private string maxValueStr = "";
        private DateTime lastMaxHit = DateTime.Now;
        private DateTime lastMinHit = DateTime.Now;
        
        private RectF rect;
        private RectF markerOuterRect = new RectF();
        private RectF markerMiddleRect = new RectF();
        private RectF redlineInnerRect = new RectF();
        private RectF markerInnerRect = new RectF();
        private RectF shadowInnerRect = new RectF();
        private RectF InnerFaceShadowRect = new RectF();
        private PointF center = new PointF();
        private float currentWh;
        private Path redlinePath = new Path();
        private Path markerPath = new Path();
        private Path SmallLinesPath = new Path();
        private Path BigLinesPath = new Path();
        private float secondGaugeHeight;
        private float redlineStartAngle;
        private float redlineEndAngle;
        private float redlineSweepAngle;
        private float markerTextHeight;
        private double markerAngle;
        private double markerValue;
        private float nameTextHeight;
        private float valueTextHeight;
        private double pointerAngle, subPointerAngle;

        public float GaugeStartAngle = 0;
        public float GaugeEndAngle = 360;

        double lastMaxSpan = 0;
        double lastMinSpan = 0;
        float maxWidth = 0;
        private PointF ValueTextPt = new PointF();
        private PointF textPt = new PointF();
        private RectF valueRect = new RectF();
        private Path valuePath = new Path();

        private const string MAP = "MAP";
        private const string Bar = "Bar";
        private const string Boost = "Boost";
        public RectF ValuePosition { get; set;}
        public PointF TextPosition { get; set; }
        public bool flipped = false;
        /// <summary>
        /// Set true when the connect sweep animation ends. It keeps DrawPointer from starting the
        /// sweep again.
        /// </summary>
        private bool connected = false;
        private bool AnimationStarted = false;
        private double currentValue = 0;
        /// <summary>
        /// Reused for the sweep. Its Update handler writes currentValue, which DrawPointer reads in
        /// place of live data while the animation runs.
        /// </summary>
        private ValueAnimator animator = ValueAnimator.OfFloat(Array.Empty<float>());
        /// <summary>
        /// Fractions of the item's width, used for both X and Y by UpdateFromParentMove. That is
        /// why Y can exceed 1 (1.88) on a tall vertical item.
        /// </summary>
        public PointF valuePos = new PointF(0.5f, 1.88f);
        public PointF textPos = new PointF(0.5f, 1.68f);
        private RectF textRect;
        /// <summary>
        /// -1 means automatic sizing. Any other value replaces the fitted size of both the name
        /// text and the value text.
        /// </summary>
        public float CustomFontSize = -1f;
        /// <summary>
        /// Maps a value to a needle angle in radians. The value is clamped to MinValue..MaxValue,
        /// turned into a 0..1 ratio and interpolated between StartAngle and EndAngle. Example for
        /// horizontal, range 0..10000: 5000 gives ratio 0.5 and -180 degrees, which is -π. Callers
        /// plot with (sin, cos), so this gives (0, -1), and the needle points straight up.
        /// </summary>
        private float ValueToAngle(double val)
        {
            if (val > MaxValue) val = MaxValue;
            if (val < MinValue) val = MinValue;

            double RatioOffset;
            RatioOffset = System.Math.Abs(val - MinValue) /(MaxValue - MinValue);

            double start = (double)StartAngle  * System.Math.PI / 180;
            double end = (double)EndAngle  * System.Math.PI / 180;

            return (float)(start + (end - start) * RatioOffset);

        }

        /// <summary>
        /// Same interpolation as ValueToAngle, but it takes a ratio that is already 0..1 and does
        /// not clamp it. The tick loops pass i/steps with this.
        /// </summary>
        private double ScaleToAngle(double valScale)
        {
            double start = (double)StartAngle * System.Math.PI / 180;
            double end = (double)EndAngle * System.Math.PI / 180;

             return start + (end - start) * valScale;
        }

        /// <summary>
        /// Sets a 5x5 grid size and prepares every paint from the current dash theme. The needle
        /// gets alpha 200 so that the face shows through it. The call to RefreshSettings at the end
        /// also recolours the static ghost paints shared by all gauges.
        /// </summary>
        public GUIItemSmallGauge()
        {
            gridSize.X = 5;
            gridSize.Y = 5;

            BorderPaint.AntiAlias = true;
            BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
            BorderPaint.StrokeWidth = 2;
            BorderPaint.SetStyle(Paint.Style.Stroke);

            FillPaint.AntiAlias = true;
            FillPaint.Color = GlobalVars.DashColorSettings.DashItemBackgroundColor;

            ValueFillPaint.AntiAlias = true;
            ValueFillPaint.Color = GlobalVars.DashColorSettings.DashValueColor;

            RedlinePaint.AntiAlias = true;
            RedlinePaint.Color = Android.Graphics.Color.Argb(255, 200, 0, 0);
            RedlinePaint.StrokeCap = Paint.Cap.Butt;
            RedlinePaint.SetStyle(Paint.Style.Stroke);
            RedlinePaint.StrokeWidth = 30;

            ValueTextPaint.AntiAlias = true;
            ValueTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            ValueTextPaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Bold));
            ValueTextPaint.TextAlign = Paint.Align.Center;

            LinePaint.AntiAlias = true;
            LinePaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            LinePaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Bold));
            LinePaint.TextAlign = Paint.Align.Center;

            NameTextPaint.AntiAlias = true;
            NameTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            NameTextPaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Normal));
            NameTextPaint.TextAlign = Paint.Align.Center;

            UnitTextPaint.AntiAlias = true;
            UnitTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            UnitTextPaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Normal));
            UnitTextPaint.TextAlign = Paint.Align.Center;


            MarkerTextPaint.AntiAlias = true;
            MarkerTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            MarkerTextPaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Bold));
            MarkerTextPaint.TextAlign = Paint.Align.Center;

            PointerPaint.AntiAlias = true;
            PointerPaint.Color = new Android.Graphics.Color(GlobalVars.DashColorSettings.DashNeedleColor.R,
                GlobalVars.DashColorSettings.DashNeedleColor.G, GlobalVars.DashColorSettings.DashNeedleColor.B, Convert.ToByte(200));

            SubPointerPaint.AntiAlias = true;
            SubPointerPaint.Color = Android.Graphics.Color.Silver;

            FaceShadowPaint.AntiAlias = true;
            FaceShadowPaint.Dither = true;

            PointerCenterPaint.AntiAlias = true;
            PointerCenterPaint.Color = Android.Graphics.Color.Argb(255, 100, 100, 100);

            RevLimitPointerPaint.AntiAlias = true;
            RevLimitPointerPaint.Color = GlobalVars.DashColorSettings.DashRevLimitColor;


            MaxTextPaint.AntiAlias = true;
            MaxTextPaint.StrokeWidth = 2;
            MaxTextPaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Normal));


            MaxPointerPaint.AntiAlias = true;

            MinPointerPaint.AntiAlias = true;

            RefreshSettings();
        }



        /// <summary>
        /// Loads the ghost colour and ghost life from preferences; the life is stored in seconds.
        /// The fade is capped at 3000 ms. Life 5 gives 5000 ms: 2000 ms fully opaque, then a 3000
        /// ms fade. Life 2 gives 2000 ms, so the ghost fades for its whole life. Life 0 skips both
        /// the fade and the hide branches in DrawPointer, so a ghost stays shown.
        /// </summary>
        public static void RefreshSettings()
        {
            if (Android.App.Application.Context != null)
            {
                ISharedPreferences prefs = Application.Context.GetSharedPreferences(Activity1.act.PackageName, FileCreationMode.Private);
                ghostColor = prefs.GetInt("ghost_color", Android.Graphics.Color.Red.ToArgb());
                MaxPointerPaint.Color = new Android.Graphics.Color(ghostColor);
                MinPointerPaint.Color = new Android.Graphics.Color(ghostColor);
                MaxTextPaint.Color = new Android.Graphics.Color(ghostColor);

                ghostLiftTime = prefs.GetInt("ghost_life_time", 3) * 1000;
                ghostFadeOutTime = ghostLiftTime > 3000 ? 3000 : ghostLiftTime;
            }
        }

        /// <summary>
        /// Reapplies theme colours after a theme change. The needle alpha is set again after its
        /// colour, because assigning a Color also replaces the alpha.
        /// </summary>
        public override void SetColors()
        {
            FillPaint.Color = GlobalVars.DashColorSettings.DashItemBackgroundColor;
            ValueFillPaint.Color = GlobalVars.DashColorSettings.DashValueColor;

            ValueTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            LinePaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            NameTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            UnitTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            MarkerTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
            PointerPaint.Color = GlobalVars.DashColorSettings.DashNeedleColor;
            PointerPaint.Alpha = 200;
            RevLimitPointerPaint.Color = GlobalVars.DashColorSettings.DashRevLimitColor;
        }

        /// <summary>
        /// Applies one alpha to the paints listed here. A later SetColors call puts the needle
        /// alpha back to 200.
        /// </summary>
        public override void ChangeAlpha(int alpha)
        {
            NameTextPaint.Alpha = alpha;

            BorderPaint.Alpha = alpha;
            FillPaint.Alpha = alpha;
            ValueFillPaint.Alpha = alpha;
            RedlinePaint.Alpha = alpha;
            MarkerTextPaint.Alpha = alpha;
            UnitTextPaint.Alpha = alpha;
            PointerPaint.Alpha = alpha;
            SubPointerPaint.Alpha = alpha;
            PointerCenterPaint.Alpha = alpha;
        }

        /// <summary>
        /// Per-frame drawing. Strings and geometry are refreshed first, so that text and angles
        /// match the current data and size. The value text is drawn before any needle so the
        /// needles overlap it. The second needle is drawn before the main one, which is drawn last
        /// and lies on top of the ghosts drawn inside DrawPointer(Canvas).
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            InitNames();
            PointerType = GlobalVars.DashColorSettings.PointerType;
            var alarmVal = rtDataHandler[487].Value;

            InitRects();
            DrawValueText(canvas);
            DrawPointer(canvas);
            
            if (ShowSubPointer)
            {
                // The second needle uses item 81, read through CustomUnit when one is set, and the
                // same angle mapping as the main needle.
                subPointerAngle = ValueToAngle(CustomUnit == "" || CustomUnit == null ? rtDataHandler[81].Value : rtDataHandler[81].GetValue(CustomUnit));
                drawPointer(subPointerAngle, markerMiddleRect, markerPath, SubPointerPaint, canvas, rect);
            }

            drawPointer(pointerAngle, markerMiddleRect, markerPath, PointerPaint, canvas, rect);
        }

        /// <summary>
        /// Builds the value, name and unit strings for the current item. UseDoubleValue is on
        /// whenever SecondItemIndex is not -1, and it changes where the name and max text are
        /// placed.
        /// </summary>
        private void InitNames()
        {
            UseDoubleValue = (SecondItemIndex == -1) ? false : true;

            valueStr = rtDataHandler[ItemIndex].ToString(CustomUnit, true);
            nameStr = rtDataHandler[ItemIndex].ShortName;
            unitStr = (CustomUnit != "" && CustomUnit != null) ? CustomUnit : rtDataHandler[ItemIndex].Unit;

            // A MAP reading shown in Bar is labelled "Boost".
            if (nameStr == MAP &&  unitStr == Bar)
            {
                nameStr = Boost;
            }
            // With MarkerScale 1000, unit "U" becomes "U x1000", matching the scaled tick labels.
            if (MarkerScale != 1f)
            {
                unitStr += " x" + MarkerScale.ToString();
            }
        }
        
        private void DrawBackground(Canvas canvas)
        {
            canvas.DrawPath(ItemPath, FillPaint);
        }

        /// <summary>
        /// Draws the static layer. Geometry comes first so that rect, center and the ring sizes
        /// match the current item size. Drawing order matters: later parts cover earlier ones, and
        /// the value box is last so it sits above the ticks. DrawValueRect also stores valueRect,
        /// which OnDraw's value text and max ghost text position against.
        /// </summary>
        protected override void DrawStaticParts(Canvas canvas)
        {
            InitRects();

            base.DrawStaticParts(canvas);

            InitNames();

            ItemPath = new Path();

            float sweep = GaugeEndAngle - GaugeStartAngle;
            if (sweep < 0) sweep +=360;

            ItemPath.Rewind();
            ItemPath.AddRoundRect(rect, 8, 8, Path.Direction.Ccw);
            ItemPath.Close();

            // The hit region is the rounded outline, limited to the item's integer bounds.
            BorderRegion.SetPath(ItemPath, new Region((int)rect.Left, (int)rect.Top, (int)rect.Right, (int)rect.Bottom));

            DrawBackground(canvas);
            DrawRedlineShadow(canvas);
            DrawRedline(canvas);
            DrawBigLines(canvas);
            DrawSmallLines(canvas);
            DrawText(canvas);

            if (DrawBorder)
            {
                canvas.DrawPath(ItemPath, BorderPaint);
            }

            DrawValueRect(canvas);
        }

        /// <summary>
        /// Sets the arc and the ring sizes. Vertical: arc from -25 to -155 degrees around a centre
        /// placed half a width right of the item centre, so the dial bulges leftward; currentWh is
        /// 84% of the height. Horizontal: arc from -120 to -240 degrees around a centre 60% of the
        /// height below the middle, so the dial bulges upward; currentWh is the width.
        /// </summary>
        private void InitRects()
        {
            rect = GetItemRect();

            if (IsVertical)
            {
                StartAngle = -25;
                EndAngle = -155;

                center.Set((rect.CenterX() + rect.Width() * 0.5f), rect.CenterY() - rect.Height() * 0.1f);
                currentWh = rect.Height() - (rect.Height() * 0.16f);
                valuePos = new PointF(0.5f, 1.88f);
                textPos = new PointF(0.5f, 1.68f);
            }
            else
            {
                StartAngle = -120;
                EndAngle = -240;

                center.Set((rect.CenterX()), rect.CenterY() + rect.Height() * 0.6f);
                currentWh = rect.Width();
                valuePos = new PointF(0.5f, 0.43f);
                textPos = new PointF(0.5f, 0.33f);
            }

            // Only the width (horizontal) or height (vertical) of the rings below is used later.
            // Each one is a diameter drawn around center, not around the rectangle's own centre.
            RectF squareRect = new RectF(rect);
            float wh = IsVertical ? squareRect.Height() : squareRect.Width();

            if (IsVertical)
            {
                squareRect.Inset(wh * -0.06f, wh * 0.03f);
            }
            else
            {
                // Example: a horizontal item 200 wide grows to 224. Outer ring 224 - 2·7.84 =
                // 208.3, middle ring 188.2, redline inner ring 179.2, tick inner ring 168.
                squareRect.Inset(wh * -0.06f, wh * -0.06f);
            }

            wh = IsVertical ? squareRect.Height() : squareRect.Width();

            markerOuterRect.Set(squareRect);
            markerMiddleRect.Set(squareRect);
            shadowInnerRect.Set(squareRect);
            redlineInnerRect.Set(squareRect);
            markerInnerRect.Set(squareRect);
            InnerFaceShadowRect.Set(squareRect);

            markerOuterRect.Inset(0.035f * wh, 0.035f * wh);
            markerMiddleRect.Inset(0.08f * wh, 0.08f * wh);
            shadowInnerRect.Inset(0.3f * wh, 0.3f * wh);
            redlineInnerRect.Inset(0.1f * wh, 0.1f * wh);
            InnerFaceShadowRect.Inset(0.3f * wh, 0.3f * wh);
            markerInnerRect.Inset(0.125f * wh, 0.125f * wh);
        }

        /// <summary>
        /// Runs the sweep animation on the main looper thread; a ValueAnimator needs a Looper
        /// thread, so calls from other threads are posted there.
        /// </summary>
        public override void Test()
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                RunAnimator();
            }
            else
            {
                new Handler(Looper.MainLooper).Post(() => RunAnimator());
            }
           
        }

        /// <summary>
        /// Turns the fractional valuePos and textPos into absolute positions. Both axes are scaled
        /// by the item width. Example, horizontal item 200x100 at the origin: the value box is 76
        /// wide and 24 tall, centred at (100, 86), giving (62, 74, 138, 98).
        /// </summary>
        public  void UpdateFromParentMove()
        {
            RectF r = GetItemRect();

            if (valuePos != null)
            {
                float sz = currentWh * 0.38f;
                float h = currentWh * 0.12f;
                float x = r.Left + valuePos.X * r.Width();
                float y = r.Top + valuePos.Y * r.Width();
                ValuePosition = new RectF(x - sz / 2, y - h / 2, x + sz / 2, y + h / 2);
            }

            if (textPos != null)
            {
                float x = r.Left + textPos.X * r.Width();
                float y = r.Top + textPos.Y * r.Width();
                TextPosition = new PointF(x, y);
            }
        }

        /// <summary>
        /// Picks the needle value and manages the ghost needles. The sweep starts only once per
        /// gauge, when the gauge is not yet connected, Bluetooth reports CONNECTED and
        /// OnConnectSweep is on. Otherwise live data is read, but only while the animator is idle,
        /// so that the sweep's values are not overwritten mid-animation.
        /// </summary>
        private void DrawPointer(Canvas canvas)
        {
            if (!connected && BTComHandlerTask.conStatus == BTComHandlerTask.ConnectionStatus.CONNECTED && GlobalVars.OnConnectSweep)
            {
                if (!AnimationStarted)
                {
                    if (Looper.MainLooper.IsCurrentThread)
                    {
                        RunAnimator();
                    }
                    else
                    {
                        new Handler(Looper.MainLooper).Post(() => RunAnimator());
                    }
                    AnimationStarted = true;
                }
            }
            else if(!animator.IsRunning)
            {
                currentValue = CustomUnit == "" || CustomUnit == null ?  rtDataHandler[ItemIndex].Value : rtDataHandler[ItemIndex].GetValue(CustomUnit); //Real-time data
            }

            pointerAngle = ValueToAngle(currentValue);

            // Ghost logic compares the raw item value with the previous frame. The recorded angle
            // is the needle's own angle for this frame.
            cvalue = rtDataHandler[ItemIndex].Value;
            increasing = cvalue > preValue;

            // A new peak is taken only on a rising reading at or above the stored peak. Readings
            // 10, 20, 15 give peaks 10, 20 and then no update, because 15 is falling.
            if (cvalue >= maxValue && increasing && ShowGhostMax)
            {
                maxPointerAngle = pointerAngle;
                maxValueStr = valueStr;
                maxValue = cvalue;

                lastMaxHit = DateTime.Now;

                showMax = true;

                MaxTextPaint.Alpha = 255;
                MaxPointerPaint.Alpha = 255;
            }

            if (cvalue <= minValue && cvalue < preValue && ShowGhostMin)
            {
                minPointerAngle = pointerAngle;
                minValue = cvalue;

                lastMinHit = DateTime.Now;

                showMin = true;

                MinPointerPaint.Alpha = 255;
            }
            preValue = cvalue;

            lastMaxSpan = (DateTime.Now - lastMaxHit).TotalMilliseconds;
            lastMinSpan = (DateTime.Now - lastMinHit).TotalMilliseconds;

            if (ghostLiftTime > 0)
            {
                // Fade: alpha = (life - elapsed)·255/fade. With life 5000 and fade 3000, 3500 ms
                // after the hit gives 1500·255/3000 = 127.
                if (lastMaxSpan > ghostLiftTime - ghostFadeOutTime && lastMaxSpan < ghostLiftTime) //fade out
                {
                    MaxTextPaint.Alpha = (int)((ghostLiftTime - lastMaxSpan) * 255 / ghostFadeOutTime);
                    MaxPointerPaint.Alpha = (int)((ghostLiftTime - lastMaxSpan) * 255 / ghostFadeOutTime);
                }
                else if (lastMaxSpan > ghostLiftTime)//hide after lift time
                {
                    if (showMax && ghostLiftTime > 0)
                    {
                        showMax = false;

                        // Resetting the peak to 0 lets the next rising reading start a new ghost
                        // instead of having to beat the old peak.
                        if (maxValue > 0) maxValue = 0;
                    }
                }
            }

            if (ghostLiftTime > 0)
            {
                if (lastMinSpan > ghostLiftTime - ghostFadeOutTime && lastMinSpan < ghostLiftTime) //fade out
                {
                    MinPointerPaint.Alpha = (int)((ghostLiftTime - lastMinSpan) * 255 / ghostFadeOutTime);
                }
                else if (lastMinSpan > ghostLiftTime)//hide after lift time
                {
                    if (showMin && ghostLiftTime > 0)
                    {
                        showMin = false;

                        if (minValue < 100000) minValue = 100000;
                    }
                }
            }
            if (showMax && ShowGhostMax)
            {
                // The peak text is drawn at 70% of the value text size, left-shifted by half the
                // measured width and raised above the value box centre by 0.12·currentWh, or by
                // 0.11 when a second value is used.
                MaxTextPaint.TextSize = (float)(0.7 * ValueTextPaint.TextSize);

                maxWidth = ValueTextPaint.MeasureText(maxValueStr);

                if (UseDoubleValue)
                {
                    canvas.DrawText(maxValueStr, valueRect.CenterX() - maxWidth / 2 + currentWh * 0.06f,
                    valueRect.CenterY() - currentWh * 0.11f + ValueTextPaint.TextSize * 0.4f, MaxTextPaint);
                }
                else
                {
                    canvas.DrawText(maxValueStr, valueRect.CenterX() - maxWidth / 2 + currentWh * 0.06f,
                    valueRect.CenterY() - currentWh * 0.12f + ValueTextPaint.TextSize * 0.4f, MaxTextPaint);
                }
            
                drawPointer(maxPointerAngle, markerMiddleRect, markerPath, MaxPointerPaint, canvas, rect);
            }

            if (showMin && ShowGhostMin)
            {
                drawPointer(minPointerAngle, markerMiddleRect, markerPath, MinPointerPaint, canvas, rect);
            }
        }

        /// <summary>
        /// Animates from MinValue to MaxValue in 750 ms, then reverses once, about 1.5 s in all,
        /// ending back at MinValue. The Update handler feeds currentValue. AnimationEnd sets
        /// connected, which stops DrawPointer from taking the sweep branch again. The IsRunning
        /// check keeps a running sweep from being restarted.
        /// </summary>
        private  void RunAnimator()
        {
            if (!animator.IsRunning)
            {

                animator.SetFloatValues((float)MinValue, (float)MaxValue);
                animator.SetDuration(750);
                animator.RepeatMode = ValueAnimatorRepeatMode.Reverse;
                animator.RepeatCount = 1;
                animator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs args) => {
                    float animatedValue = (float)args.Animation.AnimatedValue;
                    currentValue = animatedValue;
                    
                };
                animator.AnimationEnd += (s, o) => {
                    connected = true;
          };
                animator.Start();
            }
        }

        /// <summary>
        /// Draws the item name. With a second value it sits 0.2·currentWh above the item centre.
        /// Otherwise it uses TextPosition, falling back to 0.15·currentWh above the centre. The
        /// baseline is shifted down by half the text size to roughly centre the text on that point.
        /// </summary>
        private void DrawText(Canvas canvas)
        {
            UpdateFromParentMove();
            if (UseDoubleValue)
            {
                textPt.Set(rect.CenterX(), (rect.CenterY() - currentWh * 0.2f));
            }
            else
            {
                if (TextPosition != null)
                {
                    textPt = TextPosition;
                }
                else
                {
                    textPt.Set(rect.CenterX(), (rect.CenterY() - currentWh * 0.15f));
                }
            }
             
            nameTextHeight = currentWh * 0.05f * 1.33f;
            // The size is chosen by DetermineMaxTextSize from a target height of currentWh·0.0665
            // and a width of currentWh·0.3. A CustomFontSize other than -1 then overrides it.
            MDashStatic.DetermineMaxTextSize(nameStr, NameTextPaint, nameTextHeight,  currentWh * 0.3f);
            String imgString = nameStr;
            float x = textPt.X;
            float y = textPt.Y;

            if (CustomFontSize != -1)
            {
                NameTextPaint.TextSize = CustomFontSize;
            }
            textRect = new RectF(x, y, x + NameTextPaint.TextSize, y + NameTextPaint.TextSize);
            // textRect is the text's top-left square of one text size, grown by 10 px on every
            // side.
            textRect.Inset(-10, -10);

            canvas.DrawText(imgString, x, y + NameTextPaint.TextSize * 0.5f, NameTextPaint);
        }

        /// <summary>
        /// Relies on valueRect from the last static pass. The text is sized to the box width and a
        /// height of currentWh·0.0798. Its baseline is 0.4 of the text size below the box centre,
        /// which roughly centres the digits.
        /// </summary>
        private void DrawValueText(Canvas canvas)
        {
            valueTextHeight = currentWh * 0.06f * 1.33f;

            MDashStatic.DetermineMaxTextSize(valueStr, ValueTextPaint, valueTextHeight, valueRect.Width());
            if (CustomFontSize != -1)
            {
                ValueTextPaint.TextSize = CustomFontSize;
            }
            canvas.DrawText(valueStr, valueRect.CenterX(), valueRect.CenterY() + ValueTextPaint.TextSize * 0.4f, ValueTextPaint);

        }

        /// <summary>
        /// Uses the absolute ValuePosition when valuePos is set. Otherwise it falls back to a box
        /// 0.38·currentWh wide and 0.2·currentWh tall, centred 0.36·currentWh below the item
        /// centre. The corners are rounded by 1.8% of currentWh.
        /// </summary>
        private void DrawValueRect(Canvas canvas)
        {
            UpdateFromParentMove();
            if (valuePos != null)
            {
                valueRect = ValuePosition;
            }
            else
            {
                valueRect.Set(rect.CenterX(), rect.CenterY() + currentWh * 0.36f, rect.CenterX(), rect.CenterY() + currentWh * 0.36f);
                valueRect.Inset(-currentWh * 0.19f, -currentWh * 0.1f);
            }

            valuePath.Rewind();
            valuePath.AddRoundRect(valueRect, currentWh * 0.018f, currentWh * 0.018f, Path.Direction.Cw);
            canvas.DrawPath(valuePath, ValueFillPaint);

            if (DrawBorder)
            {
                canvas.DrawPath(valuePath, BorderPaint);
            }
        }

        /// <summary>
        /// Draws StepCount + 1 major ticks, so both scale ends get one. Each tick is a thin wedge
        /// ±0.02 rad wide, running from the outer ring to the tick inner ring. The label size is
        /// fitted against MaxValue's text as the sample width.
        /// </summary>
        private void DrawBigLines(Canvas canvas)
        {
            markerTextHeight = currentWh * 0.06f * 1.33f;

            //////////////// BIG LINES
            BigLinesPath.Rewind();

            MDashStatic.DetermineMaxTextSize(MaxValue.ToString(), MarkerTextPaint, markerTextHeight, currentWh * 0.2f);

            float wh = IsVertical ? markerOuterRect.Height() : markerOuterRect.Width();
            float markerInnerWh = IsVertical ? markerInnerRect.Height() : markerInnerRect.Width();

            for (i = 0; i < StepCount + 1; i++)
            {
                markerAngle = ScaleToAngle(((double)i / (double)(StepCount)));

                Path p = new Path();
                p.MoveTo(wh * 0.5f * (float)System.Math.Sin(markerAngle - 0.02f) + center.X, wh * 0.5f * (float)System.Math.Cos(markerAngle - 0.02) + center.Y);
                p.LineTo(wh * 0.5f * (float)System.Math.Sin(markerAngle + 0.02f) + center.X, wh * 0.5f * (float)System.Math.Cos(markerAngle + 0.02) + center.Y);
                p.LineTo(markerInnerWh * 0.5f * (float)System.Math.Sin(markerAngle + 0.02) + center.X, markerInnerWh * 0.5f * (float)System.Math.Cos(markerAngle + 0.02) + center.Y);
                p.LineTo(markerInnerWh * 0.5f * (float)System.Math.Sin(markerAngle - 0.02) + center.X, markerInnerWh * 0.5f * (float)System.Math.Cos(markerAngle - 0.02) + center.Y);

                canvas.DrawPath(p, LinePaint);

                // Label value for tick i. Example: range 0..10000, 10 steps, MarkerScale 1000, i =
                // 3 gives 3000 / 1000 = 3, formatted "3". A value like 2.5 would show as "2.5".
                markerValue = (double)i / (double)StepCount * (MaxValue - MinValue) + MinValue;
                markerValue /= MarkerScale;
                // Labels sit at 80% of the tick inner radius, inside the tick ends.
                ValueTextPt.Set(markerInnerWh * 0.4f * (float)System.Math.Sin(markerAngle) + center.X, markerInnerWh * 0.4f * (float)System.Math.Cos(markerAngle) + center.Y);
                canvas.DrawText((markerValue).ToString("0.#"), ValueTextPt.X, ValueTextPt.Y + MarkerTextPaint.TextSize * 0.5f, MarkerTextPaint);
            }

        }

        /// <summary>
        /// Draws StepCount·SmallStepCount + 1 minor ticks, 51 with the defaults. They are ±0.005
        /// rad wide and end at the middle ring, so they are shorter than the major ticks, which
        /// cover every SmallStepCount-th one.
        /// </summary>
        private void DrawSmallLines(Canvas canvas)
        {
            ///////////// small lines
            float wh = IsVertical ? markerOuterRect.Height() : markerOuterRect.Width();
            float markerInnerWh = IsVertical ? markerMiddleRect.Height() : markerMiddleRect.Width();

            for (i = 0; i < StepCount * SmallStepCount + 1; i++)
            {
                Path p = new Path();
                double a = ScaleToAngle((double)i / ((double)StepCount * (double)SmallStepCount));
                p.MoveTo(wh * 0.5f * (float)System.Math.Sin(a - 0.005) + center.X, wh * 0.5f * (float)System.Math.Cos(a - 0.005) + center.Y);
                p.LineTo(wh * 0.5f * (float)System.Math.Sin(a + 0.005) + center.X, wh * 0.5f * (float)System.Math.Cos(a + 0.005) + center.Y);
                p.LineTo(markerInnerWh * 0.5f * (float)System.Math.Sin(a + 0.005) + center.X, markerInnerWh * 0.5f * (float)System.Math.Cos(a + 0.005) + center.Y);
                p.LineTo(markerInnerWh * 0.5f * (float)System.Math.Sin(a - 0.005) + center.X, markerInnerWh * 0.5f * (float)System.Math.Cos(a - 0.005) + center.Y);

                canvas.DrawPath(p, LinePaint);
            }
        }

        /// <summary>
        /// The stroke width equals outer radius minus tick inner radius, so the band fills that
        /// ring. The arc radius is reduced by half the stroke so the band's outer edge lies on the
        /// outer ring.
        /// </summary>
        private void DrawRedline(Canvas canvas)
        {
            RedlinePaint.StrokeWidth = (IsVertical ? markerOuterRect.Height() / 2 : markerOuterRect.Width() / 2) -
                                        (IsVertical ? markerInnerRect.Height() / 2 : markerInnerRect.Width() / 2);

            ///////////// redline arc
            if (RedLineType != GUIItemGauge.RedlineEnum.None)
            {
                redlinePath.Rewind();

                // Canvas.DrawArc measures degrees clockwise from +x. The gauge plots angle θ at
                // (sin θ, cos θ), which is canvas angle 90 - θ. Example, horizontal, range
                // 0..10000, redline 8500: θ is -222 and -240, which gives a start of 312 and an
                // end of 330, an 18-degree band at the right end.
                int dec = 90;

                if (RedLineType == GUIItemGauge.RedlineEnum.Low)
                {
                    redlineStartAngle = -ValueToAngleDeg(MinValue, MinValue, MaxValue) + dec;
                    redlineEndAngle = -ValueToAngleDeg(RedLineStart, MinValue, MaxValue) + dec;
                }
                else
                {
                    redlineStartAngle = -ValueToAngleDeg(RedLineStart, MinValue, MaxValue) + dec;
                    redlineEndAngle = -ValueToAngleDeg(MaxValue, MinValue, MaxValue) + dec;
                }

                float wh = IsVertical ? markerOuterRect.Height() / 2 : markerOuterRect.Width() / 2;
                wh -= RedlinePaint.StrokeWidth / 2;

                RectF ar = new RectF(rect);

                float wh2 = IsVertical ? ar.Height() : ar.Width();

                ar.Inset(wh2 * -0.06f, wh2 * -0.06f);

                redlineSweepAngle = redlineEndAngle - redlineStartAngle;

                RectF markerRect = new RectF(center.X - wh, center.Y - wh, center.X + wh, center.Y + wh);
                canvas.DrawArc(markerRect, redlineStartAngle, redlineSweepAngle, false, RedlinePaint);
            }
        }

        /// <summary>
        /// Draws a shadow along the whole scale from MinValue to MaxValue. The radial gradient has
        /// three evenly spaced stops: clear, clear, then the shadow colour at alpha 100. It is
        /// therefore clear over the inner half of the radius and darkens toward the edge. The
        /// stroke of one third of the diameter is pulled in by half its width so its outer edge
        /// meets the gradient's radius.
        /// </summary>
        private void DrawRedlineShadow(Canvas canvas)
        {
            Android.Graphics.Color c = GlobalVars.DashColorSettings.ShadowColor;
            RectF squareRect = GetItemRect();
            RectF shadowOuterRect = new RectF(markerOuterRect);
            shadowOuterRect.Inset(currentWh * -0.02f, currentWh * -0.02f);

            squareRect = shadowOuterRect;



            float wh = IsVertical ? squareRect.Height() : squareRect.Width();
            float r = 0.5f * wh;
            RadialGradient ra = new RadialGradient(center.X, center.Y, r, new int[] { Android.Graphics.Color.Transparent, Android.Graphics.Color.Transparent,
                                                                                           new Android.Graphics.Color((int)c.R, (int)c.G, (int)c.B, 100) }, null, Shader.TileMode.Clamp);

            FaceShadowPaint.ClearShadowLayer();
            FaceShadowPaint.SetShader(ra);
            FaceShadowPaint.StrokeCap = Paint.Cap.Butt;
            FaceShadowPaint.SetStyle(Paint.Style.Stroke);
            FaceShadowPaint.StrokeWidth = wh / 3;

            r = 0.5f * wh - FaceShadowPaint.StrokeWidth / 2;

            int dec = 90;

            float sa = -ValueToAngleDeg(MinValue, MinValue, MaxValue) + dec;
            float ss = -ValueToAngleDeg(MaxValue, MinValue, MaxValue) + dec - sa;
            RectF r2 = new RectF(center.X - r, center.Y - r, center.X + r, center.Y + r);

            //////////////// inner shadow
            canvas.DrawArc(r2, sa, ss, false, FaceShadowPaint);
        }

        /// <summary>
        /// Degree form of the angle mapping with an explicit range, clamped to it. Example:
        /// horizontal, range 0..10000, value 8500 gives -120 + (-120)·0.85 = -222.
        /// </summary>
        private float ValueToAngleDeg(double val, double minVal, double maxVal)
        {
            if (val < minVal) val = minVal;
            if (val > maxVal) val = maxVal;

            double RatioOffset;
            RatioOffset = (val - minVal) /
                            (maxVal - minVal);

            return (float)(StartAngle + (EndAngle - StartAngle) * RatioOffset);
        }

        /// <summary>
        /// Forwards to DrawPointer with this gauge's centre.
        /// </summary>
        private void drawPointer(double pointerAngle, RectF markerMiddleRect, Path markerPath, Paint pointerPaint, Canvas canvas, RectF rect)
        {
            DrawPointer(pointerAngle, markerMiddleRect, markerPath, pointerPaint, canvas, center);
        }


        /// <summary>
        /// Draws the needle as a tapered quad. The tip edge is at 0.52 of the middle ring diameter,
        /// slightly past the middle ring, ±0.014 rad wide. The base edge is at 0.3 of the diameter,
        /// ±0.1 rad wide, so the needle stops short of the centre. markerPath is shared and rewound
        /// on every call, so each needle is drawn before the path is reused.
        /// </summary>
        public void DrawPointer(double pointerAngle, RectF markerMiddleRect, Path markerPath, Paint pointerPaint, Canvas canvas, PointF center)
        {
            float markerMiddleWh = IsVertical ? markerMiddleRect.Height() : markerMiddleRect.Width();
            float markerMiddleWhR = markerMiddleWh / 2;
            markerPath.Rewind();

            markerPath.MoveTo((float)(center.X + (markerMiddleWh) * 0.52f * (float)System.Math.Sin(pointerAngle - 0.014)),
                             (float)(center.Y + (markerMiddleWh) * 0.52f * (float)System.Math.Cos(pointerAngle - 0.014)));
            markerPath.LineTo((float)(markerMiddleWh) * 0.52f * (float)System.Math.Sin(pointerAngle + 0.014) + center.X,
                              (float)(markerMiddleWh) * 0.52f * (float)System.Math.Cos(pointerAngle + 0.014) + center.Y);
            markerPath.LineTo((float)(markerMiddleWh) * 0.3f * (float)System.Math.Sin(pointerAngle + 0.1) + center.X,
                              (float)(markerMiddleWh) * 0.3f * (float)System.Math.Cos(pointerAngle + 0.1) + center.Y);
            markerPath.LineTo((float)(markerMiddleWh) * 0.3f * (float)System.Math.Sin(pointerAngle - 0.1) + center.X,
                              (float)(markerMiddleWh) * 0.3f * (float)System.Math.Cos(pointerAngle - 0.1) + center.Y);

            canvas.DrawPath(markerPath, pointerPaint);
        }

        /// <summary>
        /// Returns both ghosts to their start values so the next rise or fall is recorded afresh.
        /// Fresh hit times restart the life timers.
        /// </summary>
        internal void ResetGhosts()
        {
            minValue = 100000;
            maxValue = 0;
            showMax = false;
            showMin = false;
            lastMinHit = DateTime.Now;
            lastMaxHit = DateTime.Now;
        }
    }
}

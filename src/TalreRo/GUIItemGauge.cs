/*
 * Draws a round analog gauge for one live data item on an Android canvas. The dial runs 270°
 * clockwise, from lower-left through the top to lower-right. SetStaticDrawing queues the
 * unchanging parts as DrawableObjects: face, face shadow, red zone, ticks, labels, name, unit and
 * value box. Draw repaints each frame the value text, the needle, optional rev-limit and sub
 * needles, fading peak and low "ghost" needles, and an optional second value in the centre.
 * SetStaticDrawing must run before Draw, because only DrawValueRect fills the valueRect that Draw
 * uses to place its text. Ghost colour and lifetime are static fields that RefreshSettings loads
 * from shared preferences for every instance.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using System;
using System.Collections.Generic;

using Console = System.Console;
using Exception = System.Exception;
using String = System.String;

namespace TalreRo
{
    /// <summary>
    /// Gauge angles are radians from −π/4 at MinValue to −7π/4 at MaxValue, and a point at angle a
    /// sits at (sin a, cos a) times the radius from the centre. Android calls that take degrees
    /// measure clockwise from 3 o'clock instead, so the needle code converts with 90° − a.
    /// </summary>
    public class GUIItemGauge : GUIItemBase
    {
        /// <summary>
        /// High shades RedLineStart up to MaxValue, Low shades MinValue up to RedLineStart, and
        /// None draws no red zone.
        /// </summary>
        public enum RedlineEnum
        {
            None,
            High,
            Low
        }

        private Android.Graphics.RadialGradient innerGradient;
        /// <summary>
        /// Where the red zone begins for High, or where it ends for Low; ValueToAngle clamps it
        /// onto the scale.
        /// </summary>
        public double RedLineStart = 8500;
        /// <summary>
        /// Scale bounds in the item's displayed unit. They must differ, because ValueToAngle
        /// divides by MaxValue − MinValue and equal bounds give 0/0, which is NaN.
        /// </summary>
        public double MinValue = 0;
        public double MaxValue = 10000;
        /// <summary>
        /// −1 means no second value; any other index makes InitNames switch on the double-value
        /// layout.
        /// </summary>
        public int SecondItemIndex = -1;
        /// <summary>
        /// Tick labels are divided by this, and when it is not 1 the unit text gets a " x" suffix.
        /// For example, with MarkerScale 1000 the 8000 tick is labelled 8.
        /// </summary>
        public double MarkerScale = 1;
        /// <summary>
        /// Number of big intervals, so StepCount + 1 big ticks including both ends. SmallStepCount
        /// is the number of small intervals inside each big one.
        /// </summary>
        public int StepCount = 10;
        public int SmallStepCount = 5;
		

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
        private Paint CentrumShadowPaint = new Paint();
        private Paint FaceShadowPaint = new Paint();
        /// <summary>
        /// These three paints are static, so every gauge instance shares them. RefreshSettings sets
        /// their colour and DrawPointer fades their alpha.
        /// </summary>
        private static Paint MaxTextPaint = new Paint();            
        private static Paint MaxPointerPaint = new Paint();
        private static Paint MinPointerPaint = new Paint();

        /// <summary>
        /// Ghost colour, lifetime and fade-out time in milliseconds. These defaults hold until
        /// RefreshSettings overwrites them.
        /// </summary>
        private static int ghostColor = (int)Color.Red;
        private static int ghostLiftTime = 3000;
        private static int ghostFadeOutTime = 3000;
        private bool UseDoubleValue;
        private string maxValueStr = "";
        public RedlineEnum RedLineType = RedlineEnum.None;
        public NeedleType PointerType = NeedleType.Minimal;
        /// <summary>
        /// Lower-case minValue and maxValue are the ghost extremes in the item's raw units, not the
        /// scale bounds. minValue starts at the 100000 sentinel and is only ever lowered or reset
        /// to it. maxValue starts at 0 and is only raised or reset to 0.
        /// </summary>
        private double minValue = 100000;
        private double maxValue;
        public bool ShowGhostMax = false;
        public bool ShowGhostMin = false;
        public bool ShowRevLimit = false;
        public bool ShowSubPointer = false;
        public bool ShowSecondValue = false;
        /// <summary>
        /// InitNames uses these to relabel a MAP item shown in Bar as Boost.
        /// </summary>
        private const string MAP = "MAP";
        private const string Bar = "Bar";
        private const string Boost = "Boost";
        /// <summary>
        /// Loop counter shared by DrawBigLines and DrawSmallLines.
        /// </summary>
        private int i;
        private double cvalue;
        /// <summary>
        /// showMax and showMin say whether a ghost is currently drawn. increasing and preValue
        /// compare this frame's raw reading with the last frame's reading.
        /// </summary>
        private bool showMax = false;
        private bool showMin = false;
        private bool increasing = false;
        private double preValue = 0;
        /// <summary>
        /// Needle angles frozen when each ghost was last captured.
        /// </summary>
        private double maxPointerAngle;
        private double minPointerAngle;
        private string valueStr;
        private string nameStr;
        private string unitStr;

        /// <summary>
        /// Times of the last ghost captures; the fade and expiry are measured from these.
        /// </summary>
        private DateTime lastMaxHit = DateTime.Now;
        private DateTime lastMinHit = DateTime.Now;
        private PointF center = new PointF();
		/// <summary>
		/// Set by InitRects from GetItemRect, and height is that rect's height. All sizes below are
		/// fractions of height.
		/// </summary>
		private RectF rect;
        /// <summary>
        /// All of these are inset equally on every side from rect, so they share its centre. That
        /// is why the path code mixes their CenterX and CenterY freely.
        /// </summary>
        private RectF markerOuterRect = new RectF();
        private RectF markerMiddleRect = new RectF();
        private RectF redlineInnerRect = new RectF();
        private RectF markerInnerRect = new RectF();
        private RectF shadowInnerRect = new RectF();
        private RectF InnerFaceShadowRect = new RectF();
        private float height;
        /// <summary>
        /// Scratch path and angles written by both DrawRedlineShadow and DrawRedline; each rewinds
        /// and recomputes them before use.
        /// </summary>
        private Path redlinePath = new Path();
        private double redlineStartAngle;
		private double redlineEndAngle;
		private double redlineSweepAngle;
        private Path markerPath = new Path();
        private Path SmallLinesPath = new Path();
        private Path BigLinesPath = new Path();
        private float markerTextHeight;
        private double markerAngle;
		private PointF ValueTextPt = new PointF();
        private PointF textPt = new PointF();
        private double markerValue;
        private float nameTextHeight;
        private float valueTextHeight;
        /// <summary>
        /// Filled by DrawValueRect during SetStaticDrawing. Each frame, DrawValueText and the ghost
        /// max text read it.
        /// </summary>
        private RectF valueRect = new RectF();
        private Path valuePath = new Path();
        /// <summary>
        /// Drives the connect sweep in RunAnimator, which sets the needle from MinValue up to
        /// MaxValue and back.
        /// </summary>
        ValueAnimator animator = ValueAnimator.OfFloat();

        private RectF previusPos = new RectF();

        /// <summary>
        /// Main needle angle recomputed each frame in DrawPointer.
        /// </summary>
        private double pointerAngle;
        private double subPointerAngle;
        
        /// <summary>
        /// Milliseconds since the last ghost captures, compared against ghostLiftTime and
        /// ghostFadeOutTime.
        /// </summary>
        private double lastMaxSpan;
		private double lastMinSpan;
		private float maxWidth;
        private Color previousColor;

		/// <summary>
		/// Clamps val into the scale, normalises it to 0..1, squeezes that into 0.125..0.875 of a
		/// turn, and negates it. With Min 0 and Max 10000, val 5000 gives 0.5·0.75 + 0.125 = 0.5,
		/// so −π, the top of the dial. Val 0 gives −π/4 at lower left, and 10000 or more gives
		/// −7π/4 at lower right.
		/// </summary>
		private double ValueToAngle(double val)
		{
			if (val > MaxValue)
				val = MaxValue;
			if (MinValue > val)
				val = MinValue;

			double range = (val - MinValue) / (MaxValue - MinValue);

			range *= 0.75;
			range += 0.125;
			return (Math.PI * -2.0) * range;
        }

        /// <summary>
        /// Same mapping as ValueToAngle for a fraction that is already 0..1, with no clamping. The
        /// tick loops pass i / StepCount here.
        /// </summary>
        private double ScaleToAngle(double valScale)
        {            
            valScale *= 0.75;
            valScale += 0.125;
            return (Math.PI * -2.0) * valScale;
        }

        public GUIItemGauge()
		{
            // gridSize.X also sets the stroke width of the minimal needle in DrawMinimalPointer.
            gridSize.X = 5;
            gridSize.Y = 5;

            BorderPaint.AntiAlias = true;
            // Themed paints take their colours from the dash colour settings, and SetColors
            // reapplies them when the theme changes.
            BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
            BorderPaint.StrokeWidth = 2;
            BorderPaint.SetStyle(Paint.Style.Stroke);

            FillPaint.AntiAlias = true;
            FillPaint.Color = GlobalVars.DashColorSettings.DashItemBackgroundColor;

            ValueFillPaint.AntiAlias = true;
            ValueFillPaint.Color = GlobalVars.DashColorSettings.DashValueColor;
            Console.WriteLine("Console FILPASINT");

            RedlinePaint.AntiAlias = true;
            // The red zone, sub needle and hub use fixed colours that SetColors does not touch.
            RedlinePaint.Color = Color.Argb(255, 200, 0, 0);
            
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
            PointerPaint.Color = GlobalVars.DashColorSettings.DashNeedleColor;

			SubPointerPaint.AntiAlias = true;
			SubPointerPaint.Color = Color.Silver;

			FaceShadowPaint.AntiAlias = true;
			FaceShadowPaint.Dither = true;

			PointerCenterPaint.AntiAlias = true;
            PointerCenterPaint.Color = Color.Argb(255, 100, 100, 100);

			RevLimitPointerPaint.AntiAlias = true;
            RevLimitPointerPaint.Color = GlobalVars.DashColorSettings.DashRevLimitColor;
			
			
			// The static ghost paints are set up again by every constructor call, but with the
			// same values each time.
			MaxTextPaint.AntiAlias = true;
			MaxTextPaint.StrokeWidth = 2;
			MaxTextPaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Normal));

			MaxPointerPaint.AntiAlias = true;

			MinPointerPaint.AntiAlias = true;

			// RefreshSettings then loads the ghost colour and lifetime into the shared static
			// fields.
			BackgroundShadow = true;
            RefreshSettings();
        }        

        /// <summary>
        /// The preference stores the lifetime in seconds, defaulting to 3, which becomes 3000 ms.
        /// The fade is capped at 3000 ms. A 5 s life holds the ghost at full strength for 2000 ms
        /// and then fades it over 3000 ms. A 2 s life fades for the whole 2000 ms. A stored 0 makes
        /// both 0, and DrawPointer then skips expiry so ghosts stay. Nothing changes when
        /// Application.Context is null.
        /// </summary>
        public static void RefreshSettings()
        {
            if (Application.Context != null)
            {
                // The preferences file is named after the package of Activity1.act.
                ISharedPreferences preferences = Application.Context.GetSharedPreferences(Activity1.act.PackageName, FileCreationMode.Private);
                ghostColor = preferences.GetInt("ghost_color", (int)Color.Red);

                MaxPointerPaint.Color = new Color(ghostColor);
                MinPointerPaint.Color = new Color(ghostColor);
                MaxTextPaint.Color = new Color(ghostColor);
                ghostLiftTime = preferences.GetInt("ghost_life_time", 3) * 1000;
                ghostFadeOutTime = ghostLiftTime > 3000 ? 3000 : ghostLiftTime;
            }
        }

        /// <summary>
        /// Reapplies theme colours to the themed paints. RedlinePaint, SubPointerPaint and
        /// PointerCenterPaint keep their constructor colours, and the ghost paints keep
        /// RefreshSettings' colour.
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
			RevLimitPointerPaint.Color = GlobalVars.DashColorSettings.DashRevLimitColor;			
		}

		/// <summary>
		/// Applies alpha to the listed instance paints only. ValueTextPaint, LinePaint,
		/// RevLimitPointerPaint and the static ghost paints keep their own alpha, which for the
		/// ghosts comes from the fade in DrawPointer.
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
        /// Per-frame pass, drawn in order so that later items paint over earlier ones: value text,
        /// then the ghosts inside DrawPointer, then the rev-limit and sub needles, the main needle,
        /// the hub circle, and the centre disc with the second value.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            InitNames();
            PointerType = GlobalVars.DashColorSettings.PointerType;
            // The rev limit is read as the raw Value of a fixed data item, without CustomUnit
            // conversion, and mapped on the same scale.
            double revLimit = rtDataHandler[487].Value;
            // Rebuilt every frame so the geometry follows the current item rect.
            InitRects();
            DrawValueText(canvas);
            DrawPointer(canvas);
            if (ShowRevLimit)
            {
                double angle = ValueToAngle(revLimit);
                drawPointer(angle, markerMiddleRect, markerPath, RevLimitPointerPaint, canvas, rect);
            }
            if (ShowSubPointer)
            {
                // The sub needle shows another fixed data item, converted to CustomUnit when one
                // is set, on this gauge's scale.
                subPointerAngle = ValueToAngle(CustomUnit != "" && CustomUnit != null ? rtDataHandler[81].GetValue(CustomUnit) : rtDataHandler[81].Value);
                drawPointer(subPointerAngle, markerMiddleRect, markerPath, SubPointerPaint, canvas, rect);
            }
            // The main needle goes last among the needles so it sits on top. The hub circle is
            // then drawn over its pivot.
            drawPointer(pointerAngle, markerMiddleRect, markerPath, PointerPaint, canvas, rect);
            canvas.DrawCircle((rect.CenterX()), (rect.CenterY()), (height * 0.05f), PointerCenterPaint);
            // In double-value mode the centre disc covers the needle roots before the second value
            // is written onto it.
            if (UseDoubleValue)
            {
                DrawCenterDotArea(canvas);
                DrawMiddleValue(canvas);
            }
        }

        bool connected = false;
        bool AnimationStarted = false;
        double currentValue = 0;
        /// <summary>
        /// Refreshes per-pass display strings from the item at ItemIndex. Draw and SetStaticDrawing
        /// both call it before anything reads valueStr, nameStr or unitStr.
        /// </summary>
        private void InitNames()
        {
            UseDoubleValue = SecondItemIndex != -1;
            valueStr = rtDataHandler[ItemIndex].ToString(CustomUnit, true);
            nameStr = rtDataHandler[ItemIndex].ShortName;
            // CustomUnit wins when it is non-empty; otherwise the item's own unit is used.
            unitStr = CustomUnit != "" && CustomUnit != null ? CustomUnit : rtDataHandler[ItemIndex].Unit;
            if (nameStr == MAP && unitStr == Bar)
                nameStr = Boost;
            // For example, unit "Bar" with MarkerScale 10 becomes "Bar x10", matching the divided
            // tick labels.
            if (MarkerScale != 1)
                unitStr += " x" + MarkerScale.ToString();            
        }

        private void DrawBackground(List<DrawableObject> StaticLayer)
        {
            // The lambda reads the rect field when it runs, not when it is queued.
            StaticLayer.Add(new DrawableObject((c) =>
            {
                c.DrawOval(rect, FillPaint);
            }));
        }

        /// <summary>
        /// Builds the static layer in paint order. InitRects runs first because every builder reads
        /// the rects and height. InitNames runs before DrawText because DrawText needs nameStr and
        /// unitStr. DrawValueRect runs last and sets valueRect, which Draw depends on afterwards.
        /// </summary>
        public override void SetStaticDrawing(List<DrawableObject> StaticLayer)
        {
            InitRects();
            base.SetStaticDrawing(StaticLayer);
            InitNames();

            DrawBackground(StaticLayer);
            DrawRedlineShadow(StaticLayer);
            DrawRedline(StaticLayer);
            DrawBigLines(StaticLayer);
            DrawSmallLines(StaticLayer);
            DrawText(StaticLayer);
            StaticLayer.Add(new DrawableObject((c) =>
            {
                c.DrawCircle((rect.CenterX()), (rect.CenterY()), (height * 0.05f), PointerCenterPaint);
            }));
            if (DrawBorder)
            {
                StaticLayer.Add(new DrawableObject((c) =>
                {
                    c.DrawOval(rect, BorderPaint);
                }));
            }
            DrawValueRect(StaticLayer);
        }

        /// <summary>
        /// Recomputes the centre, height and concentric rings from GetItemRect. For height 200 the
        /// insets are 7, 16, 20, 25 and 60 px on each side: marker outer, marker middle, red-zone
        /// inner, marker inner, and both 0.3 shadow rects.
        /// </summary>
        private void InitRects()
        {
            rect = GetItemRect();

            center.Set(rect.CenterX(), rect.CenterY());
            height = rect.Height();

            markerOuterRect.Set(rect);
            markerMiddleRect.Set(rect);
            shadowInnerRect.Set(rect);
            redlineInnerRect.Set(rect);
            markerInnerRect.Set(rect);
            InnerFaceShadowRect.Set(rect);
            markerOuterRect.Inset(0.035f * height, 0.035f * height);
            markerMiddleRect.Inset(0.08f * height, 0.08f * height);
            shadowInnerRect.Inset(0.3f * height, 0.3f * height);
            redlineInnerRect.Inset(0.1f * height, 0.1f * height);
            InnerFaceShadowRect.Inset(0.3f * height, 0.3f * height);
            markerInnerRect.Inset(0.125f * height, 0.125f * height);
        }

        private void DrawPointer(Canvas canvas)
        {			
			// The sweep starts only before the first sweep has finished, while Bluetooth reports
			// CONNECTED and OnConnectSweep is on, and AnimationStarted limits it to one launch.
			// While that condition holds, currentValue comes from the animator's Update events.
			// Otherwise, whenever the animator is idle, it takes the live value, converted to
			// CustomUnit when one is set.
			if (!connected && BTComHandlerTask.conStatus == BTComHandlerTask.ConnectionStatus.CONNECTED && GlobalVars.OnConnectSweep)
            {
                if (!AnimationStarted)
                {
                    // The animator is started on the main looper thread, so a call from any other
                    // thread is posted there instead.
                    if (Looper.MainLooper.IsCurrentThread)
                        RunAnimator();
                    else
                        new Handler(Looper.MainLooper).Post(RunAnimator);
                    AnimationStarted = true;
                }
            }
            else if (!animator.IsRunning)
                currentValue = CustomUnit != "" && CustomUnit != null ? rtDataHandler[ItemIndex].GetValue(CustomUnit) : rtDataHandler[ItemIndex].Value;
            // The needle angle comes from currentValue, which is either the live reading or the
            // sweep value.
            pointerAngle = ValueToAngle(currentValue);
            
            // Ghost tracking uses the raw Value even when CustomUnit is set, but it stores this
            // frame's pointerAngle and valueStr, which are in display units.
            cvalue = rtDataHandler[ItemIndex].Value;
			increasing = cvalue > preValue;
            // A new peak needs a reading at or above the stored peak and strictly above the
            // previous frame, so a flat reading does not restart the timer. Because maxValue stays
            // at 0 or above, a negative reading never becomes the ghost max.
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
            // Mirror of the peak capture for lows. Because minValue stays at or below 100000,
            // readings above 100000 never become the ghost min.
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
            // The fade window is the last ghostFadeOutTime ms of the ghost's life; past
            // ghostLiftTime the ghost is hidden. A lifetime of 0 skips this block, so ghosts never
            // expire.
            if (ghostLiftTime > 0)
            {
                if (lastMaxSpan > (ghostLiftTime - ghostFadeOutTime) && lastMaxSpan < ghostLiftTime)
                {
                    // Alpha falls linearly to 0 at the end of life. With life 3000 and fade 3000,
                    // a span of 1500 gives (1500 · 255 / 3000) = 127.
                    MaxTextPaint.Alpha = (int)((ghostLiftTime - lastMaxSpan) * 255 / ghostFadeOutTime);
                    MaxPointerPaint.Alpha = (int)((ghostLiftTime - lastMaxSpan) * 255 / ghostFadeOutTime);
                }
                else if (lastMaxSpan > ghostLiftTime && showMax && ghostLiftTime > 0)
                {
                    // On expiry the peak resets to 0, so the next rising reading captures a fresh
                    // ghost.
                    showMax = false;
                    if (maxValue > 0)
                        maxValue = 0;
                }
            }

            if (ghostLiftTime > 0) {    
                if (lastMinSpan > (ghostLiftTime - ghostFadeOutTime) && lastMinSpan < ghostLiftTime)
                {
                    MinPointerPaint.Alpha = (int)((ghostLiftTime - lastMinSpan) * 255 / ghostFadeOutTime);
                }
                else if (lastMinSpan > ghostLiftTime && showMin && ghostLiftTime > 0)
                {
                    // On expiry the low resets to the sentinel, so the next falling reading
                    // captures a fresh ghost.
                    showMin = false;
                    if (minValue < 100000)
                        minValue = 100000;                    
                }
            }

            if (showMax && ShowGhostMax)
            {
                // The ghost text is 70% of the value text size, but it is offset using the value
                // paint's width. It sits above the value box and 0.06h right of centre, 0.11h up
                // in double-value mode or 0.12h otherwise.
                MaxTextPaint.TextSize = (float)(0.7 * ValueTextPaint.TextSize);
                maxWidth = ValueTextPaint.MeasureText(maxValueStr);
                if (UseDoubleValue)
                    canvas.DrawText(maxValueStr, valueRect.CenterX() - maxWidth / 2f + height * 0.06f, valueRect.CenterY() - height * 0.11f + ValueTextPaint.TextSize * 0.4f, MaxTextPaint);
                else
                    canvas.DrawText(maxValueStr, valueRect.CenterX() - maxWidth / 2f + height * 0.06f, valueRect.CenterY() - height * 0.12f + ValueTextPaint.TextSize * 0.4f, MaxTextPaint);
                drawPointer(maxPointerAngle, markerMiddleRect, markerPath, MaxPointerPaint, canvas, rect);
            }

            if (showMin && ShowGhostMin)
            {
                drawPointer(minPointerAngle, markerMiddleRect, markerPath, MinPointerPaint, canvas, rect);

            }
        }

        /// <summary>
        /// Sweeps MinValue to MaxValue in 750 ms, then reverses once back to MinValue, for 1500 ms
        /// in total. The handlers are attached on each start, but AnimationStarted allows only one.
        /// AnimationEnd sets connected, which sends DrawPointer back to live values.
        /// </summary>
        private void RunAnimator()
        {
            if (!animator.IsRunning)
            {                
                animator.SetFloatValues((float)MinValue, (float)MaxValue);
                animator.SetDuration(750);
                animator.RepeatMode = ValueAnimatorRepeatMode.Reverse;
                animator.RepeatCount = 1;

                animator.Update += (sender, args) =>
                {
                    currentValue = (float)args.Animation.AnimatedValue;
                };
                animator.AnimationEnd += (s, o) =>
                {
                    connected = true;
                };
                animator.Start();
            }
        }

        /// <summary>
        /// Queues the name above the centre and the unit below it. Both move further out in
        /// double-value mode (0.2h) to clear the centre disc. The string and position are copied
        /// into locals because textPt and the string fields are reused before the lambdas run.
        /// </summary>
        private void DrawText(List<DrawableObject> StaticLayer)
        {
            if (UseDoubleValue)
            {
                textPt.Set(rect.CenterX(), rect.CenterY() - height * 0.2f);
            }
            else
            {
                textPt.Set(rect.CenterX(), rect.CenterY() - height * 0.15f);
            }

            // The target height is 0.05 · 1.33 ≈ 0.067 of the gauge height, with a width limit of
            // 0.3h; the unit text uses the same pair.
            nameTextHeight = 0.05f * height * 1.33f;

            MDashStatic.DetermineMaxTextSize(nameStr, NameTextPaint, nameTextHeight, height * 0.3f);
            string t = nameStr;
            float x = textPt.X;
            float y = textPt.Y;
            StaticLayer.Add(new DrawableObject((c) =>
            {
                // Lowering the baseline by half the text size centres the text roughly on the
                // point.
                c.DrawText(t, x, y + NameTextPaint.TextSize * 0.5f, NameTextPaint);
            }));

            if (UseDoubleValue)
            {
                textPt.Set(rect.CenterX(), rect.CenterY() + height * 0.2f);
            }
            else
            {
                textPt.Set(rect.CenterX(), rect.CenterY() + height * 0.16f);
            }

            nameTextHeight = 0.05f * height * 1.33f;

            MDashStatic.DetermineMaxTextSize(unitStr, UnitTextPaint, nameTextHeight, height * 0.3f);
            string t1 = unitStr;
            float x1 = textPt.X;
            float y1 = textPt.Y;
            StaticLayer.Add(new DrawableObject((c) =>
            {
                c.DrawText(t1, x1, y1 + UnitTextPaint.TextSize * 0.5f, UnitTextPaint);
            }));
        }

        /// <summary>
        /// The value text targets 0.06 · 1.33 ≈ 0.08h in height within the value box's width. The
        /// baseline is lowered by 0.4 of the text size so the text sits mid-box.
        /// </summary>
        private void DrawValueText(Canvas canvas)
        {
            valueTextHeight = 0.06f * height * 1.33f;

            MDashStatic.DetermineMaxTextSize(valueStr, ValueTextPaint, valueTextHeight, valueRect.Width());
            canvas.DrawText(valueStr, valueRect.CenterX(), valueRect.CenterY() + ValueTextPaint.TextSize * 0.4f, ValueTextPaint);
        }

        private void DrawValueRect(List<DrawableObject> StaticLayer)
        {
            // Starts as a point 0.36h below the centre, and the negative inset grows it to 0.38h ×
            // 0.12h. For height 200 that is a 76 × 24 box centred 72 px below, with 3.6 px
            // corners.
            valueRect.Set(rect.CenterX(), rect.CenterY() + height * 0.36f, rect.CenterX(), rect.CenterY() + height * 0.36f);
            valueRect.Inset(-height * 0.19f, -height * 0.06f);

            valuePath.Rewind();
            valuePath.AddRoundRect(valueRect, height * 0.018f, height * 0.018f, Path.Direction.Cw);
            StaticLayer.Add(new DrawableObject((c) =>
            {
                c.DrawPath(valuePath, ValueFillPaint);
            }));
            if (DrawBorder)
            {
                StaticLayer.Add(new DrawableObject((c) =>
                {
                    c.DrawPath(valuePath, BorderPaint);
                }));
            }
        }

        /// <summary>
        /// Queues StepCount + 1 big ticks and their value labels, the first at MinValue and the
        /// last at MaxValue.
        /// </summary>
        private void DrawBigLines(List<DrawableObject> StaticLayer)
        {
            markerTextHeight = 0.06f * height * 1.33f;
            this.BigLinesPath.Rewind();
            // All labels share one text size, fitted to MaxValue's text with a 0.2h width limit.
            MDashStatic.DetermineMaxTextSize(MaxValue.ToString(), MarkerTextPaint, markerTextHeight, height * 0.2f);


            for (i = 0; i < StepCount + 1; i++)
            {
                

                markerAngle = ScaleToAngle((i / (double)StepCount));
                // Each tick gets its own Path, because every queued lambda must keep its own
                // shape; this local hides the field of the same name.
                Path BigLinesPath = new Path();
                // Quad from the outer ring to the inner marker ring, ±0.02 rad either side of the
                // tick angle.
                BigLinesPath.MoveTo((float)(markerOuterRect.Width() * 0.5 * Math.Sin(markerAngle - 0.02)) + markerOuterRect.CenterX(), (float)(markerOuterRect.Height() * 0.5 * Math.Cos(markerAngle - 0.02)) + markerOuterRect.CenterY());
                BigLinesPath.LineTo((float)(markerOuterRect.Width() * 0.5 * Math.Sin(markerAngle + 0.02)) + markerMiddleRect.CenterX(), (float)(markerOuterRect.Height() * 0.5 * Math.Cos(markerAngle + 0.02)) + markerMiddleRect.CenterY());
                BigLinesPath.LineTo((float)(markerInnerRect.Width() * 0.5 * Math.Sin(markerAngle + 0.02)) + markerMiddleRect.CenterX(), (float)(markerInnerRect.Height() * 0.5 * Math.Cos(markerAngle + 0.02)) + markerMiddleRect.CenterY());
                BigLinesPath.LineTo((float)(markerInnerRect.Width() * 0.5 * Math.Sin(markerAngle - 0.02)) + markerMiddleRect.CenterX(), (float)(markerInnerRect.Height() * 0.5 * Math.Cos(markerAngle - 0.02)) + markerMiddleRect.CenterY());

                StaticLayer.Add(new DrawableObject((c) =>
                {
                    c.DrawPath(BigLinesPath, LinePaint);
                }));

                // For example, Min 0, Max 10000, StepCount 10, i 3 and MarkerScale 1000 gives 3000
                // / 1000 = 3.
                markerValue = (i / (double)StepCount) * (MaxValue - MinValue) + MinValue;
                markerValue /= MarkerScale;

                // The label sits at 0.4 of the inner ring's width, which is 80% of its radius,
                // just inside the ticks.
                ValueTextPt.Set((float)(markerInnerRect.Width() * 0.4 * Math.Sin(markerAngle)) + markerInnerRect.CenterX(), (float)(markerInnerRect.Height() * 0.4 * Math.Cos(markerAngle)) + markerInnerRect.CenterY());
                // Copied to locals because markerValue and ValueTextPt change on the next
                // iteration before the lambda runs.
                double t3 = markerValue;
                float x3 = ValueTextPt.X;
                float y3 = ValueTextPt.Y;

                StaticLayer.Add(new DrawableObject((c) =>
                {
                    // "0.#" keeps at most one decimal, so 8.0 prints as "8" and 1234.56 as
                    // "1234.6".
                    c.DrawText(t3.ToString("0.#"), x3, y3 + MarkerTextPaint.TextSize * 0.5f, MarkerTextPaint);
                }));
            }
        }

        private void DrawSmallLines(List<DrawableObject> StaticLayer)
        {
            // StepCount · SmallStepCount + 1 thin ticks; for 10 × 5 that is 51. Every fifth one
            // falls under a big tick.
            for (i = 0; i < StepCount * SmallStepCount + 1; i++)
            {
                Path SmallLinesPath = new Path();
                double smallMarkerAngle = ScaleToAngle((i / (double)(StepCount * SmallStepCount)));
                // Quad from the outer ring to the middle ring, ±0.005 rad, which is a quarter of a
                // big tick's width.
                SmallLinesPath.MoveTo((float)(markerOuterRect.Width() * 0.5 * Math.Sin(smallMarkerAngle - 0.005)) + markerOuterRect.CenterX(), (float)(markerOuterRect.Height() * 0.5 * Math.Cos(smallMarkerAngle - 0.005)) + markerOuterRect.CenterY());
                SmallLinesPath.LineTo((float)(markerOuterRect.Width() * 0.5 * Math.Sin(smallMarkerAngle + 0.005)) + markerMiddleRect.CenterX(), (float)(markerOuterRect.Height() * 0.5 * Math.Cos(smallMarkerAngle + 0.005)) + markerMiddleRect.CenterY());
                SmallLinesPath.LineTo((float)(markerMiddleRect.Width() * 0.5 * Math.Sin(smallMarkerAngle + 0.005)) + markerMiddleRect.CenterX(), (float)(markerMiddleRect.Height() * 0.5 * Math.Cos(smallMarkerAngle + 0.005)) + markerMiddleRect.CenterY());
                SmallLinesPath.LineTo((float)(markerMiddleRect.Width() * 0.5 * Math.Sin(smallMarkerAngle - 0.005)) + markerMiddleRect.CenterX(), (float)(markerMiddleRect.Height() * 0.5 * Math.Cos(smallMarkerAngle - 0.005)) + markerMiddleRect.CenterY());
                StaticLayer.Add(new DrawableObject((c) =>
                {
                    c.DrawPath(SmallLinesPath, LinePaint);
                }));
            }
        }

        /// <summary>
        /// Queues the red band between the outer ring and redlineInnerRect. It goes out along the
        /// start angle, along the inner arc, back out at the end, and returns along the outer arc.
        /// </summary>
        private void DrawRedline(List<DrawableObject> StaticLayer)
        {
            if (RedLineType != RedlineEnum.None)
            {
                redlinePath.Rewind();
				// With Min 0, Max 10000 and RedLineStart 8500: the start is −274.5°, the end is
				// −315° and the sweep is −40.5°.
				if (RedLineType == RedlineEnum.High)
				{
					redlineStartAngle = ValueToAngle(RedLineStart);
					redlineEndAngle = ValueToAngle(MaxValue);
                    redlineSweepAngle = redlineEndAngle - redlineStartAngle;

                    redlinePath.MoveTo((float)(markerOuterRect.Width() * 0.5 * Math.Sin(redlineStartAngle)) + markerOuterRect.CenterX(), (float)(markerOuterRect.Height() * 0.5 * Math.Cos(redlineStartAngle)) + markerOuterRect.CenterY());
                    redlinePath.LineTo((float)(redlineInnerRect.Width() * 0.5 * Math.Sin(redlineStartAngle)) + redlineInnerRect.CenterX(), (float)(redlineInnerRect.Height() * 0.5 * Math.Cos(redlineStartAngle)) + redlineInnerRect.CenterY());
                    // Android wants 90° − start = 4.5°. Here end + sweep = −355.5°, which is the
                    // same angle, and that only holds because the end is always MaxValue's −315°.
                    // The arc then sweeps +40.5° clockwise.
                    redlinePath.ArcTo(redlineInnerRect, (float)((redlineEndAngle + redlineSweepAngle) * 180 / Math.PI), (float)(-redlineSweepAngle * 180 / Math.PI));
                    redlinePath.LineTo((float)(markerOuterRect.Width() * 0.5 * Math.Sin(redlineEndAngle)) + markerOuterRect.CenterX(), (float)(markerOuterRect.Height() * 0.5 * Math.Cos(redlineEndAngle)) + markerOuterRect.CenterY());
                    // −315° is 45°, which equals 90° − (−315°) modulo 360, so the end angle can be
                    // passed directly. The arc sweeps −40.5° back to the start.
                    redlinePath.ArcTo(markerOuterRect, (float)((redlineEndAngle) * 180 / Math.PI), (float)((redlineSweepAngle) * 180 / Math.PI));
                    StaticLayer.Add(new DrawableObject((c) =>
                    {
                        c.DrawPath(redlinePath, RedlinePaint);
                    }));				
				}
                else
                {                    
					// With RedLineStart 1500: the start is MinValue's −45°, the end is −85.5° and
					// the sweep is −40.5°.
					redlineStartAngle = ValueToAngle(MinValue);
					redlineEndAngle = ValueToAngle(RedLineStart);
                    redlineSweepAngle = redlineEndAngle - redlineStartAngle;
                    
                    redlinePath.MoveTo((float)(markerOuterRect.Width() * 0.5 * Math.Sin(redlineStartAngle)) + markerOuterRect.CenterX(), (float)(markerOuterRect.Height() * 0.5 * Math.Cos(redlineStartAngle)) + markerOuterRect.CenterY());
                    redlinePath.LineTo((float)(redlineInnerRect.Width() * 0.5 * Math.Sin(redlineStartAngle)) + redlineInnerRect.CenterX(), (float)(redlineInnerRect.Height() * 0.5 * Math.Cos(redlineStartAngle)) + redlineInnerRect.CenterY());
                    // Start − 180° = −225°, which is 135° = 90° − (−45°); this relies on the start
                    // being MinValue's angle.
                    redlinePath.ArcTo(redlineInnerRect, (float)((redlineStartAngle - Math.PI) * 180 / Math.PI), (float)(-redlineSweepAngle * 180 / Math.PI));
                    redlinePath.LineTo((float)(markerOuterRect.Width() * 0.5 * Math.Sin(redlineEndAngle)) + markerOuterRect.CenterX(), (float)(markerOuterRect.Height() * 0.5 * Math.Cos(redlineEndAngle)) + markerOuterRect.CenterY());
                    // This simplifies to MaxAngle − start − end = −315 + 45 − e = −270° − e, which
                    // is 90° − e modulo 360. For e = −85.5° that gives 175.5°, and the arc sweeps
                    // −40.5° back to 135°.
                    redlinePath.ArcTo(markerOuterRect, (float)(((redlineEndAngle - (redlineStartAngle + redlineEndAngle)) + (ValueToAngle(MaxValue) - redlineEndAngle)) * 180 / Math.PI), (float)(redlineSweepAngle * 180 / Math.PI));
                    StaticLayer.Add(new DrawableObject((c) =>
                    {
                        c.DrawPath(redlinePath, RedlinePaint);
                    }));
                }
            }
        }

        private void DrawRedlineShadow(List<DrawableObject> StaticLayer)
        {
            Color col = GlobalVars.DashColorSettings.ShadowColor;                        

            float middle = (GetItemRect().Height() / 2.0f);
            
            // With null positions the three colours fall at 0, 0.5 and 1 of a radius equal to half
            // the item height. The inner half stays clear and the outer half ramps to the shadow
            // colour at alpha 100.
            innerGradient = new RadialGradient(InnerFaceShadowRect.CenterX(), InnerFaceShadowRect.CenterY(), middle,
            new int[] { (int)Color.Transparent, (int)Color.Transparent, (int)new Color(col.R, col.G, col.B, 100) },
            null, Shader.TileMode.Clamp);
            FaceShadowPaint.ClearShadowLayer();
            FaceShadowPaint.SetShader(innerGradient);

			redlineStartAngle = ValueToAngle(MinValue);
			redlineEndAngle = ValueToAngle(MaxValue);
			redlineSweepAngle = redlineEndAngle - redlineStartAngle;

            redlinePath.Rewind();
            redlinePath.MoveTo((float)(markerOuterRect.Width() * 0.5 * Math.Sin(redlineStartAngle)) + markerOuterRect.CenterX(), (float)(markerOuterRect.Height() * 0.5 * Math.Cos(redlineStartAngle)) + markerOuterRect.CenterY());
            redlinePath.LineTo((float)(InnerFaceShadowRect.Width() * 0.5 * Math.Sin(redlineStartAngle)) + InnerFaceShadowRect.CenterX(), (float)(InnerFaceShadowRect.Height() * 0.5 * Math.Cos(redlineStartAngle)) + InnerFaceShadowRect.CenterY());
            redlinePath.ArcTo(InnerFaceShadowRect, (float)((redlineEndAngle + redlineSweepAngle) * 180 / Math.PI), (float)(-redlineSweepAngle * 180 / Math.PI));
            redlinePath.LineTo((float)(markerOuterRect.Width() * 0.5 * Math.Sin(redlineEndAngle)) + markerOuterRect.CenterX(), (float)(markerOuterRect.Height() * 0.5 * Math.Cos(redlineEndAngle)) + markerOuterRect.CenterY());
            redlinePath.ArcTo(markerOuterRect, (float)(redlineEndAngle * 180 / Math.PI), (float)(redlineSweepAngle * 180 / Math.PI));


            // Square with the same radius as the gradient, so the shadow reaches the face edge.
            var RectInner = new RectF(InnerFaceShadowRect.CenterX() - middle, InnerFaceShadowRect.CenterY() - middle, InnerFaceShadowRect.CenterX() + middle, InnerFaceShadowRect.CenterY() + middle);
            StaticLayer.Add(new DrawableObject((c) =>
            {
                // Start 135° with a 270° sweep covers the dial's span from lower-left clockwise to
                // lower-right, and useCenter fills it as a wedge.
                c.DrawArc(RectInner, 135, 270, true, FaceShadowPaint);
            }));
        }

        /// <summary>
        /// Radial shadow from the shadow colour at alpha 175 in the centre to transparent at 0.15
        /// of the rect height, queued as a plain Action on the given list.
        /// </summary>
        private void DrawCenterdotShadow(List<Action<Canvas>> StaticLayer)
        {
            Color col = GlobalVars.DashColorSettings.ShadowColor;
           
            float innerRadius = (rect.Height() * 0.15f);
            RadialGradient innerGradient = new RadialGradient(rect.CenterX(), rect.CenterY(), innerRadius, 
            new int[] { (int)new Color(col.R, col.G, col.B,  175), (int)Color.Transparent }, null, Shader.TileMode.Clamp);
            CentrumShadowPaint.SetShader(innerGradient);
            StaticLayer.Add((c) =>
            {
                c.DrawCircle(rect.CenterX(), rect.CenterY(), innerRadius, CentrumShadowPaint);                
            });
        }

        /// <summary>
        /// Lower-case drawPointer picks the needle shape; Default and any unlisted type use the
        /// static DrawPointer. Its arguments are passed through unchanged, so ghost, sub and
        /// rev-limit needles use the same shape as the main one.
        /// </summary>
        private void drawPointer(double pointerAngle, RectF markerMiddleRect, Path markerPath, Paint pointerPaint, Canvas canvas, RectF rect)
        {
            switch (PointerType)
            {
                case NeedleType.Default:
                    DrawPointer(pointerAngle, markerMiddleRect, markerPath, pointerPaint, canvas, rect);
                    break;
                case NeedleType.Minimal:
                    DrawMinimalPointer(pointerAngle, markerMiddleRect, markerPath, pointerPaint, canvas, rect);
                    break;
                case NeedleType.Big:
                    DrawBigPointer(pointerAngle, markerMiddleRect, markerPath, pointerPaint, canvas, rect);
                    break;
                default:
                    DrawPointer(pointerAngle, markerMiddleRect, markerPath, pointerPaint, canvas, rect);
                    break;
            }
        }

        private double GetCorrectAngle(double pointerangle)
        {
            pointerAngle = -pointerAngle;
            double degree = pointerAngle * (180 / Math.PI);
            degree += 90;
            return degree * (Math.PI / 180);
        }

        /// <summary>
        /// Writes the second item's value, unconverted, in a centre square inset 0.35h, which is
        /// 0.3h across, with a width limit of 90% of that. It shares ValueTextPaint with
        /// DrawValueText, and Draw calls it after DrawValueText and DrawPointer have drawn.
        /// </summary>
        private void DrawMiddleValue(Canvas canvas)
        {
            if (SecondItemIndex != -1)
            {
                RectF valueRect = new RectF();
                valueRect.Set(rect);
                valueRect.Inset(0.35f * height, 0.35f * height);

                String valueStr = rtDataHandler[SecondItemIndex].ToString("", true);
                
				MDashStatic.DetermineMaxTextSize(valueStr, ValueTextPaint, 100, valueRect.Width() - valueRect.Width() / 10F);
                canvas.DrawText(valueStr, valueRect.CenterX(), valueRect.CenterY() + ValueTextPaint.TextSize * 0.4f, ValueTextPaint);
            }
        }

        /// <summary>
        /// Covers the needle roots with a disc of radius 0.15h in face colour and border. It then
        /// adds a shadow ring that stays clear to half the radius and darkens to alpha 175 at the
        /// edge.
        /// </summary>
        private void DrawCenterDotArea(Canvas canvas)
        {
            if (SecondItemIndex != -1)
            {
                RectF valueRect = new RectF();
                valueRect.Set(rect);
                valueRect.Inset(0.35f * height, 0.35f * height);
                var middle = valueRect.Height() / 2.0f;
                canvas.DrawCircle(rect.CenterX(), rect.CenterY(), middle, FillPaint);
                canvas.DrawCircle(rect.CenterX(), rect.CenterY(), middle, BorderPaint);
                Color col = GlobalVars.DashColorSettings.ShadowColor;               
                middle = valueRect.Height() * 0.5f;
                innerGradient = new RadialGradient(valueRect.CenterX(), valueRect.CenterY(), middle,
                    new int[] { (int)Color.Transparent, (int)new Color(col.R, col.G, col.B, 175) },
                new float[] {0.5f,1}, Shader.TileMode.Clamp);
                CentrumShadowPaint.ClearShadowLayer();
                CentrumShadowPaint.SetShader(innerGradient);

                canvas.DrawCircle(rect.CenterX(), rect.CenterY(), middle, CentrumShadowPaint);
            }
        }

        /// <summary>
        /// Negating, converting to degrees and adding 90 gives Android's angle 90° − a; a = −π
        /// becomes 270°, straight up. The line runs from 0.9 of the half-width on the needle side
        /// through the centre to a quarter of the half-width behind it. The new paint copies the
        /// colour, which carries the caller's alpha, so ghost fades still show.
        /// </summary>
        private void DrawMinimalPointer(double pointerAngle, RectF markerMiddleRect, Path markerPath, Paint pointerPaint, Canvas canvas, RectF rect)
        {
            markerPath.Rewind();
            pointerAngle = -pointerAngle;
            double degree = pointerAngle * (180 / Math.PI);
            degree += 90;
            pointerAngle = degree * (Math.PI / 180);
            float outerRadius = rect.Width() / 2; 
            
            float innerRadius = outerRadius / 4;
            float ox = (float)(rect.CenterX() + ((outerRadius - outerRadius / 10) * Math.Cos(pointerAngle)));
            float oy = (float)(rect.CenterY() + ((outerRadius - outerRadius / 10) * Math.Sin(pointerAngle)));
            float ix = (float)(rect.CenterX() + -innerRadius * Math.Cos(pointerAngle));
            float iy = (float)(rect.CenterY() + -innerRadius * Math.Sin(pointerAngle));
            
            
            markerPath.MoveTo(ox, oy);
            markerPath.LineTo(ix, iy);
            Paint newPaint = new Paint()
            {
                Color = pointerPaint.Color,StrokeWidth = gridSize.X,AntiAlias = true,TextSize = 14
            };
            newPaint.SetStyle(Paint.Style.Stroke);
            canvas.DrawPath(markerPath, newPaint);
        }

        private double GetRadianer(double grader)
        {
            return grader * (Math.PI / 180);
        }

        /// <summary>
        /// Filled tapered needle. For width 300: the tip is at 135 px, the half-width at the pivot
        /// is 7.5 px, and the two tail points are 30 px behind the centre at ±2°.
        /// </summary>
        private void DrawBigPointer(double pointerAngle, RectF markerMiddleRect, Path markerPath, Paint pointerPaint, Canvas canvas, RectF rect)
        {
            markerPath.Rewind();
            pointerAngle = -pointerAngle;
            double degree = pointerAngle * (180 / Math.PI);
            degree += 90;
            pointerAngle = degree * (Math.PI / 180);
            float outerRadius = rect.Width() / 2;            
            float innerRadius = outerRadius / 10;
            float middleRadius = innerRadius/2;
            float farInnerRadius = innerRadius * 2;
            float oWidth = outerRadius - (outerRadius / 10);
                        
            // This offset is used as degrees although it comes from pixels: 150 / 150 = 1°, so the
            // tip is 1° wide and the tail spans ±2°.
            float aOffset = outerRadius / 150;
           
            
            float aox = (float)(rect.CenterX() + oWidth * Math.Cos(GetRadianer(degree + aOffset / 2)));
            float aoy = (float)(rect.CenterY() + oWidth * Math.Sin(GetRadianer(degree + aOffset / 2)));           
            float aux = (float)(rect.CenterX() + middleRadius * Math.Cos(GetRadianer(degree + 90)));
            float auy = (float)(rect.CenterY() + middleRadius * Math.Sin(GetRadianer(degree + 90)));
            
            float iflx = (float)(rect.CenterX() - farInnerRadius * Math.Cos(GetRadianer(degree - aOffset * 2)));
            float ifly = (float)(rect.CenterY() - farInnerRadius * Math.Sin(GetRadianer(degree - aOffset * 2)));
            
            float ifrx = (float)(rect.CenterX() - farInnerRadius * Math.Cos(GetRadianer(degree + aOffset * 2)));
            float ifry = (float)(rect.CenterY() - farInnerRadius * Math.Sin(GetRadianer(degree + aOffset * 2)));
            
            float adx = (float)(rect.CenterX() + middleRadius * Math.Cos(GetRadianer(degree - 90)));
            float ady = (float)(rect.CenterY() + middleRadius * Math.Sin(GetRadianer(degree - 90)));
            float abx = (float)(rect.CenterX() + oWidth * Math.Cos(GetRadianer(degree - aOffset / 2)));
            float aby = (float)(rect.CenterY() + oWidth * Math.Sin(GetRadianer(degree - aOffset / 2)));

            // The outline goes tip side, pivot side, both tail points, the other pivot side, then
            // the other tip side, and Close joins it back to the start.
            markerPath.MoveTo(aox, aoy);
            markerPath.LineTo(aux, auy);
            markerPath.LineTo(iflx, ifly);
            markerPath.LineTo(ifrx, ifry);
            markerPath.LineTo(adx, ady);
            markerPath.LineTo(abx, aby);
            Paint newPaint = new Paint(){AntiAlias = true,Dither = true};
            Color c = pointerPaint.Color;
            // The gradient runs from the centre to the tip, losing 80 of alpha; the alpha is
            // floored at 0.
            var shader = new LinearGradient(rect.CenterX(), rect.CenterY(),
                (float)(rect.CenterX() + oWidth * Math.Cos(GetRadianer(degree))),
                (float)(rect.CenterY() + oWidth * Math.Sin(GetRadianer(degree))),
                new int[] { (int)new Color(c.R, c.G, c.B, c.A),
                        (int)new Color(c.R, c.G, c.B, c.A - 80 < 0? 0 : c.A - 80)},
                null,
                Shader.TileMode.Clamp);
            
            newPaint.SetShader(shader);
            markerPath.Close();
            canvas.DrawPath(markerPath, newPaint);
        }

        /// <summary>
        /// Default needle: the tip is 0.52 of the middle ring's width from the centre, 4% past that
        /// ring, and ±0.014 rad wide. Base points lie at 0.05 of the width, ±0.4 rad either side,
        /// and the caller's paint is used unchanged.
        /// </summary>
        private static void DrawPointer(double pointerAngle, RectF markerMiddleRect, Path markerPath, Paint pointerPaint, Canvas canvas, RectF rect)
        {
            markerPath.Rewind();
            markerPath.MoveTo((float)(rect.CenterX() + markerMiddleRect.Width() * 0.52 * Math.Sin(pointerAngle - 0.014)),
                (float)(rect.CenterY() + markerMiddleRect.Height() * 0.52 * Math.Cos(pointerAngle - 0.014)));

            markerPath.LineTo((float)(markerMiddleRect.Width() * 0.52 * Math.Sin(pointerAngle + 0.014)) + rect.CenterX(),
                (float)(markerMiddleRect.Height() * 0.52 * Math.Cos(pointerAngle + 0.014)) + rect.CenterY());

            markerPath.LineTo((float)(markerMiddleRect.Width() * 0.05 * Math.Sin(pointerAngle + 0.4)) + rect.CenterX(),
                (float)(markerMiddleRect.Height() * 0.05 * Math.Cos(pointerAngle + 0.4)) + rect.CenterY());

            markerPath.LineTo((float)(markerMiddleRect.Width() * 0.05 * Math.Sin(pointerAngle - 0.4)) + rect.CenterX(), 
                (float)(markerMiddleRect.Height() * 0.05 * Math.Cos(pointerAngle - 0.4)) + rect.CenterY());

            canvas.DrawPath(markerPath, pointerPaint);
		}

        /// <summary>
        /// Same four-point shape as the default needle, with the tip exactly on the middle ring and
        /// ±0.02 rad wide.
        /// </summary>
        private static void DrawPointerRectangle(double pointerAngle, RectF markerMiddleRect, Path markerPath, Paint pointerPaint, Canvas canvas, RectF rect)
        {
            markerPath.Rewind();
            markerPath.MoveTo((float)(markerMiddleRect.Width() * 0.5 * Math.Sin(pointerAngle - 0.02)) + rect.CenterX(), 
                (float)(markerMiddleRect.Height() * 0.5 * Math.Cos(pointerAngle - 0.02)) + rect.CenterY());

            markerPath.LineTo((float)(markerMiddleRect.Width() * 0.5 * Math.Sin(pointerAngle + 0.02)) + rect.CenterX(),
                (float)(markerMiddleRect.Height() * 0.5 * Math.Cos(pointerAngle + 0.02)) + rect.CenterY());

            markerPath.LineTo((float)(markerMiddleRect.Width() * 0.05 * Math.Sin(pointerAngle + 0.4)) + rect.CenterX(),
                (float)(markerMiddleRect.Height() * 0.05 * Math.Cos(pointerAngle + 0.4)) + rect.CenterY());

            markerPath.LineTo((float)(markerMiddleRect.Width() * 0.05 * Math.Sin(pointerAngle - 0.4)) + rect.CenterX(),
                (float)(markerMiddleRect.Height() * 0.05 * Math.Cos(pointerAngle - 0.4)) + rect.CenterY());

            canvas.DrawPath(markerPath, pointerPaint);
        }
		/// <summary>
		/// Chooses a big-tick count from 5 to 13 that keeps labels alike. For each candidate it
		/// formats every label, counts differing characters over all label pairs, and scores diffs
		/// / count − 2 · count. The lowest score wins.
		/// </summary>
		public static int CalcStepCountFromRange(double minValue, double maxValue, double scale)
		{
			int offset = 4;
            List<double> scores = new List<double>();
            // The post-increment runs the body with offset 5 through 13, so the loop yields nine
            // scores, index 0 standing for 5 steps.
            while (13 > offset++)
			{
                List<string> svalues = new List<string>();
				for (int i = 0; i < offset + 1; i++)
				{
					double value = ((i / (double)offset) * (maxValue - minValue) + minValue);
					value /= scale;
					// The fixed-width format lines up digit positions, so characters can be
					// compared place by place.
					svalues.Add(String.Format("{0:00000.000}", value));
				}
				double diffs = 0;
				// Every ordered pair is counted, so each unordered pair adds twice and a label
				// compared with itself adds nothing.
				foreach (var svalue in svalues)
				{
					foreach (var svalue2 in svalues)
					{
						for (int j = 0; j < Math.Min(svalue.Length, svalue2.Length); j++)
						{
							if (svalue[j] != svalue2[j])
								diffs ++;
						}
					}
				}
				// For 0..10000 at scale 1: five steps differ in 38 characters and score 38/5 − 10
				// = −2.4. Ten steps differ in 128 and score 12.8 − 20 = −7.2, so ten beats five.
				double score = diffs / offset - offset * 2;
				scores.Add(score);
                Console.WriteLine(offset.ToString() + " " + diffs.ToString() + " " + score.ToString());
			}
			// Takes the first index whose score is not above any other, which is the first
			// minimum.
			for (int i = 0; i < scores.Count; i++)
			{
				bool found = false;
				for (int j = 0; j < scores.Count; j++)
				{
					if (scores[i] > scores[j] && i != j)
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					offset = i;
					break;
				}
			}
			// Turns the winning index back into a step count, so index 0 becomes 5.
			offset += 5;
			return offset;
		}
		
		/// <summary>
		/// Returns both ghosts to their sentinels, hides them and restarts their timers, so nothing
		/// shows until a new rise or fall is captured.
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

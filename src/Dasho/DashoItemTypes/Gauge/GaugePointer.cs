/*
 * Draws one gauge needle on an Android canvas, either circular (a needle rotated about a center,
 * with a swept arc) or linear (a bar growing along an axis, with a marker at its end), plus an
 * optional trailing shadow and center circles. InitGaugePointer runs first: it ties every Length
 * member to the owning item's width and height and loads defaults for the chosen GaugeType.
 * AddPointerProps then exposes those members as editable properties. Each draw maps the value to a
 * clamped angle or pixel length and paints from there. In ghost mode the needle instead holds the
 * furthest value reached while rising (or while falling, by GhostType) and fades out, with a 20 ms
 * timer asking the owning item to redraw while it fades.
 */
using System;
using Android;
using Android.Content;
using Android.Graphics;
using System.Timers;
using Android.Util;
using System.Collections.Generic;
using System.Linq;
using AndroidX.Core.Graphics;
using Dasho.Common;
using Dasho;
using Dasho.DashoPropEditors;

namespace Dasho.DashoItemTypes.Gauge
{
	class GaugePointer : Drawer
	{
		/// <summary>
		/// Value, in gauge units, where the ghost was last placed, or the reset threshold (0 for a
		/// rising ghost, 100000 for a falling one) that the first value past it in the tracked
		/// direction replaces.
		/// </summary>
		double ghostValue;
		/// <summary>
		/// Ghost position in the same units as the live pointer: degrees of sweep for circular
		/// gauges, pixels along the bar for linear ones.
		/// </summary>
		float ghostPointerVal;
		/// <summary>
		/// Position, in degrees or pixels, where the current run in the tracked direction began;
		/// the ghost trail is drawn from here to the ghost.
		/// </summary>
		float ghostShadowStart;
		bool showGhost;
		int lastValueDirection;
		/// <summary>
		/// Value seen by the previous ghost-mode draw, used to tell whether the value is now rising
		/// or falling.
		/// </summary>
		double preValue;
		bool increasing;
		bool decreasing;
		double lastGhostSpan;

		public Android.Graphics.Color PointerColor { get; set; }
		public Android.Graphics.Color ShadowColor { get; set; }
		public Android.Graphics.Color ArcPointerColor { get; set; }
		public Android.Graphics.Color CircleColor { get; set; }
		public Android.Graphics.Color CircleShadowColor { get; set; }
		public Length ArcPointerWidth { get; set; }
		public Length PointerLength { get; set; }
		public Length PointerCloseWidth { get; set; }
		public Length PointerFarWidth { get; set; }
		public Length ArcPointerRad { get; set; }
		public Length PointerRad { get; set; }
		public float StartAngle { get; set; }
		public float CircularRange { get; set; }
		public float CircularShadowRange { get; set; }
		public float CircularShadowShift { get; set; }
		public Length LinearRange { get; set; }
		public Length LinearShadowRange { get; set; }
		public Length LinearShadowShift { get; set; }
		public Length CircleRad { get; set; }
		public Length CircleShadowRad { get; set; }
		public GaugeType GaugeType { get; set; }
		public float MinValue { get; set; }
		public float MaxValue { get; set; }

		/// <summary>
		/// Puts the ghost threshold back at the sentinel for the current GhostType, so a changed
		/// type starts tracking from scratch. Only the threshold is reset; a visible ghost keeps
		/// its position until it is overtaken or expires.
		/// </summary>
		public void SettingsSaved()
		{
			if (GhostType == (int)GhostTypes.DecreaseMax)
			{
				ghostValue = 100000;
			}
			else
			{
				ghostValue = 0;
			}
		}

		public bool IsGhostPointer { get; set; }
		public int GhostType { get; set; }
		/// <summary>
		/// Zero acts like a negative lifetime: draw runs its fade and expiry checks only when this
		/// is above 0.
		/// </summary>
		public int GhostLifeTime { get; set; } = 3000;    // every negative number means infinity
		public int GhostFadeOutTime { get; set; } = 3000;
		DateTime lastGhostHit = DateTime.Now;
		int ghostAlpha = 255;
		/// <summary>
		/// While running, it fires every 20 ms so the fade keeps moving even when the value does
		/// not change.
		/// </summary>
		System.Timers.Timer updateGhostAlpahTimer = new System.Timers.Timer();

		/// <summary>
		/// Every Length starts at zero pixels; InitGaugePointer later binds them to the item size
		/// and sets the real defaults.
		/// </summary>
		public GaugePointer(Context context) : base(context)
		{
			PointerLength = new Length(context, "0p");
			ArcPointerWidth = new Length(context, "0p");
			PointerCloseWidth = new Length(context, "0p");
			PointerFarWidth = new Length(context, "0p");
			PointerRad = new Length(context, "0p");
			ArcPointerRad = new Length(context, "0p");
			LinearRange = new Length(context, "0p");
			LinearShadowRange = new Length(context, "0p");
			LinearShadowShift = new Length(context, "0p");
			CircleRad = new Length(context, "0p");
			CircleShadowRad = new Length(context, "0p");

			updateGhostAlpahTimer.Elapsed += UpdateGhostAlpahTimer_Elapsed;
			updateGhostAlpahTimer.Interval = 20;
		}

		/// <summary>
		/// Elapsed runs on a thread-pool thread, so the redraw is posted to the UI thread through
		/// the app's activity. Skips the redraw until InitGaugePointer has set the owning item.
		/// </summary>
		private void UpdateGhostAlpahTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			DashoActivity.act.RunOnUiThread(() =>
			{
				if (dashoItem != null)
				{
					dashoItem.RedrawFront();
				}
			});
		}

		DashoBase dashoItem;

		/// <summary>
		/// Must run before drawing. Each Length is linked to the item's W and H before the percent
		/// defaults below are assigned. CenterY is given the two sizes in the opposite order from
		/// every other member.
		/// </summary>
		public void InitGaugePointer(DashoBase dashoItem)
		{
			this.dashoItem = dashoItem;

			CenterX.AddPercentOfWH(dashoItem.W, dashoItem.H);
			CenterY.AddPercentOfHW(dashoItem.H, dashoItem.W);

			PointerCloseWidth.AddPercentOfWH(dashoItem.W, dashoItem.H);
			PointerFarWidth.AddPercentOfWH(dashoItem.W, dashoItem.H);
			PointerLength.AddPercentOfWH(dashoItem.W, dashoItem.H);
			ArcPointerWidth.AddPercentOfWH(dashoItem.W, dashoItem.H);
			PointerRad.AddPercentOfWH(dashoItem.W, dashoItem.H);
			ArcPointerRad.AddPercentOfWH(dashoItem.W, dashoItem.H);
			LinearRange.AddPercentOfWH(dashoItem.W, dashoItem.H);
			LinearShadowRange.AddPercentOfWH(dashoItem.W, dashoItem.H);
			LinearShadowShift.AddPercentOfWH(dashoItem.W, dashoItem.H);
			CircleRad.AddPercentOfWH(dashoItem.W, dashoItem.H);
			CircleShadowRad.AddPercentOfWH(dashoItem.W, dashoItem.H);

			CenterX.Set("50%w");
			CenterY.Set("50%h");
			// Circular defaults: the arc's inner edge is at 47%w and it is 3%w thick, so its outer
			// edge reaches 50%w, the item's edge when centered. PointerRad of -5%w starts the
			// needle behind the center: at width 400 it runs from -20 to 140 px.
			if (GaugeType == GaugeType.Circular)
			{
				StartAngle = 135;
				CircularRange = 270;
				LinearRange.Set("0%w");
				PointerCloseWidth.Set("5%w");
				PointerFarWidth.Set("1%w");
				PointerRad.Set("-5%w");
				ArcPointerRad.Set("47%w");

				PointerLength.Set("40%w");
				ArcPointerWidth.Set("3%w");

				CircularShadowRange = 30;
				LinearShadowRange.Set("0%w");
			}
			else if (GaugeType == GaugeType.Linear)
			{
				StartAngle = 0;
				CircularRange = 0;
				LinearRange.Set("80%w");
				PointerCloseWidth.Set("0%w");
				PointerFarWidth.Set("3%w");
				PointerRad.Set("0%w");
				ArcPointerRad.Set("0%w");

				PointerLength.Set("10%w");
				ArcPointerWidth.Set("5%w");

				CircularShadowRange = 0;
				LinearShadowRange.Set("20%w");
			}
			MinValue = 0;
			MaxValue = 100;

			PointerColor = Android.Graphics.Color.Yellow;
			ShadowColor = Android.Graphics.Color.YellowGreen;
			ArcPointerColor = Android.Graphics.Color.Blue;
			CircleColor = Android.Graphics.Color.Transparent;
			CircleShadowColor = Android.Graphics.Color.Transparent;
		}

		/// <summary>
		/// Registers this pointer's members as editor properties in the given group. Range and
		/// shadow settings are degree numbers for circular gauges and Lengths for linear ones, so
		/// only the matching set is added. When commonProps is given, it supplies shared entries
		/// for the center, start angle, range and min/max; otherwise null is passed.
		/// </summary>
		public void AddPointerProps(string groupName, int index, DashoTypeBase type, CommonProps commonProps = null)
		{
			type.AddProp(groupName, new DashoProp(typeof(BoolEditor), context, this, "Visible", context.Resources.GetString(Resource.String.visible), null) { Advanced = true });
			type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "CenterX", context.Resources.GetString(Resource.String.centerX), null, commonProps?.CenterX) { Advanced = true });
			type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "CenterY", context.Resources.GetString(Resource.String.centerY), null, commonProps?.CenterY) { Advanced = true });
			type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "PointerLength", context.Resources.GetString(Resource.String.pointerLength), null) { Advanced = true });
			type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "ArcPointerWidth", context.Resources.GetString(Resource.String.arcPointerWidth), null) { Advanced = true });
			type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "PointerCloseWidth", context.Resources.GetString(Resource.String.pointerCloseWidth), null) { Advanced = true });
			type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "PointerFarWidth", context.Resources.GetString(Resource.String.pointerFarWidth), null) { Advanced = true });
			type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "PointerRad", context.Resources.GetString(Resource.String.pointerRad), null) { Advanced = true });
			type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "ArcPointerRad", context.Resources.GetString(Resource.String.arcPointerRad), null) { Advanced = true });
			type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, "StartAngle", context.Resources.GetString(Resource.String.startAngle), null, commonProps?.StartAngle) { Advanced = true });
			if (GaugeType == GaugeType.Circular)
			{
				type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, "CircularRange", context.Resources.GetString(Resource.String.range), null, commonProps?.Range) { Advanced = true });
			}
			if (GaugeType == GaugeType.Linear)
			{
				type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "LinearRange", context.Resources.GetString(Resource.String.range), null, commonProps?.Range) { Advanced = true });
			}
			if (GaugeType == GaugeType.Circular)
			{
				type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, "CircularShadowRange", context.Resources.GetString(Resource.String.shadowRange), null) { Advanced = true });
			}
			if (GaugeType == GaugeType.Linear)
			{
				type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "LinearShadowRange", context.Resources.GetString(Resource.String.shadowRange), null) { Advanced = true });
			}
			if (GaugeType == GaugeType.Circular)
			{
				type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, "CircularShadowShift", context.Resources.GetString(Resource.String.shadowShift), null) { Advanced = true });
			}
			if (GaugeType == GaugeType.Linear)
			{
				type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "LinearShadowShift", context.Resources.GetString(Resource.String.shadowShift), null) { Advanced = true });
			}
			type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, "MinValue", context.Resources.GetString(Resource.String.minValue), null, commonProps?.MinVal) { Advanced = true });
			type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, "MaxValue", context.Resources.GetString(Resource.String.maxValue), null, commonProps?.MaxVal) { Advanced = true });
			type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "CircleRad", context.Resources.GetString(Resource.String.circleRad), null) { Advanced = true });
			type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "CircleShadowRad", context.Resources.GetString(Resource.String.circleShadowRad), null) { Advanced = true });
			type.AddProp(groupName, new DashoProp(typeof(ColorEditor), context, this, "PointerColor", context.Resources.GetString(Resource.String.pointerColor), null) { Advanced = true });
			type.AddProp(groupName, new DashoProp(typeof(ColorEditor), context, this, "ShadowColor", context.Resources.GetString(Resource.String.shadowColor), null) { Advanced = true });
			type.AddProp(groupName, new DashoProp(typeof(ColorEditor), context, this, "ArcPointerColor", context.Resources.GetString(Resource.String.arcPointerColor), null) { Advanced = true });
			type.AddProp(groupName, new DashoProp(typeof(ColorEditor), context, this, "CircleColor", context.Resources.GetString(Resource.String.circleColor), null) { Advanced = true });
			type.AddProp(groupName, new DashoProp(typeof(ColorEditor), context, this, "CircleShadowColor", context.Resources.GetString(Resource.String.circleShadowColor), null) { Advanced = true });
			// The three ghost settings below are shown only while this flag's value equals 1.
			var ghostEnabledProp = type.AddProp(groupName, new DashoProp(typeof(BoolEditor), context, this, "IsGhostPointer", context.Resources.GetString(Resource.String.ghostEnabled), false) { Advanced = true });
			var ghostTypeProp = type.AddProp(groupName, new DashoProp(typeof(SingleChoiceEditor), context, this, "GhostType", context.Resources.GetString(Resource.String.ghostType), null) { Advanced = true, VisibilityProp = ghostEnabledProp, VisibilityPropEquality = VisibilityPropEquality.Equal, VisibilityPropValue = 1 });
			// draw compares GhostType with GhostTypes values cast to int, so this choice order has
			// to agree with those values.
			var choices = new List<string>();
			choices.Add(context.Resources.GetString(Resource.String.ghostIncreaseMinType));
			choices.Add(context.Resources.GetString(Resource.String.ghostDecreaseMaxType));
			ghostTypeProp.Choices = choices.Cast<object>().ToList();
			type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, "GhostLifeTime", context.Resources.GetString(Resource.String.ghostLifetime), null) { Advanced = true, VisibilityProp = ghostEnabledProp, VisibilityPropEquality = VisibilityPropEquality.Equal, VisibilityPropValue = 1 });
			type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, "GhostFadeOutTime", context.Resources.GetString(Resource.String.ghostFadeOutTime), null) { Advanced = true, VisibilityProp = ghostEnabledProp, VisibilityPropEquality = VisibilityPropEquality.Equal, VisibilityPropValue = 1 });
		}

		/// <summary>
		/// Maps a value linearly onto 0..CircularRange degrees and clamps the result. With min 0,
		/// max 100 and range 270, a value of 50 gives 135 and a value of 150 gives 405, clamped to
		/// 270.
		/// </summary>
		float valToAngle(double val)
		{
			var angle = (float)(CircularRange * (val - MinValue) / (MaxValue - MinValue));
			if (angle < 0)
			{
				angle = 0;
			}
			else if (angle > CircularRange)
			{
				angle = CircularRange;
			}
			return angle;
		}

		/// <summary>
		/// Same mapping in pixels along the bar. With LinearRange at 400 px and min 0, max 100, a
		/// value of 25 gives 100 px.
		/// </summary>
		float valToLength(double val)
        {
			var length = (float)(LinearRange * (val - MinValue) / (MaxValue - MinValue));
			if (length < 0)
            {
				length = 0;
            } else if (length > LinearRange)
            {
				length = LinearRange;
			}
			return length;
        }

		protected override void draw(Canvas canvas, double val)
		{
			var cleanPaint = new Paint();
			cleanPaint.SetStyle(Paint.Style.Fill);
			cleanPaint.AntiAlias = true;
			cleanPaint.Color = Android.Graphics.Color.Transparent;
			canvas.DrawRect(0, 0, canvas.Width, canvas.Height, cleanPaint);

			// Every later coordinate is relative to the gauge center.
			canvas.Translate(CenterX, CenterY);

			var angle = valToAngle(val);
			var length = valToLength(val);

			// Ghost bookkeeping updates the ghost's position, the start of its trail, and its
			// fade. It runs on every draw, because draws are what advance the fade.
			if (IsGhostPointer)
			{
				increasing = val > preValue;
				decreasing = val < preValue;
				var valueDirection = 0;
				if (increasing)
                {
					valueDirection = 1;
                } else if (decreasing)
                {
					valueDirection = -1;
                }
				// A turn into the tracked direction (falling for DecreaseMax, rising for
				// IncreaseMin) marks where the new run starts. Steady values count as direction 0,
				// so a pause followed by movement in the same direction also starts a new run.
				if ((valueDirection != lastValueDirection && valueDirection == -1 && GhostType == (int)GhostTypes.DecreaseMax)
					|| (valueDirection != lastValueDirection && valueDirection == 1 && GhostType == (int)GhostTypes.IncreaseMin))
                {
					if (GaugeType == GaugeType.Circular)
						ghostShadowStart = angle;
					else
						ghostShadowStart = length;
				}

				lastValueDirection = valueDirection;

				// A rising ghost moves only while the value rises and is at or above its last
				// mark. It then resets the lifetime clock and full opacity and starts the redraw
				// timer.
				if (GhostType == (int)GhostTypes.IncreaseMin && val >= ghostValue && increasing)
				{
					if (GaugeType == GaugeType.Circular)
						ghostPointerVal = angle;
					else
						ghostPointerVal = length;
					ghostValue = val;
					lastGhostHit = DateTime.Now;
					showGhost = true;
					ghostAlpha = 255;
					updateGhostAlpahTimer.Start();
				}
				// Mirror of the rising case: a falling ghost follows new lows reached while the
				// value falls.
				if (GhostType == (int)GhostTypes.DecreaseMax && val <= ghostValue && decreasing)
				{
					if (GaugeType == GaugeType.Circular)
						ghostPointerVal = angle;
					else
						ghostPointerVal = length;
					ghostValue = val;
					lastGhostHit = DateTime.Now;
					showGhost = true;
					ghostAlpha = 255;
					updateGhostAlpahTimer.Start();
				}

				preValue = val;

				lastGhostSpan = (DateTime.Now - lastGhostHit).TotalMilliseconds;
				// The fade covers the last GhostFadeOutTime ms of the lifetime. With lifetime 3000
				// and fade 1000, 2500 ms after the last hit the alpha is 500*255/1000 = 127. With
				// a fade of 0 the window is empty, so there is no division by zero. A fade longer
				// than the lifetime starts below full alpha.
				if (GhostLifeTime > 0)
				{
					if (lastGhostSpan > GhostLifeTime - GhostFadeOutTime && lastGhostSpan < GhostLifeTime)
					{
						ghostAlpha = (int)((GhostLifeTime - lastGhostSpan) * 255 / GhostFadeOutTime);
					}
					else if (lastGhostSpan > GhostLifeTime && showGhost && GhostLifeTime > 0)
					{
						showGhost = false;
						if (GhostType == (int)GhostTypes.IncreaseMin)
						{
							if (ghostValue > 0)
							{
								ghostValue = 0;
							}
						}
						else if (ghostValue < 100000)
						{
							ghostValue = 100000;
						}
					}
				}
				// An endless ghost never fades, so only a fading one needs the redraws.
				if (!showGhost || GhostLifeTime <= 0)
				{
					updateGhostAlpahTimer.Stop();
				}
			}

			var pointerAngle = angle;
			var pointerLength = length;
			// In ghost mode the arc, shadow and needle all follow the stored ghost position rather
			// than the live value.
			if (IsGhostPointer)
			{
				pointerAngle = ghostPointerVal;
				pointerLength = ghostPointerVal;
			}
			// Draw Arc Pointer
			var arcPaint = new Paint();
			arcPaint.SetStyle(Paint.Style.Stroke);
			arcPaint.StrokeWidth = ArcPointerWidth;
			arcPaint.Color = ArcPointerColor;
			if (IsGhostPointer)
			{
				arcPaint.Color = createColorForGhostAlpha(ArcPointerColor);
			}
			arcPaint.AntiAlias = true;

			if (GaugeType == GaugeType.Circular)
			{
				// The stroke is centered on an oval of radius ArcPointerRad + width/2, so it
				// covers ArcPointerRad..ArcPointerRad + width. With 100 and 10 px, the oval radius
				// is 105 and the stroke spans 100 to 110 px. The sweep starts at StartAngle and
				// runs clockwise for the value's angle.
				canvas.DrawArc(-((int)ArcPointerRad + (int)ArcPointerWidth / 2), -((int)ArcPointerRad + (int)ArcPointerWidth / 2), (int)ArcPointerRad + (int)ArcPointerWidth / 2, (int)ArcPointerRad + (int)ArcPointerWidth / 2, StartAngle, pointerAngle, false, arcPaint);
			} else
            {
				arcPaint.SetStyle(Paint.Style.Fill);
				canvas.Rotate(StartAngle);
				// Filled bar in the StartAngle-rotated frame, from the left end of the range
				// (-LinearRange/2) to the value's length, centered ArcPointerRad above the axis.
				// The rotation is undone straight after.
				canvas.DrawRect(-((int)LinearRange / 2), -((int)ArcPointerRad + (int)ArcPointerWidth / 2), -((int)LinearRange / 2) + pointerLength, -((int)ArcPointerRad - (int)ArcPointerWidth / 2), arcPaint);
				canvas.Rotate(-StartAngle);
			}

			// Draw Shadow
			var shadowPaint = new Paint();
			shadowPaint.SetStyle(Paint.Style.Stroke);
			// The stroke width equals the needle length and the oval radius is PointerRad +
			// PointerLength/2, so the shadow band covers the same radial span as the needle.
			shadowPaint.StrokeWidth = PointerLength;
			shadowPaint.AntiAlias = true;
			var shadowColor = ShadowColor;
			if (IsGhostPointer)
			{
				shadowColor = createColorForGhostAlpha(ShadowColor);
			}

			if (GaugeType == GaugeType.Circular)
            {
				// SweepGradient positions are fractions of a full turn, measured from the local 0°
				// direction. Rotating the canvas to restRotation and drawing the arc from 0 keeps
				// gradient and arc aligned. Without ghosting and without a shift, the shadow runs
				// from the pointer forward by CircularShadowRange, fading in from transparent.
				var restRotation = StartAngle + pointerAngle - CircularShadowShift;
				var shadowGradientRange = CircularShadowRange;
				if (IsGhostPointer)
                {
					// The ghost trail spans the run's start and the ghost, strongest at the ghost.
					// If the run began at 60° and the ghost is at 150°, the canvas turns to
					// StartAngle+60 and sweeps 90°, with the gradient ending at 90/360 = 0.25.
					if (ghostShadowStart < pointerAngle)
                    {
						restRotation = StartAngle + ghostShadowStart;
						shadowGradientRange = pointerAngle - ghostShadowStart;
						shadowPaint.SetShader(new SweepGradient(0f, 0f, new int[] { (int)Android.Graphics.Color.Transparent, (int)shadowColor }, new float[] { 0, shadowGradientRange / 360 }));
					}
					else
					{
						restRotation = StartAngle + pointerAngle;
						shadowGradientRange = ghostShadowStart - pointerAngle;
						shadowPaint.SetShader(new SweepGradient(0f, 0f, new int[] { (int)shadowColor, (int)Android.Graphics.Color.Transparent }, new float[] { 0, shadowGradientRange / 360 }));
					}
				} else if (CircularShadowShift == 0)
                {
					shadowPaint.SetShader(new SweepGradient(0f, 0f, new int[] { (int)Android.Graphics.Color.Transparent, (int)shadowColor}, new float[] { 0, shadowGradientRange/360 }));
				} else
                {
					// With a shift the arc starts CircularShadowShift degrees before the pointer
					// and peaks at it. A shift of 10 and a range of 30 cover pointer-10 to
					// pointer+20.
					shadowPaint.SetShader(new SweepGradient(0f, 0f, new int[] { (int)Android.Graphics.Color.Transparent, (int)shadowColor, (int)Android.Graphics.Color.Transparent}, new float[] { 0, CircularShadowShift / 360, shadowGradientRange / 360 }));
				}
				
				canvas.Rotate(restRotation);
				canvas.DrawArc(-((int)PointerRad + (int)PointerLength / 2), -((int)PointerRad + (int)PointerLength / 2), (int)PointerRad + (int)PointerLength / 2, (int)PointerRad + (int)PointerLength / 2, 0, shadowGradientRange, false, shadowPaint);
				canvas.Rotate(-restRotation);
			}
			// Draw Pointer
			var path = new Path();
			path.Reset();
			path.MoveTo(PointerRad, PointerCloseWidth / 2);
			path.LineTo(PointerRad, -PointerCloseWidth / 2);
			path.LineTo(PointerRad.Get("p") + PointerLength.Get("p"), -PointerFarWidth / 2);
			path.LineTo(PointerRad.Get("p") + PointerLength.Get("p"), PointerFarWidth / 2);

			var pointerPaint = new Paint();
			pointerPaint.Color = PointerColor;
			if (IsGhostPointer)
			{
				pointerPaint.Color = createColorForGhostAlpha(PointerColor);
			}
			pointerPaint.AntiAlias = true;

			if (GaugeType == GaugeType.Circular)
				canvas.Rotate(StartAngle + pointerAngle);
			else if (GaugeType == GaugeType.Linear)
			{
				// After rotating by 90, a local (0, t) lands at (-t, 0) in the StartAngle frame.
				// Translating by LinearRange/2 - length therefore puts the needle at x = length -
				// LinearRange/2, the end of the bar: 400 px range and 100 px length give t = 100
				// and x = -100. The needle then points along the original +y.
				canvas.Rotate(StartAngle);
				canvas.Rotate(90);
				canvas.Translate(0, LinearRange.Get("p") / 2 - pointerLength);
			}

			// In this frame, local +y points back toward lower values, so the shadow rectangle
			// spans from linearShadowStartY to linearShadowY beside the needle's length. By
			// default that is -LinearShadowShift to LinearShadowRange - LinearShadowShift.
			if (GaugeType == GaugeType.Linear)
			{
				var linearShadowY = LinearShadowRange - LinearShadowShift.Get("p");
				float linearShadowStartY = -LinearShadowShift;
				if (IsGhostPointer)
				{
					// Ghost trail: a run that began behind the ghost extends backward by the run's
					// length, fading away from the needle. Otherwise it lies ahead of the needle
					// and fades in toward it.
					if (ghostShadowStart < pointerLength)
					{
						linearShadowStartY = 0;
						linearShadowY = pointerLength - ghostShadowStart;
						shadowPaint.SetShader(new LinearGradient(0f, linearShadowStartY, PointerLength, linearShadowY, shadowColor, Android.Graphics.Color.Transparent, Shader.TileMode.Repeat));
					}
					else
					{
						linearShadowStartY = pointerLength - ghostShadowStart;
						linearShadowY = 0;
						shadowPaint.SetShader(new LinearGradient(0f, linearShadowStartY, PointerLength, linearShadowY, Android.Graphics.Color.Transparent, shadowColor, Shader.TileMode.Repeat));
					}
				}
				else if (LinearShadowShift.Get("p") == 0)
				{
					shadowPaint.SetShader(new LinearGradient(0f, linearShadowStartY, PointerLength, linearShadowY, shadowColor, Android.Graphics.Color.Transparent, Shader.TileMode.Clamp));
				}
				else
				{
					// The middle stop, shift/(linearShadowY + shift), equals
					// shift/LinearShadowRange, so the peak falls at the needle.
					shadowPaint.SetShader(new LinearGradient(0f, linearShadowStartY, PointerLength, linearShadowY, new int[] { (int)Android.Graphics.Color.Transparent, (int)shadowColor, (int)Android.Graphics.Color.Transparent }, new float[] { 0, (float)LinearShadowShift / (linearShadowY + (float)LinearShadowShift), 1 }, Shader.TileMode.Clamp));
				}

				shadowPaint.SetStyle(Paint.Style.Fill);
				canvas.DrawRect(PointerRad, linearShadowStartY, (float)PointerRad + PointerLength.Get("p"), linearShadowY, shadowPaint);

			}

			// The arc and shadow are drawn even while a ghost is hidden; only the needle is
			// skipped.
			if (showGhost || !IsGhostPointer)
			{
				canvas.DrawPath(path, pointerPaint);
			}

			// Draw Circle Shadow
			if (CircleShadowRad > 0)
			{
				pointerPaint.Color = CircleShadowColor;
				pointerPaint.SetShader(new RadialGradient(0, 0, CircleShadowRad, CircleShadowColor, Android.Graphics.Color.Transparent, Shader.TileMode.Repeat));
				canvas.DrawCircle(0, 0, CircleShadowRad, pointerPaint);
			}

			// Draw Circle
			if (CircleRad > 0)
			{
				pointerPaint.Color = CircleColor;
				// The paint is reused, so the radial shader from the circle shadow would otherwise
				// tint this solid circle.
				pointerPaint.SetShader(null);
				canvas.DrawCircle(0, 0, CircleRad, pointerPaint);
			}
		}

		/// <summary>
		/// Scales the color's own alpha by the ghost fade instead of replacing it. An alpha of 200
		/// at ghostAlpha 127 gives 200*127/255 = 99 with integer division.
		/// </summary>
		private Android.Graphics.Color createColorForGhostAlpha(Android.Graphics.Color color)
        {
			return new Android.Graphics.Color(AndroidX.Core.Graphics.ColorUtils.SetAlphaComponent((int)color, calculateAlphaForANot255(color.A)));
		}

		private int calculateAlphaForANot255(int alpha)
        {
			return ghostAlpha * alpha / 255;
        }

		/// <summary>
		/// Stops the fade timer so it no longer posts redraws for this item, then cleans each
		/// Length member.
		/// </summary>
		public override void Clean()
		{
			updateGhostAlpahTimer.Stop();
			PointerLength?.Clean();
			ArcPointerWidth?.Clean();
			PointerCloseWidth?.Clean();
			PointerFarWidth?.Clean();
			PointerRad?.Clean();
			ArcPointerRad?.Clean();
			LinearRange?.Clean();
			LinearShadowRange?.Clean();
			LinearShadowShift?.Clean();
			CircleRad?.Clean();
			CircleShadowRad?.Clean();
		}

		protected override void draw(Canvas canvas)
        {
        }
	}
}

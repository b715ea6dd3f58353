/*
 * Draws the tick marks of a gauge, either around an arc (circular) or along a straight line
 * (linear), and registers their settings as editable properties. InitGaugePoints ties every length
 * to the item's size and sets default sizes, counts and colors for the current GaugeType;
 * AddPointsProps exposes these settings to editors. Drawing builds one path for major ticks and
 * one for minor ticks. It then steps the canvas by a fixed angle or offset for each tick,
 * switching colors at configured tick numbers. When PointerPoints is set, the ticks stop at the
 * position the current value maps to, so the marks themselves act as the pointer.
 */
using Android.Content;
using Android.Graphics;
using static Android.Views.ViewGroup;
using System;
using Android.Widget;
using System.Collections.Generic;
using Dasho.Common;
using Android.Views;
using Dasho.DashoPropEditors;

namespace Dasho.DashoItemTypes.Gauge
{
    internal class GaugePoints : Common.Drawer
    {
        public Color PointsColor { set; get; }
        public Color SubPointsColor { set; get; }

        public Color PointsColor2 { set; get; }
        public Color SubPointsColor2 { set; get; }

        public Color PointsColor3 { set; get; }
        public Color SubPointsColor3 { set; get; }

        public Length PointsLength { set; get; }
        public Length SubPointsLength { set; get; }

        public Length PointsCloseWidth { set; get; }
        public Length SubPointsCloseWidth { set; get; }

        public Length PointsFarWidth { set; get; }
        public Length SubPointsFarWidth { set; get; }

        public Length PointsRad { set; get; }
        public Length SubPointsRad { set; get; }

        /// <summary>
        /// Number of major ticks; SubPointsCount minor ticks are placed between each neighbouring
        /// pair of major ticks.
        /// </summary>
        public int PointsCount { set; get; }
        public int SubPointsCount { set; get; }


        public List<ColorTheme> ColorThemes { set; get; }
        public float StartAngle { set; get; }
        public float CircularRange { set; get; }
        public Length LinearRange { set; get; }

        public GaugeType GaugeType { set; get; }
        public bool PointerPoints { set; get; }

        public float MinValue { set; get; }
        public float MaxValue { set; get; }

        /// <summary>
        /// The 1-based tick number where the second color set starts; -1 turns it off.
        /// StartPointColor3 works the same way and takes precedence when both apply.
        /// </summary>
        public int StartPointColor2 { set; get; } = -1;
        public int StartPointColor3 { set; get; } = -1;

        public GaugePoints(Context context) : base(context)
        {
            // Every length starts at zero pixels until InitGaugePoints or the property editors set
            // it.
            PointsLength = new Length(context, "0p", null);
            SubPointsLength = new Length(context, "0p", null);

            PointsCloseWidth = new Length(context, "0p", null);
            SubPointsCloseWidth = new Length(context, "0p", null);

            PointsFarWidth = new Length(context, "0p", null);
            SubPointsFarWidth = new Length(context, "0p", null);

            PointsRad = new Length(context, "0p", null);
            SubPointsRad = new Length(context, "0p", null);

            LinearRange = new Length(context, "0p", null);
        }
        /// <summary>
        /// GaugeType is read here to choose the defaults, so it should be set before this call.
        /// </summary>
        public void InitGaugePoints(DashoBase dashoItem)
        {
            // Each length is tied to the item's W and H before the percentage strings below are
            // assigned.
            CenterX.AddPercentOfWH(dashoItem.W, dashoItem.H);
            CenterY.AddPercentOfHW(dashoItem.H, dashoItem.W);

            PointsCloseWidth.AddPercentOfWH(dashoItem.W, dashoItem.H);
            SubPointsCloseWidth.AddPercentOfWH(dashoItem.W, dashoItem.H);

            PointsFarWidth.AddPercentOfWH(dashoItem.W, dashoItem.H);
            SubPointsFarWidth.AddPercentOfWH(dashoItem.W, dashoItem.H);

            PointsLength.AddPercentOfWH(dashoItem.W, dashoItem.H);
            SubPointsLength.AddPercentOfWH(dashoItem.W, dashoItem.H);

            PointsRad.AddPercentOfWH(dashoItem.W, dashoItem.H);
            SubPointsRad.AddPercentOfWH(dashoItem.W, dashoItem.H);

            LinearRange.AddPercentOfWH(dashoItem.W, dashoItem.H);

            CenterX.Set("50%w");
            CenterY.Set("50%h");

            PointsCloseWidth.Set("1%w");
            SubPointsCloseWidth.Set("0.5%w");

            PointsFarWidth.Set("2%w");
            SubPointsFarWidth.Set("1%w");

            PointsLength.Set("10%w");
            SubPointsLength.Set("5%w");

            PointsCount = 10;
            SubPointsCount = 5;

            // Circular defaults: a 270 degree arc that starts at 135 degrees. Major ticks begin
            // 35% of the width from the center and minor ticks begin at 40%.
            if (GaugeType == GaugeType.Circular)
            {
                StartAngle = 135;
                CircularRange = 270;
                LinearRange.Set("0%w");

                PointsRad.Set("35%w");
                SubPointsRad.Set("40%w");
            }
            else
            {
                StartAngle = 0;
                CircularRange = 0;
                LinearRange.Set("80%w");

                PointsRad.Set("-20%w");
                SubPointsRad.Set("-20%w");
            }

            PointsColor = Color.Red;
            SubPointsColor = Color.White;
        }

        public void AddPointsProps(string groupName, int index, DashoTypeBase type, CommonProps commonProps = null)
        {
            // Every property is marked Advanced. The last argument is the matching commonProps
            // member, or null when no commonProps is given.
            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.BoolEditor), context, this, nameof(Visible), context.Resources.GetString(Resource.String.Visible), null, null) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.LengthEditor), context, this, nameof(CenterX), context.Resources.GetString(Resource.String.CenterX), null, commonProps?.CenterX) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.LengthEditor), context, this, nameof(CenterY), context.Resources.GetString(Resource.String.CenterY), null, commonProps?.CenterY) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.LengthEditor), context, this, nameof(PointsLength), context.Resources.GetString(Resource.String.PointsLength), null, null) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.LengthEditor), context, this, nameof(SubPointsLength), context.Resources.GetString(Resource.String.SubPointsLength), null, null) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.LengthEditor), context, this, nameof(PointsCloseWidth), context.Resources.GetString(Resource.String.PointsCloseWidth), null, null) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.LengthEditor), context, this, nameof(SubPointsCloseWidth), context.Resources.GetString(Resource.String.SubPointsCloseWidth), null, null) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.LengthEditor), context, this, nameof(PointsFarWidth), context.Resources.GetString(Resource.String.PointsFarWidth), null, null) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.LengthEditor), context, this, nameof(SubPointsFarWidth), context.Resources.GetString(Resource.String.SubPointsFarWidth), null, null) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.LengthEditor), context, this, nameof(PointsRad), context.Resources.GetString(Resource.String.PointsRad), null, null) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.LengthEditor), context, this, nameof(SubPointsRad), context.Resources.GetString(Resource.String.SubPointsRad), null, null) { Advanced = true });

            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.NumberEditor), context, this, nameof(PointsCount), context.Resources.GetString(Resource.String.PointsCount), null, commonProps?.Count) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.NumberEditor), context, this, nameof(SubPointsCount), context.Resources.GetString(Resource.String.SubPointsCount), null, commonProps?.SubCount) { Advanced = true });

            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.NumberEditor), context, this, nameof(StartAngle), context.Resources.GetString(Resource.String.StartAngle), null, commonProps?.StartAngle) { Advanced = true });

            // Range is a number of degrees for circular gauges and a Length for linear ones, so
            // only the editor that matches GaugeType is added.
            if (GaugeType == GaugeType.Circular)
            {
                type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.NumberEditor), context, this, nameof(CircularRange), context.Resources.GetString(Resource.String.Range), null, commonProps?.Range) { Advanced = true });
            }
            if (GaugeType == GaugeType.Linear)
            {
                type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.LengthEditor), context, this, nameof(LinearRange), context.Resources.GetString(Resource.String.Range), null, commonProps?.Range) { Advanced = true });
            }

            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.ColorEditor), context, this, nameof(PointsColor), context.Resources.GetString(Resource.String.PointsColor), null, null) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.ColorEditor), context, this, nameof(SubPointsColor), context.Resources.GetString(Resource.String.SubPointsColor), null, null) { Advanced = true });

            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.ColorEditor), context, this, nameof(PointsColor2), context.Resources.GetString(Resource.String.PointsColor) + "2", null, null) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.ColorEditor), context, this, nameof(SubPointsColor2), context.Resources.GetString(Resource.String.SubPointsColor) + "2", null, null) { Advanced = true });

            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.ColorEditor), context, this, nameof(PointsColor3), context.Resources.GetString(Resource.String.PointsColor) + "3", null, null) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.ColorEditor), context, this, nameof(SubPointsColor3), context.Resources.GetString(Resource.String.SubPointsColor) + "3", null, null) { Advanced = true });

            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.NumberEditor), context, this, nameof(StartPointColor2), context.Resources.GetString(Resource.String.SartAtPoint) + "2", null, null) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.NumberEditor), context, this, nameof(StartPointColor3), context.Resources.GetString(Resource.String.SartAtPoint) + "3", null, null) { Advanced = true });


            // Min and max only matter when the ticks follow a value, so they are offered only in
            // that mode.
            if (PointerPoints)
            {
                type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.NumberEditor), context, this, nameof(MinValue), context.Resources.GetString(Resource.String.MinVal), null, commonProps?.MinVal) { Advanced = true });
            }
            if (PointerPoints)
            {
                type.AddProp(groupName, new DashoProp(typeof(Dasho.DashoPropEditors.NumberEditor), context, this, nameof(MaxValue), context.Resources.GetString(Resource.String.MaxVal), null, commonProps?.MaxVal) { Advanced = true });
            }
        }

        protected override void draw(Canvas canvas, double val)
        {
            // Both conversions run, but only the one for the current GaugeType is passed on as the
            // drawing limit.
            float ang = valToAngle(val);
            float len = valToLength(val);

            if (GaugeType == GaugeType.Circular)
            {
                commonDraw(canvas, ang);
            }
            else
            {
                commonDraw(canvas, len);
            }
        }

        protected override void draw(Canvas canvas)
        {
            // With no value, the limit is 0. All ticks are drawn when PointerPoints is off, and
            // only the first tick when it is on.
            commonDraw(canvas, 0);
        }

        private void commonDraw(Canvas canvas, float maxMovement)
        {
            float startangle = StartAngle;
            // For a linear gauge, the extra -90 degree turn makes the ticks, which point along
            // local x, stand across the line that the loop walks along local y.
            if (GaugeType == GaugeType.Linear)
            {
                startangle -= 90;
            }

            // Moves the origin to the gauge center, so the paths below are built relative to it.
            canvas.Translate(CenterX.Get("p", true), CenterY.Get("p", true));

            Path path = new Path();
            path.Reset();
            // The major tick is a four-sided shape along +x. Its narrow end, PointsCloseWidth
            // wide, sits at PointsRad; its wide end, PointsFarWidth wide, sits at PointsRad +
            // PointsLength. Widths are cast to int before halving, so a 5 px width gives a
            // half-width of 2.
            path.MoveTo((float)PointsRad, (float)((int)PointsCloseWidth / 2));
            path.LineTo((float)PointsRad, -(int)PointsCloseWidth / 2);
            path.LineTo(PointsRad.Get("p", true) + PointsLength.Get("p", true), -(int)PointsFarWidth / 2);
            path.LineTo(PointsRad.Get("p", true) + PointsLength.Get("p", true), (int)PointsFarWidth / 2);

            Path subPointsPath = new Path();
            subPointsPath.Reset();
            subPointsPath.MoveTo((float)SubPointsRad, (float)((int)SubPointsCloseWidth / 2));
            subPointsPath.LineTo((float)SubPointsRad, -(int)SubPointsCloseWidth / 2);
            subPointsPath.LineTo(SubPointsRad.Get("p", true) + SubPointsLength.Get("p", true), -(int)SubPointsFarWidth / 2);
            subPointsPath.LineTo(SubPointsRad.Get("p", true) + SubPointsLength.Get("p", true), (int)SubPointsFarWidth / 2);

            Paint paint = new Paint();
            paint.Color = PointsColor;
            paint.AntiAlias = true;

            Paint subPointsPaint= new Paint();
            subPointsPaint.Color = SubPointsColor;
            subPointsPaint.AntiAlias = true;

            canvas.Rotate(startangle);


            if (GaugeType == GaugeType.Linear)
            {
                // Starts the linear walk half the range back, so the ticks end up centered on the
                // center point.
                canvas.Translate(0, -(float)((int)LinearRange / 2));
            }


            // Total tick count including minor ticks: with 10 major ticks and 5 minor ticks per
            // gap, (10-1)*5+10 = 55.
            int count = (PointsCount - 1) * SubPointsCount + PointsCount;

            // Dividing by count-1 puts the first and last ticks on the ends of the range; a 270
            // degree arc with 55 ticks gives a 5 degree step.
            float step = 0;
            if (GaugeType == GaugeType.Circular)
                step = CircularRange / (count - 1);
            else if (GaugeType == GaugeType.Linear)
                step = LinearRange.Get("p", true) / (count - 1);

            float total = 0;
            for (int i = 0; i < count; i++)
            {
                // The tick index i is 0-based and the start numbers are 1-based, hence the -1; for
                // example, StartPointColor2 = 40 recolors from i = 39 onward.
                if (StartPointColor3 != -1 && i >= StartPointColor3 - 1)
                {
                    paint.Color = PointsColor3;
                    subPointsPaint.Color = SubPointsColor3;
                }
                else if (StartPointColor2 != -1 && i >= StartPointColor2 - 1)
                {
                    paint.Color = PointsColor2;
                    subPointsPaint.Color = SubPointsColor2;
                }
                else
                {
                    paint.Color = PointsColor;
                    subPointsPaint.Color = SubPointsColor;
                }

                // Every (SubPointsCount+1)th tick, starting at i = 0, is a major tick. With 5
                // minor ticks per gap that is i = 0, 6, ..., 54, giving the 10 major ticks.
                if (i % (SubPointsCount + 1) != 0)
                {
                    canvas.DrawPath(subPointsPath, subPointsPaint);
                }
                else
                {
                    canvas.DrawPath(path, paint);
                }
                // total is the position of the next tick. With PointerPoints set, the loop stops
                // once total passes the limit, so tick i is drawn while i*step stays within it; a
                // 100 degree limit with 5 degree steps draws i = 0 to 20.
                total += step;

                if (PointerPoints && !(total <= maxMovement))
                    break;

                // Each tick is drawn at the origin of the current transform, so advancing the
                // canvas moves the next tick into place: a rotation for circular gauges, a
                // translation for linear ones.
                if (GaugeType == GaugeType.Circular)
                {
                    canvas.Rotate(step);
                }
                else if (GaugeType == GaugeType.Linear)
                {
                    canvas.Translate(0, step);
                }
            }
        }

        /// <summary>
        /// Maps val linearly from [MinValue, MaxValue] onto [0, CircularRange] and clamps the
        /// result; the units are degrees, as used by the canvas rotation. With min 0, max 100 and
        /// range 270, val 50 gives 135 and val 120 gives 270.
        /// </summary>
        private float valToAngle(double val)
        {
            float rad = (float)(CircularRange * (val - MinValue) / (MaxValue - MinValue));

            if (rad < 0)
                rad = 0;
            else if (rad > CircularRange)
                rad = CircularRange;

            return rad;
        }
        /// <summary>
        /// Applies the same mapping onto [0, LinearRange], using the Length's double conversion,
        /// and clamps the result to that range.
        /// </summary>
        private float valToLength(double val)
        {
            float h = (float)((double)LinearRange * (val - MinValue) / (MaxValue - MinValue));

            if (h < 0)
                h = 0;
            else if (h > (float)LinearRange)
                h = (float)LinearRange;

            return h;
        }
        /// <summary>
        /// Converts degrees to radians, so 180 gives pi.
        /// </summary>
        private double convertToRadians(double angle)
        {
            return (Math.PI / 180) * angle;
        }

        /// <summary>
        /// Releases every Length this class created, checking each for null first.
        /// </summary>
        public override void Clean()
        {
            PointsLength?.Clean();
            SubPointsLength?.Clean();

            PointsCloseWidth?.Clean();
            SubPointsCloseWidth?.Clean();

            PointsFarWidth?.Clean();
            SubPointsFarWidth?.Clean();

            PointsRad?.Clean();
            SubPointsRad?.Clean();
            
            LinearRange?.Clean();
        }
    }
}

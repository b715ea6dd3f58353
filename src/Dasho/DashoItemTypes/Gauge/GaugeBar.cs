/*
 * Drawer for one gauge bar. It paints a stroked arc for circular gauges or a filled, rotated
 * rectangle for linear ones, centered at CenterX and CenterY. InitGaugeBar binds the lengths to
 * the item's W and H and sets defaults for the current GaugeType, draw paints the bar, and
 * AddBarProps registers its editors on an item type. GaugeType must be set before InitGaugeBar and
 * AddBarProps, since both branch on it.
 */
using Android.Content;
using Android.Graphics;
using Dasho.Common;
using Dasho.DashoPropEditors;

namespace Dasho.DashoItemTypes.Gauge
{
    class GaugeBar : Drawer
    {
        public Color Color { get; set; }

        /// <summary>
        /// Used directly as a float in draw, both as the stroke width and in the bound arithmetic.
        /// </summary>
        public Length Width { get; set; }

        /// <summary>
        /// Passed as degrees to Canvas.DrawArc for circular bars and to Canvas.Rotate for linear
        /// bars.
        /// </summary>
        public float StartAngle { get; set; }
       
        public float CircularRange { get; set; }
        public Length Radius { get; set; }


        public Length LinearRange { get; set; }
        public GaugeType GaugeType { get; set; }

        /// <summary>
        /// Only the three lengths declared here start at "0p"; CenterX and CenterY come from
        /// Drawer.
        /// </summary>
        public GaugeBar(Context context) : base(context)
        {
            Width = new Length(context, "0p");
            Radius = new Length(context, "0p");
            LinearRange = new Length(context, "0p");
        }


        /// <summary>
        /// Percentage references are registered before any Set, so values such as "50%w" resolve
        /// against the item size. A circular bar gets a 270-degree arc starting at 135 degrees,
        /// leaving the gap at the bottom. A linear bar gets a horizontal strip 80%w long and 10%w
        /// thick. A GaugeType other than these two keeps only the center and color defaults.
        /// </summary>
        public void InitGaugeBar(DashoBase dashoItem)
        {
            CenterX.AddPercentOfWH(dashoItem.W, dashoItem.H);
            CenterY.AddPercentOfHW(dashoItem.H, dashoItem.W);

            Radius.AddPercentOfWH(dashoItem.W, dashoItem.H);
            Width.AddPercentOfWH(dashoItem.W, dashoItem.H);

            LinearRange.AddPercentOfWH(dashoItem.W, dashoItem.H);

            CenterX.Set("50%w");
            CenterY.Set("50%h");


            Color = Color.Red;

            if (GaugeType == GaugeType.Circular)
            {
                Width.Set("20%w");
                StartAngle = 135;
                CircularRange = 270;
                LinearRange.Set("0%w");
                Radius.Set("10%w");
            }
            else if (GaugeType == GaugeType.Linear)
            {
                StartAngle = 0;
                CircularRange = 0;
                
                LinearRange.Set("80%w");
                Radius.Set("0%w");
                Width.Set("10%w");
            }
        }

        /// <summary>
        /// A new Paint is made on each draw; after the translate, all coordinates are relative to
        /// the bar center.
        /// </summary>
        protected override void draw(Canvas canvas)
        {

            Paint paint = new Paint();

            paint.SetStyle(Paint.Style.Stroke);
            paint.StrokeWidth = Width;
            paint.Color = Color;

            paint.AntiAlias = true;
            canvas.Translate(CenterX, CenterY);

            if (GaugeType == GaugeType.Circular)
                canvas.DrawArc(-(Radius + Width / 2), -(Radius + Width / 2), Radius + Width / 2, Radius + Width / 2, StartAngle, CircularRange, false, paint);
            else
            {
                // A linear bar is filled rather than stroked and rotated by StartAngle. The
                // rectangle is LinearRange long and Width thick, moved off the center by Radius:
                // LinearRange 80, Width 10 and Radius 0 span (-40,-5) to (40,5).
                paint.SetStyle(Paint.Style.Fill);
                canvas.Rotate(StartAngle);
                canvas.DrawRect(-(LinearRange / 2), -(Width / 2) + Radius, LinearRange / 2, Width / 2 + Radius, paint);
            }
        }

        
        /// <summary>
        /// Cleans only the three lengths created in this class, skipping any that are null.
        /// </summary>
        public override void Clean()
        {
            Width?.Clean();
            Radius?.Clean();
            LinearRange?.Clean();
        
        }

        /// <summary>
        /// Every prop is marked Advanced. When commonProps is given, CenterX, CenterY, StartAngle
        /// and the range pass its prop as the last argument. The range editor depends on GaugeType:
        /// LinearRange with a LengthEditor or CircularRange with a NumberEditor, both under the
        /// same label and commonProps.Range.
        /// </summary>
        public void AddBarProps(string groupName, int index, DashoTypeBase type, CommonProps commonProps = null)
        {
            type.AddProp(groupName, new DashoProp(typeof(BoolEditor), context, this, nameof(Visible),
                context.Resources.GetString(Resource.String.CircularGauge_BarVisible)) { Advanced = true });


            type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, nameof(CenterX),
                context.Resources.GetString(Resource.String.Common_CenterX), null, commonProps?.CenterX) { Advanced = true });

            type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, nameof(CenterY),
                context.Resources.GetString(Resource.String.Common_CenterY), null, commonProps?.CenterY) { Advanced = true });


            type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, nameof(Width),
                context.Resources.GetString(Resource.String.CircularGauge_Width)) { Advanced = true });

            
            type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, nameof(Radius),
                context.Resources.GetString(Resource.String.Common_Radius)) { Advanced = true });


            if (GaugeType == GaugeType.Linear)
                type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, nameof(LinearRange),
                    context.Resources.GetString(Resource.String.Common_Range), null, commonProps?.Range) { Advanced = true });

            type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, nameof(StartAngle),
                context.Resources.GetString(Resource.String.Common_StartAngle), null, commonProps?.StartAngle) { Advanced = true });

            if (GaugeType == GaugeType.Circular)
            {
                type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, nameof(CircularRange),
                    context.Resources.GetString(Resource.String.Common_Range), null, commonProps?.Range) { Advanced = true });
            }

            type.AddProp(groupName, new DashoProp(typeof(ColorEditor), context, this, nameof(Color),
                context.Resources.GetString(Resource.String.CircularGauge_Color)) { Advanced = true });
        }
    }
}

/*
 * Draws a dashboard tile with one live value and its name inside a rounded, optionally bordered
 * box. SetStaticDrawing computes the layout and queues background, border and name drawing onto a
 * static layer that is replayed later. Draw runs per frame: it formats the current value, a
 * running min/max pair or a one-character gear readout, then recomputes the layout, fits the text
 * sizes and draws the value. Both paths call InitRect first, because every text position and size
 * comes from the rect and fractions it sets. Values come from rtDataHandler at ItemIndex, and
 * colors come from GlobalVars.DashColorSettings.
 */
using Android.Graphics;
using System.Collections.Generic;

namespace TalreRo
{
    public class GUIItemSingleValue : GUIItemBase
    {
        /// <summary>
        /// ShowMinMax turns the value into a running "min / max unit" pair and appends " Min / Max"
        /// to the name. UseAsGearIndicator hides the name and centers the value vertically in the
        /// whole box.
        /// </summary>
        public bool ShowMinMax = false;
        public bool UseAsGearIndicator = false;
        public float BorderRadius { get; private set; }
        /// <summary>
        /// Starting at the int extremes lets the first value Draw sees replace both. ResetMinMax
        /// restores these starting values.
        /// </summary>
        private double maxValue = int.MinValue;
        private double minValue = int.MaxValue;
        private Path path;

        private RectF rect;
        private float innerHeight;
        private float textTopSpace;
        private float nameTextHeight;
        private float textMidSpace;
        private float valueTextHeight;
        private float textBottomSpace;
        private float sideSpace;
        /// <summary>
        /// Both are refreshed by DrawCurrentText from the value paint's current text size.
        /// </summary>
        private float valueTextHeightPx;
        private float valueTextCenterOffset;

        #region Paint

        /// <summary>
        /// The value paint is bold with center alignment, so its DrawText x is the box's horizontal
        /// middle. The name paint uses normal weight and default left alignment.
        /// </summary>
        private Paint ValueTextPaint = new Paint();
        private Paint NameTextPaint = new Paint();
        private Paint BorderPaint = new Paint();
        private Paint FillPaint = new Paint();

        #endregion

        #region Strings

        protected string ValueStr;
        protected string NameStr;
        private string unitStr;

        #endregion

        #region Constructor

        public GUIItemSingleValue()
        {
            path = new Path();
            // Default footprint is two grid cells wide and one high.
            gridSize.X = 2;
            gridSize.Y = 1;

            BorderPaint.AntiAlias = true;
            BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
            BorderPaint.StrokeWidth = 2.0f;
            BorderPaint.SetStyle(Paint.Style.Stroke);

            FillPaint.AntiAlias = true;
            FillPaint.Color = GlobalVars.DashColorSettings.DashItemBackgroundColor;

            ValueTextPaint.AntiAlias = true;
            ValueTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            var tf = Typeface.Create("Verdana", TypefaceStyle.Bold);
            ValueTextPaint.SetTypeface(tf);
            ValueTextPaint.TextAlign = Paint.Align.Center;

            NameTextPaint.AntiAlias = true;
            NameTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            tf = Typeface.Create("Verdana", TypefaceStyle.Normal);
            NameTextPaint.SetTypeface(tf);
        }

        #endregion

        /// <summary>
        /// The next Draw with ShowMinMax sets both min and max from the current value.
        /// </summary>
        public void ResetMinMax()
        {
            maxValue = int.MinValue;
            minValue = int.MaxValue;
        }

        /// <summary>
        /// Applies one alpha to all four paints. SetColors assigns Color, which on Android also
        /// sets alpha, so calling it afterwards replaces this alpha.
        /// </summary>
        public override void ChangeAlpha(int alpha)
        {
            ValueTextPaint.Alpha = alpha;
            BorderPaint.Alpha = alpha;
            FillPaint.Alpha = alpha;
            NameTextPaint.Alpha = alpha;
        }

        #region Draw

        public override void Draw(Canvas canvas)
        {
            // Turns null into empty so the handler calls and the unit choice below always get a
            // string.
            if (CustomUnit == null) CustomUnit = string.Empty;
            var value = rtDataHandler[ItemIndex].GetValue(CustomUnit);

            // In gear mode, a raw Value below 1 keeps only the first character of the formatted
            // text. The test uses Value, not the unit-converted value.
            if (UseAsGearIndicator && rtDataHandler[ItemIndex].Value < 1.0)
            {
                ValueStr = rtDataHandler[ItemIndex].ToString(CustomUnit, true).Substring(0, 1);
            }
            else
            {
                ValueStr = rtDataHandler[ItemIndex].ToString(CustomUnit, true);
            }

            NameStr = rtDataHandler[ItemIndex].ShortName;
            // A non-empty custom unit wins; otherwise the item's own unit is used.
            unitStr = (CustomUnit != "") && (CustomUnit != null) ? CustomUnit : rtDataHandler[ItemIndex].Unit;

            // A name equal to MAP shown in unit Bar is relabeled Boost. DrawName repeats this
            // check for the static label.
            if ((NameStr == MAP) && (unitStr == Bar)) NameStr = Boost;

            if (ShowMinMax) {
                // Min and max track the unit-converted value, so values seen before a CustomUnit
                // change stay in the old unit until ResetMinMax.
                if (value > maxValue) maxValue = value;
                if (value < minValue) minValue = value;

                NameStr += " Min / Max";
                // Example: if the min formats as 0.5, the max as 1.2 and the unit is bar, ValueStr
                // reads "0.5 / 1.2 bar".
                ValueStr = string.Format("{0} / {1} {2}", rtDataHandler[ItemIndex].FormatAsStringNoUnit(minValue, CustomUnit), rtDataHandler[ItemIndex].FormatAsStringNoUnit(maxValue, CustomUnit), unitStr);
            }

            // Order matters: the text sizing reads the slot heights and width set by InitRect, and
            // drawing reads the sizes chosen by DetermineTextSize.
            InitRect();
            DetermineTextSize();
            DrawCurrentText(canvas);
        }

        protected void DrawCurrentText(Canvas canvas)
        {
            valueTextHeightPx = this.ValueTextPaint.TextSize;
            // Half the gap between slot height and actual text size. For example, a slot of 60
            // with a size of 50 gives 5, which lifts the baseline to center the text within its
            // slot.
            valueTextCenterOffset = (valueTextHeight - valueTextHeightPx) / 2;
            Rect bounds = new Rect();
            this.ValueTextPaint.GetTextBounds(ValueStr, 0, ValueStr.Length, bounds);
            // The measured glyph height is used only by gear mode.
            var textHeight = bounds.Height();

            if (UseAsGearIndicator)
            {
                // Baseline is the box's vertical middle plus half the measured glyph height, which
                // centers the glyphs over the whole box.
                canvas.DrawText(ValueStr, rect.Left+rect.Width()/2, rect.Bottom-rect.Height()/2+textHeight/2, ValueTextPaint);
            } 
            else
            {
                // Baseline sits above the bottom space, the border stroke and the centering
                // offset.
                canvas.DrawText(ValueStr, rect.Left + rect.Width() / 2, rect.Bottom - textBottomSpace - BorderPaint.StrokeWidth - valueTextCenterOffset, ValueTextPaint);
            }
        }

        protected void DetermineTextSize()
        {
            // Both texts are limited to the rect width minus sideSpace on each side. The value is
            // limited to valueTextHeight and the name to nameTextHeight.
            MDashStatic.DetermineMaxTextSize(ValueStr, ValueTextPaint, valueTextHeight, rect.Width() - sideSpace * 2);
            MDashStatic.DetermineMaxTextSize(NameStr, NameTextPaint, nameTextHeight, rect.Width() - sideSpace * 2);
        }

        protected void DrawName(List<DrawableObject> StaticLayer)
        {
            // Gear tiles draw no name.
            if (UseAsGearIndicator) return;
            NameStr = rtDataHandler[ItemIndex].ShortName;

            if ((NameStr == MAP) && (unitStr == Bar)) NameStr = Boost;

            // The lambda reads NameStr, rect, sideSpace and the stroke width when the layer is
            // replayed, not when it is added. A later Draw that appends " Min / Max" or moves rect
            // therefore changes what this draws.
            StaticLayer.Add(new DrawableObject((canvas) =>
            {
                // Left edge inset by sideSpace; baseline one name-slot height below the top
                // border.
                canvas.DrawText(NameStr, rect.Left + sideSpace, rect.Top + BorderPaint.StrokeWidth + nameTextHeight, NameTextPaint);
            }));
        }

        protected void InitRect()
        {
            rect = GetItemRect();
            // Example with a rect height of 104 and a stroke of 2: innerHeight is 100, top and
            // bottom spaces are 10 each, the name slot is 23.94, the middle space is 17 and the
            // value slot is 63.84.
            innerHeight = rect.Height() - BorderPaint.StrokeWidth * 2;
            textTopSpace = innerHeight * 0.1f;
            nameTextHeight = innerHeight * 0.18f * 1.33f;
            textMidSpace = innerHeight * 0.17f;
            valueTextHeight = innerHeight * 0.48f * 1.33f;
            textBottomSpace = innerHeight * 0.1f;
            // 3% of the width per side, so a 200-wide rect gives 6.
            sideSpace = rect.Width() * 0.03f;
            BorderRadius = 8f;
        }

        protected void DrawBackgroundAndBorder(List<DrawableObject> StaticLayer)
        {
            // Rewind empties the reused path, so repeated SetStaticDrawing calls do not stack
            // rectangles.
            path.Rewind();
            path.AddRoundRect(rect, BorderRadius, BorderRadius, Path.Direction.Ccw);
            path.Close();
            // Fill is queued before the border, so the stroke paints over the fill's edge.
            StaticLayer.Add(new DrawableObject((canvas) =>
            {
                canvas.DrawPath(path, FillPaint);
            }));
            // DrawBorder comes from the base class; without it only the fill is queued.
            if (DrawBorder) {
                StaticLayer.Add(new DrawableObject((canvas) =>
                {
                    canvas.DrawPath(path, BorderPaint);
                }));
            }
        }

        public override void SetStaticDrawing(List<DrawableObject> StaticLayer)
        {
            // Runs before the base call and the queuing, because the path and the queued lambdas
            // use rect.
            InitRect();
            base.SetStaticDrawing(StaticLayer);
            DrawBackgroundAndBorder(StaticLayer);
            DrawName(StaticLayer);
        }
        #endregion

        /// <summary>
        /// Re-reads the theme colors into the paints, which otherwise keep the colors from
        /// construction.
        /// </summary>
        public override void SetColors()
        {
            FillPaint.Color = GlobalVars.DashColorSettings.DashItemBackgroundColor;
            ValueTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            NameTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
        }
    }
}

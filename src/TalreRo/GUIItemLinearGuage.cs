/*
 * Draws a dashboard gauge as a rounded rectangle that fills from the bottom when the item is tall,
 * or from the left when it is wide, in proportion to one live data value between MinValue and
 * MaxValue. SetStaticDrawing queues the rounded background on the static layer. Draw runs per
 * frame: it reads the value, name and unit from rtDataHandler, refreshes the cached item rectangle
 * and sizes the infill through GetLength. It then paints the infill, the corner masks, the
 * optional border, the centred value and the top-left name, in that order. All drawing shares one
 * Path and the cached rect, and in "multi color" mode the infill colour comes from a per-value
 * list built by SaveColorsArray.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content.Res;
using Android.Graphics;
using Android.Widget;
using Dasho.Common;

namespace TalreRo
{

    public class GUIItemLinearGuage : GUIItemBase
    {
        /// <summary>
        /// Receives the new item rectangle through SetRectF whenever CheckGUIItemIsMoved sees the
        /// bounds change.
        /// </summary>
        public Graph Graph = new Graph();

        public Paint InfillValuePaint = new Paint();
        Paint NameTextPaint = new Paint();

        Paint BackgroundFillPaint = new Paint();
        Paint ValueTextPaint = new Paint();

        Paint MinMaxPaint = new Paint();

        /// <summary>
        /// Colour returned by GetInfillColor outside multi color mode and reapplied by SetColors;
        /// it is DarkRed unless changed.
        /// </summary>
        public Color infillColor;

        public double MaxValue = 10000;
        public double MinValue = 0;

        /// <summary>
        /// Single path reused by the background, infill, corner and border steps; each step rewinds
        /// it before adding its own shape.
        /// </summary>
        Path path = new Path();
        /// <summary>
        /// Cached item bounds, null until a CheckGUIItemIsMoved result is first assigned, so
        /// GetLength and the draw helpers rely on Draw or SetStaticDrawing setting it first.
        /// </summary>
        RectF rect;

        Paint BorderPaint = new Paint();

        public bool MinMaxEnabled = true;

        float innerHeight;

        float valueTextHeight;
        float sideSpace;

        float currentValueXPos = -1;
        float currentValueYPos = -1;

        double currentValue = 0;

        bool firstLoad = true;

        public bool GUIItemIsMoved;

        /// <summary>
        /// A square grid counts as vertical: the default 1 by 2 grid is vertical and a 2 by 1 grid
        /// is horizontal.
        /// </summary>
        private bool IsVertical
        {
            get
            {
                return gridSize.Y >= gridSize.X;
            }
        }

        public GUIItemLinearGuage()
        {
            // The default footprint is one cell wide and two tall, so a new gauge fills
            // vertically.
            gridSize.X = 1;
            gridSize.Y = 2;

            BorderPaint.AntiAlias = true;
            BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
            BorderPaint.StrokeWidth = 2;
            BorderPaint.SetStyle(Paint.Style.Stroke);

            BackgroundFillPaint.AntiAlias = true;
            BackgroundFillPaint.Color = GlobalVars.DashColorSettings.DashItemBackgroundColor;

            ValueTextPaint.AntiAlias = true;
            ValueTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            ValueTextPaint.TextAlign = Paint.Align.Center;
            ValueTextPaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Bold));


            infillColor = Color.DarkRed;

            InfillValuePaint.AntiAlias = true;
            InfillValuePaint.Color = infillColor;
            InfillValuePaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Bold));
            InfillValuePaint.TextAlign = Paint.Align.Center;
            InfillValuePaint.StrokeWidth = 0;

            NameTextPaint.AntiAlias = true;
            NameTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            NameTextPaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Normal));

        }

        /// <summary>
        /// Any other name gives DarkRed, including null, because a switch on a null string falls
        /// through to default.
        /// </summary>
        public static Color GetColor(string name)
        {
            switch (name)
            {
                case "Red":
                    return Color.DarkRed;
                   
                case "Green":
                    return Color.DarkGreen;
                    
                case "Blue":
                    return Color.DarkBlue;
                    
                case "White":
                    return Color.White;
                    
                case "Gray":
                    return Color.Gray;
                    
                case "Black":
                    return Color.Black;
                    
                case "Yellow":
                    return Color.Yellow;
                   
                default:
                    return Color.DarkRed;
            }
        }

        public float BorderRadius { get; private set; }

        /// <summary>
        /// Draw builds the colour list only on first load, so call this after changing the ranges
        /// or colours.
        /// </summary>
        public void Save()
        {
            SaveColorsArray();
        }
        private float GetLength(double Value, double MinValue, double MaxValue)
        {
            if (Value > MaxValue)
                Value = MaxValue;

            if (Value < MinValue)
                Value = MinValue;                

            // scale is the unfilled fraction, 1 at MinValue and 0 at MaxValue. With Min 0, Max
            // 10000 and Value 2500, scale is 0.75, so on a 200-wide rect the length is 150 and the
            // horizontal infill keeps the left 50.
            double scale = (Value - MaxValue) / (MinValue - MaxValue);

            // Same orientation split as IsVertical: only a strictly wider grid measures along the
            // width.
            if (gridSize.X > gridSize.Y)
            {
                var length = scale * rect.Width();
                // Converts the double to float by way of its string form.
                return float.Parse(length.ToString());

            }
            else
            {
                var yLengh = scale * rect.Height();
                return float.Parse(yLengh.ToString());
            }
        }

        public RectF newPos;

        /// <summary>
        /// Compares the fresh rectangle with the cached rect without replacing it; callers assign
        /// rect = newPos afterwards, so the comparison has to come first.
        /// </summary>
        public void CheckGUIItemIsMoved()
        {
            newPos = GetItemRect();

            // With no cached rect yet, the first call always counts as a move.
            if (rect == null)
            {
                GUIItemIsMoved = true;
                Graph.SetRectF(newPos);
                return;
            }

            if (rect.Left != newPos.Left || rect.Top != newPos.Top || rect.Right != newPos.Right || rect.Bottom != newPos.Bottom)
            {
                Graph.SetRectF(newPos);
                GUIItemIsMoved = true;
            }
        }

        RealtimeDataItem currentItem;

        private string minValueText;
        private string maxValueText;

        public override void Draw(Canvas canvas)
        {
            valueStr = rtDataHandler[ItemIndex].ToString(CustomUnit, true);
            nameStr = rtDataHandler[ItemIndex].ShortName;

            unitStr = CustomUnit != "" && CustomUnit != null ? CustomUnit : rtDataHandler[ItemIndex].Unit;

            // When the name matches MAP and the unit matches Bar, Boost is shown as the name
            // instead.
            if (nameStr == MAP && unitStr == Bar)
                nameStr = Boost;

            if (firstLoad)
            {
                SaveColorsArray();
                firstLoad = false;
            }

            // rect must be refreshed here, before GetLength and every draw helper below reads it.
            CheckGUIItemIsMoved();
            rect = newPos;

            InfillValuePaint.Color = GetColor(infillColorStr);

            RealtimeDataItem item = rtDataHandler[ItemIndex];

            RectF infillRect = new RectF(rect.Left, rect.Top, rect.Right - GetLength(MaxValue, MinValue, MaxValue), rect.Bottom);

            // Switching to a different data item is treated like a move for this frame.
            if (currentItem != item)
            {
                GUIItemIsMoved = true;
            }
            currentItem = item;

            currentValue = item.Value;

            // Vertical gauges fill upward by moving the top edge down by the unfilled length, and
            // horizontal ones fill from the left by pulling the right edge in.
            if (IsVertical)
                infillRect = new RectF(rect.Left, rect.Top + GetLength(currentValue, MinValue, MaxValue), rect.Right, rect.Bottom);
            else
                infillRect = new RectF(rect.Left, rect.Top, rect.Right - GetLength(currentValue, MinValue, MaxValue), rect.Bottom);

            // The radius is 10 percent of the narrow side. PrintCurrentValue later resets it from
            // the height, so the next SetStaticDrawing sees that height-based value.
            BorderRadius = IsVertical ? rect.Width() * 0.1f : rect.Height() * 0.1f;

            // Order matters: the square infill goes first, then DrawCorners covers its corners
            // outside the rounded outline, then the border is drawn on top.
            DrawVaueInfill(canvas, infillRect);

            DrawCorners(canvas);

            if (base.DrawBorder)
                DrawBorder(canvas);

            innerHeight = rect.Height() - BorderPaint.StrokeWidth * 2;
            valueTextHeight = innerHeight * 0.48f * 1.33f;

            // Also sets sideSpace, which DrawName reads, so it must run before DrawName.
            PrintCurrentValue(canvas, item, infillRect);

            DrawName(canvas);
            path.Close();

            // The moved flag only lasts for one frame.
            GUIItemIsMoved = false;
            base.Draw(canvas);
        }

        public override void SetStaticDrawing(List<DrawableObject> StaticLayer)
        {
            CheckGUIItemIsMoved();
            rect = newPos;
            base.SetStaticDrawing(StaticLayer);
            DrawBackground(StaticLayer);
        }

        void PrintCurrentValue(Canvas canvas, RealtimeDataItem value, RectF linearValue)
        {
            innerHeight = rect.Height() - BorderPaint.StrokeWidth * 2;

            // The name box is 0.18 times 1.33 of the inner height and the value box 0.48 times
            // 1.33, both fitted to the width minus 3 percent side space on each side.
            float valueTextHeight = innerHeight * 0.18f * 1.33f;
            float valueHeight = innerHeight * 0.48f * 1.33f;
            float unitSpace = innerHeight * 0.1f;

            sideSpace = rect.Width() * 0.03f;
            BorderRadius = rect.Height() * 0.1f;

            MDashStatic.DetermineMaxTextSize(valueStr, ValueTextPaint, valueHeight, rect.Width() - sideSpace * 2);
            MDashStatic.DetermineMaxTextSize(nameStr, NameTextPaint, valueTextHeight, rect.Width() - sideSpace * 2);

            float valueTextSize = ValueTextPaint.TextSize;

            // Half the gap between the box and the text size lifts the baseline to centre the
            // text. With inner height 100, the box is 63.84 and a text size of 50 gives 6.92, so
            // with stroke 2 the baseline sits 10 + 2 + 6.92 above the bottom.
            float valueUse = ((valueHeight - valueTextSize) / 2);

            canvas.DrawText(valueStr, rect.Left + rect.Width() / 2, rect.Bottom - unitSpace - BorderPaint.StrokeWidth - valueUse, ValueTextPaint);
        }

        private void DrawName(Canvas canvas)
        {
            innerHeight = rect.Height() - BorderPaint.StrokeWidth * 2;


            float nameTextHeight = innerHeight * 0.18f * 1.33f;

            // The baseline sits one name-box height below the top border, left aligned at the side
            // space set by PrintCurrentValue.
            canvas.DrawText(nameStr, rect.Left + sideSpace, rect.Top + BorderPaint.StrokeWidth + nameTextHeight, NameTextPaint);
        }

        void DrawCorners(Canvas canvas)
        {
            path.Rewind();
            path.AddRoundRect(rect, BorderRadius, BorderRadius, Path.Direction.Ccw);

            Path squarePath = new Path();

            Paint cornerPaint = new Paint();
            cornerPaint.Color = GlobalVars.DashColorSettings.DashBackgroundColor;

            RectF squareRect = new RectF(rect.Left, rect.Top, rect.Right, rect.Bottom);
            cornerPaint.StrokeWidth = BorderPaint.StrokeWidth + 1;

            squarePath.AddRoundRect(squareRect, 0, 0, Path.Direction.Ccw);

            // ReverseDifference keeps the plain rectangle minus the rounded one, leaving only the
            // four corner slivers. These are filled in the dash background colour to round off the
            // square infill.
            path.InvokeOp(path, squarePath, Path.Op.ReverseDifference);

            canvas.DrawPath(path, cornerPaint);
        }

        /// <summary>
        /// The callback fills the shared path field when the static layer is drawn, using the
        /// BorderRadius current at this call.
        /// </summary>
        private void DrawBackground(List<DrawableObject> StaticLayer)
        {
            path.Rewind();
            path.AddRoundRect(rect, BorderRadius, BorderRadius, Path.Direction.Ccw);

            StaticLayer.Add(new DrawableObject((canvas) =>
            {
                canvas.DrawPath(path, BackgroundFillPaint);
            }));
        }
        private void DrawVaueInfill(Canvas canvas, RectF linearValue)
        {
            path.Rewind();

            // At MinValue the infill extent is zero or negative and nothing is drawn.
            if (!IsVertical && linearValue.Width() <= 0)
                return;
            if (IsVertical && linearValue.Height() <= 0)
                return;

            path.AddRoundRect(linearValue, 0, 0, Path.Direction.Ccw);

            // Replaces the colour that Draw set from infillColorStr.
            InfillValuePaint.Color = GetInfillColor();

            canvas.DrawPath(path, InfillValuePaint);
        }

        public string infillColorStr;

        private string valueStr;
        private string nameStr;
        private string unitStr;

        EditText MinOperatingAreaEditor;
        EditText MaxOperatingAreaEditor;
        EditText TransitionEditor;

        /// <summary>
        /// Adds an optional label, then an EditText prefilled with value and limited to decimal
        /// number input when isNumber is true, and returns it so the caller can read it back.
        /// </summary>
        EditText addValueEditor(string label, LinearLayout layout, MainView mainView, ref bool localDisplayAdvancedSettings, double value, bool isNumber = true)
        {
            if (!string.IsNullOrEmpty(label))
            {
                AddItemTextToLayout(ref layout, label);
            }
            var ed = new EditText(mainView.act);
            if (isNumber)
                ed.InputType = Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal;

            ed.Text = value.ToString();
            layout.AddView(ed);
            return ed;
        }

        public ColorPickerButton areaColorBtn { get; private set; }
        public ColorPickerButton minColorBtn { get; private set; }
        public ColorPickerButton maxColorBtn { get; private set; }

        public Color MinColor { get; set; }
        public Color AreaColor { get; set; }
        public Color MaxColor { get; set; }

        /// <summary>
        /// The operating area bounds and blend length are in value units and index the list built
        /// by SaveColorsArray.
        /// </summary>
        public int MinOperatingArea = 75;

        public int MaxOperatingArea = 90;

        public int transitionValue = 5;

        /// <summary>
        /// Builds one colour per whole value unit from MinValue up. With Min 0, areas 75 and 90,
        /// blend 5 and Max 10000, the list holds 70 MinColor, 5 blends, 15 AreaColor, 5 blends and
        /// 9910 MaxColor entries, 10005 in all. Indices 75 to 89 are AreaColor and 90 to 94 blend
        /// towards MaxColor.
        /// </summary>
        public void SaveColorsArray()
        {
            Colors = new List<Color>();
            for (int i = (int)MinValue; i < MinOperatingArea - transitionValue; i++)
            {
                Colors.Add(MinColor);
            }
            // A transitionValue of 0 skips both blend loops, so GetColorBetween never divides by
            // zero here.
            for (int i = 0; i < transitionValue; i++)
            {
                Colors.Add(GetColorBetween(MinColor, AreaColor, i, transitionValue));
            }

            for (int i = MinOperatingArea; i < MaxOperatingArea; i++)
            {
                Colors.Add(AreaColor);
            }

            for (int i = 0; i < transitionValue; i++)
            {
                Colors.Add(GetColorBetween(AreaColor, MaxColor, i, transitionValue));
            }

            for (int i = MaxOperatingArea; i < MaxValue; i++)
            {
                Colors.Add(MaxColor);
            }
        }

        List<Color> Colors = new List<Color>();


        /// <summary>
        /// Each channel step is the difference divided by interval, truncated, and the loop adds it
        /// stop + 1 times. From red 0 to 100 over 5 the step is 20: stop 0 gives 20 and stop 4
        /// gives 100. Alpha is always 255.
        /// </summary>
        Color GetColorBetween(Color Color1, Color Color2, int stop, int interval)
        {
            int DoneIntervals = interval;

            int r = (Color2.R - Color1.R) / DoneIntervals;
            int g = (Color2.G - Color1.G) / DoneIntervals;
            int b = (Color2.B - Color1.B) / DoneIntervals;

            int startR = Color1.R;
            int startG = Color1.G;
            int startB = Color1.B;

            for (int i = 0; i <= DoneIntervals; i++)
            {
                startR += r;
                startG += g;
                startB += b;

                if (i == stop)
                    break;
            }

            return Color.Argb(255, startR, startG, startB);
        }

        /// <summary>
        /// infillColorStr must be non-null because ToLower is called on it. In multi color mode,
        /// value minus MinValue is truncated and clamped at 0, so 80.7 picks entry 80, and values
        /// past the end use the last colour. An empty list or any other mode falls back to
        /// infillColor.
        /// </summary>
        public Color GetInfillColor()
        {
            if (infillColorStr.ToLower() == "multi color")
            {
                int valueIndex = Math.Max(0, (int)(rtDataHandler[ItemIndex].Value - MinValue));

                if (Colors.Count > 0)
                {
                    if (valueIndex >= Colors.Count)
                        return Colors.Last();
                    else
                        return Colors[valueIndex];
                }
            }


            return infillColor;
        }

        void DrawBorder(Canvas canvas)
        {
            path.Rewind();
            path.AddRoundRect(rect, BorderRadius, BorderRadius, Path.Direction.Ccw);
            canvas.DrawPath(path, BorderPaint);
        }

        /// <summary>
        /// Draws the short name centred near the bottom and returns the text size plus inset as the
        /// height it takes. In a vertical gauge the text box is 10 percent of the height less three
        /// strokes; in a horizontal one it is 10 percent of the inner width.
        /// </summary>
        float DrawItemName(Canvas canvas, RealtimeDataItem value)
        {
            float inset = BorderPaint.StrokeWidth * 4;

            float centerX = rect.CenterX();
            float mDisplayCenterX = rect.Width() / 2;

            float centerY = rect.CenterY();
            float mDisplayCenterY = rect.Height() / 2;
            string nameStr = value.ShortName ?? "";
            float returnVal = 10;

            float mDisplayWidth = rect.Width();

            if (IsVertical)
            {
                float infillHeight = (rect.Height() - BorderPaint.StrokeWidth * 3) * 0.1f;

                MinMaxPaint.TextAlign = Paint.Align.Center;
                float textsize = MDashStatic.DetermineMaxTextSize(nameStr, MinMaxPaint, infillHeight, (rect.Width()) - inset);
                MinMaxPaint.TextSize = textsize;
                returnVal = textsize;

                // With text size 20 and stroke 2, the inset becomes 4 + 4 = 8 and the method
                // returns 28.
                inset = (float)(textsize * 0.2 + BorderPaint.StrokeWidth * 2);
                canvas.DrawText(nameStr, rect.CenterX(), rect.Bottom - inset, MinMaxPaint);
            }
            else
            {
                float infillWidth = rect.Width() - BorderPaint.StrokeWidth * 3;
                float infillHeight = infillWidth * 0.1f;
                MinMaxPaint.TextAlign = Paint.Align.Center;
                float textsize = MDashStatic.DetermineMaxTextSize(nameStr, MinMaxPaint, infillHeight, (infillWidth) - inset);
                MinMaxPaint.TextSize = textsize;
                returnVal = textsize;
                canvas.DrawText(nameStr, rect.CenterX(), rect.Bottom - inset, MinMaxPaint);
            }

            return returnVal + inset;
        }

        public void ShowEditor(LinearLayout layout, MainView mainView) { }

        /// <summary>
        /// Re-reads the global dash colours into every paint, and resets the infill paint from
        /// infillColor.
        /// </summary>
        public override void SetColors()
        {
            BackgroundFillPaint.Color = GlobalVars.DashColorSettings.DashItemBackgroundColor;
            ValueTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            MinMaxPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
            NameTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            InfillValuePaint.Color = infillColor;
            
        }

        public override void HandleClick()
        {
            
        }

        /// <summary>
        /// Applies one alpha to the background, border, value, infill and min/max paints.
        /// </summary>
        public override void ChangeAlpha(int alpha)
        {
            BackgroundFillPaint.Alpha = alpha;
            BorderPaint.Alpha = alpha;
            ValueTextPaint.Alpha = alpha;
            InfillValuePaint.Alpha = alpha;
            MinMaxPaint.Alpha = alpha;
        }
    }




    /// <summary>
    /// Settings holder with no behaviour of its own: it carries the gauge's colours, ranges,
    /// orientation, unit, data item index and grid placement as properties.
    /// </summary>
    public class GUIItemLinearGuageA
    {
        public Android.Graphics.Color MinColor { get; set; }
        public Android.Graphics.Color MaxColor { get; set; }
        public Android.Graphics.Color AreaColor { get; set; }
        public int MinOperatingArea { get; set; }
        public int MaxOperatingArea { get; set; }
        public int TransitionValue { get; set; }
        public string infillColorStr { get; set; }
        public Android.Graphics.Color infillColor { get; set; }
        public double MinValue { get; set; }
        public bool IsVertical { get; set; }

        public double MaxValue { get; set; }
        public bool MinMaxEnabled { get; set; }

        public string CustomUnit { get; set; }

        public int ItemIndex { get; set; }

        public GridPos GridPos { get; set; }
        public GridSize GridSize { get; set; }
    }
}

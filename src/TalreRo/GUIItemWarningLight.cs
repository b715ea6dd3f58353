/*
 * Draws a dashboard warning light and edits its settings. Draw checks up to three conditions (A,
 * B, C) against live data values, combines them with the chosen ABC relation, and fills a rounded
 * box with a low, normal or warning color and text. Turn-on and turn-off delays and an optional
 * flash are timed against timestamps kept in fields between frames. ShowEditor builds the settings
 * panel on its first call and only refreshes it on later calls. SaveEditorValuesToObject copies
 * the widget states back into the public fields that Draw reads, and then removes the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.Util;
using Android.OS;
using TalreRo.Components;

namespace TalreRo
{
    /// <summary>
    /// A grid item whose look is worked out again on every Draw call from the public settings
    /// fields and the timestamps kept between frames.
    /// </summary>
    public class GUIItemWarningLight : GUIItemBase
    {
        /// <summary>
        /// One parameter picker per condition row, created once in ShowEditor and read back in
        /// SaveEditorValuesToObject.
        /// </summary>
        private GroupListControl groupListControl1;
        private GroupListControl groupListControl2;
        private GroupListControl groupListControl3;

        /// <summary>
        /// Condition A. An ItemIndex of -1 makes applyCondition return false. Relation is a
        /// position in the relation spinner list ("=", "!=", "&gt;", "&lt;", "&gt;=", "&lt;=").
        /// Value is the threshold it is compared against.
        /// </summary>
        public int ItemIndex1 = -1;
        public int Relation1 = -1;
        public float Value1 = -1;

        public int ItemIndex2 = -1;
        public int Relation2 = -1;
        public float Value2 = -1;

        public int ItemIndex3 = -1;
        public int Relation3 = -1;
        public float Value3 = -1;

        /// <summary>
        /// Position in the ABC relation list: 0 = A, 1 = A or B, 2 = A and B, 3 = A or B or C, 4 =
        /// A and B and C. Any other value, including -1, leaves the combined warning false in Draw.
        /// </summary>
        public int ABCRelation = -1;

        /// <summary>
        /// When a condition is true in an OR mode, or in mode 0, this flag makes Draw use
        /// LowStateColor and LowStateText in place of the warning color and text.
        /// </summary>
        public bool UseLowStateColor1 { get; set; }
        public bool UseLowStateColor2 { get; set; }
        public bool UseLowStateColor3 { get; set; }
        private TextView lowStateWarning2;
        private CheckBox UseLowStateColorCheckbox1;
        private TextView lowStateWarning3;
        private CheckBox UseLowStateColorCheckbox2;
        private CheckBox UseLowStateColorCheckbox3;
        private Spinner relationSpinner1;
        private Spinner relationSpinner2;
        private Spinner relationSpinner3;
        private Spinner flashSpinner;

        private Spinner abcRelationSpinner;

        private Input? valueEditor1;
        private Input? valueEditor2;
        private Input? valueEditor3;

        private TextView label1;
        private LinearLayout lr1;
        private LinearLayout lr2;
        private LinearLayout lr3;
        private TextView label2;
        private TextView label3;
        private Input? turnOnDelayEditor;
        private Input turnOffDelayEditor;
        private Input warningTextEditor;
        private Input lowTextEditor;
        private CheckBox advancedCheckBox;
        private Dasho.Common.ColorPickerButton lowStateColorBtn;
        private Dasho.Common.ColorPickerButton normalStateColorBtn;
        private Dasho.Common.ColorPickerButton warningStateColorBtn;
        /// <summary>
        /// Delays in milliseconds. Draw compares them with TotalMilliseconds since the matching
        /// state change, and 0 means the change shows at once.
        /// </summary>
        public int TurnOnDelay = 0;
        public int TurnOffDelay = 0;
        /// <summary>
        /// Position in the flash options list: 0 = no flash, 1 and 2 = slow or fast flash of the
        /// warning color, 3 and 4 = slow or fast flash of the normal color.
        /// </summary>
        public int SelectedFlashOption = 0;
        /// <summary>
        /// Colors are stored as ARGB ints, and Draw wraps them in a new Color each time it uses
        /// one.
        /// </summary>
        public int LowStateColor = (int)Color.Blue;
        public int NormalStateColor = (int)Color.Green;
        public int WarningStateColor = (int)Color.Red;

        /// <summary>
        /// Texts drawn in the box: WarningText for the warning state and LowStateText for the low
        /// state. In the normal state the box shows an empty string.
        /// </summary>
        public string WarningText = "Warning";
        public string LowStateText = "Low warning";

        private Paint ValueTextPaint = new Paint();
        private Paint BorderPaint = new Paint();
        private Paint FillPaint = new Paint();

        /// <summary>
        /// The text drawn this frame. It is set by the state logic in Draw and kept between frames
        /// when no branch changes it.
        /// </summary>
        private string valueStr;
        private string nameStr;

        /// <summary>
        /// Layout values worked out again on every Draw call from the current item rectangle.
        /// </summary>
        private RectF rect;
        private float innerHeight;
        private float valueTextHeight;
        private float textBottomSpace;
        private float sideSpace;
        private float valueTextHeightPx;
        private float valueTextCenterOffset;
        /// <summary>
        /// The combined warning state from the previous Draw call. Draw compares it with the new
        /// result to spot a state change and stamp the times.
        /// </summary>
        private bool isWarning = false;


        /// <summary>
        /// Dark fill used as the "off" phase of a flash.
        /// </summary>
        private Color DefaultBackColor = Color.Argb(255, 40, 40, 40);
        /// <summary>
        /// Flash half-periods in milliseconds. The color shows for one interval and the dark fill
        /// for the next, so a full cycle lasts about two intervals.
        /// </summary>
        private const int FAST_FLASH_MILLI_INTERVAL = 300;
        private const int SLOW_FLASH_MILLI_INTERVAL = 2000;

        /// <summary>
        /// On a change out of warning, Draw stamps lastWarningOn, and TurnOffDelay is timed from
        /// it. On a change into warning, Draw stamps lastWarningOff, and TurnOnDelay is timed from
        /// it. lastFlashOn is reset on every state change and at the end of each flash cycle.
        /// </summary>
        private DateTime lastWarningOn;
        private DateTime lastFlashOn;
        private DateTime lastWarningOff;
        public int currentColor;
        GridLayout rowGrid1;
        GridLayout rowGrid2;
        GridLayout rowGrid3;
        TextView lowStateWarning1;
        LinearLayout WarningLightLayout;
        GridLayout gridLeft;
        GridLayout gridRight;
        /// <summary>
        /// Set at the end of the first ShowEditor call. Every later call only refreshes the widgets
        /// that already exist.
        /// </summary>
        bool IsInitDone = false;
        /// <summary>
        /// The item takes 2×2 grid cells. The paints are set up once here, and Draw later changes
        /// only the fill color and the text size.
        /// </summary>
        public GUIItemWarningLight() : base()
        {
            gridSize.X = 2;
            gridSize.Y = 2;

            // A 4 px stroke. Draw subtracts it twice from the height to get the inner area.
            BorderPaint.AntiAlias = true;
            BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
            BorderPaint.StrokeWidth = 4;
            BorderPaint.SetStyle(Paint.Style.Stroke);

            FillPaint.AntiAlias = true;
            FillPaint.Color = DefaultBackColor;

            ValueTextPaint.AntiAlias = true;
            ValueTextPaint.Color = Color.White;
            ValueTextPaint.SetTypeface(Typeface.Create("Verdana", Android.Graphics.TypefaceStyle.Bold));
            ValueTextPaint.TextAlign = Paint.Align.Center;

        }

        /// <summary>
        /// Set on each Draw call to 10% of the item height, so a 120 px tall item gets 12 px
        /// corners.
        /// </summary>
        public float BorderRadius { get; private set; }

        /// <summary>
        /// Applies the same alpha to text, border and fill.
        /// </summary>
        public override void ChangeAlpha(int alpha)
        {
            ValueTextPaint.Alpha = alpha;
            BorderPaint.Alpha = alpha;
            FillPaint.Alpha = alpha;
        }

        /// <summary>
        /// One Path object is reused by every Draw call. It is rewound before new geometry is
        /// added.
        /// </summary>
        Android.Graphics.Path path = new Android.Graphics.Path();
        /// <summary>
        /// Order per frame: evaluate the conditions, record any state change, choose the fill color
        /// and text with the delays applied, apply the flash, then size the text and paint the box
        /// and the label.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            rect = GetItemRect();

            // Each condition is always evaluated, even when the ABC relation ignores it. An unset
            // condition (index -1) simply yields false.
            bool warning1 = applyCondition(ItemIndex1, Relation1, Value1);
            bool warning2 = applyCondition(ItemIndex2, Relation2, Value2);
            bool warning3 = applyCondition(ItemIndex3, Relation3, Value3);
            bool warning = false;
            // Example: ABCRelation 2 with A true and B false gives false, while ABCRelation 1 with
            // the same inputs gives true. Condition C is read only in modes 3 and 4.
            switch (ABCRelation)
            {
                case 0:
                    {
                        warning = warning1;
                        break;
                    }
                case 1:
                    {
                        warning = warning1 || warning2;
                        break;
                    }
                case 2:
                    {
                        warning = warning1 && warning2;
                        break;
                    }
                case 3:
                    {
                        warning = warning1 || warning2 || warning3;
                        break;
                    }
                case 4:
                    {
                        warning = warning1 && warning2 && warning3;
                        break;
                    }

            }
            // Only a change of state stamps times, so the delays count from when the combined
            // result flipped and not from each frame.
            if (isWarning != warning)
            {
                lastFlashOn = DateTime.Now;
                // isWarning still holds the old state here. True therefore means the light is
                // leaving warning, and false means it is entering warning.
                if (isWarning)
                {
                    lastWarningOn = DateTime.Now;
                }
                else
                {
                    lastWarningOff = DateTime.Now;
                }
                isWarning = warning;
            }
            // Fill: Choose color
            if (isWarning)
            {
                // In the AND modes (2 and 4) the warning color is always used. In the other modes
                // each true condition overrides the color chosen before it, in the order A, then
                // B, then C.
                int warningColor = WarningStateColor;
                bool useWarning = true;
                if (ABCRelation != 2 && ABCRelation != 4)
                {
                    if (warning1)
                    {
                        warningColor = UseLowStateColor1 ? LowStateColor : WarningStateColor;
                    }

                    // Example in mode 1: A true with its low flag set gives LowStateColor, but if
                    // B is also true without its flag, B overrides and the warning color wins.
                    if (warning2 && ABCRelation != 0)
                    {
                        warningColor = UseLowStateColor2 ? LowStateColor : WarningStateColor;
                    }
                    if (warning3 && ABCRelation == 3)
                    {
                        warningColor = UseLowStateColor3 ? LowStateColor : WarningStateColor;
                    }
                    // The low text is chosen by comparing the chosen color value with
                    // LowStateColor.
                    if (warningColor == LowStateColor)
                    {
                        useWarning = false;
                    }
                }
         
                // Example: with TurnOnDelay 500, the box stays in the normal color with no text
                // until more than 500 ms have passed since the light entered warning. After that,
                // the chosen color and text show.
                if (TurnOnDelay == 0 || (TurnOnDelay > 0 && TurnOnDelay < DateTime.Now.Subtract(lastWarningOff).TotalMilliseconds))
                {
                    FillPaint.Color = new Color(warningColor);
                    valueStr = useWarning ? WarningText : LowStateText;
                }
                else
                {
                    FillPaint.Color = new Color(NormalStateColor);
                    valueStr = "";
                }
            }
            else
            {

                // Once the box already shows the normal color and no text, this whole block is
                // skipped, so nothing changes while the light stays off.
                if (FillPaint.Color != new Color(NormalStateColor) || valueStr != "")
                {
                    // Example: with TurnOffDelay 1000, the box keeps showing the warning for up to
                    // 1000 ms after the conditions cleared, then goes back to normal.
                    if (TurnOffDelay == 0 || (TurnOffDelay > 0 && TurnOffDelay < DateTime.Now.Subtract(lastWarningOn).TotalMilliseconds))
                    {
                        FillPaint.Color = new Color(NormalStateColor);
                        valueStr = "";
                    }
                    else
                    {
                        // While the turn-off delay holds the light, the warning color and
                        // WarningText are shown, whichever color was showing before.
                        FillPaint.Color = new Color(WarningStateColor);
                        valueStr = WarningText;
                    }
                }
            }
            // The flash only darkens the fill that the state logic chose this frame. The next
            // frame sets the color again before this switch runs.
            switch (SelectedFlashOption)
            {

                case 1:
                    {
                        // slow flash on warning
                        if (FillPaint.Color == new Color(WarningStateColor))
                        {
                            // Example for option 1: from 0 to 2000 ms after lastFlashOn the
                            // warning color shows, from 2000 to 4000 ms the dark fill shows, and
                            // after 4000 ms the timer restarts. Since the fill is matched against
                            // the warning color, a low-state fill does not flash unless the two
                            // colors are equal.
                            if (DateTime.Now.Subtract(lastFlashOn).TotalMilliseconds > SLOW_FLASH_MILLI_INTERVAL)
                            {
                                FillPaint.Color = DefaultBackColor;
                                if (DateTime.Now.Subtract(lastFlashOn).TotalMilliseconds > (SLOW_FLASH_MILLI_INTERVAL * 2))
                                {
                                    lastFlashOn = DateTime.Now;
                                }
                            }
                        }
                        break;
                    }
                // The same cycle with 300 ms halves: 300 ms of color, 300 ms dark, then restart.
                case 2:
                    {
                        // fast flash on warning
                        if (FillPaint.Color == new Color(WarningStateColor))
                        {
                            if (DateTime.Now.Subtract(lastFlashOn).TotalMilliseconds > FAST_FLASH_MILLI_INTERVAL)
                            {
                                FillPaint.Color = DefaultBackColor;
                                if (DateTime.Now.Subtract(lastFlashOn).TotalMilliseconds > (FAST_FLASH_MILLI_INTERVAL * 2))
                                {
                                    lastFlashOn = DateTime.Now;
                                }
                            }
                        }
                        break;
                    }
                // Options 3 and 4 flash only while the fill equals the normal color, with the same
                // slow and fast timings as options 1 and 2.
                case 3:
                    {
                        // slow flash on no warning
                        if (FillPaint.Color == new Color(NormalStateColor))
                        {
                            if (DateTime.Now.Subtract(lastFlashOn).TotalMilliseconds > SLOW_FLASH_MILLI_INTERVAL)
                            {
                                FillPaint.Color = DefaultBackColor;
                                if (DateTime.Now.Subtract(lastFlashOn).TotalMilliseconds > (SLOW_FLASH_MILLI_INTERVAL * 2))
                                {
                                    lastFlashOn = DateTime.Now;
                                }
                            }
                        }
                        break;
                    }
                case 4:
                    {
                        // fast flash on no warning
                        if (FillPaint.Color == new Color(NormalStateColor))
                        {
                            if (DateTime.Now.Subtract(lastFlashOn).TotalMilliseconds > FAST_FLASH_MILLI_INTERVAL)
                            {
                                FillPaint.Color = DefaultBackColor;
                                if (DateTime.Now.Subtract(lastFlashOn).TotalMilliseconds > (FAST_FLASH_MILLI_INTERVAL * 2))
                                {
                                    lastFlashOn = DateTime.Now;
                                }
                            }
                        }
                        break;
                    }

            }






            // Example: for a rect 108 px tall, innerHeight = 108 − 4 − 4 = 100, the text gets 50
            // px and the space under it is 25 px.
            innerHeight = rect.Height() - BorderPaint.StrokeWidth - BorderPaint.StrokeWidth;
            valueTextHeight = innerHeight * 0.5f;
            textBottomSpace = innerHeight * 0.25f;

            // These sizes come from the height on every frame, so they follow any change in the
            // item's size.
            BorderRadius = rect.Height() * 0.1f;

            // Guards the null case for valueStr before it is measured and drawn.
            if (valueStr == null)
            {
                valueStr = "";
            }

            sideSpace = rect.Width() * 0.03f;

            // The text is sized to fit the text height and the item width minus 3% padding on each
            // side. Example: a 200 px width leaves 188 px.
            MDashStatic.DetermineMaxTextSize(valueStr, ValueTextPaint, valueTextHeight, rect.Width() - (sideSpace * 2));
            valueTextHeightPx = ValueTextPaint.TextSize;
            // Centers the text vertically in its band. Example: a 50 px band with a 40 px text
            // size gives a 5 px offset, and the baseline sits at Bottom − 25 − 4 − 5.
            valueTextCenterOffset = (valueTextHeight - valueTextHeightPx) / 2;


            // Rectangle
            path.Rewind();
            // Both paints share one rounded path. The fill is drawn first so the border stroke
            // lies on top of it.
            path.AddRoundRect(rect, BorderRadius, BorderRadius, Android.Graphics.Path.Direction.Ccw);
            path.Close();
            canvas.DrawPath(path, FillPaint);
            canvas.DrawPath(path, BorderPaint);

            // Text
            canvas.DrawText(valueStr, rect.Left + (rect.Width() / 2.0f), rect.Bottom - textBottomSpace - BorderPaint.StrokeWidth - valueTextCenterOffset, ValueTextPaint);
        }


        /// <summary>
        /// Compares the live value at itemIndex with the threshold. The relation numbers follow the
        /// spinner order built in addRelationSpinner. An index of -1 or an unknown relation returns
        /// false.
        /// </summary>
        private bool applyCondition(int itemIndex, int relation, float value)
        {
            if (itemIndex == -1)
            {
                return false;
            }
            bool applyCondition = false;
            // The "=" and "!=" cases compare floats exactly, so a value like 10.0001 does not
            // equal 10.
            switch (relation)
            {
                case 0:
                    {
                        applyCondition = (rtDataHandler[itemIndex].Value == value);
                        break;
                    }
                case 1:
                    {
                        applyCondition = !(rtDataHandler[itemIndex].Value == value);
                        break;
                    }
                case 2:
                    {
                        applyCondition = (rtDataHandler[itemIndex].Value > value);
                        break;
                    }
                case 3:
                    {
                        applyCondition = (rtDataHandler[itemIndex].Value < value);
                        break;
                    }
                case 4:
                    {
                        applyCondition = (rtDataHandler[itemIndex].Value >= value);
                        break;
                    }
                case 5:
                    {
                        applyCondition = (rtDataHandler[itemIndex].Value <= value);
                        break;
                    }
            }

            return applyCondition;
        }



        /// <summary>
        /// On the first call this builds every widget into a left grid (relation settings) and a
        /// right grid (appearance). Later calls only push the current field values into the
        /// existing widgets. Each call ends by attaching the panel to the given layout.
        /// </summary>
        public void ShowEditor(LinearLayout layout, MainView mainView)
        {


            // Passed by ref into the helper calls. addSelectParameter sets it to true when a saved
            // item is only found in the full list.
            bool localDisplayAdvancedSettings = mainView.settings.ShowAdvancedRTData;

            // The panel and both grids are created only once, so the widgets keep their state
            // across editor openings.
            if (!IsInitDone)
            {
                WarningLightLayout = new LinearLayout(mainView.act);
                WarningLightLayout.Focusable = true;
                WarningLightLayout.FocusableInTouchMode = true;


                gridLeft = GUIGridController.CreateAndAddGrid(WarningLightLayout, mainView, 6, 3); //rows, columns
                WarningLightLayout.AddView(GUIGridController.CreateVericalLine(mainView));
                gridRight = GUIGridController.CreateAndAddGrid(WarningLightLayout, mainView, 9, 2); //rows, columns


            }

            // The panel width is set again on every call from the main layout's current width.
            // Example: a 1200 px layout gives a 1000 px panel.
            int mainPanelWidth = (int)(mainView.act.MainLayout.Width / 1.2f);
            WarningLightLayout.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(mainPanelWidth, LinearLayout.LayoutParams.WrapContent);
      
            if (!IsInitDone)
            {

                // The list order matches the ABCRelation cases in Draw. Its selection handler
                // shows or hides rows B and C.
                List<string> abcRelations = new List<string>() { "A", "A or B", "A and B", "A or B or C", "A and B and C" };
                abcRelationSpinner = new Spinner(mainView.act);

                abcRelationSpinner.Adapter = new TalreRo.Components.SpinnerAdapter<string>(mainView.act, Android.Resource.Layout.SimpleSpinnerItem, abcRelations.ToArray(), 14);
                abcRelationSpinner.Prompt = "Select ABC  Relation";
                abcRelationSpinner.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(AbcRelationSpinner_ItemSelected);


                TextView relationHeader = GetTitleText("Relation settings:");
                relationHeader.Gravity = GravityFlags.Left;
                GUIGridController.AddToGrid(gridLeft, relationHeader, 1, 1, 1, 2); // span 2 row

                GUIGridController.AddToGrid(gridLeft, GetText("ABC Relation:"), 2, 1);
                GUIGridController.AddToGrid(gridLeft, abcRelationSpinner, 2, 2, 1, 1, 1f, 3f);
            }

            // An unset relation (-1) leaves the spinner at its default position.
            if (ABCRelation != -1)
            {
                abcRelationSpinner.SetSelection(ABCRelation);
            }


            //------------------------------------------------------------------------
            //   Item 1 editor
            //------------------------------------------------------------------------

            if (!IsInitDone)
            {
                // Condition row A: a 2×3 sub-grid with the picker, the relation and the value in
                // row 1, and the low-state label and checkbox in row 2. The sub-grid sits in row 3
                // of the left grid.
                groupListControl1 = addSelectParameter(null, mainView, ref localDisplayAdvancedSettings, ItemIndex1);
                relationSpinner1 = addRelationSpinner(null, mainView, ref localDisplayAdvancedSettings, Relation1);
                relationSpinner1.SetBackgroundResource(Resource.Drawable.SpinerBackground);
                valueEditor1 = new Input(mainView, false, Value1);

                rowGrid1 = GUIGridController.CreateAndAddGrid(null, mainView, 2, 3);
                GUIGridController.AddToGrid(rowGrid1, groupListControl1, 1, 1, 1, 1, 1f, 3f);
                GUIGridController.AddToGrid(rowGrid1, relationSpinner1, 1, 2, 1, 1, 1f, 2f);
                GUIGridController.AddToGrid(rowGrid1, valueEditor1.Layout, 1, 3, 1, 1, 1f, 3f);

               // Both the label and the checkbox are hidden or shown by
               // AbcRelationSpinner_ItemSelected, depending on the chosen mode.
               lowStateWarning1 = GetText("Use low state warning");
                UseLowStateColorCheckbox1 = addBoxEditor("", null, mainView, ref localDisplayAdvancedSettings, UseLowStateColor1);
                GUIGridController.AddToGrid(rowGrid1, lowStateWarning1, 2, 1, 1, 2);
                GUIGridController.AddToGrid(rowGrid1, UseLowStateColorCheckbox1, 2, 3);

                label1 = GetText("A:");
                GUIGridController.AddToGrid(gridLeft, label1, 3, 1);
                GUIGridController.AddToGrid(gridLeft, rowGrid1, 3, 2, 1, 1, 1f, 3f);

                // The values are set again after building so the widgets show the current fields.
                valueEditor1.Setvalue(Value1);
                groupListControl1.SelectItem(ItemIndex1);
                relationSpinner1.SetSelection(Relation1);
                UseLowStateColorCheckbox1.Checked = UseLowStateColor1;

            }
            else
            {
                // On later calls the same widgets only get the current field values.
                valueEditor1.Setvalue(Value1);
                groupListControl1.SelectItem(ItemIndex1);
                relationSpinner1.SetSelection(Relation1);
                UseLowStateColorCheckbox1.Checked = UseLowStateColor1;
            }

            //------------------------------------------------------------------------
            //  Item 2 editor
            //------------------------------------------------------------------------

            if (!IsInitDone)
            {
                // Condition row B, built the same way as row A and placed in row 4 of the left
                // grid.
                groupListControl2 = addSelectParameter(null, mainView, ref localDisplayAdvancedSettings, ItemIndex2);
                relationSpinner2 = addRelationSpinner(null, mainView, ref localDisplayAdvancedSettings, Relation2);
                relationSpinner2.SetBackgroundResource(Resource.Drawable.SpinerBackground);
                valueEditor2 = new Input(mainView, false, Value2);

                rowGrid2 = GUIGridController.CreateAndAddGrid(null, mainView, 2, 3);
                GUIGridController.AddToGrid(rowGrid2, groupListControl2, 1, 1, 1, 1, 1f, 3f);
                GUIGridController.AddToGrid(rowGrid2, relationSpinner2, 1, 2, 1, 1, 1f, 2f);
                GUIGridController.AddToGrid(rowGrid2, valueEditor2.Layout, 1, 3, 1, 1, 1f, 3f);

                lowStateWarning2 = GetText("Use low state warning");
                UseLowStateColorCheckbox2 = addBoxEditor("", null, mainView, ref localDisplayAdvancedSettings, UseLowStateColor2);
                GUIGridController.AddToGrid(rowGrid2, lowStateWarning2, 2, 1, 1, 2);
                GUIGridController.AddToGrid(rowGrid2, UseLowStateColorCheckbox2, 2, 3);

                label2 = GetText("B:");
                GUIGridController.AddToGrid(gridLeft, label2, 4, 1);
                GUIGridController.AddToGrid(gridLeft, rowGrid2, 4, 2, 1, 1, 1f, 3f);

                valueEditor2.Setvalue(Value2);
                groupListControl2.SelectItem(ItemIndex2);
                relationSpinner2.SetSelection(Relation2);
                UseLowStateColorCheckbox2.Checked = UseLowStateColor2;
            }
            else
            {
                valueEditor2.Setvalue(Value2);
                groupListControl2.SelectItem(ItemIndex2);
                relationSpinner2.SetSelection(Relation2);
                UseLowStateColorCheckbox2.Checked = UseLowStateColor2;
            }


            //------------------------------------------------------------------------
            //  Item 3 editor
            //------------------------------------------------------------------------
            if (!IsInitDone)
            {
                // Condition row C, placed in row 5 of the left grid.
                groupListControl3 = addSelectParameter(null, mainView, ref localDisplayAdvancedSettings, ItemIndex3);
                relationSpinner3 = addRelationSpinner(null, mainView, ref localDisplayAdvancedSettings, Relation3);
                relationSpinner3.SetBackgroundResource(Resource.Drawable.SpinerBackground);
              
                valueEditor3 = new Input(mainView, false, Value3);

                rowGrid3 = GUIGridController.CreateAndAddGrid(null, mainView, 2, 3);
                GUIGridController.AddToGrid(rowGrid3, groupListControl3, 1, 1, 1, 1, 1f, 3f);
                GUIGridController.AddToGrid(rowGrid3, relationSpinner3, 1, 2, 1, 1, 1f, 2f);
                GUIGridController.AddToGrid(rowGrid3, valueEditor3.Layout, 1, 3, 1, 1, 1f, 3f);

                lowStateWarning3 = GetText("Use low state warning");
                UseLowStateColorCheckbox3 = addBoxEditor("", null, mainView, ref localDisplayAdvancedSettings, UseLowStateColor3);
                GUIGridController.AddToGrid(rowGrid3, lowStateWarning3, 2, 1, 1, 2);
                GUIGridController.AddToGrid(rowGrid3, UseLowStateColorCheckbox3, 2, 3);

                label3 = GetText("C:");
                GUIGridController.AddToGrid(gridLeft, label3, 5, 1);
                GUIGridController.AddToGrid(gridLeft, rowGrid3, 5, 2, 1, 1, 1f, 3f);


                valueEditor3.Setvalue(Value3);
                groupListControl3.SelectItem(ItemIndex3);
                relationSpinner3.SetSelection(Relation3);
                UseLowStateColorCheckbox3.Checked = UseLowStateColor3;
            }
            else
            {
                valueEditor3.Setvalue(Value3);
                groupListControl3.SelectItem(ItemIndex3);
                relationSpinner3.SetSelection(Relation3);
                UseLowStateColorCheckbox3.Checked = UseLowStateColor3;
            }

            //------------------------------------------------------------------------
            //   Bottom options
            //------------------------------------------------------------------------

            if (!IsInitDone)
            {


                // The color buttons start with no caption. Their color is set from the fields once
                // all rows are added.
                lowStateColorBtn = new Dasho.Common.ColorPickerButton(mainView.act);
                lowStateColorBtn.Text = "";
                normalStateColorBtn = new Dasho.Common.ColorPickerButton(mainView.act);
                normalStateColorBtn.Text = "";
                warningStateColorBtn = new Dasho.Common.ColorPickerButton(mainView.act);
                warningStateColorBtn.Text = "";




                TextView appearanceHeader = GetTitleText(GlobalVars.Texts.ApperanceTitle);
                appearanceHeader.Gravity = GravityFlags.Left;
                GUIGridController.AddToGrid(gridRight, appearanceHeader, 1, 1, 1, 2); // span 2 row

                GUIGridController.AddToGrid(gridRight, GetText(GlobalVars.Texts.ChooseLowStateColor), 2, 1);
                GUIGridController.AddToGrid(gridRight, lowStateColorBtn.FrameLayout, 2, 2);

                GUIGridController.AddToGrid(gridRight, GetText(GlobalVars.Texts.ChooseNormalStateColor), 3, 1);
                GUIGridController.AddToGrid(gridRight, normalStateColorBtn.FrameLayout, 3, 2);

                GUIGridController.AddToGrid(gridRight, GetText(GlobalVars.Texts.ChooseWarningStateColor), 4, 1);
                GUIGridController.AddToGrid(gridRight, warningStateColorBtn.FrameLayout, 4, 2);

                // Rows 5 to 8 of the right grid: the turn-on delay, the turn-off delay, the
                // warning text and the low-state text. SaveEditorValuesToObject reads each of them
                // back.
                GUIGridController.AddToGrid(gridRight, GetText(GlobalVars.Texts.TurnOnAfterText), 5, 1);
                turnOnDelayEditor = new Input(mainView, true, TurnOnDelay);
                GUIGridController.AddToGrid(gridRight, turnOnDelayEditor.Layout, 5, 2);

                GUIGridController.AddToGrid(gridRight, GetText(GlobalVars.Texts.TurnOffAfterText), 6, 1);
                turnOffDelayEditor = new Input(mainView, true, TurnOffDelay);
                GUIGridController.AddToGrid(gridRight, turnOffDelayEditor.Layout, 6, 2);

                GUIGridController.AddToGrid(gridRight, GetText(GlobalVars.Texts.ChooseWarningText), 7, 1);
                warningTextEditor = new Input(mainView, false, WarningText);
                GUIGridController.AddToGrid(gridRight, warningTextEditor.Layout, 7, 2);

                GUIGridController.AddToGrid(gridRight, GetText(GlobalVars.Texts.ChooseLowstateText), 8, 1);
                lowTextEditor = new Input(mainView, false, LowStateText);
                GUIGridController.AddToGrid(gridRight, lowTextEditor.Layout, 8, 2);

                // The stored ARGB ints are turned back into Color values for the pickers.
                lowStateColorBtn.SelectedColor = new Color(LowStateColor);
                normalStateColorBtn.SelectedColor = new Color(NormalStateColor);
                warningStateColorBtn.SelectedColor = new Color(WarningStateColor);
            }
            else
            {
                // The refresh path pushes the same values without rebuilding anything.
                lowTextEditor.Setvalue(LowStateText);
                warningTextEditor.Setvalue(WarningText);
                turnOffDelayEditor.Setvalue(TurnOffDelay);
                turnOnDelayEditor.Setvalue(TurnOnDelay);

               
                lowStateColorBtn.SelectedColor = new Color(LowStateColor);
                normalStateColorBtn.SelectedColor = new Color(NormalStateColor);
                warningStateColorBtn.SelectedColor = new Color(WarningStateColor);

            }


            // The flash option list order matches the SelectedFlashOption cases in Draw.
            if (!IsInitDone)
            {
                flashSpinner = new Spinner(mainView.act);
                List<string> flashOptions = new List<string>() { "No", "Slow flash when warning", "Fast flash when warning", "Slow flash when no warning", "Fast flash when no warning" };
                flashSpinner.Adapter = new TalreRo.Components.SpinnerAdapter<string>(mainView.act, Android.Resource.Layout.SimpleSpinnerItem, flashOptions.ToArray(), 14);
                flashSpinner.SetBackgroundResource(Resource.Drawable.SpinerBackground);
                flashSpinner.Prompt = "Select Flash Option";
                GUIGridController.AddToGrid(gridRight, GetText("Flash Option:"), 9, 1);
                GUIGridController.AddToGrid(gridRight, flashSpinner, 9, 2);
                // A value of -1 leaves the spinner at its default position.
                if (SelectedFlashOption != -1)
                {
                    flashSpinner.SetSelection(SelectedFlashOption);
                }


            }
            else
            {
                if (SelectedFlashOption != -1)
                {
                    flashSpinner.SetSelection(SelectedFlashOption);
                }

            }



            //------------------------------------------------------------------------

            IsInitDone = true;
            // IsInitDone is set before this point, so every later call takes the refresh path.
            // Removing the panel first stops it from being added twice to the same layout.
            // SaveEditorValuesToObject removes it again, so the two calls are used as a pair.
            if (WarningLightLayout.Parent == layout)
            {
                layout.RemoveView(WarningLightLayout);
            }
            layout.AddView(WarningLightLayout);


        }

        /// <summary>
        /// Resets everything to the "A only" view, then shows what the chosen mode needs. The
        /// low-state options show only in the OR modes, although Draw also reads UseLowStateColor1
        /// in mode 0.
        /// </summary>
        private void AbcRelationSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Never show the second and third item if "A" is selected
            rowGrid2.Visibility = ViewStates.Gone;
            rowGrid3.Visibility = ViewStates.Gone;
            label2.Visibility = ViewStates.Gone;
            label3.Visibility = ViewStates.Gone;

            //Hide low state warning by default
            UseLowStateColorCheckbox1.Visibility = ViewStates.Gone;
            UseLowStateColorCheckbox2.Visibility = ViewStates.Gone;
            UseLowStateColorCheckbox3.Visibility = ViewStates.Gone;
            lowStateWarning1.Visibility = ViewStates.Gone;
            lowStateWarning2.Visibility = ViewStates.Gone;
            lowStateWarning3.Visibility = ViewStates.Gone;

            // The positions match the ABCRelation values, so the rows shown are the ones Draw
            // reads in each mode.
            switch (e.Position)
            {
                // "A or B", "A and B": show second condition
                case 1:
                case 2:
                    {
                        rowGrid2.Visibility = ViewStates.Visible;
                        label2.Visibility = ViewStates.Visible;
                        break;
                    }
                // "A or B or C", "A and B and C": show second and third condition
                case 3:
                case 4:
                    {
                        rowGrid2.Visibility = ViewStates.Visible;
                        label2.Visibility = ViewStates.Visible;
                        rowGrid3.Visibility = ViewStates.Visible;
                        label3.Visibility = ViewStates.Visible;
                        break;
                    }


            }


            // In mode 1, checkbox C becomes visible, but it stays out of view because row C, which
            // contains it, is still hidden.
            if (e.Position == 1 || e.Position == 3)
            {
                UseLowStateColorCheckbox1.Visibility = ViewStates.Visible;
                UseLowStateColorCheckbox2.Visibility = ViewStates.Visible;
                UseLowStateColorCheckbox3.Visibility = ViewStates.Visible;
                lowStateWarning1.Visibility = ViewStates.Visible;
                lowStateWarning2.Visibility = ViewStates.Visible;
                lowStateWarning3.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Keeps a parameter list in step with the advanced-data setting while keeping the current
        /// selection.
        /// </summary>
        private void checkIfShouldApplyShowAdvancedNewValueAndApplyIt(GroupListControl groupListControl, MainView mainView)
        {
            // The index is checked against -1 before the data handler is indexed. If the selected
            // item belongs to an advanced group while advanced data is hidden, this turns the
            // setting on, ticks the checkbox and returns without reloading the list.
            if (!mainView.settings.ShowAdvancedRTData && groupListControl.SelectedItem().Index != -1 && Activity1.act.rtDataHandler.GetRtGroupForGroupID(Activity1.act.rtDataHandler[groupListControl.SelectedItem().Index].Group).GroupClass == RealtimeDataHandler.RTGroupItem.GroupClassEnum.Advanced)
            {
                mainView.settings.ShowAdvancedRTData = true;
                advancedCheckBox.Checked = true;
                return;
            }

            // The selected index is saved before the list is replaced, then selected again in the
            // new list.
            int RTItemIndex = groupListControl.SelectedItem().Index;
            if (mainView.settings.ShowAdvancedRTData)
            {
                groupListControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Any);
            }
            else
            {
                groupListControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Default);
            }
            groupListControl.SelectItem(RTItemIndex);
        }


        /// <summary>
        /// Requires that ShowEditor has already run, because every widget read here is created
        /// there. Numbers that fail to parse leave the old field value in place, while texts,
        /// colors, relations and selections are always overwritten.
        /// </summary>
        public void SaveEditorValuesToObject(LinearLayout layout)
        {
            // A picker with nothing selected yields -1, which makes applyCondition treat that
            // condition as unset.
            ItemIndex1 = groupListControl1.SelectedItem().Index;
            ItemIndex2 = groupListControl2.SelectedItem().Index;
            ItemIndex3 = groupListControl3.SelectedItem().Index;

            UseLowStateColor1 = UseLowStateColorCheckbox1.Checked;
            UseLowStateColor2 = UseLowStateColorCheckbox2.Checked;
            UseLowStateColor3 = UseLowStateColorCheckbox3.Checked;

            // A spinner position becomes a relation number directly, in the same order as the
            // relation list.
            Relation1 = relationSpinner1.SelectedItemPosition;
            Relation2 = relationSpinner2.SelectedItemPosition;
            Relation3 = relationSpinner3.SelectedItemPosition;

            float newValue1;
            // float.TryParse uses the current culture, so the decimal separator depends on the
            // device locale.
            if (float.TryParse(valueEditor1.Textvalue, out newValue1))
            {
                Value1 = newValue1;
            }

            float newValue2;
            if (float.TryParse(valueEditor2.Textvalue, out newValue2))
            {
                Value2 = newValue2;
            }

            float newValue3;
            if (float.TryParse(valueEditor3.Textvalue, out newValue3))
            {
                Value3 = newValue3;
            }

       
            // The saved ABC relation decides which conditions Draw reads, even when hidden rows
            // still hold values.
            ABCRelation = abcRelationSpinner.SelectedItemPosition;

            // Each Color is cast back to its ARGB int for storage.
            LowStateColor = (int)lowStateColorBtn.SelectedColor;
            NormalStateColor = (int)normalStateColorBtn.SelectedColor;
            WarningStateColor = (int)warningStateColorBtn.SelectedColor;

            int newTurnOnDelay;
            // The delays are whole milliseconds. Text that is not a whole number keeps the
            // previous delay.
            if (int.TryParse(turnOnDelayEditor.Textvalue, out newTurnOnDelay))
            {
                TurnOnDelay = newTurnOnDelay;
            }

            int newTurnOffDelay;
            if (int.TryParse(turnOffDelayEditor.Textvalue, out newTurnOffDelay))
            {
                TurnOffDelay = newTurnOffDelay;
            }

            SelectedFlashOption = flashSpinner.SelectedItemPosition;

            // The texts are taken as typed, so an empty field draws an empty label.
            WarningText = warningTextEditor.Textvalue;
            LowStateText = lowTextEditor.Textvalue;

            // This detaches the panel that ShowEditor attached to the same layout.
            layout.RemoveView(WarningLightLayout);
        }


        /// <summary>
        /// Loads either the full list or the default list of data items, depending on the global
        /// advanced setting. If the saved item cannot be selected there, it reloads the full list,
        /// selects the item again and sets the ref flag, so a saved advanced item still shows.
        /// </summary>
        private GroupListControl addSelectParameter(LinearLayout? layout, MainView mainView, ref bool localDisplayAdvancedSettings, int ItemIndex)
        {
            GroupListControl groupListControl = new GroupListControl(mainView.act, false, false);
            if (Activity1.act.mainView.settings.ShowAdvancedRTData)
            {
                groupListControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Any);
            }
            else
            {
                groupListControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Default);
            }
            groupListControl.Text = "Value";
            // The return value of SelectItem tells whether the item was found in the loaded list.
            if (!groupListControl.SelectItem(ItemIndex))
            {
                localDisplayAdvancedSettings = true;
                groupListControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Any);
                groupListControl.SelectItem(ItemIndex);
            }


            // A null layout means the caller places the control in a grid itself.
            if (layout != null)
            {
                layout.AddView(groupListControl);
            }
            return groupListControl;
        }

        /// <summary>
        /// Adds a label and then an editor to a layout that must not be null. value must not be
        /// null either, because its ToString supplies the initial text.
        /// </summary>
        private EditText addValueEditor(string label, LinearLayout layout, MainView mainView, ref bool localDisplayAdvancedSettings, object value, bool isNumber = true)
        {

            AddItemTextToLayout(ref layout, label);

            EditText valueEditor = new EditText(mainView.act);
            if (isNumber)
            {
                valueEditor.InputType = Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal;
            }
            valueEditor.Text = value.ToString();
            layout.AddView(valueEditor);
            return valueEditor;
        }

        /// <summary>
        /// The same as the labelled overload but with no label, and the layout is optional, so the
        /// caller can place the editor itself.
        /// </summary>
        private EditText addValueEditor(LinearLayout? layout, MainView mainView, ref bool localDisplayAdvancedSettings, object value, bool isNumber = true)
        {

            EditText valueEditor = new EditText(mainView.act);
            if (isNumber)
            {
                valueEditor.InputType = Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagDecimal;
            }
            valueEditor.Text = value.ToString();
            if (layout != null)
            {
                layout.AddView(valueEditor);
            }
            return valueEditor;
        }

        /// <summary>
        /// Creates a checkbox with the given caption and state, and adds it to the layout only when
        /// one is given.
        /// </summary>
        private CheckBox addBoxEditor(string label, LinearLayout layout, MainView mainView, ref bool localDisplayAdvancedSettings, bool value)
        {
            CheckBox boxEditor = new CheckBox(mainView.act);
            boxEditor.Checked = value;
            boxEditor.Text = label;
            if (layout != null)
            {
                layout.AddView(boxEditor);
            }
            return boxEditor;
        }

        /// <summary>
        /// The relation list order is what applyCondition's case numbers refer to, so changing or
        /// reordering it changes what saved relations mean.
        /// </summary>
        private Spinner addRelationSpinner(LinearLayout? layout, MainView mainView, ref bool localDisplayAdvancedSettings, int selectedIndex)
        {

            Spinner relationSpinner = new Spinner(mainView.act);
            List<string> relationTypes = new List<string>();
            relationTypes.Add("=");
            relationTypes.Add("!=");
            relationTypes.Add(">");
            relationTypes.Add("<");
            relationTypes.Add(">=");
            relationTypes.Add("<=");

            relationSpinner.Adapter = new TalreRo.Components.SpinnerAdapter<string>(mainView.act, Android.Resource.Layout.SimpleSpinnerItem, relationTypes.ToArray(), 14);
            relationSpinner.Prompt = "Select relation";
            // A value of -1 leaves the spinner at its default first entry.
            if (selectedIndex != -1)
            {
                relationSpinner.SetSelection(selectedIndex);
            }


            if (layout != null)
            {
                layout.AddView(relationSpinner);
            }
            return relationSpinner;


        }

        /// <summary>
        /// Only the text and border take the dashboard colors. The fill is chosen again on every
        /// Draw call from the state colors.
        /// </summary>
        public override void SetColors()
        {
            ValueTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
   
        }
    }

}

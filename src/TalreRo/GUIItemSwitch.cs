/*
 * Draws and drives one dashboard switch item, either as a labelled slider (track, knob and value
 * text) or as a round push button showing a tinted icon. A click updates the normalized position
 * switchPos and writes a stage number into switchHandler's state arrays. Each frame, Draw reads
 * those arrays (or live data when EnableControl is set) back into switchPos and picks the label.
 * The applied-flag arrays gate the exchange: Draw loads a stored state once and sets the flag to
 * 1, ApplySwitchStage writes only while the flag is 1, and resetState clears it so the next Draw
 * reloads. InitRect must fill the layout fields before anything is drawn.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using LiveChartsCore.Measure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalreRo
{
    public class GUIItemSwitch : GUIItemBase
    {
        /// <summary>
        /// Labels for ordinary two-state switches; items 0 and 9 take their labels from
        /// switchHandler.switchNames instead.
        /// </summary>
        private const string OFF_CONST = "Off";
        private const string ON_CONST = "On";

        /// <summary>
        /// When positive, turning an ordinary switch on starts a timer that turns it back off after
        /// this many milliseconds; zero or less disables that.
        /// </summary>
        public int ReturnToOffAfterMS { get; set; }
        /// <summary>
        /// Items above index 9 keep their state in the extra-switch arrays, addressed by
        /// offestIndex rather than ItemIndex.
        /// </summary>
        public bool extraButtons { get { return ItemIndex > 9; } }
        /// <summary>
        /// Position of an extra item within the extra arrays, counted from
        /// SwitchHandler.SwitchCount.
        /// </summary>
        private int offestIndex { get { return ItemIndex - SwitchHandler.SwitchCount; } }
        /// <summary>
        /// When set, clicks on items 0 and 9 change nothing and Draw takes their position from
        /// rtDataHandler instead of switchHandler.switchStates.
        /// </summary>
        public bool EnableControl { get; set; }


        /// <summary>
        /// Normalized position from 0 (off or first stage) to 1 (on or last stage); item 0 also
        /// uses 0.5, and item 9 uses fractions of its stage count.
        /// </summary>
        private float switchPos;
        /// <summary>
        /// Only one auto-off timer is kept; arming a new one stops and disposes the previous one.
        /// </summary>
        private System.Timers.Timer returnToOffTimer;
        private string nameStr;


        private Paint ValueTextPaint = new Paint();
        private Paint NameTextPaint = new Paint();
        private Paint BorderPaint = new Paint();
        private Paint FillPaint = new Paint();
        private Paint SwitchPathPaint = new Paint();
        private Paint SwitchCirclePaint = new Paint();
        private Path path = new Path();
        /// <summary>
        /// Scale the push button shrinks to while pressed.
        /// </summary>
        private float _pressedScale = 0.95f;
        private bool IsRunning;
        /// <summary>
        /// Cleared by OnMove so that the press animator is rebuilt for the new size.
        /// </summary>
        private bool InitAnimators;
        private ValueAnimator shrinkAnimator = new ValueAnimator();
        private ValueAnimator growAnimator = new ValueAnimator();
        private string valueStr;
        private RectF rect;

        private float innerHeight;

        private float textTopSpace;
        private float nameTextHeight;
        private float textMidSpace;
        private float valueTextHeight;
        private float textBottomSpace;
        private float sideSpace;

        private float valueTextHeightPx;
        private float valueTextCenterOffset;

        private RectF slider;
        private bool firstDraw = true;
        /// <summary>
        /// Unscaled item rect that UpdateRectF scales around, so animation frames never compound on
        /// each other.
        /// </summary>
        private RectF buttonOrignialSize;
        /// <summary>
        /// Icon scaled to fit inside the round push button; on and off states both draw this bitmap
        /// and differ only by paint tint.
        /// </summary>
        private Bitmap resizedBitmap;
        private Paint outPaint = new Paint() { AntiAlias = true };
        private Paint inPaint = new Paint() { AntiAlias = true };

        /// <summary>
        /// Last grid position and size seen by Draw, so the layout is redone only after the item
        /// moves or resizes.
        /// </summary>
        private GridSize previusSize;
        private GridPos previusPos;


        /// <summary>
        /// New items default to a 2×1 grid cell and take their background, border and label colours
        /// from the current dash colour settings.
        /// </summary>
        public GUIItemSwitch()
        {
            ActivePaint = new Paint();
            PassivePaint = new Paint();


            FillPaint.AntiAlias = true;
            FillPaint.Color = GlobalVars.DashColorSettings.DashItemBackgroundColor;
            gridSize.X = 2;
            gridSize.Y = 1;


            BorderPaint.AntiAlias = true;
            BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
            BorderPaint.StrokeWidth = 2;
            BorderPaint.SetStyle(Paint.Style.Stroke);

            FillPaint.AntiAlias = true;
            FillPaint.Color = GlobalVars.DashColorSettings.DashItemBackgroundColor;


            SwitchCirclePaint.AntiAlias = true;
            SwitchCirclePaint.Color = Color.Red;

            SwitchPathPaint.AntiAlias = true;
            SwitchPathPaint.Color = Color.Gray;

            ValueTextPaint.AntiAlias = true;
            ValueTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            ValueTextPaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Bold));
            ValueTextPaint.TextAlign = Paint.Align.Center;

            NameTextPaint.AntiAlias = true;
            NameTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            NameTextPaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Normal));
            BackgroundShadow = true;

        }
        /// <summary>
        /// Returns the same name that Draw shows: regular items are looked up by ItemIndex, extra
        /// items by offestIndex with the extra flag set.
        /// </summary>
        public string GetNameOfSwitch()
        {
            string txt = switchHandler.getSwitchName(ItemIndex, false);
            if (ItemIndex > 9)
            {
                txt = switchHandler.getSwitchName(offestIndex, true);
            }

            return txt;
        }

        /// <summary>
        /// Refreshes the rect and the animation baseline after a move, and forces AnimateRect to
        /// build a new animator.
        /// </summary>
        public override void OnMove()
        {
            rect = GetItemRect();
            buttonOrignialSize = new RectF(rect.Left, rect.Top, rect.Right, rect.Bottom);
            InitAnimators = false;
        }
        /// <summary>
        /// Builds the animator once per size, running from 1.0 to 0.95 when pressed; with Reverse
        /// mode and one repeat it shrinks and then returns, so a press lasts about 240 ms (2 ×
        /// 120). Later calls restart the same animator with the scales it was first built with.
        /// </summary>
        private void AnimateRect(bool isPressed)
        {
            int duration = 120;
            rect = GetItemRect();
            if (!InitAnimators)
            {
                buttonOrignialSize = new RectF(rect.Left, rect.Top, rect.Right, rect.Bottom);

                var fromScale = isPressed ? 1.0f : _pressedScale;
                var toScale = isPressed ? _pressedScale : 1.0f;

                shrinkAnimator = ValueAnimator.OfFloat(fromScale, toScale);
                shrinkAnimator.SetDuration(duration);
                shrinkAnimator.RepeatMode = ValueAnimatorRepeatMode.Reverse;
                shrinkAnimator.RepeatCount = 1;
                shrinkAnimator.Update += (sender, args) =>
                {
                    // Each frame rescales both rect and the icon bitmap.
                    UpdateRectF((float)args.Animation.AnimatedValue);
                };

                InitAnimators = true;
            }
            shrinkAnimator.Start();

        }

        /// <summary>
        /// Scales around the centre of buttonOrignialSize rather than the current rect, so each
        /// frame starts from full size. For a 200-wide button at scale 0.95 the half-width becomes
        /// 95 and the icon side is 190/√2 ≈ 134.35, which gives a 132-pixel bitmap after truncation
        /// and the 2-pixel margin.
        /// </summary>
        private void UpdateRectF(float scale)
        {
            float centerX = (buttonOrignialSize.Left + buttonOrignialSize.Right) / 2.0f;
            float centerY = (buttonOrignialSize.Top + buttonOrignialSize.Bottom) / 2.0f;
            float scaledWidth = (buttonOrignialSize.Right - buttonOrignialSize.Left) / 2.0f * scale;
            float scaledHeight = (buttonOrignialSize.Bottom - buttonOrignialSize.Top) / 2.0f * scale;

            rect.Left = centerX - scaledWidth;
            rect.Top = centerY - scaledHeight;
            rect.Right = centerX + scaledWidth;
            rect.Bottom = centerY + scaledHeight;
            // Width divided by √2 is the side of the largest square that fits inside a circle of
            // that diameter, so the icon stays within the round button.
            float sizeNeeded = 2 * scaledWidth / (float)Math.Sqrt(2);
            resizedBitmap = Bitmap.CreateScaledBitmap(PassiveIcon, (int)(sizeNeeded) - 2, (int)(sizeNeeded) - 2, true);

        }

        /// <summary>
        /// Resolves icons by name and falls back to the first loaded icon when a name is empty or
        /// no bitmap results. It then sets the tints and scales the bitmap.
        /// </summary>
        private void InitIcon()
        {

            if (!string.IsNullOrEmpty(PassiveIconName))
            {
                PassiveIcon = IconLoader.Icons.FirstOrDefault(x => x.name == PassiveIconName).bitmap;
            }

            if (PassiveIcon == null)
            {
                PassiveIcon = IconLoader.Icons.FirstOrDefault().bitmap;
            }

            if (!string.IsNullOrEmpty(ActiveIconName))
            {
                ActiveIcon = IconLoader.Icons.FirstOrDefault(x => x.name == ActiveIconName).bitmap;

            }

            if (ActiveIcon == null)
            {
                ActiveIcon = IconLoader.Icons.FirstOrDefault().bitmap;
            }

            // SrcIn keeps only the icon's alpha and fills it with a single colour, so the same
            // bitmap shows green when on and gray when off unless colours are set.
            ActivePaint.SetColorFilter(new PorterDuffColorFilter(ActiveColor != default(Color) ? ActiveColor : Color.Green, PorterDuff.Mode.SrcIn));
            PassivePaint.SetColorFilter(new PorterDuffColorFilter(PassiveColor != default(Color) ? PassiveColor : Color.Gray, PorterDuff.Mode.SrcIn));

            // While the icon loader has not finished, firstDraw stays true, so the next draw
            // retries the lookup.
            firstDraw = !IconLoader.IconsLoaded;
            InitBitmaps();
        }

        /// <summary>
        /// Uses the same inscribed-square size as UpdateRectF at full scale; rect must already be
        /// set.
        /// </summary>
        private void InitBitmaps()
        {
            float sizeNeeded = 2 * (rect.Width() / 2) / (float)Math.Sqrt(2);
            resizedBitmap = Bitmap.CreateScaledBitmap(PassiveIcon, (int)(sizeNeeded) - 2, (int)(sizeNeeded) - 2, true);
        }

        private void DrawIcon(Canvas canvas)
        {
            // Only an exact 1 counts as on, so the intermediate stages of items 0 and 9 draw with
            // the passive tint.
            bool isOn = switchPos == 1;
            // Centres the bitmap in rect; the bitmap dimensions are halved with integer division.
            float left = rect.Left + rect.Width() / 2f - resizedBitmap.Width / 2;
            float top = rect.Top + rect.Height() / 2f - resizedBitmap.Height / 2;
            canvas.DrawBitmap(resizedBitmap, left, top, isOn ? ActivePaint : PassivePaint);


        }
        /// <summary>
        /// Gradients are built only on the first draw, or until icons load. After that, each frame
        /// draws a border circle, a fill circle 2 pixels inside it, the rim shadow and the icon.
        /// </summary>
        private void DrawPushButton(Canvas canvas)
        {
            if (firstDraw)
            {
                InitIcon();

                RadialGradient outerGradient = new RadialGradient(
           rect.CenterX(),
           rect.CenterY(),
           rect.Width() / 2f - 5f,
           new int[] {
                Color.Transparent,
                Color.Gray,
                Color.DarkGray
           },
           new float[] {
                0f,
                0.2f,
                1f
           },
           Shader.TileMode.Clamp
       );


                RadialGradient innerGradient = new RadialGradient(
                 rect.CenterX(),
                 rect.CenterY(),
                 rect.Width() / 3,
                 new int[] {
                Color.DarkGray,
                Color.Gray,
                Color.Transparent
                 },
                 new float[] {
                0f,
                0.8f,
                1.0f
                 },
                 Shader.TileMode.Clamp
                 );
                outPaint.SetShader(outerGradient);
                inPaint.SetShader(innerGradient);
            }
            //outterCircle
            canvas.DrawCircle(rect.CenterX(), rect.CenterY(), rect.Width() / 2f, BorderPaint);
            canvas.DrawCircle(rect.CenterX(), rect.CenterY(), rect.Width() / 2f - 2f, FillPaint);

            DrawCenterdotShadow(canvas);

            DrawIcon(canvas);
        }

        /// <summary>
        /// The press animation runs even when EnableControl then makes the click on item 0 or 9 do
        /// nothing.
        /// </summary>
        public override void HandleClick()
        {
            if (UsePushButton)
            {
                AnimateRect(true);

            }

            if (EnableControl)
            {
                if (ItemIndex == 0 || ItemIndex == 9)
                {
                    return;
                }
            }

            // Item 0 cycles 0 → 0.5 → 1 → 0 and stores stage switchPos × 2, which gives 1, 2, then
            // 0.
            if (ItemIndex == 0)
            {
                if (switchPos == 0)
                {
                    switchPos = 0.5f;
                }
                else if (switchPos == 0.5f)
                {
                    switchPos = 1;
                }
                else
                {
                    switchPos = 0;
                }
                ApplySwitchStage((int)((switchPos * 2)));

            }
            else if (ItemIndex == 9)
            {
                // Item 9 advances by one stage fraction and wraps once past 1. With 4 stages, 0
                // becomes 0.25 and stores stage (int)(0.25 × 4) + 1 = 2; 1 stores stage 5, and the
                // next click wraps to 0 and stores stage 1.
                int numOfStages = switchHandler.GetSwitchStateCount(9);
                switchPos += 1f / (float)(numOfStages);
                if (switchPos > 1)   // if value is too high set it to 0
                {
                    switchPos = 0;
                }
                ApplySwitchStage((int)((switchPos * (float)(numOfStages)) + 1));

            }
            else
            {
                // Ordinary items toggle between 0 and 1, and turning on may arm the auto-off
                // timer.
                if (switchPos == 0)
                {

                    if (ReturnToOffAfterMS > 0)
                    {
                        if (returnToOffTimer != null)
                        {
                            returnToOffTimer.Stop();
                            returnToOffTimer.Dispose();
                        }
                        returnToOffTimer = new System.Timers.Timer();
                        returnToOffTimer.Interval = ReturnToOffAfterMS;
                        returnToOffTimer.Start();
                        returnToOffTimer.Enabled = true;
                        // The timer fires on a worker thread, so the reset is sent to the UI
                        // thread before it touches switchPos and the state arrays.
                        returnToOffTimer.Elapsed += (sender, e) =>
                        {
                            returnToOffTimer.Stop();
                            Activity1.act.RunOnUiThread(() =>
                            {
                                switchPos = 0;
                                ApplySwitchStage((int)(switchPos));
                            });
                            returnToOffTimer.Dispose();
                        };
                        returnToOffTimer.Start();

                    }

                    switchPos = 1;

                }
                else
                {
                    switchPos = 0;
                }
                ApplySwitchStage((int)(switchPos));
            }
        }

        /// <summary>
        /// Writes the stage only after Draw has loaded the stored state (applied flag 1), so a
        /// click before the first draw does not overwrite it.
        /// </summary>
        private void ApplySwitchStage(int newState)
        {
            if (extraButtons)
            {
                if (switchHandler.extraSwitchStateApplied[offestIndex] == 1)
                {
                    switchHandler.extraSwitchStates[offestIndex] = newState;
                }

            }
            else
            {
                if (switchHandler.switchStateApplied[ItemIndex] == 1)
                {
                    switchHandler.switchStates[ItemIndex] = newState;

                }
            }
        }
        public bool UsePushButton { get; set; }

        public float BorderRadius { get; private set; }


        /// <summary>
        /// Applies the fade to the text, background, border and slider paints.
        /// </summary>
        public override void ChangeAlpha(int alpha)
        {
            ValueTextPaint.Alpha = alpha;
            BorderPaint.Alpha = alpha;
            FillPaint.Alpha = alpha;
            NameTextPaint.Alpha = alpha;
            SwitchPathPaint.Alpha = alpha;
            SwitchCirclePaint.Alpha = alpha;

        }


        /// <summary>
        /// Clearing the applied flag makes the next Draw reload switchPos from the stored state.
        /// </summary>
        public void resetState()
        {
            if (extraButtons)
            {
                if (switchHandler.extraSwitchStateApplied[offestIndex] == 1)
                {
                    switchHandler.extraSwitchStateApplied[offestIndex] = 0;
                }
            }
            else
            {

                if (switchHandler.switchStateApplied[ItemIndex] == 1)
                {
                    switchHandler.switchStateApplied[ItemIndex] = 0;

                }
            }
        }

        /// <summary>
        /// The slider style draws its rounded background and name label on the static layer; push
        /// buttons draw everything in Draw.
        /// </summary>
        public override void SetStaticDrawing(List<DrawableObject> StaticLayer)
        {
            InitRect();
            base.SetStaticDrawing(StaticLayer);
            if (!UsePushButton)
            {
                DrawBackground(StaticLayer);
            }

            nameStr = switchHandler.getSwitchName(ItemIndex, false);
            if (ItemIndex > 9)
            {
                nameStr = switchHandler.getSwitchName(offestIndex, true);
            }


            if (!UsePushButton)
            {
                // The name sits at the top left, inset by sideSpace, with its baseline one
                // nameTextHeight below the border stroke.
                StaticLayer.Add(new DrawableObject(canvas => canvas.DrawText(nameStr, rect.Left + sideSpace, rect.Top + BorderPaint.StrokeWidth + nameTextHeight, NameTextPaint)));
            }

        }

        /// <summary>
        /// Draws a circle whose radius is half the item height. It is transparent up to 70% of the
        /// radius and fades to the shadow colour at alpha 175 at the rim, which darkens the edge.
        /// The gradient and paint are rebuilt on every call.
        /// </summary>
        private void DrawCenterdotShadow(Canvas canvas)
        {
            float radiusAdd = rect.Height() / 2;
            var colorShadow = GlobalVars.DashColorSettings.ShadowColor;
            radiusAdd = rect.Height() * 0.5f;
            RadialGradient shadowGradient = new RadialGradient(
                              rect.CenterX(),
                              rect.CenterY(),
                              radiusAdd,
                              new int[] {
                Color.Transparent,
                                                    new Color(colorShadow.R, colorShadow.G, colorShadow.B, 175),

                              },
                              new float[] {
                0.7f,
                1.0f
                              },
                              Shader.TileMode.Clamp
                          );

            Paint shadowPaint = new Paint();
            shadowPaint.ClearShadowLayer();
            shadowPaint.SetShader(shadowGradient);

            canvas.DrawCircle(rect.CenterX(), rect.CenterY(), radiusAdd, shadowPaint);

        }

        public Bitmap PassiveIcon
        {
            get; set;
        }
        public Bitmap ActiveIcon
        {
            get; set;
        }
        public string PassiveIconName
        {
            get; set;
        }
        public string ActiveIconName
        {
            get; set;
        }
        public Paint ActivePaint { get; set; }
        public Paint PassivePaint { get; set; }

        public Color ActiveColor { get; set; }
        public Color PassiveColor { get; set; }


        /// <summary>
        /// Recomputes the layout and, for push buttons, reapplies the tints and rescales the icon,
        /// so changed colours or sizes show without waiting for the first-draw path.
        /// </summary>
        public void Save()
        {
            InitRect();

            if (UsePushButton)
            {
                ActivePaint.SetColorFilter(new PorterDuffColorFilter(ActiveColor != default(Color) ? ActiveColor : Color.Green, PorterDuff.Mode.SrcIn));
                PassivePaint.SetColorFilter(new PorterDuffColorFilter(PassiveColor != default(Color) ? PassiveColor : Color.Gray, PorterDuff.Mode.SrcIn));
                InitBitmaps();
            }
        }

        public override void Draw(Canvas canvas)
        {

            // Layout is redone only when the grid position or size has changed since the last
            // draw.
            if (previusPos != gridPos || previusSize != gridSize)
            {
                InitRect();

            }
            previusSize = gridSize;
            previusPos = gridPos;

            var names = switchHandler.switchNames;
            // Highest stage index for item 9, used to map stored stages 1..N onto 0..1.
            int lastStateIndex = switchHandler.GetSwitchStateCount(9) - 1;
            nameStr = switchHandler.getSwitchName(ItemIndex, false);
            if (ItemIndex > 9)
            {
                nameStr = switchHandler.getSwitchName(offestIndex, true);
            }
            // Item 0 stores stages 0–2; dividing by 2 gives 0, 0.5 or 1, and negative values clamp
            // to 0.
            if (ItemIndex == 0)
            {
                if (!EnableControl)
                {
                    switchPos = switchHandler.switchStates[ItemIndex];
                    if (switchPos < 0)
                    {
                        switchPos = 0;
                    }
                    switchPos /= 2f;
                }
                else
                {
                    switchPos = ((float)rtDataHandler[73].Value - 1);
                    if (switchPos < 0)
                    {
                        switchPos = 0;
                    }
                    switchPos /= 2f;
                }

            }
            else if (ItemIndex == 9)
            {
                // Item 9 stores stages starting at 1: with 4 stages, stage 3 becomes (3 − 1) / 3 ≈
                // 0.67.
                if (!EnableControl)
                {
                    switchPos = (switchHandler.switchStates[ItemIndex] - 1);
                    if (switchPos < 0)
                    {
                        switchPos = 0;
                    }
                    switchPos /= lastStateIndex;
                }
                else
                {
                    switchPos = ((float)rtDataHandler[503].Value - 1);
                    if (switchPos < 0)
                    {
                        switchPos = 0;
                    }
                    switchPos /= lastStateIndex;
                }

            }


            if (ItemIndex == 0)
            {
                if (switchPos == 0)
                {
                    valueStr = names[0];
                }
                else if (switchPos == 0.5f)
                {
                    valueStr = names[1];

                }
                else
                {
                    valueStr = names[2];
                }

            }
            else if (ItemIndex == 9)
            {
                // Item 9's stage names start at index 11 of switchNames; position 1 with
                // lastStateIndex 3 gives index 14.
                int nameIndex = (int)(switchPos * (float)(lastStateIndex)) + 11;
                valueStr = names[nameIndex];

            }
            else
            {
                if (switchPos == 0)
                {
                    valueStr = OFF_CONST;
                }
                else
                {
                    valueStr = ON_CONST;
                }
            }

            // The first draw after a reset loads the stored state once and marks it applied, which
            // also lets ApplySwitchStage write. This overrides the position computed above for
            // this frame, but the label was already chosen.
            if (extraButtons)
            {
                if (switchHandler.extraSwitchStateApplied[offestIndex] == 0)
                {
                    switchPos = switchHandler.extraSwitchStates[offestIndex];
                    switchHandler.extraSwitchStateApplied[offestIndex] = 1;
                }

            }
            else
            {
                if (switchHandler.switchStateApplied[ItemIndex] == 0)
                {

                    switchPos = switchHandler.switchStates[ItemIndex];
                    if (ItemIndex == 0)
                    {
                        switchPos /= 2;
                    }
                    else if (ItemIndex == 9)
                    {
                        switchPos /= lastStateIndex;
                    }
                    switchHandler.switchStateApplied[ItemIndex] = 1;
                }
            }

            // Text sizes are fitted to their target heights within the item width minus both side
            // insets.
            MDashStatic.DetermineMaxTextSize(nameStr, NameTextPaint, nameTextHeight, rect.Width() - (sideSpace * 2));
            MDashStatic.DetermineMaxTextSize(valueStr, ValueTextPaint, valueTextHeight, rect.Width() - (sideSpace * 2));

            valueTextHeightPx = ValueTextPaint.TextSize;
            valueTextCenterOffset = (valueTextHeight - valueTextHeightPx) / 2;

            // The track spans the middle 40% of the width at the vertical centre.
            slider = new RectF(rect.Left + rect.Width() * 0.3f, rect.CenterY(), rect.Right - rect.Width() * 0.3f, rect.CenterY());
            slider.Top += 1;
            slider.Bottom -= 2;
            slider.Left += 1;
            slider.Right -= 2;
            // Push buttons skip the slider, but the values above are still computed so the stored
            // state stays in sync.
            if (UsePushButton)
            {
                DrawPushButton(canvas);

                return;
            }

            canvas.DrawRect(slider, SwitchPathPaint);
            // The knob moves linearly along the track: for an item spanning 0 to 100 the track
            // runs from 30 to 70, so switchPos 0.5 puts the knob at 50. Its radius is 7% of the
            // height.
            canvas.DrawCircle(rect.Left + rect.Width() * 0.3f + ((rect.Right - rect.Width() * 0.3f) - (rect.Left + rect.Width() * 0.3f)) * switchPos, rect.CenterY(), rect.Height() * 0.07f, SwitchCirclePaint);
            canvas.DrawText(valueStr, rect.CenterX(), rect.Bottom - BorderPaint.StrokeWidth - rect.Height() * 0.1f, ValueTextPaint);
        }

        /// <summary>
        /// Derives spacing from the inner height, which is the height minus both border strokes.
        /// With height 100 and stroke 2, innerHeight is 96, name text ≈ 22.98 and value text ≈
        /// 31.92. The side inset is 3% of the width and the corner radius is 10% of the height.
        /// </summary>
        private void InitRect()
        {
            rect = GetItemRect();

            innerHeight = rect.Height() - BorderPaint.StrokeWidth * 2;

            textTopSpace = innerHeight * 0.1f;
            nameTextHeight = innerHeight * 0.18f * 1.33f;
            textMidSpace = innerHeight * 0.17f;
            valueTextHeight = innerHeight * 0.25f * 1.33f;
            textBottomSpace = innerHeight * 0.1f;
            sideSpace = rect.Width() * 0.03f;

            BorderRadius = rect.Height() * 0.1f;
        }

        /// <summary>
        /// The path is rewound and refilled on each call, and the queued lambdas capture this same
        /// path, so they draw whatever it holds when the static layer renders.
        /// </summary>
        private void DrawBackground(List<DrawableObject> staticLayer)
        {
            path.Rewind();
            path.AddRoundRect(rect, BorderRadius, BorderRadius, Path.Direction.Ccw);
            path.Close();
            staticLayer.Add(new DrawableObject(canvas => canvas.DrawPath(path, FillPaint)));
            if (DrawBorder)
            {
                staticLayer.Add(new DrawableObject(canvas => canvas.DrawPath(path, BorderPaint)));
            }
        }

        /// <summary>
        /// Reapplies theme colours after a colour-settings change; the slider and icon tints keep
        /// their current values.
        /// </summary>
        public override void SetColors()
        {
            FillPaint.Color = GlobalVars.DashColorSettings.DashItemBackgroundColor;
            ValueTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            NameTextPaint.Color = GlobalVars.DashColorSettings.DashLabelColor;
            BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
        }

        /// <summary>
        /// Uses one icon for both states, so on and off differ only by tint.
        /// </summary>
        internal void SetIcon(string name)
        {
            ActiveIcon = IconLoader.Icons.FirstOrDefault(x => x.name == name).bitmap;
            ActiveIconName = name;
            PassiveIconName = ActiveIconName;
            PassiveIcon = ActiveIcon;
        }
    }
}

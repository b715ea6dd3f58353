/*
 * Draws a shift light: a row of LED circles laid along the grid cells an item covers, lit step by
 * step as a live value rises toward a limit derived from another live value. The static layer gets
 * one grey background circle per LED. Each Draw recomputes the same LED centres, gives each LED a
 * threshold and paints the reached ones in colours chosen by ShiftLightType. Past the top
 * threshold the reached LEDs alternate red and green on successive frames. ShiftLightDirectionMap
 * pairs a display name with a direction, and GUIItemShiftlightrowA carries direction, type and
 * grid placement without drawing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;

namespace TalreRo {
    /// <summary>
    /// Pairs a display name with a direction; ToString returns the name, so anything that formats
    /// the object shows that name.
    /// </summary>
    public class ShiftLightDirectionMap {
        public ShiftLightDirectionMap(string name, ShiftLightDirection direction) {
            Name = name;
            Direction = direction;
        }

        public string Name { get; set; }
        public ShiftLightDirection Direction { get; set; }
        public override string ToString() {
            return Name;
        }
    }

    public class GUIItemShiftlightrow : GUIItemBase {

        /// <summary>
        /// Overwritten on each Draw, so 10000 holds only until the first frame.
        /// </summary>
        public double MaxValue = 10000;
        public double MinValue;
        public bool ball = true;
        public bool UseSmall = true;
        public ShiftLightDirection ShiftLightDirection;
        public ShiftLightType ShiftLightType;
        /// <summary>
        /// Flips once per Draw call, so the over-limit blink changes colour every frame.
        /// </summary>
        private bool IsBlinkning;

        /// <summary>
        /// Paints are set up once here; SetColors later refreshes only the border colour from the
        /// dashboard settings.
        /// </summary>
        public GUIItemShiftlightrow() {
            ItemIndex = 487;

            BorderPaint.AntiAlias = true;
            BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
            BorderPaint.StrokeWidth = 2;
            BorderPaint.SetStyle(Paint.Style.Stroke);

            FillNormalColor.AntiAlias = true;
            FillNormalColor.Color = Color.Green;
            FillNormalColor.SetStyle(Paint.Style.Fill);

            FillStage2Color.AntiAlias = true;
            FillStage2Color.Color = Color.Yellow;
            FillStage2Color.SetStyle(Paint.Style.Fill);

            FillStage3Color.AntiAlias = true;
            FillStage3Color.Color = Color.Red;
            FillStage3Color.SetStyle(Paint.Style.Fill);

            BackgroundFillPaint.AntiAlias = true;
            BackgroundFillPaint.Color = new Color(50, 50, 50, 175);
            BackgroundFillPaint.SetStyle(Paint.Style.Fill);

            BlueIndicatorPaint.AntiAlias = true;
            BlueIndicatorPaint.Color = Color.Blue;
            BlueIndicatorPaint.SetStyle(Paint.Style.Fill);

        }

        private Paint BorderPaint = new Paint();
        private Paint FillNormalColor = new Paint();
        private Paint FillStage2Color = new Paint();
        private Paint FillStage3Color = new Paint();
        private Paint BlueIndicatorPaint = new Paint();
        private Paint BackgroundFillPaint = new Paint();

        public override void SetColors() {
            BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
        }
        public override void SetStaticDrawing(List<DrawableObject> StaticLayer) {
            base.SetStaticDrawing(StaticLayer);

            DrawBackground(StaticLayer);
        }

        /// <summary>
        /// Lays out two LEDs per grid cell along the longer side of the item, horizontal unless
        /// gridSize.Y exceeds gridSize.X. Each cell contributes its centre minus and plus a quarter
        /// of the cell width, e.g. a cell 80 px wide centred at x=200 gives LEDs at 180 and 220.
        /// </summary>
        private void DrawBackground(List<DrawableObject> StaticLayer) {
            RectF ItemRect = GetItemRect();
            RectF LedRect = new RectF();
            LedRect.Set(ItemRect);
            LedRect.Inset(0, 0.23f * ItemRect.Height());

            int start = gridPos.X;
            List<float> coordList = new List<float>();
            bool vertical = false;
            int loops = gridSize.X;
            if (gridSize.Y > gridSize.X) {
                vertical = true;
                start = gridPos.Y;
                loops = gridSize.Y;
            }

            // The cross-axis centre and LED size come from the item's first cell, so all LEDs
            // share one line and one radius.
            RectF CurrentGrid = gridController.GetGridRects(new GridPos(gridPos.X, gridPos.Y), new GridSize(1, 1));

            for (int i = 0; i < loops; i++) {
                RectF rect;

                if (vertical) {
                    rect = gridController.GetGridRects(new GridPos(gridPos.X, start), new GridSize(1, 1));
                    float plusMinus = rect.Width() / 2;
                    coordList.Add(rect.CenterY() - plusMinus / 2);
                    coordList.Add(rect.CenterY() + plusMinus / 2);
                }
                else {
                    rect = gridController.GetGridRects(new GridPos(start, gridPos.Y), new GridSize(1, 1));
                    float plusMinus = rect.Width() / 2;
                    coordList.Add(rect.CenterX() - plusMinus / 2);
                    coordList.Add(rect.CenterX() + plusMinus / 2);
                }
                start++;
            }

            int loop = coordList.Count;

            List<float> drawingCoordList = new List<float>();
            foreach (float coord in coordList) {
                drawingCoordList.Add(coord);
            }

            foreach( float coord in drawingCoordList) {
                float cx;
                float cy;

                float cxp = CurrentGrid.Width() / 2;

                if (vertical) {
                    cx = CurrentGrid.CenterX();
                    cy = coord;
                }
                else {
                    cx = coord;
                    cy = CurrentGrid.CenterY();
                }

                // The position is captured when the layer is built; the radius is a quarter of the
                // first cell's width.
                StaticLayer.Add(new DrawableObject(delegate (Canvas canvas) {
                    canvas.DrawCircle(cx, cy, cxp / 2, BackgroundFillPaint);
                }));

            }
        }

        /// <summary>
        /// Recomputes limits and layout every frame from live data, so a change in the limit value
        /// or the grid moves the thresholds at once.
        /// </summary>
        public override void Draw(Canvas canvas) {
            int extraValue = 200;
            Shade = false;
            ItemIndex = 487;
            // The top threshold is the value at index 487 less the configured margin and a further
            // 200.
            MaxValue = rtDataHandler[ItemIndex].Value - GlobalVars.shiftLightBeforeRPMlimit - extraValue;

            double rpmValue = rtDataHandler[61].Value;

            // Three bands, each 200 wide, below MaxValue. Example: a value of 7000 and a margin of
            // 300 give MaxValue 6500; red from 6300, yellow from 6100, green from 5900, which also
            // becomes MinValue.
            double between3StageMax = MaxValue - 200;
            double between3StageMin = between3StageMax - 200;
            double between2StageMin = between3StageMin - 200;
            MinValue = between2StageMin;

            RectF ItemRect = GetItemRect();
            float itemHeight = ItemRect.Height();

            RectF LedRect = new RectF();
            LedRect.Set(ItemRect);
            LedRect.Inset(0, 0.23f * ItemRect.Height());

            int start = gridPos.X;
            List<float> coordList = new List<float>();
            bool vertical=false;
            int loops = gridSize.X;
            if (gridSize.Y > gridSize.X) {
                 vertical = true;
                start = gridPos.Y;
                loops = gridSize.Y;
            }


            RectF CurrentGrid = gridController.GetGridRects(new GridPos(gridPos.X, gridPos.Y), new GridSize(1, 1));

            // Same centre layout as DrawBackground, so lit circles land on the background circles.
            for (int i = 0; i < loops; i++) {
                RectF rect;

                if (vertical) {
                    rect = gridController.GetGridRects(new GridPos(gridPos.X, start), new GridSize(1, 1));
                    float plusMinus = rect.Width() / 2;
                    coordList.Add(rect.CenterY() - plusMinus / 2);
                    coordList.Add(rect.CenterY() + plusMinus / 2);
                }
                else {
                    rect = gridController.GetGridRects(new GridPos(start, gridPos.Y), new GridSize(1, 1));
                    float plusMinus = rect.Width() / 2;
                    coordList.Add(rect.CenterX() - plusMinus / 2);
                    coordList.Add(rect.CenterX() + plusMinus / 2);
                }
                start++;
            }
            // Out-to-middle lights mirrored pairs from both ends inward.
            if (ShiftLightDirection == ShiftLightDirection.OutToMiddle) {
                float height = ItemRect.Height();
                int loop = coordList.Count;
                List<(float, double)> leds = new List<(float, double)>();
                // The step is doubled because only the first half of the LEDs carries thresholds,
                // each also driving its mirror partner. Example: 8 LEDs over 5900..6500 step by
                // 150, so pairs light at 5900, 6050, 6200 and 6350 from the outside in.
                double stepper = ((MaxValue - MinValue)/loop) *2;
                double curMin = MinValue;
                foreach (float coord in coordList) {
                    leds.Add((coord, curMin));
                    curMin += stepper;
                }

                // leds[i] and leds[Count-1-i] are mirror positions; only leds[i]'s threshold
                // decides both.
                for (int i = 0; i < leds.Count/2; i++) {
                    var item = leds[i];
                    var itempar = leds[leds.Count-1-i];

                    float cxp = CurrentGrid.Width() / 2;

                    float cx;
                    float cy;
                    float cxh;
                    float cyh;
                    if (vertical) {
                        cx = CurrentGrid.CenterX();
                        cxh = CurrentGrid.CenterX();
                        cy = item.Item1;
                        cyh = itempar.Item1;
                    }
                    else {
                        cx = item.Item1;
                        cxh = itempar.Item1;
                        cy = CurrentGrid.CenterY();
                        cyh = CurrentGrid.CenterY();
                    }

                    // Nothing is lit unless BTComHandlerTask reports CONNECTED, which leaves only
                    // the background circles.
                    if (BTComHandlerTask.conStatus == BTComHandlerTask.ConnectionStatus.CONNECTED) {
                        if (rpmValue >= item.Item2) {
                            // Gradient colours each reached LED by the band its threshold falls
                            // in, so a position's colour is fixed and only whether it shows
                            // depends on the value.
                            if (ShiftLightType == ShiftLightType.Gradient) {
                                if (item.Item2 >= between3StageMax) {
                                    canvas.DrawCircle(cx, cy, cxp/2, FillStage3Color);
                                    canvas.DrawCircle(cxh, cyh, cxp / 2, FillStage3Color);
                                }
                                else if (item.Item2 >= between3StageMin) {
                                    canvas.DrawCircle(cx, cy, cxp / 2, FillStage2Color);
                                    canvas.DrawCircle(cxh, cyh, cxp / 2, FillStage2Color);
                                }
                                else if (item.Item2 >= between2StageMin) {
                                    canvas.DrawCircle(cx, cy, cxp / 2, FillNormalColor);
                                    canvas.DrawCircle(cxh, cyh, cxp / 2, FillNormalColor);
                                }
                            }
                            // Blue indicator paints the highest-threshold reached LED blue and the
                            // other reached ones green. The search runs over the whole list,
                            // including the mirrored second half whose thresholds lie higher.
                            if (ShiftLightType == ShiftLightType.BlueIndicator) {
                                var last = leds.LastOrDefault(x => rpmValue >= x.Item2);
                                if (last.Item1 == item.Item1 && last.Item2 == item.Item2) {
                                    canvas.DrawCircle(cx, cy, cxp / 2, BlueIndicatorPaint);
                                    canvas.DrawCircle(cxh, cyh, cxp / 2, BlueIndicatorPaint);
                                }
                                else {
                                    canvas.DrawCircle(cx, cy, cxp / 2, FillNormalColor);
                                    canvas.DrawCircle(cxh, cyh, cxp / 2, FillNormalColor);
                                }
                            }

                            // At or past MaxValue every reached LED is redrawn over its colour,
                            // red on one frame and green on the next.
                            if (rpmValue >= MaxValue) {
                                if (IsBlinkning) {
                                    canvas.DrawCircle(cx, cy, cxp / 2, FillStage3Color);
                                    canvas.DrawCircle(cxh, cyh, cxp / 2, FillStage3Color);
                                }
                                else {
                                    canvas.DrawCircle(cx, cy, cxp / 2, FillNormalColor);
                                    canvas.DrawCircle(cxh, cyh, cxp / 2, FillNormalColor);
                                }
                            }
                        }
                    }
                }
                // Toggled after the whole row, so all LEDs share the same blink phase within a
                // frame.
                IsBlinkning = !IsBlinkning;
            }
            else {

                // Reversing the centres puts the lowest threshold at the right or bottom end.
                if (ShiftLightDirection == ShiftLightDirection.RightToLeft)
                    coordList.Reverse();
                int loop = coordList.Count;
                List<(float, double)> leds = new List<(float, double)>();
                // Thresholds rise evenly from MinValue, one step per LED. Example: 8 LEDs over
                // 5900..6500 step by 75, lighting at 5900, 5975 and so on up to 6425.
                double stepper = ((MaxValue - MinValue)/loop);
                double curMin = MinValue;
                foreach( float coord in coordList) {
                    leds.Add((coord, curMin));
                    curMin += stepper;
                }

                foreach(var item in leds) {
                    float cxp = CurrentGrid.Width() / 2;

                    float cx;
                    float cy;
                    if (vertical) {
                        cx = CurrentGrid.CenterX();
                        cy = item.Item1;
                    }
                    else {
                        cx = item.Item1;
                        cy = CurrentGrid.CenterY();
                    }

                    if (BTComHandlerTask.conStatus == BTComHandlerTask.ConnectionStatus.CONNECTED) {
                        if (rpmValue >= item.Item2) {
                            if (ShiftLightType == ShiftLightType.Gradient) {
                                if (item.Item2 >= between3StageMax) {
                                    canvas.DrawCircle(cx, cy, cxp / 2, FillStage3Color);
                                }
                                else if (item.Item2 >= between3StageMin) {
                                    canvas.DrawCircle(cx, cy, cxp / 2, FillStage2Color);
                                }
                                else if (item.Item2 >= between2StageMin) {
                                    canvas.DrawCircle(cx, cy, cxp / 2, FillNormalColor);
                                }
                            }

                            if (ShiftLightType == ShiftLightType.BlueIndicator) {
                                // Thresholds ascend along the list, so the last match is the
                                // furthest reached LED. Both tuple fields are compared to pick it
                                // out.
                                var last = leds.LastOrDefault(x => rpmValue >= x.Item2);
                                if (last.Item1 == item.Item1 && last.Item2 == item.Item2) {
                                    canvas.DrawCircle(cx, cy, cxp / 2, BlueIndicatorPaint);
                                } else {
                                    canvas.DrawCircle(cx, cy, cxp / 2, FillNormalColor);
                                }
                            }

                            if (rpmValue >= MaxValue) {
                                if (IsBlinkning) {
                                    canvas.DrawCircle(cx, cy, cxp / 2, FillStage3Color);
                                }
                                else {
                                    canvas.DrawCircle(cx, cy, cxp / 2, FillNormalColor);
                                }
                            }
                        }
                    }
                }
                IsBlinkning = !IsBlinkning;
            }
        }
    }

    /// <summary>
    /// Holds direction, type and grid placement for a shift-light row, with no drawing logic.
    /// </summary>
    public class GUIItemShiftlightrowA {
        public ShiftLightDirection ShiftLightDirection;
        public ShiftLightType ShiftLightType;
        public GridPos GridPos;
        public GridSize GridSize;
    }
}

/*
 * Records a stream of numeric values and draws the most recent ones as a line graph inside a
 * rounded rectangle. Graph scales each value into a vertical offset from its current min and max.
 * When a new value falls outside that range, it widens the range and rescales every stored point.
 * SetRectF must run before drawing, since it supplies the drawing rectangle and sets up the
 * paints. Each DrawG call then spreads the newest Size points evenly across the rectangle's width.
 * Coordinate carries a value, its scaled offset and the screen position it was last drawn at,
 * which GetValueAt looks up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;



namespace TalreRo {
    /// <summary>
    /// Holds a Graph, but its Draw only defers to the base item.
    /// </summary>
    public class GUIItemGraph : GUIItemBase {

        private Graph Graph = new Graph();

        public GUIItemGraph() {

        }

        public override void Draw(Canvas canvas) {
            
            base.Draw(canvas);
        }
    }

    public class Graph {
        public RealtimeDataItem rtItem;
        private RectF GUIItemRectF;
        public Color GraphColor;
        public Color HighLightColor;
        private float BorderRadius;
        private RealtimeDataItem previus;
        private long time;
        private Bitmap bitmap;
        private Canvas bitmapCanvas;
        private int index;

        Path path = new Path();
        RectF rect = new RectF();

        private Paint FillPaint = new Paint();
        public Paint ShowPaint = new Paint();
        Paint Markerpaint = new Paint();
        Paint BorderPaint = new Paint();

        Path coordPath = new Path();
        Path newcoordPath = new Path();

        /// <summary>
        /// Every recorded point, oldest first; capped at MaxCapture by dropping from the front.
        /// </summary>
        public List<Coordinate> coordinates = new List<Coordinate>();
        private int pixelSpace = 10;
        public bool UseOverlay = true;

        /// <summary>
        /// Takes the starting scale range and unit from the data item, so values inside
        /// MinValue..MaxValue never trigger a rescale.
        /// </summary>
        public Graph(RealtimeDataItem rtItem) {
            Guid = Guid.NewGuid();
            this.rtItem = rtItem;
            max = rtItem.MaxValue;
            min = rtItem.MinValue;
            Unit = rtItem.Unit;
        }

        public Graph() {
            Guid = Guid.NewGuid();
        }

        /// <summary>
        /// Must be called before either DrawCanvas overload, which reads this rectangle. A non-null
        /// rectangle also counts as overlay, so SetColors then skips the fill, border and marker
        /// paints.
        /// </summary>
        public void SetRectF(RectF rectF) {
            GUIItemRectF = rectF;
            SetColors();
        }

        private bool IsOverlay { get { return GUIItemRectF != null; } }

        private void SetColors() {
            ShowPaint.AntiAlias = true;
            ShowPaint.Color = Color.Red;
            ShowPaint.SetStyle(Paint.Style.Stroke);
            ShowPaint.StrokeWidth = 5;
            HighLightColor = Color.White;
            if (!IsOverlay) {
                FillPaint.AntiAlias = true;
                FillPaint.Color = GlobalVars.DashColorSettings.DashItemBackgroundColor;

                BorderPaint.AntiAlias = true;
                BorderPaint.Color = Color.Red;
                BorderPaint.StrokeWidth = 2;
                BorderPaint.SetStyle(Paint.Style.Stroke);

                Markerpaint.AntiAlias = true;
                Markerpaint.Color = Color.White;
                Markerpaint.TextAlign = Paint.Align.Left;
                Markerpaint.TextSize = 30;
                Markerpaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Normal));
            }
        }

        public  List<float> DrawCanvas(Canvas canvas) {
            RectF newRect = GUIItemRectF;
            // A moved or resized rectangle restarts currentPixel at its left edge through
            // SetStartPixel. The new rectangle is stored only afterwards, so the comparison is
            // always against the previous frame.
            if (rect.Left != newRect.Left || rect.Top != newRect.Top || rect.Right != newRect.Right || rect.Bottom != newRect.Bottom) {
                rectPosChanged = true;
            }
            SetStartPixel();
            rect = newRect;
            // Corners are rounded by a tenth of the height, e.g. 20 px on a rectangle 200 px tall.
            BorderRadius = rect.Height() * 0.1f;
            if (!IsOverlay) {
                drawBackgroud(canvas);
                drawBorder(canvas);
            }
            DrawG(canvas);
            return new List<float>();
        }

        /// <summary>
        /// The translucent backdrop is drawn first, using rect and BorderRadius as they stood
        /// before this call stores the new rectangle.
        /// </summary>
        public Canvas DrawCanvas(Canvas canvas, RealtimeDataHandler rtDataHandler, int ItemIndex) {
            if (UseOverlay) {
                drawOverlayBackgroud(canvas);
                var rtinner = rtDataHandler[ItemIndex];
                RectF newRect = GUIItemRectF;
                if (rect.Left != newRect.Left || rect.Top != newRect.Top || rect.Right != newRect.Right || rect.Bottom != newRect.Bottom) {
                    rectPosChanged = true;
                }
                SetStartPixel();

                rect = newRect;
                BorderRadius = rect.Height() * 0.1f;
                if (!IsOverlay) {
                    drawBackgroud(canvas);
                    drawBorder(canvas);
                }
                DrawGraph(canvas);
            }

            return canvas;
        }

        public int GetValuesCount() {
            return coordinates.Count;
        }

        private float GetHeight(double Value, double MinValue, double MaxValue) {
            // Maps Max to 0 and Min to 1, so larger values sit nearer the top, then scales by the
            // height less twice the border stroke. Example: min 0, max 100, value 25 gives
            // (25-100)/(0-100)=0.75; with a 204 px rectangle and a 2 px stroke that is
            // 0.75*200=150 px below the top.
            double value = ((Value - MaxValue) / (MinValue - MaxValue));
            float height = rect.Height() - BorderPaint.StrokeWidth*2;
            return float.Parse((value * height).ToString());
        }

        float currentPixel;
        /// <summary>
        /// Only acts after a rectangle change or on the first draw, since rectPosChanged starts
        /// true.
        /// </summary>
        private void SetStartPixel() {
            if (rectPosChanged) {
                currentPixel = rect.Left;
                rectPosChanged = false;
            }
        }

        int startIndex = 0;
        bool rectPosChanged = true;
        /// <summary>
        /// Clears all points and counters; currentPixel is reset only if the rectangle changed
        /// since the last draw.
        /// </summary>
        public void ResetGraph() {
            coordinates.Clear();
            currentPixelIndex = 0;
            startIndex = 0;
            SetStartPixel();
        }

        public Guid Guid { get; set; }

        bool recalcualte = false;
        /// <summary>
        /// Rescales every stored offset against the given range. It reads rect, so the offsets
        /// follow the current rectangle height.
        /// </summary>
        public void recalculateAll(double min, double max) {
            foreach (Coordinate item in coordinates) {
                item.Y = GetHeight(item.Value, min, max);
            }
        }
        public void recalculateAll() {
            recalculateAll(min, max);
        }

        public string Unit { get; private set; }
        public bool IsPaused;

        private double max;

        
        public double Max { get { return max; } }
        private double min;
        public double Min {  get { return min; } }

        float currentPixelIndex = 0;
        private List<float> linePoints = new List<float>();
        private List<float> points = new List<float>();

        /// <summary>
        /// Same steps as AddValue but for a raw number. Any exception in here is swallowed, so a
        /// failing value is simply not recorded.
        /// </summary>
        public void AddBufferValue(double value, DateTime timeStamp) {
            try {
                // A value outside the range widens it and rescales all earlier points before this
                // one is added, so every offset shares one scale. The range only grows; it does
                // not shrink when extremes are later dropped.
                if (value > max) {
                    max = value;
                    recalcualte = true;
                }
                if (value < min) {
                    min = value;
                    recalcualte = true;
                }
                if (recalcualte) {
                    recalculateAll(min, max);
                    recalcualte = false;
                }
                float y = GetHeight(value, min, max);
                coordinates.Add(new Coordinate(currentPixelIndex, y, value, Guid, timeStamp, rect));
                // Once more than MaxCapture points are held, the oldest is dropped, keeping at
                // most 5000 by default.
                if (coordinates.Count > MaxCapture) {
                    coordinates.RemoveAt(0);
                }
            }
            catch (Exception) {

            }
        }

        public void AddValue(RealtimeDataItem value, DateTime timeStamp) {
            try {
                if (value.Value > max) {
                    max = value.Value;
                    recalcualte = true;
                }
                if (value.Value < min) {
                    min = value.Value;
                    recalcualte = true;
                }
                if (recalcualte) {
                    recalculateAll(min, max);
                    recalcualte = false;
                }
                float y = GetHeight(value.Value, min, max);
                coordinates.Add(new Coordinate(currentPixelIndex, y, value.Value, Guid, timeStamp, rect));
                if (coordinates.Count > MaxCapture) {
                    coordinates.RemoveAt(0);
                }
            }
            catch (Exception) {

            }
            
        }

        public int MaxCapture = 5000;
        float graphPixelSpace = 7;

        /// <summary>
        /// Number of points that fit at the current spacing, e.g. 700 px wide at 7 px gives 100.
        /// DrawG uses it as Size on first draw and then resets the spacing to Width/Size.
        /// </summary>
        public int amountOfShowingCoords { get { return (int)Math.Floor(rect.Width() / graphPixelSpace); } }
        public List<Coordinate> ShowCoords = new List<Coordinate>();

        public bool Highlight { get; internal set; }

        public int Size { get; set; }

        public bool Contains(Guid guid) {
            return Guid == guid;
        }

        /// <summary>
        /// Relies on rect having been set by DrawCanvas.
        /// </summary>
        public void DrawG(Canvas canvas) {
            if (Size == 0) {
                Size = amountOfShowingCoords;
            }
            // While paused, ShowCoords keeps its last snapshot, so the display freezes even though
            // new values keep arriving.
            if (!IsPaused) {

                ShowCoords = coordinates.TakeLast(Size).ToList();
            }

            var lineCoords = new List<float>();


            List<(float currentX, float currentY)> pathPoints = new List<(float currentX, float currentY)>();

            int x = 0;
            // Each point is placed an even step from the left edge and at its offset below the
            // top, clamped to the bottom edge. For every point but the last, the next point's
            // position is appended too, so segment ends appear twice in pathPoints and lineCoords.
            foreach (Coordinate coord in ShowCoords) {
                
                graphPixelSpace = rect.Width() / Size;
                float curx = rect.Left + x * graphPixelSpace;
                coord.currentX = curx;
                float cury = rect.Top + coord.Y;
                coord.currentY = cury;
                if (coord.currentY > rect.Bottom) {
                    coord.currentY = rect.Bottom;
                }
                lineCoords.Add(coord.currentX);
                lineCoords.Add(coord.currentY);

                pathPoints.Add((coord.currentX, coord.currentY));
                x++;

                if (coord != ShowCoords.Last()) {
                    var next = ShowCoords[ShowCoords.IndexOf(coord) + 1];

                    curx = rect.Left + x * graphPixelSpace;
                    cury = rect.Top + next.Y;
                    
                    if (cury > rect.Bottom) {
                        cury = rect.Bottom;
                    }

                    pathPoints.Add((curx, cury));
                    lineCoords.Add(curx);
                    lineCoords.Add(cury);
                }

            }

            // At least two points (four floats) are needed to draw a line.
            if (lineCoords.Count > 3) {

                if (Highlight) {
                    ShowPaint.Color = HighLightColor;
                }
                else {
                    ShowPaint.Color = GraphColor;
                }
                path.Rewind();
                // A point equal to the first one starts a new subpath; every other point extends
                // the line.
                foreach (var coord in pathPoints) {
                    var first = pathPoints.First();
                    if (coord.currentX == first.currentX && coord.currentY == first.currentY) {
                        path.MoveTo(coord.currentX, coord.currentY);
                    }
                    else {
                        path.LineTo(coord.currentX, coord.currentY);
                    }
                }
                ShowPaint.StrokeJoin = Paint.Join.Round;
                canvas.DrawPath(path, ShowPaint);
            }
            // Advances by this frame's spacing; the running value is passed to each new Coordinate
            // as its index.
            currentPixelIndex += graphPixelSpace;
        }

        private void DrawGraph(Canvas canvas) {
        }

        private void drawOverlayBackgroud(Canvas canvas) {
            path.Rewind();
            Paint paint = new Paint();
            paint.Color = new Color(0, 0, 0, 80);
            path.AddRoundRect(rect, BorderRadius, BorderRadius, Android.Graphics.Path.Direction.Ccw);
            canvas.DrawPath(path, paint);
        }

        private void drawBackgroud(Canvas canvas) {
            path.Rewind();
            path.AddRoundRect(rect, BorderRadius, BorderRadius, Android.Graphics.Path.Direction.Ccw);
            canvas.DrawPath(path, FillPaint);
        }

        private void drawBorder(Canvas canvas) {
            path.Rewind();
            path.AddRoundRect(rect, BorderRadius, BorderRadius, Android.Graphics.Path.Direction.Ccw);
            canvas.DrawPath(path, BorderPaint);
        }

        /// <summary>
        /// Returns 0 when nothing is shown yet.
        /// </summary>
        public double GetLastValue() {
            if (ShowCoords.Count > 0) {
                return ShowCoords.Last().Value;
            }

            return 0;
                
        }

        /// <summary>
        /// Matches by exact float equality against the x positions written by the last DrawG, so
        /// only an x taken from a drawn point finds a value; otherwise 0.
        /// </summary>
        public double GetValueAt(float x) {
            var firstcoord = ShowCoords.Where(c => c.currentX == x).FirstOrDefault();
            if (firstcoord == null)
                return 0;
            return firstcoord.Value;
        }
    }

    /// <summary>
    /// One recorded sample: Y is its offset from the top of the graph rectangle, while currentX and
    /// currentY are rewritten by each DrawG.
    /// </summary>
    public class Coordinate {
        public float currentX;
        public float Y;
        public double Value;
        public readonly Guid guid;
        public DateTime TimeStamp;

        RectF rect;

        internal float currentY;

        public Coordinate(float index, float y, double value, Guid guid, DateTime timestamp = new DateTime(), RectF rect = null ) {
            TimeStamp = timestamp;
            Y = y;
            Value = value;
            this.guid = guid;
            this.rect = rect;
        }
    }
}

/*
 * Draws a dashboard tile that plots selected realtime values as graphs, lists each value's name
 * and reading in a left column, and offers a live/paused button plus step and page buttons for
 * browsing a paused trace. Setup or ReCalculateSurface lays out every sub-rectangle from the grid
 * controller. The received-data event only records a flag and a timestamp. Draw later drains each
 * value's buffer into its Graph and, while live, appends the current reading. Public pressed flags
 * and the marker position are set by input handlers and acted on by Draw in the next frame.
 * SetStaticDrawing queues backgrounds and buttons once, Draw repaints the changing parts every
 * frame, and ExportToCSV writes the collected points as tab-separated text through a file picker.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Globalization;
using Android.Graphics;
using TalreRo;
using System.IO;
using CsvHelper.Configuration;
using System.Threading.Tasks;
using Dasho.FilePicker;
using Dasho.FilePicker.Abstractions;
using Path = Android.Graphics.Path;

namespace TalreRo
{
    public class GUIItemLogger : GUIItemBase
    {
        /// <summary>
        /// Used only by ExportToCSV, to choose the target file and write the bytes to it.
        /// </summary>
        private FilePickerImplementation fp;
        /// <summary>
        /// Static, so one value is shared by every logger instance. AddRTItem sets it from the
        /// graph count before the new graph is added.
        /// </summary>
        public static bool MaxRTValuesReached = false;
        /// <summary>
        /// Static count of graphs, refreshed by updateRTList after each add, each remove and each
        /// Draw.
        /// </summary>
        public static int ActiveValues = 0;
        /// <summary>
        /// Number of equal rows the value column is split into by getMaxRTNames, and the count at
        /// which AddRTItem raises MaxRTValuesReached.
        /// </summary>
        public static int maxRTNames = 10;
        /// <summary>
        /// The dictionary Draw and the input handlers read, keyed by realtime item index. After
        /// updateRTList it is the same instance as previousDataList, so changes made through either
        /// field are seen through both.
        /// </summary>
        public Dictionary<int, Graph> realtimeDataList = new Dictionary<int, Graph>();
        /// <summary>
        /// The dictionary AddRTItem, RemoveRTItem and RemoveRTValues edit directly, keyed by
        /// realtime item index.
        /// </summary>
        public Dictionary<int, Graph> previousDataList = new Dictionary<int, Graph>();

        /// <summary>
        /// Pixel x of the paused-mode marker. Zero means no position is set yet, and DrawMarker
        /// then places the marker on a middle coordinate.
        /// </summary>
        public float ShowValuesAtX = 0;
        public bool IsDraging;
        /// <summary>
        /// Item count of the list passed with the last received-data event.
        /// </summary>
        public int dataPackages;
        private int Width;
        private int Height;
        public bool IsPaused;
        /// <summary>
        /// LiveButtonPressed sets livePressed or pausedPressed, and Draw clears it after copying
        /// IsPaused into every graph.
        /// </summary>
        private bool livePressed = false;
        public bool pausedPressed = false;
        public bool graphPressed = false;
        /// <summary>
        /// Draw clears each of these navigation flags after acting on it, so setting one moves the
        /// marker or the page once.
        /// </summary>
        public bool forwardPressed = false;
        public bool backwardPressed = false;
        public bool dubbleBackwardPressed = false;
        public bool dubbleForwardPressed = false;

        public bool livebuttonDrawn = false;

        public RectF dubbleBackwardSurface = new RectF();

        public RectF dubbleForwardSurafce = new RectF();

        public RectF liveButtonSurface = new RectF();

        /// <summary>
        /// Rectangle and text of the highlighted graph's value box. ResetInfobox empties both
        /// whenever a navigation flag is pending.
        /// </summary>
        private RectF rtitemInfobox = new RectF(1, 1, 1, 1);
        private string rtitemInfoboxText = "";
        /// <summary>
        /// Areas at the two ends of the time strip. DrawMarker hides the start or end label when
        /// the marker falls inside one of them.
        /// </summary>
        private RectF starttimeRect = new RectF();
        private RectF endtimeRect = new RectF();
        private Boolean showStarttime = true;
        private Boolean showEndtime = true;
        private Paint valueTextPaint = new Paint();
        private Paint timestampTextPaint = new Paint();
        private Paint currentTimestampTextPaint = new Paint();
        private Paint rtNameTextPaint = new Paint();

        private Paint FillPaint = new Paint();

        private Paint OverlayPaint = new Paint();
        private Paint buttontextPaint = new Paint();
        private Paint livebuttonTextPaint = new Paint();
        private Paint settingsbuttonTextPaint = new Paint();

        private Paint drawValueLinesPaint = new Paint();
        private Paint rtValueBackgroundpaint = new Paint();
        private Paint rtInfoboxTextPaint = new Paint();
        private Paint graphSurfaceInnerPaint = new Paint();
        private Path path = new Path();
        private Path livebuttonPath = new Path();

        public RectF rtValueSurface = new RectF();
        public RectF graphSurface = new RectF();

        public RectF graphSurfaceInner = new RectF();

        public RectF GUIItemSurface = new RectF();

        private RectF buttonSurface = new RectF();
        private RectF timeSurface = new RectF();
        public RectF forwardSurface = new RectF();
        public RectF backwardSurface = new RectF();

        /// <summary>
        /// Time of the coordinate under the marker, formatted as hours, minutes, seconds and
        /// milliseconds.
        /// </summary>
        private string currentTimeStamp = string.Empty;
        /// <summary>
        /// Touch rectangle of each drawn name row, keyed by item index. DrawRTName rewrites the
        /// entry every frame.
        /// </summary>
        public Dictionary<int, RectF> rtNames = new Dictionary<int, RectF>();

        /// <summary>
        /// Number of newest coordinates GraphDrag leaves out of the visible window. Positive values
        /// move the window toward older data.
        /// </summary>
        private int skipped = 0;

        private int skipList = 0;

        private int lastClick = 0;

        /// <summary>
        /// Layout for each orientation. When the settings report IsInvalid, Setup and
        /// ReCalculateSurface put in 10 by 10 cells for portrait or 15 by 8 cells for landscape.
        /// </summary>
        public GUIItemLoggerMetadata PortraitSettings = new GUIItemLoggerMetadata() { GridSize = new GridSize(1, 1) };
        public GUIItemLoggerMetadata LandscapeSettings = new GUIItemLoggerMetadata() { GridSize = new GridSize(1, 1) };

        private bool forwardEnd = false;

        private bool backwardEnd = false;
        private bool reset = false;

        private int lastClickY = 0;

        /// <summary>
        /// Starts at 100 and is lowered only by AddRTItem, which keeps the smaller of this value
        /// and each added item's fitted size. Once lowered it stays small after items are removed.
        /// </summary>
        private float rtNameTextSize = 100;
        
        /// <summary>
        /// Point count given to each Graph's Size. SetDatapointSize changes it, using one of the
        /// values from GetDatapointSizes.
        /// </summary>
        private int DataPointSize = 100;
        /// <summary>
        /// Vertical step between name rows that is added on top of the text size. getMaxRTNames
        /// computes it.
        /// </summary>
        private float offsetAdd = 0;

        /// <summary>
        /// Baseline of the next name row. Draw resets it each frame and DrawRTName advances it.
        /// </summary>
        private float currentRTNameYPosition = 0;
        /// <summary>
        /// Item indexes to build graphs for. They are used by Setup and by the first-frame import
        /// in Draw.
        /// </summary>
        public IEnumerable<int> cachedIndexs = new List<int>();
        /// <summary>
        /// Set by the event handler and cleared by Draw. At most one sample per graph is therefore
        /// appended per frame, however many events arrive in between.
        /// </summary>
        private bool dataRecevied = false;
        private DateTime dataReceviedTimeStamp;
        /// <summary>
        /// Holds only the milliseconds part of the gap between two receptions. For example, a gap
        /// of 1.25 s gives 250.
        /// </summary>
        private int diff;
        private DateTime lastDraw;

        public bool IsSetupDone { get; private set; }
        public int GUISurfaceSize = 2;

        /// <summary>
        /// Current page for PageSkip. A value of -1 means no page is chosen, so the first page skip
        /// starts from the last page. Draw sets it back to -1 when going live.
        /// </summary>
        private int page = -1;

        /// <summary>
        /// Sets up the paints once. Several text sizes set here are only starting points, because
        /// the drawing methods later replace them with sizes fitted to their rectangles.
        /// </summary>
        public GUIItemLogger()
        {
             fp = new FilePickerImplementation();
            gridPos.X = 0;
            gridPos.Y = 0;
            valueTextPaint.AntiAlias = true;
            valueTextPaint.Color = Color.Black;
            valueTextPaint.TextSize = 32;
            valueTextPaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Bold));
            valueTextPaint.TextAlign = Paint.Align.Center;

            timestampTextPaint.Color = Color.White;

          currentTimestampTextPaint.Color = Color.White;

            FillPaint.AntiAlias = true;

            graphSurfaceInnerPaint.Color = Color.DarkGreen;
            
            rtInfoboxTextPaint.TextAlign = Paint.Align.Center;

            rtNameTextPaint.AntiAlias = true;
            rtNameTextPaint.Color = Color.White;
            rtNameTextPaint.TextSize = 22;
            rtNameTextPaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Bold));
            rtNameTextPaint.TextAlign = Paint.Align.Left;

            rtValueBackgroundpaint.Color = Color.DarkGreen;

            buttontextPaint.AntiAlias = true;
            buttontextPaint.Color = Color.White;
            buttontextPaint.TextSize = 22;
            buttontextPaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Bold));
            buttontextPaint.TextAlign = Paint.Align.Center;

            livebuttonTextPaint.AntiAlias = true;
            livebuttonTextPaint.Color = Color.White;
            livebuttonTextPaint.TextSize = 22;
            livebuttonTextPaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Bold));
            livebuttonTextPaint.TextAlign = Paint.Align.Center;


            settingsbuttonTextPaint.AntiAlias = true;
            settingsbuttonTextPaint.Color = Color.White;
            settingsbuttonTextPaint.TextSize = 22;
            settingsbuttonTextPaint.SetTypeface(Typeface.Create("Verdana", TypefaceStyle.Bold));
            settingsbuttonTextPaint.TextAlign = Paint.Align.Center;

            drawValueLinesPaint.AntiAlias = true;

            drawValueLinesPaint.Color = Color.DarkGray;
            drawValueLinesPaint.SetStyle(Paint.Style.Stroke);
            drawValueLinesPaint.StrokeWidth = 1;
            drawValueLinesPaint.TextAlign = Paint.Align.Right;

            OverlayPaint.AntiAlias = true;
            // Black at alpha 98 of 255, about 38% opaque. It is drawn over the step buttons to dim
            // them while live.
            OverlayPaint.Color = new Color(0, 0, 0, 98);
            OverlayPaint.SetStyle(Paint.Style.Fill);

        }
        /// <summary>
        /// Called only to measure a label, using the item's MaxValue, so the font is fitted to the
        /// widest expected reading.
        /// </summary>
        private string GetRtValueText(RealtimeDataItem rt, double value)
        {
            return rt.Name + " : " + rt.ToString(value) + rt.Unit;
        }

        public void AddCachedRTItem(IEnumerable<int> indexes)
        {
            cachedIndexs = indexes;
        }

        /// <summary>
        /// Creates a Graph for one realtime item with a random bright colour, sized to the inner
        /// graph area and to DataPointSize. Needs the surfaces to be laid out first, because it
        /// reads rtValueSurface and graphSurfaceInner. Every existing graph is then reset and
        /// realtimeDataList is refreshed.
        /// </summary>
        public void AddRTItem(int index)
        {
            // The count is checked before the addition. With maxRTNames 10 and 10 graphs, the flag
            // becomes true, yet the eleventh graph is still added.
            if (maxRTNames <= realtimeDataList.Count)
            {
                MaxRTValuesReached = true;
            }
            else
            {
                MaxRTValuesReached = false;
            }


            // Draw drains samples from this entry each frame, so it must exist before the first
            // frame.
            if (!rtDataHandler.bufferList.ContainsKey(index))
            {
                rtDataHandler.bufferList.Add(index, new List<(DateTime TimeStamp, double Value)>());
            }

            Random rnd = new Random();
            RealtimeDataItem rtItem = rtDataHandler[index];

            // The text must fit three quarters of the column width. For example, a 200 px column
            // gives a 150 px limit.
            var textSize = MDashStatic.DetermineMaxTextSize(GetRtValueText(rtItem, rtItem.MaxValue), valueTextPaint, valueTextPaint.TextSize, rtValueSurface.Width()-(rtValueSurface.Width() / 4));
            rtNameTextSize = rtNameTextSize > textSize ? textSize : rtNameTextSize;



            Graph g = new Graph(rtItem);
            // Channels are redrawn until their sum reaches 255, which keeps lines visible on the
            // dark background. For example, (40, 60, 80) sums to 180 and is rejected. Next(0, 255)
            // returns 0 to 254.
            var red = rnd.Next(0, 255);
            var green = rnd.Next(0, 255);
            var blue = rnd.Next(0, 255);
            while ((red + green + blue) < 255)
            {
                red = rnd.Next(0, 255);
                green = rnd.Next(0, 255);
                blue = rnd.Next(0, 255);
            }
            g.GraphColor = new Color(red, green, blue, 255);
            g.SetRectF(graphSurfaceInner);

            g.Size = DataPointSize;
            // For an index already present, TryAdd keeps the existing graph and drops the new one,
            // but every graph is still reset.
            previousDataList.TryAdd(index, g);
            //handle cursor in every graph, so graph color is correct
            foreach (var gs in previousDataList.Values)
            {
                gs.ResetGraph();
            }
            updateRTList();

        }

        /// <summary>
        /// Called by Draw on the first frame. It throws away all current graphs and rebuilds one
        /// for each cached index, so graphs made earlier by Setup are replaced with new ones in new
        /// colours.
        /// </summary>
        public void ImportCachedIndexes()
        {

            previousDataList.Clear();

            foreach (var item in cachedIndexs)
            {
                AddRTItem(item);
            }
            Cacheimported = true;
        }

        public bool Cacheimported { get; private set; }
        /// <summary>
        /// Only stores the index list. The graphs are built later, by Setup or by the first-frame
        /// import.
        /// </summary>
        public void AddStandardValues()
        {
            AddCachedRTItem(new List<int>() { 18, 20, 21, 61 });

        }

        /// <summary>
        /// Drops the graph, its sample buffer and its touch rectangle, then resets the remaining
        /// graphs. An unknown index is ignored by each Remove call.
        /// </summary>
        public void RemoveRTItem(int index)
        {

            previousDataList.Remove(index);
            foreach (var g in previousDataList.Values)
            {
                g.ResetGraph();
            }

            rtDataHandler.bufferList.Remove(index);
            rtNames.Remove(index);
            updateRTList();
        }

        /// <summary>
        /// Copies the reference, not the contents, so both fields name one dictionary from here on.
        /// </summary>
        private void updateRTList()
        {
            realtimeDataList = previousDataList;
            ActiveValues = realtimeDataList.Count;
        }



        /// <summary>
        /// Runs for each received batch and records only the count and the time. Draw uses the flag
        /// to pull the data into the graphs.
        /// </summary>
        private void RtDataHandler_OnECUDataRecieved(List<RealtimeDataItem> list)
        {
            
            dataPackages = list.Count;
            dataRecevied = true;
            dataReceviedTimeStamp = DateTime.Now;
            diff = (dataReceviedTimeStamp - lastDraw).Milliseconds;
            lastDraw = dataReceviedTimeStamp;

        }

        /// <summary>
        /// Lays everything out again for a new size or orientation. Sizes below 1 return before any
        /// change. SetGraphSurface must run before SetTimeSurface, because the time strip and its
        /// label areas are built from graphSurfaceInner.
        /// </summary>
        public void ReCalculateSurface(int x, int y, GUIGridController gridController)
        {
            if (x < 1 || y < 1)
            {
                return;
            }
            if (gridController.IsVertical)
            {
                if (PortraitSettings.IsInvalid)
                {
                    PortraitSettings.GridSize = new GridSize(10, 10);
                }
                gridPos = PortraitSettings.GridPos;
                gridSize = PortraitSettings.GridSize;
            }
            else
            {
                if (LandscapeSettings.IsInvalid)
                {
                    LandscapeSettings.GridSize = new GridSize(15, 8);
                }
                gridPos = LandscapeSettings.GridPos;
                gridSize = LandscapeSettings.GridSize;
            }
            SetGraphSurface(gridController);
            SetRTValueSurface(gridController);
            SetLiveButtonSurface(gridController);
            SetTimeSurface(gridController);
            SetBackwardSurface(gridController);
            SetForwardSurface(gridController);
            SetDubbleBackwardSurface(gridController);
            SetDubbleForwardSurface(gridController);
            
            try
            {
                IsPaused = true;
                // Each graph is paused while its rectangle and points are recomputed and then
                // reset. Exceptions from this rebuild are swallowed.
                foreach (var g in previousDataList.Values)
                {
                    g.IsPaused = true;
                    g.SetRectF(graphSurfaceInner);
                    g.recalculateAll();
                    g.ResetGraph();
                    g.IsPaused = false;
                }
                IsPaused = false;
            }
            catch (Exception)
            {

            }

            // Needs the new rtValueSurface height, so it comes after the surfaces are set.
            getMaxRTNames();
        }

        /// <summary>
        /// First layout of the tile. It does the same orientation and surface steps as
        /// ReCalculateSurface, attaches the received-data handler, takes the dashboard background
        /// colour, and builds graphs for the cached indexes.
        /// </summary>
        public void Setup(int x, int y, GUIGridController gridController)
        {
            

            if (gridController.IsVertical)
            {
                if (PortraitSettings.IsInvalid)
                {
                    PortraitSettings.GridSize = new GridSize(10, 10);
                }
                gridPos = PortraitSettings.GridPos;
                gridSize = PortraitSettings.GridSize;
            }
            else
            {
                if (LandscapeSettings.IsInvalid)
                {
                    LandscapeSettings.GridSize = new GridSize(15, 8);
                }
                gridPos = LandscapeSettings.GridPos;
                gridSize = LandscapeSettings.GridSize;
            }
            rtDataHandler.OnECUDataRecieved += RtDataHandler_OnECUDataRecieved;
           
            SetGraphSurface(gridController);
            SetRTValueSurface(gridController);
            SetLiveButtonSurface(gridController);
            SetTimeSurface(gridController);
            SetBackwardSurface(gridController);
            SetForwardSurface(gridController);
            SetDubbleBackwardSurface(gridController);
            SetDubbleForwardSurface(gridController);
            FillPaint.Color = GlobalVars.DashColorSettings.DashItemBackgroundColor;

            IsSetupDone = true;
            // Graphs are added only after the surfaces exist, because AddRTItem sizes text and
            // graphs from them.
            foreach (var item in cachedIndexs)
            {
                AddRTItem(item);
            }
            getMaxRTNames();
        }

        /// <summary>
        /// The live button is 4 cells wide and 1 high, on the third row from the bottom. With
        /// gridSize.Y 10 it sits on row 7.
        /// </summary>
        private void SetLiveButtonSurface(GUIGridController gridController)
        {
            liveButtonSurface = gridController.GetGridRects(new GridPos(0, gridSize.Y - 3), new GridSize(4, 1));
            if (gridController.IsVertical)
            {
                liveButtonSurface = gridController.GetGridRects(new GridPos(0, gridSize.Y - 3), new GridSize(4, 1));
            }
        }

        private void SetDubbleForwardSurface(GUIGridController gridController)
        {
            dubbleForwardSurafce = gridController.GetGridRects(new GridPos(2, gridSize.Y - 1), new GridSize(2, 1));
            if (gridController.IsVertical)
            {
                dubbleForwardSurafce = gridController.GetGridRects(new GridPos(2, gridSize.Y - 1), new GridSize(2, 1));
            }
            // Moving the left edge in by 2.5 px, with the paired button's right edge moved in by
            // the same amount, leaves a 5 px gap between the two. The 5 px at the top separates
            // the row from the one above.
            dubbleForwardSurafce = new RectF(dubbleForwardSurafce.Left + 2.5f,
                         dubbleForwardSurafce.Top + 5, dubbleForwardSurafce.Right, dubbleForwardSurafce.Bottom);

        }

        private void SetDubbleBackwardSurface(GUIGridController gridController)
        {
            dubbleBackwardSurface = gridController.GetGridRects(new GridPos(0, gridSize.Y - 1), new GridSize(2, 1));
            if (gridController.IsVertical)
            {
                dubbleBackwardSurface = gridController.GetGridRects(new GridPos(0, gridSize.Y - 1), new GridSize(2, 1));
            }
            dubbleBackwardSurface = new RectF(dubbleBackwardSurface.Left,
                         dubbleBackwardSurface.Top + 5, dubbleBackwardSurface.Right-2.5f, dubbleBackwardSurface.Bottom);

        }

        private void SetBackwardSurface(GUIGridController gridController)
        {
            backwardSurface = gridController.GetGridRects(new GridPos(0, gridSize.Y - 2), new GridSize(2, 1));
            if (gridController.IsVertical)
            {
                backwardSurface = gridController.GetGridRects(new GridPos(0, gridSize.Y - 2), new GridSize(2, 1));
            }
            backwardSurface = new RectF(backwardSurface.Left,
                         backwardSurface.Top + 5, backwardSurface.Right - 2.5f, backwardSurface.Bottom);

        }

        private void SetForwardSurface(GUIGridController gridController)
        {
            forwardSurface = gridController.GetGridRects(new GridPos(2, gridSize.Y - 2), new GridSize(2    , 1));
            if (gridController.IsVertical)
            {
                forwardSurface = gridController.GetGridRects(new GridPos(2, gridSize.Y - 2), new GridSize(2, 1));
            }
            forwardSurface = new RectF(forwardSurface.Left+2.5f,
                          forwardSurface.Top + 5, forwardSurface.Right, forwardSurface.Bottom);
        }

        /// <summary>
        /// The value column takes the first 4 columns and gridSize.Y minus 4 rows. With 10 rows it
        /// covers rows 0 to 5; row 6 is left empty above the live button on row 7, the step buttons
        /// on row 8 and the page buttons on row 9.
        /// </summary>
        private void SetRTValueSurface(GUIGridController gridController)
        {
            rtValueSurface = gridController.GetGridRects(new GridPos(0, 0), new GridSize(4, gridSize.Y - 4));
            if (gridController.IsVertical)
            {
                rtValueSurface = gridController.GetGridRects(new GridPos(0, 0), new GridSize(4, gridSize.Y - 4));
            }
            rtValueSurface = new RectF(rtValueSurface.Left,
                          rtValueSurface.Top + 5, rtValueSurface.Right, rtValueSurface.Bottom);



            // A vertical gradient from black at the column bottom to dark grey at y 0.
            Shader lg = new LinearGradient(0, rtValueSurface.Bottom, 0, 0, Color.Black, new Color(32, 32, 32), Shader.TileMode.Repeat);
            rtValueBackgroundpaint.SetShader(lg);
        }

        /// <summary>
        /// The final strip spans the inner graph width, from 10 px below its bottom to the bottom
        /// of the tile's last row; the first grid rectangle only supplies that bottom edge. Label
        /// areas are an eighth of the width in landscape and a fifth in portrait. For example, an
        /// 800 px width gives 100 px or 160 px.
        /// </summary>
        private void SetTimeSurface(GUIGridController gridController)
        {
            timeSurface = gridController.GetGridRects(new GridPos(3, (gridSize.Y - 1)), new GridSize(gridSize.X,
                             1));
            if (gridController.IsVertical)
            {
                timeSurface = gridController.GetGridRects(new GridPos(3, (gridSize.Y - 1)), new GridSize((gridSize.X - 3),
                                 1));
            }
             timeSurface = new RectF(graphSurfaceInner.Left,
                          graphSurfaceInner.Bottom+10, graphSurfaceInner.Right, timeSurface.Bottom);

            starttimeRect = new RectF(graphSurfaceInner.Left+5, timeSurface.Top, timeSurface.Left + graphSurfaceInner.Width() / 8, timeSurface.Bottom);
            endtimeRect = new RectF(graphSurfaceInner.Right - timeSurface.Width() / 8, timeSurface.Top, graphSurfaceInner.Right-5, timeSurface.Bottom);
            if(gridController.IsVertical)
            {
                starttimeRect = new RectF(graphSurfaceInner.Left+5, timeSurface.Top, timeSurface.Left + graphSurfaceInner.Width() / 5, timeSurface.Bottom);
                endtimeRect = new RectF(graphSurfaceInner.Right- timeSurface.Width() / 5, timeSurface.Top, graphSurfaceInner.Right-5, timeSurface.Bottom);
            }
        }

        /// <summary>
        /// The graph takes every column from 4 onward and the full height, less 10 px on the right.
        /// The inner plot is inset 10 px on the sides and 5 px at the top, and leaves half a cell
        /// at the bottom. For example, a 40 px cell leaves 20 px, and the time strip begins 10 px
        /// below the inner bottom.
        /// </summary>
        public void SetGraphSurface(GUIGridController gridController)
        {
            var cellRect = gridController.GetGridRects(new GridPos(0, 0), new GridSize(1, 1));
            graphSurface = gridController.GetGridRects(new GridPos(4, 0), new GridSize(this.gridSize.X - 4,
                                         this.gridSize.Y ));
            if (gridController.IsVertical)
            {
                graphSurface = gridController.GetGridRects(new GridPos(4, 0), new GridSize(this.gridSize.X - 4,
                                 this.gridSize.Y));
            }
            graphSurface = new RectF(graphSurface.Left,
                         graphSurface.Top, graphSurface.Right - 10, graphSurface.Bottom);
            graphSurfaceInner = new RectF(graphSurface.Left + 10,
                         graphSurface.Top + 5, graphSurface.Right - 10 , graphSurface.Bottom-(cellRect.Height()/2));

            Shader lg = new LinearGradient(0, graphSurfaceInner.Bottom, 0, 0, Color.Black, new Color(32, 32, 32), Shader.TileMode.Repeat);
            graphSurfaceInnerPaint.SetShader(lg);
        }

        /// <summary>
        /// Does nothing unless the Bluetooth link reports CONNECTED. Otherwise it toggles IsPaused.
        /// Going live clears the drag counters and shows both end labels again. Pausing sets
        /// graphPressed, so name rows show values at the marker. Draw copies the new state into the
        /// graphs on the next frame.
        /// </summary>
        public void LiveButtonPressed()
        {
            if (BTComHandlerTask.conStatus != BTComHandlerTask.ConnectionStatus.CONNECTED)
            {
                return;
            }
            IsPaused = !IsPaused;
            if(!IsPaused)
            {
                pausedPressed = false;
                livePressed = true;
                graphPressed = false;
                showStarttime = true;
                showEndtime = true;
                skipped = 0;
                skipList = 0;
                lastClick = 0;
            }
            else
            {
                pausedPressed= true;
                livePressed = false;
                graphPressed = true;
            }
        }

        /// <summary>
        /// Moves the paused view by a whole page. Pages are the ChunkBy pieces of the first graph's
        /// coordinates, at amountOfShowingCoords each. It returns early when there are no graphs or
        /// when fewer points exist than one page. The first call starts from the last page, so it
        /// shows the newest data.
        /// </summary>
        public void PageSkip(bool Forward)
        {
            if (realtimeDataList.Values.Count < 1)
            {
                return;
            }
            Graph g = realtimeDataList.Values.FirstOrDefault();
            if (g.coordinates.Count < g.amountOfShowingCoords)
            {
                return;
            }
            var chunks = g.coordinates.ChunkBy(g.amountOfShowingCoords);
            int maxPage = chunks.Count-1;
            if (page == -1)
            {
                page = maxPage;
            }
            Console.WriteLine($"MAX PAGE: {maxPage}");
            // At either end the page stays unchanged, so pressing past the first or last page has
            // no effect.
            if (Forward && page <maxPage)
            {
                page++;
            }
            else if(page > 0 && !Forward)
            {
                page--;
            }
            foreach (var gr in realtimeDataList.Values)
            {

                // Every graph is split with the first graph's page length, so the same page index
                // shows the same time span in all of them.
                var graphChunks = gr.coordinates.ChunkBy(g.amountOfShowingCoords);
                // A short last page is filled from the end of the one before it. If the pieces
                // come out as 100, 100 and 50, the last page gets the final 50 points of the
                // middle page added in front.
                if(graphChunks.Last().Count < g.amountOfShowingCoords)
                {
                    var previousChunk = graphChunks.SkipLast(1).TakeLast(1).FirstOrDefault();
                    var add = previousChunk.TakeLast(g.amountOfShowingCoords - graphChunks.Last().Count);
                    graphChunks.Last().InsertRange(0, add);
                }
                gr.ShowCoords = graphChunks[page];


            }
            Console.WriteLine($"CURRENT PAGE: {page}");

        }

        /// <summary>
        /// Only works while paused. The marker snaps to the nearest coordinate at or left of the
        /// touch. Each call moves the visible window by one point: forward leaves one more of the
        /// newest points out, and backward one fewer. With c_hard 1 every call counts, because any
        /// count modulo 1 is 0.
        /// </summary>
        public void GraphDrag(int click_x, bool forward)
        {
            if (IsPaused)
            {
                float c_hard = 1; //1 fast ... higher 2 slow

                // The `!= true` test also returns when no graph has visible points, because the
                // null-conditional then gives null.
                if (realtimeDataList.Values.FirstOrDefault(x => x.ShowCoords.Count > 0)?.ShowCoords.Any(n => n.currentX <= click_x) != true)
                {
                    return;
                }
                var tempCoords = realtimeDataList.Values.FirstOrDefault(x => x.ShowCoords.Count > 0).ShowCoords.Where(n => n.currentX <= click_x);
             
                // For example, with points at x 100, 110 and 120 and a touch at 117, the smallest
                // distance is 7, so the marker lands on 110.
                ShowValuesAtX = click_x - (tempCoords.Min(n => click_x - n.currentX));

                if (forward)
                {
                    IsDraging = true;
                    skipList += 1;
                    if (skipList % c_hard == 0)
                    {
                        skipped += 1;
                    }
                }
                else if (!forward)
                {
                    IsDraging = true;
                    skipList -= 1;
                    if (skipList % c_hard == 0)
                    {
                        skipped -= 1;
                    }
                }
                else
                {
                    IsDraging = false;
                }
                lastClick = click_x;

                foreach (var graph in realtimeDataList.Values)
                {
                    // The window keeps its length and ends skipped points before the newest. With
                    // 300 points, 100 shown and skipped 5, it holds points 195 to 294. A shift is
                    // applied only if at least amountOfShowingCoords points remain.
                    if (graph.coordinates.TakeLast(graph.ShowCoords.Count + skipped).SkipLast(skipped).ToList().Count >= graph.amountOfShowingCoords)
                    {
                        graph.ShowCoords = graph.coordinates.TakeLast(graph.ShowCoords.Count + skipped).SkipLast(skipped).ToList();
                    }


                }
            }
        }

        /// <summary>
        /// Only works while paused. It can highlight the line nearest the touch, sets graphPressed
        /// so name rows show values at the marker, and snaps the marker as GraphDrag does before
        /// updating the timestamp.
        /// </summary>
        public void GraphPressed(int click_x, int y,  bool Highlight)
        {
            if (IsPaused)
            {
                if(Highlight)
                { highlightGraph(click_x, y); }
                graphPressed = true;
                if (realtimeDataList.Values.FirstOrDefault(x => x.ShowCoords.Count > 0)?.ShowCoords.Any(n => n.currentX <= click_x) != true)
                {
                    return;
                }
                ShowValuesAtX = click_x - (realtimeDataList.Values.FirstOrDefault(x => x.ShowCoords.Count > 0).ShowCoords
                    .Where(n => n.currentX <= click_x).Min(n => click_x - n.currentX));
                setTimeStampAtPressed();
                
            }
        }

        private void ResetInfobox()
        {
            rtitemInfobox = new RectF();
            rtitemInfoboxText = string.Empty;
        }

        /// <summary>
        /// Finds the coordinate whose currentX equals ShowValuesAtX exactly, in the first graph
        /// that has visible points. If none matches, currentTimeStamp keeps its previous text.
        /// </summary>
        private void setTimeStampAtPressed()
        {
            if (!realtimeDataList.Values.Any(x => x.ShowCoords.Count > 0))
            {
                return;
            }
            var tempList = realtimeDataList.Values.FirstOrDefault(x => x.ShowCoords.Count > 0).ShowCoords;
            var coordinate = tempList.FirstOrDefault(x => x.currentX == ShowValuesAtX);
            if (coordinate == null)
            {
                return;
            }
            currentTimeStamp = coordinate.TimeStamp.ToString("HH:mm:ss:fff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// First finds the x nearest the touch among all visible points, then, at that x, the point
        /// nearest in y. Every highlight is cleared first, so the toggle below always turns one on:
        /// a touch within 30 px of a line highlights it, and any other touch clears them all. For
        /// example, a touch at y 200 and a point at y 215 differ by 15.
        /// </summary>
        private void highlightGraph(int click_x, int click_y)
        {
            var tempCoord = realtimeDataList.Values.SelectMany(a => a.ShowCoords).OrderBy(num => Math.Abs(num.currentX - click_x)).FirstOrDefault();
            if (tempCoord == null)
            {
                return;
            }
            var closestCoord = realtimeDataList.Values.SelectMany(e => e.ShowCoords)
                .Where(c => c.currentX == tempCoord.currentX)
                .OrderBy(num => Math.Abs(num.currentY - click_y)).First();
            Console.WriteLine($"Distance: {Math.Abs(closestCoord.currentY - click_y)}");
            foreach (Graph gr in realtimeDataList.Values)
            {
                gr.Highlight = false;
            }
            if (Math.Abs(closestCoord.currentY - click_y) < 30)
            {

                // The owning graph is the one whose Contains reports the point's guid.
                var graph = realtimeDataList.Select(z => z.Value).FirstOrDefault(s => s.Contains(closestCoord.guid));

                graph.Highlight = !graph.Highlight;

            }
            // drawInfobox uses this y to place the value box.
            lastClickY = click_y;
        }


        /// <summary>
        /// Toggles the graph for index and turns off every other highlight. For an unknown index,
        /// FirstOrDefault yields a pair with a null Value, and the exception is swallowed, so
        /// nothing changes.
        /// </summary>
        public void HighlightGraph(int index)
        {
            try
            {
                var graph = realtimeDataList.Where(z => z.Key == index).FirstOrDefault().Value;
                graph.Highlight = !graph.Highlight;
                foreach (var gr in realtimeDataList.Values.Where(x => x.Guid != graph.Guid))
                {
                    gr.Highlight = false;
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Runs only while paused. With no marker set yet, it uses the point at index Count/2 minus
        /// 1. For example, 100 points give index 49, and a single point gives Skip(-1), which
        /// returns the first point. It then draws the timestamp and a vertical line, and updates
        /// label visibility and text alignment.
        /// </summary>
        public void DrawMarker(Canvas canvas)
        {
          

            if (ShowValuesAtX == 0)
            {
                if (!realtimeDataList.Values.Any(x => x.ShowCoords.Count > 0))
                {
                    return;
                }
                var tempList = realtimeDataList.Values.FirstOrDefault(x => x.ShowCoords.Count > 0).ShowCoords;

                ShowValuesAtX = tempList.Skip(tempList.Count / 2 - 1).FirstOrDefault().currentX;
            }
            setTimeStampAtPressed();
            
            path.Rewind();
            path.MoveTo(ShowValuesAtX, graphSurfaceInner.Top);
            path.LineTo(ShowValuesAtX, graphSurfaceInner.Bottom);
            path.Close();

            canvas.DrawText(currentTimeStamp, ShowValuesAtX, timeSurface.CenterY(), currentTimestampTextPaint);
            canvas.DrawLine(ShowValuesAtX, graphSurfaceInner.Top, ShowValuesAtX, graphSurfaceInner.Bottom, currentTimestampTextPaint);
            var edgez = currentTimestampTextPaint.MeasureText(currentTimeStamp) / 2;

            // Size and alignment are changed after the text is drawn, so they apply from the next
            // frame.
            currentTimestampTextPaint.TextSize = timestampTextPaint.TextSize;

            if (ShowValuesAtX < starttimeRect.Right)
            {
                showStarttime = false;
            }
            else
            {
                showStarttime = true;
            }
            if (ShowValuesAtX > endtimeRect.Left)
            {
                showEndtime = false;
            }
            else
            {
                showEndtime = true;
            }
            // Right-aligning past the strip centre keeps the timestamp left of the marker, toward
            // the middle, rather than running off the edge.
            if (ShowValuesAtX > timeSurface.CenterX())
            {
                currentTimestampTextPaint.TextAlign = Paint.Align.Right;
            }
            else
            {
                currentTimestampTextPaint.TextAlign = Paint.Align.Left;
            }
           
        }

        /// <summary>
        /// Splits the column height into maxRTNames rows. The extra step is the row height minus
        /// the text size. Because DrawRTName also advances by the text size, rows end up exactly
        /// one row height apart. For example, 400 px / 10 = 40, and with text size 22 the step is
        /// 18, giving baselines 40 px apart.
        /// </summary>
        public void getMaxRTNames()
        {
            float maxVal = (float)Math.Floor(rtValueSurface.Height() / maxRTNames);

            offsetAdd = maxVal - rtNameTextSize;

        }

        /// <summary>
        /// Draws one name row: the name left-aligned and the value right-aligned. It also records
        /// the row's touch rectangle, from text size plus 10 px above the baseline to 10 px below.
        /// When graphPressed is set, the value shown is read from the graph at the marker.
        /// </summary>
        public void DrawRTName(Canvas canvas, Graph graph, RealtimeDataItem rtItem, double value, float offset)
        {
            if (graphPressed)
            {
              value =  graph.GetValueAt(ShowValuesAtX);
            }
            DateTime startDate = DateTime.MinValue;
            DateTime endDate = DateTime.MaxValue;

            if (graph.coordinates.Count > 0)
            {
                startDate = graph.coordinates.FirstOrDefault().TimeStamp;
                endDate = graph.coordinates.LastOrDefault().TimeStamp;
            }

          
           // This is the same Paint object as rtNameTextPaint, so the colour, size and alignment
           // set here remain in place for the next row and for Draw.
           Paint textPaint = rtNameTextPaint;
                textPaint.Color = graph.ShowPaint.Color;
                textPaint.TextSize = rtNameTextSize;


            textPaint.TextAlign = Paint.Align.Left;

   
          
            canvas.DrawText(rtItem.Name + ": ", rtValueSurface.Left + 5, currentRTNameYPosition + offset, textPaint);

            textPaint.TextAlign = Paint.Align.Right;
            canvas.DrawText(rtItem.ToString(value) ?? "", rtValueSurface.Right - 5, currentRTNameYPosition + offset, textPaint);
            rtNames[rtItem.Index] = new RectF(rtValueSurface.Left + 5, currentRTNameYPosition + offset - rtNameTextSize - 10, rtValueSurface.Right - 5, currentRTNameYPosition + offset + 10);
            currentRTNameYPosition += rtNameTextPaint.TextSize;
        }

        private void drawRTNamesBackground(List<DrawableObject> StaticLayer)
        {
            // The corner radius is 5% of the column width.
            var border = rtValueSurface.Width() * 0.05f;
            StaticLayer.Add(new DrawableObject((canvas) =>
            {
                canvas.DrawRoundRect(rtValueSurface, border, border, rtValueBackgroundpaint);

            }));


        }
        /// <summary>
        /// Draws a square-cornered rectangle, filled or outlined, in red unless a colour is given.
        /// Optional text is fitted to half the width and centred. It uses the shared path field,
        /// and Rewind clears what the marker left in it.
        /// </summary>
        private void drawBorder(Canvas canvas, RectF rect, Color color = default(Color), bool fill = false, string text = null)
        {
            Paint borderPaint = new Paint();

            borderPaint.AntiAlias = true;
            borderPaint.Color = Color.Red;
            borderPaint.StrokeWidth = 2;
            if (fill)
            {
                borderPaint.SetStyle(Paint.Style.Fill);
            }
            else
            {
                borderPaint.SetStyle(Paint.Style.Stroke);
            }
            if (color != default(Android.Graphics.Color))
            {
                borderPaint.Color = color;
            }
            path.Rewind();
            path.AddRoundRect(rect, new float[] { 0, 0, 0, 0, 0, 0, 0, 0 }, Android.Graphics.Path.Direction.Ccw);
            canvas.DrawPath(path, borderPaint);
            path.Close();
            if (!string.IsNullOrEmpty(text))
            {
                Paint borderTextPaint = new Paint();
                borderTextPaint.AntiAlias = true;
                borderTextPaint.Color = Color.Black;
                borderTextPaint.TextAlign = Paint.Align.Center;
                borderTextPaint.TextSize = MDashStatic.DetermineMaxTextSize(text, borderTextPaint, 100, rect.Width() / 2);

                canvas.DrawText(text, rect.CenterX(), rect.CenterY(), borderTextPaint);
            }


        }




        /// <summary>
        /// Fills the button by state: connection state wins over paused or live, and the text is
        /// fitted to the button width minus 2 px.
        /// </summary>
        private void drawLiveButton(Canvas canvas)
        {
            string LiveButtonText = IsPaused ? "Paused" : "Live";

            float radius = liveButtonSurface.Height() * 0.1f;
            if (IsPaused)
            {
                FillPaint.Color = new Color(206, 88, 147);
                livebuttonTextPaint.Color = Color.White;
            }
            else
            {
                FillPaint.Color = new Color(44, 166, 44);
                livebuttonTextPaint.Color = Color.DarkGray;

            }
            if (BTComHandlerTask.conStatus != BTComHandlerTask.ConnectionStatus.CONNECTED)
            {
                LiveButtonText = "Connecting";
                FillPaint.Color = new Color(206, 206, 6);
                livebuttonTextPaint.Color = Color.DarkGray;
            }

            canvas.DrawRoundRect(liveButtonSurface, radius, radius, FillPaint);

            // The fill paint is put back to the background colour, because the static layer's
            // drawables use the same FillPaint when they run.
            FillPaint.Color = GlobalVars.DashColorSettings.DashItemBackgroundColor;
            float textSize = MDashStatic.DetermineMaxTextSize(LiveButtonText, livebuttonTextPaint, livebuttonTextPaint.TextSize, liveButtonSurface.Width() - 2);
            livebuttonTextPaint.TextSize = textSize;
            canvas.DrawText(LiveButtonText, liveButtonSurface.CenterX(), liveButtonSurface.CenterY(), livebuttonTextPaint);
            
        }

        /// <summary>
        /// Drawables read the surface fields and paints when they run, but the radius is fixed when
        /// they are queued. The overlay is queued only if live at that moment. buttontextPaint is
        /// shared by all four step buttons, so the size and colour set by the last of these methods
        /// apply to every label.
        /// </summary>
        private void drawDubbleForwardButton(List<DrawableObject> StaticLayer)
        {
            float radius = dubbleForwardSurafce.Height() * 0.1f;


            StaticLayer.Add(new DrawableObject((canvas) =>
            {
                canvas.DrawRoundRect(dubbleForwardSurafce, radius, radius, FillPaint);

            }));
            string buttonText = ">>";
            var textSize = MDashStatic.DetermineMaxTextSize(buttonText, buttontextPaint, buttontextPaint.TextSize, dubbleForwardSurafce.Width() - 2);
            buttontextPaint.TextSize = textSize;
            if (!IsPaused)
            {
                StaticLayer.Add(new DrawableObject((canvas) =>
                {
                    canvas.DrawRoundRect(dubbleForwardSurafce, radius, radius, OverlayPaint);

                }));

                buttontextPaint.Color = Color.DarkGray;
            }
            else
            {
                buttontextPaint.Color = Color.White;
            }
            StaticLayer.Add(new DrawableObject((canvas) =>
            {
                canvas.DrawText(buttonText, dubbleForwardSurafce.CenterX(), dubbleForwardSurafce.CenterY(), buttontextPaint);

            }));

        }

        /// <summary>
        /// Same scheme as the page button: a background, an overlay while live, then the label in
        /// the shared button paint.
        /// </summary>
        private void drawForwardButton(List<DrawableObject> StaticLayer)
        {

            float radius = forwardSurface.Height() * 0.1f;
            


            StaticLayer.Add(new DrawableObject((canvas) =>
            {
                canvas.DrawRoundRect(forwardSurface, radius, radius, FillPaint);

            }));
            string buttonText = ">";
            var textSize = MDashStatic.DetermineMaxTextSize(buttonText, buttontextPaint, buttontextPaint.TextSize, forwardSurface.Width() - 2);
            buttontextPaint.TextSize = textSize;
            if (!IsPaused)
            {
                StaticLayer.Add(new DrawableObject((canvas) =>
                {
                    canvas.DrawRoundRect(forwardSurface, radius, radius, OverlayPaint);

                }));

                buttontextPaint.Color = Color.DarkGray;
            }
            else
            {
                buttontextPaint.Color = Color.White;
            }
            StaticLayer.Add(new DrawableObject((canvas) =>
            {
                canvas.DrawText(buttonText, forwardSurface.CenterX(), forwardSurface.CenterY(), buttontextPaint);

            }));

        }

        /// <summary>
        /// Same scheme as the forward button, for the one-step back button.
        /// </summary>
        private void drawBackwardButton (List<DrawableObject> StaticLayer)
        {
            float radius = backwardSurface.Height() * 0.1f;
            

            StaticLayer.Add(new DrawableObject((canvas) =>
            {
                canvas.DrawRoundRect(backwardSurface, radius, radius, FillPaint);

            }));
            string buttonText = "<";
            float textSize = MDashStatic.DetermineMaxTextSize(buttonText, buttontextPaint, buttontextPaint.TextSize, backwardSurface.Width() - 2);
            buttontextPaint.TextSize = textSize;
            if (!IsPaused)
            {
                StaticLayer.Add(new DrawableObject((canvas) =>
                {
                    canvas.DrawRoundRect(backwardSurface, radius, radius, OverlayPaint);

                }));
                buttontextPaint.Color = Color.DarkGray;
            }
            else
            {
                buttontextPaint.Color = Color.White;
            }
            StaticLayer.Add(new DrawableObject((canvas) =>
            {
                canvas.DrawText(buttonText, backwardSurface.CenterX(), backwardSurface.CenterY(), buttontextPaint);

            }));
          
        }

        /// <summary>
        /// Same scheme as the other step buttons, for the page-back button.
        /// </summary>
        private void drawDubbleBackwardButton(List<DrawableObject> StaticLayer)
        {
            

            float radius = dubbleBackwardSurface.Height() * 0.1f;
            
            StaticLayer.Add(new DrawableObject((canvas) =>
            {
                canvas.DrawRoundRect(dubbleBackwardSurface, radius, radius, FillPaint);

            }));
            string buttonText = "<<";
            var textSize = MDashStatic.DetermineMaxTextSize(buttonText, buttontextPaint, buttontextPaint.TextSize, dubbleBackwardSurface.Width() - 2);
            buttontextPaint.TextSize = textSize;
            if (!IsPaused)
            {
                StaticLayer.Add(new DrawableObject((canvas) =>
                {
                    canvas.DrawRoundRect(dubbleBackwardSurface, radius, radius, OverlayPaint);

                }));
                
                    buttontextPaint.Color = Color.DarkGray;
            }
            else
            {
                buttontextPaint.Color = Color.White;
            }
            StaticLayer.Add(new DrawableObject((canvas) =>
            {
                canvas.DrawText(buttonText, dubbleBackwardSurface.CenterX(), dubbleBackwardSurface.CenterY(), buttontextPaint);

            }));

        }

        /// <summary>
        /// Labels the start and end of the first graph's visible window. The font restarts at 32
        /// each frame and is fitted to the start area width minus 10 px. The same size is used for
        /// both labels, and DrawMarker can hide either one.
        /// </summary>
        private void drawTimeStamps(Canvas canvas)
        {
            if (realtimeDataList.Count < 1)
            {
                return;
            }

            var coords = realtimeDataList.Values.FirstOrDefault().ShowCoords;
            if (coords.Count < 1)
            {
                return;
            }
            var startTimeStamp = coords.First().TimeStamp;
            var endTimeStamp = coords.Last().TimeStamp;
            var first = startTimeStamp.ToString("HH:mm:ss:fff", CultureInfo.InvariantCulture) ?? ""; ;
            var last = endTimeStamp.ToString("HH:mm:ss:fff", CultureInfo.InvariantCulture) ?? ""; ;
            timestampTextPaint.TextSize = 32;
            var testsize = MDashStatic.DetermineMaxTextSize(first, timestampTextPaint, timestampTextPaint.TextSize, starttimeRect.Width() - 10);
            timestampTextPaint.TextSize = testsize;
            float textPos = 0;
            if (showStarttime)
            {
                // Adding half the text size and subtracting 5 puts the baseline near the vertical
                // centre of the area.
                textPos = starttimeRect.CenterY() + (timestampTextPaint.TextSize / 2) - 5;
                timestampTextPaint.TextAlign = Paint.Align.Left;
                canvas.DrawText(first, starttimeRect.Left, textPos, timestampTextPaint);
            }
            if (showEndtime)
            {
                textPos = endtimeRect.CenterY() + (timestampTextPaint.TextSize / 2) - 5;
                timestampTextPaint.TextAlign = Paint.Align.Right;
                canvas.DrawText(last, endtimeRect.Right, textPos, timestampTextPaint);
            }
        }

        private void drawGraphSurface(List<DrawableObject> StaticLayer)
        {
          
            StaticLayer.Add(new DrawableObject((canvas) =>
            {
                canvas.DrawRect(graphSurfaceInner, graphSurfaceInnerPaint);

            }));





        }

        /// <summary>
        /// The corner radius is 5% of the strip height.
        /// </summary>
        private void drawTimeSurface(List<DrawableObject> StaticLayer)
        {
            var radius = timeSurface.Height() * 0.05f;

            StaticLayer.Add(new DrawableObject((canvas) =>
            {
                canvas.DrawRoundRect(timeSurface, radius, radius, FillPaint);

            }));
        }


        /// <summary>
        /// Queues the tile's unchanging parts. Later entries are painted over earlier ones, so the
        /// graph background goes first.
        /// </summary>
        public override void SetStaticDrawing(List<DrawableObject> StaticLayer)
        {

            drawGraphSurface(StaticLayer);
            drawForwardButton(StaticLayer);
            drawBackwardButton(StaticLayer);
            drawDubbleBackwardButton(StaticLayer);
            drawDubbleForwardButton(StaticLayer);
            drawRTNamesBackground(StaticLayer);
            drawTimeSurface(StaticLayer);
        }

        /// <summary>
        /// Each frame it imports the cache once, draws the button and time labels, and acts on
        /// pending button flags. It then pulls received data into the graphs, draws names and
        /// graphs, and finally draws the marker, the value lines and the value box.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            if (!Cacheimported)
            {
                ImportCachedIndexes();
            }
            var stopWatch = Stopwatch.StartNew();
            Width = canvas.Width;
            Height = canvas.Height;



            drawLiveButton(canvas);

            drawTimeStamps(canvas);






            // Any pending navigation or live/pause flag removes the value box.
            if (forwardPressed | backwardPressed | livePressed | pausedPressed | dubbleBackwardPressed | dubbleForwardPressed)
            {
                ResetInfobox();
            }

            if (pausedPressed)
            {
                foreach (var rtitem in realtimeDataList)
                {
                    rtitem.Value.IsPaused = IsPaused;
                }
                pausedPressed = false;
            }
            else if (livePressed)
            {
                foreach (var rtitem in realtimeDataList)
                {
                    rtitem.Value.IsPaused = IsPaused;
                }
                livePressed = false;
                // Going live forgets the page, so a later page skip starts from the newest page
                // again.
                page = -1;
            }
            currentRTNameYPosition = rtValueSurface.Top + rtNameTextPaint.TextSize;
            // The loops below run over this list, taken once per frame.
            var Indexes = realtimeDataList.Select((kvp, idx) => new { Index = idx, RtIndex = kvp.Key, Graph = kvp.Value }).ToList();
            if (IsPaused)
            {
                if (forwardPressed && realtimeDataList.Count > 0)
                {
                    // If the marker is on no visible point, FindIndex gives -1, and the forward
                    // step then moves the marker to index 0.
                    int markerIndex = realtimeDataList.Values.FirstOrDefault().ShowCoords.FindIndex(x => x.currentX == ShowValuesAtX);
                    if (markerIndex != realtimeDataList.Values.FirstOrDefault().ShowCoords.Count - 1)
                    {
                        ShowValuesAtX = realtimeDataList.Values.FirstOrDefault().ShowCoords[markerIndex + 1].currentX;
                        setTimeStampAtPressed();
                    }
                    forwardPressed = false;
                }
                if (backwardPressed && realtimeDataList.Count > 0)
                {
                    int markerIndex = realtimeDataList.Values.FirstOrDefault().ShowCoords.FindIndex(x => x.currentX == ShowValuesAtX);
                    if (markerIndex > 0)
                    {
                        ShowValuesAtX = realtimeDataList.Values.FirstOrDefault().ShowCoords[markerIndex - 1].currentX;
                        setTimeStampAtPressed();
                    }
                    backwardPressed = false;
                }
                if (dubbleBackwardPressed)
                {
                    PageSkip(false);
                    dubbleBackwardPressed = false;
                }
                if (dubbleForwardPressed)
                {
                    PageSkip(true);
                    dubbleForwardPressed = false;
                }
            }
            // Buffered samples are always drained and cleared, even while paused, so the buffers
            // do not keep old samples. The current reading is added only while live.
            if (BTComHandlerTask.conStatus == BTComHandlerTask.ConnectionStatus.CONNECTED && dataRecevied)
            {
                dataRecevied = false;
            
                foreach (var index in Indexes)
                {
                    if(rtDataHandler.bufferList.ContainsKey(index.RtIndex))
                    {
                        if (rtDataHandler.bufferList[index.RtIndex].Count > 0)
                        {
                           foreach (var buffered in rtDataHandler.bufferList[index.RtIndex])
                            {
                                index.Graph.AddBufferValue(buffered.Value, buffered.TimeStamp);
                            }
                        }
                        rtDataHandler.bufferList[index.RtIndex].Clear();
                    }

                   
                    RealtimeDataItem rt_item = rtDataHandler[index.RtIndex];
                    if (!IsPaused)
                        index.Graph.AddValue(rt_item, dataReceviedTimeStamp);

                }

            }
            float offset = 0;
            foreach (var index in Indexes)
            {
                try
                {
                    RealtimeDataItem rtItem = rtDataHandler[index.RtIndex];
                    double value = rtItem.Value;
                    // While paused or disconnected, the row shows the graph's last stored value
                    // instead of the handler's current one.
                    if (IsPaused |
                                  BTComHandlerTask.conStatus != BTComHandlerTask.ConnectionStatus.CONNECTED)
                    {
                        value = index.Graph.GetLastValue();
                    }

                    DrawRTName(canvas, index.Graph, rtItem, value, offset);

                    index.Graph.DrawCanvas(canvas);

                    offset = offset + offsetAdd;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }

            }
            if (IsPaused)
            {
                DrawMarker(canvas);
            }
            if (realtimeDataList.Count < 1)
            {
                var textString = "Long press to add values";



                var fontsize = MDashStatic.DetermineMaxTextSize(textString, valueTextPaint, valueTextPaint.TextSize, rtValueSurface.Width() - 2);
                valueTextPaint.TextSize = fontsize;
                valueTextPaint.Color = Color.White;
                canvas.DrawText(textString, rtValueSurface.CenterX(), rtValueSurface.CenterY(), valueTextPaint);
            }

            drawValueLines(canvas);

            drawInfobox(canvas);

            stopWatch.Stop();
            
            updateRTList();
            base.Draw(canvas);
        }

        /// <summary>
        /// Runs only while paused with a highlighted line. It draws the line's value at the marker
        /// in a box to the right of the marker, or to its left if the box would pass the plot's
        /// right edge. For example, with click y 200, size 18 and padding 5: Top is 214, Bottom is
        /// 191, and the text baseline is 206.5.
        /// </summary>
        private void drawInfobox(Canvas canvas)
        {
            if (realtimeDataList.Values.All(x => !x.Highlight))
            {
                return;
            }
            if (!IsPaused)
            {
                return;
            }
            var g = realtimeDataList.Values.FirstOrDefault(x => x.Highlight);
            rtitemInfobox = new RectF();
            var text = g.rtItem.Name + " : " + g.rtItem.ToString(g.GetValueAt(ShowValuesAtX));

            rtitemInfoboxText = text;
            rtInfoboxTextPaint.Color = g.GraphColor;


            rtInfoboxTextPaint.TextSize = 18;


            var strLen = rtInfoboxTextPaint.MeasureText(text);
            float padding = 5;
            rtitemInfobox.Left = ShowValuesAtX + padding;
            rtitemInfobox.Right = (rtitemInfobox.Left + strLen) + (padding * 2);

            rtitemInfobox.Top = lastClickY + (rtInfoboxTextPaint.TextSize / 2) + padding;

            rtitemInfobox.Bottom = rtitemInfobox.Top - rtInfoboxTextPaint.TextSize - padding;

            if (rtitemInfobox.Right > graphSurfaceInner.Right)
            {
                rtitemInfobox = new RectF();
                rtitemInfobox.Right = ShowValuesAtX - padding;
                rtitemInfobox.Left = (rtitemInfobox.Right - strLen) - (padding * 2);
                rtitemInfobox.Top = lastClickY + (rtInfoboxTextPaint.TextSize / 2) + padding;
                rtitemInfobox.Bottom = rtitemInfobox.Top - rtInfoboxTextPaint.TextSize - padding;
            }

            drawBorder(canvas, rtitemInfobox, Color.Black, true);
            drawBorder(canvas, rtitemInfobox, Color.White);
            float textPos = rtitemInfobox.CenterY() + (rtInfoboxTextPaint.TextSize / 2) - 5;
            canvas.DrawText(rtitemInfoboxText, rtitemInfobox.CenterX(), textPos, rtInfoboxTextPaint);
        }

        /// <summary>
        /// For the highlighted graph, draws seven horizontal lines at sixths of the plot height,
        /// labelled from Max down to Min. For example, Max 100 and Min 40 give steps of 10: 100,
        /// 90, down to 40. The format "#.00" shows zero as .00.
        /// </summary>
        private void drawValueLines(Canvas canvas)
        {

            var highlighted = realtimeDataList.Select(z => z.Value).FirstOrDefault(s => s.Highlight);
            if (highlighted == null)
            {
                return;
            }

            var linePoints = new List<float>();
            float marginTop = graphSurfaceInner.Height() / 6;
            double rtWidth = (highlighted.Max - highlighted.Min) / 6;
            for (int i = 0; i < 7; i++)
            {
                var currentValue = (highlighted.Max - (i * rtWidth));
                float currentPosition = i * marginTop;


                linePoints.Add(graphSurfaceInner.Left);
                linePoints.Add(graphSurfaceInner.Top + currentPosition);
                linePoints.Add(graphSurfaceInner.Right);
                linePoints.Add(graphSurfaceInner.Top + currentPosition);
                var text = currentValue.ToString("#.00") + highlighted.Unit;


                // The top label is moved below its line so it stays inside the plot. The others
                // sit half a text height above their lines.
                if (i == 0)
                {
                    currentPosition += drawValueLinesPaint.TextSize;
                }
                else
                {
                    currentPosition -= drawValueLinesPaint.TextSize / 2;
                }

                canvas.DrawText(text, graphSurfaceInner.Right - 10, graphSurfaceInner.Top + currentPosition, drawValueLinesPaint);
            }
            canvas.DrawLines(linePoints.ToArray(), drawValueLinesPaint);
        }
        public void ResetGraphs()
        {
            foreach (var index in realtimeDataList)
            {
                index.Value.ResetGraph();
            }
        }


        /// <summary>
        /// Empties the dictionary shared with realtimeDataList, so every graph disappears from the
        /// next frame. Buffers and touch rectangles are kept, and ActiveValues updates at the next
        /// updateRTList.
        /// </summary>
        public void RemoveRTValues()
        {
            previousDataList.Clear();
            IsPaused = false;
            
        }



        /// <summary>
        /// Forwards to the handler only while live.
        /// </summary>
        internal void CollectBuffer()
        {
            if (!IsPaused)
            {
                rtDataHandler.CollectBuffer();
            }
        }

        internal void StopCollectBuffer()
        {
            rtDataHandler.StopCollectBuffer();
        }

        /// <summary>
        /// Stores the size for the current orientation. It takes effect at the next Setup or
        /// ReCalculateSurface.
        /// </summary>
        internal void SetGUISize(GridSize size)
        {
            if (gridController.IsVertical)
            {
                PortraitSettings.GridSize = size;
            }
            else
            {
                LandscapeSettings.GridSize = size;
            }
        }

        internal List<int> GetDatapointSizes()
        {
            return new List<int>() { 25,50,100,150,200} ;
        }

        /// <summary>
        /// Each graph is reset before its size changes, so the old points are dropped.
        /// </summary>
        internal void SetDatapointSize(int size)
        {
            DataPointSize = size;
            IsPaused = true;
            foreach (var g in previousDataList.Values)
            {
                g.IsPaused = true;
                g.ResetGraph();
                g.Size = DataPointSize;
                g.IsPaused = false;
            }
            IsPaused = false;
        }

        internal int GetCurrentDatapointSize
        {
            get
            {
                return DataPointSize;
            }
        }

        internal GridSize GetCurrentGUISize
        {
            get
            {
                if (gridController.IsVertical)
                {
                    return PortraitSettings.GridSize;

                }
                return LandscapeSettings.GridSize;
            }
        }


        /// <summary>
        /// The name uses local time to the second, so two exports within the same second get the
        /// same name.
        /// </summary>
        public string GetFileName()
        {
            string now = DateTime.Now.ToString("yyyyMMddTHHmmss");

            return "log_" + now + ".FenleLin-log";
        }
        /// <summary>
        /// Builds the bytes first, then asks for a target. If SaveFile returns null, nothing is
        /// written and the graphs keep their data. After a successful write the graphs are reset,
        /// which clears the exported points.
        /// </summary>
        public async Task ExportToCSV()
        {

            string now = DateTime.Now.ToString("yyyyMMddTHHmmss");

            var filename = "log_" + now +".FenleLin-log";
        


            var bytes = GetByteArray();

            var file = await fp.SaveFile(filename);
            if (file != null)
            {
                // A log that could not be written is kept, and the failure goes to the caller.
                if (!await fp.WriteFile(file.Uri, bytes))
                    throw new IOException("The log could not be written");
                ResetGraphs();
            }
        }

        /// <summary>
        /// Writes one column per graph, ordered by item index and headed "Name [Index]", with one
        /// row per stored point. The row count comes from the first graph in the dictionary, and
        /// each cell is that graph's coordinate Value at the row.
        /// </summary>
        public byte[] GetByteArray()
        {
            var values = realtimeDataList.Values.Select(x => x.rtItem).OrderBy(x => x.Index).ToList();

            var lenght = realtimeDataList.Values.FirstOrDefault()?.GetValuesCount() ?? 0;
            int j;



            var csvconfig = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                Delimiter = "\t" // tab seperated
            };

            using (var memory = new MemoryStream())
            {
                using (var streamWriter = new StreamWriter(memory))
                {
                    using (var csv = new CsvHelper.CsvWriter(streamWriter, csvconfig, false))
                    {
                        for (j = 0; j < values.Count; j++)
                        {
                            var item = values[j];

                            csv.WriteField($"{item.Name} [{item.Index}]");
                        }
                        csv.NextRecord();

                        for (var i = 0; i < lenght; i++)
                        {
                            for (j = 0; j < values.Count; j++)
                            {
                                var key = values[j].Index;

                                var graph = realtimeDataList[key];

                                var coordinate = graph.coordinates[i];

                                csv.WriteField($"{coordinate.Value}");

                            }
                            csv.NextRecord();
                        }
                        csv.Flush();
                    }
                }

               // The writers are disposed before this line, which flushes them.
               // MemoryStream.ToArray still returns the contents after the stream is closed.
               return memory.ToArray();
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Orientation = Android.Content.Res.Orientation;

namespace TalreRo
{
    /// <summary>
    /// The dashboard of the old GUI: a header with the logo, the five tabs (two dashboards, log,
    /// diagnostics, settings) and the screen-lock button, above the grid of items that
    /// GUIGridController lays out, draws and takes the touches for. The parts of the items that
    /// only change with the layout are drawn once into a cached static layer.
    /// </summary>
    public class MainView : View
    {
        public Activity1 act;
        public GUIGridController gridCtrlr;
        public DrawThread thread = new DrawThread();
        public ViewSettings settings = new ViewSettings();
        public CELHandler celHandler = new CELHandler();
        public bool haveECUVersion;

        /// <summary>Frames drawn in the last second (the "Frames per second" phone value).</summary>
        public int FramesPerSecond { get; private set; }

        private const int LandscapeColumns = 17;
        private const int LandscapeRows = 8;
        private const int PortraitColumns = 10;
        private const int PortraitRows = 12;

        private List<DrawableObject> staticLayer = new List<DrawableObject>();
        private Bitmap staticBitmap;
        private int frameCount;
        private DateTime frameSecond = DateTime.Now;
        private string lastError;
        private float swipeStartX;
        private float swipeStartY;

        private Paint backgroundPaint = new Paint() { AntiAlias = true };
        private Paint tabPaint = new Paint() { AntiAlias = true };
        private Paint linePaint = new Paint() { AntiAlias = true, StrokeWidth = 3 };
        private Paint textPaint = new Paint() { AntiAlias = true };

        #region Settings and draw state
        public class ViewSettings
        {
            public bool ShowAdvancedRTData { get; set; }
        }

        /// <summary>
        /// What the drawing shares with the grid: the header's touch areas, whether the static layer
        /// must be drawn again, and the frame timer that keeps the dashboard moving.
        /// </summary>
        public class DrawThread
        {
            public const int FrameMs = 100;

            public bool IsStaticDirty = true;
            public RectF LockRectButton = new RectF();
            public RectF logoRect = new RectF();

            private Handler handler = new Handler(Looper.MainLooper);
            private bool framePending;

            public void RequestFrame(View view)
            {
                if (framePending)
                {
                    return;
                }
                framePending = true;
                handler.PostDelayed(() =>
                {
                    framePending = false;
                    view.Invalidate();
                }, FrameMs);
            }
        }
        #endregion

        public MainView(Context context, Activity1 act) : base(context)
        {
            this.act = act;
            gridCtrlr = new GUIGridController(this);

            CalcLayout(context.Resources.DisplayMetrics.WidthPixels, context.Resources.DisplayMetrics.HeightPixels);

            // Each call appends one layout, so layout n ends up at guiLayoutList[n].
            for (int i = 0; i <= 5; i++)
            {
                gridCtrlr.LoadLayoutToBuffer(i);
            }
            gridCtrlr.LoadItemLogger();
            gridCtrlr.LoadVersion();

            // The settings tab lives in act.MainLayout, which the activity makes after this view
            // (only for the old GUI).
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (act.MainLayout != null)
                {
                    gridCtrlr.SetCurrentTab(0);
                }
            });

            ApplyRotationConfig();
        }

        public void NewRTData()
        {
            Invalidate();
        }

        #region Layout
        private void CalcLayout(int width, int height)
        {
            gridCtrlr.IsVertical = height > width;
            float header = Math.Min(width, height) / 10f;

            gridCtrlr.SetScreenSize(width, height);
            gridCtrlr.CalcGridMin(header, gridCtrlr.IsVertical ? PortraitColumns : LandscapeColumns,
                gridCtrlr.IsVertical ? PortraitRows : LandscapeRows, new RectF(0, 0, width, height), header, linePaint.StrokeWidth);

            // Header: logo, five tabs, lock button.
            thread.logoRect = new RectF(0, 0, header * 2, header);
            thread.LockRectButton = new RectF(width - header, 0, width, header);
            float tabWidth = (width - header * 3) / 5f;
            gridCtrlr.tabRects.Clear();
            for (int i = 0; i < 5; i++)
            {
                gridCtrlr.tabRects.Add(new RectF(header * 2 + i * tabWidth, 0, header * 2 + (i + 1) * tabWidth, header));
            }
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            if (w <= 0 || h <= 0)
            {
                return;
            }

            bool wasVertical = gridCtrlr.IsVertical;
            CalcLayout(w, h);
            act.Orientation = gridCtrlr.IsVertical ? Orientation.Portrait : Orientation.Landscape;
            if (wasVertical != gridCtrlr.IsVertical)
            {
                act.Rotated = true;
            }

            foreach (GUIItemBase item in gridCtrlr.guiLayoutList.SelectMany(x => x))
            {
                item.RecalcRect();
            }
            if (gridCtrlr.ItemLogger.IsSetupDone)
            {
                gridCtrlr.ItemLogger.ReCalculateSurface(gridCtrlr.gridRects.GetLength(0), gridCtrlr.gridRects.GetLength(1), gridCtrlr);
            }
            if (gridCtrlr.CurrentSelectedTab <= gridCtrlr.LogtabIndex)
            {
                gridCtrlr.SetGUILayout(gridCtrlr.CurrentSelectedTab);
            }

            GUIGridController.IsStaticDirty = true;
            Invalidate();
        }

        private void ApplyRotationConfig()
        {
            switch ((RotationConfig)GlobalVars.RotationConfig)
            {
                case RotationConfig.LockLandscape:
                    act.RequestedOrientation = ScreenOrientation.Landscape;
                    break;
                case RotationConfig.LockPortrait:
                    act.RequestedOrientation = ScreenOrientation.Portrait;
                    break;
                case RotationConfig.LockReverseLandscape:
                    act.RequestedOrientation = ScreenOrientation.ReverseLandscape;
                    break;
                case RotationConfig.AnySpecificOrientation:
                    act.RequestedOrientation = ScreenOrientation.ReversePortrait;
                    break;
            }
        }
        #endregion

        #region Touch
        /// <summary>
        /// A horizontal swipe over most of a quarter of the width shows the next (right to left) or
        /// previous tab; everything else goes on to the click handling the grid subscribed to.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                swipeStartX = e.GetX();
                swipeStartY = e.GetY();
            }
            else if (e.Action == MotionEventActions.Up)
            {
                float dx = e.GetX() - swipeStartX;
                float dy = e.GetY() - swipeStartY;
                if (Math.Abs(dx) > Width / 4f && Math.Abs(dx) > Math.Abs(dy) * 2)
                {
                    gridCtrlr.DisplayNextTab(dx < 0);
                    Invalidate();
                    return true;
                }
            }
            return base.OnTouchEvent(e);
        }
        #endregion

        #region Draw
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            bool drawn = TryDraw(() => DrawFrame(canvas));
            if (thread.IsStaticDirty)
            {
                // The items gave new static steps: render them and draw the frame again over them.
                thread.IsStaticDirty = false;
                bool hadStaticLayer = staticBitmap != null;
                if (TryDraw(() => RenderStaticLayer(canvas.Width, canvas.Height)) && drawn && (hadStaticLayer || staticBitmap != null))
                {
                    drawn = TryDraw(() => DrawFrame(canvas));
                }
            }
            if (drawn)
            {
                lastError = null;
            }

            frameCount++;
            if ((DateTime.Now - frameSecond).TotalSeconds >= 1)
            {
                FramesPerSecond = frameCount;
                frameCount = 0;
                frameSecond = DateTime.Now;
            }
            thread.RequestFrame(this);
        }

        /// <summary>
        /// Runs one drawing step; a failure (an item that cannot draw) is logged once and the
        /// dashboard goes on drawing.
        /// </summary>
        private bool TryDraw(System.Action draw)
        {
            try
            {
                draw();
                return true;
            }
            catch (Exception e)
            {
                gridCtrlr.guiItemsAccess = false; // DrawGUI leaves it set when an item fails
                if (e.Message != lastError)
                {
                    lastError = e.Message;
                    act.AddLog("Draw failed: " + e.Message);
                }
                return false;
            }
        }

        private void DrawFrame(Canvas canvas)
        {
            backgroundPaint.Color = GlobalVars.DashColorSettings.DashBackgroundColor;
            canvas.DrawRect(new RectF(0, 0, canvas.Width, canvas.Height), backgroundPaint);
            if (staticBitmap != null)
            {
                canvas.DrawBitmap(staticBitmap, 0, 0, null);
            }
            DrawHeader(canvas);
            gridCtrlr.DrawGUI(canvas, staticLayer);
        }

        /// <summary>
        /// Runs the static drawing steps the items just added, lowest order first, into a new
        /// cached layer (none when there are no steps).
        /// </summary>
        private void RenderStaticLayer(int width, int height)
        {
            List<DrawableObject> steps = staticLayer.OrderBy(x => x.order).ToList();
            staticLayer.Clear();
            staticBitmap = null;
            if (steps.Count > 0 && width > 0 && height > 0)
            {
                staticBitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
                Canvas staticCanvas = new Canvas(staticBitmap);
                foreach (DrawableObject step in steps)
                {
                    step.Draw(staticCanvas);
                }
            }
        }

        private void DrawHeader(Canvas canvas)
        {
            var colors = GlobalVars.DashColorSettings;
            string[] names = { "Dash 1", "Dash 2", "Log", "Diagnostics", GlobalVars.Texts.SettingTitle };
            float header = gridCtrlr.HeaderRect.Height();

            // One text size for all tabs: the largest at which every name fits its tab.
            float textSize = header * 0.35f;
            for (int i = 0; i < gridCtrlr.tabRects.Count && i < names.Length; i++)
            {
                textSize = Math.Min(textSize, MDashStatic.DetermineMaxTextSize(names[i], textPaint, header * 0.35f, gridCtrlr.tabRects[i].Width() * 0.85f));
            }

            for (int i = 0; i < gridCtrlr.tabRects.Count && i < names.Length; i++)
            {
                RectF tab = new RectF(gridCtrlr.tabRects[i]);
                tab.Inset(header * 0.04f, header * 0.1f);
                bool selected = i == gridCtrlr.CurrentSelectedTab;

                tabPaint.Color = selected ? colors.DashItemBackgroundColor : colors.DashBackgroundColor;
                tabPaint.SetStyle(Paint.Style.Fill);
                canvas.DrawRoundRect(tab, 10, 10, tabPaint);
                tabPaint.Color = selected ? colors.DashBorderColor : Color.Gray;
                tabPaint.StrokeWidth = selected ? 3 : 1;
                tabPaint.SetStyle(Paint.Style.Stroke);
                canvas.DrawRoundRect(tab, 10, 10, tabPaint);

                textPaint.Color = selected ? colors.DashLabelColor : Color.Gray;
                textPaint.TextSize = textSize;
                canvas.DrawText(names[i], tab.CenterX() - textPaint.MeasureText(names[i]) / 2, tab.CenterY() + textPaint.TextSize / 3, textPaint);
            }

            DrawLogo(canvas, thread.logoRect, colors.DashBorderColor);
            DrawLock(canvas, thread.LockRectButton);
        }

        // A small gauge: a 270 degree arc with a needle.
        private void DrawLogo(Canvas canvas, RectF area, Color color)
        {
            float size = area.Height() * 0.7f;
            RectF dial = new RectF(area.CenterX() - size / 2, area.CenterY() - size / 2, area.CenterX() + size / 2, area.CenterY() + size / 2);
            linePaint.SetStyle(Paint.Style.Stroke);
            linePaint.Color = Color.White;
            canvas.DrawArc(dial, 135, 270, false, linePaint);
            linePaint.Color = color;
            canvas.DrawLine(dial.CenterX(), dial.CenterY(), dial.Right - size * 0.15f, dial.Top + size * 0.2f, linePaint);
        }

        // A padlock: shackle arc over a filled body.
        private void DrawLock(Canvas canvas, RectF area)
        {
            float size = area.Height() * 0.5f;
            RectF body = new RectF(area.CenterX() - size / 2, area.CenterY() - size * 0.1f, area.CenterX() + size / 2, area.CenterY() + size * 0.6f);
            RectF shackle = new RectF(body.Left + size * 0.15f, body.Top - size * 0.5f, body.Right - size * 0.15f, body.Top + size * 0.3f);
            linePaint.Color = Color.Gray;
            linePaint.SetStyle(Paint.Style.Stroke);
            canvas.DrawArc(shackle, 180, 180, false, linePaint);
            linePaint.SetStyle(Paint.Style.Fill);
            canvas.DrawRoundRect(body, 4, 4, linePaint);
        }
        #endregion
    }
}

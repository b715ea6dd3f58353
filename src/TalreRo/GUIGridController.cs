/*
 * Handles touch input and tab and layout selection for a grid of gauge items drawn on MainView,
 * and loads display, unit and connection preferences when it is constructed. HandleTouch stores
 * the raw touch coordinates and the grid cell under them in fields, and the click and drag
 * handlers read those fields later, so a touch must be recorded before a click is processed. A tab
 * index is turned into a layout number through a portrait table or a landscape table, and that
 * number selects the item list in guiLayoutList that highlighting, moving and the activeItems
 * query work on. Tab positions are counted back from the end of tabRects, and tabs up to index 1
 * count as gauge screens.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using FenleLin.Helpers;
using TalreRo.Components;

namespace TalreRo
{
    using Newtonsoft.Json;
    using Plugin.Battery;
    using Plugin.Battery.Abstractions;
    using System.Drawing;
    using System.Timers;
    using Android.Content;
    using Android.Graphics;
    using Color = Android.Graphics.Color;
    using Point = Android.Graphics.Point;

    using FFImageLoading.Drawables;
    using TalreRo.VoiceCommands;
    using TalreRo.Helpers;
    using Java.Security;
    using Android.Util;
    using Android.Content.Res;
    using Orientation = Android.Content.Res.Orientation;

    public partial class GUIGridController
    {
        /// <summary>
        /// The last three tabs are fixed, and the log, diagnostic and settings indices are counted
        /// back from the end of tabRects. For example, with 5 tab rects the log tab is 2, the
        /// diagnostic tab is 3 and the settings tab is 4.
        /// </summary>
        public int LogtabIndex { get { return tabRects.Count - 1 - 2; } }
        public int DiagnostictabIndex { get { return tabRects.Count - 1 - 1; } }
        public int SettingstabIndex { get { return tabRects.Count - 1; } }
        public int GuageScreenIndexEnd { get { return 1; } }

        /// <summary>
        /// True for tabs 0 and 1, the gauge screens. The log, diagnostic and settings tabs all lie
        /// past GuageScreenIndexEnd.
        /// </summary>
        public bool IsDisplayLayout { get { return CurrentSelectedTab <= GuageScreenIndexEnd; } }

        public int CurrentLayoutNr { get; set; }
        public int CurrentSelectedTab { get; set; }

        private int screenSizeX;
        private int screenSizeY;
        private int DefualtGauageTabIndex;

        public float pixelSize = 10;
        private Paint PaintGridMarker = new Paint();
        private Paint PaintGridMarkerFreeFill = new Paint();
        private Paint FillPaint = new Paint();
        private Paint TextPaint = new Paint();
        private Paint BorderPaint = new Paint();
        private Paint WarningFillPaint = new Paint();
        private Paint WarningTextPaint = new Paint();
        private Paint DebugTextPaint = new Paint();

        public RectF[,] gridRects;
        public bool[,] gridUsed;
        public MainView mainView;

        public bool blinkSignal = false;
        public List<RectF> tabRects = new List<RectF>();

        public bool BTWarningAlertDisplayed;
        public bool FirstConnect = true;
        /// <summary>
        /// These tables map a tab index to a layout number in guiLayoutList, with one table for
        /// portrait and one for landscape. The third entry of each is the layout used for the log
        /// tab, which activeItems reads with Last().
        /// </summary>
        private int[] portraitIndex = { 2, 3, 5 };
        private int[] landscapeIndex = { 0, 1, 4 };

        private VoiceCommandsTabManager voiceCommandsTabManager;

        public int LastLayoutNr;
        private bool displayGauges = true;
        private int lastTouchPosX;
        private int lastTouchPosY;
        /// <summary>
        /// The hit test uses the unlock button's rect. HandleTouch tests the same rect to lock the
        /// screen.
        /// </summary>
        public void OnBlockTouch(object sender, View.TouchEventArgs e)
        {
            lastTouchPosX = (int)e.Event.GetX();
            lastTouchPosY = (int)e.Event.GetY();

            if (mainView.thread.LockRectButton.Contains(lastTouchPosX, lastTouchPosY))
            {
                Activity1.act.UnlockScreen();
                Activity1.act.AddLog("Unlock pressed");
            }
        }

        /// <summary>
        /// HandleTouch updates this with the grid cell under the last touch. In move mode
        /// HandleClick uses it as the target position.
        /// </summary>
        private GridPos lastGridClickPos = new GridPos(0,0);
        private DateTime lastClick;
        private DateTime lastMove;
        private Dialog popUp;
        private RectF away = new RectF(-1000, -1000, -1000, -1000);
        private RectF tempRect = new RectF();
        private GUIItemBase LastSelectedItem;
        private bool PopupMenuOpen = false;
        private bool MoveMode = false;
        public GUIItemLogger ItemLogger = new GUIItemLogger();

        // Return to off alert
        private Components.Input ReturnToOffAfter;
        private TextView ReturnToOffAfterLabel;
        private CheckBox EnableControl;
        private TextView EnableControlLabel;

        private CheckBox EnableSymbol;
        private TextView EnableSymbolLabel;

        public RectF HeaderRect;
        private RectF _tempRect = new RectF();

        private int xUpdateGridUsedTable;
        private int yUpdateGridUsedTable;

        private int xTestIfSizeFitsInPosition;
        private int yTestIfSizeFitsInPosition;
        private GridPos testIfSizeFitsInPosition;

        private int gridAreaContainsPosX;
        private int gridAreaContainsPosY;

        private int xDrawGUI;
        private int yDrawGUI;
        private int iDrawGUI;
        private bool previousIsVertical;

        public bool guiItemsAccess = false;
        private List<string> warnStrList = new List<string>();

        private string str;
        private float textWidth;
        private string newStr;
        private float widestText;
        private float thisWidth;
        private int rectHeight;
        private int textYOffset;
        private GridPos gridPos;
        private LinearGradient linearGradient;

        public int BufferLoadGuageScreenAmount = 4;

        /// <summary>
        /// The list is indexed by layout number, meaning the values from portraitIndex or
        /// landscapeIndex, not by tab index.
        /// </summary>
        public List<List<GUIItemBase>> guiLayoutList = new List<List<GUIItemBase>>();

        public GUIGridController(MainView _mainView)
        {
            // The thread culture is set to en-GB and the decimal separator is forced to "." so
            // that numbers formatted or parsed on this thread always use a point.
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en-GB");
            Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator = ".";

            mainView = _mainView;
            mainView.LongClickable = true;
            mainView.Clickable = true;
            // The touch handler sets lastTouchPosX/Y and lastGridClickPos. The long click, click
            // and drag handlers rely on those values rather than on their own event coordinates.
            mainView.LongClick += HandleLongClick;
            mainView.Touch += HandleTouch;
            mainView.Click += HandleClick;
            mainView.Drag += HandleDrag;


            mainView.act.AddLog("Init UI Engine");

            voiceCommandsTabManager = new VoiceCommandsTabManager(mainView.act, BTComHandlerTask.SwitchHandler);

            // The System.Timers.Timer raises Elapsed on a thread-pool thread, so blinkSignal
            // toggles every 250 ms independently of the UI thread. Readers see it alternate at
            // about 2 Hz.
            System.Timers.Timer blinkTimer = new System.Timers.Timer();
            blinkTimer.Elapsed += (a, b) => { blinkSignal = !blinkSignal; };
            blinkTimer.Interval = 250;
            blinkTimer.Enabled = true;

            #region Paint
            PaintGridMarker.Color = Color.Gray;
            PaintGridMarker.SetStyle(Paint.Style.Stroke);
            PaintGridMarker.AntiAlias = true;

            PaintGridMarkerFreeFill.SetStyle(Paint.Style.Stroke);
            PaintGridMarkerFreeFill.StrokeWidth = 2;
            PaintGridMarkerFreeFill.AntiAlias = true;

            FillPaint.Color = Color.Argb(255, 40, 40, 40);
            FillPaint.AntiAlias = true;

            BorderPaint.Color = Color.Red;
            BorderPaint.SetStyle(Paint.Style.Stroke);
            BorderPaint.StrokeWidth = 4;
            BorderPaint.AntiAlias = true;

            TextPaint.Color = Color.White;
            TextPaint.AntiAlias = true;

            DebugTextPaint.Color = Color.White;
            DebugTextPaint.AntiAlias = true;

            WarningFillPaint.Color = Color.Argb(255, 40, 40, 40);
            WarningFillPaint.AntiAlias = true;

            WarningTextPaint.Color = Color.White;
            WarningTextPaint.AntiAlias = true;
            #endregion

            var prefs = mainView.act.GetSharedPreferences("GUILayout", FileCreationMode.Private);

            string saveAddress = prefs.GetString("LastMAC", "");
            bool saveCheckBox = prefs.GetBoolean("AutoConnect", false);
            bool shiftlightEnable = prefs.GetBoolean("enableShiftLight", false);
            int shiftLightRPMLimit = prefs.GetInt("shiftLightBeforeRPMlimit", 0);
            bool warningLightEnable = prefs.GetBoolean("warningLightEnable", false);

            int rotationConfig = prefs.GetInt("rotation_config", 0);

            UpdateDashColorSettings();

            Console.WriteLine("Loading saved settings to global variables.");
            GlobalVars.shiftLightEnable = shiftlightEnable;
            GlobalVars.shiftLightBeforeRPMlimit = shiftLightRPMLimit;

            GlobalVars.warningLightEnable = warningLightEnable;

            GlobalVars.RotationConfig = rotationConfig;
            FenleLin.Helpers.Units.TemperatureImperial = prefs.GetBoolean("TemperatureImperial", false);
            FenleLin.Helpers.Units.PressureImperial = prefs.GetBoolean("PressureImperial", false);
            FenleLin.Helpers.Units.PressureBar = prefs.GetBoolean("PressureBar", false);
            FenleLin.Helpers.Units.SpeedKnop = prefs.GetBoolean("SpeedKnop", false);
            FenleLin.Helpers.Units.SpeedImperial = prefs.GetBoolean("SpeedImperial", false);
            FenleLin.Helpers.Units.VolumeImperial = prefs.GetBoolean("VolumeImperial", false);
            FenleLin.Helpers.Units.DistanceImperial = prefs.GetBoolean("DistanceImperial", false);
            FenleLin.Helpers.Units.FuelConsumptionImperial = prefs.GetBoolean("FuelConsumptionImperial", false);
            FenleLin.Helpers.Units.TimeImperial = prefs.GetBoolean("TimeImperial", false);

            // && binds tighter than ||. A device is therefore queued for connection either when an
            // address is saved and auto-connect is on, or whenever the activity reports Rotated.
            // Any exception from looking up the device leaves the connection state unchanged.
            if (saveAddress != "" && saveCheckBox || mainView.act.Rotated)
            {
                try
                {
                    Activity1.act.ECUOldAlertDisplayed = false;
                    BTComHandlerTask.deviceToConnect = BTComHandlerTask.btAdapter.GetRemoteDevice(saveAddress);
                    BTComHandlerTask.OfflineMode = false;
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Reads the dash colour settings stored as JSON in the "GUILayout" preferences, using a
        /// converter for colour values. The finally block guarantees that
        /// GlobalVars.DashColorSettings is always assigned: if parsing throws or yields null,
        /// RedAndBlack is used instead.
        /// </summary>
        public void UpdateDashColorSettings()
        {
            var prefs = mainView.act.GetSharedPreferences("GUILayout", FileCreationMode.Private);
            string dashColorSettings = prefs.GetString("DashColorSettings", "");

            Settings.DashColorSettings dashSettings = null;
            try
            {
                dashSettings = JsonConvert.DeserializeObject<Settings.DashColorSettings>(dashColorSettings, new JsonSerializerSettings()
                {
                    Converters = new JsonConverter[] { new Helpers.JsonColorConverter() },
                });
            }
            catch (Exception e)
            {
                dashSettings = null;
            }
            finally
            {
                GlobalVars.DashColorSettings = dashSettings != null ? dashSettings : Settings.DashColorSettings.RedAndBlack;
            }

        }

        //SIDE BUTTON METHODS
        private int GetSpinnerIndex(Spinner spinner, string myString)
        {
            // This is a linear search that compares each item's ToString() with myString. If
            // nothing matches, the method returns 0, which cannot be told apart from a real match
            // at position 0.
            for (int index = 0; index < spinner.Count; index += 1)
            {
                if (spinner.GetItemAtPosition(index).ToString().Equals(myString))
                {
                    return index;
                }
            }

            return 0;
        }

        public bool IsVertical { get; set; }

        //Set the layout
        public bool TabChange { get; set; }
        /// <summary>
        /// The method records i as the selected tab and maps it to a layout number through the
        /// table for the current IsVertical state. For example, i = 1 gives layout 3 in portrait
        /// and layout 1 in landscape. Because each table holds three entries, i must be 0, 1 or 2,
        /// or the array lookup throws.
        /// </summary>
        public void SetGUILayout(int i)
        {
            bool rotationConfigPortraitSetting = GlobalVars.RotationConfig == (int)RotationConfig.KeepOrientation && Activity1.act.Orientation == Orientation.Portrait ||
                GlobalVars.RotationConfig == (int)RotationConfig.LockPortrait || GlobalVars.RotationConfig == (int)RotationConfig.AnySpecificOrientation;

            CurrentLayoutNr = i;
            CurrentSelectedTab = i;

            if (IsVertical)
            {
                IsVertical = true;
                CurrentLayoutNr = portraitIndex[i];
            }
            else
            {
                IsVertical = false;
                CurrentLayoutNr = landscapeIndex[i];
            }
        }


        //Current Tab
        public void SetCurrentTab(int i)
        {
            // Static content is marked for redraw on every call, even when the same tab is chosen
            // again. TabChange is only raised when the index actually differs.
            IsStaticDirty = true;

            if (CurrentSelectedTab != i) // Tab Change Detected...
            {
                TabChange = true;
            }

            Activity1.act.rtDataHandler.ResetActive();

            // The log, diagnostic and settings tabs take this branch. The voice-command tab is
            // shown only for settings. Only the log tab still maps to a layout, because it
            // displays the logger item; this also stops the logger's background buffer collection.
            if (i > GuageScreenIndexEnd)
            {
                displayGauges = false;
                CurrentSelectedTab = i;

                if (i == SettingstabIndex)
                {
                    voiceCommandsTabManager.ShowTab();
                }
                else
                {
                    voiceCommandsTabManager.HideTab();
                }

                if (i == LogtabIndex)
                {
                    ItemLogger.StopCollectBuffer();
                    displayGauges = true;
                    SetGUILayout(i);
                }
            }
            else
            {
                // Gauge tabs hide the voice-command tab. If the logger has been set up, they
                // resume collecting its buffer so history keeps building while the log tab is not
                // shown.
                voiceCommandsTabManager.HideTab();

                if (ItemLogger.IsSetupDone)
                {
                    ItemLogger.CollectBuffer();
                }
                displayGauges = true;

                SetGUILayout(i);
            }
        }

        public void DisplayNextTab(bool SwipeRight = true)
        {
            if (MoveMode) // dont switch if changing layout
            {
                return;
            }

            // Swiping cycles through tab 0 to DiagnostictabIndex only, so the settings tab is
            // reached by tapping its tab rect, not by swiping. For example, a right swipe from the
            // diagnostic tab wraps to 0, and a left swipe from tab 0 wraps to the diagnostic tab.
            int step = SwipeRight ? 1 : -1;
            int i = CurrentSelectedTab + step;
            if (i > DiagnostictabIndex)
            {
                i = 0;
            }

            if (i < 0)
            {
                i = DiagnostictabIndex;
            }
            SetCurrentTab(i);
        }

        /// <summary>
        /// The result is the distinct set of item indices to request data for. It gathers the
        /// current layout's items, the items of the log layout for the present orientation, and
        /// either the logger's cached indices (before any realtime data exists and before setup) or
        /// the keys of its realtime data. If a lookup throws, the indices gathered up to that point
        /// are returned.
        /// </summary>
        public System.Collections.Generic.List<int> activeItems
        {
            get
            {
                var activeItemsC = new System.Collections.Generic.List<int>();
                try
                {
                    foreach (var g in guiLayoutList[CurrentLayoutNr])
                    {
                        if (!activeItemsC.Contains(g.ItemIndex))
                            activeItemsC.Add(g.ItemIndex);
                    }

                    // This is the same portrait test as in SetGUILayout: keep-orientation while
                    // held in portrait, or a locked portrait or specific-orientation setting.
                    if (GlobalVars.RotationConfig == (int)RotationConfig.KeepOrientation && Activity1.act.Orientation == Orientation.Portrait ||
                GlobalVars.RotationConfig == (int)RotationConfig.LockPortrait || GlobalVars.RotationConfig == (int)RotationConfig.AnySpecificOrientation)
                    {
                        foreach (var g in guiLayoutList[portraitIndex.Last()])
                        {
                            if (!activeItemsC.Contains(g.ItemIndex))
                                activeItemsC.Add(g.ItemIndex);
                        }
                    }
                    else
                    {
                        foreach (var g in guiLayoutList[landscapeIndex.Last()])
                        {
                            if (!activeItemsC.Contains(g.ItemIndex))
                                activeItemsC.Add(g.ItemIndex);
                        }
                    }

                    if (ItemLogger.realtimeDataList.Keys.Count < 1 && !ItemLogger.IsSetupDone)
                    {
                        foreach (var g in ItemLogger.cachedIndexs)
                        {
                            if (!activeItemsC.Contains(g))
                                activeItemsC.Add(g);
                        }
                    }
                    else
                    {
                        foreach (var g in ItemLogger.realtimeDataList.Keys)
                        {
                            if (!activeItemsC.Contains(g))
                                activeItemsC.Add(g);
                        }
                    }
                }
                catch (Exception e)
                {
                }
                return activeItemsC;
            }
        }

        // HANDLE CLICKS
        private void HandleClick(object sender, EventArgs e)
        {
            // calculate tab clicked
            for (int i = 0; i < tabRects.Count; i++)
            {
                if (tabRects[i].Contains(lastTouchPosX, lastTouchPosY))
                {
                    SetCurrentTab(i);
                }
            }

            if (CurrentSelectedTab == LogtabIndex)
            {
                DateTime clickedDate = DateTime.Now;
                // On the log tab, clicks arriving within 60 ms of the previous one are ignored.
                // lastClick is updated on every log-tab click, including ignored ones, so a rapid
                // series of taps keeps being filtered.
                if ((clickedDate - lastClick).TotalMilliseconds >= 60) // noise filter
                {
                    if (ItemLogger.liveButtonSurface.Contains(lastTouchPosX, lastTouchPosY))
                    {
                        ItemLogger.LiveButtonPressed();
                    }
                    if (ItemLogger.graphSurfaceInner.Contains(lastTouchPosX, lastTouchPosY))
                    {
                        ItemLogger.GraphPressed(lastTouchPosX, lastTouchPosY, true);
                    }
                    if (ItemLogger.forwardSurface.Contains(lastTouchPosX, lastTouchPosY))
                    {
                        ItemLogger.forwardPressed = true;
                    }
                    if (ItemLogger.backwardSurface.Contains(lastTouchPosX, lastTouchPosY))
                    {
                        ItemLogger.backwardPressed = true;
                    }

                    if (ItemLogger.dubbleBackwardSurface.Contains(lastTouchPosX, lastTouchPosY))
                    {
                        ItemLogger.dubbleBackwardPressed = true;
                    }
                    if (ItemLogger.dubbleForwardSurafce.Contains(lastTouchPosX, lastTouchPosY))
                    {
                        ItemLogger.dubbleForwardPressed = true;
                    }
                    // A hit inside the realtime value area is refined to the named row that
                    // contains the point, and the graph for that key is highlighted.
                    if (ItemLogger.rtValueSurface.Contains(lastTouchPosX, lastTouchPosY))
                    {
                        foreach (var r in ItemLogger.rtNames)
                        {
                            if (r.Value.Contains(lastTouchPosX, lastTouchPosY))
                            {
                                ItemLogger.HighlightGraph(r.Key);
                            }
                        }
                    }
                }
                lastClick = clickedDate;
            }


            // A click while a popup is open closes it and clears the shading. Closing also
            // triggers the popup's DismissEvent handler.
            if (PopupMenuOpen)
            {
                PopupMenuOpen = false;
                popUp.Dismiss();
                HighlightRemove();

                mainView.Invalidate();
            }

            // In move mode the click chooses the target cell. The move is refused when the point
            // is over the logger item on the log tab, or when the item's size does not fit at
            // lastGridClickPos. Move mode always ends here, and item alpha is restored to full
            // opacity.
            if (MoveMode)
            {
                if (LastSelectedItem != null)
                {
                    bool move = true;
                    if (CurrentSelectedTab == LogtabIndex && ItemLogger.GetItemRect().Contains(lastTouchPosX, lastTouchPosY))
                    {
                        move = false;
                    }

                    if (move && TestIfSizeFitsInPosition(lastGridClickPos, LastSelectedItem.gridSize, LastSelectedItem))
                    {
                        // The position is applied before OnMove and before the layout is saved, so
                        // both see the new cell.
                        LastSelectedItem.gridPos = lastGridClickPos;
                        mainView.thread.IsStaticDirty = true;
                        LastSelectedItem.OnMove();
                        SaveLayoutFromBuffer(CurrentLayoutNr);
                    }
                }
                MoveMode = false;
                foreach (GUIItemBase current in guiLayoutList[CurrentLayoutNr])
                {
                    current.ChangeAlpha(255);
                }
                HighlightRemove();
                mainView.Invalidate();
            }
            else
            {
                LastSelectedItem = FindItemFromPosition(new Point(lastTouchPosX, lastTouchPosY));
                if (LastSelectedItem != null)
                {
                    LastSelectedItem.HandleClick();
                    mainView.Invalidate();
                }
            }
            IsStaticDirty = true;
        }

        /// <summary>
        /// A drag is treated like a plain click on whatever item lies under the last touch point.
        /// No move is performed.
        /// </summary>
        private void HandleDrag(object sender, View.DragEventArgs e)
        {
            LastSelectedItem = FindItemFromPosition(new Point(lastTouchPosX, lastTouchPosY));
            if (LastSelectedItem != null)
            {
                LastSelectedItem.HandleClick();
                mainView.Invalidate();
            }
        }


        //HANDLE TOUCH
        private void HandleTouch(object sender, View.TouchEventArgs e)
        {
            lastTouchPosX = (int)e.Event.GetX();
            lastTouchPosY = (int)e.Event.GetY();
            lastGridClickPos = FindGridPosFromPosition(new Point(lastTouchPosX, lastTouchPosY));

            if (mainView.thread.LockRectButton.Contains(lastTouchPosX, lastTouchPosY))
            {
                Activity1.act.LockScreen();
                Activity1.act.AddLog("Lock pressed");
            }

            // Leaving the event unhandled lets the view's own touch processing continue, which is
            // what produces the Click and LongClick events that use the position stored here.
            e.Handled = false;
        }

        /// <summary>
        /// Every item in the current layout is shaded except the chosen one. Passing null shades
        /// them all.
        /// </summary>
        private void HighlightItem(GUIItemBase highlightItem)
        {
            foreach (GUIItemBase current in this.guiLayoutList[this.CurrentLayoutNr])
            {
                current.Shade = true;
            }
            if (highlightItem != null)
            {
                highlightItem.Shade = false;
            }
            mainView.Invalidate();
        }

        private void HighlightRemove()
        {
            foreach (GUIItemBase current in this.guiLayoutList[this.CurrentLayoutNr])
            {
                current.Shade = false;
            }
            mainView.Invalidate();
        }

        /// <summary>
        /// The layout is wrapped in a scroll view and shown in a new Dialog that replaces the popUp
        /// reference. Dismissing the dialog by any route clears PopupMenuOpen and the item shading.
        /// </summary>
        private void CreateAndDisplayPopup(LinearLayout layout, string Title)
        {
            layout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            ScrollView scrollView = new ScrollView(mainView.act);
            scrollView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            scrollView.VerticalScrollBarEnabled = true;
            scrollView.AddView(layout);
            popUp = new Dialog(mainView.act);
            popUp.SetTitle(Title);
            popUp.SetContentView(scrollView);
            popUp.Show();

            popUp.DismissEvent += delegate
            {
                PopupMenuOpen = false;
                HighlightRemove();
                mainView.Invalidate();
            };
        }
    }
}

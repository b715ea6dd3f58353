/*
 * Hosts the dashboard's single launcher activity and wires up its helpers: the Bluetooth worker
 * task, the realtime data handler, the Wear OS message client, location tracking and an in-app log
 * overlay. OnCreate builds the shared helpers and static hooks first, asks for any missing
 * permissions in one batch, sizes fonts from the screen's physical diagonal, and then stacks the
 * main view, a touch-blocking layer and the log view in one FrameLayout. The lifecycle methods
 * restart or stop the Bluetooth task, GPS listening and the wearable connection. Location speed
 * goes into the static Speed property, which raises a flag on BTComHandlerTask. ECU data batches
 * are forwarded to the watch only while a wearable node is counted as connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Wearable;
using Android.Bluetooth;
using TalreRo.SmartWatch;
using TalreRo.VoiceCommands;
using Xamarin.Essentials;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using System.Drawing;
using TalreRo;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;
using Android.Locations;
using Plugin.Permissions;
using GlobalVars = TalreRo.GlobalVars;
using Xamarians.GPS;
using Xamarians.GPS.Droid;

using GPSServiceAndroid = Xamarians.GPS.Droid.GPSServiceAndroid;
using AndroidX.Core.Content;

namespace TalreRo
{
    [Activity(Label = "FenleLin MDash", MainLauncher = true, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@android:style/Theme.Black.NoTitleBar.Fullscreen")]
    public class Activity1 : AndroidX.Fragment.App.FragmentActivity, global::Android.Gms.Wearable.IMessageApiMessageListener, INodeApiNodeListener, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener
    {
        public bool ECUOldAlertDisplayed = true;
        public bool MultipleSameSwitchAlertDisplayed = false;
        public RealtimeDataHandler rtDataHandler = new RealtimeDataHandler();
        SWDataExchange sWDataExchange;
        Handler handler = new Handler(Looper.MainLooper); // The handler to post the gateway results to the UI thread.
        public BTComHandlerTask btComHandler;
        public GoogleApiClient GoogleApiClient { get; set; }
        public Action<IMessageEvent> OnWearableMessageReceived { get; set; }
        public event Action<int, Result, Intent> OnActResult;
        public SwitchHandler switchHandler;
        public ScreenReceiver _screenReceiver;
        static public bool OldGUI = true;
        public WarningHandler warningsHandler;
        public MainView mainView;
        public Android.Content.Res.Orientation? Orientation;
        public bool Rotated;
        public bool HaveECUVersion;
        public double EcuFWVersion;
        public bool IsSetupeDone;
        public static Android.Graphics.Bitmap SvgBitmap;

        /// <summary>
        /// Static so that location callbacks and other classes read one shared speed value without
        /// holding the activity.
        /// </summary>
        private static double _speed;
        public static double Speed
        {
            get => _speed;
            // Every assignment, even of an unchanged value, increments SpeedUpdateRate and sets
            // BTComHandlerTask.sendGPSspeed. Nothing in this class resets either one.
            set
            {
                _speed = value;
                SpeedUpdateRate++;
                BTComHandlerTask.sendGPSspeed = true;
            }
        }
        public static int SpeedUpdateRate { get; set; }
        public static int GpsSatellites;
        public static int SpeedErrorCode;
        //globale Variablen
        public static Activity1 act;


        public FrameLayout MainLayout { get; set; }
        public FrameLayout BlockingFrameLayout { get; set; }

        public TextView Logtext { get; set; }

        public ScrollView scrollView { get; set; }
        public LinearLayout LogLayout { get; set; }

        private string logText;
        /// <summary>
        /// Backing text for the log overlay. The setter trims it and raises MyTextChanged, which
        /// copies the text to Logtext on the UI thread.
        /// </summary>
        private string LogText
        {
            get => logText;
            set
            {
                if (logText != value)
                {
                    logText = value;

                    // Splits on each newline character separately. AddLog starts every entry with
                    // "\n", so each call adds one piece.
                    var split = logText.Split(Environment.NewLine.ToCharArray()).ToList();

                    // Only one piece is dropped per change. With one entry added per call, the log
                    // holds at most 256 pieces, and the oldest falls off when the 257th appears.
                    if (split.Count > 256)
                    {
                        split.RemoveAt(0);
                    }

                    logText = string.Join(Environment.NewLine, split);
                    OnMyTextChanged();
                }

            }
        }

        public bool ScrollToBottom = true;
        System.Threading.Timer timerSeconds;
        public TextToSpeechEngine SpeakEngine { get; set; }

        // Screen realted stuff
        public float ScreenHeight { get; set; }
        public float ScreenWidth { get; set; }
        public float ScreenInches { get; set; }
        public float FontSize { get; set; }

        public float TabPadding { get; set; }
        /// <summary>
        /// Scale factor relative to a 1280-pixel reference width. For example, a header 1920 pixels
        /// wide gives 1.5. It returns 0 until mainView and its header rectangle exist, so callers
        /// that multiply by it get zero-sized values during startup.
        /// </summary>
        public float CorrectPixle()
        {
            if (mainView == null || mainView.gridCtrlr.HeaderRect == null)
            {
                return 0;
            }
            return mainView.gridCtrlr.HeaderRect.Width() / 1280f;
        }

        /// <summary>
        /// Same 1280 reference, applied to a width the caller passes in. The float argument keeps
        /// the division fractional, so 640 gives 0.5.
        /// </summary>
        public float CorrectPixle(float width)
        {
            return width / 1280;
        }

        public void SaveFile(string filename)
        {
            // A null name opens no picker and does nothing.
            if (filename == null)
            {
                return;
            }
            Log.Info("test", "Saving file " + filename);
            Intent saveFileIntent = new Intent(Intent.ActionCreateDocument);
            saveFileIntent.AddCategory(Intent.CategoryOpenable);
            // The MIME type is one the app defines; the system document picker uses it together
            // with the suggested title.
            saveFileIntent.SetType("application/FenleLin-log");
            saveFileIntent.PutExtra(Intent.ExtraTitle, filename);
            // The chosen location comes back through OnActivityResult (OnActResult); a new task
            // would cancel the result at once.
            StartActivityForResult(Intent.CreateChooser(saveFileIntent, "test"), 11109);
        }

        public bool IsLocationAvailable()
        {
            if (!Plugin.Geolocator.CrossGeolocator.Current.IsGeolocationAvailable)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The order matters here. The static act and the BTComHandlerTask hooks are set before
        /// MainView is constructed, and the log views exist before the first AddLog. The permission
        /// request, screen sizing and layout follow base.OnCreate.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            // Make static reference
            act = this;

            // SwitchHandler and the UI handler are handed to BTComHandlerTask through static
            // fields. OnResume repeats this whenever it replaces the task.
            switchHandler = new SwitchHandler();
            btComHandler = new BTComHandlerTask(this);
            BTComHandlerTask.SwitchHandler = switchHandler;
            BTComHandlerTask.handler = handler;

            mainView = new MainView(this, this);

            PreventLinkerFromStrippingCommonLocalizationReferences();

            RegisterLockScreenReceiver();

            scrollView = new ScrollView(this)
            {
                LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
                Visibility = ViewStates.Visible
            };

            Logtext = new TextView(this)
            {
                LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
                Visibility = ViewStates.Visible,
            };

            scrollView.SetBackgroundColor(Android.Graphics.Color.Black);
            Logtext.SetBackgroundColor(Android.Graphics.Color.Black);

            // A long press on the log text hides the log overlay.
            Logtext.LongClick += (object o, View.LongClickEventArgs s) =>
            {
                Hidelog();
            };

            // LogText can change on any thread, so the TextView is updated only through
            // RunOnUiThread.
            MyTextChanged += (s, e) => {
                RunOnUiThread(() =>
                {
                    Logtext.Text = LogText;
                });
            };

            AddLog("Init the MDash Activity");

            scrollView.AddView(Logtext);

            base.OnCreate(bundle);
            // Only one permission request can run at a time, so the missing ones are asked for together.
            var permissions = new List<string>();
            // Only permissions that are currently denied are collected. If all are already
            // granted, no request is made.
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.Bluetooth) == Permission.Denied)
            {
                permissions.Add(Manifest.Permission.Bluetooth);
            }
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.BluetoothAdmin) == Permission.Denied)
            {
                permissions.Add(Manifest.Permission.BluetoothAdmin);
            }

            // BluetoothConnect and BluetoothScan are checked only on API level M and above.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.BluetoothConnect) == Permission.Denied)
                {
                    permissions.Add(Manifest.Permission.BluetoothConnect);
                }
                if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.BluetoothScan) == Permission.Denied)
                {
                    permissions.Add(Manifest.Permission.BluetoothScan);
                }
            }
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessCoarseLocation) == Permission.Denied)
            {
                permissions.Add(Manifest.Permission.AccessCoarseLocation);
            }
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessFineLocation) == Permission.Denied)
            {
                permissions.Add(Manifest.Permission.AccessFineLocation);
            }
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.ReadExternalStorage) == Permission.Denied)
            {
                permissions.Add(Manifest.Permission.ReadExternalStorage);
            }
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) == Permission.Denied)
            {
                permissions.Add(Manifest.Permission.WriteExternalStorage);
            }
            if (permissions.Count > 0)
            {
                // Request code 11101. The result comes back through OnRequestPermissionsResult,
                // which passes it on to the permissions plugin.
                RequestPermissions(permissions.ToArray(), 11101);
            }

            // Pixels divided by dots per inch gives inches. The next lines swap the two values so
            // that ScreenWidth always holds the longer side and ScreenHeight the shorter.
            ScreenHeight = Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Xdpi;
            ScreenWidth = Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Ydpi;
            var tmp = ScreenHeight > ScreenWidth ? ScreenHeight : ScreenWidth;
            ScreenHeight = ScreenHeight > ScreenWidth ? ScreenWidth : ScreenHeight;
            ScreenWidth = tmp;
            // Diagonal in inches. For example, 2.7 by 5.85 inches gives about 6.44, which selects
            // the middle branch: font size 22 and tab padding 15.
            ScreenInches = (float)Math.Sqrt(Math.Pow(ScreenHeight, 2) + Math.Pow(ScreenWidth, 2));
            // Smaller screens get larger fonts and tighter tab padding, and larger screens get the
            // reverse.
            if (ScreenInches < 6)
            {
                FontSize = 25f;
                TabPadding = 10;
            }
            else if (ScreenInches > 6 && ScreenInches < 8)
            {
                FontSize = 22f;
                TabPadding = 15;
            }
            else
            {
                FontSize = 18f;
                TabPadding = 20;
            }

            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, bundle);
            sWDataExchange = new SWDataExchange(this, rtDataHandler);


            Xamarin.Essentials.Platform.Init(this, bundle);

            rtDataHandler.OnECUDataRecieved += RtDataHandler_OnECUDataRecieved;
            warningsHandler = new WarningHandler(rtDataHandler);

            RequestWindowFeature(WindowFeatures.NoTitle);



            // OldGUI is static and starts as true, so this branch builds the frame-based
            // dashboard. Otherwise a separate DashoActivity is started instead.
            if (OldGUI)
            {
                MainLayout = new FrameLayout(this);

                MainLayout.AddView(mainView);

                SetContentView(MainLayout);

                // Starts out Gone. LockScreen and UnlockScreen toggle its visibility, and
                // ScreenLockEnabled reports it. Because it is added after mainView, it sits above
                // the dashboard in the FrameLayout.
                BlockingFrameLayout = new FrameLayout(this)
                {
                    LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
                    Visibility = ViewStates.Gone
                };

                BlockingFrameLayout.SetOnTouchListener(new MyTouchListener());
                // Touches on the blocking layer are also passed to the grid controller.
                BlockingFrameLayout.Touch += mainView.gridCtrlr.OnBlockTouch;

                MainLayout.AddView(BlockingFrameLayout);

                AddLog("Init");
                // Added last, so when the log is visible it lies on top of both the dashboard and
                // the blocking layer.
                MainLayout.AddView(scrollView);
            }
            else
            {
                StartActivity(typeof(Dasho.DashoActivity));
            }








            // Starts the Bluetooth worker task created at the top of OnCreate.
            btComHandler.Execute(0);


            // Only the Wearable API is requested. Connect and Disconnect are called from OnStart
            // and OnStop.
            GoogleApiClient = new GoogleApiClient.Builder(this)
                            .AddApi(WearableClass.API)
                            .AddConnectionCallbacks(this)
                            .AddOnConnectionFailedListener(this)
                            .Build();
            SpeakEngine = new TextToSpeechEngine(this);
            SpeakEngine.AfterInit += SpeakEngine_AfterInit;

            //Initilized the service, android impl
            GPSServiceAndroid.Initialize(this);

            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, bundle);

            // Asks for 10-metre accuracy and updates after at least 10 ms and 0.5 m of movement.
            // The start call is not awaited, so OnCreate goes on before listening has begun.
            Plugin.Geolocator.CrossGeolocator.Current.DesiredAccuracy = 10;
            Plugin.Geolocator.CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromMilliseconds(10), 0.5);
            Plugin.Geolocator.CrossGeolocator.Current.PositionChanged += Current_PositionChanged;
        }

        /// <summary>
        /// Each position update goes into the static Speed setter, which also flags that a GPS
        /// speed should be sent.
        /// </summary>
        private void Current_PositionChanged(object sender, Plugin.Geolocator.Abstractions.PositionEventArgs e)
        {
            Speed = e.Position.Speed;
        }

        /// <summary>
        /// Throws away the current Bluetooth task and runs a fresh one, re-wiring the static hooks
        /// for it. Any exception in this process is swallowed, so a failed restart leaves no trace.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            try
            {
                if (btComHandler != null)
                {
                    btComHandler.Cancel(true);
                }
                btComHandler = new BTComHandlerTask(this);
                BTComHandlerTask.SwitchHandler = switchHandler;
                BTComHandlerTask.handler = handler;
                btComHandler.Execute(0);
            }
            catch (Exception)
            {

            }


        }

        private void Instance_PositionError(object sender, Xamarians.GPS.PositionErrorEventArgs e)
        {

        }

        /// <summary>
        /// A missing speed is stored as 0.
        /// </summary>
        private void Instance_PositionChanged(object sender, Xamarians.GPS.PositionEventArgs e)
        {
            Speed = e.Position.Speed ?? 0;
        }

        /// <summary>
        /// ECU data is forwarded to the watch only while a wearable node is counted as connected.
        /// OnNodes and the peer callbacks keep that count.
        /// </summary>
        private void RtDataHandler_OnECUDataRecieved(List<RealtimeDataItem> items)
        {
            if (SWDataExchange.WatchConnected)
            {
                sWDataExchange.SyncRealTimeDataWithWearOS(items);
            }
        }

        private void SpeakEngine_AfterInit()
        {
            btComHandler.Execute(0);
        }

        protected override void OnPause()
        {
            base.OnPause();
            GPSService.Instance.StopListening();
        }

        /// <summary>
        /// Can be called from any thread. It posts UpdateView to the main looper 20 ms later, and
        /// each call posts its own update.
        /// </summary>
        public void NewRtData()
        {
            handler.PostDelayed(UpdateView, 20);
        }

        private void UpdateView()
        {
            if (mainView != null)
            {
                mainView.NewRTData();
            }
        }

        /// <summary>
        /// The Bluetooth task is cancelled only in the OldGUI layout. GPS listening and the
        /// wearable client are stopped every time.
        /// </summary>
        protected override async void OnStop()
        {
            if (OldGUI)
            {
                btComHandler.Cancel(true);
            }
            GPSService.Instance.StopListening();
            GoogleApiClient.Disconnect();

            base.OnStop();
        }

        /// <summary>
        /// The icons are added and loaded only after the location permission flow has finished,
        /// because both steps are awaited in sequence. Since this is async void, exceptions are not
        /// returned to the caller.
        /// </summary>
        protected async override void OnStart()
        {
            base.OnStart();
            GoogleApiClient.Connect();

            await CheckAppPermissions();

            IconLoader.AddSvgs();
            await IconLoader.LoadIcons();
        }

        /// <summary>
        /// Passes each wearable message to whoever has set OnWearableMessageReceived. With no
        /// handler set, the message is dropped.
        /// </summary>
        public void OnMessageReceived(IMessageEvent messageEvent)
        {
            if (OnWearableMessageReceived != null)
            {
                OnWearableMessageReceived(messageEvent);
            }
        }

        public void OnConnected(Bundle connectionHint)
        {
            Log.Debug("MDash", "DataApi Connected");

            // We add the listener here. If we add it in the Activity OnStart() method, Android will spawn additional instances!
            WearableClass.MessageApi.AddListener(this.GoogleApiClient, this);
            WearableClass.NodeApi.AddListener(this.GoogleApiClient, this);
            // Asks for the nodes currently connected. OnNodes then sets the count directly, and
            // the peer callbacks adjust it afterwards.
            IPendingResultExtensions.SetResultCallback<INodeApiGetConnectedNodesResult>(WearableClass.NodeApi.GetConnectedNodes(this.GoogleApiClient), OnNodes);
        }

        public void OnNodes(INodeApiGetConnectedNodesResult result)
        {
            // Replaces the node count with the actual number of connected nodes, which corrects
            // any drift from the +1 and -1 peer updates.
            SWDataExchange.ConnectedDevices = result.Nodes.Count;
            SWDataExchange.WatchConnected = SWDataExchange.ConnectedDevices > 0;
        }

        public void OnConnectionSuspended(int cause)
        {
            Log.Error("MDash", "DataApi Suspended " + cause);

            // Unregister the listener when the connection is suspended
            WearableClass.MessageApi.RemoveListener(this.GoogleApiClient, this);
            if (timerSeconds != null)
            {
                timerSeconds.Dispose();
            }

        }

        public void OnConnectionFailed(ConnectionResult result)
        {
            Log.Error("MDash", "DataApi Connection Failed " + result.ErrorMessage);
            if (timerSeconds != null)
            {
                timerSeconds.Dispose();
            }
        }

        public void OnPeerConnected(INode peer)
        {
            // Each connected or disconnected peer moves the count by one, and WatchConnected is
            // recalculated from it.
            SWDataExchange.ConnectedDevices += 1;
            SWDataExchange.WatchConnected = SWDataExchange.ConnectedDevices > 0;
        }

        public void OnPeerDisconnected(INode peer)
        {
            SWDataExchange.ConnectedDevices -= 1;
            SWDataExchange.WatchConnected = SWDataExchange.ConnectedDevices > 0;
        }

        /// <summary>
        /// Forwards every activity result, including request code 11109 from SaveFile, to
        /// subscribers of OnActResult. The base implementation is not called.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            OnActResult?.Invoke(requestCode, resultCode, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// If location is not granted, it shows a YES/NO dialog and then makes the request whatever
        /// the answer was. It checks the permission again before starting GPS, which reports every
        /// 1000 ms with a value of 5. Any failure is swallowed.
        /// </summary>
        public async Task CheckAppPermissions()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationPermission>();
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    var isUnderstood = await Show_Dialog.DisplayCustomDialog(this, "Location Permission", TalreRo.GlobalVars.Texts.LocationPermission, "YES", "NO");
                    if (isUnderstood == "YES")
                    {
                        // A YES answer only checks whether a rationale should be shown. The result
                        // of that check is not used.
                        await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse);
                    }

                    await CrossPermissions.Current.RequestPermissionAsync<LocationWhenInUsePermission>();
                    status = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationWhenInUsePermission>();
                }
                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    GPSService.Instance.StartListening(1000, 5);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Requests no permission itself. On a YES answer it opens the app's system settings page
        /// so the user can grant Bluetooth access there.
        /// </summary>
        public async Task CheckBluetoothPermissions()
        {
            // Permission for Bluetooth on Android > 12
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.BluetoothConnect) != Permission.Granted)
            {
                var isUnderstood = await Show_Dialog.DisplayCustomDialog(this, "Bluetooth Permission", TalreRo.GlobalVars.Texts.BluetoothPermisson, "YES", "NO");
                if (isUnderstood == "YES")
                {
                    Intent appsettings = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + Android.App.Application.Context.PackageName));
                    StartActivity(appsettings);

                }
            }
        }

        /// <summary>
        /// Static and reads through act. It needs OnCreate to have run in the OldGUI branch,
        /// because that is the only place where BlockingFrameLayout is created.
        /// </summary>
        public static bool ScreenLockEnabled()
        {
            if (act.BlockingFrameLayout.Visibility == ViewStates.Visible)
            {
                return true;
            }
            return false;
        }

        internal void UnlockScreen()
        {
            BlockingFrameLayout.Visibility = ViewStates.Gone;
        }

        internal void LockScreen()
        {
            BlockingFrameLayout.Visibility = ViewStates.Visible;
        }

        public event EventHandler MyTextChanged;

        protected void OnMyTextChanged()
        {
            MyTextChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds a timestamped entry such as "14:03:07.25 - text" to the overlay and to the console.
        /// It scrolls only while the log is visible, so hidden logging does no UI work.
        /// </summary>
        public void AddLog(string text)
        {
            string date = DateTime.Now.ToString("HH:mm:ss.ff ");
            string logLine = "\n" + date + " - " + text;
            LogText += logLine;
            Console.WriteLine(logLine);
            if (IsLogHidden == false)
            {
                ScrollLogToBottom();
            }
        }

        /// <summary>
        /// A log view that has not been created yet counts as hidden.
        /// </summary>
        public bool IsLogHidden
        {
            get
            {
                if (scrollView == null)
                {
                    return true;
                }
                if (scrollView.Visibility == ViewStates.Visible)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        private void ScrollLogToBottom()
        {
            if (scrollView != null && ScrollToBottom)
            {
                RunOnUiThread(new Action(() => { scrollView.FullScroll(FocusSearchDirection.Down); }));
            }
        }

        /// <summary>
        /// Resets ScrollToBottom so the next ShowLog or AddLog jumps to the newest entry. Any
        /// exception, such as one from a missing scrollView, is ignored.
        /// </summary>
        public void Hidelog()
        {
            try
            {
                ScrollToBottom = true; scrollView.Visibility = ViewStates.Gone;
            }
            catch (Exception)
            { }
        }

        public void ShowLog()
        {
            scrollView.Visibility = ViewStates.Visible;
            ScrollLogToBottom();
        }

        /// <summary>
        /// Creating each calendar type keeps the linker from removing them from the build. The
        /// objects themselves are thrown away at once.
        /// </summary>
        private static void PreventLinkerFromStrippingCommonLocalizationReferences()
        {
            //prevent linking stripping
            new System.Globalization.ChineseLunisolarCalendar();
            new System.Globalization.GregorianCalendar();
            new System.Globalization.HebrewCalendar();
            new System.Globalization.HijriCalendar();
            new System.Globalization.JapaneseCalendar();
            new System.Globalization.JapaneseLunisolarCalendar();
            new System.Globalization.JulianCalendar();
            new System.Globalization.KoreanCalendar();
            new System.Globalization.KoreanLunisolarCalendar();
            new System.Globalization.PersianCalendar();
            new System.Globalization.TaiwanCalendar();
            new System.Globalization.TaiwanLunisolarCalendar();
            new System.Globalization.ThaiBuddhistCalendar();
            new System.Globalization.UmAlQuraCalendar();
        }
        /// <summary>
        /// Registers ScreenReceiver for screen off, screen on, user unlocked and power connected
        /// broadcasts. How these broadcasts are handled lies in ScreenReceiver.
        /// </summary>
        private void RegisterLockScreenReceiver()
        {
            _screenReceiver = new ScreenReceiver();
            IntentFilter screenStateFilter = new IntentFilter();
            screenStateFilter.AddAction(Intent.ActionScreenOff);
            screenStateFilter.AddAction(Intent.ActionScreenOn);
            screenStateFilter.AddAction(Intent.ActionUserUnlocked);
            screenStateFilter.AddAction(Intent.ActionPowerConnected);
            RegisterReceiver(_screenReceiver, screenStateFilter);
        }
    }
}

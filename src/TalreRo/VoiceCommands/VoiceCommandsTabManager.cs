/*
 * Builds the settings tab that is inflated into the main activity's layout, fills it with option,
 * Bluetooth, information, unit, color and voice-command controls, and seeds them from shared
 * preferences. Three preference stores are involved: the package-named store in the prefs field
 * (voice, hotword, ghost, needle and commands), "GUILayout" (general options, units, colors,
 * logger, last device) and "GUILayout0" to "GUILayout5" (per-layout items). ShowTab runs addTab,
 * which must call getControls before the create methods, because they add views to the containers
 * that getControls looks up. Spinner and checkbox handlers only change fields or views; save
 * copies them into preferences, GlobalVars and the unit helper, then reloads the grid layouts.
 * Import and export move the same keys to and from a file, and speech text from the wearable
 * message path is matched against the stored commands.
 */
using Android.Bluetooth;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Gms.Common.Apis;
using Android.Gms.Wearable;
using Android.OS;
using Android.Runtime;
using Android.Speech.Tts;
using Android.Views;
using Android.Widget;
using FenleLin;
using TalreRo;
using TalreRo.SmartWatch;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TalreRo.VoiceCommands.Models;
using Dasho.FilePicker;
using Java.Util.Concurrent;
using Dasho.FilePicker.Abstractions;
using System.Text;
using Plugin.CurrentActivity;
using Dasho.Common;
using Xamarin.Essentials;
using TalreRo.Helpers;
using Action = TalreRo.VoiceCommands.Models.Action;
using Android.App;
using Android.Bluetooth.LE;
using static TalreRo.RealtimeDataHandler;

namespace TalreRo.VoiceCommands
{
    /// <summary>
    /// Owns the tab's views and the edited state behind them. The constructor and
    /// createInformationControls subscribe instance handlers to activity and static events, so
    /// instances stay reachable through those events.
    /// </summary>
    class VoiceCommandsTabManager : Java.Lang.Object
    {
        /// <summary>
        /// One picker instance, made in the constructor, serves both ImportBtn_Click and
        /// ExportBtn_Click.
        /// </summary>
        private FilePickerImplementation fp;

        /// <summary>
        /// loadData replaces this list with a newly deserialized one, so a reference taken earlier
        /// through Commands keeps pointing at the old, cleared list.
        /// </summary>
        private List<Models.Command> commands = new List<Models.Command>();
        public List<Models.Command> Commands { get { return this.commands; } }

        /// <summary>
        /// One second expressed in milliseconds: TimeUnit.Seconds.ToMillis(1) gives 1000.
        /// </summary>
        private static long InterActiveUpdateRateMs = TimeUnit.Seconds.ToMillis(1);

        private Activity1 mainActivity;
        private LinearLayout voiceCommandsTab;

        private CommandMismatchMessage commandMismatchMessage;
        private TextView said;
        private TextView noMatchMsg;
        private TextView MainSettingsLabel;
        private CheckBox enable;
        private CheckBox disableIfWatchConnected;
        private EditText hotWord;
        private Spinner ghostLifeTime;
        private Button saveBtn;
        private Button exportBtn;
        private Button importBtn;
        private Button addBtn;
        private Button selectGhostColorBtn;
        private Button selectRevLimitColorBtn;
        private Button hotWordVLBtn;
        private Button connectAndSaveBtn;
        /// <summary>
        /// Sizes go through the TextView.TextSize setter, which uses scaled pixels.
        /// createInformationControls also passes textSize to SetTextSize with dip units, so those
        /// labels scale differently when the font scale is not 1.
        /// </summary>
        private  float titleTextsize = 16;
        private float textSize = 13;
        private CheckBox autoConnectCheck;
        /// <summary>
        /// One adapter instance is shared by the action spinner of every command view created in
        /// addCommand and createControlsAndloadData.
        /// </summary>
        private ArrayAdapter actionsAdapter;
        /// <summary>
        /// ARGB int of the ghost color. It is replaced from "ghost_color" when the tab is built and
        /// by the picker, and written back by save.
        /// </summary>
        private int ghostColor = (int)Color.Red;

        private SentenceParser sentenceParser = new SentenceParser();
        private LinearLayout commandsContainer;
        private LinearLayout optionsContainer;
        private LinearLayout bluetoothContainer;
        private LinearLayout informationContainer;
        private LinearLayout measureSettingsContainer;
        private LinearLayout measureLeftSide;
        private LinearLayout measureRightSide;
        private LinearLayout settingsContainer;
        private LinearLayout colorSettingsContainer;
        private LinearLayout ghostContainer;
        private LinearLayout layoutContainer;
        private LinearLayout customColorSelection;
        private LinearLayout colorWrapper;
        /// <summary>
        /// The package-named store, separate from the "GUILayout" stores that most other methods
        /// open by name. It holds the voice, hotword, ghost, needle and command keys.
        /// </summary>
        private ISharedPreferences prefs;

        private SpeechRecognitionEngine speechEngine;
        private string customHotWord;
        private SwitchHandler switchHandler;
        /// <summary>
        /// Set by the learn buttons and cleared by the next speech result, which is appended to
        /// voiceLearnCurrentEditor.
        /// </summary>
        private bool voiceLearnMode;
        private EditText voiceLearnCurrentEditor;
        private System.Threading.Timer timerSeconds;

        private Button dashBackgroundColorBtn;
        private Button dashItemBackgroundColorBtn;
        private Button dashItemLabelColorBtn;
        private Button dashItemValueColorBtn;
        private Button dashBorderColorBtn;
        private Button dashNeedleColor;
        private Button dashShadowColor;

        /// <summary>
        /// Taps on the main settings label. Only the tenth tap acts, because the check is equality.
        /// The count is never reset and survives rebuilding the tab.
        /// </summary>
        private int tapCount;

        private CheckBox warningLightEnableCheck;
        private CheckBox OnConnectSweepCheck;
        private CheckBox shiftLightEnableCheck;
        private Spinner shiftLightBeforeRPMlimit;
        private Spinner RTItemNameSpin;
        private Spinner RotationConfigSpin;
        private Spinner ThemeSelectionSpinner;
        private Spinner tempMeasureSpinner;
        private Spinner pressureMeasureSpinner;
        private Spinner speedMeasureSpinner;
        private Spinner volumeMesureSpinner;
        private Spinner distanceMeasureSpinner;
        private Spinner fuelConsumptionMeasureSpinner;
        private Spinner TimeSpinner;
        private Spinner needleType;
        private TextView currentECUfw;

        /// <summary>
        /// Pending unit choices. They start false and change only in the unit spinners'
        /// ItemSelected handlers. save copies them into the unit helper, so a spinner that has not
        /// yet reported a selection contributes false.
        /// </summary>
        private bool TemperatureImperial;
        private bool PressureImperial;
        private bool PressureBar;
        private bool SpeedImperial;
        private bool SpeedKnop;
        private bool VolumeImperial;
        private bool DistanceImperial;
        private bool FuelConsumptionImperial;
        private bool TimeImperial;

        /// <summary>
        /// Rebuilt by createBluetoothControls. The first entry is the demo-mode button, whose Tag
        /// is null; device buttons carry their MAC address in Tag.
        /// </summary>
        private List<RadioButton> radioButtonList = new List<RadioButton>();
        /// <summary>
        /// Index is the lifetime in seconds, and 0 is listed as forever. save stores Index, not the
        /// spinner position, so "10 Sec" at position 6 is stored as 10.
        /// </summary>
        private List<RTNameIndexPair> ghostLifeTimeVals = new List<RTNameIndexPair>();
        /// <summary>
        /// List order is the needle spinner's position order. save and createControlsAndloadData
        /// both translate between position and NeedleType through this list.
        /// </summary>
        private List<NeedleTypeClass> needleTypes = new List<NeedleTypeClass>();


        /// <summary>
        /// prefs must be assigned before loadData, which reads the hotword and commands from it.
        /// The two lookup lists are filled here, before any getControls call binds them to
        /// spinners.
        /// </summary>
        public VoiceCommandsTabManager(Activity1 mainActivity, SwitchHandler switchHandler_)
        {
            this.mainActivity = mainActivity;
            // Opens the package-named private store used for voice, ghost and needle keys and for
            // the command JSON.
            prefs = mainActivity.ApplicationContext.GetSharedPreferences(mainActivity.PackageName, FileCreationMode.Private);

            SWDataExchange.WatchConntionStatusChanged += SWDataExchange_WatchConntionStatusChanged;

            switchHandler = switchHandler_;
            mainActivity.OnWearableMessageReceived += OnMessageReceived;

            // Taken once; each command's action spinner reuses it, so action positions are
            // identical in every command view.
            actionsAdapter = Actions.Instance.GetActionsAdapter(mainActivity);
            commandMismatchMessage = new CommandMismatchMessage(mainActivity, this);
            // Reads the stored hotword and command list; views for the commands are bound later in
            // createControlsAndloadData.
            loadData();

            // createControlsAndloadData finds the stored lifetime by matching Index, so the
            // default 3 selects "3 Sec" at position 3.
            ghostLifeTimeVals.Add(new RTNameIndexPair("0 - Forever (resettable from menu)", 0));
            ghostLifeTimeVals.Add(new RTNameIndexPair("1 Sec", 1));
            ghostLifeTimeVals.Add(new RTNameIndexPair("2 Sec", 2));
            ghostLifeTimeVals.Add(new RTNameIndexPair("3 Sec", 3));
            ghostLifeTimeVals.Add(new RTNameIndexPair("4 Sec", 4));
            ghostLifeTimeVals.Add(new RTNameIndexPair("5 Sec", 5));
            ghostLifeTimeVals.Add(new RTNameIndexPair("10 Sec", 10));
            ghostLifeTimeVals.Add(new RTNameIndexPair("15 Sec", 15));
            ghostLifeTimeVals.Add(new RTNameIndexPair("20 Sec", 20));

            fp = new FilePickerImplementation();

            // The order here fixes spinner positions: 0 Default, 1 Minimal, 2 Big.
            needleTypes.Add(new NeedleTypeClass("Default", NeedleType.Default));
            needleTypes.Add(new NeedleTypeClass("Minimal", NeedleType.Minimal));
            needleTypes.Add(new NeedleTypeClass("Big", NeedleType.Big));
        }

        private void SWDataExchange_WatchConntionStatusChanged(bool connected)
        {
            
        }

        /// <summary>
        /// Each call rebuilds the whole tab from the layout resource, discarding any unsaved edits
        /// in the previous views.
        /// </summary>
        public void ShowTab ()
        {
            addTab();
        }

        /// <summary>
        /// Hides and empties the tab; the emptied view stays in the main layout until the next
        /// addTab removes it.
        /// </summary>
        public void HideTab()
        {
            this.removeTab();
        }

        /// <summary>
        /// Adds a new command row whose phrase list starts with the given phrase.
        /// </summary>
        public void AddCommand(string phrase)
        {
            this.addCommand(phrase);
        }

        // Start private methods

        private static bool ENABLE_VOICE_ENGING = false;

        /// <summary>
        /// Replaces any earlier tab view with a newly inflated one placed below the grid header,
        /// then fills it. getControls must run first, since every later create method writes into
        /// containers it looks up. The backgrounds are set last because they need those containers.
        /// </summary>
        private void addTab()
        {

            // Also finds a tab already in the main layout by id when the field is still null, so a
            // stale view is removed before the new one is added.
            if (this.isVoiceCommandsTabExistsAndGetIt())
            {
                mainActivity.MainLayout.RemoveView(this.voiceCommandsTab);
            }

            LayoutInflater inflater = LayoutInflater.From(mainActivity);
            // Inflated without a parent, so the root's XML layout params are not applied; the
            // params built below set size and position instead.
            voiceCommandsTab = (LinearLayout)inflater.Inflate(Resource.Layout.VoiceCommandsTab, null, false);

            // The header's bottom edge truncated to int becomes the tab's top margin, e.g. a
            // bottom of 120.7 gives 120 px, so the tab starts just under the header.
            int bottom = (int)mainActivity.mainView.gridCtrlr.HeaderRect.Bottom;
  
            System.Console.WriteLine("Use RectF" + mainActivity.mainView.gridCtrlr.HeaderRect.ToShortString());

            LinearLayout.LayoutParams voiceCommandsTabLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            voiceCommandsTabLayoutParams.SetMargins(0, bottom, 0, 0);

            voiceCommandsTab.LayoutParameters = voiceCommandsTabLayoutParams;
            mainActivity.MainLayout.AddView(voiceCommandsTab);

            this.getControls();
            this.createControlsAndloadData();
            this.createOptionsControls();

            this.createBluetoothControls();

            this.createInformationControls();
            createMesuresystemControls();

            // The border color is read once here, so a theme change made by save shows on these
            // frames only after the tab is rebuilt.
            var backAndFormColor = GlobalVars.DashColorSettings.DashBorderColor;

            // Each container gets its own GradientDrawable, because a drawable keeps one set of
            // bounds and state and so cannot serve several views at once.
            GradientDrawable optionsBg = new GradientDrawable();
            optionsBg.SetColor(Color.Black);
            optionsBg.SetCornerRadius(5);
            optionsBg.SetStroke(2, backAndFormColor);

            optionsContainer.Background = optionsBg;

            GradientDrawable ghostBg = new GradientDrawable();
            ghostBg.SetColor(Color.Black);
            ghostBg.SetCornerRadius(5);
            ghostBg.SetStroke(2, backAndFormColor);

            ghostContainer.Background = ghostBg;
            
            GradientDrawable layoutBg = new GradientDrawable();
            layoutBg.SetColor(Color.Black);
            layoutBg.SetCornerRadius(5);
            layoutBg.SetStroke(2, backAndFormColor);

            layoutContainer.Background = layoutBg;

            GradientDrawable colorSettingsBg = new GradientDrawable();
            colorSettingsBg.SetColor(Color.Black);
            colorSettingsBg.SetCornerRadius(5);
            colorSettingsBg.SetStroke(2, backAndFormColor);

            colorSettingsContainer.Background = colorSettingsBg;
            

            GradientDrawable bluetoothBg = new GradientDrawable();
            bluetoothBg.SetColor(Color.Black);
            bluetoothBg.SetCornerRadius(5);
            bluetoothBg.SetStroke(2, backAndFormColor);

            bluetoothContainer.Background = bluetoothBg;

            GradientDrawable informationBg = new GradientDrawable();
            informationBg.SetColor(Color.Black);
            informationBg.SetCornerRadius(5);
            informationBg.SetStroke(2, backAndFormColor);

            informationContainer.Background = informationBg;


            GradientDrawable measureBg = new GradientDrawable();
            measureBg.SetColor(Color.Black);
            measureBg.SetCornerRadius(5);
            measureBg.SetStroke(2, backAndFormColor);

            measureSettingsContainer.Background = measureBg;
        }

        /// <summary>
        /// Does nothing before the tab has been built, because settingsContainer is null until
        /// getControls runs. Otherwise it switches the settings and color wrappers together between
        /// stacked and side-by-side.
        /// </summary>
        public void SetVerical(bool IsVertical)
        {
            if (settingsContainer == null) return;

            if (IsVertical)
            {
                settingsContainer.Orientation = Orientation.Vertical;
                colorWrapper.Orientation = Orientation.Vertical;
                return;
            }

            settingsContainer.Orientation = Orientation.Horizontal;
            colorWrapper.Orientation = Orientation.Horizontal;
        }

        /// <summary>
        /// Loads the stored unit flags into the unit helper, then builds one label and spinner per
        /// unit. Temperature, pressure and speed go on the right side; volume, distance, fuel and
        /// time go on the left. Each spinner's position encodes the flags, and its handler only
        /// updates the matching pending field.
        /// </summary>
        private void createMesuresystemControls()
        {
            // A local store named "GUILayout", shadowing the package-named prefs field; unit keys
            // live here and are written back by save.
            var prefs = Activity1.act.GetSharedPreferences("GUILayout", FileCreationMode.Private);
            voiceCommandsTab.FindViewById<TextView>(Resource.Id.mainSettingsLabel).TextSize = titleTextsize;

            // Overwrites the helper's current flags with the stored ones every time the tab is
            // built, defaulting each to false when the key is absent.
            FenleLin.Helpers.Units.TemperatureImperial = prefs.GetBoolean("TemperatureImperial", false);
            FenleLin.Helpers.Units.PressureImperial = prefs.GetBoolean("PressureImperial", false);
            FenleLin.Helpers.Units.PressureBar = prefs.GetBoolean("PressureBar", false);
            FenleLin.Helpers.Units.SpeedImperial = prefs.GetBoolean("SpeedImperial", false);
            FenleLin.Helpers.Units.SpeedKnop = prefs.GetBoolean("SpeedKnop", false);
            FenleLin.Helpers.Units.VolumeImperial = prefs.GetBoolean("VolumeImperial", false);
            FenleLin.Helpers.Units.DistanceImperial = prefs.GetBoolean("DistanceImperial", false);
            FenleLin.Helpers.Units.FuelConsumptionImperial = prefs.GetBoolean("FuelConsumptionImperial", false);
            FenleLin.Helpers.Units.TimeImperial = prefs.GetBoolean("TimeImperial", false);

            List<RTNameIndexPair> tempMeasureTmp = new List<RTNameIndexPair>() { new RTNameIndexPair("Celcius", 0), new RTNameIndexPair("Fahrenheit", 1) };
            tempMeasureSpinner = new Spinner(Activity1.act);
            tempMeasureSpinner.Prompt = "Unit for temperature";
            var tempMeasureText = new TextView(Activity1.act);
            tempMeasureText.Text = "Temperature";
            tempMeasureText.TextSize = titleTextsize;
            tempMeasureSpinner.Adapter = new ArrayAdapter<RTNameIndexPair>(Activity1.act, Android.Resource.Layout.SimpleSpinnerItem, tempMeasureTmp);
            // Position 1 means imperial (Fahrenheit) and 0 metric.
            tempMeasureSpinner.SetSelection(FenleLin.Helpers.Units.TemperatureImperial ? 1 : 0);
            tempMeasureSpinner.SetBackgroundResource(Resource.Drawable.spinner_bg);
            tempMeasureSpinner.ItemSelected += (s, o) =>
            {
                // Only the pending field changes; the unit helper and preferences are updated by
                // save.
                TemperatureImperial = (s as Spinner).SelectedItemPosition == 1;
            };

            measureRightSide.AddView(tempMeasureText);
            measureRightSide.AddView(tempMeasureSpinner);


            List<RTNameIndexPair> pressureMeasureTmp = new List<RTNameIndexPair>() { new RTNameIndexPair("kPa", 0), new RTNameIndexPair("bar", 1), new RTNameIndexPair("PSI", 2) };

            pressureMeasureSpinner = new Spinner(Activity1.act);
            pressureMeasureSpinner.Prompt = "Unit for pressure";
            var pressureTxt = new TextView(Activity1.act);
            pressureTxt.Text = "Pressure";
            pressureTxt.TextSize = titleTextsize;
            // PressureImperial wins over PressureBar, so both flags true selects position 2 (PSI);
            // both false selects 0 (kPa).
            var index = 0;
            if (FenleLin.Helpers.Units.PressureImperial)
            {
                index = 2;
            }
            else if (FenleLin.Helpers.Units.PressureBar)
            {
                index = 1;
            } else
                index = 0;

            pressureMeasureSpinner.Adapter = new ArrayAdapter<RTNameIndexPair>(Activity1.act, Android.Resource.Layout.SimpleSpinnerItem, pressureMeasureTmp);
            pressureMeasureSpinner.SetSelection(index);
            pressureMeasureSpinner.SetBackgroundResource(Resource.Drawable.spinner_bg);
            // Position 0 clears both flags, 1 sets only the bar flag, and 2 sets only the imperial
            // flag, so at most one of them is true.
            pressureMeasureSpinner.ItemSelected += (s, o) =>
            {
                PressureImperial = (s as Spinner).SelectedItemPosition == 2;
                PressureBar = (s as Spinner).SelectedItemPosition == 1;
            };

            measureRightSide.AddView(pressureTxt);
            measureRightSide.AddView(pressureMeasureSpinner);


            List<RTNameIndexPair> speedMeasureTmp = new List<RTNameIndexPair>() { new RTNameIndexPair("km/h", 0), new RTNameIndexPair("MPH", 1), new RTNameIndexPair("Knot", 2) };

            speedMeasureSpinner = new Spinner(Activity1.act);
            speedMeasureSpinner.Prompt = "Unit for speed";
            var speedText = new TextView(Activity1.act);
            speedText.Text = "Speed";
            speedText.TextSize = titleTextsize;
            // SpeedImperial wins over SpeedKnop when both are stored true, selecting position 1
            // (MPH); position 2 is knots.
            var indexSpeed = 0;
            if (FenleLin.Helpers.Units.SpeedImperial)
            {
                indexSpeed = 1;
            }
            else if (FenleLin.Helpers.Units.SpeedKnop)
            {
                indexSpeed = 2;
            }
            else
                index = 0;
            speedMeasureSpinner.Adapter = new ArrayAdapter<RTNameIndexPair>(Activity1.act, Android.Resource.Layout.SimpleSpinnerItem, speedMeasureTmp);
            speedMeasureSpinner.SetSelection(indexSpeed);
            speedMeasureSpinner.SetBackgroundResource(Resource.Drawable.spinner_bg);
            // Position 0 (km/h) clears both speed flags; 1 and 2 each set exactly one of them.
            speedMeasureSpinner.ItemSelected += (s, o) =>
            {
                SpeedImperial = (s as Spinner).SelectedItemPosition == 1;
                SpeedKnop = (s as Spinner).SelectedItemPosition == 2;
            };
            
            measureRightSide.AddView(speedText);
            measureRightSide.AddView(speedMeasureSpinner);

            List<RTNameIndexPair> volumeTmp = new List<RTNameIndexPair>() { new RTNameIndexPair("Liters/CC", 0), new RTNameIndexPair("US Gallons", 1) };

            // Full-width spinner with a 10 px right margin, as are the other left-side spinners.
            volumeMesureSpinner = new Spinner(Activity1.act)
            {
                LayoutParameters = new FrameLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent) { RightMargin = 10 }
            };

            volumeMesureSpinner.Prompt = "Unit for volume";
            volumeMesureSpinner.SetGravity(GravityFlags.Right);

            var volumeTxt = new TextView(Activity1.act);
            volumeTxt.Text = "Volume";
            volumeTxt.TextSize = titleTextsize;

            volumeMesureSpinner.Adapter = new ArrayAdapter<RTNameIndexPair>(Activity1.act, Android.Resource.Layout.SimpleSpinnerItem, volumeTmp);
            volumeMesureSpinner.SetSelection(FenleLin.Helpers.Units.VolumeImperial ? 1 : 0);
            volumeMesureSpinner.SetBackgroundResource(Resource.Drawable.spinner_bg);
            volumeMesureSpinner.ItemSelected += (s, o) =>
            {
                VolumeImperial = (s as Spinner).SelectedItemPosition == 1;
            };

            measureLeftSide.AddView(volumeTxt);
            measureLeftSide.AddView(volumeMesureSpinner);


            List<RTNameIndexPair> distanceTmp = new List<RTNameIndexPair>() { new RTNameIndexPair("Meter/KM", 0), new RTNameIndexPair("Feet/Miles", 1) };

            distanceMeasureSpinner = new Spinner(Activity1.act)
            {
                LayoutParameters = new FrameLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent) { RightMargin = 10 }
            };

            distanceMeasureSpinner.Prompt = "Unit for distance";
            var distanceTxt = new TextView(Activity1.act);
            distanceTxt.Text = "Distance";
            distanceTxt.TextSize = titleTextsize;
            distanceMeasureSpinner.Adapter = new ArrayAdapter<RTNameIndexPair>(Activity1.act, Android.Resource.Layout.SimpleSpinnerItem, distanceTmp);
            // Position 1 means feet/miles.
            distanceMeasureSpinner.SetSelection(FenleLin.Helpers.Units.DistanceImperial ? 1 : 0);
            distanceMeasureSpinner.SetBackgroundResource(Resource.Drawable.spinner_bg);
            distanceMeasureSpinner.ItemSelected += (s, o) =>
            {
                DistanceImperial = (s as Spinner).SelectedItemPosition == 1;
            };
            
            measureLeftSide.AddView(distanceTxt);
            measureLeftSide.AddView(distanceMeasureSpinner);


            List<RTNameIndexPair> fuelConsumtionTmp = new List<RTNameIndexPair>() { new RTNameIndexPair("L/100km", 0), new RTNameIndexPair("MPG", 1) };


            fuelConsumptionMeasureSpinner = new Spinner(Activity1.act)
            {
                LayoutParameters = new FrameLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent) { RightMargin = 10 }
            };
            fuelConsumptionMeasureSpinner.Prompt = "Unit for fuel consumption";

            var fuelConsumptionText = new TextView(Activity1.act);
            fuelConsumptionText.Text = "Fuel Consumption";
            fuelConsumptionText.TextSize = titleTextsize;
            fuelConsumptionMeasureSpinner.Adapter = new ArrayAdapter<RTNameIndexPair>(Activity1.act, Android.Resource.Layout.SimpleSpinnerItem, fuelConsumtionTmp);
            // Position 1 means MPG, 0 litres per 100 km.
            fuelConsumptionMeasureSpinner.SetSelection(FenleLin.Helpers.Units.FuelConsumptionImperial ? 1 : 0);
            fuelConsumptionMeasureSpinner.SetBackgroundResource(Resource.Drawable.spinner_bg);
            fuelConsumptionMeasureSpinner.ItemSelected += (s, o) =>
            {
                FuelConsumptionImperial = (s as Spinner).SelectedItemPosition == 1;
            };

         
            measureLeftSide.AddView(fuelConsumptionText);
            measureLeftSide.AddView(fuelConsumptionMeasureSpinner);


            // The two entries show the current time in each format, a 24-hour year-first style and
            // a US 12-hour style. They are rendered once, when the tab is built.
            List<RTNameIndexPair> timeTmp = new List<RTNameIndexPair>() { new RTNameIndexPair(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 0), new RTNameIndexPair(DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt"), 1) };


            TimeSpinner = new Spinner(Activity1.act)
            {
                LayoutParameters = new FrameLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent) { RightMargin = 10 }
            };
            TimeSpinner.Prompt = "Time/date mode";

            var timeText = new TextView(Activity1.act);
            timeText.Text = "Time/date mode";
            timeText.TextSize = titleTextsize;
            TimeSpinner.Adapter = new ArrayAdapter<RTNameIndexPair>(Activity1.act, Android.Resource.Layout.SimpleSpinnerItem, timeTmp);
            // Position 1 selects the 12-hour style and sets TimeImperial.
            TimeSpinner.SetSelection(FenleLin.Helpers.Units.TimeImperial ? 1 : 0);
            TimeSpinner.SetBackgroundResource(Resource.Drawable.spinner_bg);
            TimeSpinner.ItemSelected += (s, o) =>
            {
                TimeImperial = (s as Spinner).SelectedItemPosition == 1;
            };

            
            measureLeftSide.AddView(timeText);
            measureLeftSide.AddView(TimeSpinner);
        }

        /// <summary>
        /// Refreshes the firmware label when the ECU connects. A version of 0 is shown as not
        /// connected. Otherwise the version is printed with three decimals and a dot as separator,
        /// e.g. 1.25 becomes "1.250" even under a comma-decimal culture.
        /// </summary>
        void OnEcuConnect(object sender, EventArgs e)
        {
            if (Activity1.act.EcuFWVersion == 0)
            {
                currentECUfw.Text = "Current ECU firmware: Not connected";
            }
            else
            {
                currentECUfw.Text = "Current ECU firmware: " + Activity1.act.EcuFWVersion.ToString("0.000").Replace(',', '.');
            }

            return;
        }

        /// <summary>
        /// Fills the information section with version labels and a changelog link, and keeps the
        /// firmware label current through the static connect event.
        /// </summary>
        private void createInformationControls()
        {
            var infoTitleText = (TextView)voiceCommandsTab.FindViewById(Resource.Id.informationText);
            infoTitleText.Text = "MDash information";
            infoTitleText.TextSize = titleTextsize;

            var mdashVersionText = new TextView(Activity1.act);
            // Commas become dots so the version reads the same under every culture.
            mdashVersionText.Text = "MDash Version: " + GlobalVars.MDashVersionOnGooglePlay.ToString().Replace(',', '.');
            mdashVersionText.SetTextSize(Android.Util.ComplexUnitType.Dip, textSize);

            currentECUfw = new TextView(Activity1.act);

            // Removing before adding keeps a single subscription when the tab is rebuilt; the
            // handler then writes to the newest currentECUfw label.
            BTComHandlerTask.OnEcuConnect -= OnEcuConnect;
            BTComHandlerTask.OnEcuConnect += OnEcuConnect;


            if (Activity1.act.EcuFWVersion == 0)
            {
                currentECUfw.Text = "Current ECU firmware: Not connected";
            }
            else
            {
                currentECUfw.Text = "Current ECU firmware: " + Activity1.act.EcuFWVersion.ToString("0.000").Replace(',', '.');
            }

            currentECUfw.TextSize = textSize;

            var reqEcuFwVersion = new TextView(Activity1.act);
            // Same three-decimal, dot-separated format as the current version, so the two lines
            // can be compared directly.
            reqEcuFwVersion.Text = "Required ECU firmware: " + GlobalVars.RequiredECUFirmware.ToString("0.000").Replace(',', '.');
            reqEcuFwVersion.TextSize = textSize;

            var changelogLink = new TextView(Activity1.act);
            changelogLink.Gravity = GravityFlags.Right;
            changelogLink.Text = "Show changelog";
            // Only raises a global flag; the changelog is shown wherever that flag is read.
            changelogLink.Click += (a, b) =>
            {
                GlobalVars.ShowChangelog = true;
            };
            changelogLink.SetTextSize(Android.Util.ComplexUnitType.Dip, textSize);

            changelogLink.Click += (a, b) =>
            {
                GlobalVars.ShowChangelog = true;
            };



            informationContainer.AddView(mdashVersionText);
            informationContainer.AddView(reqEcuFwVersion);
            informationContainer.AddView(currentECUfw);
            informationContainer.AddView(changelogLink);

        }

        /// <summary>
        /// Builds the target-device radio group: a demo-mode button followed by bonded devices
        /// whose name contains the marker string checked below. The stored last MAC chooses the
        /// checked button and the stored auto-connect flag sets the checkbox.
        /// </summary>
        private void createBluetoothControls()
        {
            List<BluetoothDevice> pairedDevices = new List<BluetoothDevice>();

            var btTitleText = (TextView)voiceCommandsTab.FindViewById(Resource.Id.bluetoothText);
            btTitleText.TextSize = titleTextsize;
            #region BT check
            // Without an adapter, or with it switched off, pairedDevices stays empty and only demo
            // mode is offered.
            if (BTComHandlerTask.btAdapter == null)
            {
                Toast.MakeText(Activity1.act, "Error: Device does not support Bluetooth!", ToastLength.Long).Show();
            }
            else
            {
                if (!BTComHandlerTask.btAdapter.IsEnabled)
                {
                    // Asks the user to turn Bluetooth on, with request code 123. The list is not
                    // refreshed here, so devices appear only after the tab is rebuilt.
                    Intent enableBT = new Intent(BluetoothAdapter.ActionRequestEnable);
                    Activity1.act.StartActivityForResult(enableBT, 123);
                }
                else
                {
                    try
                    {
                        // BondedDevices is the set already paired in system settings; any
                        // exception leaves the list empty.
                        pairedDevices.AddRange(BTComHandlerTask.btAdapter.BondedDevices);
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine("Could not add bluetooth device to list");
                    }

                }
            }

            #endregion

            var guiLayoutPrefs = Activity1.act.GetSharedPreferences("GUILayout", FileCreationMode.Private);

            var lastMac = guiLayoutPrefs.GetString("LastMAC", "");

            var autoconnect = guiLayoutPrefs.GetBoolean("AutoConnect", false);

            var settingsTitle = new TextView(Activity1.act);
            settingsTitle.Text = GlobalVars.Texts.TargetECU;
            settingsTitle.TextSize = textSize;

            RadioGroup group = new RadioGroup(Activity1.act);

            radioButtonList = new List<RadioButton>();

            // Checked by default so a selection exists even when no device matches the stored MAC.
            // A device button checked later in the same group takes the selection.
            RadioButton demoModeButton = new RadioButton(Activity1.act);

            demoModeButton.Text = "Demo mode";

            group.AddView(demoModeButton);

            radioButtonList.Add(demoModeButton);

            demoModeButton.Checked = true;

            demoModeButton.TextSize = textSize;

            foreach (BluetoothDevice dev in pairedDevices)
            {

                // Only paired devices whose name contains this marker become choices; devices
                // without a name are skipped.
                if (dev.Name != null && dev.Name.Contains("FenleLin"))
                {
                    var serviceStr = "";

                    RadioButton deviceButton = new RadioButton(Activity1.act);
                    deviceButton.TextSize = textSize;

                    // The firmware warning applies only when a version above 1 is known and the
                    // device is the last one used. For example, a version of 1.2 against a
                    // required 1.3 turns that entry red and appends the upgrade note.
                    if (Activity1.act.EcuFWVersion > 1)
                    {
                        if (Activity1.act.EcuFWVersion < GlobalVars.RequiredECUFirmware && dev.Address == lastMac)
                        {
                            serviceStr = " (to old fw (" + Activity1.act.EcuFWVersion.ToString().Replace(',', '.') + "), upgrade ECU!)";
                            deviceButton.SetTextColor(Color.Red);
                        }
                        else
                        {
                            deviceButton.SetTextColor(Color.White);
                        }
                    }

                    // The first underscore and any others become " serial:", e.g. a name "X_123"
                    // is shown as "X serial:123".
                    deviceButton.Text = dev.Name.Replace("_", " serial:") + serviceStr;
                    // ConnectAndSaveBtn_Click reads this MAC back to choose the device to connect.
                    deviceButton.Tag = dev.Address;
                    group.AddView(deviceButton);
                    radioButtonList.Add(deviceButton);

                    if (dev.Address == lastMac)
                    {
                        // Restores the last used device as the selection.
                        deviceButton.Checked = true;
                    }
                }
            }



            autoConnectCheck = new CheckBox(Activity1.act);
            autoConnectCheck.Text = GlobalVars.Texts.ConnectStartup;
            autoConnectCheck.TextSize = textSize;
            autoConnectCheck.Checked = autoconnect;

            // Each view is inserted at position 1, pushing the previous one down, so the final
            // order after the existing first child is title, radio group, auto-connect checkbox.
            bluetoothContainer.AddView(autoConnectCheck, 1);
            bluetoothContainer.AddView(group, 1);
            bluetoothContainer.AddView(settingsTitle, 1);
        }

        /// <summary>
        /// Reads the general options from "GUILayout", pushes them into GlobalVars right away
        /// (before any save), and adds checkboxes and spinners for sweep, warning light, shift
        /// light and rotation.
        /// </summary>
        private void createOptionsControls()
        {
            var guiLayoutPrefs = Activity1.act.GetSharedPreferences("GUILayout", FileCreationMode.Private);
            var layoutSettingsTitle = (TextView)voiceCommandsTab.FindViewById(Resource.Id.mainSettingsLabel);
            layoutSettingsTitle.TextSize = titleTextsize;

            var shiftlightEnable = guiLayoutPrefs.GetBoolean("enableShiftLight", false);
            var onConnectSweep = guiLayoutPrefs.GetBoolean("OnConnectSweep", false);
            var shiftlightValue = guiLayoutPrefs.GetInt("shiftLightBeforeRPMlimit", 0);
            var warningLightEnable = guiLayoutPrefs.GetBoolean("warningLightEnable", false);
            var tempUS = guiLayoutPrefs.GetBoolean("USUnits", false);
            var tempUK = guiLayoutPrefs.GetBoolean("UKUnits", false);
            int currrotationConfig = guiLayoutPrefs.GetInt("rotation_config", 0);

            var itemGeneralLanguage = guiLayoutPrefs.GetInt("language", 0);

            // The global values follow the stored ones as soon as the tab is built, even if the
            // user never saves.
            GlobalVars.shiftLightEnable = shiftlightEnable;
            GlobalVars.shiftLightBeforeRPMlimit = shiftlightValue;
            GlobalVars.warningLightEnable = warningLightEnable;
            GlobalVars.RotationConfig = currrotationConfig;

            OnConnectSweepCheck = new CheckBox(Activity1.act);
            OnConnectSweepCheck.Text = GlobalVars.Texts.EnableOnSweepConnect;
            OnConnectSweepCheck.Checked = onConnectSweep;
            OnConnectSweepCheck.TextSize = textSize;
            optionsContainer.AddView(OnConnectSweepCheck);

            warningLightEnableCheck = new CheckBox(Activity1.act);
            warningLightEnableCheck.Text = GlobalVars.Texts.EnableFlashWarning;
            warningLightEnableCheck.Checked = warningLightEnable;
            warningLightEnableCheck.TextSize = textSize;
            optionsContainer.AddView(warningLightEnableCheck);
        

            shiftLightEnableCheck = new CheckBox(Activity1.act);
            shiftLightEnableCheck.Text = GlobalVars.Texts.EnableShiftlight;
            shiftLightEnableCheck.Checked = shiftlightEnable;
            shiftLightEnableCheck.TextSize = textSize;
            optionsContainer.AddView(shiftLightEnableCheck);     

            shiftLightBeforeRPMlimit = new Spinner(Activity1.act);
            List<int> sfDataTmp = new List<int>();
            var value = 0;

            // Offsets from 0 to 1500 in steps of 100, giving 16 entries.
            while (value <= 1500)
            {
                sfDataTmp.Add(value);
                value = value + 100;
            }

            TextView shiftLightBeforeRPMlimitTitle = new TextView(Activity1.act);
            shiftLightBeforeRPMlimitTitle.Text = GlobalVars.Texts.BeforeRevlimitTitle;
            shiftLightBeforeRPMlimitTitle.TextSize = textSize;
            optionsContainer.AddView(shiftLightBeforeRPMlimitTitle);
            // Items are the RPM offsets themselves, so save reads SelectedItem as the value, not
            // the position.
            shiftLightBeforeRPMlimit.Adapter = new ArrayAdapter(Activity1.act, Android.Resource.Layout.SimpleSpinnerItem, sfDataTmp);

            shiftLightBeforeRPMlimit.SetBackgroundResource(Resource.Drawable.spinner_bg);
            shiftLightBeforeRPMlimit.Prompt = GlobalVars.Texts.BeforeRevlimitText;

            // A stored 0 keeps position 0, which is already the 0 entry. A value missing from the
            // list, such as 250, also falls back to position 0 through GetSpinnerIndex.
            if (shiftlightValue > 0)
                shiftLightBeforeRPMlimit.SetSelection(GetSpinnerIndex(shiftLightBeforeRPMlimit, shiftlightValue.ToString()));

            optionsContainer.AddView(shiftLightBeforeRPMlimit);



  
            // Spinner positions 0 to 4 are stored as "rotation_config", and save compares them
            // with RotationConfig values.
            List<RTNameIndexPair> rotationConfigTmp = new List<RTNameIndexPair>();

            RotationConfigSpin = new Spinner(Activity1.act);
            rotationConfigTmp.Add(new RTNameIndexPair("Auto", 0));
            rotationConfigTmp.Add(new RTNameIndexPair("Landscape", 1));
            rotationConfigTmp.Add(new RTNameIndexPair("Portrait", 2));
            rotationConfigTmp.Add(new RTNameIndexPair("Reverse Landscape", 3));
            rotationConfigTmp.Add(new RTNameIndexPair("Reverse Portrait", 4));

            RotationConfigSpin.Adapter = new ArrayAdapter<RTNameIndexPair>(Activity1.act, Android.Resource.Layout.SimpleSpinnerItem, rotationConfigTmp);

            RotationConfigSpin.SetBackgroundResource(Resource.Drawable.spinner_bg);
            RotationConfigSpin.Prompt = GlobalVars.Texts.PreferredRotationText;
            // The stored value is used directly as a position, so it must lie between 0 and 4.
            RotationConfigSpin.SetSelection(currrotationConfig);

            // The title variable is reused for the rotation heading; the earlier label is already
            // in the container.
            shiftLightBeforeRPMlimitTitle = new TextView(Activity1.act);
            shiftLightBeforeRPMlimitTitle.Text = GlobalVars.Texts.PreferredRotationTitle;
            shiftLightBeforeRPMlimitTitle.TextSize = textSize;
            optionsContainer.AddView(shiftLightBeforeRPMlimitTitle);
           
            optionsContainer.AddView(RotationConfigSpin);

        }

        /// <summary>
        /// Linear search comparing each item's ToString with the text. Returns the first match, or
        /// 0 when nothing matches, so an unknown value selects the first entry.
        /// </summary>
        private int GetSpinnerIndex(Spinner spinner, string myString)
        {

            for (int i = 0; i < spinner.Count; i++)
            {
                if (spinner.GetItemAtPosition(i).ToString().Equals(myString))
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Makes the tab invisible and drops its children; addTab later removes and replaces the
        /// emptied view.
        /// </summary>
        private void removeTab()
        {
            if (isVoiceCommandsTabExistsAndGetIt())
            {
                this.voiceCommandsTab.Visibility = ViewStates.Invisible;
                voiceCommandsTab.RemoveAllViews();
            }
        }

        /// <summary>
        /// Resolves the tab lazily by id in the main layout and reports whether one is available.
        /// </summary>
        private bool isVoiceCommandsTabExistsAndGetIt()
        {
            if(this.voiceCommandsTab == null)
            {
                this.voiceCommandsTab = this.mainActivity.MainLayout.FindViewById<LinearLayout>(Resource.Id.voiceCommandsTab);
            }

            return this.voiceCommandsTab != null;
        }

        /// <summary>
        /// Looks up the freshly inflated tab's views and wires their handlers. Because addTab
        /// inflates a new tab every time, each handler is attached to new button instances and not
        /// stacked on old ones.
        /// </summary>
        private void getControls()
        {
            //add click counter
            MainSettingsLabel = voiceCommandsTab.FindViewById<TextView>(Resource.Id.mainSettingsLabel);
            // A hidden switch: the tenth tap changes the static GUI flag and recreates the
            // activity so the other interface is built.
            MainSettingsLabel.Click += (sender, e) =>
            {
                tapCount++;

                if (tapCount == 10)
                {
                    Toast.MakeText(Activity1.act, "Switching to new GUI", ToastLength.Short).Show();
                    Activity1.OldGUI = false;
                    Activity1.act.Recreate();
                }
            };

            said = (TextView)voiceCommandsTab.FindViewById(Resource.Id.said);
            noMatchMsg = (TextView)voiceCommandsTab.FindViewById(Resource.Id.noMatchMsg);

            enable = (CheckBox)voiceCommandsTab.FindViewById(Resource.Id.enable);
            disableIfWatchConnected = (CheckBox)voiceCommandsTab.FindViewById(Resource.Id.disableIfWatchConnected);
            hotWord = (EditText)voiceCommandsTab.FindViewById(Resource.Id.hotWord);
            ghostLifeTime = (Spinner)voiceCommandsTab.FindViewById(Resource.Id.ghostLifeTime);
            // The non-generic adapter shows each pair's ToString, and positions match
            // ghostLifeTimeVals order.
            ghostLifeTime.Adapter = new ArrayAdapter(Activity1.act, Android.Resource.Layout.SimpleSpinnerItem, ghostLifeTimeVals);
            ghostLifeTime.SetBackgroundResource(Resource.Drawable.spinner_bg);
            ghostLifeTime.Prompt = "Ghost life time";

            needleType = (Spinner)voiceCommandsTab.FindViewById(Resource.Id.needleType);
            // Positions match needleTypes order, which save relies on when it indexes that list.
            needleType.Adapter = new ArrayAdapter(Activity1.act, Android.Resource.Layout.SimpleSpinnerItem, needleTypes);
            needleType.SetBackgroundResource(Resource.Drawable.spinner_bg);
            needleType.Prompt = "Needle type";

            // Container for the command rows; createControlsAndloadData and addCommand add rows to
            // it.
            commandsContainer = (LinearLayout)voiceCommandsTab.FindViewById(Resource.Id.voiceCommandsCommandsContainer);
            optionsContainer = (LinearLayout)voiceCommandsTab.FindViewById(Resource.Id.voiceCommandsOptionsContainer);

            bluetoothContainer = (LinearLayout)voiceCommandsTab.FindViewById(Resource.Id.btTabBt);

            informationContainer = (LinearLayout)voiceCommandsTab.FindViewById(Resource.Id.infoTabInfo);

            colorWrapper = (LinearLayout)voiceCommandsTab.FindViewById(Resource.Id.voiceCommandsColorContainer);

            settingsContainer = (LinearLayout)voiceCommandsTab.FindViewById(Resource.Id.settingsContainer);
            layoutContainer = (LinearLayout)voiceCommandsTab.FindViewById(Resource.Id.layottab);
            ghostContainer = (LinearLayout)voiceCommandsTab.FindViewById(Resource.Id.categoryGhost);

            saveBtn = (Button)voiceCommandsTab.FindViewById(Resource.Id.saveBtn);
            exportBtn = (Button)voiceCommandsTab.FindViewById(Resource.Id.exportBtn);
            importBtn = (Button)voiceCommandsTab.FindViewById(Resource.Id.importBtn);
            addBtn = (Button)voiceCommandsTab.FindViewById(Resource.Id.addBtn);
            selectGhostColorBtn = (Button)voiceCommandsTab.FindViewById(Resource.Id.selectGhostColorBtn);
            selectRevLimitColorBtn = (Button)voiceCommandsTab.FindViewById(Resource.Id.selectRevLimitColorBtn);

            saveBtn.Click += SaveBtn_Click;
            exportBtn.Click += ExportBtn_Click;
            importBtn.Click += ImportBtn_Click;
            addBtn.Click += AddBtn_Click;

            hotWordVLBtn = (Button)voiceCommandsTab.FindViewById(Resource.Id.hotWordVLBtn);
            hotWordVLBtn = (Button)voiceCommandsTab.FindViewById(Resource.Id.hotWordVLBtn);
            hotWordVLBtn.Click += HotWordVLBtn_Click;
            selectGhostColorBtn.Click += SelectGhostColorBtn_Click;

            colorSettingsContainer = (LinearLayout)voiceCommandsTab.FindViewById(Resource.Id.colorSettings);

            measureSettingsContainer = (LinearLayout)voiceCommandsTab.FindViewById(Resource.Id.measureSettings);
            measureLeftSide = (LinearLayout)voiceCommandsTab.FindViewById(Resource.Id.measureLeftSide);
            measureRightSide = (LinearLayout)voiceCommandsTab.FindViewById(Resource.Id.measureRightSide);
            customColorSelection = (LinearLayout)voiceCommandsTab.FindViewById(Resource.Id.customColorSelection);

            dashBackgroundColorBtn = (Button)voiceCommandsTab.FindViewById(Resource.Id.dashBackgroundColorBtn);
            dashItemBackgroundColorBtn = (Button)voiceCommandsTab.FindViewById(Resource.Id.dashItemBackgroundColorBtn);
            dashItemLabelColorBtn = (Button)voiceCommandsTab.FindViewById(Resource.Id.dashItemLabelColorBtn);
            dashItemValueColorBtn = (Button)voiceCommandsTab.FindViewById(Resource.Id.dashItemValueColorBtn);
            dashBorderColorBtn = (Button)voiceCommandsTab.FindViewById(Resource.Id.dashBorderColorBtn);
            dashNeedleColor = (Button)voiceCommandsTab.FindViewById(Resource.Id.dashNeedleColor);
            dashShadowColor = (Button)voiceCommandsTab.FindViewById(Resource.Id.dashShadowColor);

            connectAndSaveBtn = (Button)voiceCommandsTab.FindViewById(Resource.Id.connectAndSaveBtn);

            connectAndSaveBtn.Text = GlobalVars.Texts.SaveAndConnectButton;

            // One handler serves every dash color button; it colors whichever button raised the
            // click.
            dashBackgroundColorBtn.Click += ShowColorPicker_Click;
            dashItemBackgroundColorBtn.Click += ShowColorPicker_Click;
            dashItemLabelColorBtn.Click += ShowColorPicker_Click;
            dashItemValueColorBtn.Click += ShowColorPicker_Click;
            dashBorderColorBtn.Click += ShowColorPicker_Click;
            dashNeedleColor.Click += ShowColorPicker_Click;
            selectRevLimitColorBtn.Click += ShowColorPicker_Click;
            dashShadowColor.Click += ShowColorPicker_Click;
            connectAndSaveBtn.Click += ConnectAndSaveBtn_Click;

        }

        /// <summary>
        /// Saves everything, then applies the checked radio button. A null Tag (demo mode) switches
        /// to offline mode; a MAC selects that remote device. LastMAC and AutoConnect are written
        /// only for the first checked button; with none checked nothing is stored.
        /// </summary>
        private void ConnectAndSaveBtn_Click(object sender, EventArgs e)
        {
            this.save();

            // Cleared so the outdated-ECU alert can be shown again for the next connection.
            Activity1.act.ECUOldAlertDisplayed = false;

            ISharedPreferences prefs = Activity1.act.GetSharedPreferences("GUILayout", FileCreationMode.Private);

            foreach (RadioButton radioButton in radioButtonList)
            {
                if (radioButton.Checked)
                {
                    if (radioButton.Tag == null)
                    {
                        BTComHandlerTask.OfflineMode = true;
                    }
                    else
                    {
                        BTComHandlerTask.deviceToConnect = BTComHandlerTask.btAdapter.GetRemoteDevice((String)radioButton.Tag);
                        BTComHandlerTask.OfflineMode = false;
                    }


                    ISharedPreferencesEditor prefsEdit = prefs.Edit();
                    // For demo mode the Tag is null, and Android's editor treats a null string as
                    // removing the key, so the next read returns the default.
                    prefsEdit.PutString("LastMAC", (String)radioButton.Tag);
                    prefsEdit.PutBoolean("AutoConnect", autoConnectCheck.Checked);
                    prefsEdit.Commit();
                    return;
                }
            }
        }

        /// <summary>
        /// Reads a chosen file as UTF-8. Text with the separator is treated as the older positional
        /// format; anything else is parsed as the JSON backup. Afterwards the commands are reloaded
        /// and the grid rebuilds its colors, six layouts and logger from preferences. A cancelled
        /// pick (null) does nothing.
        /// </summary>
        private async void ImportBtn_Click(object sender, EventArgs e)
        {
            FilePickerActivity.FilePickerTitle = "Open";
            var fileData = await fp.PickFile();

            Byte[] dataArray = null;          

            if (fileData != null)
            {
                try
                {
                    string[] importedItems = null;
                    dataArray = fileData.DataArray;
                    string settingsJson = Encoding.UTF8.GetString(dataArray);
           
                    if (settingsJson.Contains("::::<<<::::"))
                    {
                        // Splits on the literal separator, e.g. "a::::<<<::::b" gives ["a", "b"],
                        // and ImportOldSettingFile reads the pieces by position.
                        importedItems = settingsJson.Split("::::<<<::::");
                    }

                    System.Console.WriteLine("items: " + importedItems);

                    // importedItems is null when no separator was found, so the null-conditional
                    // count is null, the comparison is false and the JSON branch runs.
                    if (importedItems?.Count() > 0)
                    {
                        var prefs = Activity1.act.GetSharedPreferences("GUILayout", FileCreationMode.Private);
                        ImportOldSettingFile(prefs, importedItems);
                    }
                    else
                    {
                        var importedSettingsDTO = JsonConvert.DeserializeObject<LayoutWrapperDTO>(settingsJson);
                        // ImportSettingsFile also receives the raw text, which it searches for the
                        // older unit keys.
                        ImportSettingsFile(importedSettingsDTO, fileData, settingsJson);
                    }
                    // Reloads the command list from the preferences just written; the tab's views
                    // are not rebuilt here.
                    loadData();

                    var gridCtrlr = Activity1.act.mainView.gridCtrlr;
                    gridCtrlr.UpdateDashColorSettings();
                    // The layout buffers are cleared and reloaded in order 0 to 5, matching the
                    // six "GUILayout0" to "GUILayout5" stores written by the import.
                    gridCtrlr.guiLayoutList.Clear();
                    gridCtrlr.LoadLayoutToBuffer(0);
                    gridCtrlr.LoadLayoutToBuffer(1);
                    gridCtrlr.LoadLayoutToBuffer(2);
                    gridCtrlr.LoadLayoutToBuffer(3);
                    gridCtrlr.LoadLayoutToBuffer(4);
                    gridCtrlr.LoadLayoutToBuffer(5);

                    gridCtrlr.LoadItemLogger();
                    gridCtrlr.ItemLogger.ImportCachedIndexes();

                    // Reselects the current tab so the grid redraws with the imported data.
                    gridCtrlr.SetCurrentTab(gridCtrlr.CurrentSelectedTab);
                }
                catch (Exception ex)
                {
                    // Any failure in parsing or writing ends here: the user is asked about the
                    // file and the grid goes back to tab 0.
                    PromptUserToSendFileInfo(fileData, dataArray, ex);

                    Activity1.act.mainView.gridCtrlr.SetCurrentTab(0);
                    Activity1.act.AddLog(ex.Message);
                }
            }
        }

        /// <summary>
        /// Asks for a save location, then collects the six layout stores, the general and
        /// package-named preferences, the commands, logger settings, unit flags and colors into one
        /// wrapper. It writes the wrapper as indented UTF-8 JSON. Cancelling the picker (null)
        /// writes nothing.
        /// </summary>
        private async void ExportBtn_Click(object sender, EventArgs e)
        {
            LayoutWrapperDTO backupLayoutWrapperDTO = new LayoutWrapperDTO();
            FilePickerActivity.FilePickerTitle = "Save as";
            List<GUIItemLayoutDTO> items = new List<GUIItemLayoutDTO>();
            string voiceCommandsJson = string.Empty;
            try
            {
                var fmtDate = (DateTime.Now.ToString("yyyyMMddTHHmmss"));
                // File name built from the current time, following the pattern
                // export_yyyyMMddTHHmmss.mecu.
                var name = $"export_{fmtDate}.mecu";

                var file = await fp.SaveFile(name);

                if (file != null)
                {
                    items.Add(new GUIItemLayoutDTO(Activity1.act.GetSharedPreferences("GUILayout0", FileCreationMode.Private), "GUILayout0"));
                    items.Add(new GUIItemLayoutDTO(Activity1.act.GetSharedPreferences("GUILayout1", FileCreationMode.Private), "GUILayout1"));
                    items.Add(new GUIItemLayoutDTO(Activity1.act.GetSharedPreferences("GUILayout2", FileCreationMode.Private), "GUILayout2"));
                    items.Add(new GUIItemLayoutDTO(Activity1.act.GetSharedPreferences("GUILayout3", FileCreationMode.Private), "GUILayout3"));
                    items.Add(new GUIItemLayoutDTO(Activity1.act.GetSharedPreferences("GUILayout4", FileCreationMode.Private), "GUILayout4"));
                    items.Add(new GUIItemLayoutDTO(Activity1.act.GetSharedPreferences("GUILayout5", FileCreationMode.Private), "GUILayout5"));
                   
                    voiceCommandsJson = prefs.GetString("commands", "");

                    // Uses the stored command JSON when present and otherwise the in-memory list,
                    // so commands added but not yet saved are exported only when nothing is
                    // stored.
                    backupLayoutWrapperDTO = new LayoutWrapperDTO("GUILayout", Activity1.act.GetSharedPreferences("GUILayout", FileCreationMode.Private), prefs, items, string.IsNullOrEmpty(voiceCommandsJson) ? this.Commands : JsonConvert.DeserializeObject<List<Models.Command>>(voiceCommandsJson));

                    var prefslog = Activity1.act.GetSharedPreferences("GUILayout", FileCreationMode.Private);
                    backupLayoutWrapperDTO.LoggerLandscapeSettings = prefslog.GetString("LoggerLandscapeSettings", "");
                    backupLayoutWrapperDTO.LoggerPortraitSettings = prefslog.GetString("LoggerPortraitSettings", "");
                    backupLayoutWrapperDTO.LoggerRealtimeDataIndexs = prefslog.GetString("LoggerRealtimeDataIndexs", "");
                    // Missing logger size defaults to 100; missing unit keys fall back to the unit
                    // helper's current values.
                    backupLayoutWrapperDTO.LoggerDatapointSize = prefslog.GetInt("LoggerDatapointSize", 100);
                    backupLayoutWrapperDTO.TemperatureUnit = prefslog.GetBoolean("TemperatureImperial", FenleLin.Helpers.Units.TemperatureImperial);
                    backupLayoutWrapperDTO.PressureUnit = prefslog.GetBoolean("PressureImperial", FenleLin.Helpers.Units.PressureImperial);
                    backupLayoutWrapperDTO.PressureBarUnit = prefslog.GetBoolean("PressureBar", FenleLin.Helpers.Units.PressureBar);
                    backupLayoutWrapperDTO.SpeedUnit = prefslog.GetBoolean("SpeedImperial", FenleLin.Helpers.Units.SpeedImperial);
                    backupLayoutWrapperDTO.SpeedKnopUnit = prefslog.GetBoolean("SpeedKnop", FenleLin.Helpers.Units.SpeedKnop);
                    backupLayoutWrapperDTO.VolumeUnit = prefslog.GetBoolean("VolumeImperial", FenleLin.Helpers.Units.VolumeImperial);
                    backupLayoutWrapperDTO.DistanceUnit = prefslog.GetBoolean("DistanceImperial", FenleLin.Helpers.Units.DistanceImperial);
                    backupLayoutWrapperDTO.FuelConsumptionUnit = prefslog.GetBoolean("FuelConsumptionImperial", FenleLin.Helpers.Units.FuelConsumptionImperial);
                    backupLayoutWrapperDTO.TimeUnit = prefslog.GetBoolean("TimeImperial", FenleLin.Helpers.Units.TimeImperial);
                    // Serialized with the color converter; import writes this string back under
                    // "DashColorSettings" unchanged.
                    backupLayoutWrapperDTO.DashColorSettings = JsonConvert.SerializeObject(GlobalVars.DashColorSettings, new JsonSerializerSettings { Converters = new JsonConverter[] { new JsonColorConverter() } });


                    var voiceCommandsAndGUISettingsJson = JsonConvert.SerializeObject(backupLayoutWrapperDTO, Formatting.Indented);
                    var voiceCommandsAndGUISettingsBytes = Encoding.UTF8.GetBytes(voiceCommandsAndGUISettingsJson);
                    var fileSavedSuccess = await fp.WriteFile(file.Uri, voiceCommandsAndGUISettingsBytes);
                }
            }
            catch (System.Exception ex)
            {
                // Collects the error, the stack trace and the raw contents of the wrapper and each
                // layout item into one dictionary of diagnostic text.
                var ErrInfo = new Dictionary<string, string>
                {
                    {"Error", $"An error occurred during the file export, ex message: {ex.Message}" },
                    {"Stack Trace", ex.StackTrace ?? "" }
                };

                if (backupLayoutWrapperDTO != null)
                {
                    ErrInfo.Append(backupLayoutWrapperDTO.ToRawContentsDictionary(), true);
                }

                if (items.Any())
                {
                    foreach(var item in items)
                    {
                        var dictionary = item.ToRawContentsDictionary();
                        ErrInfo.Append(dictionary, true);
                    }
                }

                // Skips the stored command text only when it is exactly the empty JSON array.
                if (voiceCommandsJson != "[]")
                {
                    ErrInfo.Add("Saved voice commands", voiceCommandsJson);
                }

                Toast.MakeText(Activity1.act, "An error has occurred and has been reported to the dev team.", ToastLength.Long).Show();
                // After the error notice the grid goes back to tab 0.
                Activity1.act.mainView.gridCtrlr.SetCurrentTab(0);
            }
        }

        /// <summary>
        /// Opens a picker seeded with black and white and applies the chosen color to the clicked
        /// button. save reads each color button's tag as an int, so a pick reaches the saved theme
        /// only through what SetButtonBackgroundAndTextColor keeps on the button.
        /// </summary>
        private void ShowColorPicker_Click(object sender, EventArgs e)
        {
            var colorPicker = new ColorPickerDialog(Activity1.act, Color.Black.ToArgb(), Color.White.ToArgb());
            colorPicker.ColorSelected += (int selectedColorInt) =>
            {
                var selectedColor = new Color(selectedColorInt);
                var button = (sender as Button);
                button.SetButtonBackgroundAndTextColor(selectedColor);
            };

            colorPicker.Show();
        }

        /// <summary>
        /// Stores the picked ghost color for save and shows it on the button, with text in the
        /// inverted color. For example, a color with R 200, G 30, B 0 gets text R 55, G 225, B 255.
        /// </summary>
        private void SelectGhostColorBtn_Click(object sender, EventArgs e)
        {
            ColorPickerDialog ghostcolorPicker = new ColorPickerDialog(Activity1.act, Color.Black.ToArgb(), Color.White.ToArgb());
            ghostcolorPicker.ColorSelected += (int ghostColorInt) =>
            {
                this.ghostColor = ghostColorInt;
                Color ghostColor = new Color(ghostColorInt);
                this.selectGhostColorBtn.SetBackgroundColor(ghostColor);
                this.selectGhostColorBtn.SetTextColor(Color.Argb(255, 255 - ghostColor.R, 255 - ghostColor.G, 255 - ghostColor.B));
            };
            ghostcolorPicker.Show();
        }


        /// <summary>
        /// Inflates one command row, binds its editors, spinner and buttons to a new Command, and
        /// appends it to both the container and the list. The name numbers from the list size, so
        /// with two commands the new one is "Command 3".
        /// </summary>
        private void addCommand(string phrase = "")
        {
            var inflater = (LayoutInflater)mainActivity.BaseContext.GetSystemService(Context.LayoutInflaterService);
            View view = inflater.Inflate(Resource.Layout.VoiceCommand, null);

            Models.Command command = new Models.Command();
            command.Name = "Command " + (commands.Count + 1);
            command.View = view;
            command.Phrases.Add(phrase);
            command.PhrasesEditor = (EditText)view.FindViewById(Resource.Id.phrasesEditor);
            command.ResponseEditor = (EditText)view.FindViewById(Resource.Id.responseEditor);
            command.NameEditor = (EditText)view.FindViewById(Resource.Id.commandNameEditor);

            Spinner actionSpinner = (Spinner)view.FindViewById(Resource.Id.actionSpinner);
            actionSpinner.Adapter = this.actionsAdapter;
            command.ActionSpinner = actionSpinner;
            command.AddPhraseByVoiceBtn = (Button)view.FindViewById(Resource.Id.commandAddPhraseBtn);
            // Handlers find their command by comparing the sender with each command's button, so
            // the same handlers serve every row.
            command.AddPhraseByVoiceBtn.Click += CommandAddPhraseBtn_Click;
            command.DeleteBtn = (Button)view.FindViewById(Resource.Id.deleteCommandBtn);
            command.DeleteBtn.Click += DeleteBtn_Click;

            this.commandsContainer.AddView(view);
            this.commands.Add(command);
        }

        private void AddBtn_Click(object sender, EventArgs e)
        {
            this.addCommand();
        }

        /// <summary>
        /// The next speech result is appended to the hotword field, not to a command.
        /// </summary>
        private void HotWordVLBtn_Click(object sender, EventArgs e)
        {
            this.voiceLearnMode = true;
            this.voiceLearnCurrentEditor = hotWord;
        }

        private void SaveBtn_Click(object sender, EventArgs e)
        {
            this.save();
        }

        /// <summary>
        /// Commits every edit. It copies pending unit choices into the unit helper, copies command
        /// editors into the models when voice commands are on, writes the package-named and
        /// "GUILayout" stores, and resolves the color theme. It then applies the rotation, updates
        /// GlobalVars, saves all six layouts and returns the grid to tab 0.
        /// </summary>
        private void save()
        {
            FenleLin.Helpers.Units.TemperatureImperial = this.TemperatureImperial;
            FenleLin.Helpers.Units.PressureImperial = this.PressureImperial;
            FenleLin.Helpers.Units.PressureBar = this.PressureBar;
            FenleLin.Helpers.Units.SpeedImperial = this.SpeedImperial;
            FenleLin.Helpers.Units.SpeedKnop = this.SpeedKnop;
            FenleLin.Helpers.Units.VolumeImperial = this.VolumeImperial;
            FenleLin.Helpers.Units.DistanceImperial = this.DistanceImperial;
            FenleLin.Helpers.Units.FuelConsumptionImperial = this.FuelConsumptionImperial;
            FenleLin.Helpers.Units.TimeImperial = this.TimeImperial;

            if (ENABLE_VOICE_ENGING)
            {
                foreach (Models.Command command in commands)
                {
                    // Phrases are separated by ";;", the same separator
                    // SpeechEngine_OnSpeechResult uses when it appends learned phrases. Empty
                    // pieces are dropped, e.g. "go;;;;stop" becomes ["go", "stop"].
                    command.Phrases = command.PhrasesEditor.Text.Split(new string[] { ";;" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    command.Response = command.ResponseEditor.Text;
                    command.Name = command.NameEditor.Text;
                    command.ActionName = command.ActionSpinner.SelectedItem.ToString();
                }
            }

            // Parsing uses this hotword at once, without reloading preferences.
            this.customHotWord = hotWord.Text;
            var prefsEdit = prefs.Edit();
            prefsEdit.PutBoolean("enable_voice_commands", enable.Checked);
            prefsEdit.PutBoolean("disable_voice_commands_if_watch_connected", disableIfWatchConnected.Checked);
            prefsEdit.PutString("hotword", hotWord.Text);
            // Stores the pair's Index (seconds), not the spinner position.
            prefsEdit.PutInt("ghost_life_time", ((RTNameIndexPair)ghostLifeTime.SelectedItem).Index);
            // The needle type is stored by its enum name, which createControlsAndloadData compares
            // with ToString.
            prefsEdit.PutString("needleType", needleTypes[needleType.SelectedItemPosition].Type.ToString());
            prefsEdit.PutInt("ghost_color", ghostColor);
            var serialized = JsonConvert.SerializeObject(commands , Formatting.Indented);
            prefsEdit.PutString("commands", serialized);

            // Apply writes in the background; the in-memory store already holds the new values for
            // the refresh below.
            prefsEdit.Apply();

            // Gauges reread their settings after the package-named store has been updated.
            GUIItemGauge.RefreshSettings();

            var edit = Activity1.act.GetSharedPreferences("GUILayout", FileCreationMode.Private).Edit();

            edit.PutBoolean("enableShiftLight", shiftLightEnableCheck.Checked);
            // The selected item is the RPM offset itself, e.g. 300.
            edit.PutInt("shiftLightBeforeRPMlimit", (int)shiftLightBeforeRPMlimit.SelectedItem);
            edit.PutInt("rotation_config", RotationConfigSpin.SelectedItemPosition);
            edit.PutBoolean("warningLightEnable", warningLightEnableCheck.Checked);
            edit.PutBoolean("OnConnectSweep", OnConnectSweepCheck.Checked);

            TalreRo.Settings.DashColorSettings settings = null;
            try
            {
                // "Custom" builds the theme from the color buttons' tags plus the selected needle
                // type; any other name is looked up by name.
                if ((string)ThemeSelectionSpinner.SelectedItem == "Custom")
                {
                    settings = new TalreRo.Settings.DashColorSettings(
                        (int)dashBackgroundColorBtn.GetTag(),
                        (int)dashItemBackgroundColorBtn.GetTag(),
                        (int)dashItemLabelColorBtn.GetTag(),
                        (int)dashItemValueColorBtn.GetTag(),
                        (int)dashBorderColorBtn.GetTag(),
                        (int)dashNeedleColor.GetTag(),
                        (int)selectRevLimitColorBtn.GetTag(),
                        (int)dashShadowColor.GetTag(),
                        needleTypes[needleType.SelectedItemPosition].Type
                    );
                }
                else
                {
                    settings = TalreRo.Settings.DashColorSettings.Create((string)ThemeSelectionSpinner.SelectedItem);
                }
            }
#pragma warning disable
            catch (Exception ex)
            {
                // On any failure the theme becomes null, and the finally block then applies the
                // fallback.
                Toast.MakeText(Activity1.act, "An error occurred loading dash color settings and has been reported to the dev team.", ToastLength.Long).Show();
                settings = null;
            }
#pragma warning restore
            finally
            {
                // The global theme falls back to RedAndBlack when none was built. The preference,
                // however, receives the serialized settings, which is the JSON text "null" in that
                // case.
                GlobalVars.DashColorSettings = settings != null ? settings : TalreRo.Settings.DashColorSettings.RedAndBlack;
                edit.PutString("DashColorSettings", JsonConvert.SerializeObject(settings, new JsonSerializerSettings { Converters = new JsonConverter[] { new JsonColorConverter() } }));
            }


            // Positions are compared with RotationConfig values; a position matching none of the
            // five leaves the requested orientation unchanged.
            if (RotationConfigSpin.SelectedItemPosition == (int)RotationConfig.LockLandscape)
            {
                Activity1.act.RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
            }
            else if (RotationConfigSpin.SelectedItemPosition == (int)RotationConfig.LockPortrait)
            {
                Activity1.act.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }
            else if (RotationConfigSpin.SelectedItemPosition == (int)RotationConfig.KeepOrientation)
            {
                Activity1.act.RequestedOrientation = Android.Content.PM.ScreenOrientation.Sensor;
            }
            else if (RotationConfigSpin.SelectedItemPosition == (int)RotationConfig.LockReverseLandscape)
            {
                Activity1.act.RequestedOrientation = Android.Content.PM.ScreenOrientation.ReverseLandscape;
            }
            else if (RotationConfigSpin.SelectedItemPosition == (int)RotationConfig.AnySpecificOrientation)
            {
                Activity1.act.RequestedOrientation = Android.Content.PM.ScreenOrientation.ReversePortrait;
            }

            // Written under the same keys createMesuresystemControls reads, so the choices survive
            // rebuilding the tab.
            edit.PutBoolean("TemperatureImperial", FenleLin.Helpers.Units.TemperatureImperial);
            edit.PutBoolean("PressureImperial", FenleLin.Helpers.Units.PressureImperial);
            edit.PutBoolean("PressureBar", FenleLin.Helpers.Units.PressureBar);
            edit.PutBoolean("SpeedKnop", FenleLin.Helpers.Units.SpeedKnop);
            edit.PutBoolean("SpeedImperial", FenleLin.Helpers.Units.SpeedImperial);
            edit.PutBoolean("VolumeImperial", FenleLin.Helpers.Units.VolumeImperial);
            edit.PutBoolean("DistanceImperial", FenleLin.Helpers.Units.DistanceImperial);
            edit.PutBoolean("FuelConsumptionImperial", FenleLin.Helpers.Units.FuelConsumptionImperial);
            edit.PutBoolean("TimeImperial", FenleLin.Helpers.Units.TimeImperial);

            edit.Apply();


            // GlobalVars take the new values only after the preferences are queued, so both
            // reflect the same edit.
            GlobalVars.shiftLightEnable = shiftLightEnableCheck.Checked;
            GlobalVars.shiftLightBeforeRPMlimit = (int)shiftLightBeforeRPMlimit.SelectedItem;
            GlobalVars.warningLightEnable = warningLightEnableCheck.Checked;

            GlobalVars.RotationConfig = RotationConfigSpin.SelectedItemPosition;

            GlobalVars.OnConnectSweep = OnConnectSweepCheck.Checked;

                    // Each of the six layout buffers is written to its store, colors are
                    // refreshed, and the grid returns to tab 0.
                    mainActivity.mainView.gridCtrlr.SaveLayoutFromBuffer(0);
                    mainActivity.mainView.gridCtrlr.SaveLayoutFromBuffer(1);
                    mainActivity.mainView.gridCtrlr.SaveLayoutFromBuffer(2);
                    mainActivity.mainView.gridCtrlr.SaveLayoutFromBuffer(3);
                    mainActivity.mainView.gridCtrlr.SaveLayoutFromBuffer(4);
                    mainActivity.mainView.gridCtrlr.SaveLayoutFromBuffer(5);
                    mainActivity.mainView.gridCtrlr.UpdateColors();
                    
                    mainActivity.mainView.gridCtrlr.SetCurrentTab(0);
        }

 
        /// <summary>
        /// Reads the hotword and replaces the command list from stored JSON; a missing key gives
        /// "[]" and so an empty list. The loaded commands have no views until
        /// createControlsAndloadData binds them.
        /// </summary>
        private void loadData()
        {
            this.customHotWord = prefs.GetString("hotword", "");

            // Clear empties the list object that callers of Commands may still hold, before the
            // field is pointed at the new one.
            this.commands.Clear();
            string serialized = prefs.GetString("commands", "[]");
            this.commands = JsonConvert.DeserializeObject<List<Models.Command>>(serialized);
        }


        /// <summary>
        /// Hides the voice-command controls while the voice flag is off, then seeds every control
        /// from the package-named store and the global dash colors. It adds the theme spinner and
        /// rebuilds the command rows when voice commands are enabled.
        /// </summary>
        private void createControlsAndloadData()
        {
            if (!ENABLE_VOICE_ENGING)
            {
                enable.Visibility = ViewStates.Gone;
                disableIfWatchConnected.Visibility = ViewStates.Gone;
                hotWord.Visibility = ViewStates.Gone;
                said.Visibility = ViewStates.Gone;
                noMatchMsg.Visibility = ViewStates.Gone;

                addBtn.Visibility = ViewStates.Gone;
                hotWordVLBtn.Visibility = ViewStates.Gone;

                voiceCommandsTab.FindViewById<TextView>(Resource.Id.enableCommandsLabel).Visibility = ViewStates.Gone;
                voiceCommandsTab.FindViewById<TextView>(Resource.Id.activationHotwordLabel).Visibility = ViewStates.Gone;
            }

            enable.Checked = prefs.GetBoolean("enable_voice_commands", false);
            // When no value is stored, the disable-if-watch option defaults to checked, unlike the
            // other voice flags.
            disableIfWatchConnected.Checked = prefs.GetBoolean("disable_voice_commands_if_watch_connected", true);
            hotWord.Text = prefs.GetString("hotword", "");
            ghostColor = prefs.GetInt("ghost_color", (int)Color.Red);
            selectGhostColorBtn.SetButtonBackgroundAndTextColor(ghostColor);

            int glifetime = prefs.GetInt("ghost_life_time", 3);
            string _needleType = prefs.GetString("needleType", NeedleType.Default.ToString());

            // Finds the stored lifetime by its seconds value, not by position; e.g. the default 3
            // matches "3 Sec" at position 3.
            ghostLifeTime.SetSelection(ghostLifeTimeVals.IndexOf(ghostLifeTimeVals.FirstOrDefault(q => q.Index == glifetime)));
            // The stored enum name is matched against each needle entry's type name.
            needleType.SetSelection(needleTypes.IndexOf(needleTypes.FirstOrDefault(q => q.Type.ToString() == _needleType)));

            dashBackgroundColorBtn.SetButtonBackgroundAndTextColor(GlobalVars.DashColorSettings.DashBackgroundColor);
            dashItemBackgroundColorBtn.SetButtonBackgroundAndTextColor(GlobalVars.DashColorSettings.DashItemBackgroundColor);
            dashItemLabelColorBtn.SetButtonBackgroundAndTextColor(GlobalVars.DashColorSettings.DashLabelColor);
            dashItemValueColorBtn.SetButtonBackgroundAndTextColor(GlobalVars.DashColorSettings.DashValueColor);
            dashBorderColorBtn.SetButtonBackgroundAndTextColor(GlobalVars.DashColorSettings.DashBorderColor);
            dashNeedleColor.SetButtonBackgroundAndTextColor(GlobalVars.DashColorSettings.DashNeedleColor);
            dashShadowColor.SetButtonBackgroundAndTextColor(GlobalVars.DashColorSettings.ShadowColor);
            selectRevLimitColorBtn.SetButtonBackgroundAndTextColor(GlobalVars.DashColorSettings.DashRevLimitColor);

            TextView themeSelectTitle = new TextView(Activity1.act);
            themeSelectTitle.Text = "Theme";
            themeSelectTitle.TextSize = titleTextsize;
            // The title and spinner are inserted at positions 1 and 2, after the color section's
            // first child.
            colorSettingsContainer.AddView(themeSelectTitle, 1);
            ThemeSelectionSpinner = new Spinner(Activity1.act);
            ThemeSelectionSpinner.Adapter = new ArrayAdapter<string>(Activity1.act, Android.Resource.Layout.SimpleSpinnerItem, TalreRo.Settings.DashColorSettings.DashColorOptions);
            ThemeSelectionSpinner.Prompt = "Select Dash Colors";
            ThemeSelectionSpinner.SetBackgroundResource(Resource.Drawable.spinner_bg);
            // A stored theme name missing from the options selects position 0 through
            // GetSpinnerIndex.
            ThemeSelectionSpinner.SetSelection(GetSpinnerIndex(ThemeSelectionSpinner, GlobalVars.DashColorSettings.SelectedThemeName));
            // Attached after the initial selection; the handler shows or hides the custom color
            // buttons to match the selected theme.
            ThemeSelectionSpinner.ItemSelected += spinner_ItemSelected;
            colorSettingsContainer.AddView(ThemeSelectionSpinner, 2);

            var inflater = (LayoutInflater)mainActivity.BaseContext.GetSystemService(Context.LayoutInflaterService);
            // Cleared first so each stored command gets exactly one newly inflated row.
            this.commandsContainer.RemoveAllViews();

            if (ENABLE_VOICE_ENGING)
            {
                foreach (Models.Command command in commands)
                {
                    View view = inflater.Inflate(Resource.Layout.VoiceCommand, null);
                    command.View = view;
                    command.PhrasesEditor = (EditText)view.FindViewById(Resource.Id.phrasesEditor);
                    command.ResponseEditor = (EditText)view.FindViewById(Resource.Id.responseEditor);
                    command.NameEditor = (EditText)view.FindViewById(Resource.Id.commandNameEditor);

                    Spinner actionSpinner = (Spinner)view.FindViewById(Resource.Id.actionSpinner);
                    actionSpinner.Adapter = this.actionsAdapter;
                    command.ActionSpinner = actionSpinner;
                    command.AddPhraseByVoiceBtn = (Button)view.FindViewById(Resource.Id.commandAddPhraseBtn);
                    command.AddPhraseByVoiceBtn.Click += CommandAddPhraseBtn_Click;
                    command.DeleteBtn = (Button)view.FindViewById(Resource.Id.deleteCommandBtn);
                    command.DeleteBtn.Click += DeleteBtn_Click;

                    this.commandsContainer.AddView(view);
                } 
            }
        }
        /// <summary>
        /// Finds the command whose delete button raised the click, by reference, and removes its
        /// row and model. The first match wins, and a click with no match does nothing.
        /// </summary>
        private void DeleteBtn_Click(object sender, EventArgs e)
        {
            if (sender != null)
            {
                Models.Command commandToRemove = null;
                foreach (var command in this.commands)
                {
                    if (command.DeleteBtn == (Button)sender)
                    {
                        commandToRemove = command;
                        break;
                    }
                }

                if (commandToRemove != null)
                {
                    this.commandsContainer.RemoveView(commandToRemove.View);
                    commands.Remove(commandToRemove);
                }
            }
        }

        /// <summary>
        /// Enters learn mode and points the editor at the clicked command's phrase field. If no
        /// command matches the sender, learn mode is still set and the previous editor target
        /// stays.
        /// </summary>
        private void CommandAddPhraseBtn_Click(object sender, EventArgs e)
        {
            if (sender != null)
            {
                this.voiceLearnMode = true;

                Models.Command commandToLearn = null;
                foreach (var command in this.commands)
                {
                    if (command.AddPhraseByVoiceBtn == (Button)sender)
                    {
                        commandToLearn = command;
                        break;
                    }
                }

                if (commandToLearn != null)
                {
                    this.voiceLearnCurrentEditor = commandToLearn.PhrasesEditor;
                }
            }
        }

        /// <summary>
        /// Handles one recognized sentence. It shows the text and, in learn mode, appends it in
        /// lower case to the current editor. It then matches the sentence against the commands and
        /// hotword, speaks and runs the matched command's action, or reports a mismatch. A learned
        /// sentence is still matched in the same call.
        /// </summary>
        private void SpeechEngine_OnSpeechResult(string speech)
        {
            if(said != null)
            {
                said.Text = speech;
            }

            if (this.voiceLearnMode)
            {
                this.voiceLearnMode = false;

                if (this.voiceLearnCurrentEditor != null)
                {
                    if(this.voiceLearnCurrentEditor.Text == "")
                    {
                        this.voiceLearnCurrentEditor.Text = speech.ToLower();
                    } else
                    {
                        // Appended with ";;" so save splits it back into separate phrases.
                        this.voiceLearnCurrentEditor.Text += ";;" + speech.ToLower();
                    }
                }
            }

            // Parsing uses the in-memory commands and hotword, so unsaved editor text is not
            // considered.
            ParseResult result = sentenceParser.Parse(speech, this.commands, this.customHotWord);

            if(result.Command == null && noMatchMsg != null)
            {
                noMatchMsg.Visibility = ViewStates.Visible;
            } else
            {
                if(noMatchMsg != null)
                 noMatchMsg.Visibility = ViewStates.Invisible;
            }

            if (result.Command != null)
            {
                Toast.MakeText(this.mainActivity, result.Command.Response, ToastLength.Long).Show();


                this.mainActivity.SpeakEngine.Speak(result.Command.Response);

                System.Console.WriteLine("Voice: " + speech + " (" + result.Command.ActionName + ")");

                Action action = Actions.Instance.GetAction(result.Command.ActionName);

                if (action != null)
                {
                    // Stops threads still running for the action's switch index before starting
                    // the action again.
                    Actions.Instance.KillOldThreadsIfExists(action.BtSwithIndex);

                    action.Method(this.switchHandler);
                }

            }

            // A mismatch message appears only when the hotword was heard but the remaining
            // non-empty phrase matched no command.
            if(result.Command == null && result.HotwordMatch && result.Phrase != "")
            {
                commandMismatchMessage.ShowMessage(result.Phrase);
            }

        }

        /// <summary>
        /// Publishes the hotword and four command and response keys from the package-named store as
        /// a data item at "/MDashConfig" through the Wearable Data API. Nothing is sent without a
        /// client, and the put request's result is not awaited.
        /// </summary>
        private void syncConfigWithWearOS()
        {
            if (mainActivity.GoogleApiClient == null) return;

            PutDataMapRequest putRequest = PutDataMapRequest.Create("/MDashConfig");

            DataMap map = putRequest.DataMap;

            map.PutString("command1", prefs.GetString("command1", ""));
            map.PutString("command2", prefs.GetString("command2", ""));
            map.PutString("response1", prefs.GetString("response1", ""));
            map.PutString("response2", prefs.GetString("response2", ""));
            map.PutString("hotword", prefs.GetString("hotword", ""));

            var task = WearableClass.DataApi.PutDataItem(mainActivity.GoogleApiClient, putRequest.AsPutDataRequest());
        }

        /// <summary>
        /// The custom color buttons are visible only while the theme spinner shows "Custom".
        /// </summary>
        void spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if(  (string)((Spinner)sender).GetItemAtPosition(e.Position) == "Custom")
            {
                customColorSelection.Visibility = ViewStates.Visible;
            }
            else
            {
                customColorSelection.Visibility = ViewStates.Gone;
            }

        }

        /// <summary>
        /// Handles wearable messages by path: voice text goes through the same matching as
        /// recognized speech, and button taps show their text as a toast. Other paths are ignored.
        /// </summary>
        public void OnMessageReceived(IMessageEvent messageEvent)
        {
            Android.Util.Log.Info("MDash", "MessageAPI got message ");
            if (messageEvent.Path.Equals("/MDashVoiceCommand"))
            {
                // Decoded as ASCII, so bytes above 127 become '?'.
                var text = Encoding.ASCII.GetString(messageEvent.GetData());
                Android.Util.Log.Info("MDash", text);

                this.SpeechEngine_OnSpeechResult(text);
            }

            if (messageEvent.Path.Equals("/MDashButtonTapped"))
            {
                string message = System.Text.Encoding.ASCII.GetString(messageEvent.GetData());
                Toast.MakeText(this.mainActivity, message, ToastLength.Long).Show();
            }

        }

        /// <summary>
        /// Writes a JSON backup into the stores. General options and units go to the store named in
        /// the backup, voice and ghost keys to the package-named store, and each layout item list
        /// to its own layout store. Commands are replaced only when the backup has some. Exceptions
        /// go back to ImportBtn_Click, which shows the error prompt.
        /// </summary>
        private void ImportSettingsFile(LayoutWrapperDTO importedSettingsDTO, FileData fileInfo, string fileContents)
        {
            try
            {
                // The target store comes from the backup's layout name; ExportBtn_Click writes
                // "GUILayout" there.
                ISharedPreferencesEditor edit = Activity1.act.GetSharedPreferences(importedSettingsDTO.LayoutName, FileCreationMode.Private).Edit();

                edit.PutString("LastMAC", importedSettingsDTO.LastMAC); 
                edit.PutBoolean("OnConnectSweep", importedSettingsDTO.OnConnectSweep);
                edit.PutBoolean("AutoConnect", importedSettingsDTO.AutoConnect); 
                edit.PutBoolean("enableShiftLight", importedSettingsDTO.EnableShiftLight);
                edit.PutInt("shiftLightBeforeRPMlimit", importedSettingsDTO.ShiftLightBeforeRPMlimit);
                edit.PutBoolean("warningLightEnable", importedSettingsDTO.WarningLightEnable);
                edit.PutInt("rotation_config", importedSettingsDTO.RotationConfig);

                // The raw file text is searched for the older unit keys anywhere in it; if either
                // appears, the units are derived from them instead of from the per-unit fields.
                if (fileContents.Contains("USUnits") || fileContents.Contains("UKUnits"))
                {
                        var oldSettings = JsonConvert.DeserializeObject<UnitsWrapprtDTO>(fileContents);

                        // US turns every imperial flag on. UK then sets speed, distance and fuel
                        // imperial and the rest metric, so a file with both true ends up with UK
                        // units. PressureBar and SpeedKnop are not written in this branch.
                        if (oldSettings.USUnits)
                        {
                                edit.PutBoolean("TemperatureImperial", true);
                                edit.PutBoolean("PressureImperial", true);
                                edit.PutBoolean("SpeedImperial", true);
                                edit.PutBoolean("VolumeImperial", true);
                                edit.PutBoolean("DistanceImperial", true);
                                edit.PutBoolean("FuelConsumptionImperial", true);
                                edit.PutBoolean("TimeImperial", true);
                        }

                        if (oldSettings.UKUnits)
                        {
                            edit.PutBoolean("TemperatureImperial", false);
                            edit.PutBoolean("PressureImperial", false);
                            edit.PutBoolean("SpeedImperial", true);
                            edit.PutBoolean("VolumeImperial", false);
                            edit.PutBoolean("DistanceImperial", true);
                            edit.PutBoolean("FuelConsumptionImperial", true);
                            edit.PutBoolean("TimeImperial", false);
                        }

                        if (!oldSettings.UKUnits && !oldSettings.USUnits)
                        {
                            edit.PutBoolean("TemperatureImperial", false);
                            edit.PutBoolean("PressureImperial", false);
                            edit.PutBoolean("SpeedImperial", false);
                            edit.PutBoolean("VolumeImperial", false);
                            edit.PutBoolean("DistanceImperial", false);
                            edit.PutBoolean("FuelConsumptionImperial", false);
                            edit.PutBoolean("TimeImperial", false);
                        }

                        // The older keys are dropped once they have been turned into per-unit
                        // flags.
                        edit.Remove("UKUnits");
                        edit.Remove("USUnits");
                }
                else
                {
                    edit.PutBoolean("TemperatureImperial", importedSettingsDTO.TemperatureUnit);
                    edit.PutBoolean("PressureImperial", importedSettingsDTO.PressureUnit);
                    edit.PutBoolean("SpeedImperial", importedSettingsDTO.SpeedUnit);
                    edit.PutBoolean("VolumeImperial", importedSettingsDTO.VolumeUnit);
                    edit.PutBoolean("DistanceImperial", importedSettingsDTO.DistanceUnit);
                    edit.PutBoolean("FuelConsumptionImperial", importedSettingsDTO.FuelConsumptionUnit);
                    edit.PutBoolean("TimeImperial", importedSettingsDTO.TimeUnit);
                    edit.PutBoolean("PressureBar", importedSettingsDTO.PressureBarUnit);
                    edit.PutBoolean("SpeedKnop", importedSettingsDTO.SpeedKnopUnit);
                }

                // Written as exported; save and the grid's UpdateDashColorSettings read it from
                // this store.
                edit.PutString("DashColorSettings", importedSettingsDTO.DashColorSettings);
                edit.PutString("LoggerRealtimeDataIndexs", importedSettingsDTO.LoggerRealtimeDataIndexs);
                edit.PutString("LoggerLandscapeSettings", importedSettingsDTO.LoggerLandscapeSettings);
                edit.PutString("LoggerPortraitSettings", importedSettingsDTO.LoggerPortraitSettings);
                edit.PutInt("LoggerDatapointSize", importedSettingsDTO.LoggerDatapointSize);
                edit.Apply();


                // Voice, ghost and needle keys belong to the package-named store, not the layout
                // store.
                edit = prefs.Edit();
                edit.PutString("needleType", importedSettingsDTO.NeedleType);

                edit.PutInt("ghost_life_time", importedSettingsDTO.GhostLifeTime);
                edit.PutInt("ghost_color", importedSettingsDTO.GhostColor);
                edit.PutBoolean("enable_voice_commands", importedSettingsDTO.EnableVoiceCommands);
                edit.PutBoolean("disable_voice_commands_if_watch_connected", importedSettingsDTO.DisableVoiceIfWatchConnected);
                edit.PutString("hotword", importedSettingsDTO.ActivationHotword);
                edit.Apply();

                // Each layout item string goes through PutLayoutItems, so empty arrays remove the
                // key.
                foreach (var guiItemLayoutDTO in importedSettingsDTO.GUIItems)
                {
                    edit = Activity1.act.GetSharedPreferences(guiItemLayoutDTO.LayoutName, FileCreationMode.Private).Edit();
                    PutLayoutItems(edit, "GUIItemSingleValue", guiItemLayoutDTO.ItemSingle);
                    PutLayoutItems(edit, "GUIItemLinearGauge", guiItemLayoutDTO.ItemLinearGauge);
                    PutLayoutItems(edit, "GUIItemSwitch", guiItemLayoutDTO.ItemSwitch);
                    PutLayoutItems(edit, "GUIItemGauge", guiItemLayoutDTO.ItemGauge);
                    PutLayoutItems(edit, "GUIItemClock", guiItemLayoutDTO.ItemClock);
                    PutLayoutItems(edit, "GUIItemWarningLight", guiItemLayoutDTO.WarningLight);
                    PutLayoutItems(edit, "GUIItemShiftlightrow", guiItemLayoutDTO.ShiftLightRow);
                    PutLayoutItems(edit, "GUIItemIcon", guiItemLayoutDTO.ItemIcon);
                    PutLayoutItems(edit, "GUIItemValueMapper", guiItemLayoutDTO.ItemValueMapper);
                    edit.Apply();
                }

                // An absent or empty command list in the backup keeps the commands already stored.
                if (importedSettingsDTO.VoiceCommands?.Any() == true)
                {
                    edit = prefs.Edit();
                   
                    edit.PutString("commands", JsonConvert.SerializeObject(importedSettingsDTO.VoiceCommands, Formatting.Indented));
                    edit.Apply();
                   
                }


                    

                    Toast.MakeText(Activity1.act, "File imported successfully", ToastLength.Long).Show();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        // An item kind the exported layout never saved is written as "[]"; it is left unset again.
        private static void PutLayoutItems(ISharedPreferencesEditor edit, string key, string items)
        {
            if (items == "[]")
                edit.Remove(key);
            else
                edit.PutString(key, items);
        }

        /// <summary>
        /// Collects the file's name and path, then asks whether to send the file. In either case
        /// the dialog returns the grid to tab 0 and disposes the builder.
        /// </summary>
        private void PromptUserToSendFileInfo(FileData fileInfo, byte[] fileData, Exception ex)
        {
            var ErrInfo = new Dictionary<string, string>();

            try
            {

                ErrInfo.Add("File Name", fileInfo.FileName ?? "");
                ErrInfo.Add("File Path", fileInfo.FilePath ?? "");
            }
            catch (Exception except)
            {
                ErrInfo.Add("Error", $"An error occurred retrieving file information, ex: {except.Message}");
            }
            finally
            {
                Android.App.AlertDialog.Builder alertDiag = new Android.App.AlertDialog.Builder(Activity1.act);
                alertDiag.SetTitle("Import File Error");
                alertDiag.SetMessage("There was a problem importing the selected file, is it ok to send the file to dev team for review?");
                alertDiag.SetNegativeButton("No", (senderAlert, args) => {
                    Activity1.act.mainView.gridCtrlr.SetCurrentTab(0);
                    alertDiag.Dispose();
                });
                alertDiag.SetPositiveButton("Yes", (senderAlert, args) => {
                    Activity1.act.mainView.gridCtrlr.SetCurrentTab(0);
                    alertDiag.Dispose();
                });
                Android.App.Dialog diag = alertDiag.Create();
                diag.Show();
            }
        }

        /// <summary>
        /// Reads the older separator-based format by fixed positions. 0 to 5, 28 and 33 are general
        /// options, 6 to 21 are four items each for layouts 0 to 3, 22 to 27 are voice settings,
        /// and 29 to 32 are warning lights for layouts 0 to 3. Fewer than 34 pieces, or a piece
        /// that does not parse, ends in the toast below, and blocks applied before the failure stay
        /// written.
        /// </summary>
        private void ImportOldSettingFile(ISharedPreferences currentSettings, string[] items)
        {
            try
            {
                var edit = currentSettings.Edit();

                edit.PutString("LastMAC", items[0]);
                // Boolean.Parse accepts only "true" or "false" in any letter case; anything else
                // throws and stops the import at this point.
                edit.PutBoolean("AutoConnect", Boolean.Parse(items[1]));
                edit.PutBoolean("enableShiftLight", Boolean.Parse(items[2]));
                edit.PutInt("shiftLightBeforeRPMlimit", Int32.Parse(items[3]));
                edit.PutBoolean("warningLightEnable", Boolean.Parse(items[4]));
                // Stored under the older keys; ImportSettingsFile converts those keys when it
                // finds them, while createMesuresystemControls reads only the per-unit keys.
                edit.PutBoolean("USUnits", Boolean.Parse(items[5]));
                edit.PutBoolean("UKUnits", Boolean.Parse(items[33]));
                edit.PutInt("rotation_config", Int32.Parse(items[28]));
                edit.Apply();

                currentSettings = Activity1.act.GetSharedPreferences("GUILayout0", FileCreationMode.Private);
                edit = currentSettings.Edit();
                edit.PutString("GUIItemSingleValue", items[6]);
                edit.PutString("GUIItemSwitch", items[7]);
                edit.PutString("GUIItemGauge", items[8]);
                edit.PutString("GUIItemClock", items[9]);
                edit.Apply();

                currentSettings = Activity1.act.GetSharedPreferences("GUILayout1", FileCreationMode.Private);
                edit = currentSettings.Edit();
                edit.PutString("GUIItemSingleValue", items[10]);
                edit.PutString("GUIItemSwitch", items[11]);
                edit.PutString("GUIItemGauge", items[12]);
                edit.PutString("GUIItemClock", items[13]);
                edit.Apply();

                currentSettings = Activity1.act.GetSharedPreferences("GUILayout2", FileCreationMode.Private);
                edit = currentSettings.Edit();
                edit.PutString("GUIItemSingleValue", items[14]);
                edit.PutString("GUIItemSwitch", items[15]);
                edit.PutString("GUIItemGauge", items[16]);
                edit.PutString("GUIItemClock", items[17]);
                edit.Apply();

                currentSettings = Activity1.act.GetSharedPreferences("GUILayout3", FileCreationMode.Private);
                edit = currentSettings.Edit();
                edit.PutString("GUIItemSingleValue", items[18]);
                edit.PutString("GUIItemSwitch", items[19]);
                edit.PutString("GUIItemGauge", items[20]);
                edit.PutString("GUIItemClock", items[21]);
                edit.Apply();

                // Voice settings and the raw command JSON go into the package-named store.
                edit = prefs.Edit();
                edit.PutBoolean("enable_voice_commands", Boolean.Parse(items[22]));
                edit.PutBoolean("disable_voice_commands_if_watch_connected", Boolean.Parse(items[23]));
                edit.PutString("hotword", items[24]);
                edit.PutInt("ghost_life_time", Int32.Parse(items[25]));
                edit.PutInt("ghost_color", Int32.Parse(items[26]));
                edit.PutString("commands", items[27]);
                edit.Apply();

                currentSettings = Activity1.act.GetSharedPreferences("GUILayout0", FileCreationMode.Private);
                edit = currentSettings.Edit();
                edit.PutString("GUIItemWarningLight", items[29]);
                edit.Apply();

                currentSettings = Activity1.act.GetSharedPreferences("GUILayout1", FileCreationMode.Private);
                edit = currentSettings.Edit();
                edit.PutString("GUIItemWarningLight", items[30]);
                edit.Apply();

                currentSettings = Activity1.act.GetSharedPreferences("GUILayout2", FileCreationMode.Private);
                edit = currentSettings.Edit();
                edit.PutString("GUIItemWarningLight", items[31]);
                edit.Apply();

                currentSettings = Activity1.act.GetSharedPreferences("GUILayout3", FileCreationMode.Private);
                edit = currentSettings.Edit();
                edit.PutString("GUIItemWarningLight", items[32]);
                edit.Apply();

                Toast.MakeText(Activity1.act, "File imported successfully", ToastLength.Long).Show();
            }
            catch (System.Exception ex)
            {
                // Unlike ImportSettingsFile, errors are handled here, so ImportBtn_Click still
                // goes on to reload whatever was written.
                Toast.MakeText(Activity1.act, "File has old or wrong format: " + ex.ToString(), ToastLength.Long).Show();
            }
        }
    }
}

/*
 * Drives an on/off state from up to three condition sources, A, B and C, combined as ABCRelation
 * selects. The state can be delayed, can flash, and each change is reported through
 * StateActiveUpdated. Each condition update recomputes the combined result. When it differs from
 * targetState, or settings were just saved, both timers are stopped and either a delay is started
 * or the state is applied at once. Switching on goes through startFlashTimer, which sets the state
 * or starts a repeating toggle. The timers are System.Timers.Timer, so their handlers, and events
 * raised from them, run on thread-pool threads.
 */
using Android.Content;
using Android.Widget;
using Dasho.Common;
using Dasho.DashoPropEditors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace Dasho.DashoItemTypes.Gauge
{
    class StateOptions
    {
        private Context context;
        private FrameLayout layout;
        /// <summary>
        /// TurnOnOffTimer applies the delays and stops itself when it fires; FlashTimer keeps
        /// firing with the default AutoReset until it is stopped.
        /// </summary>
        private Timer TurnOnOffTimer = new Timer();
        private Timer FlashTimer = new Timer();

        // ABCRelation
        // 0 => inactive
        // 1 => A
        // 2 => A | B
        // 3 => A & B
        // 4 => A | B | C
        // 5 => A & B & C
        public int ABCRelation { get; set; }
        public VPConditionDetails VPConditionDetailsA { get; set; } = new VPConditionDetails();
        public VPConditionDetails VPConditionDetailsB { get; set; } = new VPConditionDetails();
        public VPConditionDetails VPConditionDetailsC { get; set; } = new VPConditionDetails();

        /// <summary>
        /// Both are used as Timer.Interval, so they are milliseconds; 0 or less applies the change
        /// at once.
        /// </summary>
        public int TurnOnAfter { get; set; }
        public int TurnOffAfter { get; set; }

        // 0 = constant
        // 1 = slow flash
        // 2 = fast flash
        public int FlashOption { get; set; }

        public RoundedImageView BackBG { get; set; }

        /// <summary>
        /// Raised with the new StateActive after every set or toggle, even when the value did not
        /// change.
        /// </summary>
        public event Action<bool> StateActiveUpdated;


        public bool StateActive { get; set; }


        public string Text { get; set; } 

        /// <summary>
        /// The timers and all three condition objects are wired to this instance's handlers; Clean
        /// removes these subscriptions.
        /// </summary>
        public StateOptions(Context context, FrameLayout layout)
        {
            this.context = context;
            this.layout = layout;

            TurnOnOffTimer.Elapsed += TurnOnOffTimer_Elapsed;
            FlashTimer.Elapsed += Flash_Elapsed;

            BackBG = new RoundedImageView(context);

            VPConditionDetailsA.ConditionResultUpdated += VPConditionDetails_ConditionResultUpdated;
            VPConditionDetailsB.ConditionResultUpdated += VPConditionDetails_ConditionResultUpdated;
            VPConditionDetailsC.ConditionResultUpdated += VPConditionDetails_ConditionResultUpdated;
        }

        /// <summary>
        /// Each tick inverts StateActive; with FlashOption 1 the state flips every 2000 ms.
        /// </summary>
        private void Flash_Elapsed(object sender, ElapsedEventArgs e)
        {
            toggleStateActive();
        }

        /// <summary>
        /// Fires only once per start. Any change of target stops this timer and restarts it, so
        /// targetState here is the target it was started for: off is applied, and on goes through
        /// startFlashTimer, so the delay comes before either a constant or a flashing state.
        /// </summary>
        private void TurnOnOffTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            TurnOnOffTimer.Stop();

            if (!targetState)
            {
                toggleStateActive(false);
            }
            else
            {
                startFlashTimer();
            }
        }



        /// <summary>
        /// The argument is ignored; the result is recomputed from all three ConditionResult values.
        /// A relation outside 0 to 5 keeps the current StateActive. Example: relation 3 with A true
        /// and B false gives false.
        /// </summary>
        private void VPConditionDetails_ConditionResultUpdated(bool conditionResult)
        {
            bool newState = StateActive;

            switch (ABCRelation)
            {
                case 0:
                    newState = false;
                    break;
                case 1:
                    newState = VPConditionDetailsA.ConditionResult;
                    break;
                case 2:
                    newState = (VPConditionDetailsA.ConditionResult || VPConditionDetailsB.ConditionResult);
                    break;
                case 3:
                    newState = (VPConditionDetailsA.ConditionResult && VPConditionDetailsB.ConditionResult);
                    break;
                case 4:
                    newState = (VPConditionDetailsA.ConditionResult || VPConditionDetailsB.ConditionResult || VPConditionDetailsC.ConditionResult);
                    break;
                case 5:
                    newState = (VPConditionDetailsA.ConditionResult && VPConditionDetailsB.ConditionResult && VPConditionDetailsC.ConditionResult);
                    break;

            }

            // settingsUpdated forces the change to be applied again even when the combined result
            // is the same, so new delays or a new flash mode take effect; it is cleared after that
            // one use.
            if (newState != targetState || settingsUpdated)
            {
                targetState = newState;
                if (settingsUpdated)
                    settingsUpdated = false;

                // Both timers are stopped first so that a pending delay or flashing from the
                // previous target cannot override the new one.
                FlashTimer.Stop();
                TurnOnOffTimer.Stop();

                if (!newState) //turn off
                {
                    // Example: TurnOffAfter 500 leaves the state active for another 500 ms, then
                    // the timer handler sets it to false.
                    if (TurnOffAfter > 0)
                    {
                        TurnOnOffTimer.Interval = TurnOffAfter;
                        TurnOnOffTimer.Start();
                    }
                    else
                        toggleStateActive(false);
                }
                else //turn on
                {
                    if (TurnOnAfter > 0)
                    {
                        TurnOnOffTimer.Interval = TurnOnAfter;
                        TurnOnOffTimer.Start();
                    }
                    else
                        startFlashTimer();
                }
            }

        }

        /// <summary>
        /// A null argument inverts the state and a value sets it; the event is raised in both
        /// cases.
        /// </summary>
        private void toggleStateActive(bool? state = null)
        {
            if (state != null)
                StateActive = (bool)state;
            else
                StateActive = !StateActive;

            StateActiveUpdated?.Invoke(StateActive);
        }

        /// <summary>
        /// Option 0 sets the state on at once. Options 1 and 2 start a toggle every 2000 or 300 ms,
        /// whose first flip comes one interval later. Any other value changes nothing.
        /// </summary>
        private void startFlashTimer()
        {
           
            switch (FlashOption)
            {
                case 0:
                    toggleStateActive(true);
                    break;
                case 1:
                    FlashTimer.Interval = 2000;
                    FlashTimer.Start();
                    break; 
                case 2:
                    FlashTimer.Interval = 300;
                    FlashTimer.Start();
                    break;
            }
        }

        /// <summary>
        /// Calls InitListener on all three condition details, whether or not ABCRelation uses them.
        /// </summary>
        public void Init(DashoBase dashoItem)
        {

            VPConditionDetailsA.InitListener();
            VPConditionDetailsB.InitListener();
            VPConditionDetailsC.InitListener();
        }

        /// <summary>
        /// Marks the next condition update to be applied again, and sets VPIndex to -1 on the
        /// conditions the relation does not use: all three for 0, B and C for 1, C for 2 and 3,
        /// none for 4 and 5.
        /// </summary>
        public void AfterSettingsSave()
        {
            settingsUpdated = true;

            switch (ABCRelation)
            {
                case 0:
                    VPConditionDetailsA.VPIndex = -1;
                    VPConditionDetailsB.VPIndex = -1;
                    VPConditionDetailsC.VPIndex = -1;
                    break;
                case 1:
                    VPConditionDetailsB.VPIndex = -1;
                    VPConditionDetailsC.VPIndex = -1;
                    break;
                case 2:
                case 3:
                    VPConditionDetailsC.VPIndex = -1;
                    break;
            }
                
        }

        /// <summary>
        /// settingsUpdated is set by AfterSettingsSave and cleared by the next condition update.
        /// targetState is the last combined result acted on, and it can differ from StateActive
        /// while a delay or flashing is running.
        /// </summary>
        private bool settingsUpdated;
        private bool targetState;
    
        /// <summary>
        /// Stops both timers and detaches their handlers, then unsubscribes from the three
        /// conditions and cleans each of them.
        /// </summary>
        public void Clean()
        {
            if (TurnOnOffTimer != null)
                {
                TurnOnOffTimer.Stop();
                TurnOnOffTimer.Elapsed -= TurnOnOffTimer_Elapsed; }
            if (FlashTimer != null)
                {
                FlashTimer.Stop();
                FlashTimer.Elapsed -= Flash_Elapsed; }

            VPConditionDetailsA.ConditionResultUpdated -= VPConditionDetails_ConditionResultUpdated;
            VPConditionDetailsB.ConditionResultUpdated -= VPConditionDetails_ConditionResultUpdated;
            VPConditionDetailsC.ConditionResultUpdated -= VPConditionDetails_ConditionResultUpdated;

            VPConditionDetailsA.Clean();
            VPConditionDetailsB.Clean();
            VPConditionDetailsC.Clean();
        }

        public void AddProps(string groupName, int index, DashoTypeBase type)
        {
            // The relation prop is kept as the VisibilityProp for the three condition editors
            // below.
            var visibility = type.AddProp(groupName, new DashoProp(typeof(SingleChoiceEditor), context, this, nameof(ABCRelation),
                context.Resources.GetString(Resource.String.DashoDigital_ABCRelation)) { Advanced = false });

            List<string> relations = new List<string>();
            relations.Add(context.Resources.GetString(Resource.String.DashoDigital_Relation_Inactive));
            relations.Add(context.Resources.GetString(Resource.String.DashoDigital_Relation_A));
            relations.Add(context.Resources.GetString(Resource.String.DashoDigital_Relation_A_Or_B));
            relations.Add(context.Resources.GetString(Resource.String.DashoDigital_Relation_A_And_B));
            relations.Add(context.Resources.GetString(Resource.String.DashoDigital_Relation_A_Or_B_Or_C));
            relations.Add(context.Resources.GetString(Resource.String.DashoDigital_Relation_A_And_B_And_C));

            // The choices are listed in the same order as the ABCRelation numbers 0 to 5 that the
            // switches in this class use.
            visibility.Choices = relations.Cast<object>().ToList();

            // The editors for A, B and C are shown when the relation is above 0, 1 and 3
            // respectively, so C appears only for relations 4 and 5. This matches the conditions
            // that AfterSettingsSave leaves untouched.
            type.AddProp(groupName, new DashoProp(typeof(VPConditionEditor), context, this, nameof(VPConditionDetailsA),
                context.Resources.GetString(Resource.String.DashoDigital_VPConditionDetailsA)) { VisibilityProp = visibility, VisibilityPropEquality = VisibilityPropEquality.GreaterThan, VisibilityPropValue = 0 });

            type.AddProp(groupName, new DashoProp(typeof(VPConditionEditor), context, this, nameof(VPConditionDetailsB),
                context.Resources.GetString(Resource.String.DashoDigital_VPConditionDetailsB)) { VisibilityProp = visibility, VisibilityPropEquality = VisibilityPropEquality.GreaterThan, VisibilityPropValue = 1 });

            type.AddProp(groupName, new DashoProp(typeof(VPConditionEditor), context, this, nameof(VPConditionDetailsC),
                context.Resources.GetString(Resource.String.DashoDigital_VPConditionDetailsC)) { VisibilityProp = visibility, VisibilityPropEquality = VisibilityPropEquality.GreaterThan, VisibilityPropValue = 3 });



            // These bind to this object's own BackBG, not to the item type's background.
            type.AddProp(groupName, new DashoProp(typeof(ColorEditor), context, BackBG, nameof(BackBG.BackgroundColor),
                 context.Resources.GetString(Resource.String.Common_Color)));

            type.AddProp(groupName, new DashoProp(typeof(ImageSelectorEditor), context, BackBG, nameof(BackBG.Url),
                context.Resources.GetString(Resource.String.Common_Url)) { Advanced = false });

            type.AddProp(groupName, new DashoProp(typeof(StringEditor), context, this, nameof(Text),
                context.Resources.GetString(Resource.String.Common_Text)));

            // Edited as plain numbers and used as timer intervals in milliseconds.
            type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, nameof(TurnOnAfter),
                 context.Resources.GetString(Resource.String.Common_TurnOnAfter)) { Advanced = false });

            type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, nameof(TurnOffAfter),
                context.Resources.GetString(Resource.String.Common_TurnOffAfter)) { Advanced = false });

            var flashOption = type.AddProp(groupName, new DashoProp(typeof(SingleChoiceEditor), context, this, nameof(FlashOption),
                context.Resources.GetString(Resource.String.DashoDigital_FlashOption)) { Advanced = false });

            List<string> flashOptions = new List<string>();
            flashOptions.Add(context.Resources.GetString(Resource.String.DashoDigital_FlashOption_None));
            flashOptions.Add(context.Resources.GetString(Resource.String.DashoDigital_FlashOption_Slow));
            flashOptions.Add(context.Resources.GetString(Resource.String.DashoDigital_FlashOption_Fast));
            // The order none, slow, fast matches FlashOption values 0, 1 and 2 in startFlashTimer.
            flashOption.Choices = flashOptions.Cast<object>().ToList();
        }
    }
}

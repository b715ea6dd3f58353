/*
 * Extends the state image with a click action chosen by ActionType. The action can cycle a switch,
 * launch a selected installed app, or open the main settings, diagnosis or connection pop-up. A
 * switch press writes into a shared switch-state array indexed by Function. A listener registered
 * with the activity's thread feeds values back into switchPos, so the local position follows
 * values reported from elsewhere. Clean removes the click handler and the listener that the
 * constructor registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;

using Android.Graphics;
using Android.Views;
using static Dasho.Common.DashoItemSettingsPopUp;
using Dasho.DashoPropEditors;
using Java.Interop;

using Dasho;

using Dasho.Common;
using Android.Widget;
using Android;
using Android.Content.PM;
using Android.Provider;
using Android.Net;
using Dasho.DashoItemTypes.Gauge;
using Android.Media.Tv;
using static Dasho.DashoItemTypes.Gauge.StateOptions;

namespace Dasho.DashoItemTypes
{
    class StateImageButton : StateImage
    {
        /// <summary>
        /// Hides the base constant so that this type has its own type index.
        /// </summary>
        public new const int TYPE_INDEX = 12;
        #region props
        int function;
        public int Function
        {
            get
            {
                return function;
            }
            // Setting Function also retargets the listener to the same index, so incoming values
            // match the chosen switch.
            set
            {
                function = value;
                this.updateFunction(function);
            }
        }

        public int ActionType { get; set; }

        /// <summary>
        /// -1 means no app has been chosen.
        /// </summary>
        public int SelectedApp { get; set; } = -1;
        #endregion
        public DashoVParamListener Listener { get; set; } = new DashoVParamListener();


        /// <summary>
        /// Switch position as a fraction. Function 0 uses 0, 0.5 or 1, and every other function
        /// uses 0 or 1.
        /// </summary>
        double switchPos = 0;
        public StateImageButton(Context context, DashoBase dashoItem, DashoTypeBase oldType) : base(context, dashoItem, oldType)
        {
            DashoItem.GetMain().Click += DashoItem_Click;

            Listener.OnValueChange += onBTSwitchECUValueChanged;
            DashoActivity.act.thread.AddListener(Listener);
            Listener.IsSwitch = true;
            // Starts at 0, matching the default value of function.
            Listener.Index = 0;
        }

        private void DashoItem_Click(object sender, EventArgs e)
        {
            // The click is handled on the UI thread, because some actions open pop-ups.
            DashoActivity.act.RunOnUiThread(() =>
            {
                this.handleClick();
            });
        }

        protected virtual void handleClick()
        {
            if (ActionType == 0) //switch
            {
                // Function 0 is a three-position switch that cycles 0 → 0.5 → 1 → 0. Multiplying
                // by 2 sends 0, 1 or 2.
                if (this.function == 0)
                {
                    if (switchPos == 0)
                    {
                        switchPos = 0.5;
                    }
                    else if (switchPos == 0.5)
                    {
                        switchPos = 1;
                    }
                    else
                    {
                        switchPos = 0;
                    }
                    this.applySwitchState((int)(switchPos * 2));
                }
                else
                {
                    // Every other function toggles between 0 and 1 and sends that value unchanged.
                    if (switchPos == 0)
                    {
                        switchPos = 1;
                    }
                    else
                    {
                        switchPos = 0;
                    }

                    this.applySwitchState((int)switchPos);
                }
            }
            else if (ActionType == 1) //Open App
            {
                openApp();
            }
            else if (ActionType == 2)
            {
                // Refreshes the settings data before the pop-up is built from it.
                DashoScreens.Main.MainSettings.RefreshData();
                new DashoItemSettingsPopUp(this.Context, DashoScreens.Main.MainSettings, true, true);
            }
            else if (ActionType == 3)
            {
                DashoActivity.DiagnosisPopUp.LoadContent();
                DashoActivity.DiagnosisPopUp.Open();
            }
            else if (ActionType == 4)
            {
                DashoActivity.ConnectionPopUp.LoadContent();
                DashoActivity.ConnectionPopUp.Open();
            }
        }

        private void applySwitchState(int newState)
        {
            // Writes straight into the shared array, so function must be a valid index into it.
            TalreRo.BTComHandlerTask.SwitchHandler.switchStates[this.function] = newState;
        }

        public override void Clean(bool deleteItem)
        {
            base.Clean(deleteItem);

            DashoItem.GetMain().Click -= DashoItem_Click;
            Listener.OnValueChange -= onBTSwitchECUValueChanged;
            // Unregisters the listener so that it stops receiving values after the item is
            // cleaned.
            DashoActivity.act.thread.RemoveListener(Listener);
        }

        void updateFunction(int function)
        {
            this.Listener.Index = function;
        }

        protected void onBTSwitchECUValueChanged(double newVal)
        {
            // Reverses the mapping used in handleClick. For function 0, an incoming 1 gives 0.5
            // and an incoming 2 gives 1.
            if (this.function == 0)
            {
                switchPos = newVal / 2d;
            }
            else
            {
                switchPos = newVal;
            }
        }

        protected override void initBeforeAddingProps(DashoBase dashoItem)
        {
            base.initBeforeAddingProps(dashoItem);

            // Loads the installed apps first, because addCustomProps reads AppsManager.AppGroups.
            AppsManager.LoadInstalledApps();
        }

        protected override void addCustomProps()
        {
            base.addCustomProps();

            var actionEditor = this.AddProp("", new DashoProp(typeof(SingleChoiceEditor), this.Context,
                this, "ActionType", this.Context.Resources.GetString(Resource.String.actionLabel)));
            // The order of these choices matches ActionType values 0 to 4 in handleClick.
            var choices = new List<string>() { Context.Resources.GetString(Resource.String.grpSwitch),
            Context.Resources.GetString(Resource.String.grpOpenApp),
            Context.Resources.GetString(Resource.String.grpMainSettings), Context.Resources.GetString(Resource.String.grpDiagnosis),
            Context.Resources.GetString(Resource.String.grpConnections)} ;
            actionEditor.Choices = choices.Cast<object>().ToList();

            // The switch picker is shown only when ActionType equals 0.
            var typeEditor = this.AddProp("", new DashoProp(typeof(SingleChoiceEditor), this.Context,
                this, "Function", Context.Resources.GetString(Resource.String.switch_label)) { VisibilityProp = actionEditor, VisibilityPropEquality = VisibilityPropEquality.Equal, VisibilityPropValue = 0 });
            // Nine switch names for indices 0 to 8, so Function takes values in that range.
            var sChoices = new List<string>() { TalreRo.BTComHandlerTask.SwitchHandler.getSwitchName(0, false),
            TalreRo.BTComHandlerTask.SwitchHandler.getSwitchName(1, false), TalreRo.BTComHandlerTask.SwitchHandler.getSwitchName(2, false),
            TalreRo.BTComHandlerTask.SwitchHandler.getSwitchName(3, false), TalreRo.BTComHandlerTask.SwitchHandler.getSwitchName(4, false),
            TalreRo.BTComHandlerTask.SwitchHandler.getSwitchName(5, false), TalreRo.BTComHandlerTask.SwitchHandler.getSwitchName(6, false),
            TalreRo.BTComHandlerTask.SwitchHandler.getSwitchName(7, false), TalreRo.BTComHandlerTask.SwitchHandler.getSwitchName(8, false)};
            typeEditor.Choices = sChoices.Cast<object>().ToList();



            // The app picker is shown only when ActionType equals 1.
            var grpEditor = this.AddProp("", new DashoProp(typeof(SingleChoiceGroupedSearchEditor), this.Context,
                this, "SelectedApp", Context.Resources.GetString(Resource.String.app_label)) { VisibilityProp = actionEditor, VisibilityPropEquality = VisibilityPropEquality.Equal, VisibilityPropValue = 1 });




            grpEditor.Choices = AppsManager.AppGroups.Cast<object>().ToList();

        }

        private void openApp()
        {
            // When no app is selected and at least one group exists, nothing is launched. Any
            // other failure, such as an empty group list or no matching index, ends in the empty
            // catch below.
            if (SelectedApp == -1 && AppsManager.AppGroups.Count > 0)
            {
                return;
            }

            try
            {
                // Looks up the app by its Index only among the second-level entries of the first
                // group.
                AppsManager.LaunchApp(((AppsManager.AppGroups[0].LstSecondLevel.FirstOrDefault(a => a.Index == SelectedApp)) as AppDetails).PackageName);
            }
            catch (Exception)
            {

            }
        }
    }
}

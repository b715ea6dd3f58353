/*
 * Dashboard item type that shows a background and label text, switching between a normal look and
 * one of five configurable states. Each StateOptions raises StateActiveUpdated. The handler then
 * takes the first active state in list order and copies its background color, bitmap and text onto
 * the item. When no state is active, it falls back to BackBGNormal and Text. addCustomProps relies
 * on the state list and label that initBeforeAddingProps creates.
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

namespace Dasho.DashoItemTypes
{
    class StateImage : DashoItemTypeBase
    {
        #region Props
        public const int TYPE_INDEX = 11;
        #endregion

        #region Private members
        Label label;
        /// <summary>
        /// Holds the normal background color and image that are used when no state is active. Only
        /// these two values are read from it, and it is not added to any view here.
        /// </summary>
        public RoundedImageView BackBGNormal { get; set; }
        #endregion
        /// <summary>
        /// Filled with five entries in initBeforeAddingProps. Order matters, because the first
        /// active entry wins.
        /// </summary>
        List<StateOptions> stateOptionsList = new List<StateOptions>();
        public string Text { get; set; }

        public StateImage(Context context, DashoBase dashoItem, DashoTypeBase oldType) : base(context, dashoItem, oldType)
        {

        }

        public override void AfterSettingsSave()
        {
            foreach (var item in this.stateOptionsList)
            {
                item.AfterSettingsSave();
            }

            // Re-evaluates the states right after their settings are saved, so the display
            // reflects the new values. The handler ignores the argument.
            this.StateOptions_StateActiveUpdated(false);

            base.AfterSettingsSave();
        }

        protected override void cleanbindings(bool deleteItem)
        {
            base.cleanbindings(deleteItem);
            foreach (var item in this.stateOptionsList)
            {
                item.Clean();
            }
            this.label.Clean();

        }

        protected override void initBeforeAddingProps(DashoBase dashoItem)
        {
            base.initBeforeAddingProps(dashoItem);

            label = new Label(this.Context);
            label.InitPercentOf(DashoItem);
            this.DashoItem.FrontView.AddView(label);
            // 80% size at a 10% offset on each side centers the label within the front view.
            label.SetSizePosition("80%", "80%", "10%", "10%");

            BackBGNormal = new RoundedImageView(this.Context);

            for (int i = 0; i < 5; i++)
            {
                StateOptions opt = new StateOptions(Context, this.DashoItem.FrontView);
                opt.Init(dashoItem);
                // Every state shares one handler, which recomputes the display from the whole list
                // instead of from the state that changed.
                opt.StateActiveUpdated += StateOptions_StateActiveUpdated;
                this.stateOptionsList.Add(opt);
            }

        }

        private void StateOptions_StateActiveUpdated(bool stateActive)
        {
            // Runs on the UI thread, so the views are updated there no matter which thread raised
            // the event.
            DashoActivity.act.RunOnUiThread(() =>
            {
                // If states 2 and 4 are both active, state 2 is shown because it comes first in
                // the list.
                var state = this.stateOptionsList.FirstOrDefault(q => q.StateActive);
                if (state != null)
                {
                    this.BackBG.BackgroundColor = state.BackBG.BackgroundColor;
                    this.BackBG.ImageBitmap = state.BackBG.ImageBitmap;
                    this.label.TextView.Text = state.Text;
                }
                else
                {
                    this.BackBG.BackgroundColor = this.BackBGNormal.BackgroundColor;
                    this.BackBG.ImageBitmap = this.BackBGNormal.ImageBitmap;
                    this.label.TextView.Text = this.Text;
                }
            });
        }

        public void ApplyStateOnBackBG(Bitmap bitmap, Android.Graphics.Color color)
        {
            this.BackBG.BackgroundColor = color;
            this.BackBG.ImageBitmap = bitmap;
        }

        protected override void removeAddedViews()
        {
            base.removeAddedViews();
            this.DashoItem.FrontView.RemoveView(this.label);

        }

        public override void DrawBack(Canvas canvas, DrawArea drawArea)
        {
            base.DrawBack(canvas, drawArea);
        }

        public override void DrawFront(Canvas canvas, DrawArea drawArea)
        {
            base.DrawFront(canvas, drawArea);
        }

        protected override void addCustomProps()
        {
            base.addCustomProps();

            foreach (DashoProp item in Props)
            {
                // Redirects the inherited background color and URL properties to BackBGNormal.
                // Editing them then changes the normal look rather than whichever state is
                // currently displayed.
                if (item.Name == "BackgroundColor" || item.Name == "Url")
                {
                    //Changes needs to happen on different one
                    item.Object = this.BackBGNormal;
                }
            }

            this.AddProp("", new DashoProp(typeof(StringEditor), this.Context, this, "Text", Context.Resources.GetString(Resource.String.textLabel)));

            int index = 1;
            foreach (StateOptions item in this.stateOptionsList)
            {
                // States are numbered from 1, so the property groups read as state 1 to state 5.
                item.AddProps(Context.Resources.GetString(Resource.String.stateProp) + " " + index.ToString(), index, this);
                index++;
            }

            // Adds the label's own properties with group index 0, ahead of the numbered state
            // groups.
            this.label.AddLabelProps(Context.Resources.GetString(Resource.String.labelProp), 0, this);
        }
    }
}

/*
 * Shows one vehicle parameter as a circular gauge built from pools of drawing parts plus three
 * text labels. initBeforeAddingProps creates the center lengths, three scale-point sets, three
 * pointer-point sets, five bars, five pointers, two label sets and the value, name and unit
 * labels. addCustomProps then exposes these as editor props and hands every part the same
 * CommonProps holder. DrawBack paints bars and scale points, DrawFront paints pointers and pointer
 * points at the current value, and cleanbindings and removeAddedViews release what setup created.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Dasho.Common;
using Dasho.DashoItemTypes.Gauge;
using Dasho.DashoPropEditors;
using Android.Graphics;
using Android.Util;
using TalreRo;
using Android.Views;
using Android.Widget;
using Android.Icu.Text;
using Java.Net;
using System.Runtime;

namespace Dasho.DashoItemTypes
{
    class CircularGauge : DashoItemVPType
    {
        public const int TYPE_INDEX = 7;
        const int LABELS_COUNT = 3;
        public float MinValue { get; set; }
        /// <summary>
        /// onVehicleParameterEditorChange overwrites both limits, and Scale, from the chosen
        /// parameter's record; MinValue starts at 0.
        /// </summary>
        public float MaxValue { get; set; } = 18000;
        /// <summary>
        /// With the defaults the sweep runs from 135 to 135 + 270 = 405.
        /// </summary>
        public float StartAngle { get; set; } = 135;
        public float CircularRange { get; set; } = 270;
        public int Count { get; set; } = 10;
        public int SubCount { get; set; } = 5;
        public float Scale { get; set; } = 0.01f;
        /// <summary>
        /// Index 0 holds the value text, 1 the parameter short name and 2 its unit; methods below
        /// index all three directly, so the list must already hold LABELS_COUNT entries.
        /// </summary>
        List<Label> labels = new List<Label>();
        public Length CenterX { get; set; }
        public Length CenterY { get; set; }
        /// <summary>
        /// Scale points are painted by DrawBack without a value; the pointer-point list below is
        /// painted by DrawFront with the live value.
        /// </summary>
        List<GaugePoints> gaugePointsList = new List<GaugePoints>();
        List<GaugePoints> gaugePointerPointsList = new List<GaugePoints>();
        List<GaugeBar> gaugeBarsList = new List<GaugeBar>();
        List<GaugePointer> gaugePointersList = new List<GaugePointer>();
        List<GaugeLabels> gaugeLabelsList = new List<GaugeLabels>();
        /// <summary>
        /// addCustomProps fills this with the registered props and hands it to every part; its
        /// members stay null until then, which is why onVehicleParameterEditorChange uses ?. on
        /// them.
        /// </summary>
        private CommonProps commonProps = new CommonProps();

        public CircularGauge(Context context, DashoBase dashoItem, DashoTypeBase oldType) : base(context, dashoItem, oldType) { }


        /// <summary>
        /// Lets pointers and label sets react to the save first, then runs the base save and
        /// refreshes all three label texts from the current item details.
        /// </summary>
        public override void AfterSettingsSave()
        {
            foreach (var pointer in gaugePointersList)
                pointer.SettingsSaved();
            // Inside this loop labels is the GaugeLabels item; after the loop the name refers to
            // the field again.
            foreach (var labels in gaugeLabelsList)
                labels.CreateLabels();

            base.AfterSettingsSave();

            if (labels[1] != null && Listener.ItemDetails != null)
                labels[1].TextView.Text = Listener.ItemDetails.ShortName;
            if (labels[2] != null && Listener.ItemDetails != null)
                labels[2].TextView.Text = Listener.ItemDetails.GetUnit(UnitIndex);
            if (labels[0] != null && Listener.ItemDetails != null)
                labels[0].TextView.Text = Listener.ItemDetails.ToString(UnitIndex);
        }
        /// <summary>
        /// Only the value label follows new readings; the name and unit labels change only in
        /// AfterSettingsSave.
        /// </summary>
        protected override void onVehicleParameterECUValueChanged(double newVal)
        {
            base.onVehicleParameterECUValueChanged(newVal);
            if (labels[0] != null)
                labels[0].TextView.Text = Listener.ItemDetails.ToString(UnitIndex);
        }

        /// <summary>
        /// Runs the base release first, then releases both center lengths, every part in each pool
        /// and the three labels.
        /// </summary>
        protected override void cleanbindings(bool deleteItem)
        {
            base.cleanbindings(deleteItem);

            CenterX.Clean();
            CenterY.Clean();

            foreach (var gbar in gaugeBarsList)
                gbar.Clean();
            foreach (var gpointer in gaugePointersList)
                gpointer.Clean();

            foreach (var gp in gaugePointsList)
                gp.Clean();
            foreach (var gp in gaugePointerPointsList)
                gp.Clean();

            foreach (var glabels in gaugeLabelsList)
                glabels.Clean();

            foreach (var label in labels)
                label.Clean();
        }

        /// <summary>
        /// Runs when another parameter is picked, copying that parameter's maximum, minimum and
        /// scale into the matching editors.
        /// </summary>
        protected override void onVehicleParameterEditorChange(Object index)
        {
            base.onVehicleParameterEditorChange(index);

            // index arrives as object and has to hold a boxed int, otherwise the cast throws
            // InvalidCastException.
            var rtDataItem = Activity1.act.rtDataHandler[(int)index];
            commonProps.MaxVal?.Editor.SetEditorValue(rtDataItem.MaxValue);
            commonProps.MinVal?.Editor.SetEditorValue(rtDataItem.MinValue);
            commonProps.Scale?.Editor.SetEditorValue(rtDataItem.Scale);
        }

        /// <summary>
        /// Has to finish before addCustomProps, which walks these lists and indexes labels[0] to
        /// labels[2].
        /// </summary>
        protected override void initBeforeAddingProps(DashoBase dashoItem)
        {
            base.initBeforeAddingProps(dashoItem);
            CenterX = new Length(Context);
            CenterY = new Length(Context);
            // Binding the lengths to the item's width and height lets the defaults 50%w and 50%h
            // put the center in the middle of the item.
            CenterX.AddPercentOfWH(dashoItem.W, dashoItem.H);
            CenterY.AddPercentOfHW(dashoItem.H, dashoItem.W);
            CenterX.Set("50%w");
            CenterY.Set("50%h");

            // Each pool is built hidden and then only its first entry is made visible.
            for (int i = 0; i < 3; i++)
            {
                var gpoints = new GaugePoints(Context);
                gpoints.Visible = false;
                gaugePointsList.Add(gpoints);
                gpoints.InitGaugePoints(dashoItem);
            }
            gaugePointsList[0].Visible = true;

            // None of these is made visible here; only these three get PointerPoints, and they are
            // the sets DrawFront paints with the live value.
            for (int i = 0; i < 3; i++)
            {
                var gpoints = new GaugePoints(Context);
                gpoints.Visible = false;
                gpoints.PointerPoints = true;
                gaugePointerPointsList.Add(gpoints);
                gpoints.InitGaugePoints(dashoItem);
            }

            for (int i = 0; i < 5; i++)
            {
                var gbar = new GaugeBar(Context);
                gbar.Visible = false;
                gaugeBarsList.Add(gbar);
                gbar.InitGaugeBar(dashoItem);
            }
            gaugeBarsList[0].Visible = true;

            for (int i = 0; i < 5; i++)
            {
                var gpointer = new GaugePointer(Context);
                gpointer.Visible = false;
                gaugePointersList.Add(gpointer);
                gpointer.InitGaugePointer(dashoItem);
            }
            gaugePointersList[0].Visible = true;

            for (int i = 0; i < 2; i++)
            {
                var glabels = new GaugeLabels(Context, this.DashoItem.BackView);
                glabels.Visible = false;
                gaugeLabelsList.Add(glabels);
                glabels.InitGaugeLabels(dashoItem);
            }
            gaugeLabelsList[0].Visible = true;

            // Runs only after every label set has been initialized.
            foreach (var lbl in gaugeLabelsList)
                lbl.CreateLabels();

            initLabels();
        }

        /// <summary>
        /// Attaches the value label to the front view and the name and unit labels to the back
        /// view, the layers DrawFront and DrawBack paint.
        /// </summary>
        void initLabels()
        {
            for (int i = 0; i < LABELS_COUNT; i++)
            {
                addLabel();
            }

            DashoItem.FrontView.AddView(labels[0]);
            DashoItem.BackView.AddView(labels[1]);
            DashoItem.BackView.AddView(labels[2]);

            labels[1].SetSizePosition("15%", "15%", "42.5%", "60%");
            labels[0].SetSizePosition("20%", "20%", "40%", "65%");
            labels[2].SetSizePosition("15%", "15%", "42.5%", "80%");
        }
        private void addLabel()
        {
            Label label = new Label(Context);
            label.InitPercentOf(this.DashoItem);
            labels.Add(label);
        }
        /// <summary>
        /// Detaches the labels from the same views initLabels added them to.
        /// </summary>
        protected override void removeAddedViews()
        {
            base.removeAddedViews();

            DashoItem.FrontView.RemoveView(labels[0]);
            DashoItem.BackView.RemoveView(labels[1]);
            DashoItem.BackView.RemoveView(labels[2]);
        }
        /// <summary>
        /// Bars are painted before scale points, so the points cover the bars wherever they
        /// overlap.
        /// </summary>
        public override void DrawBack(Android.Graphics.Canvas canvas, DrawArea drawArea)
        {
            base.DrawBack(canvas, drawArea);

            foreach (var gbar in gaugeBarsList)
                gbar.Draw(canvas);

            foreach (var gp in gaugePointsList)
                gp.Draw(canvas);
        }
        /// <summary>
        /// With no parameter details the live parts are skipped; otherwise each pointer and
        /// pointer-point set gets the value read for UnitIndex.
        /// </summary>
        public override void DrawFront(Android.Graphics.Canvas canvas, DrawArea drawArea)
        {
            base.DrawFront(canvas, drawArea);
            if (Listener != null && Listener.ItemDetails != null)
            {
                foreach (var gpointer in gaugePointersList)
                    gpointer.Draw(canvas, Listener.ItemDetails.GetValue(UnitIndex));

                foreach (var gp in gaugePointerPointsList)
                    gp.Draw(canvas, Listener.ItemDetails.GetValue(UnitIndex));
            }
        }
        /// <summary>
        /// Registers the gauge's own props in the Editor group, then lets the labels and each part
        /// add theirs, passing commonProps so the parts receive the props stored here.
        /// </summary>
        protected override void addCustomProps()
        {
            base.addCustomProps();

            // Each fourth argument matches a property of this class by name, for example
            // "CircularRange" for the range, so a rename has to update it.
            commonProps.MinVal = AddProp(Context.Resources.GetString(Resource.String.Editor), new DashoProp(typeof(NumberEditor), Context, this, "MinValue", Context.Resources.GetString(Resource.String.MinValue), null, null));
            commonProps.MaxVal = AddProp(Context.Resources.GetString(Resource.String.Editor), new DashoProp(typeof(NumberEditor), Context, this, "MaxValue", Context.Resources.GetString(Resource.String.MaxValue), null, null));
            commonProps.StartAngle = AddProp(Context.Resources.GetString(Resource.String.Editor), new DashoProp(typeof(NumberEditor), Context, this, "StartAngle", Context.Resources.GetString(Resource.String.StartAngle), null, null));
            commonProps.Range = AddProp(Context.Resources.GetString(Resource.String.Editor), new DashoProp(typeof(NumberEditor), Context, this, "CircularRange", Context.Resources.GetString(Resource.String.Range), null, null));
            commonProps.Count = AddProp(Context.Resources.GetString(Resource.String.Editor), new DashoProp(typeof(NumberEditor), Context, this, "Count", Context.Resources.GetString(Resource.String.Count), null, null));
            commonProps.SubCount = AddProp(Context.Resources.GetString(Resource.String.Editor), new DashoProp(typeof(NumberEditor), Context, this, "SubCount", Context.Resources.GetString(Resource.String.SubCount), null, null));
            commonProps.Scale = AddProp(Context.Resources.GetString(Resource.String.Editor), new DashoProp(typeof(NumberEditor), Context, this, "Scale", Context.Resources.GetString(Resource.String.ScaleFactor), null, null));
            commonProps.CenterX = AddProp(Context.Resources.GetString(Resource.String.Editor), new DashoProp(typeof(LengthEditor), Context, this, "CenterX", Context.Resources.GetString(Resource.String.CenterX), null, null));
            commonProps.CenterY = AddProp(Context.Resources.GetString(Resource.String.Editor), new DashoProp(typeof(LengthEditor), Context, this, "CenterY", Context.Resources.GetString(Resource.String.CenterY), null, null));


            // The second argument is the label's index in labels: 0 value, 1 name, 2 unit.
            labels[0].AddLabelProps(Context.Resources.GetString(Resource.String.Value), 0, this);
            labels[1].AddLabelProps(Context.Resources.GetString(Resource.String.ParameterName), 1, this);
            labels[2].AddLabelProps(Context.Resources.GetString(Resource.String.ParameterUnit), 2, this);

            // Parts are numbered from 1 in both caption and index, giving Pointer 1 to Pointer 5,
            // whereas the labels above start at 0.
            int gaugeIndex = 1;
            foreach (var gpointer in gaugePointersList)
            {
                gpointer.AddPointerProps(Context.Resources.GetString(Resource.String.Pointer) + " " + gaugeIndex, gaugeIndex, this, commonProps);
                gaugeIndex += 1;
            }
            gaugeIndex = 1;
            foreach (var gbar in gaugeBarsList)
            {
                gbar.AddBarProps(Context.Resources.GetString(Resource.String.Bar) + " " + gaugeIndex, gaugeIndex, this, commonProps);
                gaugeIndex += 1;
            }
            gaugeIndex = 1;
            foreach (var gp in gaugePointsList)
            {
                gp.AddPointsProps(Context.Resources.GetString(Resource.String.Points) + " " + gaugeIndex, gaugeIndex, this, commonProps);
                gaugeIndex += 1;
            }
            gaugeIndex = 1;
            foreach (var gp in gaugePointerPointsList)
            {
                gp.AddPointsProps(Context.Resources.GetString(Resource.String.PointerPoints) + " " + gaugeIndex, gaugeIndex, this, commonProps);
                gaugeIndex += 1;
            }
            gaugeIndex = 1;
            foreach (var glabels in gaugeLabelsList)
            {
                glabels.AddLabelProps(Context.Resources.GetString(Resource.String.Labels) + " " + gaugeIndex, gaugeIndex, this, commonProps);
                gaugeIndex += 1;
            }
        }
    }

}

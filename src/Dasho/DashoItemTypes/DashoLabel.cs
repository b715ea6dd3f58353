/*
 * Shows a vehicle parameter as three labels: the current value on the front view, and the
 * parameter's short name and unit on the back view. The value label is refreshed on every reported
 * value, after the inherited handler requests a front redraw. All three texts are set after a
 * settings save, using UnitIndex for the value format and the unit.
 */
using Android.Content;
using Android.Gms.Wearable;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Dasho.Common;
using Dasho.DashoPropEditors;
using System;
using System.Collections.Generic;
using System.Text;


namespace Dasho.DashoItemTypes
{
  class DashoLabel : DashoItemVPType
  {
    public const int TYPE_INDEX = 2;
    private const int LABELS_COUNT = 3;
    /// <summary>
    /// Index 0 is the value, 1 the name and 2 the unit; the same order is used when adding views,
    /// properties and text.
    /// </summary>
    List<Label> labels = new List<Label>();

    public DashoLabel(Context context, DashoBase dashoItem, DashoTypeBase oldType) : base(context, dashoItem, oldType)
    {

    }

    void addLabel()
    {
      Label label = new Label(Context);
      label.InitPercentOf(DashoItem);
      labels.Add(label);
    }

    protected override void initBeforeAddingProps(DashoBase dashoItem)
    {
      base.initBeforeAddingProps(dashoItem);
      initLabels();
    }

    private void initLabels()
    {
      for (int i = 0; i < LABELS_COUNT; i++)
      {
        addLabel();
      }
      // Only the value label goes on the front view, the layer the inherited value handler
      // redraws.
      DashoItem.FrontView.AddView(labels[0]);
      DashoItem.BackView.AddView(labels[1]);
      DashoItem.BackView.AddView(labels[2]);

      labels[1].SetSizePosition("40%", "40%", "10%", "10%");
      labels[0].SetSizePosition("40%", "40%", "10%", "50%");
      labels[2].SetSizePosition("40%", "40%", "50%", "50%");
    }

    protected override void removeAddedViews()
    {
      base.removeAddedViews();
      // Each label must be removed from the same parent it was added to in initLabels.
      DashoItem.FrontView.RemoveView(labels[0]);
      DashoItem.BackView.RemoveView(labels[1]);
      DashoItem.BackView.RemoveView(labels[2]);
    }

    protected override void addCustomProps()
    {
      base.addCustomProps();
      labels[0].AddLabelProps(Context.Resources.GetString(Resource.String.ParamterValue), 0, this);
      labels[1].AddLabelProps(Context.Resources.GetString(Resource.String.ParamterName), 1, this);
      labels[2].AddLabelProps(Context.Resources.GetString(Resource.String.ParamterUnit), 2, this);
    }

    protected override void cleanbindings(bool deleteItem)
    {
      base.cleanbindings(deleteItem);
      foreach (var item in labels)
      {
        item.Clean();
      }
    }

    public override void AfterSettingsSave()
    {
      base.AfterSettingsSave();
      // ItemDetails stays null until the listener has data, so texts are left unchanged before
      // then.
      if(labels[0] != null && Listener.ItemDetails != null)
        labels[0].TextView.Text = Listener.ItemDetails.ToString(UnitIndex);
      if (labels[1] != null && Listener.ItemDetails != null)
        labels[1].TextView.Text = Listener.ItemDetails.ShortName;
      if (labels[2] != null && Listener.ItemDetails != null)
        labels[2].TextView.Text = Listener.ItemDetails.GetUnit(UnitIndex);
    }

    protected override void onVehicleParameterECUValueChanged(double newVal)
    {
      base.onVehicleParameterECUValueChanged(newVal);
      if (labels[0] != null)
        labels[0].TextView.Text = Listener.ItemDetails.ToString(UnitIndex);
    }
  }
}

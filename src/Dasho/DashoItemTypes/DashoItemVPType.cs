/*
 * Base for items bound to one realtime vehicle parameter. The selected parameter index is mirrored
 * into the listener's Index, and the listener is registered with the activity's thread in the
 * constructor and removed in Clean. Each value it reports redraws the front layer. The parameter
 * choices are loaded once into a static list shared by all instances, and the unit choices are
 * rebuilt from rtDataHandler whenever the selection changes or settings are saved.
 */
using Android.Content;
using Dasho.DashoPropEditors;
using TalreRo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace Dasho.DashoItemTypes
{
  internal class DashoItemVPType : DashoItemTypeBase
  {
    protected DashoProp vehicleParameters;
    protected DashoProp vehicleParametersUnit;
    /// <summary>
    /// -1 means no parameter is selected, which skips every unit lookup below.
    /// </summary>
    int selectedVehicleParamater = -1;
    public int SelectedVehicleParamater
    {
      get
      {
        return selectedVehicleParamater;
      }
      set
      {
        selectedVehicleParamater = value;
        // The setter is also used by property editors and cloning, so every assignment refreshes
        // unit choices and the listener index.
        onVehicleParameterIndexSaved();
      }
    }
    int unitIndex;
    public int UnitIndex
    {
      get
      {
        return unitIndex;
      }
      set
      {
        unitIndex = value;
      }
    }

    public DashoVParamListener Listener { get; set; } = new DashoVParamListener();
    /// <summary>
    /// Static, so the grouped list is built on the first instance's init and reused by all later
    /// ones.
    /// </summary>
    static List<Object> vParams;

    public DashoItemVPType(Context context, DashoBase dashoItem, DashoTypeBase oldType) : base(context, dashoItem, oldType)
    {
      Listener.OnValueChange += onVehicleParameterECUValueChanged;
      DashoActivity.act.thread.AddListener(Listener);
    }

    protected override void cloneOldTypeOrCreate(DashoTypeBase oldType)
    {
      base.cloneOldTypeOrCreate(oldType);
      // IsSubclassOf is false for a plain DashoItemVPType instance, so the selection is copied
      // only from derived types.
      if (oldType != null && oldType.GetType().IsSubclassOf(typeof(DashoItemVPType)))
      {
        DashoItemVPType oldVPType = oldType as DashoItemVPType;
        this.SelectedVehicleParamater = oldVPType.SelectedVehicleParamater;
      }
    }

    protected override void initBeforeAddingProps(DashoBase dashoItem)
    {
      loadVehicleParameterChoices();
    }

    protected virtual void onVehicleParameterECUValueChanged(double newVal)
    {
      DashoItem.RedrawFront();
    }

    protected override void addCustomProps()
    {
      base.addCustomProps();
      vehicleParameters = AddProp("", new DashoProp(typeof(SingleChoiceGroupedSearchEditor), Context, this, nameof(SelectedVehicleParamater),
          Context.Resources.GetString(Resource.String.RTParameter)) { Advanced = false });
      vehicleParameters.Choices = vParams;
      vehicleParameters.OnEditorValueChange += onVehicleParameterEditorChange;
      vehicleParametersUnit = AddProp("", new DashoProp(typeof(SingleChoiceEditor), Context, this, nameof(UnitIndex),
        Context.Resources.GetString(Resource.String.RTParamterUnit)) { Advanced = false });
      // With nothing selected the unit list stays empty until onVehicleParameterEditorChange fills
      // it.
      if (SelectedVehicleParamater > -1)
      {
        RealtimeDataItem rtDataItem = Activity1.act.rtDataHandler[SelectedVehicleParamater];
        vehicleParametersUnit.Choices = rtDataItem.GetAllUnits().Cast<object>().ToList();
      }
    }

    /// <summary>
    /// Receives the chosen index as an object and casts it to int to look up that parameter's
    /// units.
    /// </summary>
    protected virtual void onVehicleParameterEditorChange(object index)
    {
      RealtimeDataItem rtDataItem = Activity1.act.rtDataHandler[(int)index];
      // Needed because vehicleParametersUnit is only assigned in addCustomProps and the selection
      // setter can call this earlier.
      if (vehicleParametersUnit != null)
      {
        vehicleParametersUnit.Choices = rtDataItem.GetAllUnits().Cast<object>().ToList();
      }
    }

    protected virtual void onVehicleParameterIndexSaved()
    {
      // Unit choices are rebuilt only when the index really changes to a valid one; Listener.Index
      // is updated even when it becomes -1.
      if (Listener.Index != selectedVehicleParamater && selectedVehicleParamater > -1)
      {
        onVehicleParameterEditorChange(selectedVehicleParamater);
      }
      Listener.Index = selectedVehicleParamater;
    }

    void loadVehicleParameterChoices()
    {
      if (vParams == null)
      {
        vParams = Activity1.act.rtDataHandler.GetRTGroupWithChildsList().Cast<object>().ToList();
      }
    }

    public override void Clean(bool deleteItem)
    {
      base.Clean(deleteItem);
      Listener.OnValueChange -= onVehicleParameterECUValueChanged;
      DashoActivity.act.thread.RemoveListener(Listener);
    }

    public override void AfterSettingsSave()
    {
      base.AfterSettingsSave();
      if (SelectedVehicleParamater > -1)
      {
        RealtimeDataItem rtDataItem = Activity1.act.rtDataHandler[SelectedVehicleParamater];
        vehicleParametersUnit.Choices = rtDataItem.GetAllUnits().Cast<object>().ToList();
      }
    }
  }
}

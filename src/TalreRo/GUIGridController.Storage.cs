/*
 * Persists the grid's dashboard layouts and the logger item's settings as text in Android
 * SharedPreferences. Each layout lives in a preferences file named GUILayout plus its number, with
 * one key per item kind. Each key holds newline-separated JSON, one item per line.
 * LoadLayoutToBuffer parses those lines into item objects, wires each through Setup and appends
 * the resulting list to guiLayoutList. SaveLayoutFromBuffer copies each item into its matching A
 * type, serializes it and overwrites every key. SaveLogger and LoadItemLogger do the same for
 * ItemLogger, in the unnumbered GUILayout file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Newtonsoft.Json;

namespace TalreRo
{
    public partial class GUIGridController
    {
        /// <summary>
        /// Static, so one flag is shared by every controller instance; it starts true, and the size
        /// menu sets it again after a resize.
        /// </summary>
        public static bool IsStaticDirty = true;

        private enum ItemType
        {
            TEXTVALUE,
            GAUGE,
            LINEARGUAGE,
            GRAPH,
            SWITCH,
            UNKNOWN,
            CLOCK,
            WARNINGLIGHT,
            LOG,
            ShiftLightRow,
            ICON,
            VALUEMAPPER
        }
        /// <summary>
        /// Reads one layout and appends it to guiLayoutList, so a layout's list position follows
        /// call order. SaveLayoutFromBuffer indexes guiLayoutList by layoutNr, which lines up only
        /// when layouts are loaded in ascending order from 0. Kinds are read in a fixed order that
        /// becomes the list order: single values, switches, gauges, linear gauges, clocks, warning
        /// lights, shift-light rows, icons, value mappers.
        /// </summary>
        public void LoadLayoutToBuffer(int layoutNr)
        {
            // FileCreationMode.Private keeps the preferences file to this app;
            // SaveLayoutFromBuffer opens the same file name for the same number.
            var prefs = mainView.act.GetSharedPreferences("GUILayout" + layoutNr, FileCreationMode.Private);
            List<GUIItemBase> lstGui = new List<GUIItemBase>();
            mainView.act.AddLog(String.Format("Loading layout {0}", layoutNr));

            // Layouts 0, 2 and 4 get built-in single-value items; any other number starts empty. A
            // default is used only while the key has never been written. Because
            // SaveLayoutFromBuffer writes every key, even an empty string replaces the default
            // after a first save.
            string defaultSingle;
            if (layoutNr == 0)
            {
                defaultSingle = "{\"Shade\":false,\"ItemIndex\":21,\"gridPos\":{\"X\":6,\"Y\":0},\"gridSize\":{\"X\":3,\"Y\":1}}\n{\"Shade\":false,\"ItemIndex\":17,\"gridPos\":{\"X\":6,\"Y\":1},\"gridSize\":{\"X\":3,\"Y\":1}}\n{\"Shade\":false,\"ItemIndex\":5,\"gridPos\":{\"X\":13,\"Y\":0},\"gridSize\":{\"X\":4,\"Y\":2}}\n{\"Shade\":false,\"ItemIndex\":108,\"gridPos\":{\"X\":3,\"Y\":0},\"gridSize\":{\"X\":3,\"Y\":1}}\n{\"Shade\":false,\"ItemIndex\":89,\"gridPos\":{\"X\":9,\"Y\":0},\"gridSize\":{\"X\":4,\"Y\":2}}\n{\"Shade\":false,\"ItemIndex\":64,\"gridPos\":{\"X\":3,\"Y\":1},\"gridSize\":{\"X\":3,\"Y\":1}}\n";
            }
            else if (layoutNr == 2)
            {
                defaultSingle = "{\"Shade\":false,\"ItemIndex\":21,\"gridPos\":{\"X\":0,\"Y\":0},\"gridSize\":{\"X\":3,\"Y\":1}}\n{\"Shade\":false,\"ItemIndex\":17,\"gridPos\":{\"X\":0,\"Y\":1},\"gridSize\":{\"X\":3,\"Y\":1}}\n{\"Shade\":false,\"ItemIndex\":5,\"gridPos\":{\"X\":6,\"Y\":1},\"gridSize\":{\"X\":4,\"Y\":1}}\n{\"Shade\":false,\"ItemIndex\":108,\"gridPos\":{\"X\":3,\"Y\":0},\"gridSize\":{\"X\":3,\"Y\":1}}\n{\"Shade\":false,\"ItemIndex\":89,\"gridPos\":{\"X\":6,\"Y\":0},\"gridSize\":{\"X\":4,\"Y\":1}}\n{\"Shade\":false,\"ItemIndex\":64,\"gridPos\":{\"X\":3,\"Y\":1},\"gridSize\":{\"X\":3,\"Y\":1}}\n";
            }
            else if (layoutNr == 4)
            {
                defaultSingle = "{\"Shade\":false,\"ItemIndex\":18,\"GridPos\":{\"X\":15,\"Y\":2},\"GridSize\":{\"X\":2,\"Y\":1}}\n{\"Shade\":false,\"ItemIndex\":90,\"GridPos\":{\"X\":15,\"Y\":3},\"GridSize\":{\"X\":2,\"Y\":1}}\n";
            }
            else
            {
                defaultSingle = "";
            }

            string txtItemsSingle = prefs.GetString("GUIItemSingleValue", defaultSingle);
            // ReadLine splits on newlines and returns null at the end, so an empty string yields
            // no items and a trailing newline adds no extra line.
            using (StringReader reader = new StringReader(txtItemsSingle))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {

                    // A line that is not valid JSON makes DeserializeObject throw, and nothing in
                    // this method catches it. A line that yields null, such as the literal null,
                    // is skipped.
                    GUIItemSingleValue singleValue = JsonConvert.DeserializeObject<GUIItemSingleValue>(line);
                    if (singleValue != null)
                    {
                        // Setup attaches the item to the realtime data handler, this controller
                        // and the switch handler, references that the JSON text does not carry.
                        singleValue.Setup(Activity1.act.rtDataHandler, this, BTComHandlerTask.SwitchHandler);
                        lstGui.Add(singleValue);
                    }
                }
            }

            // Switches, clocks, warning lights, shift-light rows, icons and value mappers have no
            // built-in default, so a missing key yields none of them.
            string txtItemsSwitch = prefs.GetString("GUIItemSwitch", "");
            using (StringReader reader = new StringReader(txtItemsSwitch))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {

                    GUIItemSwitch sw = JsonConvert.DeserializeObject<GUIItemSwitch>(line);
                    if (sw != null)
                    {
                        sw.Setup(Activity1.act.rtDataHandler, this, BTComHandlerTask.SwitchHandler);
                        lstGui.Add(sw);
                    }
                }
            }

            /* GUI Base */
            string defaultGauge;
            // Gauge defaults differ by layout. Layouts 0 and 2 use literal JSON lines. Layout 4
            // serializes a configured GUIItemGaugeA, the same type SaveLayoutFromBuffer writes,
            // and appends the newline that the line reader expects between items.
            if (layoutNr == 0)
            {
                defaultGauge = "{\"RedLineStart\":9000.0,\"MinValue\":0.0,\"MaxValue\":10000.0,\"MarkerScale\":1000.0,\"StepCount\":10,\"SmallStepCount\":5,\"RedLineType\":0,\"Shade\":false,\"ItemIndex\":61,\"gridPos\":{\"X\":5,\"Y\":2},\"gridSize\":{\"X\":6,\"Y\":6}}\n{\"RedLineStart\":300.0,\"MinValue\":0.0,\"MaxValue\":400.0,\"MarkerScale\":1.0,\"StepCount\":8,\"SmallStepCount\":5,\"RedLineType\":0,\"Shade\":false,\"ItemIndex\":20,\"gridPos\":{\"X\":11,\"Y\":2},\"gridSize\":{\"X\":6,\"Y\":6}}\n{\"RedLineStart\":100.0,\"MinValue\":20.0,\"MaxValue\":120.0,\"MarkerScale\":1.0,\"StepCount\":5,\"SmallStepCount\":5,\"RedLineType\":0,\"Shade\":false,\"ItemIndex\":18,\"gridPos\":{\"X\":0,\"Y\":3},\"gridSize\":{\"X\":5,\"Y\":5}}\n{\"RedLineStart\":100.0,\"MinValue\":20.0,\"MaxValue\":120.0,\"MarkerScale\":1.0,\"StepCount\":5,\"SmallStepCount\":5,\"RedLineType\":0,\"Shade\":false,\"ItemIndex\":9,\"gridPos\":{\"X\":0,\"Y\":0},\"gridSize\":{\"X\":3,\"Y\":3}}";
            }
            else if (layoutNr == 2)
            {
                defaultGauge = "{\"RedLineStart\":9000.0,\"MinValue\":0.0,\"MaxValue\":10000.0,\"MarkerScale\":1000.0,\"StepCount\":10,\"SmallStepCount\":5,\"RedLineType\":0,\"Shade\":false,\"ItemIndex\":61,\"gridPos\":{\"X\":5,\"Y\":2},\"gridSize\":{\"X\":5,\"Y\":5}}\n{\"RedLineStart\":300.0,\"MinValue\":0.0,\"MaxValue\":400.0,\"MarkerScale\":1.0,\"StepCount\":8,\"SmallStepCount\":5,\"RedLineType\":0,\"Shade\":false,\"ItemIndex\":20,\"gridPos\":{\"X\":5,\"Y\":7},\"gridSize\":{\"X\":5,\"Y\":5}}\n{\"RedLineStart\":100.0,\"MinValue\":20.0,\"MaxValue\":120.0,\"MarkerScale\":1.0,\"StepCount\":5,\"SmallStepCount\":5,\"RedLineType\":0,\"Shade\":false,\"ItemIndex\":18,\"gridPos\":{\"X\":0,\"Y\":2},\"gridSize\":{\"X\":5,\"Y\":5}}\n{\"RedLineStart\":100.0,\"MinValue\":20.0,\"MaxValue\":120.0,\"MarkerScale\":1.0,\"StepCount\":10,\"SmallStepCount\":5,\"RedLineType\":0,\"Shade\":false,\"ItemIndex\":9,\"gridPos\":{\"X\":0,\"Y\":7},\"gridSize\":{\"X\":5,\"Y\":5}}\n";
            }
            else if (layoutNr == 4)
            {
                defaultGauge = JsonConvert.SerializeObject(new GUIItemGaugeA()
                {
                    ShowGhostMax = true,
                    ShowGhostMin = true,
                    ShowRevLimit = false,
                    RedLineStart = 18000d,
                    MinValue = 0d,
                    MaxValue = 10000d,
                    MarkerScale = 1000d,
                    StepCount = 10,
                    SmallStepCount = 5,
                    RedLineType = GUIItemGauge.RedlineEnum.None,
                    Shade = false,
                    ItemIndex = 61,
                    ShowSubPointer = false,
                    GridPos = new GridPos(15, 0),
                    GridSize = new GridSize(2, 2),
                }, new JsonSerializerSettings()
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                }) + "\n";
            }
            else
            {
                defaultGauge = "";
            }

            string txtItemsGuage = prefs.GetString("GUIItemGauge", defaultGauge);

            using (StringReader reader = new StringReader(txtItemsGuage))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {

                    // Lines are read as GUIItemGauge although SaveLayoutFromBuffer writes them
                    // from GUIItemGaugeA. The JSON property names of the two types must agree for
                    // saved values to come back; the same holds for every kind below.
                    GUIItemGauge gui = JsonConvert.DeserializeObject<GUIItemGauge>(line);
                    if (gui != null)
                    {
                        gui.Setup(Activity1.act.rtDataHandler, this, BTComHandlerTask.SwitchHandler);
                        lstGui.Add(gui);
                    }
                }
            }

            // Only layout 4 has a default linear gauge; every other number starts with none.
            string defaultLinearGauge = "";
            if (layoutNr == 4)
            {
                defaultLinearGauge = "{\"MinValue\":0.0,\"MaxValue\":1000.0,\"MinMaxEnabled\":false,\"ItemIndex\":283,\"GridPos\":{\"X\":15,\"Y\":4},\"GridSize\":{\"X\":2,\"Y\":4},\"infillColorStr\":\"Red\",\"infillColor\":{\"A\":255,\"B\":0,\"G\":0,\"R\":139}}\n";
            }

            string txtItemsLGuage = prefs.GetString("GUIItemLinearGauge", defaultLinearGauge);

            using (StringReader reader = new StringReader(txtItemsLGuage))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {

                    GUIItemLinearGuage gui = JsonConvert.DeserializeObject<GUIItemLinearGuage>(line);
                    if (gui != null)
                    {
                        gui.Setup(Activity1.act.rtDataHandler, this, BTComHandlerTask.SwitchHandler);
                        lstGui.Add(gui);
                    }
                }
            }

            string txtItemsClock = prefs.GetString("GUIItemClock", "");

            using (StringReader reader = new StringReader(txtItemsClock))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {

                    GUIItemClock gui = JsonConvert.DeserializeObject<GUIItemClock>(line);
                    if (gui != null)
                    {
                        gui.Setup(Activity1.act.rtDataHandler, this, BTComHandlerTask.SwitchHandler);
                        lstGui.Add(gui);
                    }
                }
            }

            string warinigLightString = prefs.GetString("GUIItemWarningLight", "");

            using (StringReader reader = new StringReader(warinigLightString))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    
                    GUIItemWarningLight warningLight = JsonConvert.DeserializeObject<GUIItemWarningLight>(line);
                    if (warningLight != null)
                    {
                        warningLight.Setup(Activity1.act.rtDataHandler, this, BTComHandlerTask.SwitchHandler);
                        lstGui.Add(warningLight);
                    }
                }
            }

            string shiftLightRowString = prefs.GetString("GUIItemShiftlightrow", "");

            using (StringReader reader = new StringReader(shiftLightRowString))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    
                    GUIItemShiftlightrow shiftLightRow = JsonConvert.DeserializeObject<GUIItemShiftlightrow>(line);
                    if (shiftLightRow != null)
                    {
                        shiftLightRow.Setup(Activity1.act.rtDataHandler, this, BTComHandlerTask.SwitchHandler);
                        lstGui.Add(shiftLightRow);
                    }
                }
            }

            string iconString = prefs.GetString("GUIItemIcon", "");

            using (StringReader reader = new StringReader(iconString))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {

                    GUIItemIcon icon = JsonConvert.DeserializeObject<GUIItemIcon>(line);
                    if (icon != null)
                    {
                        icon.Setup(Activity1.act.rtDataHandler, this, BTComHandlerTask.SwitchHandler);
                        lstGui.Add(icon);
                    }
                }
            }

            string valueMapperString = prefs.GetString("GUIItemValueMapper", "");

            using (StringReader reader = new StringReader(valueMapperString))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {

                    GUIItemValueMapper valueMapper = JsonConvert.DeserializeObject<GUIItemValueMapper>(line);
                    if (valueMapper != null)
                    {
                        valueMapper.Setup(Activity1.act.rtDataHandler, this, BTComHandlerTask.SwitchHandler);
                        lstGui.Add(valueMapper);
                    }
                }
            }

            // The list is appended even when every key is empty, so each call adds exactly one
            // entry to guiLayoutList.
            guiLayoutList.Add(lstGui);
        }
        /// <summary>
        /// Writes the layout at index layoutNr of guiLayoutList to the preferences file GUILayout
        /// plus layoutNr. Each item is matched by its exact runtime type, so a subclass or a type
        /// without a branch here is not written and is absent after the next load. Only fields
        /// copied into the A types are stored; others take their deserialization default on reload.
        /// </summary>
        public void SaveLayoutFromBuffer(int layoutNr)
        {
            // A number beyond the loaded layouts returns without touching the stored layout.
            if (layoutNr > guiLayoutList.Count-1)
            {
                return;
            }
            // One accumulator per preferences key. Each item appends one JSON line ending in a
            // newline, which is the format LoadLayoutToBuffer reads line by line.
            string strGuage = "";
            string strGuageL = "";
            string strSwitch = "";
            string strSingleValue = "";
            string strClock = "";
            string strWarnigLight = "";
            string strLogger = "";
            string strShiftligthrow = "";
            string strIcon = "";
            string strValueMapper = "";
            mainView.act.AddLog(String.Format("Saving layout {0}", layoutNr));
            // Items are visited in list order, so within each key the lines keep their relative
            // order across a save and reload.
            foreach (GUIItemBase gui in guiLayoutList[layoutNr])
            {
                //saves the state of the loaded items
                if (gui.GetType() == typeof(GUIItemLinearGuage))
                {
                    GUIItemLinearGuage guiL = gui as GUIItemLinearGuage;
                    // Copies the linear gauge into its A type; the item's gridPos and gridSize go
                    // into GridPos and GridSize.
                    GUIItemLinearGuageA guiA = new GUIItemLinearGuageA()
                    {
                        MinValue = guiL.MinValue,
                        MaxValue = guiL.MaxValue,
                        ItemIndex = guiL.ItemIndex,
                        infillColor = guiL.infillColor,
                        infillColorStr = guiL.infillColorStr,
                        GridPos = guiL.gridPos,
                        GridSize = guiL.gridSize,
                        CustomUnit = guiL.CustomUnit,
                        MinOperatingArea = guiL.MinOperatingArea,
                        MaxOperatingArea = guiL.MaxOperatingArea,
                        MinMaxEnabled = guiL.MinMaxEnabled,
                        TransitionValue = guiL.transitionValue,
                        MinColor = guiL.MinColor,
                        MaxColor = guiL.MaxColor,
                        AreaColor = guiL.AreaColor,
                    };
                    // With ReferenceLoopHandling.Ignore the serializer skips a property that
                    // refers back to an object already being written, instead of throwing.
                    strGuageL += JsonConvert.SerializeObject(guiA, new JsonSerializerSettings()
                    {
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                    })+"\n";
                }
                // These are separate if statements, but since GetType equals exactly one type, at
                // most one branch runs per item.
                if (gui.GetType() == typeof(GUIItemGauge))
                {
                    GUIItemGauge guiL = (GUIItemGauge)gui;
                    GUIItemGaugeA guiA = new GUIItemGaugeA()
                    {
                        RedLineStart = guiL.RedLineStart,
                        MinValue = guiL.MinValue,
                        MaxValue = guiL.MaxValue,
                        MarkerScale = guiL.MarkerScale,
                        StepCount = guiL.StepCount,
                        SmallStepCount = guiL.SmallStepCount,
                        CustomUnit = guiL.CustomUnit,
                        RedLineType = guiL.RedLineType,
                        Shade = guiL.Shade,
                        ItemIndex = guiL.ItemIndex,
                        GridPos = guiL.gridPos,
                        GridSize = guiL.gridSize,
                        ShowGhostMin = guiL.ShowGhostMin,
                        ShowRevLimit = guiL.ShowRevLimit,
                        ShowGhostMax = guiL.ShowGhostMax,
                        ShowSubPointer = guiL.ShowSubPointer,
                        SecondItemIndex = guiL.SecondItemIndex,
                        ShowSecondValue = guiL.ShowSecondValue,
                    };

                    strGuage += JsonConvert.SerializeObject(guiA, new JsonSerializerSettings()
                    {
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                    })+"\n";
                }
                if (gui.GetType() == typeof(GUIItemSwitch))
                {
                    GUIItemSwitch guiL = (GUIItemSwitch)gui;
                    GUIItemSwitchA guiA = new GUIItemSwitchA()
                    {
                        Shade = guiL.Shade,
                        ItemIndex = guiL.ItemIndex,
                        ReturnToOffAfterMS = guiL.ReturnToOffAfterMS,
                        EnableControl = guiL.EnableControl,
                        BorderRadius = guiL.BorderRadius,
                        GridPos = guiL.gridPos,
                        GridSize = guiL.gridSize,
                        ActiveColor = guiL.ActiveColor,
                        PassiveColor = guiL.PassiveColor,
                        ActiveIconName = guiL.ActiveIconName,
                        PassiveIconName = guiL.PassiveIconName,
                        UsePushButton = guiL.UsePushButton,

                    };
                    strSwitch += JsonConvert.SerializeObject(guiA, new JsonSerializerSettings()
                    {
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                    })+"\n";
                }
                if (gui.GetType() == typeof(GUIItemSingleValue))
                {
                    GUIItemSingleValue guiL = (GUIItemSingleValue)gui;
                    GUIItemSingleValueA guiA = new GUIItemSingleValueA()
                    {
                        GridPos = guiL.gridPos,
                        GridSize = guiL.gridSize,
                        ItemIndex = guiL.ItemIndex,
                        Shade = guiL.Shade,
                        ShowMinMax = guiL.ShowMinMax,
                        UseAsGearIndicator = guiL.UseAsGearIndicator,
                        CustomUnit = guiL.CustomUnit,
                    };
                    strSingleValue += JsonConvert.SerializeObject(guiA, new JsonSerializerSettings()
                    {
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                    })+"\n";
                }
                if (gui.GetType() == typeof(GUIItemShiftlightrow))
                {
                    GUIItemShiftlightrow guiL = (GUIItemShiftlightrow)gui;
                    // A shift-light row keeps only position, size, direction and type; it stores
                    // no ItemIndex or Shade.
                    GUIItemShiftlightrowA guiA = new GUIItemShiftlightrowA()
                    {
                        GridPos = guiL.gridPos,
                        GridSize = guiL.gridSize,
                        ShiftLightDirection = guiL.ShiftLightDirection,
                        ShiftLightType = guiL.ShiftLightType,
                    };
                    strShiftligthrow += JsonConvert.SerializeObject(guiA, new JsonSerializerSettings()
                    {
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                    })+"\n";
                }
                if (gui.GetType() == typeof(GUIItemClock))
                {
                    GUIItemClock guiL = (GUIItemClock)gui;
                    GUIItemClockA guiA = new GUIItemClockA()
                    {
                        RedLineStart = guiL.RedLineStart,
                        MinValue = guiL.MinValue,
                        MaxValue = guiL.MaxValue,
                        MarkerScale = guiL.MarkerScale,
                        StepCount = guiL.StepCount,
                        SmallStepCount = guiL.SmallStepCount,
                        RedLineType = guiL.RedLineType,
                        Shade = guiL.Shade,
                        ItemIndex = guiL.ItemIndex,
                        CustomUnit = guiL.CustomUnit,
                        GridPos = guiL.gridPos,
                        GridSize = guiL.gridSize
                    };
                    strClock += JsonConvert.SerializeObject(guiA, new JsonSerializerSettings()
                    {
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                    })+"\n";
                }
                if (gui.GetType() == typeof(GUIItemWarningLight))
                {
                    GUIItemWarningLight guiL = (GUIItemWarningLight)gui;
                    GUIItemWarningLightA guiA = new GUIItemWarningLightA()
                    {
                        ItemIndex1 = guiL.ItemIndex1,
                        Relation1 = guiL.Relation1,
                        Value1 = guiL.Value1,
                        UseLowStateColor1 = guiL.UseLowStateColor1,
                        ItemIndex2 = guiL.ItemIndex2,
                        Relation2 = guiL.Relation2,
                        Value2 = guiL.Value2,
                        UseLowStateColor2 = guiL.UseLowStateColor2,
                        ItemIndex3 = guiL.ItemIndex3,
                        Relation3 = guiL.Relation3,
                        Value3 = guiL.Value3,
                        UseLowStateColor3 = guiL.UseLowStateColor3,
                        ABCRelation = guiL.ABCRelation,
                        LowStateColor = guiL.LowStateColor,
                        NormalStateColor = guiL.NormalStateColor,
                        WarningStateColor = guiL.WarningStateColor,
                        TurnOnDelay = guiL.TurnOnDelay,
                        TurnOffDelay = guiL.TurnOffDelay,
                        WarningText = guiL.WarningText,
                        LowStateText = guiL.LowStateText,
                        SelectedFlashOption = guiL.SelectedFlashOption,
                        Shade = guiL.Shade,
                        ItemIndex = guiL.ItemIndex,
                        BorderRadius = guiL.BorderRadius,
                        GridPos = guiL.gridPos,
                        GridSize = guiL.gridSize,
                    };
                    strWarnigLight += JsonConvert.SerializeObject(guiA, new JsonSerializerSettings()
                    {
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                    })+"\n";
                }
                if (gui.GetType() == typeof(GUIItemIcon))
                {
                    GUIItemIcon guiL = (GUIItemIcon)gui;
                    GUIItemIconA guiA = new GUIItemIconA()
                    {
                        ActiveColor = guiL.ActiveColor,
                        PassiveColor = guiL.PassiveColor,
                        ActiveIconName = guiL.ActiveIconName,
                        PassiveIconName = guiL.PassiveIconName,
                        ItemIndex = guiL.ItemIndex,
                        Threshold = guiL.threshold,
                        Condition = guiL.Condition,
                        GridPos = guiL.gridPos,
                        GridSize = guiL.gridSize,
                        HideBackground = guiL.HideBackground,
                        HideBorder = guiL.HideBorder
                    };
                    strIcon += JsonConvert.SerializeObject(guiA, new JsonSerializerSettings()
                    {
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                    }) + "\n";
                }
                if (gui.GetType() == typeof(GUIItemValueMapper))
                {
                    GUIItemValueMapper guiL = (GUIItemValueMapper)gui;
                    // Values is assigned rather than copied element by element, so the serializer
                    // writes its contents as they are at this moment.
                    GUIItemValueMapperA guiA = new GUIItemValueMapperA()
                    {

                        GridPos = guiL.gridPos,
                        GridSize = guiL.gridSize,
                        ItemIndex = guiL.ItemIndex,
                        Values = guiL.Values,
                    };
                    strValueMapper += JsonConvert.SerializeObject(guiA, new JsonSerializerSettings()
                    {
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                    })+"\n";
                }
            }

            // Every key is written, including empty strings for kinds with no items, so lines from
            // an earlier save are replaced rather than merged.
            var prefs = mainView.act.GetSharedPreferences("GUILayout"+layoutNr, FileCreationMode.Private);
            var prefsEditor = prefs.Edit();
            prefsEditor.PutString("GUIItemSingleValue", strSingleValue);
            prefsEditor.PutString("GUIItemSwitch", strSwitch);
            prefsEditor.PutString("GUIItemGauge", strGuage);
            prefsEditor.PutString("GUIItemLinearGauge", strGuageL);
            prefsEditor.PutString("GUIItemClock", strClock);
            prefsEditor.PutString("GUIItemWarningLight", strWarnigLight);
            prefsEditor.PutString("GUIItemLogger", strLogger);
            prefsEditor.PutString("GUIItemShiftlightrow", strShiftligthrow);
            prefsEditor.PutString("GUIItemIcon", strIcon);
            prefsEditor.PutString("GUIItemValueMapper", strValueMapper);
            // Console output echoes the single-value, linear-gauge and gauge text only; it has no
            // effect on what is stored.
            Console.WriteLine("Saving GUI:");
            Console.WriteLine("single");
            Console.WriteLine(strSingleValue);

            Console.WriteLine("linear");
            Console.WriteLine(strGuageL);

            Console.WriteLine("guage");
            Console.WriteLine(strGuage);
           
            // Apply updates the in-memory preferences at once and writes them to disk in the
            // background.
            prefsEditor.Apply();
        }

        /// <summary>
        /// Stores ItemLogger's settings in the unnumbered GUILayout file, separate from the
        /// numbered layout files. It writes the keys of realtimeDataList as a JSON array, the
        /// portrait and landscape settings objects as JSON, and the datapoint count as an int.
        /// LoadItemLogger reads the same four keys back.
        /// </summary>
        public void SaveLogger()
        {
            mainView.act.AddLog("Saving log");
            var prefs = mainView.act.GetSharedPreferences("GUILayout", FileCreationMode.Private);
            var prefsEditor = prefs.Edit();
            // Indicies
            string currentIndicies = JsonConvert.SerializeObject(ItemLogger.realtimeDataList.Select(x=>x.Key), new JsonSerializerSettings()
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            })+"\n";
            // With keys 3, 7 and 12 in realtimeDataList, the stored string is [3,7,12] followed by
            // a newline.
            prefsEditor.PutString("LoggerRealtimeDataIndexs", currentIndicies);
            
            // Portrait/Landscape
            string portraitSettings = JsonConvert.SerializeObject(ItemLogger.PortraitSettings, new JsonSerializerSettings()
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            })+"\n";
            prefsEditor.PutString("LoggerPortraitSettings", portraitSettings);
            string landscapeSettings = JsonConvert.SerializeObject(ItemLogger.LandscapeSettings, new JsonSerializerSettings()
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            })+"\n";
            prefsEditor.PutString("LoggerLandscapeSettings", landscapeSettings);

            // Datapoints
            prefsEditor.PutInt("LoggerDatapointSize", ItemLogger.GetCurrentDatapointSize);
            
            prefsEditor.Apply();
        }

        /// <summary>
        /// Restores ItemLogger from the GUILayout file. Setup is called before any stored value is
        /// applied, then the settings, the data items, the datapoint count and the graph state
        /// follow in that order.
        /// </summary>
        internal void LoadItemLogger()
        {
            mainView.act.AddLog("Loading log");
            var prefs = mainView.act.GetSharedPreferences("GUILayout", FileCreationMode.Private);
            
            ItemLogger.Setup(Activity1.act.rtDataHandler, this, BTComHandlerTask.SwitchHandler);
            // Portrait Landscape
            var portraitString = prefs.GetString("LoggerPortraitSettings", "");
            var landscapeString = prefs.GetString("LoggerLandscapeSettings", "");

            // A settings string that fails to parse is caught and ignored, leaving the current
            // settings. If the portrait string throws, the landscape string is not parsed at all.
            // An empty string gives null and also leaves the settings as they are.
            try
            {
                GUIItemLoggerMetadata metadata;
                metadata = JsonConvert.DeserializeObject<GUIItemLoggerMetadata>(portraitString);
                if (metadata != null)
                {
                    ItemLogger.PortraitSettings = metadata;
                }

                metadata = JsonConvert.DeserializeObject<GUIItemLoggerMetadata>(landscapeString);
                if (metadata != null)
                {
                    ItemLogger.LandscapeSettings = metadata;
                }
            }
            catch (Exception)
            {
               
            }
            
            
            // Indicies

            var indexString = prefs.GetString("LoggerRealtimeDataIndexs", "");

            // A missing key gives an empty string, which deserializes to null. Null and an empty
            // array both fall back to AddStandardValues, while a non-empty list such as [3,7,12]
            // goes to AddCachedRTItem. A malformed index string throws, since it lies outside the
            // try block.
            var indexs = JsonConvert.DeserializeObject< IEnumerable<int>>(indexString);
            if (indexs != null)
            {

                if (indexs.Count() < 1)
                {
                    ItemLogger.AddStandardValues();
                }
                else
                {
                    ItemLogger.AddCachedRTItem(indexs);

                }
            }
            else
            {
                ItemLogger.AddStandardValues();
            }
            
            // Without a stored value the datapoint count defaults to 100.
            int datapointSize = prefs.GetInt("LoggerDatapointSize", 100);
            ItemLogger.SetDatapointSize(datapointSize);

            // Each load clears the pressed-graph flag and sets ShowValuesAtX to 0, whatever state
            // came before.
            ItemLogger.graphPressed = false;
            ItemLogger.ShowValuesAtX = 0;
        }

    }


}

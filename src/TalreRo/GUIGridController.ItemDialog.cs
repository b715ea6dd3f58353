/*
 * Builds the add-or-edit dialog body for one dashboard item and wires its Add or Apply button.
 * CreateAddTextItemMenu first takes the item type from LastSelectedItem when an item is being
 * edited and moves lastGridClickPos to that item. It then adds the realtime value pickers, the
 * size spinner filled from CreateAndAddSize, and type-specific option sections laid out as grids
 * side by side. Event handlers keep the options in step with the chosen value, restoring saved
 * settings while the picker still shows the edited item's own value. The button handler checks the
 * choice, creates and registers a new item if needed, copies the control values onto it and saves
 * the current layout.
 */
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Dasho.Common;
using static Android.Graphics.Paint;
using Android.Graphics;
using TalreRo.Components;

namespace TalreRo
{
    public partial class GUIGridController
    {
        /// <summary>
        /// Returns the vertical dialog layout and sets titleStr to the type's title. itemType is an
        /// input for new items but is replaced by the edited item's type whenever LastSelectedItem
        /// is set, and UNKNOWN yields an empty layout with an empty title. Many controls are
        /// created for every type and filled and shown only for the type that uses them, so the
        /// button handler can read them without null checks. The handler dismisses popUp when it
        /// finishes.
        /// </summary>
        LinearLayout CreateAddTextItemMenu(ItemType itemType, out string titleStr)
        {
            LinearLayout BaseLayout = new LinearLayout(mainView.act);
            BaseLayout.Orientation = Orientation.Vertical;
            BaseLayout.SetPadding(10, 0, 10, 10);

            GUIItemBase selectedItem = null;
            titleStr = "";
            if (LastSelectedItem != null)
            {
                // Types are compared exactly with GetType, so only these concrete classes are
                // recognised. A match keeps the edited item as selectedItem, and its type
                // overrides the itemType argument.
                if (LastSelectedItem.GetType() == typeof(GUIItemSingleValue))
                {
                    selectedItem = LastSelectedItem;
                    itemType = ItemType.TEXTVALUE;
                }
                else if (LastSelectedItem.GetType() == typeof(GUIItemSwitch))
                {
                    selectedItem = LastSelectedItem;
                    itemType = ItemType.SWITCH;
                }
                else if (LastSelectedItem.GetType() == typeof(GUIItemGauge))
                {
                    selectedItem = LastSelectedItem;
                    itemType = ItemType.GAUGE;
                }
                else if (LastSelectedItem.GetType() == typeof(GUIItemClock))
                {
                    selectedItem = LastSelectedItem;
                    itemType = ItemType.CLOCK;
                }
                else if (LastSelectedItem.GetType() == typeof(GUIItemWarningLight))
                {
                    selectedItem = LastSelectedItem;
                    itemType = ItemType.WARNINGLIGHT;
                }
                else if (LastSelectedItem.GetType() == typeof(GUIItemLinearGuage))
                {
                    selectedItem = LastSelectedItem;
                    itemType = ItemType.LINEARGUAGE;
                }
                else if (LastSelectedItem.GetType() == typeof(GUIItemGraph))
                {
                    selectedItem = LastSelectedItem;
                    itemType = ItemType.GRAPH;
                }
                else if (LastSelectedItem.GetType() == typeof(GUIItemShiftlightrow))
                {
                    selectedItem = LastSelectedItem;
                    itemType = ItemType.ShiftLightRow;
                }
                else if (LastSelectedItem.GetType() == typeof(GUIItemIcon))
                {
                    selectedItem = LastSelectedItem;
                    itemType = ItemType.ICON;
                }
                else if (LastSelectedItem.GetType() == typeof(GUIItemValueMapper))
                {
                    selectedItem = LastSelectedItem;
                    itemType = ItemType.VALUEMAPPER;
                }

                
                // Moving lastGridClickPos to the edited item's position makes the size tests start
                // at that item's own cell. There TestIfSizeFitsSpotAndAddToList ignores the item's
                // current footprint, so the sizes it already covers stay available.
                lastGridClickPos = selectedItem.gridPos;
            }
            // For UNKNOWN, the title stays the empty string set above.
            if (itemType == ItemType.UNKNOWN)
                return BaseLayout;

            if(itemType == ItemType.GAUGE)
                titleStr = "Gauge item";
            else if (itemType == ItemType.TEXTVALUE)
                titleStr = "Text item";
            else if (itemType == ItemType.LINEARGUAGE)
                titleStr = "Lineargauge item";
            else if (itemType == ItemType.LOG)
                titleStr = "Log item";
            else if (itemType == ItemType.GRAPH)
                titleStr = "Graph item";
            else if (itemType == ItemType.SWITCH)
                titleStr = "Switch item";
            else if (itemType == ItemType.CLOCK)
                titleStr = "Clock item";
            else if (itemType == ItemType.WARNINGLIGHT)
                titleStr = "Warning light item";
            else if (itemType == ItemType.ShiftLightRow)
                titleStr = "Shift light bar";
            else if (itemType == ItemType.ICON)
                titleStr = "Symbol item";
            else if (itemType == ItemType.VALUEMAPPER)
                titleStr = "Value Mapper item";
            else
                titleStr = "Unknown";

            // NewItem is fixed here, before the warning light, icon and value mapper branches
            // create an object for their editors. Those objects are therefore still added to the
            // grid as new items when the button is pressed.
            var NewItem = selectedItem == null;

            // SecomdRtValueControl, built with different constructor flags, is filled only for
            // gauges, where it selects the gauge's SecondItemIndex; RTValueControl picks the main
            // value for every value-based type.
            GroupListControl RTValueControl = new GroupListControl(mainView.act);
            GroupListControl SecomdRtValueControl = new GroupListControl(mainView.act, false, true);

            Spinner CustomUnitSpin = new Spinner(mainView.act);
            CheckBox showMinMax = new CheckBox(mainView.act);
            CheckBox UseAsGearIndicator = new CheckBox(mainView.act);

            CheckBox showRevLimitBox = new CheckBox(mainView.act);

            LinearLayout Toprow = new LinearLayout(mainView.act);
            Toprow.Focusable = true;
            Toprow.FocusableInTouchMode = true;
            // Sets the top section width as a fraction of the main layout width per type, with a
            // wider share in portrait for several types. On a 1200-pixel layout a gauge gets 666
            // pixels in landscape and 1000 in portrait, and a switch 400 or 500. Types with no
            // branch, such as graph and log, keep 666.
            int width = (int)(mainView.act.MainLayout.Width / 1.8f);
            if (itemType == ItemType.GAUGE)
            {
                width = (int)(mainView.act.MainLayout.Width / 1.8f);
                if(Activity1.act.Orientation == Android.Content.Res.Orientation.Portrait)
                    width = (int)(mainView.act.MainLayout.Width / 1.2f);
            }
            if (itemType == ItemType.TEXTVALUE)
            {
                width = (int)(mainView.act.MainLayout.Width / 2.5);
            }
            if (itemType == ItemType.SWITCH)
            {
                width = (int)(mainView.act.MainLayout.Width / 3f);
                if (Activity1.act.Orientation == Android.Content.Res.Orientation.Portrait)
                    width = (int)(mainView.act.MainLayout.Width / 2.4f);
            }
            if (itemType == ItemType.VALUEMAPPER)
            {
                width = (int)(mainView.act.MainLayout.Width / 3f);
                if (Activity1.act.Orientation == Android.Content.Res.Orientation.Portrait)
                    width = (int)(mainView.act.MainLayout.Width / 2.4f);
            }
            if (itemType == ItemType.ICON)
            {
                width = (int)(mainView.act.MainLayout.Width / 3f);
                if (Activity1.act.Orientation == Android.Content.Res.Orientation.Portrait)
                    width = (int)(mainView.act.MainLayout.Width / 1.1f);
            }
            if (itemType == ItemType.WARNINGLIGHT)
            {
                width = (int)(mainView.act.MainLayout.Width / 2.4f);
            }
            if (itemType == ItemType.ShiftLightRow)
            {
                width = (int)(mainView.act.MainLayout.Width / 4f);
                if (Activity1.act.Orientation == Android.Content.Res.Orientation.Portrait)
                    width = (int)(mainView.act.MainLayout.Width / 1.2f);
            }
            if (itemType == ItemType.CLOCK)
            {
                width = (int)(mainView.act.MainLayout.Width / 3f);
            }
            if (itemType == ItemType.LINEARGUAGE)
            {
                width = (int)(mainView.act.MainLayout.Width / 2f);
            }
            Toprow.LayoutParameters = new LinearLayout.LayoutParams(width, ViewGroup.LayoutParams.WrapContent, 1f);

            // TopGrid is the default 8-row, 2-column grid. Rows 1 and 2 hold the value pickers, 3
            // and 4 the size, 5 and 6 the custom unit, and 7 and 8 the text item check boxes.
            // Gauges put size and unit side by side in rows 3 and 4, and linear gauges put the
            // size beside the value picker in column 2.
            var TopGrid = CreateAndAddGrid(Toprow, mainView);
            if (itemType == ItemType.GAUGE || itemType == ItemType.LINEARGUAGE || itemType == ItemType.GRAPH ||
                itemType == ItemType.TEXTVALUE || itemType == ItemType.ICON || itemType == ItemType.VALUEMAPPER)
            {
                // IncludeAdvancedValues starts from the saved setting and is forced on below when
                // an edited item's value is found only in the Any list. The fallback relies on
                // that list holding values the Default list leaves out.
                var IncludeAdvancedValues = mainView.settings.ShowAdvancedRTData;
                if (mainView.settings.ShowAdvancedRTData)
                {
                    RTValueControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Any);
                }
                else
                {
                    RTValueControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Default);
                }

                if (itemType == ItemType.GAUGE)
                {
                    // For gauges, three entries are dropped from the first group's second level.
                    // Each RemoveAt(1) shifts the next entry into position 1, so positions 1, 2
                    // and 3 of the original list go. The same trim follows every reassignment of
                    // Items for a gauge, in both pickers.
                    RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                    RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                    RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);

                    var gItem = (GUIItemGauge)selectedItem;

                    if (mainView.settings.ShowAdvancedRTData)
                    {
                        SecomdRtValueControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Any);
                    }
                    else
                    {
                        SecomdRtValueControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Default);
                    }

                    if (itemType == ItemType.GAUGE)
                    {
                        SecomdRtValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                        SecomdRtValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                        SecomdRtValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                    }

                    SecomdRtValueControl.Text = GlobalVars.Texts.RTValueText;
                    // If an edited gauge's saved second value is not in the reduced list, the
                    // second picker switches to the full list and selects the value there, and the
                    // advanced box starts checked.
                    if (selectedItem != null &&
                        !SecomdRtValueControl.SelectItem(gItem.SecondItemIndex))
                    {
                        //if the item is not found in the selection list, enable advanced values
                        IncludeAdvancedValues = true;
                        SecomdRtValueControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Any);
                        SecomdRtValueControl.SelectItem(gItem.SecondItemIndex);
                        if (itemType == ItemType.GAUGE)
                        {
                            SecomdRtValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                            SecomdRtValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                            SecomdRtValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                        }
                    }

                    // In the gauge layout the first value goes in column 1 and the second in
                    // column 2, each title above its picker.
                    AddToGrid(TopGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.SecondRTValueTitle }, 1, 2);
                    AddToGrid(TopGrid, SecomdRtValueControl, 2, 2);

                    AddToGrid(TopGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.FristRTValueTitle }, 1, 1);
                    AddToGrid(TopGrid, RTValueControl, 2, 1);
                }
                else if (itemType == ItemType.LINEARGUAGE)
                {
                    AddToGrid(TopGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.RTValueTitle }, 1, 1);
                    AddToGrid(TopGrid, RTValueControl, 2, 1);
                }
                else
                {
                    AddToGrid(TopGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.RTValueTitle }, 1, 1);
                    // Types other than gauge and linear gauge let the single picker span both
                    // columns.
                    AddToGrid(TopGrid, RTValueControl, 2, 1, 1, 2);
                }

                // For gauges, choosing value index 61 reveals the rev limit option and any other
                // value hides it. Both paths leave the option unchecked.
                RTValueControl.NewItemSelected += (i) =>
                {
                    if(itemType == ItemType.GAUGE)
                    {
                        if(i == 61)
                        {
                            showRevLimitBox.Visibility = ViewStates.Visible;
                            showRevLimitBox.Checked = false;
                        }
                        else
                        {
                            showRevLimitBox.Checked = false;
                            showRevLimitBox.Visibility = ViewStates.Gone;
                        }
                    }
                };
                RTValueControl.Text = GlobalVars.Texts.RTValueText;
                // The main value gets the same fallback: an edited item whose ItemIndex is missing
                // from the reduced list forces the full list and a checked advanced box.
                if (selectedItem != null &&
                    !RTValueControl.SelectItem(selectedItem.ItemIndex))
                {
                    //if the item is not found in the selection list, enable advanced values
                    IncludeAdvancedValues = true;
                    RTValueControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Any);
                    RTValueControl.SelectItem(selectedItem.ItemIndex);
                    if(itemType == ItemType.GAUGE)
                    {
                        RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                        RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                        RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                    }
                }

                var IncludeAdvancedValuesBox = new CheckBox(mainView.act);
                IncludeAdvancedValuesBox.Text = GlobalVars.Texts.IncludeAdvancedValues;
                IncludeAdvancedValuesBox.Checked = IncludeAdvancedValues;
                // Toggling the box stores the setting and reloads the picker, reselecting the
                // previous index. Unchecking is refused while the current value belongs to an
                // Advanced group. The setting is then restored and the box re-checked, which
                // raises this handler again with the setting on, and that pass reloads the full
                // list. With no selection (index -1) the reduced list loads normally.
                IncludeAdvancedValuesBox.CheckedChange += (a, b) =>
                {
                    mainView.settings.ShowAdvancedRTData = IncludeAdvancedValuesBox.Checked;

                    if (!mainView.settings.ShowAdvancedRTData && RTValueControl.SelectedItem().Index != -1 &&
                            Activity1.act.rtDataHandler.GetRtGroupForGroupID(Activity1.act.rtDataHandler[RTValueControl.SelectedItem().Index].Group).GroupClass == RealtimeDataHandler.RTGroupItem.GroupClassEnum.Advanced)
                    {
                        mainView.settings.ShowAdvancedRTData = true;
                        IncludeAdvancedValuesBox.Checked = true;
                    }
                    else
                    {
                        int selected = RTValueControl.SelectedItem().Index;

                        if (mainView.settings.ShowAdvancedRTData)
                        {
                            RTValueControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Any);
                        }
                        else
                        {
                            RTValueControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Default);
                        }

                        if (itemType == ItemType.GAUGE)
                        {
                            RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                            RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                            RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                        }

                        RTValueControl.Prompt = GlobalVars.Texts.SizeText;
                        RTValueControl.SelectItem(selected);
                    }
                };

                // The unit picker is built only for an edited item whose data defines units. Its
                // first entry is Default, so position 0 means no custom unit, which the button
                // handler saves as an empty string. The data's units follow from position 1: units
                // km/h and mph give Default, km/h, mph.
                if (selectedItem != null &&
                    Activity1.act.rtDataHandler[selectedItem.ItemIndex].Units != null)
                {
                    List<string> CustomUnitList = new List<string>() { "Default" };
                    CustomUnitList.AddRange(Activity1.act.rtDataHandler[selectedItem.ItemIndex].Units);

                    CustomUnitSpin.Adapter = new TalreRo.Components.SpinnerAdapter<string>(mainView.act, Android.Resource.Layout.SimpleListItem1, CustomUnitList.ToArray(), 14);
                    CustomUnitSpin.SetBackgroundResource(Resource.Drawable.spinner_bg);
                    CustomUnitSpin.Prompt = GlobalVars.Texts.CustomUnitText;

                    // Syncs the unit picker with the edited item, but only while the value picker
                    // still shows that item's own data index. A saved CustomUnit selects the entry
                    // with the same text, and an empty one selects Default. If the data has no
                    // units, the item's CustomUnit is cleared.
                    EventHandler updateUnitSettingsHandler = (object sender, EventArgs e) =>
                    {
                        if (LastSelectedItem != null)
                        {
                            var CurrentItem = LastSelectedItem;
                            if (CurrentItem.ItemIndex == RTValueControl.SelectedItem().Index)
                            {
                                if (Activity1.act.rtDataHandler[selectedItem.ItemIndex].Units != null)
                                {
                                    if(CurrentItem.CustomUnit != null && CurrentItem.CustomUnit != "")
                                    {
                                        if (CustomUnitSpin.Adapter != null)
                                        {
                                            for(int i = 0; i < CustomUnitSpin.Adapter.Count; i++)
                                            {
                                                if(CurrentItem.CustomUnit == CustomUnitSpin.Adapter.GetItem(i).ToString())
                                                {
                                                    CustomUnitSpin.SetSelection(i);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (CustomUnitSpin.Adapter != null &&
                                            CustomUnitSpin.Adapter.Count > 0)
                                        {
                                            CustomUnitSpin.SetSelection(0);
                                        }
                                    }
                                }
                                else
                                {
                                    CurrentItem.CustomUnit = "";
                                }
                            }
                        }
                    };
                    // Runs once now for the initial selection, then again on every value change.
                    updateUnitSettingsHandler(null, null);
                    RTValueControl.ItemSelected += () =>
                    {
                        updateUnitSettingsHandler(RTValueControl, null);
                    };
                }
            }

            Spinner ItemSizeSpin = new Spinner(mainView.act);
            List<GridSize> gridSizeList = new List<GridSize>();

            // The sizes offered are those that fit at lastGridClickPos. When none fit, 1x1 is
            // tried as a last resort; if even that fails, the spinner stays empty.
            gridSizeList = CreateAndAddSize(itemType, gridSizeList);

            if (gridSizeList.Count == 0)
            {
                TestIfSizeFitsSpotAndAddToList(ref gridSizeList, new GridSize(1, 1));
            }

            // The adapter holds the same sizes in the same order as gridSizeList, and the button
            // handler reads gridSizeList at the spinner position. Whenever one is replaced, the
            // other must be replaced with it.
            ItemSizeSpin.Adapter = new TalreRo.Components.SpinnerAdapter<GridSize>(mainView.act, Android.Resource.Layout.SimpleListItem1, gridSizeList.ToArray(), 14);
            ItemSizeSpin.SetBackgroundResource(Resource.Drawable.spinner_bg);
            ItemSizeSpin.Prompt = GlobalVars.Texts.SizeText;
            // Gauges and switches put the size in column 1 of rows 3 and 4; gauges keep column 2
            // for the custom unit.
            if (itemType == ItemType.GAUGE || itemType == ItemType.SWITCH)
            {
                AddToGrid(TopGrid, GetText(GlobalVars.Texts.SizeTitle), 3, 1);
                AddToGrid(TopGrid, ItemSizeSpin, 4, 1);
            }
            else if (itemType == ItemType.LINEARGUAGE)
            {
                // Linear gauges place the size in column 2 beside the value picker, since their
                // value picker uses only column 1.
                AddToGrid(TopGrid, GetText(GlobalVars.Texts.SizeTitle), 1, 2);
                AddToGrid(TopGrid, ItemSizeSpin, 2, 2);
            }
            else
            {
                AddToGrid(TopGrid, GetText(GlobalVars.Texts.SizeTitle), 3, 1);
                AddToGrid(TopGrid, ItemSizeSpin, 4, 1, 1, 2);
            }

            // The unit row appears only when the unit picker was filled above, for an edited item
            // whose data has units.
            if (selectedItem != null &&
                Activity1.act.rtDataHandler[selectedItem.ItemIndex].Units != null)
            {
                if(itemType == ItemType.GAUGE)
                {
                    AddToGrid(TopGrid, GetText(GlobalVars.Texts.CustomUnitTitle), 3, 2);
                    AddToGrid(TopGrid, CustomUnitSpin, 4, 2);
                }
                else
                {
                    AddToGrid(TopGrid, GetText(GlobalVars.Texts.CustomUnitTitle), 5, 1);
                    AddToGrid(TopGrid, CustomUnitSpin, 6, 1, 1, 2);
                }
            }

            BaseLayout.AddView(Toprow);

            CheckBox includeMinMaxCheckBox = null;
            // Text items get the min/max and gear indicator options. The gear option is shown only
            // when the selected value's index is one of GearIndexes. With no selection (index -1),
            // its visibility is left as created.
            if (itemType == ItemType.TEXTVALUE)
            {
                int[] GearIndexes = { 90, 713, 715, 720, 904, 910, 985, 1010, 1011 };

                var useAsGearIndicatorText = GetText(GlobalVars.Texts.UseAsGearIndicator);

                if (RTValueControl.SelectedItem().Index != -1)
                {
                    UseAsGearIndicator.Visibility = GearIndexes.Contains(RTValueControl.SelectedItem().Index) ? ViewStates.Visible : ViewStates.Gone;
                    useAsGearIndicatorText.Visibility = GearIndexes.Contains(RTValueControl.SelectedItem().Index) ? ViewStates.Visible : ViewStates.Gone;
                }

                AddToGrid(TopGrid, GetText(GlobalVars.Texts.ShowMinMax), 7, 1);
                AddToGrid(TopGrid, useAsGearIndicatorText, 8, 1);

                AddToGrid(TopGrid, showMinMax, 7, 2);
                AddToGrid(TopGrid, UseAsGearIndicator, 8, 2);

                // Picking a new value re-evaluates the gear option and always clears it, so the
                // gear setting does not carry over to another value.
                RTValueControl.NewItemSelected += (i) =>
                {
                    if(GearIndexes.Contains(i))
                    {
                        UseAsGearIndicator.Visibility = ViewStates.Visible;
                        useAsGearIndicatorText.Visibility = ViewStates.Visible;
                        UseAsGearIndicator.Checked = false;
                    }
                    else
                    {
                        UseAsGearIndicator.Visibility = ViewStates.Gone;
                        useAsGearIndicatorText.Visibility = ViewStates.Gone;
                        UseAsGearIndicator.Checked = false;
                    }
                };

                // The two boxes exclude each other: checking one unchecks the other, and
                // unchecking leaves the other alone.
                showMinMax.CheckedChange += (object sender, CompoundButton.CheckedChangeEventArgs e) =>
                {
                    if (e.IsChecked)
                        UseAsGearIndicator.Checked = false;
                };

                UseAsGearIndicator.CheckedChange += (object sender, CompoundButton.CheckedChangeEventArgs e) =>
                {
                    if (e.IsChecked)
                        showMinMax.Checked = !e.IsChecked;
                };

                // Here a set LastSelectedItem is always a GUIItemSingleValue, because an edited
                // item yields TEXTVALUE only for that class. The casts therefore restore its saved
                // flags.
                if (LastSelectedItem != null)
                {
                    showMinMax.Checked = ((LastSelectedItem as GUIItemSingleValue).ShowMinMax);
                }
                if (LastSelectedItem != null)
                {
                    UseAsGearIndicator.Checked = ((LastSelectedItem as GUIItemSingleValue).UseAsGearIndicator);
                }
            }
            else
            {
                // Every other type gets AddHorizontalLine's separator below the top section.
                AddHorizontalLine(ref BaseLayout);
            }

            // Log items put the value picker and the advanced box straight into BaseLayout, below
            // a title. They reuse the reduced-or-full list loading, the fallback for an unlisted
            // saved value, and the refusal to hide advanced values while one is selected.
            if (itemType == ItemType.LOG)
            {
                AddItemTextToLayout(ref BaseLayout, GlobalVars.Texts.RTValueTitle);
                if (mainView.settings.ShowAdvancedRTData)
                {
                    RTValueControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Any);
                }
                else
                {
                    RTValueControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Default);
                }

                if (itemType == ItemType.GAUGE)
                {
                    RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                    RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                    RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                }

                RTValueControl.Text = GlobalVars.Texts.RTValueText;
                var IncludeAdvancedValues = mainView.settings.ShowAdvancedRTData;
                if (selectedItem != null &&
                    !RTValueControl.SelectItem(selectedItem.ItemIndex))
                {
                    //if the item is not found in the selection list, enable advanced values
                    IncludeAdvancedValues = true;
                    RTValueControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Any);
                    RTValueControl.SelectItem(selectedItem.ItemIndex);
                    if (itemType == ItemType.GAUGE)
                    {
                        RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                        RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                        RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                    }
                }

                BaseLayout.AddView(RTValueControl);
                var IncludeAdvancedValuesBox = new CheckBox(mainView.act);
                IncludeAdvancedValuesBox.Text = GlobalVars.Texts.IncludeAdvancedValues;
                IncludeAdvancedValuesBox.Checked = IncludeAdvancedValues;
                IncludeAdvancedValuesBox.CheckedChange += (a, b) =>
                {
                    mainView.settings.ShowAdvancedRTData = IncludeAdvancedValuesBox.Checked;
                    if (!mainView.settings.ShowAdvancedRTData && RTValueControl.SelectedItem().Index != -1 &&
                            Activity1.act.rtDataHandler.GetRtGroupForGroupID(Activity1.act.rtDataHandler[RTValueControl.SelectedItem().Index].Group).GroupClass == RealtimeDataHandler.RTGroupItem.GroupClassEnum.Advanced)
                    {
                        mainView.settings.ShowAdvancedRTData = true;
                        IncludeAdvancedValuesBox.Checked = true;
                    }
                    else
                    {
                        int selected = RTValueControl.SelectedItem().Index;
                        if (mainView.settings.ShowAdvancedRTData)
                        {
                            RTValueControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Any);
                        }
                        else
                        {
                            RTValueControl.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Default);
                        }

                        if (itemType == ItemType.GAUGE)
                        {
                            RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                            RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                            RTValueControl.Items[0].LstSecondLevel.RemoveAt(1);
                        }
                        RTValueControl.Prompt = GlobalVars.Texts.SizeText;
                        RTValueControl.SelectItem(selected);
                    }
                };
                BaseLayout.AddView(IncludeAdvancedValuesBox);
            }

            Spinner ShiftLightType = new Spinner(mainView.act);
            Spinner ShiftLightTDirection = new Spinner(mainView.act);
            if (itemType == ItemType.ShiftLightRow)
            {
                // Two bar types are offered; the chosen position is mapped to a ShiftLightType
                // when the button is pressed.
                List<string> ShiftLightTypeList = new List<string>()
                {
                    "Green yellow red",
                    "Blue indicator"
                };
                ShiftLightType.Adapter = new ArrayAdapter<string>(mainView.act, Android.Resource.Layout.SimpleListItem1, ShiftLightTypeList);
                ShiftLightType.SetBackgroundResource(Resource.Drawable.spinner_bg);
                ShiftLightType.Prompt = GlobalVars.Texts.ChooseShiftLightTypeText;

                // Horizontal direction labels are the default for a new bar. An edited bar gets
                // the labels that match its IsVertical flag.
                List<ShiftLightDirectionMap> ShiftLightTDirectionList = new List<ShiftLightDirectionMap>()
                {
                    new ShiftLightDirectionMap("Left to right", ShiftLightDirection.LeftToRight),
                    new ShiftLightDirectionMap("Right to left", ShiftLightDirection.RightToLeft),
                    new ShiftLightDirectionMap("Symmetrical progression", ShiftLightDirection.OutToMiddle)
                };
                if (LastSelectedItem != null)
                {
                    if (!LastSelectedItem.IsVertical)
                        ShiftLightTDirectionList = new List<ShiftLightDirectionMap>()
                        {
                            new ShiftLightDirectionMap("Left to right", ShiftLightDirection.LeftToRight),
                            new ShiftLightDirectionMap("Right to left", ShiftLightDirection.RightToLeft),
                            new ShiftLightDirectionMap("Symmetrical progression", ShiftLightDirection.OutToMiddle)
                        };
                    else
                        ShiftLightTDirectionList = new List<ShiftLightDirectionMap>()
                        {
                            new ShiftLightDirectionMap("Top to bottom ", ShiftLightDirection.RightToLeft),
                            new ShiftLightDirectionMap("Bottom to top", ShiftLightDirection.LeftToRight),
                            new ShiftLightDirectionMap("Symmetrical progression", ShiftLightDirection.OutToMiddle)
                        };
                }
                
                ShiftLightTDirection.Adapter = new ArrayAdapter<ShiftLightDirectionMap>(mainView.act, Android.Resource.Layout.SimpleListItem1, ShiftLightTDirectionList);
                ShiftLightTDirection.SetBackgroundResource(Resource.Drawable.spinner_bg);
                ShiftLightTDirection.Prompt = GlobalVars.Texts.ChooseShiftLightDirectionText;

                var ShiftTypeOptionlayout = new LinearLayout(mainView.act);
                ShiftTypeOptionlayout.Focusable = true;
                ShiftTypeOptionlayout.FocusableInTouchMode = true;
                // The bar option area is half the main layout width, or the width divided by 1.2
                // in portrait. Its grid has 5 rows, of which the type and direction use the first
                // two.
                int shiftTypeWidth = (int)(mainView.act.MainLayout.Width / 2f);
                if (Activity1.act.Orientation == Android.Content.Res.Orientation.Portrait)
                    shiftTypeWidth = (int)(mainView.act.MainLayout.Width / 1.2f);
                ShiftTypeOptionlayout.LayoutParameters = new LinearLayout.LayoutParams(shiftTypeWidth, ViewGroup.LayoutParams.WrapContent);
                var ShiftTypeOptionlayout_Grid = CreateAndAddGrid(ShiftTypeOptionlayout, mainView, 5);

                AddToGrid(ShiftTypeOptionlayout_Grid, GetText(GlobalVars.Texts.ChooseShiftLightTypeTitle), 1, 1);
                AddToGrid(ShiftTypeOptionlayout_Grid, ShiftLightType, 1, 2);

                AddToGrid(ShiftTypeOptionlayout_Grid, GetText(GlobalVars.Texts.ChooseShiftLightDirectionTitle), 2, 1);
                AddToGrid(ShiftTypeOptionlayout_Grid, ShiftLightTDirection, 2, 2);

                BaseLayout.AddView(ShiftTypeOptionlayout);
                // An edited bar restores its type and direction by spinner position;
                // LastSelectedItem is a GUIItemShiftlightrow here because the type came from it.
                if (LastSelectedItem != null)
                {
                    var gshiftlightrow = (GUIItemShiftlightrow)LastSelectedItem;

                    switch (gshiftlightrow.ShiftLightType)
                    {
                        case TalreRo.ShiftLightType.GreenYellowRed:
                            ShiftLightType.SetSelection(0);
                            break;
                        case TalreRo.ShiftLightType.BlueIndicator:
                            ShiftLightType.SetSelection(1);
                            break;
                        case TalreRo.ShiftLightType.Stretch:
                            ShiftLightType.SetSelection(2);
                            break;
                    }

                    switch (gshiftlightrow.ShiftLightDirection)
                    {
                        case ShiftLightDirection.LeftToRight:
                            ShiftLightTDirection.SetSelection(0);
                            break;
                        case ShiftLightDirection.RightToLeft:
                            ShiftLightTDirection.SetSelection(1);
                            break;
                        case ShiftLightDirection.OutToMiddle:
                            ShiftLightTDirection.SetSelection(2);
                            break;
                    }

                    
                }
            }

            List<RealtimeDataHandler.RTNameIndexPair> SwitchItemNamesList = new List<RealtimeDataHandler.RTNameIndexPair>();
            Spinner SwitchItemNameSpin = new Spinner(Activity1.act);

            // ReturnToOffAfter and EnableSymbol are fields that SwitchItemNameSpin_ItemSelected
            // reads. They are recreated on each dialog build, so that handler works on this
            // dialog's controls.
            ReturnToOffAfter = new TalreRo.Components.Input(mainView, true);
            EnableSymbol = new CheckBox(mainView.act);

            Spinner IconSpinner = new Spinner(mainView.act);

            var PassiveColorBtn = new ColorPickerButton(mainView.act);
            var ActiveColorBtn = new ColorPickerButton(mainView.act);

            if (itemType == ItemType.SWITCH)
            {
                // Switch options sit in a left grid of general settings and a right grid of symbol
                // settings, split by a divider. The right grid and divider are visible only while
                // the symbol option is checked. The area is the main width divided by 1.5, or by
                // 1.2 in portrait.
                var SwitchYSetttingLayout = new LinearLayout(mainView.act);
                SwitchYSetttingLayout.Focusable = true;
                SwitchYSetttingLayout.FocusableInTouchMode = true;
                int switchSettingsWidth = (int)(mainView.act.MainLayout.Width / 1.5f);
                if (Activity1.act.Orientation == Android.Content.Res.Orientation.Portrait)
                    switchSettingsWidth = (int)(mainView.act.MainLayout.Width / 1.2f);
                SwitchYSetttingLayout.LayoutParameters = new LinearLayout.LayoutParams(switchSettingsWidth, ViewGroup.LayoutParams.WrapContent);
                var LeftSideSwitchGrid = CreateAndAddGrid(SwitchYSetttingLayout, mainView, 5);
                var VLine = CreateVericalLine(mainView);
                SwitchYSetttingLayout.AddView(VLine);
                var RightSideSwitchGrid = CreateAndAddGrid(SwitchYSetttingLayout, mainView, 5);


                // Each function name is paired with its switch index in the order 0, 9, 1 to 8.
                // Positions 0 and 1 therefore hold indexes 0 and 9, the pair
                // SwitchItemNameSpin_ItemSelected treats differently.
                SwitchItemNamesList.Add(new RealtimeDataHandler.RTNameIndexPair(BTComHandlerTask.SwitchHandler.getSwitchName(0), 0));
                SwitchItemNamesList.Add(new RealtimeDataHandler.RTNameIndexPair(BTComHandlerTask.SwitchHandler.getSwitchName(9), 9));
                SwitchItemNamesList.Add(new RealtimeDataHandler.RTNameIndexPair(BTComHandlerTask.SwitchHandler.getSwitchName(1), 1));
                SwitchItemNamesList.Add(new RealtimeDataHandler.RTNameIndexPair(BTComHandlerTask.SwitchHandler.getSwitchName(2), 2));
                SwitchItemNamesList.Add(new RealtimeDataHandler.RTNameIndexPair(BTComHandlerTask.SwitchHandler.getSwitchName(3), 3));
                SwitchItemNamesList.Add(new RealtimeDataHandler.RTNameIndexPair(BTComHandlerTask.SwitchHandler.getSwitchName(4), 4));
                SwitchItemNamesList.Add(new RealtimeDataHandler.RTNameIndexPair(BTComHandlerTask.SwitchHandler.getSwitchName(5), 5));
                SwitchItemNamesList.Add(new RealtimeDataHandler.RTNameIndexPair(BTComHandlerTask.SwitchHandler.getSwitchName(6), 6));
                SwitchItemNamesList.Add(new RealtimeDataHandler.RTNameIndexPair(BTComHandlerTask.SwitchHandler.getSwitchName(7), 7));
                SwitchItemNamesList.Add(new RealtimeDataHandler.RTNameIndexPair(BTComHandlerTask.SwitchHandler.getSwitchName(8), 8));
                
                // Four more functions, indexes 10 to 13, named from buttons 0 to 3 with the second
                // getSwitchName argument set, are offered only when the ECU firmware version
                // reaches UseExtraButtons_RequiredECUFirmware.
                if (Activity1.act.EcuFWVersion >= GlobalVars.UseExtraButtons_RequiredECUFirmware)
                {
                    SwitchItemNamesList.Add(new RealtimeDataHandler.RTNameIndexPair(BTComHandlerTask.SwitchHandler.getSwitchName(0, true), 10));
                    SwitchItemNamesList.Add(new RealtimeDataHandler.RTNameIndexPair(BTComHandlerTask.SwitchHandler.getSwitchName(1, true), 11));
                    SwitchItemNamesList.Add(new RealtimeDataHandler.RTNameIndexPair(BTComHandlerTask.SwitchHandler.getSwitchName(2, true), 12));
                    SwitchItemNamesList.Add(new RealtimeDataHandler.RTNameIndexPair(BTComHandlerTask.SwitchHandler.getSwitchName(3, true), 13));
                }

                SwitchItemNameSpin.Adapter = new ArrayAdapter<RealtimeDataHandler.RTNameIndexPair>(Activity1.act, Android.Resource.Layout.SimpleListItem1, SwitchItemNamesList);
                SwitchItemNameSpin.SetBackgroundResource(Resource.Drawable.spinner_bg);
                SwitchItemNameSpin.Prompt = GlobalVars.Texts.SwitchFunctionText;

                // An edited switch selects the entry whose index equals its ItemIndex. With no
                // match, the spinner stays on its first entry.
                if (selectedItem != null)
                {
                    for (int i = 0; i < SwitchItemNamesList.Count; i++)
                    {
                        if (SwitchItemNamesList[i].Index == selectedItem.ItemIndex)
                        {
                            SwitchItemNameSpin.SetSelection(i);
                            break;
                        }
                    }
                }
                // The handler is attached after the initial selection. The spinner reports its
                // selection once it is laid out, and that sets the timer, touch control and symbol
                // visibility for the chosen function.
                SwitchItemNameSpin.ItemSelected += SwitchItemNameSpin_ItemSelected;

                if (selectedItem != null)
                {
                    ReturnToOffAfter.Textvalue = (selectedItem as GUIItemSwitch).ReturnToOffAfterMS.ToString();
                }
                // The timer and touch control start hidden and are revealed by that handler for
                // the matching functions.
                ReturnToOffAfter.Layout.Visibility = ViewStates.Gone;

                EnableControl = new CheckBox(mainView.act);
                EnableControl.Visibility = ViewStates.Gone;
                if (selectedItem != null)
                {
                    EnableControl.Checked = (selectedItem as GUIItemSwitch).EnableControl;
                }

                // Icon names come from IconLoader.Icons in order, so the spinner position indexes
                // the same sequence when the symbol is saved.
                IconSpinner.Adapter = new TalreRo.Components.SpinnerAdapter<string>(mainView.act, Android.Resource.Layout.SimpleListItem1,
                    IconLoader.Icons.Select(x => x.Item1).ToArray(), 14);
                IconSpinner.SetBackgroundResource(Resource.Drawable.spinner_bg);
                IconSpinner.Prompt = GlobalVars.Texts.ChooseSymbolTitle;

                // A new switch defaults to green when active and gray when passive.
                ActiveColorBtn.Text = "";
                ActiveColorBtn.SetColor((int)Color.Green);

                PassiveColorBtn.Text = "";
                PassiveColorBtn.SetColor((int)Color.Gray);
                // For an edited switch, which is a GUIItemSwitch here, the icon is found by name
                // and the symbol state and colours are restored. The size list is rebuilt with the
                // square flag taken from UsePushButton, since symbol switches offer only 1x1, 2x2
                // and 3x3. The adapter is replaced to match and the saved size is reselected.
                if (LastSelectedItem != null)
                {
                    var lastSwitch = (GUIItemSwitch)LastSelectedItem;
                    IconSpinner.SetSelection(Xamarin.Forms.Internals.EnumerableExtensions.IndexOf(IconLoader.Icons,
                        x => x.Item1 == lastSwitch.ActiveIconName));
                    EnableSymbol.Checked = lastSwitch.UsePushButton;
                    RightSideSwitchGrid.Visibility = EnableSymbol.Checked ? ViewStates.Visible : ViewStates.Gone;
                    VLine.Visibility = EnableSymbol.Checked ? ViewStates.Visible : ViewStates.Gone;

                    PassiveColorBtn.SetColor((int)lastSwitch.PassiveColor);
                    ActiveColorBtn.SetColor((int)(lastSwitch.ActiveColor));

                    gridSizeList = CreateAndAddSize(itemType, gridSizeList, lastSwitch.UsePushButton);

                    ItemSizeSpin.Adapter = new TalreRo.Components.SpinnerAdapter<GridSize>(mainView.act, Android.Resource.Layout.SimpleListItem1, gridSizeList.ToArray(), 14);

                    SetLastSpinValue(itemType, LastSelectedItem, ItemSizeSpin, gridSizeList);
                }
                else
                {
                    EnableSymbol.Checked = false;
                    RightSideSwitchGrid.Visibility = ViewStates.Gone;
                    VLine.Visibility = ViewStates.Gone;
                }

                // Toggling the symbol option rebuilds the size list and adapter together and jumps
                // to the first size; checking it cuts 1x1 through 5x3 down to 1x1, 2x2 and 3x3.
                // The captured local gridSizeList is reassigned, so the button handler indexes the
                // new list. The right grid and divider follow the box.
                EnableSymbol.CheckedChange += (sender, e) =>
                {
                    gridSizeList = CreateAndAddSize(itemType, gridSizeList, e.IsChecked);
                    ItemSizeSpin.Adapter = new TalreRo.Components.SpinnerAdapter<GridSize>(mainView.act, Android.Resource.Layout.SimpleListItem1, gridSizeList.ToArray(), 14);
                    ItemSizeSpin.SetSelection(0);

                    RightSideSwitchGrid.Visibility = e.IsChecked ? ViewStates.Visible : ViewStates.Gone;
                    VLine.Visibility = e.IsChecked ? ViewStates.Visible : ViewStates.Gone;
                };

                AddToGrid(LeftSideSwitchGrid, GetTitleText(GlobalVars.Texts.SettingTitle), 1, 1);

                AddToGrid(LeftSideSwitchGrid, GetText(GlobalVars.Texts.SwitchFunctionTitle), 2, 1);
                AddToGrid(LeftSideSwitchGrid, SwitchItemNameSpin, 2, 2);

                // The label fields are assigned here so SwitchItemNameSpin_ItemSelected can toggle
                // them. The symbol option sits in row 4 and touch control in row 5.
                ReturnToOffAfterLabel = GetText(GlobalVars.Texts.SwitchReturnText);
                AddToGrid(LeftSideSwitchGrid, ReturnToOffAfterLabel, 3, 1);
                AddToGrid(LeftSideSwitchGrid, ReturnToOffAfter.Layout, 3, 2);

                EnableControlLabel = GetText(GlobalVars.Texts.SwitchTouchControlText);
                EnableControlLabel.Visibility = ViewStates.Gone;
                AddToGrid(LeftSideSwitchGrid, EnableControlLabel, 5, 1);
                AddToGrid(LeftSideSwitchGrid, EnableControl, 5, 2);

                EnableSymbolLabel = GetText(GlobalVars.Texts.UseSymbolText);
                AddToGrid(LeftSideSwitchGrid, EnableSymbolLabel, 4, 1);
                AddToGrid(LeftSideSwitchGrid, EnableSymbol, 4, 2);
                
                AddToGrid(RightSideSwitchGrid, GetTitleText(GlobalVars.Texts.SymbolSettingText), 1, 1);

                AddToGrid(RightSideSwitchGrid, GetText(GlobalVars.Texts.ChooseSymbolText), 2, 1);
                AddToGrid(RightSideSwitchGrid, IconSpinner, 2, 2);

                AddToGrid(RightSideSwitchGrid, GetText(GlobalVars.Texts.ChoosePassiveColorText), 3, 1);
                AddToGrid(RightSideSwitchGrid, PassiveColorBtn.FrameLayout, 3, 2);

                AddToGrid(RightSideSwitchGrid, GetText(GlobalVars.Texts.ChooseActiveColorText), 4, 1);
                AddToGrid(RightSideSwitchGrid, ActiveColorBtn.FrameLayout, 4, 2);

                BaseLayout.AddView(SwitchYSetttingLayout);
            }

            if (itemType == ItemType.ShiftLightRow)
            {
                // For bars, each size change swaps the direction labels. A size no taller than
                // wide, such as 8x1, gets left/right labels; a taller one, such as 1x8, gets
                // top/bottom labels. Because the direction adapter is replaced, an edited bar's
                // saved type and direction positions are selected again.
                ItemSizeSpin.ItemSelected += (o, s) =>
                {
                    List<ShiftLightDirectionMap> ShiftLightTDirectionList = new List<ShiftLightDirectionMap>();
                    GridSize sizeToSet = gridSizeList[ItemSizeSpin.SelectedItemPosition];
                    if (sizeToSet.Y <= sizeToSet.X)
                        ShiftLightTDirectionList = new List<ShiftLightDirectionMap>()
                    {
                        new ShiftLightDirectionMap("Left to right", ShiftLightDirection.LeftToRight),
                        new ShiftLightDirectionMap("Right to left", ShiftLightDirection.RightToLeft),
                        new ShiftLightDirectionMap("Symmetrical progression", ShiftLightDirection.OutToMiddle)
                    };
                    else
                        ShiftLightTDirectionList = new List<ShiftLightDirectionMap>()
                    {
                        new ShiftLightDirectionMap("Top to bottom ", ShiftLightDirection.RightToLeft),
                        new ShiftLightDirectionMap("Bottom to top", ShiftLightDirection.LeftToRight),
                        new ShiftLightDirectionMap("Symmetrical progression", ShiftLightDirection.OutToMiddle)
                    };

                    ShiftLightTDirection.Adapter = new ArrayAdapter<ShiftLightDirectionMap>(mainView.act, Android.Resource.Layout.SimpleListItem1, ShiftLightTDirectionList);

                    if (LastSelectedItem != null)
                    {
                        var gshiftlightrow = (GUIItemShiftlightrow)LastSelectedItem;
                        switch (gshiftlightrow.ShiftLightType)
                        {
                            case TalreRo.ShiftLightType.GreenYellowRed:
                                ShiftLightType.SetSelection(0);
                                break;
                            case TalreRo.ShiftLightType.BlueIndicator:
                                ShiftLightType.SetSelection(1);
                                break;
                            case TalreRo.ShiftLightType.Stretch:
                                ShiftLightType.SetSelection(2);
                                break;
                        }
                        switch (gshiftlightrow.ShiftLightDirection)
                        {
                            case ShiftLightDirection.LeftToRight:
                                ShiftLightTDirection.SetSelection(0);
                                break;
                            case ShiftLightDirection.RightToLeft:
                                ShiftLightTDirection.SetSelection(1);
                                break;
                            case ShiftLightDirection.OutToMiddle:
                                ShiftLightTDirection.SetSelection(2);
                                break;
                        }
                    }
                };
            }

            // Selects the edited item's current size, or the last size offered for a new gauge. It
            // runs after the switch branch may have rebuilt the list.
            SetLastSpinValue(itemType, selectedItem, ItemSizeSpin, gridSizeList);

            // Value mappers, warning lights and icons build their own editors into BaseLayout. A
            // new object is created first when nothing is being edited, and the same object reads
            // the editor values back when the button is pressed.
            if (itemType == ItemType.VALUEMAPPER)
            {
                if (selectedItem == null)
                    selectedItem = new GUIItemValueMapper();

                ((GUIItemValueMapper)selectedItem).ShowEditor(BaseLayout, mainView);
            }

            if (itemType == ItemType.WARNINGLIGHT)
            {
                if (selectedItem == null)
                    selectedItem = new GUIItemWarningLight();

                ((GUIItemWarningLight)selectedItem).ShowEditor(BaseLayout, mainView);
            }

            if (itemType == ItemType.ICON)
            {
                if (selectedItem == null)
                    selectedItem = new GUIItemIcon();

                ((GUIItemIcon)selectedItem).ShowEditor(BaseLayout, mainView);
            }

            // These are placeholder inputs. The gauge and linear gauge branches replace the range
            // inputs with editors shown in the dialog, and the button handler reads them only for
            // those types.
            var rangeLowEdit = new TalreRo.Components.Input();
            var rangeHighEdit = new TalreRo.Components.Input();
            var stepCountEdit = new TalreRo.Components.Input();

            Spinner ItemScaleSpin = new Spinner(mainView.act);
            CheckBox showGhostCheckBoxMax = new CheckBox(mainView.act);
            CheckBox showGhostCheckBoxMin = new CheckBox(mainView.act);
            CheckBox showSubPointer = new CheckBox(mainView.act);

            Spinner ItemRedlineSpin = new Spinner(mainView.act);
            TalreRo.Components.Input redlineEdit = new TalreRo.Components.Input();


            if (itemType == ItemType.GAUGE)
            {
                // Gauge options fill a left grid of range, step count, marker scale and redline
                // settings and a right grid of check boxes, split by a divider. The area is the
                // main width divided by 1.8, or by 1.2 in portrait.
                var GaugeOptionslayout = new LinearLayout(mainView.act);
                GaugeOptionslayout.Focusable = true;
                GaugeOptionslayout.FocusableInTouchMode = true;
                int gaugeOptionsWidth = (int)(mainView.act.MainLayout.Width / 1.8f);
                if (Activity1.act.Orientation == Android.Content.Res.Orientation.Portrait)
                    gaugeOptionsWidth = (int)(mainView.act.MainLayout.Width / 1.2f);
                GaugeOptionslayout.LayoutParameters = new LinearLayout.LayoutParams(gaugeOptionsWidth, ViewGroup.LayoutParams.WrapContent);
                BaseLayout.AddView(GaugeOptionslayout);

                var leftGrid = CreateAndAddGrid(GaugeOptionslayout, mainView);

                rangeLowEdit = new TalreRo.Components.Input(mainView, true, 0);
                AddToGrid(leftGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.RangeMinTitle }, 1, 1);
                AddToGrid(leftGrid, rangeLowEdit.Layout, 1, 2);

                rangeHighEdit = new TalreRo.Components.Input(mainView, true, 10000);
                AddToGrid(leftGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.RangeMaxTitle }, 2, 1);
                AddToGrid(leftGrid, rangeHighEdit.Layout, 2, 2);

                AddToGrid(leftGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.StepCountTitle }, 3, 1);
                stepCountEdit = new TalreRo.Components.Input(mainView, true, 10000);
                AddToGrid(leftGrid, stepCountEdit.Layout, 3, 2);

                // The scale entries run 1, 10, 100, 1000. Restoring MarkerScale from an item and
                // saving it from the spinner both use the same order.
                List<string> ItemScaleList = new List<string>();
                ItemScaleList.Add("x 1");
                ItemScaleList.Add("x 10");
                ItemScaleList.Add("x 100");
                ItemScaleList.Add("x 1000");

                ItemScaleSpin.Adapter = new TalreRo.Components.SpinnerAdapter<string>(mainView.act, Android.Resource.Layout.SimpleListItem1,
                    ItemScaleList.ToArray(), 14);
                ItemScaleSpin.SetBackgroundResource(Resource.Drawable.spinner_bg);
                ItemScaleSpin.Prompt = GlobalVars.Texts.ScaleText;

                AddToGrid(leftGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.ScaleTitle }, 4, 1);
                AddToGrid(leftGrid, ItemScaleSpin, 4, 2);

                // The redline entries run None, High, Low, which the restore and save code map to
                // RedlineEnum positions 0 to 2.
                List<string> ItemRedlineList = new List<string>();
                ItemRedlineList.Add(GlobalVars.Texts.RedlineNoneText);
                ItemRedlineList.Add(GlobalVars.Texts.RedlineHighText);
                ItemRedlineList.Add(GlobalVars.Texts.RedlineLowText);

                ItemRedlineSpin.Adapter = new TalreRo.Components.SpinnerAdapter<string>(mainView.act, Android.Resource.Layout.SimpleListItem1,
                    ItemRedlineList.ToArray(), 14);
                ItemRedlineSpin.SetBackgroundResource(Resource.Drawable.spinner_bg);
                ItemRedlineSpin.Prompt = GlobalVars.Texts.RedlineSelectTitle;

                AddToGrid(leftGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.RedlineTitle }, 5, 1);
                AddToGrid(leftGrid, ItemRedlineSpin, 5, 2);

                var redlineValueText = AddToGrid(leftGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.RedlineValueTitle }, 6, 1);
                redlineEdit = new Input(mainView, true, 1000);
                AddToGrid(leftGrid, redlineEdit.Layout, 6, 2);
               
                var verticalLine = CreateVericalLine(mainView);
                GaugeOptionslayout.AddView(verticalLine);
                var rightGrid = CreateAndAddGrid(GaugeOptionslayout, mainView);

                AddToGrid(rightGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.ShowGhostMinTitle }, 1, 1);
                showGhostCheckBoxMin.Checked = false;
                AddToGrid(rightGrid, showGhostCheckBoxMin, 1, 2);
                showGhostCheckBoxMin.ScaleX = 0.6f;
                showGhostCheckBoxMin.ScaleY = 0.6f;

                AddToGrid(rightGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.ShowGhostMaxTitle }, 2, 1);
                showGhostCheckBoxMax.Checked = false;
                AddToGrid(rightGrid, showGhostCheckBoxMax, 2, 2);
                showGhostCheckBoxMax.ScaleX = 0.6f;
                showGhostCheckBoxMax.ScaleY = 0.6f;

                showSubPointer.Checked = false;
                // The needle and rev limit options are both placed in row 3 of the right grid, in
                // the same cells, so visibility decides which one shows. The needle is shown and
                // checked when the edited item's data index is in GlobalVars.lambdaIndexList.
                var needleText = AddToGrid(rightGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.LambdaTargetNeedle }, 3, 1);
                AddToGrid(rightGrid, showSubPointer, 3, 2);
                showSubPointer.ScaleX = 0.6f;
                showSubPointer.ScaleY = 0.6f;
                if (selectedItem != null && GlobalVars.lambdaIndexList.Contains(Activity1.act.rtDataHandler[selectedItem.ItemIndex].Index))
                {
                    showSubPointer.Visibility = ViewStates.Visible;
                    needleText.Visibility = ViewStates.Visible;
                    showSubPointer.Checked = true;
                }
                else
                {
                    showSubPointer.Visibility = ViewStates.Invisible;
                    needleText.Visibility = ViewStates.Invisible;
                    showSubPointer.Checked = false;
                }

                // Rev limit starts unchecked and is visible only when the edited item uses value
                // index 61; its saved state is restored by the settings handler below.
                var revLimitText = AddToGrid(rightGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.ShowRevLimitTitle }, 3, 1);
                showRevLimitBox.Checked = false;
                AddToGrid(rightGrid, showRevLimitBox, 3, 2);
                showRevLimitBox.ScaleX = 0.6f;
                showRevLimitBox.ScaleY = 0.6f;
                if (selectedItem != null && selectedItem.ItemIndex == 61)
                {
                    showRevLimitBox.Visibility = ViewStates.Visible;
                    revLimitText.Visibility = ViewStates.Visible;
                    showRevLimitBox.Checked = false;
                }
                else
                {
                    showRevLimitBox.Checked = false;
                    revLimitText.Visibility = ViewStates.Invisible;
                    showRevLimitBox.Visibility = ViewStates.Invisible;
                }

                // The redline value row is hidden while the type is None (position 0); Invisible
                // keeps its space in the grid.
                ItemRedlineSpin.ItemSelected += (a, b) =>
                {
                    if (ItemRedlineSpin.SelectedItemPosition == 0)
                    {
                        redlineEdit.Layout.Visibility = ViewStates.Invisible;
                        redlineValueText.Visibility = ViewStates.Invisible;
                    }
                    else
                    {
                        redlineEdit.Layout.Visibility = ViewStates.Visible;
                        redlineValueText.Visibility = ViewStates.Visible;
                    }
                };

                // While the value picker still shows the edited gauge's own index, this restores
                // every saved setting and stops. Otherwise it applies defaults for the new value.
                // The needle follows lambdaIndexList, and index 61 selects scale x1000 and shows
                // the rev limit label, while other values select x1. The redline type resets to
                // None and the redline value takes the data's MaxValue. The range fields are left
                // as they are.
                EventHandler updateGaugeSettingsHandler = (object sender, EventArgs e) =>
                {
                    Console.WriteLine("updating Gauge");

                    if (LastSelectedItem != null)
                    {
                        var CurrentItem = (GUIItemGauge)LastSelectedItem;

                        if (CurrentItem.ItemIndex == RTValueControl?.SelectedItem().Index)
                        {
                            rangeLowEdit.Textvalue = CurrentItem.MinValue.ToString();
                            rangeHighEdit.Textvalue = CurrentItem.MaxValue.ToString();

                            showGhostCheckBoxMax.Checked = CurrentItem.ShowGhostMax;
                            showGhostCheckBoxMin.Checked = CurrentItem.ShowGhostMin;
                            showRevLimitBox.Checked = CurrentItem.ShowRevLimit;
                            showSubPointer.Checked = CurrentItem.ShowSubPointer;

                            // A MarkerScale other than 1, 10, 100 or 1000 leaves the scale spinner
                            // where it was.
                            if (CurrentItem.MarkerScale == 1)
                            {
                                ItemScaleSpin.SetSelection(0);
                            }
                            else if (CurrentItem.MarkerScale == 10)
                            {
                                ItemScaleSpin.SetSelection(1);
                            }
                            else if (CurrentItem.MarkerScale == 100)
                            {
                                ItemScaleSpin.SetSelection(2);
                            }
                            else if (CurrentItem.MarkerScale == 1000)
                            {
                                ItemScaleSpin.SetSelection(3);
                            }

                            switch (CurrentItem.RedLineType)
                            {
                                case GUIItemGauge.RedlineEnum.None:
                                    ItemRedlineSpin.SetSelection(0);
                                    break;
                                case GUIItemGauge.RedlineEnum.High:
                                    ItemRedlineSpin.SetSelection(1);
                                    break;
                                case GUIItemGauge.RedlineEnum.Low:
                                    ItemRedlineSpin.SetSelection(2);
                                    break;
                            }
                            redlineEdit.Textvalue = CurrentItem.RedLineStart.ToString();

                            // The unit restore matches the text handler above: a saved unit is
                            // found by text, an empty one selects Default, and data without units
                            // clears CustomUnit.
                            if (Activity1.act.rtDataHandler[selectedItem.ItemIndex].Units != null)
                            {
                                if (CurrentItem.CustomUnit != null && CurrentItem.CustomUnit != "")
                                {
                                    if (CustomUnitSpin.Adapter != null)
                                    {
                                        for (int i = 0; i < CustomUnitSpin.Adapter.Count; i++)
                                        {
                                            if (CurrentItem.CustomUnit == CustomUnitSpin.Adapter.GetItem(i).ToString())
                                            {
                                                CustomUnitSpin.SetSelection(i);
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (CustomUnitSpin.Adapter != null &&
                                            CustomUnitSpin.Adapter.Count > 0)
                                    {
                                        CustomUnitSpin.SetSelection(0);
                                    }
                                }
                            }
                            else
                            {
                                CurrentItem.CustomUnit = "";
                            }

                            return;
                        }
                    }

                    // This is reached for new gauges and after the user picks another value; the
                    // picker's selected index looks up that value's data.
                    var selectedData = Activity1.act.rtDataHandler[RTValueControl.SelectedItem().Index];
                    if (selectedData != null)
                    {
                        if (GlobalVars.lambdaIndexList.Contains(selectedData.Index))
                        {
                            showSubPointer.Visibility = ViewStates.Visible;
                            showSubPointer.Checked = true;
                            needleText.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            showSubPointer.Visibility = ViewStates.Invisible;
                            showSubPointer.Checked = false;
                            needleText.Visibility = ViewStates.Invisible;
                        }

                        if (selectedData.Index == 61)
                        {
                            revLimitText.Visibility = ViewStates.Visible;
                            ItemScaleSpin.SetSelection(3);
                        }
                        else
                        {
                            revLimitText.Visibility = ViewStates.Invisible;
                            ItemScaleSpin.SetSelection(0);
                        }

                        ItemRedlineSpin.SetSelection(0);
                        redlineEdit.Textvalue = selectedData.MaxValue.ToString();
                    }
                };

                // Restores the saved step count while the picker still shows the edited gauge's
                // own value. Otherwise it recomputes the count from the current range text, using
                // GUIItemGauge.CalcStepCountFromRange with a third argument of 1. A range field
                // that does not parse counts as 0, since TryParse sets its output to 0 on failure.
                EventHandler updateStepCountHandler = (object sender, EventArgs e) =>
                {
                    if (LastSelectedItem != null)
                    {
                        var CurrentItem = (GUIItemGauge)LastSelectedItem;
                        if (CurrentItem.ItemIndex == RTValueControl.SelectedItem().Index)
                        {
                            stepCountEdit.Textvalue = CurrentItem.StepCount.ToString();
                            return;
                        }
                    }
                    double.TryParse(rangeLowEdit.Textvalue, out double Min);
                    double.TryParse(rangeHighEdit.Textvalue, out double Max);
                    stepCountEdit.Textvalue = GUIItemGauge.CalcStepCountFromRange(Min, Max, 1).ToString();
                };

                // Editing either range field recomputes the step count; the handler ignores the
                // sender it is passed.
                rangeHighEdit.editText.AfterTextChanged += (object a, Android.Text.AfterTextChangedEventArgs b) =>
                {
                    updateStepCountHandler(true, null);
                };
                rangeLowEdit.editText.AfterTextChanged += (object a, Android.Text.AfterTextChangedEventArgs b) =>
                {
                    updateStepCountHandler(true, null);
                };
                // On a value change the step count handler runs before the settings handler,
                // because C# events call handlers in the order they were subscribed.
                RTValueControl.ItemSelected += () =>
                {
                    updateStepCountHandler(null, null);
                };
                // Runs once so a freshly opened dialog shows the edited gauge's settings or the
                // defaults for the preselected value.
                updateGaugeSettingsHandler(null, null);
                RTValueControl.ItemSelected += () =>
                {
                    updateGaugeSettingsHandler(RTValueControl, null);
                };
            }

            // Linear gauge controls are created for every type so the button handler can reference
            // them; only the linear gauge branch fills and places them.
            CheckBox LINEARGUAGE_ShowMinMaxValue = new CheckBox(mainView.act);
            var AreaColorBtn = new ColorPickerButton(mainView.act);
            var MinColorBtn = new ColorPickerButton(mainView.act);
            var MaxColorBtn = new ColorPickerButton(mainView.act);
            var MinOperatingAreaEditor = new Input();
            var MaxOperatingAreaEditor = new Input();
            var TransitionEditor = new Input();

            Spinner lineargaugeInfillColorSp = new Spinner(mainView.act);
            lineargaugeInfillColorSp.SetBackgroundResource(Resource.Drawable.spinner_bg);
            // The chosen name itself is stored on the item and turned into a colour with
            // GUIItemLinearGuage.GetColor. Multi color also reveals the operating-area colour
            // settings.
            List<string> InfillColorList = new List<string>();
            InfillColorList.Add("Red");
            InfillColorList.Add("Green");
            InfillColorList.Add("Blue");
            InfillColorList.Add("Black");
            InfillColorList.Add("White");
            InfillColorList.Add("Gray");
            InfillColorList.Add("Yellow");
            InfillColorList.Add("Multi color");

            if (itemType == ItemType.LINEARGUAGE)
            {
                // Restores an edited linear gauge's settings while the picker still shows its own
                // value. A saved colour name that is not in InfillColorList falls back to the
                // first entry, so an empty name selects Red at position 0.
                EventHandler updatelineargaugesettingshandler = (object sender, EventArgs e) =>
                {
                    var spinner = (GroupListControl)sender;
                    if (LastSelectedItem != null)
                    {
                        var gaugeitem = (GUIItemLinearGuage)LastSelectedItem;
                        if (gaugeitem.ItemIndex == RTValueControl?.SelectedItem().Index)
                        {
                            LINEARGUAGE_ShowMinMaxValue.Checked = gaugeitem.MinMaxEnabled;
                            rangeLowEdit.Textvalue = gaugeitem.MinValue.ToString();
                            rangeHighEdit.Textvalue = gaugeitem.MaxValue.ToString();
                            var colorString = InfillColorList.FirstOrDefault(x => x == gaugeitem.infillColorStr) ?? InfillColorList.First();
                            var index = InfillColorList.ToList().IndexOf(colorString);
                            lineargaugeInfillColorSp.SetSelection(index);
                            MinOperatingAreaEditor.Textvalue = gaugeitem.MinOperatingArea.ToString();
                            MaxOperatingAreaEditor.Textvalue = gaugeitem.MaxOperatingArea.ToString();
                            TransitionEditor.Textvalue = gaugeitem.transitionValue.ToString();
                            AreaColorBtn.SetColor((int)gaugeitem.AreaColor);
                            MinColorBtn.SetColor((int)gaugeitem.MinColor);
                            MaxColorBtn.SetColor((int)gaugeitem.MaxColor);
                        }
                    }
                };
                var verticalLine = CreateVericalLine(mainView);
                // The row starts at the main width divided by 1.6, 750 pixels on a 1200-pixel
                // layout, and is resized when the colour changes.
                int rowWidth = (int)(mainView.act.MainLayout.Width / 1.6f);
                var RowOne = new LinearLayout(mainView.act) { LayoutParameters = new LinearLayout.LayoutParams(rowWidth, ViewGroup.LayoutParams.WrapContent) { TopMargin = 20 } , Orientation = Orientation.Horizontal };
                var RowOne_Grid = CreateAndAddGrid(RowOne, mainView);
                AddToGrid(RowOne_Grid, new TextView(mainView.act) { Text = GlobalVars.Texts.SettingTitle }, 1, 1);

                lineargaugeInfillColorSp.Adapter = new TalreRo.Components.SpinnerAdapter<string>(mainView.act, Android.Resource.Layout.SimpleListItem1,
                    InfillColorList.ToArray(), 14);
                lineargaugeInfillColorSp.Prompt = GlobalVars.Texts.ColorInfillText;
                lineargaugeInfillColorSp.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f);

                AddToGrid(RowOne_Grid, new TextView(mainView.act) { Text = GlobalVars.Texts.ColorTitle }, 3, 1);
                AddToGrid(RowOne_Grid, lineargaugeInfillColorSp, 3, 2);
               
                AddToGrid(RowOne_Grid, new TextView(mainView.act) { Text = GlobalVars.Texts.RangeMinTitle }, 4, 1);
                rangeLowEdit = new TalreRo.Components.Input(mainView, true, 0);
                AddToGrid(RowOne_Grid, rangeLowEdit.Layout, 4, 2);

                AddToGrid(RowOne_Grid, new TextView(mainView.act) { Text = GlobalVars.Texts.RangeMaxTitle }, 5, 1);
                rangeHighEdit = new TalreRo.Components.Input(mainView, true, 1000);
                AddToGrid(RowOne_Grid, rangeHighEdit.Layout, 5, 2);

                RowOne.AddView(verticalLine);

                var rightGrid = CreateAndAddGrid(RowOne, mainView);

                AddToGrid(rightGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.ColorSettings }, 1, 1);

                AddToGrid(rightGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.ChooseHighAreaColor }, 2, 1);
                MaxColorBtn = new ColorPickerButton(mainView.act);
                MaxColorBtn.Text = "";
                MaxColorBtn.SetColor((int)Color.Red);
                MaxColorBtn.FrameLayout.SetForegroundGravity(Android.Views.GravityFlags.End);
                AddToGrid(rightGrid, MaxColorBtn.FrameLayout, 2, 2);

                AddToGrid(rightGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.ChooseOperatingAreaColor }, 3, 1);
                AreaColorBtn = new ColorPickerButton(mainView.act);
                AreaColorBtn.Text = "";
                AreaColorBtn.SetColor((int)Color.Green);
                AreaColorBtn.FrameLayout.SetForegroundGravity(Android.Views.GravityFlags.End);
                AddToGrid(rightGrid, AreaColorBtn.FrameLayout, 3, 2);

                AddToGrid(rightGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.ChooseLowAreaColor }, 4, 1);
                MinColorBtn = new ColorPickerButton(mainView.act);
                MinColorBtn.Text = "";
                MinColorBtn.SetColor((int)Color.Blue);
                MinColorBtn.FrameLayout.SetForegroundGravity(Android.Views.GravityFlags.End);
                AddToGrid(rightGrid, MinColorBtn.FrameLayout, 4, 2);

                AddToGrid(rightGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.OperatingareaTitle }, 5, 1);
                // The min and max editors take weight 2 each and the to label weight 1, so they
                // share the cell in a 2:1:2 ratio.
                var editorContentLayout = new LinearLayout(mainView.act) { LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1) { Gravity = GravityFlags.CenterVertical } };
                MinOperatingAreaEditor = new TalreRo.Components.Input(mainView, true, 50);
                MinOperatingAreaEditor.Layout.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 2);
                editorContentLayout.AddView(MinOperatingAreaEditor.Layout);
                var toLabel = AddItemTextToLayout(ref editorContentLayout, GlobalVars.Texts.OperatingareaToText);
                toLabel.Gravity = GravityFlags.Center;
                toLabel.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1);
                MaxOperatingAreaEditor = new TalreRo.Components.Input(mainView, true, 75);
                MaxOperatingAreaEditor.Layout.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 2);
                editorContentLayout.AddView(MaxOperatingAreaEditor.Layout);
                AddToGrid(rightGrid, editorContentLayout, 5, 2);

                AddToGrid(rightGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.TransitionText }, 6, 1);
                TransitionEditor = new TalreRo.Components.Input(mainView, true, 5);
                AddToGrid(rightGrid, TransitionEditor.Layout, 6, 2);

                // The colour settings stay hidden until Multi color is chosen.
                verticalLine.Visibility = ViewStates.Gone;
                rightGrid.Visibility = ViewStates.Gone;

                // Choosing Multi color shows the colour grid and sets the row to the main width
                // divided by 1.6; any other colour hides it and divides by 2, giving 750 or 600
                // pixels on a 1200-pixel layout. The same LayoutParams object is given to RowOne
                // and Toprow, so the top section takes the same width.
                lineargaugeInfillColorSp.ItemSelected += (o, s) =>
                {
                    // we are in multicolor mode
                    if (InfillColorList[lineargaugeInfillColorSp.SelectedItemPosition] == "Multi color")
                    {
                        verticalLine.Visibility = ViewStates.Visible;
                        rightGrid.Visibility = ViewStates.Visible;
                        rowWidth = (int)(mainView.act.MainLayout.Width / 1.6f);
                    }
                    else
                    {
                        verticalLine.Visibility = ViewStates.Gone;
                        rightGrid.Visibility = ViewStates.Gone;
                        rowWidth = (int)(mainView.act.MainLayout.Width / 2f);
                    }
                    if (RowOne.LayoutParameters is LinearLayout.LayoutParams layout_params)
                    {
                        layout_params.Width = rowWidth;
                        RowOne.LayoutParameters = layout_params;
                        Toprow.LayoutParameters = layout_params;
                        Toprow.RequestLayout();
                        RowOne.RequestLayout();
                    }
                };

                BaseLayout.AddView(RowOne);
                // Runs once now, then on every value change.
                updatelineargaugesettingshandler(null, null);
                RTValueControl.ItemSelected += () =>
                {
                    updatelineargaugesettingshandler(RTValueControl, null);
                };
            }

            // The button reads Add for a new item and Apply when editing.
            var AddButton = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.MyButton), null, 0);
            if (LastSelectedItem == null)
            {
                AddButton.Text = GlobalVars.Texts.AddItemTitle;
            }
            else
            {
                AddButton.Text = GlobalVars.Texts.ApplyButtonText;
            }
            // On press, the handler checks the input, creates the item if it is new, copies every
            // relevant control value onto selectedItem and saves the layout. IsStaticDirty is set
            // at the start and again after saving.
            AddButton.Click += async (a, b) =>
            {
                IsStaticDirty = true;

                // Types other than switch, clock, warning light and shift light bar need a
                // realtime value. Without one, a toast asks for it and nothing is saved.
                if (RTValueControl.SelectedItem().Index == -1 && itemType != GUIGridController.ItemType.SWITCH &&
                    itemType != GUIGridController.ItemType.CLOCK && itemType != GUIGridController.ItemType.WARNINGLIGHT &&
                    itemType != GUIGridController.ItemType.ShiftLightRow)
                {
                    mainView.act.RunOnUiThread(() =>
                    {
                        Toast.MakeText(mainView.act, GlobalVars.Texts.SelectItemText, ToastLength.Long).Show();
                    });
                    return;
                }
                else if (RTValueControl.SelectedItem().Index == -1 && itemType == GUIGridController.ItemType.SWITCH)
                {
                    // For switches, the chosen function index must not already be used by another
                    // switch on any layout. The edited switch itself is excluded, so reapplying
                    // its own function passes.
                    if (guiLayoutList.SelectMany(x => x).Where(x => x.GetType() == typeof(GUIItemSwitch)).Where(x => x.ItemIndex == SwitchItemNamesList[SwitchItemNameSpin.SelectedItemPosition].Index && x != LastSelectedItem).ToList().Count > 0)
                    {
                        DisplaySwitchErrorMessage();
                        return;
                    }
                }

                // New items are built by type, with gauge as the fallback for the remaining types.
                // Warning lights, icons and value mappers keep the object their editor already
                // holds. The item gets the clicked grid position and joins the current layout
                // before its settings are filled in.
                if (NewItem)
                {
                    if (itemType == ItemType.TEXTVALUE)
                        selectedItem = new GUIItemSingleValue();
                    else if (itemType == ItemType.SWITCH)
                        selectedItem = new GUIItemSwitch();
                    else if (itemType == ItemType.LINEARGUAGE)
                        selectedItem = new GUIItemLinearGuage();
                    else if (itemType == ItemType.GRAPH)
                        selectedItem = new GUIItemGraph();
                    else if (itemType == ItemType.CLOCK)
                        selectedItem = new GUIItemClock();
                    else if (itemType == ItemType.ShiftLightRow)
                        selectedItem = new GUIItemShiftlightrow();
                    else if (itemType != ItemType.WARNINGLIGHT && itemType != ItemType.ICON && itemType != ItemType.VALUEMAPPER)
                        selectedItem = new GUIItemGauge();
                    
                    selectedItem.gridPos = new GridPos(lastGridClickPos.X, lastGridClickPos.Y);
                    //add it to grid list.
                    AddGUIItem(selectedItem);
                }

                if (itemType == ItemType.GAUGE || itemType == ItemType.LINEARGUAGE || itemType == ItemType.GRAPH
                     || itemType == ItemType.TEXTVALUE || itemType == ItemType.ICON || itemType == ItemType.VALUEMAPPER)
                {
                    // Value-based types take the picker's index. Index -1 cannot get here for
                    // these types, because the check above returns first.
                    selectedItem.ItemIndex = RTValueControl.SelectedItem().Index;
                    if (itemType == ItemType.GAUGE)
                    {
                        ((GUIItemGauge)selectedItem).SecondItemIndex = SecomdRtValueControl.SelectedItem().Index;
                    }

                }
                else if (itemType == ItemType.CLOCK)
                {
                    // Clocks use fixed settings: value index 10003, a 1-to-12 scale with 12 steps
                    // and 5 small steps.
                    selectedItem.ItemIndex = 10003;
                    ((GUIItemClock)selectedItem).MinValue = 1;
                    ((GUIItemClock)selectedItem).MaxValue = 12;
                    ((GUIItemClock)selectedItem).StepCount = 12;
                    ((GUIItemClock)selectedItem).SmallStepCount = 5;
                }
                else if (itemType == ItemType.WARNINGLIGHT)
                {
                    ((GUIItemWarningLight)selectedItem).SaveEditorValuesToObject(BaseLayout);
                }
                else if (itemType == ItemType.ShiftLightRow)
                {
                    // Spinner positions are mapped through the enum declaration order. For the
                    // type, position 0 saves Gradient rather than the first declared value.
                    var dirLis = Enum.GetValues(typeof(ShiftLightDirection)).Cast<ShiftLightDirection>().ToList();
                    var typeList = Enum.GetValues(typeof(ShiftLightType)).Cast<ShiftLightType>().ToList();
                    ((GUIItemShiftlightrow)selectedItem).ShiftLightDirection = dirLis[ShiftLightTDirection.SelectedItemPosition];
                    ((GUIItemShiftlightrow)selectedItem).ShiftLightType = ShiftLightType.SelectedItemPosition == 0 ? TalreRo.ShiftLightType.Gradient : typeList[ShiftLightType.SelectedItemPosition];
                }
                else
                {
                    // Switches take their function index from the list position. A timer that does
                    // not parse as an integer keeps the previous ReturnToOffAfterMS.
                    selectedItem.ItemIndex = SwitchItemNamesList[SwitchItemNameSpin.SelectedItemPosition].Index;
                    if (int.TryParse(ReturnToOffAfter.Textvalue, out int ReturnToOff))
                    {
                        ((GUIItemSwitch)selectedItem).ReturnToOffAfterMS = ReturnToOff;
                    }

                    ((GUIItemSwitch)selectedItem).EnableControl = EnableControl.Checked;
                    ((GUIItemSwitch)selectedItem).OnMove();
                }

                // The size is taken from gridSizeList at the spinner position, which is the list
                // the adapter was last built from.
                selectedItem.gridSize = gridSizeList[ItemSizeSpin.SelectedItemPosition];

                if (itemType == ItemType.ICON)
                {
                    ((GUIItemIcon)selectedItem).SaveEditorValuesToObject();
                }

                if (itemType == ItemType.VALUEMAPPER)
                {
                    ((GUIItemValueMapper)selectedItem).Save();
                }

                if (itemType == ItemType.GAUGE)
                {
                    GUIItemGauge Gauge = (GUIItemGauge)selectedItem;

                    // Values that do not parse leave the gauge's previous settings in place. The
                    // step count is truncated to an integer, so 12.7 gives 12.
                    if (double.TryParse(rangeLowEdit.Textvalue, out double Value))
                    {
                        Gauge.MinValue = Value;
                    }
                    if (double.TryParse(rangeHighEdit.Textvalue, out Value))
                    {
                        Gauge.MaxValue = Value;
                    }

                    if (double.TryParse(stepCountEdit.Textvalue, out Value))
                    {
                        Gauge.StepCount = (int)Value;
                    }

                    Gauge.ShowGhostMax = showGhostCheckBoxMax.Checked;
                    Gauge.ShowGhostMin = showGhostCheckBoxMin.Checked;
                    Gauge.ShowRevLimit = showRevLimitBox.Checked;
                    Gauge.ShowSubPointer = showSubPointer.Checked;
                    if (ItemScaleSpin.SelectedItemPosition == 0)
                    {
                        Gauge.MarkerScale = 1;
                    }
                    else if (ItemScaleSpin.SelectedItemPosition == 1)
                    {
                        Gauge.MarkerScale = 10;
                    }
                    else if (ItemScaleSpin.SelectedItemPosition == 2)
                    {
                        Gauge.MarkerScale = 100;
                    }
                    else if (ItemScaleSpin.SelectedItemPosition == 3)
                    {
                        Gauge.MarkerScale = 1000;
                    }

                    if (ItemRedlineSpin.SelectedItemPosition == 0)
                    {
                        Gauge.RedLineType = GUIItemGauge.RedlineEnum.None;
                    }
                    else if (ItemRedlineSpin.SelectedItemPosition == 1)
                    {
                        Gauge.RedLineType = GUIItemGauge.RedlineEnum.High;
                    }
                    else if (ItemRedlineSpin.SelectedItemPosition == 2)
                    {
                        Gauge.RedLineType = GUIItemGauge.RedlineEnum.Low;
                    }

                    if (double.TryParse(redlineEdit.Textvalue, out Value))
                    {
                        Gauge.RedLineStart = Value;
                    }
                }

                if (itemType == ItemType.TEXTVALUE || itemType == ItemType.LINEARGUAGE || itemType == ItemType.GAUGE)
                {
                    // For the custom unit, position 0 (Default) stores an empty string and any
                    // other position stores the unit text. Data without units leaves CustomUnit
                    // untouched.
                    if (Activity1.act.rtDataHandler[selectedItem.ItemIndex].Units != null)
                    {
                        if (CustomUnitSpin.SelectedItemPosition == 0)
                        {
                            selectedItem.CustomUnit = "";
                        }
                        else if (CustomUnitSpin.SelectedItem != null)
                        {
                            selectedItem.CustomUnit = CustomUnitSpin.SelectedItem.ToString();
                        }
                    }
                }
                if (itemType == ItemType.TEXTVALUE)
                {
                    var gsvItem = (GUIItemSingleValue)selectedItem;
                    gsvItem.ShowMinMax = showMinMax.Checked;
                    gsvItem.UseAsGearIndicator = UseAsGearIndicator.Checked;
                }

                if (itemType == ItemType.SWITCH)
                {
                    GUIItemSwitch SwitchItem = (GUIItemSwitch)selectedItem;
                    SwitchItem.UsePushButton = EnableSymbol.Checked;
                    // Colours and icon are saved only with the symbol option on; the icon name
                    // comes from IconLoader.Icons at the spinner position.
                    if (EnableSymbol.Checked)
                    {
                        SwitchItem.PassiveColor = PassiveColorBtn.SelectedColor;
                        SwitchItem.ActiveColor = ActiveColorBtn.SelectedColor;

                        SwitchItem.SetIcon(IconLoader.Icons.ElementAt(IconSpinner.SelectedItemPosition).Item1);
                    }
                    SwitchItem.Save();
                }

                if (itemType == ItemType.LINEARGUAGE)
                {
                    GUIItemLinearGuage Gauge = (GUIItemLinearGuage)selectedItem;
                    Gauge.MinMaxEnabled = LINEARGUAGE_ShowMinMaxValue.Checked;
                    var colorIndex = lineargaugeInfillColorSp.SelectedItemPosition;
                    // The stored name is the list entry at the chosen position, turned into a
                    // colour with GetColor. Integer fields that do not parse keep their old
                    // values.
                    Gauge.infillColorStr = InfillColorList.FirstOrDefault(x => x == InfillColorList[colorIndex]);
                    Gauge.infillColor = GUIItemLinearGuage.GetColor(Gauge.infillColorStr);
                    if (double.TryParse(rangeLowEdit.Textvalue, out double result)) { Gauge.MinValue = result; }
                    if (double.TryParse(rangeHighEdit.Textvalue, out result)) { Gauge.MaxValue = result; }
                    Gauge.MinColor = MinColorBtn.SelectedColor;
                    Gauge.AreaColor = AreaColorBtn.SelectedColor;
                    Gauge.MaxColor = MaxColorBtn.SelectedColor;
                    if (int.TryParse(MinOperatingAreaEditor.Textvalue, out int intResult)) { Gauge.MinOperatingArea = intResult; }
                    if (int.TryParse(MaxOperatingAreaEditor.Textvalue, out intResult)) { Gauge.MaxOperatingArea = intResult; }
                    if (int.TryParse(TransitionEditor.Textvalue, out intResult)) { Gauge.transitionValue = intResult; }

                    Gauge.Save();
                }

                // Closes the dialog: dismisses the popup, runs HighlightRemove, saves the current
                // layout with SaveLayoutFromBuffer and clears PopupMenuOpen.
                popUp.Dismiss();

                HighlightRemove();
                SaveLayoutFromBuffer(CurrentLayoutNr);
                PopupMenuOpen = false;
                IsStaticDirty = true;
            };

            var ButtonParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            ButtonParams.TopMargin = 20;
            BaseLayout.AddView(AddButton, ButtonParams);

            return BaseLayout;
        }
    }
}

/*
 * Turns a long press on the dashboard view into an action chosen from the last touch position and
 * the current tab. The action is one of four: toggling the log when the logo is pressed, resetting
 * codes on the diagnostic tab, opening the logger settings menu over the logger area, or opening
 * an edit or add-item popup for the grid. The handler reads lastTouchPosX, lastTouchPosY and
 * lastGridClickPos but never sets them, so they must already be updated when it runs. Every popup
 * button dismisses the shared popUp and either clears PopupMenuOpen or opens a follow-up popup and
 * sets it again.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Timers;

namespace TalreRo
{
    public partial class GUIGridController
    {
        /// <summary>
        /// Long-click handler for the grid view. It builds the popup contents into one vertical
        /// LinearLayout and hands them to CreateAndDisplayPopup. Several branches return early, and
        /// on those paths e.Handled is never set.
        /// </summary>
        private void HandleLongClick(object sender, View.LongClickEventArgs e)
        {
            // MoveMode is set to true by the Move button further down, so once an item is being
            // moved, long presses do nothing here, not even close an open popup.
            if (MoveMode)
                return; // Do nothing while moving an item

            //Close any open menu whatever long click
            if (popUp != null && PopupMenuOpen)
            {
                // The flag is cleared together with the dismiss so the rest of the class sees the
                // popup as closed. A popup is only dismissed when popUp exists and the flag says
                // it is open.
                PopupMenuOpen = false;
                popUp.Dismiss();
            }

            //Toggle the log when the logo is long pressed
            if (mainView.thread.logoRect.Contains(lastTouchPosX, lastTouchPosY))
            {
                // ShowLog and Hidelog are posted with RunOnUiThread so the log view is changed on
                // the activity's UI thread. This block does not return, so a logo press inside a
                // valid grid area still goes on to open a menu below.
                if (mainView.act.IsLogHidden)
                {
                    mainView.act.RunOnUiThread(mainView.act.ShowLog);
                }
                else if (!mainView.act.IsLogHidden)
                {
                    mainView.act.RunOnUiThread(mainView.act.Hidelog);
                }
            }

            //Don't open any menu if outside valid areas
            if (lastGridClickPos.Y == -1)
                return;

            // On the diagnostic tab, when gauges are not displayed, a long press sets the static
            // resetCELCommand flag, calls ResetCelCodes and stops. No item lookup, highlight or
            // popup happens on this path.
            if(CurrentSelectedTab == DiagnostictabIndex && !displayGauges)
            {
                BTComHandlerTask.resetCELCommand = true;
                mainView.celHandler.ResetCelCodes(); //Send reset command
                return;
            }

            // Root view for whichever popup gets built: 10 px padding left, right and bottom, none
            // on top. The button lambdas below capture this variable and reassign it when they
            // open a follow-up popup.
            LinearLayout layout = new LinearLayout(mainView.act);
            layout.SetPadding(10, 0, 10, 10);
            layout.Orientation = Orientation.Vertical;
            // Writes the touch coordinates used for the lookups below to the console.
            Console.WriteLine($"X: {lastTouchPosX}, Y: {lastTouchPosY}");
            // Check if any item exists at the clicked position
            LastSelectedItem = FindItemFromPosition(new Point(lastTouchPosX, lastTouchPosY));
            // The item under the finger is kept in the LastSelectedItem field and highlighted
            // before any menu is chosen. The Edit and Delete handlers later act on that field, not
            // on a local copy.
            if (LastSelectedItem != null)
            {
                HighlightItem(LastSelectedItem);
            }

            // Only the general-menu branch assigns title. The logger branch passes its own fixed
            // title.
            string title;
            // The logger settings menu takes precedence whenever the touch is inside
            // ItemLogger.gridRect on the log tab. Even if an item was found and highlighted above,
            // its edit menu is not shown.
            if (LogtabIndex == CurrentSelectedTab && ItemLogger.gridRect.Contains(lastTouchPosX, lastTouchPosY))
            {
                //Logger setting menu 
                layout.Orientation = Orientation.Vertical;

                // Multi-select list of realtime values. The existing logger channels, taken from
                // the keys of realtimeDataList, are pre-checked. The choices are every realtime
                // group with its children, because the filter is GroupClassEnum.Any.
                GroupListControl groupMultiselector = new GroupListControl(mainView.act, true, false);
                groupMultiselector.Text = GlobalVars.Texts.SelectItemTextLog;
                groupMultiselector.selectedItems = ItemLogger.realtimeDataList.Select(x => x.Key).ToList();
                groupMultiselector.Items = Activity1.act.rtDataHandler.GetRTGroupWithChildsList(RealtimeDataHandler.RTGroupItem.GroupClassEnum.Any);

                // Clicking the list control itself closes the settings popup.
                groupMultiselector.Click += (a, b) =>
                 {
                     popUp.Dismiss();
                     PopupMenuOpen = false;
                 };
                // Local flag captured by the ItemChecked lambda. It is reset at the start of each
                // callback, so it only carries the outcome of the limit check within one check or
                // uncheck.
                bool skipItemlogger = false;
                groupMultiselector.ItemChecked += (int index, bool added) =>
                {
                    skipItemlogger = false;
                    // Adding is refused once ActiveValues has reached maxRTNames. For example,
                    // with a maximum of 8, checking a ninth item while 8 are active unchecks it
                    // again and shows the error dialog; with 7 active, the item is added.
                    // Unchecking is never blocked by this test.
                    if (GUIItemLogger.maxRTNames <= GUIItemLogger.ActiveValues && added)
                    {
                        skipItemlogger = true;
                        groupMultiselector.UncheckItem(index);
                        var alert = new Android.App.AlertDialog.Builder(mainView.act);
                        alert.SetTitle("Error");
                        alert.SetMessage(GlobalVars.Texts.ReachedMaxAllowedRTValueInLogger);
                        // The OK handler does nothing itself; an Android AlertDialog closes when
                        // one of its buttons is pressed.
                        alert.SetPositiveButton("Ok", (senderAlert, args) =>
                        {
                            return;
                        });

                        alert.Show();
                    }

                    // A refused addition falls through both branches, so ItemLogger is not changed
                    // for it.
                    if (added && !skipItemlogger)
                    {
                        ItemLogger.AddRTItem(index);
                    }
                    else if (!added)
                    {
                        ItemLogger.RemoveRTItem(index);
                    }
                    // The logger configuration is saved after every check or uncheck, including
                    // refused ones.
                    SaveLogger();
                };


                // Reset graph button
                Button resetGraphbtn = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.round_btn), null, 0);
                // Buttons in this menu span the popup width, with a 10 px gap above each one.
                FrameLayout.LayoutParams btnResetGraphLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                btnResetGraphLayout.TopMargin = 10;
                resetGraphbtn.LayoutParameters = btnResetGraphLayout;
                resetGraphbtn.Text = GlobalVars.Texts.ResetGraphText;
                resetGraphbtn.Click += (a, b) =>
                {
                    popUp.Dismiss();
                    PopupMenuOpen = false;
                    // The graphs are cleared first and then the view is invalidated, so the next
                    // draw shows the emptied logger.
                    ItemLogger.ResetGraphs();
                    mainView.Invalidate();
                };

                // Remove item button
                Button removeItembtn = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.round_btn), null, 0);
                FrameLayout.LayoutParams btnRemoveLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                btnRemoveLayout.TopMargin = 10;
                removeItembtn.LayoutParameters = btnRemoveLayout;
                removeItembtn.Text = GlobalVars.Texts.RemoveLoggingChannelsText;
                removeItembtn.Click += (a, b) =>
                {
                    popUp.Dismiss();
                    PopupMenuOpen = false;
                    // Removes the logged realtime values, saves the now shorter logger setup, and
                    // redraws.
                    ItemLogger.RemoveRTValues();
                    SaveLogger();
                    mainView.Invalidate();
                };

                // Export to CSV button
                Button exportToCSVBtn = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.round_btn), null, 0);
                FrameLayout.LayoutParams btnExportLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                btnExportLayout.TopMargin = 10;
                exportToCSVBtn.LayoutParameters = btnExportLayout;
                exportToCSVBtn.Text = GlobalVars.Texts.ExportResetLogTextEnabled;
                // Export can only be pressed while the logger is paused. When it is running, the
                // button is disabled and shows the alternate text instead.
                exportToCSVBtn.Enabled = ItemLogger.IsPaused;
                if (!ItemLogger.IsPaused)
                    exportToCSVBtn.Text = GlobalVars.Texts.ExportResetLogTextDisabled;
                // Async handler: the popup is closed before the export is awaited. Any exception
                // from ExportToCSV is caught and its message goes to the app log, so a failed
                // export still reaches the final Invalidate.
                exportToCSVBtn.Click += async (a, b) =>
                {
                    IsStaticDirty = true;
                    popUp.Dismiss();
                    PopupMenuOpen = false;
                    try
                    {
                        mainView.act.AddLog($"Exporting log");
                        await ItemLogger.ExportToCSV();
                    }
                    catch (Exception ex)
                    {
                        mainView.act.AddLog($"Error exporting log: {ex.Message}");
                    }
                    mainView.Invalidate();
                };

                //Size related 

                TextView txtdatapointslabel = new TextView(mainView.act);
                txtdatapointslabel.Text = GlobalVars.Texts.AmountOfDatapointsTitle;

                TextView txtsizeoflabel = new TextView(mainView.act);
                txtsizeoflabel.Text = GlobalVars.Texts.LoggerGUISizeTitle;

                // Views returned by Getsizemenu and GetDatapointSize are placed under their
                // matching labels below.
                var sizeofloggerMenu = Getsizemenu();
                var DatapointSize = GetDatapointSize();


                // The order of the AddView calls sets the top-to-bottom order in the popup:
                // channel list, datapoint and size settings, then the three action buttons.
                layout.AddView(groupMultiselector);
                layout.AddView(txtdatapointslabel);
                layout.AddView(DatapointSize);
                layout.AddView(txtsizeoflabel);
                layout.AddView(sizeofloggerMenu);

                layout.AddView(resetGraphbtn);
                layout.AddView(removeItembtn);
                layout.AddView(exportToCSVBtn);

                // This branch returns right after showing the popup. Unlike the general menu
                // below, it does not set PopupMenuOpen, call Invalidate or set e.Handled itself.
                CreateAndDisplayPopup(layout, GlobalVars.Texts.LoggerSettingTitle);
                return;
            }
            else //Menu for ordinary GUI
            {
                // Empty unless one of the branches below picks the edit or add title.
                title = "";

                // When an item was found at the touch point, the popup offers Move, Edit, Delete
                // and Reset min/max for it. Otherwise it offers the add-item menu.
                if (LastSelectedItem != null)
                {
                    title = GlobalVars.Texts.EditItemTitle;
                    // The edit and add buttons share one layout pattern: full width, with 10 px
                    // margins left, right and bottom.
                    Button MoveButton = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.round_btn), null, 0);
                    FrameLayout.LayoutParams BtnMoveLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    BtnMoveLayout.LeftMargin = 10;
                    BtnMoveLayout.RightMargin = 10;
                    BtnMoveLayout.BottomMargin = 10;
                    MoveButton.LayoutParameters = BtnMoveLayout;
                    MoveButton.Text = GlobalVars.Texts.MoveButtonText;
                    // Enters move mode. All items of the current layout are faded to alpha 150 as
                    // a visual cue. While MoveMode stays true, the check at the top of this
                    // handler ignores further long presses.
                    MoveButton.Click += (a, b) =>
                    {
                        IsStaticDirty = true;
                        popUp.Dismiss();
                        PopupMenuOpen = false;
                        MoveMode = true;
                        foreach (GUIItemBase item in guiLayoutList[CurrentLayoutNr]) //Fade visible items to indicated that move mode is enabled
                        {
                            item.ChangeAlpha(150);
                        }
                        mainView.Invalidate();
                    };

                    Button EditButton = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.round_btn), null, 0);
                    FrameLayout.LayoutParams BtnEditLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    BtnEditLayout.LeftMargin = 10;
                    BtnEditLayout.RightMargin = 10;
                    BtnEditLayout.BottomMargin = 10;
                    EditButton.LayoutParameters = BtnEditLayout;
                    EditButton.Text = GlobalVars.Texts.EditButtonText;
                    // Editing reuses the add-item menu builder with ItemType.UNKNOWN, and the
                    // replacement popup is marked open. LastSelectedItem is checked again because
                    // it is a field that can change between opening this menu and pressing the
                    // button.
                    EditButton.Click += (a, b) =>
                    {
                        popUp.Dismiss();
                        PopupMenuOpen = false;

                        if (LastSelectedItem != null)
                        {
                            string EditTitle = "";
                            layout = CreateAddTextItemMenu(ItemType.UNKNOWN, out EditTitle);
                            CreateAndDisplayPopup(layout, EditTitle);
                            PopupMenuOpen = true;
                        }
                    };

                    Button DeleteButton = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.round_btn), null, 0);
                    FrameLayout.LayoutParams BtnDeleteLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    BtnDeleteLayout.LeftMargin = 10;
                    BtnDeleteLayout.RightMargin = 10;
                    BtnDeleteLayout.BottomMargin = 10;
                    DeleteButton.LayoutParameters = BtnDeleteLayout;
                    DeleteButton.Text = GlobalVars.Texts.DeleteButtonText;
                    // Removes the selected item from the current layout list, marks both this
                    // controller and the view thread static-dirty, clears the highlight, and
                    // persists the layout through SaveLayoutFromBuffer.
                    DeleteButton.Click += (a, b) =>
                    {
                        IsStaticDirty = true;
                        //Wait till next itteration to remove in case of active access to the list
                        while (guiItemsAccess)
                        { };

                        // Switch items get resetState before they leave the list. The exact type
                        // comparison means only GUIItemSwitch itself matches, not classes derived
                        // from it.
                        if (LastSelectedItem.GetType() == typeof(GUIItemSwitch))
                        {
                            ((GUIItemSwitch)LastSelectedItem).resetState();
                        }
                        guiLayoutList[CurrentLayoutNr].Remove(LastSelectedItem);
                        mainView.thread.IsStaticDirty = true;
                        popUp.Dismiss();
                        HighlightRemove();
                        SaveLayoutFromBuffer(CurrentLayoutNr);
                        PopupMenuOpen = false;

                    };

                    Button ResetMinMaxbtn = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.round_btn), null, 0);
                    FrameLayout.LayoutParams ResetMinMaxBtnLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    ResetMinMaxBtnLayout.LeftMargin = 10;
                    ResetMinMaxBtnLayout.RightMargin = 10;
                    ResetMinMaxBtnLayout.BottomMargin = 10;
                    ResetMinMaxbtn.LayoutParameters = ResetMinMaxBtnLayout;
                    ResetMinMaxbtn.Text = GlobalVars.Texts.ResetMinMaxButtonText;
                    // ResetAllGaugeGhosts takes no argument, so this acts on all gauges rather
                    // than only the selected item.
                    ResetMinMaxbtn.Click += (a, b) =>
                    {
                        IsStaticDirty = true;
                        popUp.Dismiss();
                        PopupMenuOpen = false;
                        ResetAllGaugeGhosts();

                    };

                    // Button order in the edit popup: Move, Edit, Delete, Reset.
                    layout.AddView(MoveButton);
                    layout.AddView(EditButton);
                    layout.AddView(DeleteButton);
                    layout.AddView(ResetMinMaxbtn);
                }
                else
                {
                    if (CurrentSelectedTab == LogtabIndex && ItemLogger.gridRect.Contains(lastTouchPosX, lastTouchPosY)) //Logger menu
                    {
                        return;
                    }

                    // Add-item menu. The buttons are arranged in a three-column grid by category.
                    title = GlobalVars.Texts.AddItemTitle;

                    // Row container for three columns. Each column has width 0 and weight 1, so
                    // the row splits into equal thirds.
                    LinearLayout columnsLayout = new LinearLayout(mainView.act)
                    {
                        LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
                        Orientation = Orientation.Horizontal,
                    };

                    new LinearLayout(mainView.act)
                    {
                        LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
                        Orientation = Orientation.Horizontal,
                    }.SetBackgroundColor(Android.Graphics.Color.Red);

                    LinearLayout indicatorsColumn = new LinearLayout(mainView.act)
                    {
                        LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1),
                        Orientation = Orientation.Vertical,
                    };
                    LinearLayout gaugesColumn = new LinearLayout(mainView.act)
                    {
                        LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1),
                        Orientation = Orientation.Vertical,
                    };
                    LinearLayout interactiveColumn = new LinearLayout(mainView.act)
                    {
                        LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1),
                        Orientation = Orientation.Vertical,
                    };

                    columnsLayout.AddView(indicatorsColumn);
                    columnsLayout.AddView(gaugesColumn);
                    columnsLayout.AddView(interactiveColumn);


                //Multi text element
                Button btnAddValue = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.round_btn), null, 0);
                    FrameLayout.LayoutParams BtnValueLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    BtnValueLayout.LeftMargin = 10;
                    BtnValueLayout.RightMargin = 10;
                    BtnValueLayout.BottomMargin = 10;
                    btnAddValue.LayoutParameters = BtnValueLayout;
                    btnAddValue.Text = GlobalVars.Texts.AddValueTextText;
                    // Each add button follows the same steps: close this menu, build the entry
                    // form for one ItemType through CreateAndDisplayPopup's companion
                    // CreateAndAddGrid-free builder CreateAddTextItemMenu, show it with the title
                    // that method returns, and mark a popup as open again. Here the type is
                    // TEXTVALUE.
                    btnAddValue.Click += (a, b) =>
                    {
                        popUp.Dismiss();
                        string ValueTitle = "";
                        layout = CreateAddTextItemMenu(ItemType.TEXTVALUE, out ValueTitle);

                        CreateAndDisplayPopup(layout, ValueTitle);
                        PopupMenuOpen = true;
                    };

                //Gauge 
                Button btnAddGauge = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.round_btn), null, 0);
                    FrameLayout.LayoutParams BtnAddGaugeLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    BtnAddGaugeLayout.LeftMargin = 10;
                    BtnAddGaugeLayout.RightMargin = 10;
                    BtnAddGaugeLayout.BottomMargin = 10;
                    btnAddGauge.LayoutParameters = BtnAddGaugeLayout;
                    btnAddGauge.Text = GlobalVars.Texts.AddGaugeText;
                    btnAddGauge.Click += (a, b) =>
                    {
                        popUp.Dismiss();
                        string GaugeTitle = "";
                        // Same flow as the value button, for the round gauge type.
                        layout = CreateAddTextItemMenu(ItemType.GAUGE, out GaugeTitle);
                        CreateAndDisplayPopup(layout, GaugeTitle);
                        PopupMenuOpen = true;
                    };

                //Other gauge types  
                Button btnAddLinearGauge = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.round_btn), null, 0);
                    FrameLayout.LayoutParams BtnAddLinearGaugeLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    BtnAddLinearGaugeLayout.LeftMargin = 10;
                    BtnAddLinearGaugeLayout.RightMargin = 10;
                    BtnAddLinearGaugeLayout.BottomMargin = 10;
                    btnAddLinearGauge.LayoutParameters = BtnAddLinearGaugeLayout;
                    btnAddLinearGauge.Text = GlobalVars.Texts.AddLinearGauge;
                    btnAddLinearGauge.Click += (a, b) =>
                    {
                        popUp.Dismiss();
                        string GaugeTitle = "";
                        // Linear gauge entry. The ItemType member is spelled LINEARGUAGE.
                        layout = CreateAddTextItemMenu(ItemType.LINEARGUAGE, out GaugeTitle);
                        CreateAndDisplayPopup(layout, GaugeTitle);
                        PopupMenuOpen = true;
                    };

                //Switch
                Button btnAddSwitch = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.round_btn), null, 0);
                    FrameLayout.LayoutParams BtnAddSwitchLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    BtnAddSwitchLayout.LeftMargin = 10;
                    BtnAddSwitchLayout.RightMargin = 10;
                    BtnAddSwitchLayout.BottomMargin = 10;
                    btnAddSwitch.LayoutParameters = BtnAddSwitchLayout;
                    btnAddSwitch.Text = GlobalVars.Texts.AddSwitchTitle;
                    btnAddSwitch.Click += (a, b) =>
                    {
                        popUp.Dismiss();
                        string SwitchTitle = "";
                        // Switch entry. Of the item types offered here, this is the only one
                        // placed in the interactive column.
                        layout = CreateAddTextItemMenu(ItemType.SWITCH, out SwitchTitle);
                        CreateAndDisplayPopup(layout, SwitchTitle);
                        PopupMenuOpen = true;
                    };

                //Clock 
                Button btnAddClock = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.round_btn), null, 0);
                    FrameLayout.LayoutParams BtnAddClockLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    BtnAddClockLayout.LeftMargin = 10;
                    BtnAddClockLayout.RightMargin = 10;
                    BtnAddClockLayout.BottomMargin = 10;
                    btnAddClock.LayoutParameters = BtnAddClockLayout;
                    btnAddClock.Text = GlobalVars.Texts.AddClockTitle;
                    btnAddClock.Click += (a, b) =>
                    {
                        popUp.Dismiss();
                        string ClockTitle = "";
                        // Clock entry, placed in the gauges column of the grid.
                        layout = CreateAddTextItemMenu(ItemType.CLOCK, out ClockTitle);
                        CreateAndDisplayPopup(layout, ClockTitle);
                        PopupMenuOpen = true;
                    };
                //Warning light 
                Button btnAddWarnLight = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.round_btn), null, 0);
                    FrameLayout.LayoutParams BtnAddWarnLightLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    BtnAddWarnLightLayout.LeftMargin = 10;
                    BtnAddWarnLightLayout.RightMargin = 10;
                    BtnAddWarnLightLayout.BottomMargin = 10;
                    btnAddWarnLight.LayoutParameters = BtnAddWarnLightLayout;
                    btnAddWarnLight.Text = GlobalVars.Texts.AddWarningLightTitle;
                    btnAddWarnLight.Click += (a, b) =>
                    {
                        popUp.Dismiss();
                        string WarnLightTitle = "";
                        // Warning light entry, placed at the bottom of the indicators column.
                        layout = CreateAddTextItemMenu(ItemType.WARNINGLIGHT, out WarnLightTitle);
                        CreateAndDisplayPopup(layout, WarnLightTitle);
                        PopupMenuOpen = true;
                    };


                //ShiftLight
                Button btnAddShiftLight = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.round_btn), null, 0);
                    FrameLayout.LayoutParams BtnAddShiftLightLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    BtnAddShiftLightLayout.LeftMargin = 10;
                    BtnAddShiftLightLayout.RightMargin = 10;
                    BtnAddShiftLightLayout.BottomMargin = 10;
                    btnAddShiftLight.LayoutParameters = BtnAddShiftLightLayout;
                    btnAddShiftLight.Text = GlobalVars.Texts.AddShiftLightTitle;
                    btnAddShiftLight.Click += (a, b) =>
                    {
                        popUp.Dismiss();
                        string ShitftLightsTitle = "";
                        // ShiftLightRow form, opened with the same dismiss, build and show
                        // sequence.
                        layout = CreateAddTextItemMenu(ItemType.ShiftLightRow, out ShitftLightsTitle);
                        CreateAndDisplayPopup(layout, ShitftLightsTitle);
                        PopupMenuOpen = true;
                    };

                //Icon
                Button btnAddIcon = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.round_btn), null, 0);
                    FrameLayout.LayoutParams BtnAddIconLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    BtnAddIconLayout.LeftMargin = 10;
                    BtnAddIconLayout.RightMargin = 10;
                    BtnAddIconLayout.BottomMargin = 10;
                    btnAddIcon.LayoutParameters = BtnAddIconLayout;
                    btnAddIcon.Text = GlobalVars.Texts.AddIconTitle;
                    btnAddIcon.Click += (a, b) =>
                    {
                        popUp.Dismiss();
                        string IconTitle = "";
                        // Icon entry, the second button in the indicators column.
                        layout = CreateAddTextItemMenu(ItemType.ICON, out IconTitle);
                        CreateAndDisplayPopup(layout, IconTitle);
                        PopupMenuOpen = true;
                    };

                //ValueMapper
                Button btnAddValueMapper = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.round_btn), null, 0);
                    FrameLayout.LayoutParams BtnAddValueMapperLayout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    BtnAddValueMapperLayout.LeftMargin = 10;
                    BtnAddValueMapperLayout.RightMargin = 10;
                    BtnAddValueMapperLayout.BottomMargin = 10;
                    btnAddValueMapper.LayoutParameters = BtnAddValueMapperLayout;
                    btnAddValueMapper.Text = GlobalVars.Texts.AddValueMapper;
                    btnAddValueMapper.Click += (a, b) =>
                    {
                        popUp.Dismiss();
                        string ValueMapperTitle = "";
                        // Value mapper entry, placed under the icon button in the indicators
                        // column.
                        layout = CreateAddTextItemMenu(ItemType.VALUEMAPPER, out ValueMapperTitle);
                        CreateAndDisplayPopup(layout, ValueMapperTitle);
                        PopupMenuOpen = true;
                    };

//ResetButton
Button btnResetGauges = new Button(new ContextThemeWrapper(mainView.act, Resource.Style.round_btn), null, 0)
                    {
                        LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                    };
                    // This reset button repeats the edit menu's Reset min/max action so it is
                    // reachable without selecting an item. It spans the full width with no extra
                    // margins.
                    btnResetGauges.Text = GlobalVars.Texts.ResetMinMaxButtonText;
                    btnResetGauges.Click += (a, b) =>
                    {
                        popUp.Dismiss();
                        PopupMenuOpen = false;
                        ResetAllGaugeGhosts();
                    };

                // Focusable host for the button grid. Its width is the main layout width divided
                // by 1.3, truncated; for a 1300 px wide layout that gives 1000 px.
                LinearLayout addButtonsLayout = new LinearLayout(mainView.act);
                addButtonsLayout.Focusable = true;
                addButtonsLayout.FocusableInTouchMode = true;

                addButtonsLayout.LayoutParameters = new LinearLayout.LayoutParams((int)((mainView.act.MainLayout.Width) / 1.3f), ViewGroup.LayoutParams.WrapContent);



                // Grid built inside addButtonsLayout by CreateAndAddGrid with the values 8 and 3.
                // The AddToGrid calls below use the value 1 in the first position for the titles
                // and count 2, 3, 4 and so on down a category, with 1, 2 or 3 in the second
                // position for the category.
                GridLayout grid = CreateAndAddGrid(addButtonsLayout, mainView, 8, 3);

                // Indicators category: value, icon, value mapper, shift light and warning light.
                // The column title is also added, centred, to indicatorsColumn through the ref
                // parameter.
                AddTitleTextToLayout(ref indicatorsColumn, GlobalVars.Texts.AddItemIndicatorsTitle).Gravity = GravityFlags.CenterHorizontal;
                AddToGrid(grid, GetTitleText(GlobalVars.Texts.AddItemIndicatorsTitle, true), 1, 1, 1, 1, 1, 1, false);
                AddToGrid(grid, btnAddValue, 2, 1, 1, 1, 1, 1, true);
                AddToGrid(grid, btnAddIcon, 3, 1, 1, 1, 1, 1, true);
                AddToGrid(grid, btnAddValueMapper, 4, 1, 1, 1, 1, 1, true);
                AddToGrid(grid, btnAddShiftLight, 5, 1, 1, 1, 1, 1, true);
                AddToGrid(grid, btnAddWarnLight, 6, 1, 1, 1, 1, 1, true);


                // Gauges category: round gauge, linear gauge and clock, filling positions 2 to 4
                // of the second category.
                AddTitleTextToLayout(ref gaugesColumn, GlobalVars.Texts.AddItemGaugesTitle).Gravity = GravityFlags.CenterHorizontal;
                AddToGrid(grid, GetTitleText(GlobalVars.Texts.AddItemGaugesTitle, true), 1, 2, 1, 1, 1, 1, false);
                AddToGrid(grid, btnAddGauge, 2, 2, 1, 1, 1, 1, true);
                AddToGrid(grid, btnAddLinearGauge, 3, 2, 1, 1, 1, 1, true);
                AddToGrid(grid, btnAddClock, 4, 2, 1, 1, 1, 1, true);


                // Interactive category. It has a title and the switch button only, and unlike the
                // other buttons the switch is added with false as the last argument.
                AddTitleTextToLayout(ref interactiveColumn, GlobalVars.Texts.AddItemInteractiveTitle).Gravity = GravityFlags.CenterHorizontal;
                AddToGrid(grid, GetTitleText(GlobalVars.Texts.AddItemInteractiveTitle, true), 1, 3, 1, 1, 1, 1, false);
                AddToGrid(grid, btnAddSwitch, 2, 3, 1, 1, 1, 1, false);

                View seperatorView = new View(mainView.act);
                seperatorView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 50)
                {
                    TopMargin = 10,
                    BottomMargin = 10
                };
                seperatorView.SetBackgroundColor(Android.Graphics.Color.Gray);


                layout.AddView(addButtonsLayout);

                // A horizontal line separates the add grid from the global reset button beneath
                // it.
                AddHorizontalLine(ref layout);
                    layout.AddView(btnResetGauges);
                }

                // Shows either the edit or the add popup with the title chosen above. The flag is
                // then set so the next long press or button knows a popup is open.
                CreateAndDisplayPopup(layout, title);
                PopupMenuOpen = true;
            }

            // Redraws so the highlight set earlier becomes visible, then consumes the long press.
            // Only the general-menu path reaches these lines; every other branch has already
            // returned.
            mainView.Invalidate();
            e.Handled = true;
        }
    }
}

/*
 * Draws one frame of the grid dashboard and runs the per-frame checks that go with it. DrawGUI
 * picks a branch by the selected tab. Gauge tabs draw grid markers, rebuild the static layer when
 * IsStaticDirty is set, then draw each item of the current layout. The diagnostic tab lists error
 * codes, and the log tab does what the gauge tabs do and also draws ItemLogger. After the branch
 * it draws the warning overlay, checks the ECU firmware and the number of active values, and sets
 * the shift light mode. The loop counters and the rects and paints are shared fields reused across
 * these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

using Android.Views;
using Android.Widget;
using TalreRo.VoiceCommands;
using Newtonsoft.Json;


namespace TalreRo
{
    public partial class GUIGridController
    {
        public void CheckSwitches()
        {



            // Runs only while the duplicate alert has not been shown and the ECU firmware version
            // is above 1; DrawGUI calls this on every frame, so the guard keeps the grouping work
            // away when it can't lead to a message.
            if (!Activity1.act.MultipleSameSwitchAlertDisplayed && Activity1.act.EcuFWVersion > 1)
            {

                // The exact type comparison leaves out any class derived from GUIItemSwitch; items
                // of all layouts are scanned, not just the one on screen.
                var guiSwitches = guiLayoutList
          .SelectMany(x => x)
          .Where(x => x.GetType() == typeof(GUIItemSwitch));
                // A group with more than one member means two or more switches share an ItemIndex,
                // for example one on layout 0 and one on layout 2 that both use index 3.
                var duplicates = guiSwitches
                    .GroupBy(x => x.ItemIndex)
                    .Where(x => x.Count() > 1);

                if (duplicates.Any())
                {

                    List<string> duplicateName = new List<string>();

                    // Repeats the same grouping and flattens the groups, so each switch in a
                    // clashing group adds its name.
                    foreach (GUIItemSwitch mySwitch in guiSwitches.GroupBy(x => x.ItemIndex).Where(x => x.Count() > 1).SelectMany(x => x))
                    {
                        duplicateName.Add(mySwitch.GetNameOfSwitch());
                    }

                    // Switches in one group can report the same name, so Distinct keeps the
                    // message to one line per name.
                    duplicateName = duplicateName.Distinct().ToList();


                    DisplaySwitchErrorMessage(duplicateName);
                }
                
                
                
                

            }
        }

        public void CheckSwitchesName()
        {
            // A new request is made only when no switch states have arrived, no name request is
            // pending and the ECU version is known. Setting RequestNames also stops this from
            // logging again while that flag stays true.
            if (
                !SwitchHandler.switchStatesRecieved &&
                !BTComHandlerTask.RequestNames &&
                Activity1.act.HaveECUVersion)
            {
                BTComHandlerTask.RequestNames = true;
                Activity1.act.AddLog("Names for switches not recieved, requesting again.");
            }
        }


        /// <summary>
        /// Logger-tab variant of the grid marker drawing in DrawGUI; it differs by skipping every
        /// cell that lies wholly inside the logger's rect, so markers don't cover the log.
        /// </summary>
        public void CheckMoveAndPopupLogger(Canvas canvas)
        {
            if (PopupMenuOpen || MoveMode)
            {
                xDrawGUI = 0;
                while (xDrawGUI < gridRects.GetLength(0))
                {
                    yDrawGUI = 0;
                    while (yDrawGUI < gridRects.GetLength(1))
                    {
                        if (!ItemLogger.GetItemRect().Contains(gridRects[xDrawGUI, yDrawGUI]))
                        {
                            canvas.DrawRect(gridRects[xDrawGUI, yDrawGUI], PaintGridMarker);
                        }
                        yDrawGUI++;
                    }
                    xDrawGUI++;
                }
            }

            if (MoveMode)
            {
                // The used-cell table is refreshed first, so that TestIfSizeFitsInPosition sees
                // where items are now.
                UpdateGridUsedTable();
                xDrawGUI = 0;
                while (xDrawGUI < gridRects.GetLength(0))
                {
                    yDrawGUI = 0;
                    while (yDrawGUI < gridRects.GetLength(1))
                    {
                        if (LastSelectedItem != null)
                        {
                            gridPos = new GridPos(xDrawGUI, yDrawGUI);
                            // A cell is marked when the selected item's grid size fits with its
                            // top-left corner at that cell, which shows the user where the item
                            // may be dropped.
                            if (TestIfSizeFitsInPosition(gridPos, LastSelectedItem.gridSize, LastSelectedItem) && !ItemLogger.GetItemRect().Contains(gridRects[xDrawGUI, yDrawGUI]))
                            {
                                Console.WriteLine($"[{gridRects[xDrawGUI, yDrawGUI].Width()}, {gridRects[xDrawGUI, yDrawGUI].Height()}]");
                                _tempRect.Set(gridRects[xDrawGUI, yDrawGUI]);
                                _tempRect.Inset(2, 2);
                                // The gradient runs from white at the inset top-left to
                                // transparent 0.4 of a cell size before the bottom-right; Clamp
                                // keeps the end colours beyond that span.
                                linearGradient = new LinearGradient(_tempRect.Left, _tempRect.Top, _tempRect.Right - pixelSize * 0.4f, _tempRect.Bottom - pixelSize * 0.4f, Color.White, Color.Transparent, Android.Graphics.Shader.TileMode.Clamp);
                                PaintGridMarkerFreeFill.SetShader(linearGradient);
                                canvas.DrawCircle(_tempRect.CenterX(), _tempRect.CenterY(), pixelSize * .22f, PaintGridMarker);
                                // The rounded fill uses the full cell rect, not the inset one, and
                                // picks up the gradient shader set just above.
                                canvas.DrawRoundRect(gridRects[xDrawGUI, yDrawGUI], 10, 10, PaintGridMarkerFreeFill);
                            }
                        }
                        yDrawGUI++;
                    }
                    xDrawGUI++;
                }
            }
        }

        public void DrawGUI(Canvas canvas, List<DrawableObject> StaticLayer)
        {

            // Either flag shows the changelog, but only while no popup menu is open, so it doesn't
            // stack on another popup.
            if (GlobalVars.NewAppVersion || GlobalVars.ShowChangelog) 
            {
              
                if (PopupMenuOpen == false)
                {

                    DisplayChangeLog();


                }
            }
            

            // The draw thread's flag is set before the local flag is cleared further down, so the
            // thread still learns that the cached static layer must be redrawn.
            if (IsStaticDirty)
            {
                mainView.thread.IsStaticDirty = true;
            }


           
            // Tab indexes up to GuageScreenIndexEnd are gauge screens; any higher index goes to
            // the diagnostic or log branch.
            if (CurrentSelectedTab<= GuageScreenIndexEnd)
            {
                if (PopupMenuOpen || MoveMode)
                {
                    xDrawGUI = 0;
                    while (xDrawGUI < gridRects.GetLength(0))
                    {
                        yDrawGUI = 0;
                        while (yDrawGUI < gridRects.GetLength(1))
                        {
                            canvas.DrawRect(gridRects[xDrawGUI, yDrawGUI], PaintGridMarker);


                            yDrawGUI++;
                        }
                        xDrawGUI++;
                    }
                }

                if (MoveMode)
                {
                    UpdateGridUsedTable();
                    xDrawGUI = 0;
                    while (xDrawGUI < gridRects.GetLength(0))
                    {
                        yDrawGUI = 0;
                        while (yDrawGUI < gridRects.GetLength(1))
                        {
                            if (LastSelectedItem != null)
                            {
                                gridPos = new GridPos(xDrawGUI, yDrawGUI);
                                // Unlike the logger variant, this marks only a circle for each
                                // free position; the shader is assigned but no filled rect is
                                // drawn here.
                                if (TestIfSizeFitsInPosition(gridPos, LastSelectedItem.gridSize, LastSelectedItem))
                                {
                                    tempRect.Set(gridRects[xDrawGUI, yDrawGUI]);
                                    tempRect.Inset(2, 2);
                                    linearGradient = new LinearGradient(tempRect.Left, tempRect.Top, tempRect.Right - pixelSize * 0.4f, tempRect.Bottom - pixelSize * 0.4f, Color.White, Color.Transparent, Android.Graphics.Shader.TileMode.Clamp);
                                    PaintGridMarkerFreeFill.SetShader(linearGradient);
                                    canvas.DrawCircle(tempRect.CenterX(), tempRect.CenterY(), pixelSize * .22f, PaintGridMarker);
                                }
                            }

                            yDrawGUI++;
                        }
                        xDrawGUI++;
                    }
                }

                // guiItemsAccess is true while the layout's items are being drawn and checked.
                guiItemsAccess = true;
                try
                {
                   
                    
                    // Each item adds its static steps to StaticLayer once per layout change, not
                    // on every frame; the per-frame Draw and PostDraw calls follow.
                    if (IsStaticDirty)
                    {
                        foreach(GUIItemBase item in guiLayoutList[CurrentLayoutNr])
                        {
                            item.SetStaticDrawing(StaticLayer);
                        }
                        IsStaticDirty = false;
                    }
                    foreach (GUIItemBase item in guiLayoutList[CurrentLayoutNr])
                    {

                        item.Draw(canvas);
                        item.PostDraw(canvas);

                    }
                }
                catch (System.Exception)
                {
                    // Any failure while drawing items is rethrown as a new exception with this
                    // message.
                    throw new System.Exception("Problems displaying guage");
                }

                try
                {
                    CheckSwitches();
                    
                }
                catch (System.Exception)
                {
                    throw new System.Exception("Problems checking switches status");
                }

                guiItemsAccess = false;


                // An empty layout shows a prompt box centred on the canvas, 1.2 times the text
                // width wide and 60 px tall. Example: text 500 px wide on a 1000×600 canvas gives
                // a box from (200, 270) to (800, 330), with the text baseline 15 px below the
                // centre.
                if (guiLayoutList[CurrentLayoutNr].Count == 0)
                {

                    str = GlobalVars.Texts.ConfigureInterfaceText;
                    TextPaint.TextSize = 30;
                    textWidth = TextPaint.MeasureText(str);
                    tempRect.Set(canvas.Width / 2 - textWidth * .6f, canvas.Height / 2 - 30, canvas.Width / 2 + textWidth * .6f, canvas.Height / 2 + 30);
                    canvas.DrawRoundRect(tempRect, 10, 10, FillPaint);
                    BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
                    canvas.DrawRoundRect(tempRect, 10, 10, BorderPaint);
                    canvas.DrawText(str, tempRect.CenterX() - textWidth / 2, tempRect.CenterY() + TextPaint.TextSize / 2, TextPaint);


                }

                
            }
            else
            {
                if (CurrentSelectedTab == DiagnostictabIndex) //Diagnostic mode
                {
                    str = "";


                    TextPaint.TextSize = 40;
                    canvas.DrawText(GlobalVars.Texts.RemoveErrorCodes, 50, HeaderRect.Bottom + 50, TextPaint);

                    if (mainView.celHandler.CelCodeCount == 0)
                    {
                        str = GlobalVars.Texts.NoErrorCodes;
                        TextPaint.TextSize = 30;
                        canvas.DrawText(str, 70, HeaderRect.Bottom + 100, TextPaint);
                    }
                    else
                    {
                        iDrawGUI = 0;
                        while (iDrawGUI < mainView.celHandler.CelCodeCount)
                        {
 
                            // Each code gets its own line, 35 px below the one before, starting
                            // 100 px under the header.
                            str = mainView.celHandler.GetDescTextForCELCode(mainView.celHandler.CelList[iDrawGUI]);


                            TextPaint.TextSize = 30;
                            // Codes 221 to 237 are mapped to a user warning channel; when that
                            // channel has a non-empty warning string, that string and its level
                            // replace the generic description.
                            if (mainView.celHandler.CelList[iDrawGUI] >= 221 && mainView.celHandler.CelList[iDrawGUI] <= 237)
                            {
                                int userWarnNr = CelCodeToUserWarningSystemChannel(mainView.celHandler.CelList[iDrawGUI]);

                                if (GlobalWarnings.WarningString[userWarnNr] != "")
                                {
                                    str = string.Format(GlobalVars.Texts.WarningSystemText+" {0}, ", userWarnNr) + GlobalWarnings.WarningString[userWarnNr] + GlobalWarnings.WarningLevel[userWarnNr];
                                }
                            }
                            canvas.DrawText(str, 70, HeaderRect.Bottom + 100 + iDrawGUI * 35, TextPaint);
                            iDrawGUI++;
                        }
                    }
                }


                if (CurrentSelectedTab == LogtabIndex) //Logger mode
                {
                    CheckMoveAndPopupLogger(canvas);
                    try
                    {
                        // The logger is set up once, with the grid's column and row counts, on the
                        // first frame the log tab is drawn.
                        if (!ItemLogger.IsSetupDone)
                        {
                            int setWidth = gridRects.GetLength(0);
                            int setHeight = gridRects.GetLength(1);
                            ItemLogger.Setup(setWidth, setHeight, this);
                            mainView.act.AddLog($"Log setup with x:{setWidth} y:{setHeight}");

                        }
                        if (IsStaticDirty)
                        {
                            // The logger's static steps are added before those of the layout's
                            // items.
                            ItemLogger.SetStaticDrawing(StaticLayer);
                            foreach (GUIItemBase item in guiLayoutList[CurrentLayoutNr])
                            {
                                item.SetStaticDrawing(StaticLayer);
                            }
                            IsStaticDirty = false;
                        }
                        foreach (GUIItemBase item in guiLayoutList[CurrentLayoutNr])
                        {

                            item.Draw(canvas);
                            item.PostDraw(canvas);
                        }

                        ItemLogger.Draw(canvas);

                        ItemLogger.PostDraw(canvas);
                        CheckSwitches();
                        

                    }
                    catch (System.Exception)
                    {
                        throw new System.Exception("Problems displaying Log");
                    }

                }
            }
            // This check runs whichever branch ran above; the voice command tab is set to vertical
            // when the grid has more rows than columns.
            if (CurrentSelectedTab == SettingstabIndex)
            {
                int setWidth = gridRects.GetLength(0);
                int setHeight = gridRects.GetLength(1);
                bool setVetical = false;
                if (setHeight > setWidth) { setVetical = true; }
                voiceCommandsTabManager.SetVerical(setVetical);
            }


            // All warning texts are measured first so the box can be sized to the widest one.
            if (Activity1.act.warningsHandler.WarningsCount != 0)
            {
                warnStrList.Clear();
                widestText = 0;
                WarningTextPaint.TextSize = 50;
                iDrawGUI = 0;
                while (iDrawGUI < Activity1.act.warningsHandler.WarningsCount)
                {
                    newStr = Activity1.act.warningsHandler.GetWarningTextForOnScreenWarning(iDrawGUI);
                    warnStrList.Add(newStr);
                    thisWidth = WarningTextPaint.MeasureText(newStr);
                    if (thisWidth > widestText)
                    {
                        widestText = thisWidth;
                    }
                    iDrawGUI++;
                }
                // Box height is 60 px per warning plus 30; for example, 2 warnings give 150 px.
                rectHeight = Activity1.act.warningsHandler.WarningsCount * 60 + 30;
                // blinkSignal swaps between dark-on-white-text and red-on-white colouring;
                // warningActive is true only during the red phase.
                if (blinkSignal)
                {
                    WarningFillPaint.Color = Color.Argb(255,40, 40, 40);
                    WarningTextPaint.Color = Color.White;
                    GlobalVars.warningActive = false;
                }
                else
                {
                    WarningFillPaint.Color = Color.White;
                    WarningTextPaint.Color = Color.Red;
                    GlobalVars.warningActive = true;
                }

                // The box is 40 px wider than the widest text and centred on the canvas.
                tempRect.Set(canvas.Width / 2 - widestText * .5f - 20, canvas.Height / 2 - rectHeight / 2, canvas.Width / 2 + widestText * .5f + 20, canvas.Height / 2 + rectHeight / 2);

                canvas.DrawRoundRect(tempRect, 10, 10, WarningFillPaint);
                BorderPaint.Color = GlobalVars.DashColorSettings.DashBorderColor;
                canvas.DrawRoundRect(tempRect, 10, 10, BorderPaint);

                textYOffset = 0;

                for (int iWarn = 0; iWarn < warnStrList.Count; iWarn++)
                {
                    textWidth = WarningTextPaint.MeasureText(warnStrList[iWarn]);
                    // The first baseline sits 65 px below the box top (text size 50 plus 15), and
                    // each further line is 50 px lower.
                    canvas.DrawText(warnStrList[iWarn], tempRect.CenterX() - textWidth / 2, tempRect.CenterY() + WarningTextPaint.TextSize + textYOffset - rectHeight / 2 + 15, WarningTextPaint);
                    textYOffset += 50;
                }
            }
            else
            {
                GlobalVars.warningActive = false;
            }
            // While the firmware is below the required version, mainView's haveECUVersion is
            // cleared on every frame, but the toast is shown only once.
            if (Activity1.act.HaveECUVersion && Activity1.act.EcuFWVersion < GlobalVars.RequiredECUFirmware)
            {
                mainView.haveECUVersion = false;
                if (!Activity1.act.ECUOldAlertDisplayed)
                {
                    Activity1.act.ECUOldAlertDisplayed = true;

                    // Toast must be created on the UI thread, so it is posted there from the draw
                    // call.
                    Activity1.act.RunOnUiThread(() =>
                    {

      
                        Toast.MakeText(
                            mainView.act,
                            "Warning: " + GlobalVars.Texts.OldECUMessage,
                            ToastLength.Short)
                            .Show();

                    });
                }

            }

            // The alert fires once when the number of active items reaches the maximum and is
            // armed again only after the count drops below it. Example with a maximum of 20: at 20
            // it shows, it stays quiet while the count is 20 or more, and at 19 it is armed again.
            if (activeItems.Count >= GlobalVars.MaxRTValues && BTWarningAlertDisplayed == false)
            {
                BTWarningAlertDisplayed = true;

                CreateAleart(GlobalVars.Texts.OverMaxRTValuesMessageTitle, GlobalVars.Texts.OverMaxRTValuesMessage.Replace("{{maxActive}}", GlobalVars.MaxRTValues.ToString()).Replace("{{active}}",activeItems.Count.ToString()));
  
            }
            else if(activeItems.Count < GlobalVars.MaxRTValues)
            {
                BTWarningAlertDisplayed = false;
            }


            // The threshold is the value of channel 487 minus shiftLightBeforeRPMlimit. Example:
            // 7000 − 500 gives 6500.
            GlobalVars.ultimeShiftLightRPM = (int)Activity1.act.rtDataHandler[487].Value - GlobalVars.shiftLightBeforeRPMlimit;
            // Mode 1 needs the shift light enabled and both channel 61 and the threshold strictly
            // between 2500 and 18000. With a threshold of 6500, a channel 61 value of 6600 gives
            // mode 1 and 6400 gives mode 0.
            if (Activity1.act.rtDataHandler[61].Value > 2500 && Activity1.act.rtDataHandler[61].Value < 18000 && GlobalVars.shiftLightEnable && GlobalVars.ultimeShiftLightRPM > 2500 && GlobalVars.ultimeShiftLightRPM < 18000)
            {
                if (Activity1.act.rtDataHandler[61].Value > GlobalVars.ultimeShiftLightRPM)
                {
                    GlobalVars.ShiftlightMode = 1;
                }
                else
                {
                    GlobalVars.ShiftlightMode = 0;
                }
            }
            else
            {
                GlobalVars.ShiftlightMode = 0;
            }

            // The same list object is shared with GlobalVars, not a copy.
            GlobalVars.CurrentActiveRT = activeItems;

        }

        /// <summary>
        /// An empty or null button text falls back to the default dismiss text; the view is
        /// inflated on the calling thread, and the dialog is built and shown on the UI thread.
        /// </summary>
        public void CreateAleart(string title, string message, string buttonText = "")
        {
            if (string.IsNullOrEmpty(buttonText)) { buttonText = GlobalVars.Texts.DismissButtonText; }
            LayoutInflater layoutInflater = LayoutInflater.From(mainView.act);
            View promptView = layoutInflater.Inflate(Resource.Layout.AlertPrompt, null);

            Activity1.act.RunOnUiThread(() =>
            {

                AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(mainView.act);
                alertDialogBuilder.SetView(promptView);
                alertDialogBuilder.SetTitle(title);
                TextView hintText = promptView.FindViewById<TextView>(Resource.Id.tvhint);
                Button dismissButton = promptView.FindViewById<Button>(Resource.Id.btn1);
                dismissButton.Text = buttonText;
                hintText.Text = message;
                AlertDialog alertD = alertDialogBuilder.Create();
                dismissButton.Click += (s, e) =>
                {
                    alertD.Dismiss();
                };
                alertD.Show();
            });
        }

        /// <summary>
        /// Returns the first item of the current layout, in list order, whose rect contains the
        /// point, or null when none does.
        /// </summary>
        public GUIItemBase FindItemFromPosition(Point pt)
        {
            foreach (GUIItemBase item in guiLayoutList[CurrentLayoutNr])
            {
                if (item.GetItemRect().Contains(pt.X, pt.Y))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Scans column by column and returns the first cell containing the point; (-1, -1) means
        /// the point lies outside the grid.
        /// </summary>
        public GridPos FindGridPosFromPosition(Point pt)
        {
            for (int x = 0; x < gridRects.GetLength(0); x++)
            {
                for (int y = 0; y < gridRects.GetLength(1); y++)
                {
                    if (gridRects[x, y].Contains(pt.X, pt.Y))
                    {
                        return new GridPos(x, y);
                    }
                }
            }
            return new GridPos(-1, -1);
        }


        /// <summary>
        /// The two checks are independent, so an item that is both a gauge and a single value gets
        /// both resets.
        /// </summary>
        public void ResetAllGaugeGhosts()
        {
            foreach (GUIItemBase displayItem in guiLayoutList[CurrentLayoutNr])
            {
                if (displayItem is GUIItemGauge)
                {
                    (displayItem as GUIItemGauge).ResetGhosts();
                }
                GUIItemSingleValue item = displayItem as GUIItemSingleValue;
                if (item != null)
                {
                    item.ResetMinMax();
                }
            }
        }



        /// <summary>
        /// A stored version that differs from the current one, or no stored value at all, marks a
        /// new app version, which makes DrawGUI show the changelog. The current version is written
        /// back at once, so this happens once per version.
        /// </summary>
        public void LoadVersion()
        {

            ISharedPreferences PreferencesVersion = Activity1.act.GetSharedPreferences("GUILayout", Android.Content.FileCreationMode.Private);
            string VersionInStorage = PreferencesVersion.GetString("version", String.Empty);
            if (VersionInStorage != GlobalVars.MDashVersionOnGooglePlay)
            {

                //ShowChangelog
                GlobalVars.NewAppVersion = true;

           
                
                ISharedPreferencesEditor editor = PreferencesVersion.Edit();
                editor.PutString("version", GlobalVars.MDashVersionOnGooglePlay);
                // Apply writes the preference in the background and does not report failure.
                editor.Apply();


            }


        }
    }
}

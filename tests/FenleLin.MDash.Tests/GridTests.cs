/*
 * Exercises the dashboard grid through simulated taps, long presses, swipes and rotations: adding,
 * moving, editing and deleting items, the lock overlay, tab and layout switching, and reloading
 * saved layouts. Persistence tests add or change an item, then call OpenDash2 with freshInstall
 * false, which relaunches on the same saved preferences and checks guiLayoutList[1] again. Some
 * tests skip the menus and write layout JSON into shared preferences, or build an item in code,
 * before relaunching. Grid is read from the current activity on each use, so after a relaunch it
 * refers to the new activity's controller.
 */
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Views;
using MDash.Device;
using TalreRo;
using Xunit;

namespace FenleLin.MDash.Tests
{
    public class GridTests : IDisposable
    {
        static GUIGridController Grid => Activity1.act.mainView.gridCtrlr;

        // The middle of a cell of the landscape grid: 17 x 8 cells of about 75 px below the header.
        static string Cell(int x, int y) => $"{x * 75 + 37} {y * 75 + 137}";

        /// <summary>Starts the app (a fresh install unless told) and shows Dash 2, layout 1, which starts empty.</summary>
        static Phone OpenDash2(bool freshInstall = true)
        {
            // A fresh install clears saved layouts; passing false keeps them, which is how
            // persistence is checked.
            var (phone, _) = TestDevice.Launch(freshInstall);
            phone.Run("long 100 100"); // hides the start log over the dashboard
            phone.Run("tap 470 40");
            return phone;
        }

        /// <summary>
        /// Commands run in order and their printed output is discarded; tests that look for
        /// "EXCEPTION" call phone.Run directly instead.
        /// </summary>
        static void Run(Phone phone, params string[] commands)
        {
            foreach (string command in commands)
            {
                phone.Run(command);
            }
        }

        /// <summary>
        /// The menu path picks RPM, which the tests expect as channel 61.
        /// </summary>
        static void AddRpmValue(Phone phone, int x, int y) => Run(phone, "long " + Cell(x, y), "click Value text",
            "click Select RealTime Data value", "click Engine", "click RPM", "click Add item");

        /// <summary>
        /// Returns a plain tuple so positions can be compared with a single Assert.Equal.
        /// </summary>
        static (int, int) Pos(GUIItemBase item) => (item.gridPos.X, item.gridPos.Y);

        public void Dispose()
        {
            TestDevice.Close();
        }

        [Fact]
        public void AddMenu_AddsAnItemThatComesBackAfterARestart()
        {
            var phone = OpenDash2();
            // Cell(2, 1) long-presses at "187 212".
            AddRpmValue(phone, 2, 1);

            // Layout 1 is the one Dash 2 shows; Single also fails if the add created a duplicate.
            var item = Assert.IsType<GUIItemSingleValue>(Assert.Single(Grid.guiLayoutList[1]));
            Assert.Equal((61, (2, 1)), (item.ItemIndex, Pos(item)));

            OpenDash2(freshInstall: false);
            item = Assert.IsType<GUIItemSingleValue>(Assert.Single(Grid.guiLayoutList[1]));
            Assert.Equal((61, (2, 1)), (item.ItemIndex, Pos(item)));
        }

        [Fact]
        public void AddMenu_TextItem_UncheckingMinMaxLeavesTheHiddenGearIndicatorOff()
        {
            var phone = OpenDash2();
            Run(phone, "long " + Cell(2, 1), "click Value text", "click Select RealTime Data value", "click Engine", "click RPM");
            Run(phone, "tap 618 462", "tap 618 462", "click Add item"); // Show Min/Max on, then off

            var item = Assert.IsType<GUIItemSingleValue>(Assert.Single(Grid.guiLayoutList[1]));
            Assert.False(item.ShowMinMax);
            Assert.False(item.UseAsGearIndicator);
        }

        [Fact]
        public void AddMenu_ValuePicker_KeepsAValueChosenFromASearch_AndOpensAgainAfterBack()
        {
            var phone = OpenDash2();
            // The search field is at the top of the picker.
            Run(phone, "long " + Cell(2, 1), "click Value text", "click Select RealTime Data value", "type @640,264 oil", "click Pressures", "click Oil pressure");
            Run(phone, "click Oil pressure", "back");
            // Clicking the chosen value must open the picker again, shown by its search field
            // appearing.
            Assert.Contains("Search value", phone.Run("click Oil pressure") + phone.Run("dump"));
            // Searching again and backing out must not replace the chosen value.
            Run(phone, "type @640,264 rpm", "back", "click Add item");

            var item = Assert.Single(Grid.guiLayoutList[1]);
            Assert.Equal("Oil pressure", Activity1.act.rtDataHandler[item.ItemIndex].Name);
        }

        [Fact]
        public void EditMenu_Move_PlacesTheItemOnTheNextTapAndKeepsIt()
        {
            var phone = OpenDash2();
            AddRpmValue(phone, 0, 0);

            // The item moves on the tap after Move: Cell(5, 3) is "412 362", and the new position
            // must survive the relaunch below.
            Run(phone, "long " + Cell(0, 0), "click Move", "tap " + Cell(5, 3));
            Assert.Equal((5, 3), Pos(Assert.Single(Grid.guiLayoutList[1])));

            OpenDash2(freshInstall: false);
            Assert.Equal((5, 3), Pos(Assert.Single(Grid.guiLayoutList[1])));
        }

        [Fact]
        public void EditMenu_Delete_RemovesTheItemForGood()
        {
            var phone = OpenDash2();
            AddRpmValue(phone, 0, 0);

            Run(phone, "long " + Cell(0, 0), "click Delete");
            Assert.Empty(Grid.guiLayoutList[1]);

            OpenDash2(freshInstall: false);
            Assert.Empty(Grid.guiLayoutList[1]);
        }

        [Fact]
        public void LockButton_LocksTheScreen_ItsTapUnlocks()
        {
            var phone = OpenDash2();
            // Local function that reads the visibility of the blocking overlay.
            ViewStates Overlay() => Activity1.act.BlockingFrameLayout.Visibility;

            phone.Run("tap 1240 40");
            Assert.Equal(ViewStates.Visible, Overlay());
            // A tap on the locked screen must not unlock it; only a second tap on the lock button
            // does.
            phone.Run("tap 640 400");
            Assert.Equal(ViewStates.Visible, Overlay());
            phone.Run("tap 1240 40");
            Assert.Equal(ViewStates.Gone, Overlay());
        }

        [Fact]
        public void Swipe_ShowsTheNextOrPreviousTab()
        {
            var phone = OpenDash2();

            phone.Run("swipe 1000 400 200 400");
            // Tab and layout numbers differ: landscape tab 2 shows layout 4, and swiping back
            // gives tab 1, layout 1.
            Assert.Equal((2, 4), (Grid.CurrentSelectedTab, Grid.CurrentLayoutNr));
            phone.Run("swipe 200 400 1000 400");
            Assert.Equal((1, 1), (Grid.CurrentSelectedTab, Grid.CurrentLayoutNr));
        }

        [Fact]
        public void Rotation_SwitchesBetweenTheLandscapeAndPortraitLayouts()
        {
            var phone = OpenDash2();

            // In portrait the same tab maps to another layout: tab 1 shows 3, tab 0 shows 2, tab 2
            // shows 5; rotating back on tab 2 gives landscape layout 4.
            phone.Run("rotate portrait");
            Assert.Equal(3, Grid.CurrentLayoutNr);
            // The tap x is taken from the tab rectangle's centre, so it does not depend on the
            // portrait screen width.
            phone.Run($"tap {Grid.tabRects[0].CenterX()} 40");
            Assert.Equal(2, Grid.CurrentLayoutNr);
            phone.Run($"tap {Grid.tabRects[2].CenterX()} 40");
            Assert.Equal(5, Grid.CurrentLayoutNr);
            phone.Run("rotate landscape");
            Assert.Equal(4, Grid.CurrentLayoutNr);
        }

        [Fact]
        public void Dialogs_StoreTheShiftLightLookTheBarDraws_AndSavedLayoutsKeepItAndTheClockScale()
        {
            var phone = OpenDash2();
            Run(phone, "long " + Cell(0, 0), "click Shift Light", "click Add item");
            Run(phone, "long " + Cell(0, 1), "click Shift Light", "select Select shift light type 1", "click Add item");
            Run(phone, "long " + Cell(0, 2), "click Clock", "click Add item");
            // The marker scale is set directly, bypassing the dialog, so the layout is saved from
            // the buffer explicitly before relaunching.
            Grid.guiLayoutList[1].OfType<GUIItemClock>().Single().MarkerScale = 10;
            Grid.SaveLayoutFromBuffer(1);

            OpenDash2(freshInstall: false);
            // Sorted by row, so the default bar (row 0) must come first as Gradient and type 1
            // (row 1) as BlueIndicator.
            var bars = Grid.guiLayoutList[1].OfType<GUIItemShiftlightrow>().OrderBy(x => x.gridPos.Y).Select(x => x.ShiftLightType);
            Assert.Equal(new[] { ShiftLightType.Gradient, ShiftLightType.BlueIndicator }, bars);
            Assert.Equal(10, Grid.guiLayoutList[1].OfType<GUIItemClock>().Single().MarkerScale);
        }

        [Fact]
        public void EditDialog_ReopensSavedItems_KeepingAnAdvancedSecondValueAndShortValueLists()
        {
            TestDevice.Launch();
            // Layouts are stored per item type as JSON lines; this gauge spans 4 x 4 cells from
            // (0, 0), and the mapper spans 4 x 1 from (6, 0).
            Activity1.act.GetSharedPreferences("GUILayout1", FileCreationMode.Private).Edit()
                .PutString("GUIItemGauge", "{\"MinValue\":0.0,\"MaxValue\":10000.0,\"MarkerScale\":1000.0,\"StepCount\":10,\"ItemIndex\":61,\"SecondItemIndex\":27,\"GridPos\":{\"X\":0,\"Y\":0},\"GridSize\":{\"X\":4,\"Y\":4}}\n")
                .PutString("GUIItemValueMapper", "{\"ItemIndex\":6,\"GridPos\":{\"X\":6,\"Y\":0},\"GridSize\":{\"X\":4,\"Y\":1},\"Values\":[{\"Text\":\"OFF\",\"Value\":0},{\"Text\":\"CRANK\",\"Value\":1},{\"Text\":\"RUN\",\"Value\":2}]}\n")
                .Apply();

            var phone = OpenDash2(freshInstall: false);
            // Cell(1, 1) lies inside the gauge and Cell(7, 0) inside the mapper, so each long
            // press edits the saved item.
            Run(phone, "long " + Cell(1, 1), "click Edit...", "click Apply");
            Run(phone, "long " + Cell(7, 0), "click Edit...", "click Apply");

            Assert.Equal(27, Grid.guiLayoutList[1].OfType<GUIItemGauge>().Single().SecondItemIndex);
            var values = Grid.guiLayoutList[1].OfType<GUIItemValueMapper>().Single().Values;
            // After apply the list holds 10 entries, with the three saved ones first and
            // unchanged.
            Assert.Equal(10, values.Count);
            Assert.Equal(new[] { "OFF", "CRANK", "RUN" }, values.Take(3).Select(x => x.Text));
        }

        [Fact]
        public void LinearGaugeMultiColour_TakesTheColourAtTheValueAboveTheRangeMinimum()
        {
            TestDevice.Launch();
            // Coolant temp change (30), 0.1 °C steps, is on no layout, so nothing else feeds it.
            var gauge = new GUIItemLinearGuage
            {
                ItemIndex = 30, MinValue = 50, MaxValue = 100, MinOperatingArea = 55, MaxOperatingArea = 65, transitionValue = 2,
                infillColorStr = "Multi color", MinColor = Android.Graphics.Color.Blue, AreaColor = Android.Graphics.Color.Green, MaxColor = Android.Graphics.Color.Red,
            };
            // Setup gives the gauge the activity's data handler and the static switch handler, so
            // the values set below on channel 30 are the ones it reads.
            gauge.Setup(Activity1.act.rtDataHandler, Grid, BTComHandlerTask.SwitchHandler);
            gauge.Save();
            Activity1.act.rtDataHandler[30].SetValueFromData(600, Guid.Empty);

            // 60 lies 10 steps above the minimum, inside the operating area.
            Assert.Equal(gauge.AreaColor.ToArgb(), gauge.GetInfillColor().ToArgb());
            // 40 lies below the minimum.
            Activity1.act.rtDataHandler[30].SetValueFromData(400, Guid.Empty);
            Assert.Equal(gauge.MinColor.ToArgb(), gauge.GetInfillColor().ToArgb());
        }

        [Fact]
        public void SymbolDialog_ANonNumericThresholdKeepsTheOldOne_AndTheSymbolIsSaved()
        {
            var phone = OpenDash2();
            // Types "abc" into the threshold field, which is not a number.
            Run(phone, "long " + Cell(0, 0), "click Symbol", "click Select RealTime Data value", "click Engine", "click RPM",
                "type @524,506 abc");

            // Run directly so the printed output can be searched for an exception.
            Assert.DoesNotContain("EXCEPTION", phone.Run("click Add item"));
            var icon = Assert.IsType<GUIItemIcon>(Assert.Single(Grid.guiLayoutList[1]));
            // The threshold keeps its default of 0 and the chosen icon is still stored.
            Assert.Equal((0.0, "Left arrow"), (icon.threshold, icon.ActiveIconName));
        }

        [Fact]
        public void EditDialog_APushButtonSavedWithoutColoursLooksTheSameAfterApply()
        {
            TestDevice.Launch();
            // The saved switch has no colour fields, so the edit dialog must apply the same look
            // the item drew without them.
            Activity1.act.GetSharedPreferences("GUILayout1", FileCreationMode.Private).Edit()
                .PutString("GUIItemSwitch", "{\"ItemIndex\":1,\"UsePushButton\":true,\"ActiveIconName\":\"Left arrow\",\"PassiveIconName\":\"Left arrow\",\"GridPos\":{\"X\":0,\"Y\":0},\"GridSize\":{\"X\":2,\"Y\":2}}\n")
                .Apply();
            var phone = OpenDash2(freshInstall: false);
            var rect = Grid.guiLayoutList[1].Single().GetItemRect();
            // A unique file name per run keeps screenshots from different runs apart.
            string shot = Path.Combine(Path.GetTempPath(), "mdash-switch-" + Guid.NewGuid().ToString("N") + ".png");
            // Takes a screenshot and returns the pixels inside the item's rectangle, row by row,
            // so only the item is compared.
            uint[] Pixels()
            {
                phone.Run("shot " + shot);
                using var bitmap = SkiaSharp.SKBitmap.Decode(shot);
                return Enumerable.Range((int)rect.Top, (int)rect.Height()).SelectMany(y => Enumerable.Range((int)rect.Left, (int)rect.Width())
                    .Select(x => (uint)bitmap.GetPixel(x, y))).ToArray();
            }

            var before = Pixels();
            Run(phone, "long " + Cell(0, 0), "click Edit...", "click Apply");
            // Every pixel of the item must match what it drew before the edit.
            Assert.Equal(before, Pixels());
            File.Delete(shot);
        }
    }
}

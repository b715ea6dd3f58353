/*
 * Tests of the dash editor that drive the app through a simulated phone: each test gets its own
 * instance, so the constructor launches the device, starts Dasho.DashoActivity and waits for the
 * first theme, and Dispose closes the device after the test. Some tests send text commands through
 * phone.Run (long press, click by text, swipe, pick, dump) and check the item tree. Others build
 * elements with NewElement and pass them through GetXmlElement and LoadXmlElement. The UI-driven
 * tests rely on the layout of the built-in Classic theme's first landscape screen, so their
 * coordinates land inside known items. Work the app posts to its UI thread only happens once
 * DeviceHost.RunUi or TestDevice.WaitFor runs, which is why many checks poll instead of asserting
 * at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using Android.StandIn;
using Android.Views;
using Android.Widget;
using Dasho;
using Dasho.Common;
using Dasho.Common.GroupList;
using Dasho.DashoItemTypes;
using Dasho.DashoItemTypes.Gauge;
using Dasho.DashoPropEditors;
using Dasho.UIControlsWrappers;
using MDash.Device;
using Xunit;

namespace FenleLin.MDash.Tests
{
    public class DashoItemTests : IDisposable
    {
        /// <summary>
        /// Every command goes through Run, which returns what the device printed, so tests search
        /// that text for "EXCEPTION" or for what a dump shows.
        /// </summary>
        readonly Phone phone;

        /// <summary>
        /// The wait needs three things at once: landscape screens exist, the type factory has added
        /// its props, and no loading dialog is showing. Any one alone can be true mid-load. The 30
        /// s limit covers the first start, which builds all themes.
        /// </summary>
        public DashoItemTests()
        {
            (phone, _) = TestDevice.Launch();
            phone.Run("start Dasho.DashoActivity");
            // The first start builds the built-in themes and loads the first one on the screens.
            Assert.True(TestDevice.WaitFor(() => DashoScreens.Main?.LandscapeScreens.Count > 0 && DashoTypeFactory.AddProps
                && DashoScreens.LoadingDialog?.IsShowing != true, 30000));
        }

        public void Dispose() => TestDevice.Close();

        /// <summary>
        /// The screen type's index gives a standalone DashoScreen whose type gets its props at
        /// once. Any other index makes a DashoItem under the given parent, or under the first
        /// landscape screen. That item gets CustomType from the catalog entry with that Index
        /// before the type is selected. First throws when no catalog entry has the index.
        /// </summary>
        static DashoBase NewElement(int index, DashoBase parent = null)
        {
            var screen = DashoScreens.Main.LandscapeScreens[0];
            if (index == DashoScreenType.TYPE_INDEX)
            {
                var s = new DashoScreen(DashoActivity.act);
                s.SelectedDashoType = index;
                s.DashoType.AddProps();
                return s;
            }
            var item = new DashoItem(DashoActivity.act);
            item.AddToParent(parent ?? screen);
            item.CustomType = DashoBase.DashoTypes.First(t => t.Index == index);
            item.SelectedDashoType = index;
            return item;
        }

        /// <summary>
        /// The screen the UI-driven tests act on, so their tap and swipe coordinates assume it is
        /// the one the phone shows.
        /// </summary>
        static DashoScreen Screen => DashoScreens.Main.LandscapeScreens[0];

        // Until a theme has loaded, its loading dialog covers the screen.
        static int ItemsOnScreen1 => DashoScreens.LoadingDialog?.IsShowing == true ? -1
            : DashoScreens.Main.LandscapeScreens.FirstOrDefault()?.Items.Count ?? 0;

        // The "Coolant temp" label of the Classic theme's first screen, 204x176 at 537,96.
        static DashoBase CoolantLabel => Screen.Items.Single(i => (int)i.GetX() == 537 && (int)i.GetY() == 96);

        /// <summary>
        /// Serialises into a fresh document and drops PositionX and PositionY, so a duplicate
        /// placed elsewhere compares equal to its source only when every other prop matches.
        /// </summary>
        static string PropsBesidesPlace(DashoBase item)
        {
            var ele = item.GetXmlElement(new XmlDocument());
            ele.RemoveAttribute("PositionX");
            ele.RemoveAttribute("PositionY");
            return ele.OuterXml;
        }

        [Fact]
        public void ItemMenu_Duplicate_AddsACopyWithTheSameProps()
        {
            // The label and the item list are captured before the menu opens, so Except can single
            // out the copy. Single fails on zero or several new items.
            var label = CoolantLabel;
            var items = Screen.Items.ToList();
            // Point 600,150 lies inside the coolant label, which spans 537..741 by 96..272.
            phone.Run("long 600 150");
            phone.Run("click Duplicate");

            var copy = Screen.Items.Except(items).Single();
            // The copy's props may arrive later than the item itself, so the comparison is polled.
            Assert.True(TestDevice.WaitFor(() => PropsBesidesPlace(copy) == PropsBesidesPlace(label)));
        }

        [Fact]
        public void ItemMenu_DeleteAnsweredWithBack_ClosesTheMenuAndKeepsTheItem()
        {
            int items = Screen.Items.Count;
            phone.Run("long 600 150");
            phone.Run("click Delete");
            phone.Run("back"); // cancels the question
            // "Send to back" is an item menu entry, so its absence in the dump shows the menu
            // closed rather than the question alone.
            Assert.DoesNotContain("Send to back", phone.Run("dump"));
            Assert.Equal(items, Screen.Items.Count);
        }

        [Fact]
        public void ItemSettings_ACancelledImagePick_LeavesTheNextPickToTheEditorThatAsked()
        {
            // A unique temp path; the test never writes the file, only hands its path to the pick.
            string file = Path.Combine(Path.GetTempPath(), "mdash-" + Guid.NewGuid().ToString("N") + ".png");
            phone.Run("long 600 150");
            phone.Run("click Settings");
            phone.Run("click Select image");
            phone.Run("back"); // cancels the pick
            phone.Run("click Cancel");

            phone.Run("long 600 400"); // the label below
            phone.Run("click Settings");
            phone.Run("click Select image");
            // The second pick must reach the second label's editor. A stale editor left by the
            // cancelled pick would show up as an exception in the printed output.
            Assert.DoesNotContain("EXCEPTION", phone.Run("pick " + file));
            Assert.Contains("local:file://" + file, phone.Run("dump"));
        }

        [Fact]
        public void EditHandles_ADragMovesTheItemByTheSwipe_AndTheScaleHandleResizesIt()
        {
            var label = CoolantLabel;
            // Positions and sizes are read in the "p" unit, the same unit the swipe coordinates
            // use in these checks.
            float x = label.X.Get("p"), y = label.Y.Get("p"), w = label.W.Get("p");
            phone.Run("long 600 150");
            phone.Run("click Edit mode off"); // the button names the state it leaves
            phone.Run("swipe 600 150 700 250");
            // The 100,100 swipe must move the label by exactly that amount after rounding, to
            // 637,196.
            Assert.Equal((100, 100), (Math.Round(label.X.Get("p") - x), Math.Round(label.Y.Get("p") - y)));

            // After the move the label spans 637..841 by 196..372. The handle sits 24 in from that
            // corner: 841 - 24 = 817 and 372 - 24 = 348. A 100 swipe should widen it by 100, give
            // or take rounding.
            phone.Run("swipe 817 348 917 448"); // the scale handle, at the bottom right corner
            Assert.InRange(label.W.Get("p") - w, 99, 101);

            // Where dragging outside the screen is off, a drag past the right and bottom edges stops at them.
            label.AllowDragOutsideScreen = false;
            // The swipe starts inside the now 304-wide label and asks for a move of 450,490. That
            // would carry it past the screen, so the right and bottom edges must end on the
            // screen's width and height.
            phone.Run("swipe 800 300 1250 790");
            Assert.Equal((Screen.Width, Screen.Height), (Math.Round(label.X.Get("p") + label.W.Get("p")), Math.Round(label.Y.Get("p") + label.H.Get("p"))));

            // A wide item scaled inward by more than its height keeps a size of its own.
            label.H.Set("60p");
            // The same 24 offset from the right and bottom edges, with the height now 60.
            int hx = (int)(label.X.Get("p") + label.W.Get("p")) - 24, hy = (int)label.Y.Get("p") + 60 - 24; // the scale handle
            phone.Run($"swipe {hx} {hy} {hx - 130} {hy - 6}");
            Assert.True(label.W.Get("p") > 0 && label.H.Get("p") > 0, $"{label.W.Get("p")}x{label.H.Get("p")}");
        }

        [Fact]
        public void MainSettings_ExportedThemeIsImported_AndChoosingItBringsBackItsScreens()
        {
            phone.Run("long 600 150");
            phone.Run("click Duplicate");
            // Classic's first screen holds 10 items, so 11 confirms the duplicate before export.
            // It also makes the exported theme tell apart from the built-in one.
            Assert.True(TestDevice.WaitFor(() => ItemsOnScreen1 == 11));
            string file = Path.Combine(Path.GetTempPath(), "mdash-" + Guid.NewGuid().ToString("N") + ".mdecu");

            phone.Run("tap 1228 33"); // the settings button
            phone.Run("click Export");
            // Fills the field with id Username with the theme name "My theme".
            phone.Run("type #Username My theme");
            phone.Run("click OK");
            phone.Run("pick " + file);
            // The export writes after the pick, so the test waits for a non-empty file.
            Assert.True(TestDevice.WaitFor(() => File.Exists(file) && new FileInfo(file).Length > 0));
            phone.Run("click Import");
            phone.Run("pick " + file);
            // The dump counts themes: "of 6" before, so "of 7" means the import added one.
            Assert.True(TestDevice.WaitFor(() => phone.Run("dump").Contains("of 7")));
            phone.Run("select Theme 2"); // Race
            phone.Run("click Save");
            // Race's first screen has 7 items. Loading a theme can take a while, hence 15 s.
            Assert.True(TestDevice.WaitFor(() => ItemsOnScreen1 == 7, 15000));

            // Race puts its settings button at a different spot than Classic.
            phone.Run("tap 1228 265"); // Race's settings button
            phone.Run("select Theme 6");
            Assert.Contains("\"My theme\" of 7", phone.Run("dump"));
            phone.Run("click Save");
            // Getting 11 items back proves the export carried the duplicated label.
            Assert.True(TestDevice.WaitFor(() => ItemsOnScreen1 == 11, 15000));
            File.Delete(file);
        }

        [Fact]
        public void MainSettings_AFileThatIsNotXml_IsNotImported()
        {
            string file = Path.Combine(Path.GetTempPath(), "mdash-" + Guid.NewGuid().ToString("N") + ".mdecu");
            File.WriteAllText(file, "not a theme");
            phone.Run("tap 1228 33"); // the settings button
            phone.Run("click Import");
            // The pick's output and a 500 ms wait are joined, so an exception printed after the
            // pick returns is still caught.
            string printed = phone.Run("pick " + file) + phone.Run("wait 500");
            Assert.DoesNotContain("EXCEPTION", printed);
            // The theme count stays at six.
            Assert.Contains("of 6", phone.Run("dump"));
            phone.Run("click Cancel"); // the settings stay open; a later test opens them anew
            File.Delete(file);
        }

        /// <summary>
        /// Each row gives a catalog index, the expected type class, then pairs of attribute name
        /// and a value that differs from the default, to be set in XML and read back.
        /// </summary>
        [Theory]
        [InlineData(-1, "DashoScreenType", "PermissionsAllowAdd", "False")]
        [InlineData(0, "DashoBoardType", "SelectedVehicleParamater", "61")]
        [InlineData(1, "DashoEmptyType", "BorderBorderWidth", "7p")]
        [InlineData(2, "DashoLabel", "SelectedVehicleParamater", "18")]
        [InlineData(3, "DashoSwitch", "ReturnToOffAfterMillSecs", "2500")]
        [InlineData(4, "DashoImage", "Url", "res:2131165186")]
        [InlineData(5, "SettingsButton", "SizeW", "80p")]
        [InlineData(6, "LauncherButton", "SelectedApp", "1")]
        [InlineData(7, "CircularGauge", "EditorMaxValue", "8000")]
        [InlineData(8, "LinearGauge", "EditorMinValue", "-40")]
        [InlineData(9, "AnalogClock", "ClockringVisible", "False")]
        [InlineData(10, "DiagnosisButton", "SizeH", "70p")]
        [InlineData(11, "StateImage", "State1ABCRelation", "1", "State1VPConditionDetailsA", "61**2**3000")]
        [InlineData(12, "StateImageButton", "ActionType", "3")]
        public void EachCatalogType_ComesFromTheFactoryAndKeepsItsPropsThroughXml(int index, string typeName, params string[] attributesAndValues)
        {
            var item = NewElement(index);
            Assert.Equal(typeName, item.DashoType.GetType().Name);
            var ele = item.GetXmlElement(new XmlDocument());
            for (int i = 0; i < attributesAndValues.Length; i += 2)
            {
                // Checks the attribute exists before overwriting it, so a renamed prop fails with
                // its name instead of passing by adding a new attribute.
                Assert.True(ele.HasAttribute(attributesAndValues[i]), attributesAndValues[i]);
                ele.SetAttribute(attributesAndValues[i], attributesAndValues[i + 1]);
            }

            // Loaded as a duplicate is: the index first, then the attributes.
            var copy = NewElement(index);
            copy.LoadXmlElement(ele);
            // Runs the save hook a settings dialog would run. The second serialisation must then
            // still carry every value set above.
            copy.DashoType.AfterSettingsSave();
            var saved = copy.GetXmlElement(new XmlDocument());
            for (int i = 0; i < attributesAndValues.Length; i += 2)
            {
                Assert.Equal(attributesAndValues[i + 1], saved.GetAttribute(attributesAndValues[i]));
            }
        }

        [Fact]
        public void ACopiedBoard_GivesItsChildEachPropOnce()
        {
            var board = NewElement(0);
            var child = NewElement(2, board);
            child.X.Set("40p");

            // Loaded as a duplicate is.
            var copy = NewElement(0);
            copy.LoadXmlElement(board.GetXmlElement(new XmlDocument()));
            // The copy's child is created after LoadXmlElement returns, so the test waits for one
            // child whose X reads 40.
            Assert.True(TestDevice.WaitFor(() => copy.Items.Count == 1 && copy.Items[0].X.Get("p") == 40));
            // Equal prop counts show the loaded child got each prop once and not a second set from
            // the load.
            Assert.Equal(child.DashoType.Props.Count, copy.Items[0].DashoType.Props.Count);
        }

        [Fact]
        public void ABoardLoadedOffTheUiThread_GivesItsChildItsPropsOnTheUiThread()
        {
            var board = NewElement(0);
            NewElement(2, board).X.Set("40p");

            // Loaded on another thread, as a theme is: nothing reaches the child until the UI queue runs.
            var copy = NewElement(0);
            var ele = board.GetXmlElement(new XmlDocument());
            var thread = new Thread(() => copy.LoadXmlElement(ele));
            thread.Start();
            // Join makes sure the load has finished on its thread before anything is checked.
            thread.Join();
            // SpinWait does not run the UI queue, so for a full second the child must not show its
            // X. WaitFor then lets the posted work run, and 40 appears.
            Assert.False(SpinWait.SpinUntil(() => copy.Items[0].X.Get("p") == 40, 1000));
            Assert.True(TestDevice.WaitFor(() => copy.Items[0].X.Get("p") == 40));
        }

        [Fact]
        public void ALoadedEmptyBox_KeepsItsBackground()
        {
            var board = NewElement(0);
            // Index 1 is the empty box. Its DarkGreen background must survive the round trip
            // through XML.
            var box = NewElement(1, board);
            box.DashoType.BackBG.BackgroundColor = Android.Graphics.Color.DarkGreen;

            var copy = NewElement(0);
            copy.LoadXmlElement(board.GetXmlElement(new XmlDocument()));
            Assert.True(TestDevice.WaitFor(() => copy.Items.Count == 1
                && copy.Items[0].DashoType.BackBG.BackgroundColor == Android.Graphics.Color.DarkGreen));
            // The background's ImageView must hang in the copy's BorderView, so the colour is not
            // only stored but shown.
            Assert.Same(copy.Items[0].BorderView, copy.Items[0].DashoType.BackBG.ImageView.Parent);
        }

        [Fact]
        public void ALength_GivesAPercentInDp_AndCleansUpANullPercentReference()
        {
            DeviceHost.Density = 2; // a 320 dpi screen, where a dp is two pixels
            try
            {
                var width = new Length(DashoActivity.act, "200p");
                var x = new Length(DashoActivity.act);
                x.AddPercentOf(Length.WIDTH_SYMBOL, width);
                x.Set("50%w");
                // 50% of a 200p width is 100 pixels. At density 2 that is 50 dp.
                Assert.Equal(100, x.Get(Length.PIXEL_UNIT));
                Assert.Equal(50, x.Get(Length.DP_UNIT));
            }
            finally
            {
                // Density is static, so it is put back even on failure, or later tests would see
                // two pixels per dp.
                DeviceHost.Density = 1;
            }

            var y = new Length(DashoActivity.act, "10p");
            // The test has no assert here: it passes when Clean copes with a null percent
            // reference without throwing.
            y.AddPercentOf(Length.WIDTH_SYMBOL, null);
            y.Clean();
        }

        [Fact]
        public void ALabelsMaxLinesCount_ReachesItsTextView()
        {
            var label = new Label(DashoActivity.act);
            label.MaxLinesCount = 3;
            // maxLines is a private field of the text view, so it is read by reflection.
            var maxLines = typeof(AutoResizeTextView).GetField("maxLines", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal(3, maxLines.GetValue(label.TextView));
        }

        [Fact]
        public void MathHelper_RotatesAVectorAsRotatePointDoes()
        {
            var p = MathHelper.RotatePoint(new System.Drawing.Point(30, 40), new System.Drawing.Point(0, 0), 90);
            // The vector forms of the rotation must agree with RotatePoint about the origin to six
            // decimal places, for a 30,40 vector turned by 90.
            Assert.Equal(p.X, MathHelper.RotateDx(30, 40, 90), 6);
            Assert.Equal(p.Y, MathHelper.RotateDy(30, 40, 90), 6);
        }

        [Fact]
        public void AGroupedList_ReportsTheClickedItem_PastHiddenAdvancedGroupsAndASearch()
        {
            var list = new GroupListControl(DashoActivity.act);
            // Knock is an advanced group with item 10. Engine holds RPM 20 and Boost 21.
            list.Items = new List<ItemsGroup>
            {
                new ItemsGroup { HeaderText = "Knock", Advanced = true, LstSecondLevel = new List<ItemsGroupItem> { new ItemsGroupItem("Knock level", 10) } },
                new ItemsGroup { HeaderText = "Engine", LstSecondLevel = new List<ItemsGroupItem> { new ItemsGroupItem("RPM", 20), new ItemsGroupItem("Boost", 21) } },
            };
            // The advanced group is left out of the dialog.
            list.Button.PerformClick();
            phone.Run("click Boost");
            Assert.Equal(21, list.SelectedItem().Index);

            list.Button.PerformClick();
            // The dialog's search field is the first child of the list view's parent.
            var search = (EditText)((Android.Views.ViewGroup)list.ExpandableListView.Parent).GetChildAt(0);
            search.Text = "rpm"; // typed into the dialog's search field
            // With the filter "rpm" the Engine header is clicked first to open it, then RPM is
            // chosen.
            phone.Run("click Engine");
            phone.Run("click RPM");
            list.Button.PerformClick();
            Assert.Equal(20, list.SelectedItem().Index);
        }

        /// <summary>
        /// All three conditions are set to relation 2 (&gt;) with value 0, so each holds only after
        /// a value above 0 is fed. Init gets null.
        /// </summary>
        static StateOptions NewState()
        {
            var state = new StateOptions(DashoActivity.act, new FrameLayout(DashoActivity.act));
            state.Init(null);
            foreach (var c in new[] { state.VPConditionDetailsA, state.VPConditionDetailsB, state.VPConditionDetailsC })
            {
                c.Relation = 2;
                c.Value = 0;
            }
            return state;
        }

        /// <summary>A new value of the condition's parameter, as the polling thread hands it on.</summary>
        static void Feed(VPConditionDetails condition, double value)
        {
            // After the listener takes the value, the UI queue runs for 10 ms so the state reacts
            // before the test reads it.
            condition.Listener.Invoke(value);
            DeviceHost.RunUi(10);
        }

        [Fact]
        public void StateImageConditions_FollowTheirRelationAndCombination()
        {
            var state = NewState();
            var a = state.VPConditionDetailsA;
            a.Value = 3000;
            // Relations 0..5 are ==, !=, >, <, >=, <= (the editor lists them in that order).
            bool[][] expected =
            {
                new[] { false, true, false }, new[] { true, false, true }, new[] { false, false, true },
                new[] { true, false, false }, new[] { false, true, true }, new[] { true, true, false },
            };
            for (int relation = 0; relation < 6; relation++)
            {
                a.Relation = relation;
                // Select is lazy: ToArray feeds 2000, 3000 and 4000 in order, reading the result
                // after each. For relation 2 (>) against 3000 that gives false, false, true.
                var results = new[] { 2000, 3000, 4000 }.Select(v => { Feed(a, v); return a.ConditionResult; });
                Assert.Equal(expected[relation], results.ToArray());
            }

            a.Relation = 2;
            a.Value = 0;
            // A is back to > 0 and fed 0, so all three conditions start false, as current = 0
            // stands for.
            Feed(a, 0);
            var conditions = new[] { state.VPConditionDetailsA, state.VPConditionDetailsB, state.VPConditionDetailsC };
            // Indexed by ABCRelation: 0 never, 1 A, 2 A or B, 3 A and B, 4 any, 5 all.
            Func<bool, bool, bool, bool>[] combinations =
            {
                (x, y, z) => false, (x, y, z) => x, (x, y, z) => x || y, (x, y, z) => x && y,
                (x, y, z) => x || y || z, (x, y, z) => x && y && z,
            };
            // Each step turns one condition over, so every step is an event, and the steps pass all eight cases.
            int[] gray = { 1, 3, 2, 6, 7, 5, 4, 0 };
            int current = 0;
            for (int relation = 0; relation < 6; relation++)
            {
                state.ABCRelation = relation;
                foreach (int next in gray)
                {
                    // Consecutive codes differ in one bit, and this finds it. From 1 to 3 that is
                    // bit 1, so condition B is fed.
                    int changed = Enumerable.Range(0, 3).First(i => ((current ^ next) >> i & 1) == 1);
                    // Feeding the bit's value makes the condition true for 1 (above 0) and false
                    // for 0.
                    Feed(conditions[changed], next >> changed & 1);
                    current = next;
                    Assert.True(combinations[relation]((next & 1) == 1, (next & 2) == 2, (next & 4) == 4) == state.StateActive,
                        $"combination {relation}, conditions {next}");
                }
            }

            // A condition loaded from its saved text is judged by the loaded relation and value.
            var loaded = new VPConditionDetails();
            // The saved text holds parameter, relation and value separated by **. Relation 2 (>)
            // against -1000000 holds, and relation 3 (<) does not.
            loaded.SetValue("61**2**-1000000");
            Assert.True(loaded.ConditionResult);
            loaded.SetValue("61**3**-1000000");
            Assert.False(loaded.ConditionResult);
        }

        [Fact]
        public void StateImageDelaysAndFlash_FollowTheLastConditionResult()
        {
            var state = NewState();
            var a = state.VPConditionDetailsA;
            // Combination 1 makes A alone decide the state. Both delays are 300 ms.
            state.ABCRelation = 1;
            state.TurnOnAfter = 300;
            state.TurnOffAfter = 300;

            Feed(a, 1);
            // Right after A turns true the state is still off because of the on-delay. It turns on
            // within 2 s.
            Assert.False(state.StateActive);
            Assert.True(TestDevice.WaitFor(() => state.StateActive, 2000));
            Feed(a, 0);
            // Likewise, dropping A leaves the state on until the off-delay passes.
            Assert.True(state.StateActive);
            Assert.True(TestDevice.WaitFor(() => !state.StateActive, 2000));

            // A condition that drops within the delay leaves the state off.
            Feed(a, 1);
            Feed(a, 0);
            // A true lasting no time at all must not switch the state on, even over 800 ms.
            Assert.False(TestDevice.WaitFor(() => state.StateActive, 800));

            // Flashing goes on while the condition holds and ends with it, in whichever half it is.
            state.TurnOnAfter = 0;
            state.TurnOffAfter = 0;
            // With no delays and flash option 2, the state must turn on and then off again while A
            // holds. After A drops it stays off for a full second.
            state.FlashOption = 2;
            Feed(a, 1);
            Assert.True(TestDevice.WaitFor(() => state.StateActive, 2000));
            Assert.True(TestDevice.WaitFor(() => !state.StateActive, 2000));
            Feed(a, 0);
            Assert.False(TestDevice.WaitFor(() => state.StateActive, 1000));
        }

        [Fact]
        public void StateImageSettings_AConditionValueTakesAMinusSignOnTheWayToANumber()
        {
            // The Classic item at 25,560, which the long press at 100,600 lands on.
            var item = Screen.Items.Single(i => (int)i.GetX() == 25 && (int)i.GetY() == 560);
            phone.Run("long 100 600");
            // Turns the item into a State image, catalog index 11.
            phone.Run("select Item types 11"); // State image
            phone.Run("click Settings");
            phone.Run("click ► State 1");
            phone.Run("select Condition combination 1"); // A
            // @580,630 types into the field at that point. A lone "-" must be accepted without
            // throwing before the digits follow.
            Assert.DoesNotContain("EXCEPTION", phone.Run("type @580,630 -")); // condition A's value
            phone.Run("type @580,630 -5");
            phone.Run("click Save");
            // The saved condition text must end with the value -5.
            Assert.EndsWith("**-5", item.GetXmlElement(new XmlDocument()).GetAttribute("State1VPConditionDetailsA"));
        }

        [Fact]
        public void GaugeLabels_HiddenHideTheirScaleToo()
        {
            var layout = new FrameLayout(DashoActivity.act);
            var labels = new GaugeLabels(DashoActivity.act, layout);
            // Index 7 is the circular gauge the labels are built for.
            labels.InitGaugeLabels(NewElement(7));
            labels.Scale = 0.1f; // the scale label reads "x10"
            labels.CreateLabels();
            labels.Visible = false;
            // The labels are created once visible and once hidden. Every child left in the layout
            // must then be hidden, the scale label included.
            labels.CreateLabels();
            Assert.All(Enumerable.Range(0, layout.ChildCount), i => Assert.NotEqual(ViewStates.Visible, layout.GetChildAt(i).Visibility));
        }

        [Fact]
        public void SettingsControls_TakeTheFontSizeInScaledPixels_SoTheDensityAppliesOnce()
        {
            // The previous density is saved so the finally block can put it back.
            float density = DeviceHost.Density;
            DeviceHost.Density = 2;
            try
            {
                var context = DashoActivity.act;
                foreach (var control in new DashoUIControl[] { new DashoTextView(context), new DashoButton(context), new DashoCheckBox(context), new DashoTextEdit(context) })
                {
                    // The expected size is the settings font size times density 2. Applying the
                    // density twice would show as times 4, and Clear must not change it either.
                    Assert.Equal(DashoMainSettings.SettingsLabelFontSize * 2, ((TextView)control.Control).TextSize);
                    control.Clear();
                    Assert.Equal(DashoMainSettings.SettingsLabelFontSize * 2, ((TextView)control.Control).TextSize);
                }
            }
            finally
            {
                DeviceHost.Density = density;
            }
        }

        [Fact]
        public void ChoiceEditorWithActionButton_KeepsItsChoiceWhenGivenNoValue()
        {
            var editor = new SingleChoiceEditorActionButton(DashoActivity.act, new EditorOptions { Label = "Case" }) { Choices = new List<object> { "a", "b" } };
            editor.CreateControl(new DashoLinearLayout(DashoActivity.act), 0);
            // Choice 1 is set, then null is given, and the editor must still report 1.
            editor.SetEditorValue(1);
            editor.SetEditorValue(null);
            Assert.Equal(1, editor.GetEditorValue());
        }
    }
}

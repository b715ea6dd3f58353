/*
 * Drives the dashboard's logger through phone commands and checks its state directly on the
 * GUIItemLogger that Activity1.act holds. The tests choose channels from the Engine menu, pause
 * the graph and step its cursor, and export the log through a document picker. One test relaunches
 * without a fresh install to check that the chosen channels are kept. Each test starts from
 * TestDevice.Launch or EcuLinkTests.ConnectThroughSettings. Shot is called wherever a frame must
 * be drawn, because points are recorded only when the dashboard draws.
 */
using System;
using System.IO;
using System.Linq;
using MDash.Device;
using TalreRo;
using Xunit;

namespace FenleLin.MDash.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose after it, so every test ends
    /// with TestDevice.Close and the next one starts over.
    /// </summary>
    public class LoggerTests : IDisposable
    {
        /// <summary>
        /// Every shot overwrites this one image. Only the drawing it causes matters; the image is
        /// never read.
        /// </summary>
        static readonly string ShotFile = Path.Combine(Path.GetTempPath(), "mdash-logger.png");

        // The stand-in draws the dashboard (and so the log tab records a point) on each shot.
        static void Shot(Phone phone) => phone.Run("shot " + ShotFile);

        /// <summary>
        /// Read through Activity1.act on each use, so after a relaunch it returns the new
        /// activity's logger rather than one captured earlier.
        /// </summary>
        static GUIItemLogger Logger => Activity1.act.mainView.gridCtrlr.ItemLogger;

        public void Dispose()
        {
            TestDevice.Close();
        }

        [Fact]
        public void LogTab_RecordsChosenChannels_PausesAndExportsThemAsCsv_AndKeepsThemAfterARestart()
        {
            var phone = EcuLinkTests.ConnectThroughSettings();
            phone.Run("tap 680 40");
            Shot(phone);

            phone.Run("long 900 300");
            phone.Run("click Remove all logging channels");
            phone.Run("long 900 300");
            phone.Run("click Select RealTime Data value");
            phone.Run("click Engine");
            phone.Run("tap 175 287"); // Engine load (1)
            phone.Run("tap 211 323"); // Throttle position (89)
            phone.Run("tap 190 359"); // Injection time (2)
            phone.Run("click Close");
            // The keys are sorted before comparing, because the taps chose 1, 89, 2 in that order.
            Assert.Equal(new[] { 1, 2, 89 }, Logger.realtimeDataList.Keys.OrderBy(k => k));
            // WaitFor runs the lambda on each pass, so each pass takes a shot that draws a frame
            // and may record a point. Four points on channel 89 show that recording runs.
            Assert.True(TestDevice.WaitFor(() => { Shot(phone); return Logger.realtimeDataList[89].coordinates.Count >= 4; }));

            phone.Run("tap 150 515"); // Live -> Paused
            Shot(phone);
            // The cursor position before the step button is pressed; the > button must move it to
            // a larger X.
            float marker = Logger.ShowValuesAtX;
            phone.Run("tap 227 593"); // >
            Shot(phone);
            Assert.True(Logger.ShowValuesAtX > marker);

            string csv = Path.Combine(Path.GetTempPath(), "mdash-logger-" + Guid.NewGuid().ToString("N") + ".csv");
            // ToList copies the points, so the cancelled export below is compared against a
            // snapshot taken before it.
            var recorded = Logger.realtimeDataList[89].coordinates.ToList();
            phone.Run("long 900 300");
            // This first export is cancelled with back, and the check after it requires the
            // recording to stay unchanged.
            Assert.Contains("PICK? android.intent.action.CREATE_DOCUMENT", phone.Run("click Export and reset log"));
            phone.Run("back");
            Assert.Equal(recorded, Logger.realtimeDataList[89].coordinates);
            phone.Run("long 900 300");
            Assert.Contains("PICK? android.intent.action.CREATE_DOCUMENT", phone.Run("click Export and reset log"));
            phone.Run("pick " + csv);
            // After a file is picked, the export writes it and then empties the coordinates of
            // every channel.
            Assert.True(TestDevice.WaitFor(() => File.Exists(csv) && Logger.realtimeDataList.Values.All(g => g.coordinates.Count == 0)));
            Assert.True(TestDevice.WaitFor(() => phone.CurrentActivity is Activity1));
            var rows = File.ReadAllLines(csv);
            // The header names the channels in key order, tab-separated, with each key in
            // brackets.
            Assert.Equal("Engine load [1]\tInjection time [2]\tThrottle position [89]", rows[0]);
            // One header line plus one line per point of channel 89; for example, 4 recorded
            // points give 5 lines.
            Assert.Equal(recorded.Count + 1, rows.Length);
            // rows[2] is the second data row, and channel 89 is its last column, so the row ends
            // with recorded[1].Value.
            Assert.EndsWith("\t" + recorded[1].Value, rows[2]);
            File.Delete(csv);

            (phone, _) = TestDevice.Launch(freshInstall: false);
            phone.Run("long 100 100");
            phone.Run("tap 680 40");
            Shot(phone);
            Assert.Equal(new[] { 1, 2, 89 }, Logger.realtimeDataList.Keys.OrderBy(k => k));
        }

        [Fact]
        public void Paused_WithNoChannels_TapsOnTheGraphAndTheStepButtonsDoNothing()
        {
            var phone = EcuLinkTests.ConnectThroughSettings();
            phone.Run("tap 680 40");
            phone.Run("long 900 300");
            phone.Run("click Remove all logging channels");
            phone.Run("tap 150 515"); // Live -> Paused
            Assert.True(Logger.IsPaused);

            // With no channels, a tap on the graph while paused must print no EXCEPTION.
            Assert.DoesNotContain("EXCEPTION", phone.Run("tap 900 300"));
            phone.Run("tap 227 593"); // >
            phone.Run("tap 75 593"); // <
            Shot(phone);
            // Logtext receives drawing errors, so the shot after both step buttons checks that
            // drawing with empty data does not fail.
            Assert.DoesNotContain("Draw failed", Activity1.act.Logtext.Text);
        }

        [Fact]
        public void ChannelNames_AfterAChannelIsRemoved_ATapOnTheFirstNameHighlightsTheChannelNowShownThere()
        {
            var (phone, _) = TestDevice.Launch();
            phone.Run("long 100 100");
            phone.Run("tap 680 40");
            phone.Run("long 900 300");
            phone.Run("click Remove all logging channels");
            // Channels are added directly, bypassing the menu, so that exactly channels 1 and 2
            // are shown.
            Logger.AddRTItem(1);
            Logger.AddRTItem(2);
            Shot(phone);
            // The name area is captured now, while channel 1 is still shown, so that its old
            // position can be tapped later.
            var first = Logger.rtNames[1];

            phone.Run("long 900 300");
            phone.Run("click Select RealTime Data value");
            phone.Run("click Engine");
            // Channel 1 is already chosen, so choosing it again removes it, which leaves only key
            // 2.
            phone.Run("tap 175 287"); // Engine load (1)
            phone.Run("click Close");
            Shot(phone);
            // A tap at the old position must reach the channel now drawn there, which is channel
            // 2, as its Highlight shows.
            phone.Run($"tap {first.CenterX()} {first.CenterY()}");

            Assert.Equal(new[] { 2 }, Logger.realtimeDataList.Keys);
            Assert.True(Logger.realtimeDataList[2].Highlight);
        }

        [Fact]
        public void ChannelList_RefusesAnEleventhChannel_AndKeepsTheRecording()
        {
            var (phone, _) = TestDevice.Launch();
            phone.Run("long 100 100");
            phone.Run("tap 680 40");
            foreach (int index in new[] { 1, 2, 3, 4, 6, 9 })
            {
                Logger.AddRTItem(index);
            }
            // After the six additions the active count equals maxRTNames, so the list is full
            // before the menu is used.
            Assert.Equal(GUIItemLogger.maxRTNames, GUIItemLogger.ActiveValues);
            // Channel 61 is not added by the loop but is already present. Its buffered 3000 must
            // survive the refused addition.
            Logger.realtimeDataList[61].AddBufferValue(3000, DateTime.Now);

            phone.Run("long 900 300");
            phone.Run("click Select RealTime Data value");
            phone.Run("click Engine");
            phone.Run("tap 211 323"); // Throttle position (89)

            // The refusal appears as on-screen text, read here from the dump.
            Assert.Contains(GlobalVars.Texts.ReachedMaxAllowedRTValueInLogger, phone.Run("dump"));
            Assert.DoesNotContain(89, Logger.realtimeDataList.Keys);
            // The count stays at the maximum: nothing was added and nothing was dropped.
            Assert.Equal(GUIItemLogger.maxRTNames, Logger.realtimeDataList.Count);
            Assert.Contains(Logger.realtimeDataList[61].coordinates, c => c.Value == 3000);
        }

        [Fact]
        public void Export_OfALogWithNoChannels_IsWritten_AndAFailedOneShowsTheErrorInTheStartLog()
        {
            var (phone, _) = TestDevice.Launch();
            phone.Run("long 100 100");
            phone.Run("tap 680 40");
            phone.Run("long 900 300");
            phone.Run("click Remove all logging channels");
            phone.Run("tap 150 515"); // Live -> Paused

            string csv = Path.Combine(Path.GetTempPath(), "mdash-logger-" + Guid.NewGuid().ToString("N") + ".csv");
            phone.Run("long 900 300");
            // The export runs from the paused state with no channels chosen and still writes a
            // file.
            phone.Run("click Export and reset log");
            phone.Run("pick " + csv);
            Assert.True(TestDevice.WaitFor(() => File.Exists(csv)));
            File.Delete(csv);

            phone.Run("long 900 300");
            phone.Run("click Export and reset log");
            phone.Run("pick " + Path.GetTempPath()); // a folder, which cannot be written as a file
            // A failed write is reported in Logtext rather than thrown into the test.
            Assert.True(TestDevice.WaitFor(() => Activity1.act.Logtext.Text.Contains("Error exporting log")));
        }
    }
}

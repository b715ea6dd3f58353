/*
 * Checks voice commands that arrive as watch messages. A settings file with the commands, a
 * hotword and a fan switch is imported, and then each sentence is sent with "watch
 * /MDashVoiceCommand". The results are read from SPEAK lines in the output, from the ECU server's
 * switch states and from dialog text in the dump. Dispose closes the device and deletes this
 * test's folder.
 */
using System;
using System.IO;
using MDash.Device;
using Newtonsoft.Json;
using TalreRo;
using Xunit;

namespace FenleLin.MDash.Tests
{
    public class WatchTests : IDisposable
    {
        readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mdash-watch-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// A ";;" inside one phrase string separates alternatives, so "fan on" and "turn on the
        /// fan" both trigger Fan. "lights" and "lights full beam" overlap, which lets the
        /// longest-phrase rule be tested.
        /// </summary>
        static readonly object[] Commands =
        {
            new { Name = "Fan", Phrases = new[] { "fan on;;turn on the fan" }, Response = "Fan is on", ActionName = "BT switch 4 On" },
            new { Name = "Fan off", Phrases = new[] { "fan off" }, Response = "Fan is off", ActionName = "BT switch 4 off" },
            new { Name = "Lights", Phrases = new[] { "lights" }, Response = "Lights", ActionName = "BT switch 5 On" },
            new { Name = "Full beam", Phrases = new[] { "lights full beam" }, Response = "Full beam", ActionName = "BT switch 6 On" },
        };

        // Imports a settings file with the voice commands, the hotword and a fan switch on Dash 2.
        Phone LaunchWithVoiceCommands(string hotword)
        {
            var (phone, _) = TestDevice.Launch();
            phone.Run("long 100 100");
            ImportVoiceCommands(phone, hotword);
            return phone;
        }

        void ImportVoiceCommands(Phone phone, string hotword)
        {
            // The switch item that the dashboard tap in the first test toggles; EnableControl
            // makes it respond to taps.
            string fanSwitch = "{\"ItemIndex\":4,\"EnableControl\":true,\"GridPos\":{\"X\":0,\"Y\":2},\"GridSize\":{\"X\":4,\"Y\":3}}";
            string file = Path.Combine(folder, "voice.mecu");
            // The anonymous object is serialized with its property names as JSON keys, so these
            // names are what the import reads.
            File.WriteAllText(file, JsonConvert.SerializeObject(new
            {
                LayoutName = "GUILayout",
                EnableVoiceCommands = true,
                ActivationHotword = hotword,
                GUIItems = new[]
                {
                    new { LayoutName = "GUILayout1", ItemSingle = "", ItemSwitch = fanSwitch, ItemGauge = "", ItemLinearGauge = "", ItemClock = "",
                        WarningLight = "", ShiftLightRow = "", ItemIcon = "", ItemValueMapper = "" },
                },
                VoiceCommands = Commands,
            }));
            phone.Run("tap 1095 40");
            phone.Run("click Import");
            // The import result is asserted here, so each test starts with the commands loaded.
            Assert.Contains("File imported successfully", phone.Run("pick " + file));
        }

        static void Shot(Phone phone) => phone.Run("shot " + Path.Combine(Path.GetTempPath(), "mdash-watch.png"));

        static string Say(Phone phone, string sentence) => phone.Run("watch /MDashVoiceCommand " + sentence);

        public void Dispose()
        {
            TestDevice.Close();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void VoiceCommandFromTheWatch_TurnsTheSwitchAtTheEcuAndOnTheDashboard_AndSpeaks()
        {
            var phone = LaunchWithVoiceCommands("hey dash");
            phone.Run("click FenleLin serial:0001");
            phone.Run("click Save and connect");
            // Connecting takes longer than most waits, so the test waits up to 8000 ms for the ECU
            // version.
            Assert.True(TestDevice.WaitFor(() => Activity1.act.HaveECUVersion, 8000));
            phone.Run("tap 470 40");

            Assert.Contains("SPEAK: Fan is on", Say(phone, "Hey Dash, turn on the fan"));
            Assert.True(TestDevice.WaitFor(() => TestDevice.Ecu.SwitchStates[4] == 1));

            // The fan switch on the dashboard shows On: a tap on it turns the fan off.
            Shot(phone);
            phone.Run("tap 150 365");
            Assert.True(TestDevice.WaitFor(() => TestDevice.Ecu.SwitchStates[4] == 0));
        }

        [Fact]
        public void SentenceParser_NeedsTheHotword_MatchesWholeWordsAndTheLongestPhrase()
        {
            var phone = LaunchWithVoiceCommands("hey dash;;ok dash");

            // Case and punctuation are ignored: "Hey Dash, FAN ON!" matches "fan on".
            Assert.Contains("SPEAK: Fan is on", Say(phone, "Hey Dash, FAN ON!"));
            // Words before the hotword are allowed, and "ok dash" works as the second hotword.
            Assert.Contains("SPEAK: Fan is off", Say(phone, "please ok dash fan off"));
            // The trailing word "now" does not stop "turn on the fan" from matching.
            Assert.Contains("SPEAK: Fan is on", Say(phone, "ok dash turn on the fan now"));
            // Both "lights" and "lights full beam" occur in the sentence, and the longer phrase
            // wins.
            Assert.Contains("SPEAK: Full beam", Say(phone, "hey dash the lights full beam please"));
            // Without a hotword, and with a hotword alone, nothing is spoken and no error dialog
            // opens.
            Assert.DoesNotContain("SPEAK", Say(phone, "fan on"));
            Assert.DoesNotContain("SPEAK", Say(phone, "hey dash"));
            Assert.DoesNotContain("matches no voice command", phone.Run("dump"));

            // "fan one" does not match "fan on", because words must match whole.
            Assert.DoesNotContain("SPEAK", Say(phone, "hey dash fan one"));
            Assert.Contains("\"fan one\" matches no voice command", phone.Run("dump"));
            // The dialog is closed, so later dumps show only new text.
            phone.Run("click Cancel");

            // Without a hotword the whole sentence counts.
            ImportVoiceCommands(phone, "");
            Assert.Contains("SPEAK: Lights", Say(phone, "lights"));
            // With an empty hotword the whole sentence is matched, and an unmatched sentence then
            // opens no dialog.
            Assert.DoesNotContain("SPEAK", Say(phone, "hey dash fan one"));
            Assert.DoesNotContain("matches no voice command", phone.Run("dump"));
        }
    }
}

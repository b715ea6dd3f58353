using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.StandIn;
using TalreRo;
using Xunit;

namespace FenleLin.MDash.Tests
{
    public class DashoStartTests : IDisposable
    {
        BTComHandlerTask oldGuiTask;

        public void Dispose()
        {
            // The old GUI's ECU link is not stopped when the switch recreates Activity1 (OnStop keeps it
            // while OldGUI is false), nor is the new one's under DashoActivity: stop both.
            oldGuiTask?.Cancel(true);
            Activity1.act?.btComHandler?.Cancel(true);
            // The Dasho value thread is never stopped by the app; stop it so it does not spin on.
            var dasho = Android.StandIn.DeviceHost.Activities.FirstOrDefault(a => a.GetType().Name == "DashoActivity");
            var thread = dasho?.GetType().GetField("thread").GetValue(dasho);
            thread?.GetType().GetProperty("Stop").SetValue(thread, true);
            TestDevice.Close();
            Activity1.OldGUI = true;
        }

        [Fact]
        public void TenTapsOnSettingsLabel_OpenDasho_WithTheBuiltInThemesFirstScreenAndLiveValues()
        {
            var (phone, _) = TestDevice.Launch();
            oldGuiTask = Activity1.act.btComHandler;
            string data = Environment.GetEnvironmentVariable("MDASH_DATA");
            phone.Run("long 100 100");
            phone.Run("tap 1095 40");
            string printed = "";
            for (int i = 0; i < 10; i++)
            {
                printed += phone.Run("click #mainSettingsLabel");
            }

            for (int i = 0; i < 100 && !printed.Contains("TOAST: Screen 1"); i++)
            {
                printed += phone.Run("wait 100");
            }
            Assert.Contains("TOAST: Screen 1", printed);
            // The leaf items may still be loading: their dialog covers the screen until the last one counts.
            Assert.True(TestDevice.WaitFor(() => Dasho.DashoScreens.LoadingDialog?.IsShowing != true, 30000));
            Assert.Equal("DashoActivity", phone.CurrentActivity.GetType().Name);
            Assert.DoesNotContain("EXCEPTION", printed);

            string themes = File.ReadAllText(Path.Combine(data, "shared_prefs", "MDashThemes.xml"));
            Assert.All(Enumerable.Range(0, 5), i => Assert.Contains("MDashTheme" + i, themes));
            string dump = phone.Run("dump");
            Assert.Equal(10, dump.Split('\n').Count(l => l.Trim().StartsWith("DashoItem ")));
            Assert.Contains("\"RPM\"", dump);
            Assert.Contains("\"Coolant temp\"", dump);
            Assert.True(TestDevice.WaitFor(() => phone.Run("dump") != dump));
        }

        [Fact]
        public void LocationGrantedAtTheNewGuisPrompt_StartsGpsListening()
        {
            var (phone, _) = TestDevice.Launch();
            oldGuiTask = Activity1.act.btComHandler;
            // Location is not granted yet when the new GUI starts; its prompt grants it.
            typeof(DeviceHost).GetField("granted", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            File.Delete(Path.Combine(Environment.GetEnvironmentVariable("MDASH_DATA"), "permissions.txt"));
            phone.Run("start Dasho.DashoActivity");
            Assert.True(TestDevice.WaitFor(() => Xamarians.GPS.GPSService.Instance.IsListening));
        }
    }
}

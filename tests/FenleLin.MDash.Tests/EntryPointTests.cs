/*
 * Checks the app's entry points and system hooks: the permission activity handing off to the
 * dashboard, the custom dialog's answer on dismissal, the foreground service's notification and
 * screen-on broadcast, and auto-connect to an unpaired ECU saved from a previous run. Each test
 * launches through TestDevice; Dispose closes it and clears the static PIN so pairing state does
 * not carry into the next test.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Bluetooth;
using Android.Content;
using Android.StandIn;
using MDash.Device;
using TalreRo;
using Xunit;

namespace FenleLin.MDash.Tests
{
    public class EntryPointTests : IDisposable
    {
        public void Dispose()
        {
            TestDevice.Close();
            BTComHandlerTask.PIN = string.Empty;
        }

        [Fact]
        public void PermissionScreen_EndsOnTheDashboard()
        {
            var (phone, _) = TestDevice.Launch();
            var first = Activity1.act;

            string printed = phone.Run("start TalreRo.GPSPermissionActivity") + phone.Run("wait 500");

            Assert.DoesNotContain("EXCEPTION", printed);
            Assert.IsType<Activity1>(phone.CurrentActivity);
            // A new Activity1 instance must be current, and the permission activity must be gone
            // from the host's list.
            Assert.NotSame(first, phone.CurrentActivity);
            Assert.DoesNotContain(DeviceHost.Activities, a => a is GPSPermissionActivity);
        }

        [Fact]
        public async Task PermissionDialog_ClosedWithBackOrAnOutsideTap_AnswersNo()
        {
            var (phone, _) = TestDevice.Launch();
            phone.Run("long 100 100");

            // The returned task completes with the text of the chosen button.
            var back = Show_Dialog.DisplayCustomDialog(Activity1.act, "Location Permission", "Allow location?", "YES", "NO");
            phone.Run("back");
            Assert.True(TestDevice.WaitFor(() => back.IsCompleted, 1000));
            // Dismissing with back must complete with the negative button's text, not leave the
            // task pending.
            Assert.Equal("NO", await back);

            var outside = Show_Dialog.DisplayCustomDialog(Activity1.act, "Location Permission", "Allow location?", "YES", "NO");
            // A tap near the screen corner falls outside the dialog and counts as a dismissal,
            // giving the same "NO".
            phone.Run("tap 5 5");
            Assert.True(TestDevice.WaitFor(() => outside.IsCompleted, 1000));
            Assert.Equal("NO", await outside);
        }

        [Fact]
        public void ForegroundService_ShowsItsNotification_AndScreenOnUnlocksTheDashboard()
        {
            var (phone, _) = TestDevice.Launch();
            phone.Run("long 100 100");

            Assert.Contains("NOTIFICATION: FenleLin foreground service", phone.Run("start FenleLinForegroundService"));
            // A second start keeps the one screen receiver.
            var service = (FenleLinForegroundService)DeviceHost.StartService(typeof(FenleLinForegroundService));
            var receiver = service._screenReceiver;
            DeviceHost.StartService(typeof(FenleLinForegroundService));
            // The second start reuses the service, and its receiver must be the same object, not a
            // second registration.
            Assert.Same(receiver, service._screenReceiver);
            phone.Run("tap 1240 40");
            Assert.True(Activity1.ScreenLockEnabled());
            // The screen-on broadcast turns the lock set by the earlier tap back off.
            phone.Run("broadcast " + Intent.ActionScreenOn);
            Assert.False(Activity1.ScreenLockEnabled());
        }

        [Fact]
        public void AnUnpairedEcuToConnectOnStart_IsPairedWithThePin_AndConnected()
        {
            TestDevice.Launch();
            Activity1.act.GetSharedPreferences("GUILayout", FileCreationMode.Private).Edit()
                .PutString("LastMAC", TestDevice.UnpairedEcuMac).PutBoolean("AutoConnect", true).Commit();

            // The second launch keeps the preferences written above, so the app reads the saved
            // MAC and auto-connect flag at start.
            var (phone, _) = TestDevice.Launch(freshInstall: false);

            Assert.True(TestDevice.WaitFor(() => Activity1.act.HaveECUVersion, 15000));
            Assert.Equal(TestDevice.UnpairedEcuMac, BTComHandlerTask.deviceToConnect.Address);
            Assert.Equal(Bond.Bonded, BTComHandlerTask.deviceToConnect.BondState);
            // Exactly one pairing message in the dump shows the device was paired once, not on
            // every attempt.
            Assert.Single(Regex.Matches(phone.Run("dump"), "Paring to FenleLin_0002"));
        }
    }
}

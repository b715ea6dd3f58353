using System;
using System.Linq;
using System.Text.RegularExpressions;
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
            Assert.NotSame(first, phone.CurrentActivity);
            Assert.DoesNotContain(DeviceHost.Activities, a => a is GPSPermissionActivity);
        }

        [Fact]
        public void ForegroundService_ShowsItsNotification_AndScreenOnUnlocksTheDashboard()
        {
            var (phone, _) = TestDevice.Launch();
            phone.Run("long 100 100");

            Assert.Contains("NOTIFICATION: FenleLin foreground service", phone.Run("start FenleLinForegroundService"));
            phone.Run("tap 1240 40");
            Assert.True(Activity1.ScreenLockEnabled());
            phone.Run("broadcast " + Intent.ActionScreenOn);
            Assert.False(Activity1.ScreenLockEnabled());
        }

        [Fact]
        public void PairingRequest_IsAnsweredWithThePinOnce_AndOnlyForTheEcu()
        {
            var (phone, _) = TestDevice.Launch();
            var ecu = BTComHandlerTask.btAdapter.GetRemoteDevice(TestDevice.EcuMac);
            var stranger = BTComHandlerTask.btAdapter.GetRemoteDevice("00:11:22:33:44:99");
            void Request(BluetoothDevice d)
            {
                DeviceHost.SendBroadcast(new Intent(BluetoothDevice.ActionPairingRequest).PutExtra(BluetoothDevice.ExtraDevice, d));
                phone.Run("wait 100");
            }
            BTComHandlerTask.PIN = "1234";

            Request(stranger);
            Assert.Equal("1234", BTComHandlerTask.PIN);
            Request(ecu);
            Assert.Equal(string.Empty, BTComHandlerTask.PIN);
            Request(ecu);

            Assert.Single(Regex.Matches(phone.Run("dump"), "Paring to FenleLin_0001 with 1234"));
        }
    }
}

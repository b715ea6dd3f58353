/*
 * Drives the app's link to an emulated ECU from the settings screen and checks what crosses it:
 * firmware version, live channel values, CEL codes and their reset, switch states both ways, and
 * GPS speed. Also feeds hand-built byte packages straight into RealtimeDataHandler and CELHandler
 * to pin how data, CEL and name packages are parsed, and checks the frame CRC helpers against
 * known results. Most tests start through ConnectThroughSettings, which leaves the app connected
 * with a firmware version read; Dispose closes the test device after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using MDash.Device;
using TalreRo;
using Xunit;

namespace FenleLin.MDash.Tests
{
    public class EcuLinkTests : IDisposable
    {
        /// <summary>
        /// Launches a fresh app, picks the emulated device and saves, then blocks until the ECU
        /// version has arrived. If it does not arrive before the WaitFor timeout, the assertion
        /// fails here, so callers can rely on an open link.
        /// </summary>
        internal static Phone ConnectThroughSettings()
        {
            var (phone, _) = TestDevice.Launch();
            phone.Run("long 100 100");
            phone.Run("tap 1095 40");
            phone.Run("click FenleLin serial:0001");
            phone.Run("click Save and connect");
            Assert.True(TestDevice.WaitFor(() => Activity1.act.HaveECUVersion, 8000));
            return phone;
        }

        /// <summary>
        /// Every call writes to the same temp file name, so each screenshot replaces the previous
        /// one.
        /// </summary>
        static void Shot(Phone phone) => phone.Run("shot " + Path.Combine(Path.GetTempPath(), "mdash-ecu-link.png"));

        public void Dispose()
        {
            TestDevice.Close();
        }

        [Fact]
        public void SaveAndConnect_ReadsFirmwareAndLiveValuesFromTheEcu_DemoModeLetsItGo()
        {
            var phone = ConnectThroughSettings();

            // Compared to three decimal places, so small floating-point error in the parsed
            // version does not fail the test.
            Assert.Equal(1.154, Activity1.act.EcuFWVersion, 3);
            // Exactly one client on the emulated ECU shows that connecting opened a single link.
            Assert.Equal(1, TestDevice.Ecu.ClientCount);
            // Taking channel 61 and reading its value is what puts it in the request list, as the
            // data package test below shows with an isolated handler.
            var rpm = Activity1.act.rtDataHandler[61];
            Shot(phone);
            Assert.True(TestDevice.WaitFor(() => TestDevice.Ecu.RequestedChannels.Contains(61)));
            double first = rpm.Value;
            // Waits for any change from the first reading, which shows values keep streaming
            // rather than arriving once.
            Assert.True(TestDevice.WaitFor(() => rpm.Value != first));
            phone.Run("tap 1095 40");
            Assert.Contains("Current ECU firmware: 1.154", phone.Run("dump"));

            phone.Run("click Demo mode");
            phone.Run("click Save and connect");
            // Switching to demo mode must drop the ECU client and clear the version flag; both are
            // checked together so neither can pass alone.
            Assert.True(TestDevice.WaitFor(() => TestDevice.Ecu.ClientCount == 0 && !Activity1.act.HaveECUVersion));
        }

        [Fact]
        public void CelResetSwitchAndGpsSpeed_ReachTheEcu()
        {
            var phone = ConnectThroughSettings();
            var cel = Activity1.act.mainView.celHandler;

            // The emulator is told to report two codes; the app's handler must then count exactly
            // two, in that order.
            TestDevice.Ecu.Command("cel 12 34");
            Assert.True(TestDevice.WaitFor(() => cel.CelCodeCount == 2));
            Assert.Equal(new[] { 12, 34 }, cel.CelList.Take(2));
            phone.Run("tap 890 40");
            phone.Run("long 640 400");
            Assert.True(TestDevice.WaitFor(() => TestDevice.Ecu.CelCodes.Count == 0 && cel.CelCodeCount == 0));

            phone.Run("tap 470 40");
            phone.Run("long 640 400");
            phone.Run("click Switch");
            phone.Run("click Add item");
            Shot(phone);
            phone.Run("tap 640 365");
            // Tapping the new switch item must reach the ECU as state 1 for switch 0.
            Assert.True(TestDevice.WaitFor(() => TestDevice.Ecu.SwitchStates[0] == 1));
            TestDevice.Ecu.Command("switch 0 2");
            // The opposite direction: a state pushed by the ECU lands in the static switch
            // handler's array.
            Assert.True(TestDevice.WaitFor(() => BTComHandlerTask.SwitchHandler.switchStates[0] == 2));
            TestDevice.Ecu.Command("switch 0 0");

            // The simulated GPS speed of 50 must be forwarded to the ECU unchanged.
            phone.Run("gps 50");
            Assert.True(TestDevice.WaitFor(() => TestDevice.Ecu.GpsSpeed == 50));
        }

        [Theory]
        [InlineData(new byte[] { 0x78, 0x56, 0x34, 0x12 }, 0xDF8A8A2Bu)] // STM32 CRC unit, one word 0x12345678
        [InlineData(new byte[] { 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39 }, 0xAFF19057u)] // "123456789", tail padded with zeros
        public void FrameChecksum_IsTheStm32Crc(byte[] data, uint crc)
        {
            Assert.Equal(crc, ECUComCRC32.Get_CRC(data, data.Length));
            // Casting the expected CRC to ushort keeps its low 16 bits, so the 16-bit helper must
            // equal the lower half of the full result for the same input.
            Assert.Equal((ushort)crc, ECUComCRC32.Get_CRC_Lower16(data, data.Length));
        }

        [Fact]
        public void DataPackage_IsScaledInRequestOrder_AndIgnoredWhenItsLengthDiffers()
        {
            // The app is launched first, but the handler below is a separate instance, so its
            // request list holds only the channels read here.
            TestDevice.Launch();
            var rt = new RealtimeDataHandler();
            _ = rt[61].Value;
            _ = rt[89].Value;
            // The flag is set before the request list is checked; the next assertion expects both
            // read channels to become active.
            SwitchHandler.switchStatesRecieved = true;
            rt.CheckDataRequestListForChanges();
            Assert.Equal(new[] { 61, 89 }, rt.GetActive().OrderBy(i => i));

            // Builds each channel as a two-byte short in the handler's own active order, so the
            // test does not depend on which order that is.
            byte[] Package(short rpm, short tps) => rt.GetActive().SelectMany(i => BitConverter.GetBytes(i == 61 ? rpm : tps)).ToArray();
            rt.LoadValuesFromDataPackage(Package(6500, 873), Guid.NewGuid());
            Assert.Equal(6500, rt[61].Value);
            // Raw 873 reads back as 87.3, so channel 89 is scaled by 0.1 while channel 61 is taken
            // unscaled (6500 stays 6500).
            Assert.Equal(87.3, rt[89].Value, 3);

            // Only two of the expected four bytes are sent; the package is ignored and channel 61
            // keeps 6500.
            rt.LoadValuesFromDataPackage(Package(1000, 100).Take(2).ToArray(), Guid.NewGuid());
            Assert.Equal(6500, rt[61].Value);
        }

        [Fact]
        public void CelPackage_KeepsEveryCode_WarningLevelsToo()
        {
            var cel = new CELHandler();
            // Four ushort codes become eight bytes; every code must come back in order, including
            // the higher ones.
            cel.LoadValuesFromDataPackage2(new ushort[] { 12, 44, 45, 221 }.SelectMany(BitConverter.GetBytes).ToArray());
            Assert.Equal(new[] { 12, 44, 45, 221 }, cel.CelList.Take(cel.CelCodeCount));
        }

        [Fact]
        public void NamePackage_NamesTheCustomChannel_OnlyWithAKnownLength()
        {
            var rt = new RealtimeDataHandler();
            // Name package laid out by hand: byte 0 is the input number (1 maps to channel 401),
            // the name starts at byte 1, the unit at byte 26, and byte 38 is expected to give a
            // scale of 0.1.
            byte[] package = new byte[39];
            package[0] = 1;
            Encoding.ASCII.GetBytes("Oil temp").CopyTo(package, 1);
            Encoding.ASCII.GetBytes("C").CopyTo(package, 26);
            package[38] = 100;
            rt.LoadNameFromDataPackage(package);
            Assert.Equal("Analog input 1 (Oil temp)", rt[401].Name);
            Assert.Equal("C", rt[401].Unit);
            Assert.Equal(0.1, rt[401].Scale);

            Encoding.ASCII.GetBytes("Boost    ").CopyTo(package, 1);
            // A 36-byte package has an unrecognised length, so the new name is dropped and the
            // short name stays "Oil temp".
            rt.LoadNameFromDataPackage(package.Take(36).ToArray());
            Assert.Equal("Oil temp", rt[401].ShortName);
        }
    }
}

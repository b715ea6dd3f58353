using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.StandIn;
using MDash.Device;
using MDash.Ecu;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenleLin.MDash.Tests
{
    /// <summary>Runs MDash in the device stand-in, with the ECU stand-in paired, as a user would.</summary>
    public static class TestDevice
    {
        public const string EcuMac = "00:11:22:33:44:55";
        // The same ECU, in range under a second name but not paired.
        public const string UnpairedEcuMac = "00:11:22:33:44:66";
        public static readonly EcuServer Ecu = new EcuServer { Output = _ => { } };

        static TestDevice()
        {
            Ecu.Start(0);
            Environment.SetEnvironmentVariable("MDASH_BT", $"FenleLin_0001={EcuMac}@127.0.0.1:{Ecu.Port};~FenleLin_0002={UnpairedEcuMac}@127.0.0.1:{Ecu.Port}");
        }

        /// <summary>A phone with a new data folder (a fresh install).</summary>
        public static string NewDataFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mdash-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MDASH_DATA", dir);
            return dir;
        }

        /// <summary>Stops what runs (as leaving the app does) and launches the main activity anew.</summary>
        public static (Phone phone, string printed) Launch(bool freshInstall = true)
        {
            Close();
            if (freshInstall)
            {
                NewDataFolder();
            }
            var phone = new Phone();
            string printed = phone.Launch();
            if (freshInstall)
            {
                // The changelog of a new version comes up with the first dashboard frame.
                WaitFor(() => !TalreRo.GlobalVars.NewAppVersion);
                phone.Run("click OK");
            }
            return (phone, printed);
        }

        public static void Close()
        {
            DeviceHost.Quit();
            foreach (var a in DeviceHost.Activities.ToList())
            {
                DeviceHost.FinishActivity(a);
            }
            DeviceHost.RunUi(50);
            // As a new start of the app: demo mode until an ECU is chosen, no themes loaded yet.
            TalreRo.BTComHandlerTask.OfflineMode = true;
            TalreRo.BTComHandlerTask.deviceToConnect = null;
            Dasho.DashoScreens.Themes.Clear();
        }

        /// <summary>Runs the UI queue until the condition holds or the time is up.</summary>
        public static bool WaitFor(Func<bool> condition, int ms = 5000)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                DeviceHost.RunUi(50);
            }
            return true;
        }
    }
}

// Stand-in of the Android device: launches MDash and plays the phone's part.
// dotnet run --project stubs/Device -- [--size 1280x800] [--activity NAME] [SCRIPT]
// Commands, one a line, from SCRIPT or stdin: tap X Y, long X Y, swipe X1 Y1 X2 Y2, click TEXT|#id,
// type #id|HINT|@X,Y TEXT, select #id|PROMPT INDEX, dump, shot FILE.png, wait MS, rotate portrait|landscape,
// back, pick PATH, broadcast ACTION, start CLASS, watch PATH TEXT, watches N (connected watches),
// gps SPEED, quit.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Android.StandIn;

namespace MDash.Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int width = 1280, height = 800;
            string activity = null, script = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--size" && i + 1 < args.Length)
                {
                    var wh = args[++i].Split('x');
                    width = int.Parse(wh[0]);
                    height = int.Parse(wh[1]);
                }
                else if (args[i] == "--activity" && i + 1 < args.Length)
                {
                    activity = args[++i];
                }
                else
                {
                    script = args[i];
                }
            }

            var phone = new Phone(width, height, Console.WriteLine);
            var type = activity == null ? phone.MainLauncher : DeviceHost.FindType(activity, typeof(Android.App.Activity));
            if (type == null)
            {
                Console.Error.WriteLine("no activity " + (activity ?? "with MainLauncher = true"));
                return 1;
            }
            phone.Launch(type);

            // Lines are read on their own thread, so the UI queue keeps running while stdin waits.
            var lines = new BlockingCollection<string>();
            var reader = script == null ? Console.In : new StreamReader(script);
            new Thread(() =>
            {
                string l;
                while ((l = reader.ReadLine()) != null)
                {
                    lines.Add(l);
                }
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (true)
            {
                if (lines.TryTake(out var line))
                {
                    phone.Run(line);
                    if (line.Trim() == "quit")
                    {
                        break;
                    }
                }
                else if (lines.IsCompleted)
                {
                    phone.Run("quit");
                    break;
                }
                else
                {
                    DeviceHost.RunUi(20);
                }
            }
            Console.Out.Flush();
            // The app's own threads (Bluetooth, timers) end with the device.
            Environment.Exit(0);
            return 0;
        }
    }
}

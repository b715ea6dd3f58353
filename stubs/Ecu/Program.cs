// Stand-in of the ECU: answers the app's Bluetooth protocol over loopback TCP.
// dotnet run --project stubs/Ecu -- PORT, then commands one a line on stdin (see EcuServer.Command); quit ends it.
using System;
using System.Threading;

namespace MDash.Ecu
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 35000;
            var server = new EcuServer();
            server.Start(port);
            Console.WriteLine("ECU: listening on 127.0.0.1:" + server.Port + ", firmware " + server.FirmwareVersion.ToString(System.Globalization.CultureInfo.InvariantCulture));

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                {
                    server.Stop();
                    return 0;
                }
                string answer = server.Command(line);
                if (answer != "")
                    Console.WriteLine("ECU: " + answer);
            }
            // Without stdin it serves until it is killed.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}

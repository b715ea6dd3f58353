// Stand-in of Android.Locations (Mono.Android) and of the phone's GPS: the device's `gps SPEED`
// (km/h) becomes a fix (speed in m/s, as Android reports it) that reaches, on the UI thread, the
// location plugins that listen (Plugins/Geolocator.cs).
using System;

namespace Android.Locations
{
    public partial class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
            Time = Java.Lang.JavaSystem.CurrentTimeMillis();
        }

        public string Provider { get; set; }
        public long Time { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public float Accuracy { get; set; }
        public bool HasAccuracy => Accuracy > 0;
        public float Bearing { get; set; }

        /// <summary>Metres per second.</summary>
        public float Speed { get; set; }

        public bool HasSpeed { get; set; }
    }

    public partial class GnssStatus : Java.Lang.Object
    {
        readonly bool[] usedInFix;

        internal GnssStatus(int satellites, int used)
        {
            usedInFix = new bool[satellites];
            for (int i = 0; i < used && i < satellites; i++)
            {
                usedInFix[i] = true;
            }
        }

        public int SatelliteCount => usedInFix.Length;

        public bool UsedInFix(int satelliteIndex) => usedInFix[satelliteIndex];

        public abstract partial class Callback : Java.Lang.Object
        {
            public virtual void OnSatelliteStatusChanged(GnssStatus status) { }
        }
    }
}

namespace Android.StandIn
{
    public static partial class DeviceHost
    {
        public static Android.Locations.Location LastLocation { get; private set; }

        /// <summary>Raised on the UI thread with each fix, for the location APIs built on the phone's GPS.</summary>
        internal static event Action<Android.Locations.Location> GpsDelivered;

        /// <summary>A GPS fix with the speed in km/h (null: a fix without speed), as the device's `gps SPEED`.</summary>
        public static void Gps(double? speedKmh)
        {
            var location = new Android.Locations.Location("gps")
            {
                Accuracy = 5,
                HasSpeed = speedKmh.HasValue,
                Speed = (float)((speedKmh ?? 0) / 3.6),
            };
            LastLocation = location;
            Post(() =>
            {
                foreach (var d in GpsDelivered?.GetInvocationList() ?? Array.Empty<Delegate>())
                {
                    RunGuarded(() => ((Action<Android.Locations.Location>)d)(location));
                }
            });
        }
    }
}

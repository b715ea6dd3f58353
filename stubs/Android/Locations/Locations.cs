// Stand-in of Android.Locations (Mono.Android) and of the phone's GPS: the device's `gps SPEED`
// (km/h) becomes a fix (speed in m/s, as Android reports it) that reaches, on the UI thread, every
// location listener, GNSS status callback, fused location callback and location plugin that listens.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.StandIn;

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

    public partial interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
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
            public virtual void OnStarted() { }

            public virtual void OnStopped() { }

            public virtual void OnFirstFix(int ttffMillis) { }

            public virtual void OnSatelliteStatusChanged(GnssStatus status) { }
        }
    }

    public partial class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string FusedProvider = "fused";

        internal static readonly LocationManager Instance = new LocationManager();
        internal readonly List<ILocationListener> Listeners = new List<ILocationListener>();
        internal readonly List<GnssStatus.Callback> GnssCallbacks = new List<GnssStatus.Callback>();

        public bool IsProviderEnabled(string provider) => true;

        public Location GetLastKnownLocation(string provider) => DeviceHost.LastLocation;

        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            lock (Listeners) Listeners.Add(listener);
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (Listeners) Listeners.Remove(listener);
        }

        public bool RegisterGnssStatusCallback(GnssStatus.Callback callback)
        {
            lock (GnssCallbacks) GnssCallbacks.Add(callback);
            return true;
        }

        public bool RegisterGnssStatusCallback(GnssStatus.Callback callback, Handler handler) => RegisterGnssStatusCallback(callback);

        public void UnregisterGnssStatusCallback(GnssStatus.Callback callback)
        {
            lock (GnssCallbacks) GnssCallbacks.Remove(callback);
        }
    }
}

namespace Android.StandIn
{
    public static partial class DeviceHost
    {
        /// <summary>Satellites in view and used in the fix of each GPS fix the device gives.</summary>
        public static int GpsSatellites = 12;

        public static Android.Locations.Location LastLocation { get; private set; }

        /// <summary>A GPS fix with the speed in km/h (null: a fix without speed), as the device's `gps SPEED`.</summary>
        public static void Gps(double? speedKmh)
        {
            var location = new Android.Locations.Location(Android.Locations.LocationManager.GpsProvider)
            {
                Accuracy = 5,
                HasSpeed = speedKmh.HasValue,
                Speed = (float)((speedKmh ?? 0) / 3.6),
            };
            LastLocation = location;
            var manager = Android.Locations.LocationManager.Instance;
            var status = new Android.Locations.GnssStatus(GpsSatellites, GpsSatellites);
            Post(() =>
            {
                foreach (var c in Snapshot(manager.GnssCallbacks))
                {
                    RunGuarded(() => c.OnSatelliteStatusChanged(status));
                }
                foreach (var l in Snapshot(manager.Listeners))
                {
                    RunGuarded(() => l.OnLocationChanged(location));
                }
                foreach (var d in GpsDelivered?.GetInvocationList() ?? Array.Empty<Delegate>())
                {
                    RunGuarded(() => ((Action<Android.Locations.Location>)d)(location));
                }
            });
        }

        /// <summary>Raised on the UI thread with each fix, for the location APIs built on the phone's GPS.</summary>
        internal static event Action<Android.Locations.Location> GpsDelivered;

        static T[] Snapshot<T>(List<T> list)
        {
            lock (list) return list.ToArray();
        }
    }
}

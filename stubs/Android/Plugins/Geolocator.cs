// Stand-in of Plugin.Geolocator (Xam.Plugin.Geolocator + .Abstractions) and Xamarians.GPS: both
// follow the phone's GPS (the device's `gps SPEED`); while listening, each fix is raised as
// PositionChanged with the speed in m/s, as the plugins report Android's location speed.
using System;
using System.Threading.Tasks;
using Android.StandIn;

namespace Plugin.Geolocator.Abstractions
{
    public partial class Position
    {
        public Position() { }

        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public DateTimeOffset Timestamp { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Accuracy { get; set; }
        public double AltitudeAccuracy { get; set; }
        public double Heading { get; set; }

        /// <summary>Metres per second.</summary>
        public double Speed { get; set; }
    }

    public partial class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position) { Position = position; }

        public Position Position { get; }
    }

    public enum GeolocationError
    {
        PositionUnavailable,
        Unauthorized,
    }

    public partial class PositionErrorEventArgs : EventArgs
    {
        public PositionErrorEventArgs(GeolocationError error) { Error = error; }

        public GeolocationError Error { get; }
    }

    public partial interface IGeolocator
    {
        event EventHandler<PositionErrorEventArgs> PositionError;
        event EventHandler<PositionEventArgs> PositionChanged;
        double DesiredAccuracy { get; set; }
        bool IsListening { get; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false);
        Task<bool> StopListeningAsync();
    }
}

namespace Plugin.Geolocator
{
    using Plugin.Geolocator.Abstractions;

    public static partial class CrossGeolocator
    {
        static readonly Lazy<IGeolocator> current = new Lazy<IGeolocator>(() => new GeolocatorImplementation());

        public static bool IsSupported => true;

        public static IGeolocator Current => current.Value;
    }

    public partial class GeolocatorImplementation : IGeolocator
    {
        public GeolocatorImplementation()
        {
            DeviceHost.GpsDelivered += location =>
            {
                if (IsListening)
                {
                    PositionChanged?.Invoke(this, new PositionEventArgs(ToPosition(location)));
                }
            };
        }

        internal static Position ToPosition(Android.Locations.Location l) => new Position(l.Latitude, l.Longitude)
        {
            Timestamp = DateTimeOffset.FromUnixTimeMilliseconds(l.Time),
            Altitude = l.Altitude,
            Accuracy = l.Accuracy,
            Heading = l.Bearing,
            Speed = l.HasSpeed ? l.Speed : 0,
        };

        /// <summary>
        /// Never raised by this stub, while the plugin raises it when location access is refused or
        /// becomes unavailable.
        /// </summary>
        public event EventHandler<PositionErrorEventArgs> PositionError;

        public event EventHandler<PositionEventArgs> PositionChanged;

        public double DesiredAccuracy { get; set; } = 100;

        public bool IsListening { get; private set; }

        /// <summary>
        /// This and IsGeolocationEnabled are fixed at true, while the plugin asks Android's
        /// location providers.
        /// </summary>
        public bool IsGeolocationAvailable => true;

        public bool IsGeolocationEnabled => true;

        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false)
        {
            // The plugin's method is async: the fault is in the task, not thrown to the caller.
            if (IsListening)
            {
                return Task.FromException<bool>(new InvalidOperationException("This Geolocator is already listening"));
            }
            // minimumTime and minimumDistance are ignored, so every fix raised while listening
            // reaches PositionChanged, whereas the plugin passes them to Android's location
            // updates, which hold back fixes that come sooner or nearer.
            IsListening = true;
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            IsListening = false;
            return Task.FromResult(true);
        }
    }
}

namespace Xamarians.GPS
{
    public partial class Position
    {
        public DateTimeOffset Timestamp { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Accuracy { get; set; }

        /// <summary>Metres per second, null when the fix has none.</summary>
        public double? Speed { get; set; }
    }

    public partial class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position) { Position = position; }

        public Position Position { get; }
    }

    public partial class PositionErrorEventArgs : EventArgs
    {
    }

    public partial interface IGPSService
    {
        event EventHandler<PositionEventArgs> PositionChanged;
        event EventHandler<PositionErrorEventArgs> PositionError;
        bool IsListening { get; }
        Task<bool> StartListening(int minTime, double minDistance);
        Task<bool> StopListening();
        Task<bool> CheckAndEnableGPS(string message);
    }

    public static partial class GPSService
    {
        /// <summary>Null until the platform part is initialized (GPSServiceAndroid.Initialize).</summary>
        public static IGPSService Instance { get; internal set; }
    }
}

namespace Xamarians.GPS.Droid
{
    using Xamarians.GPS;

    public partial class GPSServiceAndroid : IGPSService
    {
        GPSServiceAndroid()
        {
            DeviceHost.GpsDelivered += l =>
            {
                if (IsListening)
                {
                    PositionChanged?.Invoke(this, new PositionEventArgs(new Position
                    {
                        Timestamp = DateTimeOffset.FromUnixTimeMilliseconds(l.Time),
                        Latitude = l.Latitude,
                        Longitude = l.Longitude,
                        Accuracy = l.Accuracy,
                        Speed = l.HasSpeed ? l.Speed : (double?)null,
                    }));
                }
            };
        }

        public static void Initialize(Android.App.Activity activity) => GPSService.Instance ??= new GPSServiceAndroid();

        public event EventHandler<PositionEventArgs> PositionChanged;

        public event EventHandler<PositionErrorEventArgs> PositionError;

        public bool IsListening { get; private set; }

        public Task<bool> StartListening(int minTime, double minDistance)
        {
            IsListening = true;
            return Task.FromResult(true);
        }

        public Task<bool> StopListening()
        {
            IsListening = false;
            return Task.FromResult(true);
        }

        /// <summary>The phone's GPS is on, so nothing is asked.</summary>
        public Task<bool> CheckAndEnableGPS(string message) => Task.FromResult(true);
    }
}

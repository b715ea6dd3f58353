/*
 * Takes fused location updates and accepts the phone's speed only when enough satellites are in
 * the fix. An accepted speed is stored in Activity1.Speed and BTComHandlerTask is flagged to send
 * it. Activity1.SpeedErrorCode records the outcome: 0 accepted, 1 rejected, 2 or 3 after
 * availability changes.
 */
using Android.App;
using Android.Content;
using Android.Gms.Location;
using Java.Text;
using Xamarians.GPS.Droid;
using Xamarin.Forms.PlatformConfiguration;

namespace TalreRo
{
    public class MyLocationCallback : LocationCallback
    {
        bool AcceptSpeed;

        public override void OnLocationResult(LocationResult result)
        {
            // Latches once more than 10 satellites are counted and never resets. After 12
            // satellites, a later count of 6 still passes, while 4 fails below.
            if (Activity1.GpsSatellites > 10) 
                AcceptSpeed = true;

            if (result.LastLocation.HasSpeed && Activity1.GpsSatellites >= 5 && AcceptSpeed)
            {
                Activity1.SpeedErrorCode = 0;
                // Speed is in metres per second, so 10 m/s gives 10 / 1000 * 3600 = 36 km/h.
                Android.Util.Log.Debug("GPS", $"Fused location speed: {((result.LastLocation.Speed / 1000f) * 60 * 60).ToString("0.##")} km/h, True Satellites: {Activity1.GpsSatellites}");
                Activity1.Speed = result.LastLocation.Speed;
                TalreRo.BTComHandlerTask.sendGPSspeed = true;
            }
            else
            {
                Activity1.SpeedErrorCode = 1;
                Android.Util.Log.Debug("GPS", $"Fused location no speed");
            }
        }

        public override void OnLocationAvailability(LocationAvailability locationAvailability)
        {
            if (locationAvailability.IsLocationAvailable)
            {
                Activity1.SpeedErrorCode = 2;
                Android.Util.Log.Debug("GPS", $"Fused location available");
            }
            else
            {
                Activity1.SpeedErrorCode = 3;
                Android.Util.Log.Debug("GPS", $"Fused location not available");
            }
        }
    }
}

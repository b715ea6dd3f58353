/*
 * Counts the satellites marked as used in each GNSS status update and stores the total in the
 * shared Activity1.GpsSatellites field, which the fused-location callback reads before accepting
 * speed.
 */
using Android.Content;
using Android.Locations;
using Android.Runtime;
using Android.Bluetooth;
using Android.Util;

namespace TalreRo
{
    public class MyGnssCallback : GnssStatus.Callback
    {
        public override void OnSatelliteStatusChanged(GnssStatus status)
        {
            int usedSatellites = 0;
            for (int i = 0; i < status.SatelliteCount; i++)
            {
                if (status.UsedInFix(i))
                {
                    usedSatellites++;
                }
            }
            if (usedSatellites != Activity1.GpsSatellites)
            {
                Activity1.GpsSatellites = usedSatellites;
            }
        }
    }
}

/*
 * Pushes a chosen subset of live engine values to a paired Wear OS watch through the Wearable Data
 * API. The constructor fixes the five data indexes the watch needs and makes sure each has a
 * request count on the RealtimeDataHandler. SyncRealTimeDataWithWearOS keeps them requested and
 * copies only those items into one data map per call. Connection state is static and shared by all instances.
 */
using Android.Gms.Wearable;
using System;
using System.Collections.Generic;

namespace TalreRo.SmartWatch
{
    internal class SWDataExchange
    {
        public static event Action<bool> WatchConntionStatusChanged;

        private static bool watchConnected;
        /// <summary>
        /// Every assignment raises WatchConntionStatusChanged, even when the value is unchanged.
        /// </summary>
        public static bool WatchConnected
        {
            get { return watchConnected; }
            set
            {
                watchConnected = value;
                WatchConntionStatusChanged?.Invoke(watchConnected);
            }
        }

        public static int ConnectedDevices { get; set; }


        Activity1 mainActivity;
        RealtimeDataHandler realtimeDataHandler;
        List<int> dataIndexesRequiredForWatch = new List<int>();
        public SWDataExchange(Activity1 mainActivity, RealtimeDataHandler realtimeDataHandler)
        {
            this.mainActivity = mainActivity;
            this.realtimeDataHandler = realtimeDataHandler;

            dataIndexesRequiredForWatch.Add(61);
            dataIndexesRequiredForWatch.Add(17);
            dataIndexesRequiredForWatch.Add(18);
            dataIndexesRequiredForWatch.Add(9);
            dataIndexesRequiredForWatch.Add(73);
            requestWatchData();
        }

        private void requestWatchData()
        {
            foreach (int i in dataIndexesRequiredForWatch)
            {
                // Missing items are skipped, and a counter already above zero is left as it is, so
                // a higher count is never lowered.
                if (realtimeDataHandler[i] != null && realtimeDataHandler[i].RequstCounter <= 0)
                {
                    realtimeDataHandler[i].RequstCounter = 1;
                }
            }
        }

        public void SyncRealTimeDataWithWearOS(List<RealtimeDataItem> items)
        {

            // Without a client, nothing is sent and the call returns quietly.
            if (mainActivity.GoogleApiClient == null) return;
            requestWatchData();

            var putDataMapReq = PutDataMapRequest.Create("/MDashRealTimeData");
            var map = putDataMapReq.DataMap;
            foreach (RealtimeDataItem data in items)
            {
                if (dataIndexesRequiredForWatch.Contains(data.Index))
                {
                    map.PutDouble(data.Name, data.Value);
                }
            }
            var putDataReq = putDataMapReq.AsPutDataRequest();
            WearableClass.DataApi.PutDataItem(mainActivity.GoogleApiClient, putDataReq);
        }
    }
}

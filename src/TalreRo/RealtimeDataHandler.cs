/*
 * Holds the US and metric date and time format strings, two state flags and the event that hands
 * lists of realtime data items to subscribers, as one part of a partial class.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Plugin.Permissions;

namespace TalreRo
{
    public partial class RealtimeDataHandler
    {
        /// <summary>
        /// US formats put the month first and use a 12-hour clock with an AM/PM marker, while
        /// metric ones put the year first with a 24-hour clock; for example, 3:05:07 PM becomes
        /// "3:05:07 PM" versus "15:05:07".
        /// </summary>
        const string dateTimeFormatUS = "MM/dd/yyyy h:mm:ss tt";
        const string dateTimeFormatMetric = "yyyy-MM-dd HH:mm:ss";
        const string dateFormatUS = "MM/dd/yyyy";
        const string dateFormatMetric = "yyyy-MM-dd";
        const string timeFormatUS = "h:mm:ss tt";
        const string timeFormatMetric = "HH:mm:ss";

        bool collectBuffer;

        bool isDiff;

        /// <summary>
        /// The event field is null while nothing is subscribed, so raising it needs a null check.
        /// </summary>
        public event Action<List<RealtimeDataItem>> OnECUDataRecieved;
    }
}

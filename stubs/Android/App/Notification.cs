// Stand-in of Android.App.Notification, NotificationChannel and NotificationManager (Mono.Android):
// a posted notification is printed as "NOTIFICATION: title - text".
using System.Collections.Generic;
using Android.Content;
using Android.StandIn;

namespace Android.App
{
    public enum NotificationImportance
    {
        Unspecified = -1000,
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    public partial class Notification : Java.Lang.Object
    {
        public string ChannelId { get; private set; }
        public string ContentTitle { get; private set; }
        public string ContentText { get; private set; }
        public int Icon { get; private set; }

        public partial class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();

            public Builder(Context context, string channelId) { n.ChannelId = channelId; }

            public Builder SetContentTitle(string title) { n.ContentTitle = title; return this; }

            public Builder SetContentText(string text) { n.ContentText = text; return this; }

            public Builder SetSmallIcon(int icon) { n.Icon = icon; return this; }

            public Notification Build() => n;
        }
    }

    public partial class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; set; }
        public string Description { get; set; }
    }

    public partial class NotificationManager : Java.Lang.Object
    {
        static readonly NotificationManager manager = new NotificationManager();
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        public static NotificationManager FromContext(Context context) => manager;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (channels)
            {
                // Here a channel whose id was already created replaces the old one whole. Android
                // keeps the existing channel and updates only its name, its description and, in
                // some cases, a lowered importance.
                channels[channel.Id] = channel;
            }
        }

        internal static void Show(Notification n) => DeviceHost.Output($"NOTIFICATION: {n?.ContentTitle} - {n?.ContentText}");
    }
}

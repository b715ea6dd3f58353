/*
 * Android service that runs in the foreground with a low-importance notification and, on its first
 * start, registers a ScreenReceiver for screen off, screen on, user unlocked and power connected
 * broadcasts, unregistered when the service is destroyed. It does not support binding. On Android
 * 8.0 and later it first creates the notification channel the notification is posted to.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.App;
using TalreRo;

[Service(Name = "com.fenlelin.FenleLinForegroundService", ForegroundServiceType = ForegroundService.TypeDataSync, Enabled = true)]

public class FenleLinForegroundService : Service
{
    /// <summary>
    /// The same ID names the created channel and is passed to the notification builder; the two
    /// must match for the notification to post on Android 8.0 and later.
    /// </summary>
    public const string ServiceNotificationChannelId = "fenlelin_foreground_service";
    public const string ServiceNotificationChannelIdNew = "com.fenlelin.FenleLinForegroundService";
    public const string ServiceNotificationChannelName = "FenleLin Foreground Service";
    public const int ServiceRunningNotificationId = 10000;
    public ScreenReceiver _screenReceiver;


    public override IBinder OnBind(Intent intent)
    {
        return null;
    }


    public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
    {
        RegisterLockScreenReceiver();
        if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
        {
            //This is necessary for the service to run on Android 8.0 and higher
            var notificationChannel = new NotificationChannel(ServiceNotificationChannelId, ServiceNotificationChannelName, NotificationImportance.Low)
            {
                Description = "Foreground Service Channel"
            };
            var manager = (NotificationManager)GetSystemService(Context.NotificationService);
            manager.CreateNotificationChannel(notificationChannel);
        }

        var notification = new NotificationCompat.Builder(this, ServiceNotificationChannelId)
            .SetContentTitle("FenleLin foreground service")
            .SetContentText("This is running in the foreground...")
            .SetSmallIcon(Resource.Drawable.icon)
            .Build();

        //Android 14 handling
        if (Build.VERSION.SdkInt > BuildVersionCodes.Tiramisu)
        {
            StartForeground(ServiceRunningNotificationId, notification, ForegroundService.TypeDataSync);
        }
        else
        {
            StartForeground(ServiceRunningNotificationId, notification);
        }


        // Sticky asks Android to recreate the service after it is killed, calling OnStartCommand
        // again, possibly with a null intent.
        return StartCommandResult.Sticky;
    }

    public override void OnDestroy()
    {
        if (_screenReceiver != null)
        {
            UnregisterReceiver(_screenReceiver);
        }
        base.OnDestroy();
    }

    private void RegisterLockScreenReceiver()
    {
        if (_screenReceiver != null)
        {
            return;
        }
        _screenReceiver = new ScreenReceiver();
        var filter = new IntentFilter(Android.Content.Intent.ActionScreenOff);
        filter.AddAction(Android.Content.Intent.ActionScreenOn);
        filter.AddAction(Intent.ActionUserUnlocked);
        filter.AddAction(Intent.ActionPowerConnected);
        RegisterReceiver(_screenReceiver, filter);
    }

}

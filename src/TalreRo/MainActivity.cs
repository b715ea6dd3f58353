/*
 * A fullscreen activity whose creation builds a FrameLayout holding a MainView and stores both on
 * Activity1.act. It also publishes itself in the static act field. Activity results are forwarded
 * to OnActResult subscribers, and permission results are passed to the Permissions plugin. When it
 * starts it asks for storage and location permissions and begins GPS listening once location is
 * granted. Pausing stops GPS listening, and stopping finishes the activity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using Xamarians.GPS;

namespace TalreRo
{
    [Activity(Theme = "@android:style/Theme.Black.NoTitleBar.Fullscreen", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public static MainActivity act;
        public event Action<int, Result, Intent> OnActResult;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            act = this;
            // Activity1.act must already be set when this runs, since the layout and view are
            // stored on that object rather than on this activity.
            Activity1.act.MainLayout = new Android.Widget.FrameLayout(this);
            Activity1.act.mainView = new MainView(this, Activity1.act);
            Activity1.act.MainLayout.AddView(Activity1.act.mainView);
            SetContentView(Activity1.act.MainLayout);   
            return;
        }
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
            OnActResult?.Invoke(requestCode, resultCode, data);
        }
        protected override async void OnStart()
        {
            base.OnStart();
            await CheckAppPermissions();
        }
        protected override void OnPause()
        {
            base.OnPause();
            GPSService.Instance.StopListening();
        }
        protected override void OnStop()
        {
            base.OnStop();
            // Finishing whenever the activity leaves the screen means it is recreated through
            // OnCreate the next time it is shown.
            Finish();
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        public async System.Threading.Tasks.Task CheckAppPermissions()
        {
            // Below API 23 (M) permissions are granted at install, and this returns before the GPS
            // start below, so listening is not started here on those versions.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                return;

            // Storage permissions are requested only when both read and write are not granted.
            if (PackageManager.CheckPermission(Android.Manifest.Permission.ReadExternalStorage, PackageName) != Android.Content.PM.Permission.Granted
                    && PackageManager.CheckPermission(Android.Manifest.Permission.WriteExternalStorage, PackageName) != Android.Content.PM.Permission.Granted)
            {
                var permissions = new string[]{
                        Android.Manifest.Permission.ReadExternalStorage,
                        Android.Manifest.Permission.WriteExternalStorage  };

                // Uses request code 1. The answer arrives in OnRequestPermissionsResult, which
                // hands it to the Permissions plugin, and the location check below does not wait
                // for it.
                RequestPermissions(permissions, 1);
            }

            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationPermission>();
                if (status != PermissionStatus.Granted)
                {
                    // The rationale result is not used; the location request follows either way.
                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Location);
                    status = await CrossPermissions.Current.RequestPermissionAsync<LocationPermission>();
                }
                if (status == PermissionStatus.Granted)
                {
                    GPSService.Instance.CheckAndEnableGPS("We need location enabled for gps speed");
                    // OnPause stops this listening, and it is started again only from OnStart.
                    GPSService.Instance.StartListening(1000, 5);                    
                    return;
                }
            }
            catch (Exception ex)
            { }
        }
    }
}

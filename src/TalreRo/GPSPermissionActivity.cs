/*
 * Start-up screen that asks for location permission before opening the main activity. OnCreate
 * sets up the GPS service with this activity. OnStart runs the check each time the screen starts.
 * OnRequestPermissionsResult passes the system's answer to the permissions plugin so the awaited
 * request can complete.
 */
using System;
using Android.App;
using Android.Runtime;
using Plugin.Permissions;

namespace TalreRo
{
    /// <summary>
    /// Declaring orientation and screen-size changes keeps the activity alive across rotation
    /// instead of recreating it.
    /// </summary>
    [Activity(ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    [Preserve(AllMembers = true)]
    public class GPSPermissionActivity : Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarians.GPS.Droid.GPSServiceAndroid.Initialize(this);

        }
        protected override void OnStart()
        {
            base.OnStart();
            CheckAppPermissions();
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Any status other than Unknown, whether granted or denied, closes this screen and opens
        /// Activity1. An Unknown status, or an exception swallowed by the catch, leaves the screen
        /// open.
        /// </summary>
        public async void CheckAppPermissions()
        {
            try { 
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationPermission>();
            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                var rationaleStatus = await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Location);
                status = await CrossPermissions.Current.RequestPermissionAsync<LocationPermission>();
            }

            if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {

                // Calling Finish first removes this screen from the back stack, so pressing Back
                // in Activity1 does not return here.
                Finish();
                Android.Content.Intent nextPage = new Android.Content.Intent(this, typeof(Activity1));
                StartActivity(nextPage);
            }
            else
            {
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Unknown)
                {
                    Finish();
                    Android.Content.Intent nextPage = new Android.Content.Intent(this, typeof(Activity1));
                    StartActivity(nextPage);
                }

            }
            }
            catch (Exception)
            {

            }
        }
    }
}

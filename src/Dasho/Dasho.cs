/*
 * Hosts a dashboard in a full-screen Android activity and defines a small theme record that reads
 * and writes XML attributes. On creation the activity stores itself in a static field and starts a
 * values thread with a handler taken from Activity1.act. It then builds and shows the screens view
 * and creates the connection and diagnosis pop-ups, checking the connection at once. Activity
 * results go out to subscribers through an event. Every start asks for location permission and
 * begins GPS listening if it is granted.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Dasho.Common;
using TalreRo;
using Newtonsoft.Json;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Diagnostics;
using System.Runtime;
using System.Threading.Tasks;
using System.Xml;
using Xamarin.Forms.Internals;
using Xamarians.GPS;
using Application = Xamarin.Forms.Application;

using AndroidX.Fragment.App;
using System.IO.Compression;
using Xamarin.Forms;
using System.Linq;

namespace Dasho
{
	internal class DashoTheme
	{

		#region Fields
		public string GUID { get; set; }
		public string Name { get; set; }
		#endregion

		#region Constructors
		public DashoTheme() { }
		public DashoTheme(string name, string guid = "")
		{
			Name = name;
			// The default empty string means no id was given, so a fresh Guid string is made; a
			// null argument is not equal to "" and is stored as it is.
			if (guid != "")
				GUID = guid;
			else
				GUID = Guid.NewGuid().ToString();
		}
		#endregion

		#region Functions
		/// <summary>
		/// Only attributes that are present overwrite the current values, so a missing Name keeps
		/// the old one; returning this allows new DashoTheme().LoadXml(e).
		/// </summary>
		public DashoTheme LoadXml(XmlElement ele)
		{
			if (ele.HasAttribute("GUID"))
				GUID = ele.Attributes["GUID"].Value;
			if (ele.HasAttribute("Name"))
				Name = ele.Attributes["Name"].Value;
			return this;
		}
		/// <summary>
		/// LoadXml never checks the element name, so the "DashoType" element written here reads
		/// back as a theme.
		/// </summary>
		public XmlElement GetXmlElement(XmlDocument doc)
		{
			XmlElement e = doc.CreateElement("DashoType");

			XmlAttribute a = doc.CreateAttribute("GUID");
			a.Value = GUID.ToString();
			e.Attributes.Append(a);

			a = doc.CreateAttribute("Name");
			a.Value = Name.ToString();
			e.Attributes.Append(a);

			return e;
		}
		#endregion
	}

    //
    // CONTAINER FOR DASHO
    //
    [Activity(ConfigurationChanges =
     Android.Content.PM.ConfigChanges.Orientation
     | Android.Content.PM.ConfigChanges.ScreenSize
     , Theme = "@android:style/Theme.Black.NoTitleBar.Fullscreen")]

    internal class DashoActivity : FragmentActivity
    {
        #region Fields
        /// <summary>
        /// Static so other code can reach the pop-ups; each OnCreate replaces them with ones bound
        /// to the new activity.
        /// </summary>
        public static DashoConnectionPopUp ConnectionPopUp;
        public static DashoDiagnosisPopUp DiagnosisPopUp;

        /// <summary>
        /// Receives every activity result; OnActivityResult raises it without calling the base
        /// method.
        /// </summary>
        public event Action<int, Android.App.Result, Intent> OnActResult;

        public DashoVParamsValuesThread thread;
        public static DashoActivity act;
        #endregion

        #region Functions
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Stopwatch stopwatch = Stopwatch.StartNew();

            // Set before the thread and views are built, so code run during their construction can
            // already reach this instance through act.
            act = this;

            // The thread starts before the content view exists.
            thread = new DashoVParamsValuesThread(this, Activity1.act.btComHandler);
            thread.Start();
            DashoScreens dashScreen = new DashoScreens(this);
            SetContentView(dashScreen);
            // Init runs only after the view is attached with SetContentView.
            dashScreen.Init();
            ConnectionPopUp = new DashoConnectionPopUp(this, false);
            ConnectionPopUp.SetView(null, "");
            // SetView is called first so the pop-up is ready before the connection is checked.
            ConnectionPopUp.CheckConnection();
            DiagnosisPopUp = new DashoDiagnosisPopUp(this, false);
            DiagnosisPopUp.SetView(null, "");
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
            OnActResult?.Invoke(requestCode, resultCode, data);
        }

        protected override async void OnStart()
        {
            base.OnStart();

            // OnStart is async void, so it returns before the permission check finishes, and the
            // check repeats on every start.
            await CheckAppPermissions();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Passing results to the plugin lets its pending permission requests complete.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Checks and requests permissions for android.permission.READ_EXTERNAL_STORAGE, android.permission.WRITE_EXTERNAL_STORAGE 
        /// if verion of android >= Build.VERSION_CODES.M
        /// </summary>
        public async void CheckReadWritePermissions()
        {
            // Before API level 23 (M), permissions are granted at install time, so nothing is
            // requested.
            if ((int)Build.VERSION.SdkInt < (int)BuildVersionCodes.M)
                return;
            // The request is made only when both permissions are denied; if one is already
            // granted, neither is requested, and request code 1 is used.
            if (this.PackageManager.CheckPermission("android.permission.READ_EXTERNAL_STORAGE", this.PackageName) != Android.Content.PM.Permission.Granted
                && this.PackageManager.CheckPermission("android.permission.WRITE_EXTERNAL_STORAGE", this.PackageName) != Android.Content.PM.Permission.Granted)
            {
                string[] requestedPermissions = {"android.permission.READ_EXTERNAL_STORAGE","android.permission.WRITE_EXTERNAL_STORAGE"};
                this.RequestPermissions(requestedPermissions, 1);
            }
        }

        /// <summary>
        /// Checks and requests required app permissions for location.
        /// </summary>
        /// <returns></returns>
        public async Task CheckAppPermissions()
        {
            try
            {
                PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationPermission>();
                
                // Permission is not granted
                if (status != PermissionStatus.Granted)
                {
                    // The rationale result is discarded, so the request below is always made when
                    // permission is missing.
                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Location);

                    // Request permission
                    status = await CrossPermissions.Current.RequestPermissionAsync<LocationPermission>();
                }

                // When the user denies the request, GPS is neither enabled nor started.
                if (status == PermissionStatus.Granted)
                {
                    GPSService.Instance.CheckAndEnableGPS("We need location enabled for gps speed");
                    GPSService.Instance.StartListening(1000, 5);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Each activity instance creates its own handler.
        /// </summary>
        public CELHandler CelHandler = new CELHandler();
    }

	internal class DashoData
	{
		/// <summary>
		/// Keeps only the reference passed in; nothing else is stored.
		/// </summary>
		private DashoBase dashoItem;
		public DashoData(DashoBase dashoItem) 
		{
			this.dashoItem = dashoItem;
        }
	}
}

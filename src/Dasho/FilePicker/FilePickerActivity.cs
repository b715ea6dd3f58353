/*
 * Invisible activity behind FilePickerImplementation: it asks the device for a document to open
 * (ACTION_OPEN_DOCUMENT) or to create (ACTION_CREATE_DOCUMENT, with the suggested file name),
 * under the title FilePickerTitle, and hands the answer from OnActivityResult to the waiting task
 * (null when the request is cancelled). One request at a time: a new one cancels the old.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Dasho.FilePicker
{
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class FilePickerActivity : Activity
    {
        const string EXTRA_ACTION = "FilePickerAction";
        const string EXTRA_FILE_NAME = "FilePickerFileName";
        const int REQUEST_CODE = 0x4650;

        public static string FilePickerTitle { get; set; } = "Select file";

        static TaskCompletionSource<Android.Net.Uri> pending;

        internal static Task<Android.Net.Uri> Request(string action, string fileName = null)
        {
            pending?.TrySetResult(null);
            var request = new TaskCompletionSource<Android.Net.Uri>();
            pending = request;

            var context = Application.Context;
            var intent = new Intent(context, typeof(FilePickerActivity));
            intent.PutExtra(EXTRA_ACTION, action);
            intent.PutExtra(EXTRA_FILE_NAME, fileName);
            intent.SetFlags(ActivityFlags.NewTask);
            context.StartActivity(intent);
            return request.Task;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var document = new Intent(Intent.GetStringExtra(EXTRA_ACTION));
            document.AddCategory(Intent.CategoryOpenable);
            document.SetType("*/*");
            var fileName = Intent.GetStringExtra(EXTRA_FILE_NAME);
            if (fileName != null)
                document.PutExtra(Intent.ExtraTitle, fileName);
            try
            {
                StartActivityForResult(Intent.CreateChooser(document, FilePickerTitle), REQUEST_CODE);
            }
            catch (Exception)
            {
                answer(null);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == REQUEST_CODE)
                answer(resultCode == Result.Ok ? data?.Data : null);
        }

        void answer(Android.Net.Uri uri)
        {
            Finish();
            var request = pending;
            pending = null;
            request?.TrySetResult(uri);
        }
    }
}

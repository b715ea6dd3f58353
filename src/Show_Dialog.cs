/*
 * Shows a two-button Android alert dialog and returns a task that finishes with the label of
 * whichever button the user taps, so callers can await the choice.
 */
using Android.Content;
using System.Threading.Tasks;
using Android.App;

public class Show_Dialog
{
	public static Task<string> DisplayCustomDialog(Context context, string dialogTitle, string dialogMessage, string dialogPositiveBtnLabel, string dialogNegativeBtnLabel)
	{
		// The button and cancel callbacks complete this source, and they run only after Show has
		// already returned the task.
		var tcs = new TaskCompletionSource<string>();
		AlertDialog.Builder builder = new AlertDialog.Builder(context);

		builder.SetTitle(dialogTitle);
		builder.SetMessage(dialogMessage);

		builder.SetPositiveButton(dialogPositiveBtnLabel, (senderAlert, args) =>
		{
			tcs.SetResult(dialogPositiveBtnLabel);
		});

		builder.SetNegativeButton(dialogNegativeBtnLabel, (senderAlert, args) =>
		{
			tcs.SetResult(dialogNegativeBtnLabel);
		});

		AlertDialog dialog = builder.Create();
		dialog.CancelEvent += (sender, args) =>
		{
			tcs.TrySetResult(dialogNegativeBtnLabel);
		};
		dialog.Show();
		return tcs.Task;
	}
}

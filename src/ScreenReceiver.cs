/*
 * On a screen-on broadcast, when Activity1.act has a BlockingFrameLayout, calls its UnlockScreen;
 * other actions are ignored.
 */
using System;
using Android.Content;
using Android.OS;

[BroadcastReceiver(Enabled = true)]
public class ScreenReceiver : BroadcastReceiver
{
	public override void OnReceive(Context context, Intent intent)
	{
		if (intent.Action == Intent.ActionScreenOn && TalreRo.Activity1.act?.BlockingFrameLayout != null)
		{
			TalreRo.Activity1.act.UnlockScreen();
		}
	}
}

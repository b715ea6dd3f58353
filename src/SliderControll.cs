/*
 * A Button subclass that adds only a context constructor.
 */
using Android.Widget;

public class SliderControll : Button
{
	public SliderControll (Android.Content.Context context) : base (context)
	{
	}
}

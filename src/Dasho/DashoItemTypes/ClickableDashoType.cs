/*
 * Base for item types that react to taps: it subscribes to the item's main view Click in the
 * constructor, forwards each click to the overridable handleClick on the UI thread, and
 * unsubscribes in Clean.
 */
using Android.App;
using Android.Content;
using System;

namespace Dasho.DashoItemTypes
{
  internal class ClickableDashoType : DashoItemTypeBase
  {
    public ClickableDashoType(Context context, DashoBase dashoItem, DashoTypeBase oldType) : base(context, dashoItem, oldType)
    {
      DashoItem.GetMain().Click += DashoItem_Click;
    }

    private void DashoItem_Click(object sender, EventArgs e)
    {
      DashoActivity.act.RunOnUiThread(() =>
      {
        handleClick();
      });
    }

    protected virtual void handleClick()
    {

    }

    public override void Clean(bool deleteItem)
    {
      base.Clean(deleteItem);
      DashoItem.GetMain().Click -= DashoItem_Click;
    }
  }
}

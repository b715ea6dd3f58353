/*
 * Tappable item shown as a 50d square config icon with no border and a transparent background;
 * each tap refreshes the main settings data and opens a new settings popup on it.
 */
using Android.Content;
using Android.Graphics;
using Dasho.Common;

namespace Dasho.DashoItemTypes
{
  class SettingsButton : ClickableDashoType
  {
    public const int TYPE_INDEX = 5;
    protected DashoItemSettingsPopUp mainSettingsPopUp;
    public SettingsButton(Context context, DashoBase dashoItem, DashoTypeBase oldType) : base(context, dashoItem, oldType)
    {
      this.BackBG.SetImage(Resource.Drawable.configmenuicon);
      this.DashoItem.W.Set("50d");
      this.DashoItem.H.Set("50d");
      BorderWidth.Set("0d");
      BackBG.BackgroundColor = Color.Transparent;
    }

    protected override void handleClick()
    {
      base.handleClick();
      // Refreshed first so the popup is built on current data.
      DashoScreens.Main.MainSettings.RefreshData();
      mainSettingsPopUp = new DashoItemSettingsPopUp(Context, DashoScreens.Main.MainSettings, true, true);
    }
  }
}

/*
 * Image item that starts with a default image and, on creation and after each settings save, sets
 * the item's height in pixels to match the image's aspect ratio.
 */
using Android.Content;
using Android.Graphics;
using Dasho.Common;

namespace Dasho.DashoItemTypes
{
  class DashoImage : DashoItemTypeBase
  {
    public const int TYPE_INDEX = 4;
    public DashoImage(Context context, DashoBase dashoItem, DashoTypeBase oldType) : base(context, dashoItem, oldType)
    {
      BackBG.SetImage(Resource.Drawable.ic_image_white_48dp);
      correctImageDim();
    }

    public override void AfterSettingsSave()
    {
      correctImageDim();
      base.AfterSettingsSave();
    }

    void correctImageDim ()
    {
      // A zero image dimension would divide by zero below, so the size is left unchanged.
      if (BackBG.ImageWidth == 0 || BackBG.ImageHeight == 0) return;
      // Keeps the width and scales the height: W 200 with a 400x300 image gives 200*300/400 = 150,
      // set as "150p".
      int newWithH = (int)DashoItem.W * BackBG.ImageHeight / BackBG.ImageWidth;
      if (newWithH < 0)
      {
        int newWithW = (int)DashoItem.H * BackBG.ImageWidth / BackBG.ImageHeight;
        DashoItem.W.Set(newWithW.ToString() + "p");
      }
      else
        DashoItem.H.Set(newWithH.ToString() + "p");
    }
  }
}

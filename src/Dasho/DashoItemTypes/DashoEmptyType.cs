/*
 * Item type with index 1 that adds nothing of its own; its back drawing only defers to the base
 * class.
 */
using Android.Content;
using Android.Graphics;
using Dasho.Common;
using Dasho.DashoPropEditors;

namespace Dasho.DashoItemTypes
{
  class DashoEmptyType : DashoItemTypeBase
  {
    public const int TYPE_INDEX = 1;
    public DashoEmptyType(Context context, DashoBase dashoItem, DashoTypeBase oldType) : base(context, dashoItem, oldType)
    {
    }

    public override void DrawBack(Canvas canvas, DrawArea drawArea)
    {
      base.DrawBack(canvas, drawArea);
    }
  }
}

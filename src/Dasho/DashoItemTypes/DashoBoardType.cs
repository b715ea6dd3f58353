/*
 * Vehicle parameter item with type index 0 that adds one advanced Permissions property, a bool
 * editor bound to AllowAdd, on top of the inherited parameter and unit properties.
 */
using Android.Content;
using Dasho.DashoPropEditors;

namespace Dasho.DashoItemTypes
{
  class DashoBoardType : DashoItemVPType
  {
    public const int TYPE_INDEX = 0;
    public DashoBoardType(Context context, DashoBase dashoItem, DashoTypeBase oldType) : base(context, dashoItem, oldType)
    {
    }

    protected override void addCustomProps()
    {
      base.addCustomProps();
      AddProp("Permissions", new DashoProp(typeof(BoolEditor), Context, this, nameof(AllowAdd),
        Context.Resources.GetString(Resource.String.AllowAdd)) { Advanced = true });
    }

  }
}
